/*
 * Maps SmsHis to the smshis table, keyed on the upper-case ID property rather than Id.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class SmsHisMapping : EntityTypeConfiguration<SmsHis>
    {
        public SmsHisMapping()
        {
            this.ToTable("smshis");
            this.HasKey(l => l.ID);
        }
    }
}
