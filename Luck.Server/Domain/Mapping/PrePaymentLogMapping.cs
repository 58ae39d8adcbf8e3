/*
 * Stores PrePaymentLog in tbl_v8_wxmall_prepayment_log keyed by Id; without ToTable EF would
 * derive the table name from the class.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class PrePaymentLogMapping : EntityTypeConfiguration<PrePaymentLog>
    {
        public PrePaymentLogMapping()
        {
            this.ToTable("tbl_v8_wxmall_prepayment_log");
            this.HasKey(l => l.Id);
        }
    }
}
