/*
 * Maps SysPaymentConfig onto table sys_payment_config, with the Id property serving as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SysPaymentConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SysPaymentConfig>
    {
        public SysPaymentConfigMapping()
        {
            ToTable("sys_payment_config");
            HasKey(l => l.Id);
        }
    }
}
