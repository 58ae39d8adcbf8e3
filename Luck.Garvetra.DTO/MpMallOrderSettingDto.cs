namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Order timeouts. CancelOrderTime is in minutes and may be fractional. DeliveryConfirmTime and
    /// ExpressConfirmTime are whole days.
    /// </summary>
    public class MpMallOrderSettingDto
    {
        /// <summary>
        /// Settings record key.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 未付款订单自动取消时间（分钟）
        /// </summary>
        public decimal CancelOrderTime { get; set; }
        /// <summary>
        /// 订单自动确认收货时间（天）
        /// </summary>
        public int DeliveryConfirmTime { get; set; }
        /// <summary>
        /// 订单自动完成时间（天）
        /// </summary>
        public int ExpressConfirmTime { get; set; }
    }
}
