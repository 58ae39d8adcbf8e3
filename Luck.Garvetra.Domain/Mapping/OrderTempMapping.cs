/*
 * Maps OrderTemp to tbl_order_temp with Id as its primary key and CompID as a required,
 * non-nullable column.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderTempMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderTemp>
    {
        #region 构造函数

        public OrderTempMapping()
        {
            ToTable("tbl_order_temp");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
