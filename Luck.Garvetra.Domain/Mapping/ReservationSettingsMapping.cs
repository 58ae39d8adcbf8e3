/*
 * Maps ReservationSettings to tbl_reservation_settings, keyed by Id, with only CompID marked as a
 * required column.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ReservationSettingsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ReservationSettings>
    {
        #region 构造函数
        public ReservationSettingsMapping()
        {
            ToTable("tbl_reservation_settings");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
