/*
 * Maps OrderDaughterCardDetail to tbl_order_daughtercard_detail, using Id as primary key and
 * treating CompID as a required column.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderDaughterCardDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderDaughterCardDetail>
    {
        public OrderDaughterCardDetailMapping()
        {
            ToTable("tbl_order_daughtercard_detail");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
    }
}
