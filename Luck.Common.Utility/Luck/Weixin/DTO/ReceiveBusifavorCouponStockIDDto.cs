namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 商家券发券插件的签名参数
    /// </summary>
    public class ReceiveBusifavorCouponStockIDDto
    {
        public string stock_id { get; set; }
        /// <summary>
        /// All three are plain strings; none is checked for empty.
        /// </summary>
        public string out_request_no { get; set; }
        public string send_coupon_merchant { get; set; }
    }
}
