/*
 * Maps ReservationStaffScheduling to tbl_reservation_staff_scheduling, using Id as primary key and
 * CompID as a required column that cannot be null.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ReservationStaffSchedulingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ReservationStaffScheduling>
    {
        #region 构造函数
        public ReservationStaffSchedulingMapping()
        {
            ToTable("tbl_reservation_staff_scheduling");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
