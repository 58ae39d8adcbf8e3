/*
 * Maps WxCardTicketUseLog to wx_card_ticket_use_log, keyed on Id. ShopID is required with a
 * 50-character limit, and CompID is required.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxCardTicketUseLogMapping : EntityTypeConfiguration<WxCardTicketUseLog>
    {

        public WxCardTicketUseLogMapping()
        {
            this.ToTable("wx_card_ticket_use_log");
            this.HasKey(f=>f.Id);
            this.Property(f => f.ShopID).HasMaxLength(50).IsRequired();
            this.Property(f => f.CompID).IsRequired(); 
        }

    }
}
