/*
 * Maps the GoodsInfo entity to the shorter table name tbl_goods, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsInfo>
    {
        public GoodsInfoMapping()
        {
            ToTable("tbl_goods");
            HasKey(l => l.Id);
        }
    }
}
