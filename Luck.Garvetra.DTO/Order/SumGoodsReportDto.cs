using System.ComponentModel;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 汇总商品搜索Dto
    /// </summary>
    public class SumGoodsReportSearchDto
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public long STime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long ETime { get; set; }

        /// <summary>
        /// 规格编码
        /// </summary>
        public string SpecsNo { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardId { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }
        
        /// <summary>
        /// 车牌号
        /// </summary>
        public string MasterId { get; set; }
    }

    /// <summary>
    /// 汇总商品Dto
    /// </summary>
    public class SumGoodsReportDto
    {
        /// <summary>
        /// Has neither a Description nor an Ignore attribute, unlike the other properties of this
        /// row, which all carry one or the other. It is the only key the row carries, as the others
        /// hold codes, names and totals. Code that picks export columns by these attributes treats
        /// it on its own terms, so check that handling before adding an attribute here.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [Description("商品编码")]
        public string GoodsCode { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        [Description("货号")]
        public string SpecsNo { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Description("商品名称")]
        public string GoodsName { get; set; }

        /// <summary>
        /// 规格类型
        /// </summary>
        [Description("规格类型")]
        public string SpecsType { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        [Description("规格")]
        public string SpecsName { get; set; }
        
        /// <summary>
        /// 规格明细
        /// </summary>
        [Ignore]
        public string SpecsDetail { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Description("销售数量")]
        public string Number { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        [Description("销售金额")]
        public string TotalMoney { get; set; }
        
        /// <summary>
        /// 产品删除状态(0-正常，1-商品已删除）
        /// </summary>
        [Description("产品删除状态")]
        [Ignore]
        public int ProDelStatus { get; set; }

    }
}
