using System.ComponentModel;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 退单统计搜索Dto
    /// </summary>
    public class ReturnReportSearchDto
    {
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardId { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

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
    }

    /// <summary>
    /// 退单统计Dto
    /// </summary>
    public class ReturnReportDto
    {
        /// <summary>
        /// Id
        /// </summary>
        [Description("订单编号")]
        public string Id { get; set; }
        
        /// <summary>
        /// 单据编码
        /// </summary>
        [Description("退货单号")]
        public string BillCode { get; set; }

        /// <summary>
        /// 关联单据编码
        /// </summary>
        [Description("消费单号")]
        public string SourceBillCode { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        
        /// <summary>
        /// 卡姓名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { get; set; }
        
        /// <summary>
        /// 商品类型
        /// </summary>
        [Description("商品类型")]
        public string GoodsType { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Description("商品编码")]
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Description("商品名称")]
        public string GoodsName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Description("退款数量")]
        public string Number { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        [Description("退款金额")]
        public string TotalMoney { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        [Description("退款方式")]
        public string Payments { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        [Description("操作员")]
        public string UserName { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        [Description("门店")]
        public string ShopName { get; set; }

        /// <summary>
        /// 消费时间
        /// </summary>
        [Description("退款时间")]
        public string CreateTime { get; set; }
        
        /// <summary>
        /// 会员删除状态(0-正常，1-卡已删除）
        /// </summary>
        [Description("会员删除状态")]
        [Ignore]
        public int MemDelStatus { get; set; }
        
        /// <summary>
        /// 产品删除状态(0-正常，1-商品已删除）
        /// </summary>
        [Description("产品删除状态")]
        [Ignore]
        public int ProDelStatus { get; set; } = 0;

        /// <summary>
        /// 是否称重类型(0-不是称重类型，1-称重类型）
        /// </summary>
        [Ignore]
        public int IsWeighable { get; set; }

        /// <summary>
        /// 规格类型(0-标准，1-多规格)
        /// </summary>
        [Ignore]
        public int SpecsType { get; set; }
    }
}
