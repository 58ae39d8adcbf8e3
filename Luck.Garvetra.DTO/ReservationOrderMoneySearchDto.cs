namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单价格查询
    /// </summary>
    public class ReservationOrderMoneySearchDto
    {
        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectID { get; set; }
        /// <summary>
        /// 时间段
        /// </summary>
        public string TimeSlot { get; set; }
        /// <summary>
        /// 日期标识
        /// </summary>
        public long ResDate { get; set; }
    }

    /// <summary>
    /// 订金支付
    /// </summary>
    public class DepositPaymentDto : OrderPaymentDto
    {
        /// <summary>
        /// 1用于找零,2收取订金
        /// </summary>
        public int ChangeType { get; set; }
    }
}
