/*
 * Entity Framework configuration mapping MemberSwingCardSetting to table
 * tbl_member_swingcard_setting, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemberSwingCardSettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemberSwingCardSetting>
    {
        public MemberSwingCardSettingMapping()
        {
            ToTable("tbl_member_swingcard_setting");
            HasKey(l => l.Id);
        }
    }
}
