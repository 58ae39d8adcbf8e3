/*
 * Maps SysGiveAccountConfig onto table sys_giveaccount_config, where giveaccount is one word, with
 * Id as key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SysGiveAccountConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SysGiveAccountConfig>
    {
        public SysGiveAccountConfigMapping()
        {
            ToTable("sys_giveaccount_config");
            HasKey(l => l.Id);
        }
    }
}
