/*
 * Maps SmsInfo to the smsinfo table; like SmsHis, it keys on the upper-case ID property.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class SmsInfoMapping : EntityTypeConfiguration<SmsInfo>
    {
        public SmsInfoMapping()
        {
            this.ToTable("smsinfo");
            this.HasKey(l => l.ID);
        }
    }
}
