/*
 * Entity Framework configuration that maps MemberLevelUpgrade to the tbl_member_level_upgrade
 * table, with Id as the primary key and CompID marked as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.Member
{
    public class MemberLevelUpgradeMapping : EntityTypeConfiguration<MemberLevelUpgrade>
    {
        public MemberLevelUpgradeMapping()
        {
            this.ToTable("tbl_member_level_upgrade");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
