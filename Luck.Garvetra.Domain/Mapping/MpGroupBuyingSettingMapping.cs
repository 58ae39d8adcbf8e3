/*
 * Maps the MpGroupBuyingSetting entity to table mp_groupbuying_setting, using its Id property as
 * the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpGroupBuyingSettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpGroupBuyingSetting>
    {
        public MpGroupBuyingSettingMapping()
        {
            ToTable("mp_groupbuying_setting");
            HasKey(l => l.Id);
        }
    }
}
