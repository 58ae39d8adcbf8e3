/*
 * Maps OrderFreezeLog to tbl_order_freeze_log, requiring CompID.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderFreezeLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderFreezeLog>
    {
        #region 构造函数

        public OrderFreezeLogMapping()
        {
            ToTable("tbl_order_freeze_log");
            HasKey(l => new { l.TodoId });
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
