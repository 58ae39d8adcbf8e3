/*
 * Maps WxAutoReply to the wx_autoreply table, keyed on Id. Only CompID is configured, as a
 * required column.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxAutoReplyMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxAutoReply>
    {
        public WxAutoReplyMapping()
        {
            this.ToTable("wx_autoreply");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
