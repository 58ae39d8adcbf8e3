namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 员工排班 (tbl_reservation_staff_scheduling): the shift group a staff member works in.
    /// </summary>
    public class ReservationStaffScheduling : GarvetraCreateEntityBase
    {
        public string GroupID { get; set; }
        public string StaffID { get; set; }
    }
}
