/*
 * Maps the MemberDelayLog entity to table tbl_member_delay_log, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemberDelayLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemberDelayLog>
    {
        public MemberDelayLogMapping()
        {
            ToTable("tbl_member_delay_log");
            HasKey(l => l.Id);
        }
    }
}
