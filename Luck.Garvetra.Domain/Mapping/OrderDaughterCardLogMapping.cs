/*
 * Maps OrderDaughterCardLog to tbl_order_daughtercard_log, keyed by Id, requiring CompID and a
 * ShopID no longer than 50 characters.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderDaughterCardLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderDaughterCardLog>
    {
        public OrderDaughterCardLogMapping()
        {
            ToTable("tbl_order_daughtercard_log");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
    }
}
