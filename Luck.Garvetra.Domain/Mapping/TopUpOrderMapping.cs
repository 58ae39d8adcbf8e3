/*
 * Maps TopUpOrder onto tbl_topup_log, keyed by Id, with CompID required and a required ShopID of
 * at most 50 characters.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class TopUpOrderMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.TopUpOrder>
    {
        #region 构造函数

        public TopUpOrderMapping()
        {
            ToTable("tbl_topup_log");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
