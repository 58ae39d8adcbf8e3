/*
 * Maps WxCustomMenu to the wx_custom_menu table with Id as primary key. CompID is required, and no
 * other property rules are given.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxCustomMenuMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxCustomMenu>
    {
        public WxCustomMenuMapping()
        {
            this.ToTable("wx_custom_menu");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
