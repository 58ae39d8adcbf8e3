/*
 * Maps SysMemberConfig to table sys_member_config and declares Id as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SysMemberConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SysMemberConfig>
    {
        public SysMemberConfigMapping()
        {
            ToTable("sys_member_config");
            HasKey(l => l.Id);
        }
    }
}
