/*
 * Maps the MPDeliveryInfo entity to table mp_delivery_info, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPDeliveryInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPDeliveryInfo>
    {
        public MPDeliveryInfoMapping()
        {
            ToTable("mp_delivery_info");
            HasKey(l => l.Id);
        }
    }
}
