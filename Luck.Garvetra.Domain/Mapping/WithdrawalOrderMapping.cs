/*
 * Maps WithdrawalOrder to tbl_withdrawal_order with Id as primary key; ShopID must be present and
 * at most 50 characters long, and CompID is required.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class WithdrawalOrderMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.WithdrawalOrder>
    {
        #region 构造函数

        public WithdrawalOrderMapping()
        {
            ToTable("tbl_withdrawal_order");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
