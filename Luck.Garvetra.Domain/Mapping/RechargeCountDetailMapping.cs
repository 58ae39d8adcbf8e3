/*
 * Maps RechargeCountDetail to tbl_recharge_count_detail, keyed by Id, with CompID configured as a
 * required column.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class RechargeCountDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.RechargeCountDetail>
    {
        public RechargeCountDetailMapping()
        {
            ToTable("tbl_recharge_count_detail");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
    }
}
