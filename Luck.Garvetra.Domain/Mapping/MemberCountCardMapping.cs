/*
 * Maps the MemberCountCard entity to table tbl_member_count_card, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemberCountCardMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemberCountCard>
    {
        public MemberCountCardMapping()
        {
            ToTable("tbl_member_count_card");
            HasKey(l => l.Id);
        }
    }
}
