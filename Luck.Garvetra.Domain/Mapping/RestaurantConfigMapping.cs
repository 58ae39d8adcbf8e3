/*
 * Maps the RestaurantConfig entity onto table tbl_restaurant_config, with Id as its one primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantConfig>
    {
        public RestaurantConfigMapping()
        {
            ToTable("tbl_restaurant_config");
            HasKey(l => l.Id);
        }
    }
}
