/*
 * Maps WxCardTicket to the wx_card_ticket table with Id as primary key. ShopID must be present and
 * no longer than 50 characters, and CompID must be present.
 */
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxCardTicketMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxCardTicket>
    {
        public WxCardTicketMapping()
        {
            this.ToTable("wx_card_ticket");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
