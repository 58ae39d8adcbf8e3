/*
 * Maps OrderVenueTime to table tbl_order_venue_time and tells Entity Framework that Id is the key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderVenueTimeMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderVenueTime>
    {
        public OrderVenueTimeMapping()
        {
            ToTable("tbl_order_venue_time");
            HasKey(l => l.Id);
        }
    }
}
