/*
 * Binds CompTransferLog to tbl_comp_transfer_log with ID as the key; the context must register
 * this configuration.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class CompTransferLogMapping : EntityTypeConfiguration<CompTransferLog>
    {
        public CompTransferLogMapping()
        {
            this.ToTable("tbl_comp_transfer_log");
            this.HasKey(l => l.ID);
        }
    }
}
