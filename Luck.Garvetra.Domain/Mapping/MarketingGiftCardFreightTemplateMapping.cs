/*
 * Entity Framework configuration mapping the MarketingGiftCardFreightTemplate entity to table
 * tbl_marketing_giftcard_freight_template, with its Id property as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftCardFreightTemplateMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftCardFreightTemplate>
    {
        public MarketingGiftCardFreightTemplateMapping()
        {
            ToTable("tbl_marketing_giftcard_freight_template");
            HasKey(l => l.Id);
        }
    }
}
