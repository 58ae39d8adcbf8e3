/*
 * Maps the MpHomeSettingNotice entity to table mp_home_setting_notice, using its Id property as
 * the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpHomeSettingNoticeMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpHomeSettingNotice>
    {
        public MpHomeSettingNoticeMapping()
        {
            ToTable("mp_home_setting_notice");
            HasKey(l => l.Id);
        }
    }
}
