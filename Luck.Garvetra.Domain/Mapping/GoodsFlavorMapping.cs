/*
 * Maps the GoodsFlavor entity to table tbl_goods_flavor, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsFlavorMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsFlavor>
    {
        public GoodsFlavorMapping()
        {
            ToTable("tbl_goods_flavor");
            HasKey(l => l.Id);
        }
    }
}
