namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约班次输入参数
    /// </summary>
    public class ReservationSchedulingShiftInputDto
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
        /// 时间段,多个半角逗号拼接
        /// </summary>
        public string TimeSlot { get; set; }
    }
}
