namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 商家券批次的展示信息
    /// </summary>
    public class WXBusifavorStocks
    {
        /// <summary>
        /// StockID keys the stock; the other fields are display text and an image URL.
        /// </summary>
        public string StockID { get; set; }
        public string GoodsName { get; set; }
        public string Description { get; set; }
        public string BackgroundColor { get; set; }
        public string CouponImageUrl { get; set; }
    }
}
