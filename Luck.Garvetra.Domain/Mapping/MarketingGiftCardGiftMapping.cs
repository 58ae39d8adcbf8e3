/*
 * Entity Framework configuration mapping MarketingGiftCardGift to table
 * tbl_marketing_giftcard_gift, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftCardGiftMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftCardGift>
    {
        public MarketingGiftCardGiftMapping()
        {
            ToTable("tbl_marketing_giftcard_gift");
            HasKey(l => l.Id);
        }
    }
}
