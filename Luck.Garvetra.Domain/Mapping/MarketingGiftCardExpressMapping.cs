/*
 * Entity Framework configuration mapping MarketingGiftCardExpress to table
 * tbl_marketing_giftcard_express, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftCardExpressMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftCardExpress>
    {
        public MarketingGiftCardExpressMapping()
        {
            ToTable("tbl_marketing_giftcard_express");
            HasKey(l => l.Id);
        }
    }
}
