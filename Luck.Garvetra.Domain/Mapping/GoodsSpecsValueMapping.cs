/*
 * Maps the GoodsSpecsValue entity to table tbl_goods_specs_value, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsSpecsValueMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsSpecsValue>
    {
        public GoodsSpecsValueMapping()
        {
            ToTable("tbl_goods_specs_value");
            HasKey(l => l.Id);
        }
    }
}
