namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Input for changing the price of an existing order.
    /// </summary>
    public class MpOrderPriceRevisionDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 订单修改价格
        /// </summary>
        public decimal OrderPrice { get; set; }
    }
}
