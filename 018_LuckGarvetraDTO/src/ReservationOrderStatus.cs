namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单查询
    /// </summary>
    public class ReservationOrderStatus
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 订单状态 
        /// </summary>
        public int Status { get; set; }
    }
}
