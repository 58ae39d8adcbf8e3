/*
 * Entity Framework configuration mapping MPMallOrderReceivingWay to table
 * mp_mall_order_receiving_way, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPMallOrderReceivingWayMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPMallOrderReceivingWay>
    {
        public MPMallOrderReceivingWayMapping()
        {
            ToTable("mp_mall_order_receiving_way");
            HasKey(l => l.Id);
        }
    }
}
