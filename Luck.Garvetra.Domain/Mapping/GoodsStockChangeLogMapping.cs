/*
 * Maps the GoodsStockChangeLog entity to table tbl_goods_stock_change_log, using its Id property
 * as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsStockChangeLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsStockChangeLog>
    {
        public GoodsStockChangeLogMapping()
        {
            ToTable("tbl_goods_stock_change_log");
            HasKey(l => l.Id);
        }
    }
}
