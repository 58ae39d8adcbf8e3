/*
 * Maps SellingCardOrder onto tbl_member_sellingcard_log, keyed by Id, with CompID required and
 * ShopID required and capped at 50 characters.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SellingCardOrderMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SellingCardOrder>
    {
        #region 构造函数

        public SellingCardOrderMapping()
        {
            ToTable("tbl_member_sellingcard_log");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
