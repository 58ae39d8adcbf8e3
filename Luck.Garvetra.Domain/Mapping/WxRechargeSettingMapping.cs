/*
 * Maps WxRechargeSetting to the wx_recharge_setting table, keyed on Id. CompID is the only
 * required property.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxRechargeSettingMapping : EntityTypeConfiguration<WxRechargeSetting>
    {

        public WxRechargeSettingMapping()
        {
            this.ToTable("wx_recharge_setting");
            this.HasKey(f=>f.Id);
            this.Property(f => f.CompID).IsRequired(); 
        }

    }
}
