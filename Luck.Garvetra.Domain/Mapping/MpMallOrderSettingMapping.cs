/*
 * Maps the MpMallOrderSetting entity to table mp_mall_order_setting, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpMallOrderSettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpMallOrderSetting>
    {
        public MpMallOrderSettingMapping()
        {
            ToTable("mp_mall_order_setting");
            HasKey(l => l.Id);
        }
    }
}
