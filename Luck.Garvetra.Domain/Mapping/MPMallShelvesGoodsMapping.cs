/*
 * Maps the MPMallShelvesGoods entity to table mp_mall_shelves_goods, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPMallShelvesGoodsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPMallShelvesGoods>
    {
        public MPMallShelvesGoodsMapping()
        {
            ToTable("mp_mall_shelves_goods");
            HasKey(l => l.Id);
        }
    }
}
