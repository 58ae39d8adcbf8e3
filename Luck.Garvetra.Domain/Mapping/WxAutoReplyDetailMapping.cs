/*
 * Maps WxAutoReplyDetail to the wx_autoreply_detail table with Id as primary key. CompID is
 * required, and no other property constraints are set.
 */
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxAutoReplyDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxAutoReplyDetail>
    {
        public WxAutoReplyDetailMapping()
        {
            this.ToTable("wx_autoreply_detail");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
