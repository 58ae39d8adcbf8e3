/*
 * Maps ShopInfo to table tbl_shop, dropping the Info suffix, with Id as key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ShopInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ShopInfo>
    {
        public ShopInfoMapping()
        {
            ToTable("tbl_shop");
            HasKey(l => l.Id);
        }
    }
}
