namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 员工特殊排班 (tbl_reservation_staff_special_shift).
    /// </summary>
    public class ReservationStaffSpecialShift : GarvetraCreateEntityBase
    {
    }
}
