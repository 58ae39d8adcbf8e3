using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Report
{
    /// <summary>
    /// Count-card usage report: per-item rows plus one summary object, and either one may be null.
    /// </summary>
    public class MeteringClassDto
    {
        /// <summary>
        ///次卡消耗统计列表
        /// </summary>
        public List<CountGoodsSummaryDto> countGoodsSummaryDtos { get; set; }
        /// <summary>
        /// 统计信息
        /// </summary>
        public SumGoodsSummaryDto sumGoodsSummaryDto { get; set; }



    }
    /// <summary>
    /// One exported row. The Description attributes supply the export column captions, so changing
    /// that text renames the columns.
    /// </summary>
    public class CountGoodsSummaryDto
    {
        /// <summary>
        /// 计时卡项目ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        [System.ComponentModel.Description("商品编号")]
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [System.ComponentModel.Description("商品名称")]
        public string GoodsName { get; set; }
        /// <summary>
        /// 累计使用次数
        /// </summary>
        [System.ComponentModel.Description("累计使用次数")]
        public decimal TotalUseCount { get; set; }
    }
    /// <summary>
    /// 储值卡消费统计信息
    /// </summary>
    public class SumGoodsSummaryDto
    {
        /// <summary>
        /// 项目Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 充值还是取消
        /// </summary>
        public int ChangeType { get; set; }
        /// <summary>
        /// 计时卡充值次数
        /// </summary>
        [System.ComponentModel.Description("累计充次次数")]
        public decimal TotalRegCount { get; set; }
        /// <summary>
        /// 项目累计使用次数
        /// </summary>
        [System.ComponentModel.Description("累计使用次数")]
        public decimal TotalUseCount { get; set; }
        /// <summary>
        /// 项目剩余有效期次数
        /// </summary>
        [System.ComponentModel.Description("剩余有效次数")]
        public decimal LeftoverValidCount { get; set; }
    }
}
