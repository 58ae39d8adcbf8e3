/*
 * Maps RestaurantOrderUploadLog to table tbl_restaurant_order_upload_log, with Id as the primary
 * key Entity Framework tracks.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantOrderUploadLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantOrderUploadLog>
    {
        public RestaurantOrderUploadLogMapping()
        {
            ToTable("tbl_restaurant_order_upload_log");
            HasKey(l => l.Id);
        }
    }
}
