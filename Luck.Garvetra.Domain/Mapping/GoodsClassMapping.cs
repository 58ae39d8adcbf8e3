/*
 * Maps the GoodsClass entity to table tbl_goods_class, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsClassMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsClass>
    {
        public GoodsClassMapping()
        {
            ToTable("tbl_goods_class");
            HasKey(l => l.Id);
        }
    }
}
