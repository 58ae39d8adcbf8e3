/*
 * Entity Framework configuration mapping MarketingGiftcardSetting to table
 * tbl_marketing_giftcard_setting, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGiftcardSettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGiftcardSetting>
    {
        public MarketingGiftcardSettingMapping()
        {
            ToTable("tbl_marketing_giftcard_setting");
            HasKey(l => l.Id);
        }
    }
}
