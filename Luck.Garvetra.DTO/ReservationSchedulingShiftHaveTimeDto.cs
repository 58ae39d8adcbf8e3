using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 、预约班次（点击修改时使用，含时间区间）
    /// </summary>
    public class ReservationSchedulingShiftHaveTimeDto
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
        /// 时间段区间
        /// </summary>
        public List<TimeSlotAndAvailable> aviList { get; set; }
    }
    /// <summary>
    /// 时间段和可用状态
    /// </summary>
    public class TimeSlotAndAvailable
    {
        /// <summary>
        /// 时间段
        /// </summary>
        public string TimeSlot { get; set; }
        /// <summary>
        /// 1-可用 0-禁止
        /// </summary>
        public int Available { get; set; }
    }
}
