/*
 * Maps the GoodsClassShelves entity to table tbl_goods_class_shelves, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsClassShelvesMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsClassShelves>
    {
        public GoodsClassShelvesMapping()
        {
            ToTable("tbl_goods_class_shelves");
            HasKey(l => l.Id);
        }
    }
}
