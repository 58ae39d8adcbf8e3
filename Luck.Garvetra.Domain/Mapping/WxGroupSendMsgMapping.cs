/*
 * Maps WxGroupSendMsg to the wx_group_send_msg table with Id as primary key. CompID is marked
 * required, so its column is non-nullable.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxGroupSendMsgMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxGroupSendMsg>
    {
        public WxGroupSendMsgMapping()
        {
            this.ToTable("wx_group_send_msg");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
