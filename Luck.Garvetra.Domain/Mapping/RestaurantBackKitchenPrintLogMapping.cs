/*
 * Maps RestaurantBackKitchenPrintLog to table tbl_restaurant_backkitchen_printlog, with the same
 * one-word backkitchen naming as the print config table, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantBackKitchenPrintLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantBackKitchenPrintLog>
    {
        public RestaurantBackKitchenPrintLogMapping()
        {
            ToTable("tbl_restaurant_backkitchen_printlog");
            HasKey(l => l.Id);
        }
    }
}
