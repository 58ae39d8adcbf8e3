/*
 * Maps the GoodsSpecsList entity to table tbl_goods_specs_list, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsSpecsListMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsSpecsList>
    {
        public GoodsSpecsListMapping()
        {
            ToTable("tbl_goods_specs_list");
            HasKey(l => l.Id);
        }
    }
}
