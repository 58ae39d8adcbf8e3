/*
 * Entity Framework configuration that maps MpHomeSettingRecharge to the mp_home_setting_recharge
 * table, with Id as the primary key and CompID marked as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.MP
{
    public class MpHomeSettingRechargeMapping : EntityTypeConfiguration<MpHomeSettingRecharge>
    {
        public MpHomeSettingRechargeMapping()
        {
            this.ToTable("mp_home_setting_recharge");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
