namespace Luck.Garvetra.Domain.Entities
{
    public class ReservationSchedulingShift : GarvetraCreateEntityBase
    {
        public int IsDelete { get; set; }
        public string ShiftName { get; set; }
        public string ShopID { get; set; }
        public string TimeSlot { get; set; }
    }
}
