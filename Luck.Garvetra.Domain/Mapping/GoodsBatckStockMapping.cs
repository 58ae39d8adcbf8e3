/*
 * Maps the GoodsBatckStock entity to table tbl_goods_batck_stock, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsBatckStockMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsBatckStock>
    {
        public GoodsBatckStockMapping()
        {
            ToTable("tbl_goods_batck_stock");
            HasKey(l => l.Id);
        }
    }
}
