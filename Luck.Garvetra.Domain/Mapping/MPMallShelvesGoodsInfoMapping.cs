/*
 * Entity Framework configuration mapping MPMallShelvesGoodsInfo to table
 * mp_mall_shelves_goods_info, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPMallShelvesGoodsInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPMallShelvesGoodsInfo>
    {
        public MPMallShelvesGoodsInfoMapping()
        {
            ToTable("mp_mall_shelves_goods_info");
            HasKey(l => l.Id);
        }
    }
}
