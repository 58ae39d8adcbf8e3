/*
 * Entity Framework configuration mapping the MarketingGiftCardWriteOffFreightLog entity to table
 * tbl_marketing_giftcard_writeoff_freightlog, with its Id property as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftCardWriteOffFreightLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftCardWriteOffFreightLog>
    {
        public MarketingGiftCardWriteOffFreightLogMapping()
        {
            ToTable("tbl_marketing_giftcard_writeoff_freightlog");
            HasKey(l => l.Id);
        }
    }
}
