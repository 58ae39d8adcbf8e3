/*
 * Maps WxPushMsgTemplate to the wx_push_msg_template table with Id as primary key. CompID is
 * marked required, so its column cannot hold null.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxPushMsgTemplateMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxPushMsgTemplate>
    {
        public WxPushMsgTemplateMapping()
        {
            this.ToTable("wx_push_msg_template");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
