/*
 * Maps the MemberSwingCardLog entity to table tbl_member_swingcard_log, using its Id property as
 * the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemberSwingCardLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemberSwingCardLog>
    {
        public MemberSwingCardLogMapping()
        {
            ToTable("tbl_member_swingcard_log");
            HasKey(l => l.Id);
        }
    }
}
