/*
 * Entity Framework configuration that maps MemberTag to the tbl_member_memtag table, keyed by Id,
 * with CompID marked as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.Member
{
    public class MemberTagMapping : EntityTypeConfiguration<MemberTag>
    {
        public MemberTagMapping()
        {
            this.ToTable("tbl_member_memtag");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
