/*
 * Maps the MarketingGiftcard entity to table tbl_marketing_giftcard, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftcardMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftcard>
    {
        public MarketingGiftcardMapping()
        {
            ToTable("tbl_marketing_giftcard");
            HasKey(l => l.Id);
        }
    }
}
