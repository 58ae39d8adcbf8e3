/*
 * Maps OrderGoodsTimeDetail to tbl_order_goodstime_detail, with Id as primary key and CompID
 * configured as a required column.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderGoodsTimeDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderGoodsTimeDetail>
    {
        public OrderGoodsTimeDetailMapping()
        {
            ToTable("tbl_order_goodstime_detail");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
    }
}
