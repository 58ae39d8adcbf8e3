/*
 * Maps RestaurantEquipment onto table tbl_restaurant_equipment, whose rows Entity Framework
 * identifies by the Id key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RestaurantEquipmentMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RestaurantEquipment>
    {
        public RestaurantEquipmentMapping()
        {
            ToTable("tbl_restaurant_equipment");
            HasKey(l => l.Id);
        }
    }
}
