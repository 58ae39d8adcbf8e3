namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单详情入参
    /// </summary>
    public class ReservationOrderInfoDto
    {
        /// <summary>
        /// 预约项目ID
        /// </summary>
        public string itemId { get; set; }
    }
}
