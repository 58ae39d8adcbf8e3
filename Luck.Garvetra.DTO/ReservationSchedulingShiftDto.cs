namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约班次表 Luck_ReservationSchedulingShift
    /// </summary>
    public class ReservationSchedulingShiftDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商家ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 班次名称
        /// </summary>
        public string ShiftName { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public int IsDelete { get; set; }
        /// <summary>
        /// 时间段
        /// </summary>
        public string TimeSlot { get; set; }
        /// <summary>
        /// Technician id added to the shift row; it is not part of the shift table columns listed
        /// above.
        /// </summary>
        public string tecId { get; set; }
    }
}
