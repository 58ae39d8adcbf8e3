namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单查询
    /// </summary>
    public class ReservationOrderStatus
    {
        // the Status values of a reservation order: 0 waiting for the deposit, 1 booked, 2 cancelled, 5 consumed
        public const int WaitDeposit = 0, ToBook = 1, Cancel = 2, Completed = 5;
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
