/*
 * Maps ValueServiceLog to tbl_v8_addedvalue_log keyed by Id, a table name that does not follow the
 * class name.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class ValueServiceLogMapping : EntityTypeConfiguration<ValueServiceLog>
    {
        public ValueServiceLogMapping()
        {
            this.ToTable("tbl_v8_addedvalue_log");
            this.HasKey(l => l.Id);
        }
    }
}
