/*
 * Maps ReservationStaffSpecialShift onto table tbl_reservation_staff_special_shift; Entity
 * Framework finds, updates and deletes its rows by the Id key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ReservationStaffSpecialShiftMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ReservationStaffSpecialShift>
    {
        public ReservationStaffSpecialShiftMapping()
        {
            ToTable("tbl_reservation_staff_special_shift");
            HasKey(l => l.Id);
        }
    }
}
