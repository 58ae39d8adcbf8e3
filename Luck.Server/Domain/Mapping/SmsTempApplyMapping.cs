/*
 * Maps SmsTempApply rows to tbl_v8_smstemp_apply, keyed by Id; only the table and key are
 * configured in this class.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class SmsTempApplyMapping : EntityTypeConfiguration<SmsTempApply>
    {
        public SmsTempApplyMapping()
        {
            this.ToTable("tbl_v8_smstemp_apply");
            this.HasKey(l => l.Id);
        }
    }
}
