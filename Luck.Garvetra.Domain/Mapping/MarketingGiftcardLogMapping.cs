/*
 * Maps the MarketingGiftcardLog entity to table tbl_marketing_giftcard_log, using its Id property
 * as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftcardLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftcardLog>
    {
        public MarketingGiftcardLogMapping()
        {
            ToTable("tbl_marketing_giftcard_log");
            HasKey(l => l.Id);
        }
    }
}
