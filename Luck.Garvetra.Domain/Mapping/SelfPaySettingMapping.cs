/*
 * Maps the SelfPaySetting entity onto table tbl_self_pay_setting, with Id as its primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SelfPaySettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SelfPaySetting>
    {
        public SelfPaySettingMapping()
        {
            ToTable("tbl_self_pay_setting");
            HasKey(l => l.Id);
        }
    }
}
