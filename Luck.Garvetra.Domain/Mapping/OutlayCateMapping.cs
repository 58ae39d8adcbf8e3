/*
 * Maps OutlayCate to tbl_outlay_cate, keyed by Id, requiring CompID and a ShopID of at most 50
 * characters.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OutlayCateMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OutlayCate>
    {
        #region 构造函数

        public OutlayCateMapping()
        {
            ToTable("tbl_outlay_cate");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
