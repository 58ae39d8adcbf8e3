/*
 * Tells Entity Framework to store MpPrintSetting rows in mp_print_setting, keyed by the Id
 * property.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpPrintSettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpPrintSetting>
    {
        public MpPrintSettingMapping()
        {
            ToTable("mp_print_setting");
            HasKey(l => l.Id);
        }
    }
}
