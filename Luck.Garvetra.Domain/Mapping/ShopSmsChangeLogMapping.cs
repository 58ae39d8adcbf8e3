/*
 * Maps ShopSmsChangeLog onto table tbl_shop_sms_change_log, and Entity Framework identifies each
 * row by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ShopSmsChangeLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ShopSmsChangeLog>
    {
        public ShopSmsChangeLogMapping()
        {
            ToTable("tbl_shop_sms_change_log");
            HasKey(l => l.Id);
        }
    }
}
