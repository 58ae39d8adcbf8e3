/*
 * Maps the ConponUseLog entity to table tbl_conpon_use_log, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ConponUseLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ConponUseLog>
    {
        public ConponUseLogMapping()
        {
            ToTable("tbl_conpon_use_log");
            HasKey(l => l.Id);
        }
    }
}
