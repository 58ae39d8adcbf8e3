/*
 * Maps RestaurantQRCodeConfig to table tbl_restaurant_qrcode_config, where QRCode becomes
 * lower-case qrcode, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantQRCodeConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantQRCodeConfig>
    {
        public RestaurantQRCodeConfigMapping()
        {
            ToTable("tbl_restaurant_qrcode_config");
            HasKey(l => l.Id);
        }
    }
}
