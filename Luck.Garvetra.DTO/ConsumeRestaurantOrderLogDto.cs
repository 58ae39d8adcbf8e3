namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 供顾客扫码点餐用的传输类
    /// </summary>
    public class ConsumeRestaurantOrderLogDto
    {
        /// <summary>
        /// 叫号编号
        /// </summary>
        public string CallNo { get; set; }
        /// <summary>
        /// 餐饮订单Id
        /// </summary>
        public string OrderId { get; set; }
    }
}
