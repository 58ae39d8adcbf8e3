/*
 * Maps RestaurantCodes to table tbl_restaurant_codes and marks Id as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantCodesMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantCodes>
    {
        public RestaurantCodesMapping()
        {
            ToTable("tbl_restaurant_codes");
            HasKey(l => l.Id);
        }
    }
}
