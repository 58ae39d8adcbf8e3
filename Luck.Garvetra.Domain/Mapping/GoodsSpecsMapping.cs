/*
 * Maps the GoodsSpecs entity to table tbl_goods_specs, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsSpecsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsSpecs>
    {
        public GoodsSpecsMapping()
        {
            ToTable("tbl_goods_specs");
            HasKey(l => l.Id);
        }
    }
}
