/*
 * Maps SysRefererConfig onto table sys_referer_config, with the Id property serving as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SysRefererConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SysRefererConfig>
    {
        public SysRefererConfigMapping()
        {
            ToTable("sys_referer_config");
            HasKey(l => l.Id);
        }
    }
}
