/*
 * Maps OrderCommissionLog to tbl_order_commission_log, keyed by Id, with a required ShopID of at
 * most 50 characters and a required CompID.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderCommissionLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderCommissionLog>
    {
        #region 构造函数

        public OrderCommissionLogMapping()
        {
            ToTable("tbl_order_commission_log");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
