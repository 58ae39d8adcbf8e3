/*
 * Maps the CashierSetting entity to table tbl_cashier_setting, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CashierSettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CashierSetting>
    {
        public CashierSettingMapping()
        {
            ToTable("tbl_cashier_setting");
            HasKey(l => l.Id);
        }
    }
}
