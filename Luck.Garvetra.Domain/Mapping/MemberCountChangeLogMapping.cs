/*
 * Maps the MemberCountChangeLog entity to table tbl_member_count_log, without the change part,
 * keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemberCountChangeLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemberCountChangeLog>
    {
        public MemberCountChangeLogMapping()
        {
            ToTable("tbl_member_count_log");
            HasKey(l => l.Id);
        }
    }
}
