/*
 * Maps the MpHomeSetting entity to table mp_home_setting, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpHomeSettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpHomeSetting>
    {
        public MpHomeSettingMapping()
        {
            ToTable("mp_home_setting");
            HasKey(l => l.Id);
        }
    }
}
