/*
 * Maps the GoodsFlavorValue entity to table tbl_goods_flavor_value, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsFlavorValueMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsFlavorValue>
    {
        public GoodsFlavorValueMapping()
        {
            ToTable("tbl_goods_flavor_value");
            HasKey(l => l.Id);
        }
    }
}
