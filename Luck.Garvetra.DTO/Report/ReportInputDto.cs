using System;

namespace Luck.Garvetra.DTO.Report
{
    /// <summary>
    /// 报表查询条件
    /// </summary>
    public class ReportInputDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string GoodsClassId { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 操作员ID
        /// </summary>
        public string CreateUid { get; set; }

        /// <summary>
        /// 变动类型
        /// </summary>
        public int ChangeType { get; set; }
    }
}
