/*
 * Maps WxAutoSendTicketRule to wx_auto_send_ticket_rule with Id as primary key. ShopID is required
 * and capped at 50 characters, and CompID is required.
 */
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxAutoSendTicketRuleMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxAutoSendTicketRule>
    {
        public WxAutoSendTicketRuleMapping()
        {
            this.ToTable("wx_auto_send_ticket_rule");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
