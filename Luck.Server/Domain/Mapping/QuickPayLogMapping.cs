/*
 * Maps QuickPayLog to tbl_quickpaylog with Id as primary key; Id must be unique per row for EF
 * tracking.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class QuickPayLogMapping : EntityTypeConfiguration<QuickPayLog>
    {
        public QuickPayLogMapping()
        {
            this.ToTable("tbl_quickpaylog");
            this.HasKey(l => l.Id);
        }
    }
}
