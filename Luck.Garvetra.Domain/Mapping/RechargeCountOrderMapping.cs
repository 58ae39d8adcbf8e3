/*
 * Maps RechargeCountOrder onto tbl_recharge_count_log rather than a table named after the entity,
 * keyed by Id, requiring CompID and a ShopID of at most 50 characters.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RechargeCountOrderMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RechargeCountOrder>
    {
        #region 构造函数
        public RechargeCountOrderMapping()
        {
            ToTable("tbl_recharge_count_log");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
