using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 消费单
    /// </summary>
    public class VenueConsumeBillDto : ConsumeBillBaseDto
    {
        /// <summary>
        /// 开单信息
        /// </summary>
        public ConsumeOrderInputDto Order { get; set; }
        /// <summary>
        /// 开单明细
        /// </summary>
        public List<VenueOrderDetailInputDto> Details { get; set; }

        /// <summary>
        /// 消费记录会员密码
        /// </summary>
        public string MemberPwd { get; set; }
        //台球结账插入，记录主台ID
        public string MainID { get; set; }

        /// <summary>
        /// API版本号
        /// </summary>
        public int APIVersionNumber { get; set; }
    }

    /// <summary>
    /// 结账反向单
    /// </summary>
    public class InverseVenueConsumeDto: VenueOpenDto
    {
        /// <summary>
        /// Payments used when a settled bill is reversed; the opening data comes from VenueOpenDto.
        /// </summary>
        public List<OrderPaymentDto> Payments { get; set; }

        /// <summary>
        /// 消费记录会员密码
        /// </summary>
        public string MemberPwd { get; set; }

        /// <summary>
        /// API版本号
        /// </summary>
        public int APIVersionNumber { get; set; }
    }

    /// <summary>
    /// 开台包时反向
    /// </summary>
    public class VenueConsumeInverseDto {
        /// <summary>
        /// 订单id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 开台信息
        /// </summary>
        public List<VenueOrderDetailInputDto> Details { get; set; }
    }

    /// <summary>
    /// 台球开台信息
    /// </summary>
    public class VenueConsumeBillVersaDto : VenueConsumeBillDto
    {
        /// <summary>
        /// 计费方式
        /// </summary>
        public int ChargesType { get; set; }
        /// <summary>
        /// 包时时间（增加-为减少）
        /// </summary>
        public long HaveTime { get; set; }
        /// <summary>
        /// 平台计时费用结算时间
        /// </summary>
        public long BillingTime { get; set; }
        /// <summary>
        /// 套餐id
        /// </summary>
        public string ComboID { get; set; }
    }

    /// <summary>
    /// 试算台球账单金额
    /// </summary>
    public class CalculateVenueBillDto
    {
        /// <summary>
        /// Order header used for a trial calculation of the bill amount only.
        /// </summary>
        public ConsumeOrderInputDto Order { get; set; }

        /// <summary>
        /// Table time lines whose amounts are worked out in the trial.
        /// </summary>
        public List<VenueOrderDetailInputDto> Details { get; set; }

        /// <summary>
        /// Coupons applied in the trial; the field keeps the spelling "Conpons" because the JSON
        /// key comes from it.
        /// </summary>
        public List<OrderUseConponDto> Conpons { get; set; }
    }

    /// <summary>
    /// 台球退款结账
    /// </summary>
    public class VenueRefundBillDto
    {
        /// <summary>
        /// 退款订单ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 台球结账单ID集合
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 场地ID
        /// </summary>
        public string VenueID { get; set; }
        /// <summary>
        /// 退款渠道
        /// </summary>
        public int Source { get; set; }

        /// <summary>
        /// 渠道码
        /// </summary>
        public string PaymentCode { get; set; }


        /// <summary>
        /// Amount to return on each payment method; the split is set by the caller, not derived
        /// here.
        /// </summary>
        public List<OrderRefundPayInputDto> RefundPayments { get; set; }
        /// <summary>
        /// 退款人操作密码
        /// </summary>
        public string RevokePwd { get; set; }
    }

    /// <summary>
    /// 消费明细账
    /// </summary>
    public class OrderVenueDetailInputDto
    {
        /// <summary>
        /// 明细ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 场地ID
        /// </summary>
        public string VenueID { get; set; }

        /// <summary>
        /// 场地名称
        /// </summary>
        public string VenueName { get; set; }
        /// <summary>
        /// 桌台价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 套餐金额小计
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 优惠金额小计
        /// </summary>
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 抵用劵金额小计
        /// </summary>
        public decimal CouponAmount { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
    }

    /// <summary>
    /// 消费明细账
    /// </summary>
    public class OrderVenueDetailOutputDto
    {
        /// <summary>
        /// Output line for one table session; TimeLength is preformatted text, while StartTime and
        /// EndTime keep the raw long values.
        /// </summary>
        public string Id { get; set; }
        public string VenueID { get; set; }
        public string VenueName { get; set; }
        /// <summary>
        /// 桌台价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 用时
        /// </summary>
        public string TimeLength { get; set; }
        /// <summary>
        /// 套餐金额小计
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 优惠折扣小计
        /// </summary>
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 抵用劵金额小计
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 可退款数量
        /// </summary>
        public decimal RefundableQty { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// Main table id when tables are joined; a line with no joined table would leave it empty.
        /// </summary>
        public string MainID { get; set; }
        public string RegionName { get; set; }
        /// <summary>
        /// Two charge fields sit side by side: ChargesType as an int and ChargeType as a string,
        /// and both are carried.
        /// </summary>
        public int ChargesType { get; set; }
        /// <summary>
        /// Int flag rather than bool, matching NoCharge on the input detail.
        /// </summary>
        public int NoCharge { get; set; }
        /// <summary>
        /// Int flag; the lower-case name is kept for the JSON key clients read.
        /// </summary>
        public int haveTimeLog { get; set; }

        public string ChargeType { get; set; }
        };

    /// <summary>
    /// 开台
    /// </summary>
    public class VenueOpenDto
    {
        /// <summary>
        ///当前消费单总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 台球ID
        /// </summary>
        public string VenueID { get; set; }

        /// <summary>
        /// Member billed for the table; it can be empty when no member is attached.
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 计费方式
        /// </summary>
        public int ChargesType { get; set; }
        /// <summary>
        /// 包时时间（增加-为减少）
        /// </summary>
        public long HaveTime { get; set; }

        /// <summary>
        /// 套餐ID
        /// </summary>
        public string ComboID { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 扣款成本价
        /// </summary>
        public decimal CostMemPrice { get; set; }
    }

    /// <summary>
    /// 台球转商品
    /// </summary>
    public class VenueRestingGoodsDto
    {
        /// <summary>
        /// 台费记录
        /// </summary>
        public OrderVenueDetailInputDto Venue { get; set; }

        /// <summary>
        /// 商品信息
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }
    }

    /// <summary>
    /// 台球换台
    /// </summary>
    public class VenueChangeDto
    {
        /// <summary>
        /// 当前台球的台费ID
        /// </summary>
        public string CurrentVenueID { get; set; }
        /// <summary>
        /// 要换的台球ID
        /// </summary>
        public string ChangedVenueID { get; set; }
    }

    /// <summary>
    /// 台球拼台
    /// </summary>
    public class VenueUnionBillDto
    {
        /// <summary>
        /// 主台费ID
        /// </summary>
        public string MainVenueID { get; set; }
        /// <summary>
        /// 附属台费ID
        /// </summary>
        public string UnionVenueID { get; set; }
    }
}
