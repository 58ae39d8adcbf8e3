/*
 * A plain holder with no logic: member and bill identifiers, money amounts as decimals, integer
 * codes for status, delivery, source and order type, and typed lists for details, payments and
 * coupons.
 */
using System.Collections.Generic;
using Luck.Garvetra.DTO;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 商城支付时暂存的下单内容，明细、支付与优惠券为已解析的列表
    /// </summary>
    public class MallPayMessageNewDto
    {
        public string MemID { get; set; }
        public string BillCode { get; set; }
        public int Status { get; set; }
        public int LogisticsWay { get; set; }
        public string ConsigneeID { get; set; }
        public decimal Postage { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal DiscountMoney { get; set; }
        public decimal CouponAmount { get; set; }
        public decimal ActivityAmount { get; set; }
        public decimal ZeroAmount { get; set; }
        public decimal SingleAmount { get; set; }
        public int Source { get; set; }
        public int OrderType { get; set; }
        public string Remark { get; set; }
        public string MemberPwd { get; set; }
        /// <summary>
        /// The same detail type that OrderInputDto carries for commission reckoning.
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }
        /// <summary>
        /// Each payment's PayType and PayWay are derived from its PaymentCode, so that code must be
        /// set.
        /// </summary>
        public List<OrderPaymentDto> Payments { get; set; }
        public List<OrderUseConponDto> Conpons { get; set; }
    }
}
