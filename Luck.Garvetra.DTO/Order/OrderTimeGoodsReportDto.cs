using System.ComponentModel;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 计时商品导出Dto
    /// </summary>
    public class OrderTimeGoodsReportDto
    {
        /// <summary>
        /// Id
        /// </summary>
        [Description("订单编号")]
        public string Id { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        [Description("单据编码")]
        public string BillCode { get; set; }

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
        /// 规格名称
        /// </summary>
        [Description("规格")]
        public string SpecsName { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [Description("开始时间")]
        [Ignore]
        public string StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [Description("结束时间")]
        [Ignore]
        public string EndTime { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        [Description("时长")]
        public string ChargingDuration { get; set; }

        /// <summary>
        /// 停钟时长
        /// </summary>
        [Description("停钟时长")]
        public string ClockStopChargingDuration { get; set; }

        /// <summary>
        /// 折后金额
        /// </summary>
        [Description("折后金额")]
        public string DiscountMoney { get; set; }
        
        /// <summary>
        /// 合计（未打折金额）
        /// </summary>
        [Description("合计")]
        public string TotalMoney { get; set; }
        
        /// <summary>
        /// 优惠金额
        /// </summary>
        [Description("优惠金额")]
        public string PrefMoney { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        [Description("实付金额")]
        public string PaidMoney { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        [Description("操作员")]
        public string UserName { get; set; }

        /// <summary>
        /// 操作人ID
        /// </summary>
        [Ignore]
        public string CreateUid { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [Ignore]
        public string ShopID { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        [Description("门店")]
        public string ShopName { get; set; }

        /// <summary>
        /// 消费时间
        /// </summary>
        [Description("消费时间")]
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
        /// 可退数量
        /// </summary>
        [Description("可退数量")]
        [Ignore]
        public decimal RefundableQty { get; set; }
        
        /// <summary>
        /// 优惠金额
        /// </summary>
        [Description("优惠金额")]
        [Ignore]
        public decimal DiscountAmount { get; set; }

        /// <summary>
        /// 电子券优惠金额
        /// </summary>
        [Description("电子券优惠金额")]
        [Ignore]
        public decimal CouponAmount { get; set; }
        
        /// <summary>
        /// Carries no Description and no Ignore attribute, unlike every other property in this row,
        /// so any code that builds export columns or headers from those attributes handles it
        /// differently from its neighbours. Check how the exporter treats a property with neither
        /// before relying on it showing or hiding. Nothing else in this type refers to it; its
        /// value comes only from whoever fills the row. It differs from Id, which holds the order
        /// number, and keeping the two apart matters when a detail row is looked up by key.
        /// </summary>
        public string GoodsTimeDetailID { get; set; }
    }
}
