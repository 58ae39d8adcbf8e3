/*
 * Maps the ConponSendLog entity to table tbl_conpon_send_log, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ConponSendLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ConponSendLog>
    {
        public ConponSendLogMapping()
        {
            ToTable("tbl_conpon_send_log");
            HasKey(l => l.Id);
        }
    }
}
