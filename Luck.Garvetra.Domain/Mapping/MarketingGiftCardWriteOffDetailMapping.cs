/*
 * Entity Framework configuration mapping MarketingGiftCardWriteOffDetail to table
 * tbl_marketing_giftcard_writeoff_detail, with its Id property as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftCardWriteOffDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftCardWriteOffDetail>
    {
        public MarketingGiftCardWriteOffDetailMapping()
        {
            ToTable("tbl_marketing_giftcard_writeoff_detail");
            HasKey(l => l.Id);
        }
    }
}
