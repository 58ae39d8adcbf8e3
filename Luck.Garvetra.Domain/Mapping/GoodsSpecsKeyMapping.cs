/*
 * Maps the GoodsSpecsKey entity to table tbl_goods_specs_key, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsSpecsKeyMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsSpecsKey>
    {
        public GoodsSpecsKeyMapping()
        {
            ToTable("tbl_goods_specs_key");
            HasKey(l => l.Id);
        }
    }
}
