namespace Luck.Common.Couponsync
{
    /// <summary>
    /// Property names are serialized exactly as written. Renaming any of them changes the JSON body
    /// and therefore the signature.
    /// </summary>
    public class LuckCouponsyncResponse
    {
        /// <summary>
        /// The money fields are integers in fen, so 1999 means 19.99.
        /// </summary>
        public int compid { get; set; }
        /// <summary>
        /// 券记录id
        /// </summary>
        public string couponlog_id { get; set; }
        /// <summary>
        /// 券码
        /// </summary>
        public string coupon_no { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        public string verify_datetime { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string order_no { get; set; }
        /// <summary>
        /// 总价，单位分
        /// </summary>
        public int total_money { get; set; }
        /// <summary>
        /// 优惠，单位分
        /// </summary>
        public int discount_money { get; set; }
        /// <summary>
        /// 抵用金额
        /// </summary>
        public int coupon_amount { get; set; }
    }
}
