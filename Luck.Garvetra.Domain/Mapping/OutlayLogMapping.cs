/*
 * Maps OutlayLog to tbl_outlay_log with Id as primary key; ShopID is required and capped at 50
 * characters, and CompID is required.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OutlayLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OutlayLog>
    {
        #region 构造函数

        public OutlayLogMapping()
        {
            ToTable("tbl_outlay_log");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
