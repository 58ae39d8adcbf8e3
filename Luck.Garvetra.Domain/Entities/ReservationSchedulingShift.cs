/*
 * Holds one shift: its name, its shop and a TimeSlot kept as a single string.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 排班班次 (tbl_reservation_scheduling_shift).
    /// </summary>
    public class ReservationSchedulingShift : GarvetraEntityBase
    {
        public string ShiftName { get; set; }
        public string ShopID { get; set; }
        public string TimeSlot { get; set; }
    }
}
