/*
 * Maps OrderLog to tbl_order_log with a required CompID and a required ShopID of at most 50
 * characters.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderLog>
    {
        #region 构造函数

        public OrderLogMapping()
        {
            ToTable("tbl_order_log");
            // The key pairs Id with CreateTime.
            HasKey(l => new { l.Id, l.CreateTime });
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
