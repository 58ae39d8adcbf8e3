/*
 * Maps OrderDetail to tbl_order_detail, requiring CompID.
 */
namespace Luck.Garvetra.Domain.Mapping {
    public class OrderDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderDetail>
    {
        #region 构造函数

        public OrderDetailMapping()
        {
            ToTable("tbl_order_detail");
            // The key is Id plus CreateTime, so finding a row by key needs both values.
            HasKey(l => new { l.Id, l.CreateTime });
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
