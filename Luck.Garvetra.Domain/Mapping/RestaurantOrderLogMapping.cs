/*
 * Maps RestaurantOrderLog to table tbl_restaurant_order_log and sets Id as its primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantOrderLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantOrderLog>
    {
        public RestaurantOrderLogMapping()
        {
            ToTable("tbl_restaurant_order_log");
            HasKey(l => l.Id);
        }
    }
}
