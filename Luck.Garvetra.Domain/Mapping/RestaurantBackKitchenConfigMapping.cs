/*
 * Maps RestaurantBackKitchenConfig to tbl_restaurant_backkitchen_config with Id as key, requiring
 * CompID and a ShopID of no more than 50 characters.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantBackKitchenConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantBackKitchenConfig>
    {
        public RestaurantBackKitchenConfigMapping()
        {
            ToTable("tbl_restaurant_backkitchen_config");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
    }
}
