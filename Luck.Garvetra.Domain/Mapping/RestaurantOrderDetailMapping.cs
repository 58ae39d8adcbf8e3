/*
 * Maps RestaurantOrderDetail to table tbl_restaurant_order_detail with Id as key; other column
 * settings come from conventions or the entity itself.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantOrderDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantOrderDetail>
    {
        public RestaurantOrderDetailMapping()
        {
            ToTable("tbl_restaurant_order_detail");
            HasKey(l => l.Id);
        }
    }
}
