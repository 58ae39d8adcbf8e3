/*
 * Maps the MPDeliveryRuleSetting entity to table mp_delivery_rule_setting, using its Id property
 * as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPDeliveryRuleSettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPDeliveryRuleSetting>
    {
        public MPDeliveryRuleSettingMapping()
        {
            ToTable("mp_delivery_rule_setting");
            HasKey(l => l.Id);
        }
    }
}
