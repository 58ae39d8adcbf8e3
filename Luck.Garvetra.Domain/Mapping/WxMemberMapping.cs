/*
 * Maps WxMember to the wx_member table, keyed on Id. OpenID and MemID are each required and
 * limited to 50 characters, and CompID is required as well.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxMemberMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxMember>
    {
        public WxMemberMapping()
        {
            this.ToTable("wx_member");
            this.HasKey(l => l.Id);
            this.Property(l => l.OpenID).HasMaxLength(50).IsRequired();
            this.Property(l => l.MemID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
