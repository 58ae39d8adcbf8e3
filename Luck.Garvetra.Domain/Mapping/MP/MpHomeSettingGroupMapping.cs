/*
 * Entity Framework configuration that maps MpHomeSettingGroup to the mp_home_setting_group table,
 * with Id as the primary key and CompID marked as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.MP
{
    public class MpHomeSettingGroupMapping : EntityTypeConfiguration<MpHomeSettingGroup>
    {
        public MpHomeSettingGroupMapping()
        {
            this.ToTable("mp_home_setting_group");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
