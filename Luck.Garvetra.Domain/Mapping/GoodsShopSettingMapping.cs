/*
 * Maps the GoodsShopSetting entity to table tbl_goods_shopsetting, written without an underscore,
 * keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsShopSettingMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsShopSetting>
    {
        public GoodsShopSettingMapping()
        {
            ToTable("tbl_goods_shopsetting");
            HasKey(l => l.Id);
        }
    }
}
