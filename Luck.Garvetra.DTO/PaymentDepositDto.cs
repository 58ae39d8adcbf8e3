using Luck.Common.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Pays an advance-charge order: the order header plus its list of payment lines.
    /// </summary>
    public class PaymentDepositDto
    {
        /// <summary>
        /// 订单
        /// </summary>
        public AdvanceChargeOrderDto Order { get; set; }

        /// <summary>
        /// 支付明细
        /// </summary>
        public List<OrderPaymentDto> Payments { get; set; }
    }
    /// <summary>
    /// Header of an advance-charge order; SourceType records which kind of hanging order it came
    /// through.
    /// </summary>
    public class AdvanceChargeOrderDto
    {
        /// <summary>
        /// Hanging order this advance charge belongs to.
        /// </summary>
        public string HangingOrderID { get; set; }
        /// <summary>
        /// 会员
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 经过挂单类型
        /// </summary>
        public int SourceType { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
    }
    /// <summary>
    /// One write-off or refund of a deposit. Id holds either a write-off ID or a write-off count
    /// ID, so the consumer must know which it is from context.
    /// </summary>
    public class RegressionDepositDto
    {
        /// <summary>
        /// 核销ID或者核销次数ID 
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 订单单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 预约订单单号
        /// </summary>
        public string ReservationBillCode { get; set; }
        /// <summary>
        /// 会员
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public decimal RefundAmount { get; set; }
        /// <summary>
        /// 退款支付方式编号（现金、立码、支付宝、微信、其他）
        /// </summary>
        public string RefundCode { get; set; }
        /// <summary>
        /// 记录变动类型
        /// </summary>
        public int ChangeType { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
    }
  
  
    /// <summary>
    /// Request for a deposit paid through a mini-program public-account payment. OpenID identifies
    /// the payer and Data carries the reservation order being paid.
    /// </summary>
    public class DepositMPIndependentPayPublicOrderDto
    {
        /// <summary>
        /// Payer's OpenID in the mini-program.
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// Amount to be paid.
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// Lowercase name, so it binds to a lowercase "code" field in the incoming request.
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// Reservation order this payment settles.
        /// </summary>
        public PayReservationOrderInputDto Data { get; set; }

        /// <summary>
        /// Payment type as a string code.
        /// </summary>
        public string PayType { get; set; }

        /// <summary>
        /// Member the deposit is for.
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// Self-pay record ID.
        /// </summary>
        public string SelfpayId { get; set; }

        /// <summary>
        /// Shop that takes the payment.
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// Master account ID.
        /// </summary>
        public string MasterId { get; set; }
    }
    /// <summary>
    /// One deposit payment option. CardCount is overloaded: 0 means the estimated order amount, 1
    /// means one set, -1 means unlimited, and any value above 0 is a concrete number of sets, so 1
    /// falls in both readings.
    /// </summary>
    public class DepositPaySettingDto
    {
        /// <summary>
        /// 预约单类型（0：赠送 1：现金）
        /// </summary>
        public int PayCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string PayName { get; set; }
        /// <summary>
        /// 预约单金额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 套次数（0：预估单金额，1：套，-1：不限，大于0具体套数）
        /// </summary>
        public int CardCount { get; set; }
    }
    /// <summary>
    /// Secondary-card deduction: which count item and member count, and how many uses to take off.
    /// </summary>
    public class SecondaryCardDetailDto
    {
        /// <summary>
        /// 卡项key(主键)
        /// </summary>
        public string CountID { get; set; }

        /// <summary>
        /// 卡项key(主键)
        /// </summary>
        public string MemberCountID { get; set; }

        /// <summary>
        /// 卡项扣减数量
        /// </summary>
        public int CountDeductionNum { get; set; }
    }

    /// <summary>
    /// Batch of deposit write-offs sharing one SourceType.
    /// </summary>
    public class RegressionDepositInputDto
    {
        /// <summary>
        /// 核销数组
        /// </summary>
        public List<RegressionDepositDto> Data { get; set; }

        /// <summary>
        /// 经过类型
        /// </summary>
        public int SourceType { get; set; }
    }
    /// <summary>
    /// Cancels a resting order; Data lists the deposits to reverse.
    /// </summary>
    public class CancelRestingOrderCs
    {
        /// <summary>
        /// 订单数组
        /// </summary>
        public List<RegressionDepositDto> Data { get; set; }
        /// <summary>
        /// Lowercase id, unlike the sibling class's Id; it binds to whatever field name the caller
        /// sends.
        /// </summary>
        public string id { get; set; }
    }
    /// <summary>
    /// Cancels a reservation order; Data lists the deposits to reverse.
    /// </summary>
    public class CancelReservationOrderCs
    {
        /// <summary>
        /// 订单数组
        /// </summary>
        public List<RegressionDepositDto> Data { get; set; }
        /// <summary>
        /// Reservation to cancel.
        /// </summary>
        public string Id { get; set; }
    }
    /// <summary>
    /// 美容日志列表返回结果集
    /// </summary>
    public class DepositLogListDto
    {
        /// <summary>
        /// 核销ID或者核销次数ID 
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 挂单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 预约挂单单号
        /// </summary>
        public string ReservationBillCode { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PaymentAmount { get; set; }
        /// <summary>
        /// 支付方式编号（现金、立码、支付宝、微信、其他）
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// 交易时间
        /// </summary>
        public long PaymentCreateTime { get; set; }
        /// <summary>
        /// 支付内容
        /// </summary>
        public string PayContent { get; set; }
    }
    /// <summary>
    /// 美容消费日志
    /// </summary>
    public class AdvanceChargeLogsReportDto
    {
        /// <summary>
        /// 挂单单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 预约单单号
        /// </summary>
        public string ReservationBillCode { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardCode { get; set; }
        /// <summary>
        /// 操作最小时间
        /// </summary>
        public DateTime OptMinTime { get; set; }
        /// <summary>
        /// 操作最大时间
        /// </summary>
        public DateTime OptMaxTime { get; set; }
        /// <summary>
        /// 服务门店内码
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 变动类型
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 支付方式编号（现金、立码、支付宝、微信、其他）
        /// </summary>
        public string PaymentCode { get; set; }
    }
    /// <summary>
    /// 美容日志列表返回结果集
    /// </summary>
    public class AdvanceChargeLogListDto
    {
        /// <summary>
        /// 实操日志编号
        /// </summary>
        [Ignore]
        public string Id { get; set; }
        /// <summary>
        /// 挂单单号
        /// </summary>
        [Description("订单号")]
        public string BillCode { get; set; }
        /// <summary>
        /// 预约挂单单号
        /// </summary>
        [Description("预约单号")]
        public string ReservationBillCode { get; set; }
        /// <summary>
        /// Member ID; marked Ignore, like the other raw ID and code fields here, so it stays out of
        /// the described export while the readable *Name field goes in.
        /// </summary>
        [Ignore]
        public string MemID { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        [Description("预付款金额")]
        public decimal PaymentAmount { get; set; }
        /// <summary>
        /// Raw payment method code; the export shows PaymentCodeName instead.
        /// </summary>
        [Ignore]
        public string PaymentCode { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        [Description("预付款支付方式")]
        public string PaymentCodeName { get; set; }
        /// <summary>
        /// 交易时间
        /// </summary>
        [Description("预付款时间")]
        public long PaymentCreateTime { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Description("创建时间")]
        public long CreateTime { get; set; }
        /// <summary>
        /// 变动类型
        /// </summary>
        [Ignore]
        public int Status { get; set; }
        /// <summary>
        /// 变动类型
        /// </summary>
        [Description("变动类型")]
        public string StatusName { get; set; }
        /// <summary>
        /// 服务门店
        /// </summary>
        [Description("门店")]
        public string ShopName { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        [Description("退款金额")]
        public decimal RefundAmount { get; set; }
        /// <summary>
        /// 退款支付方式编号（现金、立码、支付宝、微信、其他）
        /// </summary>
        [Ignore]
        public string RefundCode { get; set; }
        /// <summary>
        /// 退款支付方式
        /// </summary>
        [Description("退款支付方式")]
        public string RefundCodeName { get; set; }
        /// <summary>
        /// 退款时间
        /// </summary>
        [Description("退款时间")]
        public long RefundCreateTime { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        [Ignore]
        public string ShopID { get; set; }
        /// <summary>
        /// 公司编号
        /// </summary>
        [Ignore]
        public int CompID { get; set; }
        /// <summary>
        /// 挂单者
        /// </summary>
        [Ignore]
        public string CreateUid { get; set; }
        /// <summary>
        /// 支付备注
        /// </summary>
        [Description("支付内容")]
        public string PayContent { get; set; }
        /// <summary>
        /// 结算单金额
        /// </summary>
        [Description("结算金额")]
        public decimal SettlementAmount { get; set; }
        /// <summary>
        /// 结算单支付方式编号（现金、立码、支付宝、微信、其他）
        /// </summary>
        [Ignore]
        public string SettlementCode { get; set; }
        /// <summary>
        /// 结算单退款支付方式
        /// </summary>
        [Description("结算支付方式")]
        public string SettlementCodeName { get; set; }
        /// <summary>
        /// 结算单支付明细ID
        /// </summary>
        [Ignore]
        public string SettlementOrderPaymentID { get; set; }
        /// <summary>
        /// 结算单订单ID
        /// </summary>
        [Ignore]
        public string SettlementOrderID { get; set; }
        /// <summary>
        /// 结算时间
        /// </summary>
        [Description("结算时间")]
        public long SettlementCreateTime { get; set; }
        /// <summary>
        /// 记录变动类型
        /// </summary>
        [Ignore]
        public int ChangeType { get; set; }
        /// <summary>
        /// 操作时会员余额ID
        /// </summary>
        [Ignore]
        public string MemberMoneyID { get; set; }
        /// <summary>
        /// 副卡明细
        /// </summary>
        [Ignore]
        public string SecondaryCardDetail { get; set; }
        /// <summary>
        /// 删除订单支付方式编号
        /// </summary>
        [Ignore]
        public string DeletePaymentCode { get; set; }
        /// <summary>
        /// 删除订单支付方式名称
        /// </summary>
        [Description("删除订单支付方式")]
        public string DeletePaymentCodeName { get; set; }
        /// <summary>
        /// 取消订单支付方式编号
        /// </summary>
        [Ignore]
        public string CancelPaymentCode { get; set; }

        /// <summary>
        /// 取消订单支付方式名称
        /// </summary>
        [Description("取消订单支付方式")]
        public string CancelPaymentCodeName { get; set; }
    }


    /// <summary>
    /// 美容交易额统计
    /// </summary>
    public class SumAdvanceChargeLogDto
    {

        /// <summary>
        /// 预存余额支付统计金额
        /// </summary>
        public string sumPaymentAmount { get; set; }

        /// <summary>
        /// 退款总额统计
        /// </summary>
        public string sumRefundAmount { get; set; }

        /// <summary>
        /// 挂单总额统计
        /// </summary>
        public string sumSettlementAmount
        {
            // Totals are strings rather than decimals, so the server decides their formatting
            // before sending.
            get;
            set;
        }
    }
    /// <summary>
    /// 撤销预付款合计
    /// </summary>
    public class RevokeAdvanceChargeTotal
    {
        /// <summary>
        /// 预付款金额
        /// </summary>
        public decimal AdvanceChargeAmount { get; set; }
    }

    /// <summary>
    /// Member count card as seen by the deposit flow. PassType 1 means time-based, with time in
    /// seconds; Number is decimal, so it need not be a whole count.
    /// </summary>
    public class DepositMemberCountCardDto
    {
        /// <summary>
        /// 次数
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        public long PassDate { get; set; }
        /// <summary>
        /// 是否限时卡
        /// </summary>
        public int IsLimit { get; set; }
        /// <summary>
        /// 次卡ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 0.按次 1按时(时间单位为秒)
        /// </summary>
        public int PassType { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
    }

    /// <summary>
    /// Deposit applied to a resting order; CountID is set when the consumption draws on a count
    /// card.
    /// </summary>
    public class RestingOrderDepositDto
    {
        /// <summary>
        /// 预付款金额
        /// </summary>
        public decimal AdvanceChargeAmount { get; set; }
        /// <summary>
        /// 直接消费 当前消费的次卡ID（卡项次数使用ID）
        /// </summary>
        public string CountID { get; set; }
    }
    /// <summary>
    /// Deposit for a reservation order, with its payment lines and the party size.
    /// </summary>
    public class ReservationOrderDepositDto
    {
        /// <summary>
        /// 预约ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 订单单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 预约人数
        /// </summary>
        public int CustomerNum { get; set; }

        /// <summary>
        /// Payment lines that make up the deposit.
        /// </summary>
        public List<DepositPaymentDto> Payments { get; set; }

        /// <summary>
        /// Whether the customer has arrived at the shop.
        /// </summary>
        public bool IsToShop { get; set; }

        /// <summary>
        /// Member password, for payments that need it.
        /// </summary>
        public string MemberPwd { get; set; }

    }
}
