/*
 * Maps the GoodsSecondaryCode entity to table tbl_goods_secondarycode, written without an
 * underscore, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsSecondaryCodeMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsSecondaryCode>
    {
        public GoodsSecondaryCodeMapping()
        {
            ToTable("tbl_goods_secondarycode");
            HasKey(l => l.Id);
        }
    }
}
