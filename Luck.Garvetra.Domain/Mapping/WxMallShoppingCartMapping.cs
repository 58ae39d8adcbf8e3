/*
 * Maps WxMallShoppingCart to the wx_mall_shopping_cart table, keyed on Id. CompID is marked
 * required, so it is non-nullable.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxMallShoppingCartMapping : EntityTypeConfiguration<WxMallShoppingCart>
    {

        public WxMallShoppingCartMapping()
        {
            this.ToTable("wx_mall_shopping_cart");
            this.HasKey(f=>f.Id);
            this.Property(f => f.CompID).IsRequired(); 
        }

    }
}
