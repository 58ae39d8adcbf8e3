/*
 * Entity Framework configuration that maps MpHomeSettingGood to the mp_home_setting_good table,
 * with Id as the primary key and CompID marked as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.MP
{
    public class MpHomeSettingGoodMapping : EntityTypeConfiguration<MpHomeSettingGood>
    {
        public MpHomeSettingGoodMapping()
        {
            this.ToTable("mp_home_setting_good");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
