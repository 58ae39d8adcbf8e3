namespace Luck.Garvetra.Domain.Entities
{
    public class ReservationStaffScheduling : GarvetraCreateEntityBase
    {
        public string GroupID { get; set; }
        public string StaffID { get; set; }
    }
}
