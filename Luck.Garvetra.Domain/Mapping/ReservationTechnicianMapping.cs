/*
 * Maps ReservationTechnician to tbl_reservation_technician, keyed by Id; ShopID is required and
 * limited to 50 characters, and CompID is required as well.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ReservationTechnicianMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ReservationTechnician>
    {
        #region 构造函数

        public ReservationTechnicianMapping()
        {
            ToTable("tbl_reservation_technician");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
