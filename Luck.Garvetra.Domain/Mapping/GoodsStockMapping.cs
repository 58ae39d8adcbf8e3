/*
 * Maps the GoodsStock entity to table tbl_goods_stock, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsStockMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsStock>
    {
        public GoodsStockMapping()
        {
            ToTable("tbl_goods_stock");
            HasKey(l => l.Id);
        }
    }
}
