/*
 * Maps OrderDetailGoodsFlavor to tbl_order_detail_goodsflavor, requiring CompID.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderDetailGoodsFlavorMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderDetailGoodsFlavor>
    {
        #region 构造函数
        public OrderDetailGoodsFlavorMapping()
        {
            ToTable("tbl_order_detail_goodsflavor");
            // An anonymous type with one member gives a single-column key on Id, the same as
            // keying on l.Id directly.
            HasKey(l => new { l.Id });
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
