/*
 * Maps OrderGoodsTimePriceTime to tbl_order_goodstime_pricetime, keyed by Id, with CompID required
 * so its column cannot hold null.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderGoodsTimePriceTimeMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderGoodsTimePriceTime>
    {
        public OrderGoodsTimePriceTimeMapping()
        {
            ToTable("tbl_order_goodstime_pricetime");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
    }
}
