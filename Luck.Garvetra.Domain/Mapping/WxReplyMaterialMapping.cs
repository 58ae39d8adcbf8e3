/*
 * Maps WxReplyMaterial to the wx_replymaterial table with Id as primary key. CompID is required,
 * and no other property rules are added.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxReplyMaterialMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxReplyMaterial>
    {
        public WxReplyMaterialMapping()
        {
            this.ToTable("wx_replymaterial");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
