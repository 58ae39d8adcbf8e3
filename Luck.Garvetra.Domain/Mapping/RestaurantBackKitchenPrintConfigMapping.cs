/*
 * Maps RestaurantBackKitchenPrintConfig to table tbl_restaurant_backkitchen_printconfig, where
 * backkitchen and printconfig are single words, with Id as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantBackKitchenPrintConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantBackKitchenPrintConfig>
    {
        public RestaurantBackKitchenPrintConfigMapping()
        {
            ToTable("tbl_restaurant_backkitchen_printconfig");
            HasKey(l => l.Id);
        }
    }
}
