/*
 * Entity Framework configuration mapping MarketingGiftCardWriteOffLog to table
 * tbl_marketing_giftcard_writeoff_log, with its Id property as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftCardWriteOffLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftCardWriteOffLog>
    {
        public MarketingGiftCardWriteOffLogMapping()
        {
            ToTable("tbl_marketing_giftcard_writeoff_log");
            HasKey(l => l.Id);
        }
    }
}
