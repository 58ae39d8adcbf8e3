/*
 * Maps ReservationItem to tbl_reservation_item, keyed by Id, requiring CompID and a ShopID that
 * cannot be null or exceed 50 characters.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ReservationItemMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ReservationItem>
    {
        #region 构造函数
        public ReservationItemMapping()
        {
            ToTable("tbl_reservation_item");
            HasKey(l=>l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
