/*
 * Maps the ConponTransferLog entity to table tbl_conpon_transfer_log, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ConponTransferLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ConponTransferLog>
    {
        public ConponTransferLogMapping()
        {
            ToTable("tbl_conpon_transfer_log");
            HasKey(l => l.Id);
        }
    }
}
