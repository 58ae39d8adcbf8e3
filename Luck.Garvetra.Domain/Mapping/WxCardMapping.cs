/*
 * Maps WxCard to the wx_card table with Id as primary key. CompID is marked required, and the rest
 * follow conventions.
 */
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxCardMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxCard>
    {
        public WxCardMapping()
        {
            this.ToTable("wx_card");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
