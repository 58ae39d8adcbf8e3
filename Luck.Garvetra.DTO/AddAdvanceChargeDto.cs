namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// One advance charge against a hanging order, paid by the given method and optionally
    /// authorised with the member's password.
    /// </summary>
    public class AddAdvanceChargeDto
    {
        /// <summary>
        /// 挂单单号
        /// </summary>
        public string HangingOrderID { get; set; }


        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PaymentAmount { get; set; }
        /// <summary>
        /// 支付方式编号（现金、立码、支付宝、微信、其他）
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// Shop the charge is booked to.
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 支付内容
        /// </summary>
        public string PayContent { get; set; }

        /// <summary>
        /// 会员密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 会员
        /// </summary>
        public string MemberID { get; set; }
    }
}
