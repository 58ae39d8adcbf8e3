/*
 * Maps the MPShoppingCart entity to table mp_shopping_cart, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPShoppingCartMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPShoppingCart>
    {
        public MPShoppingCartMapping()
        {
            ToTable("mp_shopping_cart");
            HasKey(l => l.Id);
        }
    }
}
