/*
 * Maps WxReplyMsg to the wx_reply_msg table, keyed on Id. CompID is marked required, and other
 * columns follow conventions.
 */
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxReplyMsgMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxReplyMsg>
    {
        public WxReplyMsgMapping()
        {
            this.ToTable("wx_reply_msg");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
