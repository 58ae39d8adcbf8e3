/*
 * Maps ReservationSchedulingGroup to tbl_reservation_scheduling_group with Id as primary key;
 * ShopID must be non-null and at most 50 characters, and CompID is required.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ReservationSchedulingGroupMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ReservationSchedulingGroup>
    {
        #region 构造函数
        public ReservationSchedulingGroupMapping()
        {
            ToTable("tbl_reservation_scheduling_group");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
