/*
 * Maps SysConsumeConfig onto the sys_-prefixed table sys_consume_config, with Id as its primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SysConsumeConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SysConsumeConfig>
    {
        public SysConsumeConfigMapping()
        {
            ToTable("sys_consume_config");
            HasKey(l => l.Id);
        }
    }
}
