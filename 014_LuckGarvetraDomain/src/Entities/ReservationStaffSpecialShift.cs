namespace Luck.Garvetra.Domain.Entities
{
    public class ReservationStaffSpecialShift : GarvetraCreateEntityBase
    {
    }
}
