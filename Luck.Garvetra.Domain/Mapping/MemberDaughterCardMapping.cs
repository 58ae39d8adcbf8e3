/*
 * Maps the MemberDaughterCard entity to table tbl_member_daughtercard, written without an
 * underscore, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemberDaughterCardMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemberDaughterCard>
    {
        public MemberDaughterCardMapping()
        {
            ToTable("tbl_member_daughtercard");
            HasKey(l => l.Id);
        }
    }
}
