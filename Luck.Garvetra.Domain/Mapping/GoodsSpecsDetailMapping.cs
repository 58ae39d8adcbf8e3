/*
 * Maps the GoodsSpecsDetail entity to table tbl_goods_specs_detail, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsSpecsDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsSpecsDetail>
    {
        public GoodsSpecsDetailMapping()
        {
            ToTable("tbl_goods_specs_detail");
            HasKey(l => l.Id);
        }
    }
}
