/*
 * Entity Framework configuration mapping MarketingGiftcardSection to table
 * tbl_marketing_giftcard_section, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftcardSectionMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftcardSection>
    {
        public MarketingGiftcardSectionMapping()
        {
            ToTable("tbl_marketing_giftcard_section");
            HasKey(l => l.Id);
        }
    }
}
