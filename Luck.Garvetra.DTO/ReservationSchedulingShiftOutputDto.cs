namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约班次输出对象
    /// </summary>
    public class ReservationSchedulingShiftOutputDto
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
        /// 时间段半角逗号拼接
        /// </summary>
        public string TimeSlot { get; set; }

        /// <summary>
        /// 是否删除 1.是,0.否
        /// </summary>
        public int IsDelete { get; set; }
    }
}
