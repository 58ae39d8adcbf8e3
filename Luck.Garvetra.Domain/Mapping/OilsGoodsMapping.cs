/*
 * Maps OilsGoods to table tbl_oils_goods, naming Id as the primary key Entity Framework uses.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OilsGoodsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OilsGoods>
    {
        public OilsGoodsMapping()
        {
            ToTable("tbl_oils_goods");
            HasKey(l => l.Id);
        }
    }
}
