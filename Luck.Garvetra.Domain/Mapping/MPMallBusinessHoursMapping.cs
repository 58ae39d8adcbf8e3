/*
 * Maps the MPMallBusinessHours entity to table mp_mall_business_hours, using its Id property as
 * the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPMallBusinessHoursMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPMallBusinessHours>
    {
        public MPMallBusinessHoursMapping()
        {
            ToTable("mp_mall_business_hours");
            HasKey(l => l.Id);
        }
    }
}
