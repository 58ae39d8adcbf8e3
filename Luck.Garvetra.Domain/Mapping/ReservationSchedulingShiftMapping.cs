/*
 * Maps ReservationSchedulingShift to tbl_reservation_scheduling_shift with Id as primary key;
 * ShopID must be non-null and at most 50 characters, and CompID is required.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ReservationSchedulingShiftMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ReservationSchedulingShift>
    {
        #region 构造函数
        public ReservationSchedulingShiftMapping()
        {
            ToTable("tbl_reservation_scheduling_shift");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
