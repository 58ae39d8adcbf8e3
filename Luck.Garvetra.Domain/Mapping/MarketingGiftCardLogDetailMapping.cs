/*
 * Entity Framework configuration mapping MarketingGiftCardLogDetail to table
 * tbl_marketing_giftcard_log_detail, with its Id property as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftCardLogDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftCardLogDetail>
    {
        public MarketingGiftCardLogDetailMapping()
        {
            ToTable("tbl_marketing_giftcard_log_detail");
            HasKey(l => l.Id);
        }
    }
}
