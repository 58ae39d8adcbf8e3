/*
 * Entity Framework configuration that maps MemberTagDel to the tbl_member_memtag_del table, keyed
 * by Id, with CompID marked as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.Member
{
    public class MemberTagDelMapping:EntityTypeConfiguration<MemberTagDel>
    {
        public MemberTagDelMapping()
        {
            this.ToTable("tbl_member_memtag_del");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
