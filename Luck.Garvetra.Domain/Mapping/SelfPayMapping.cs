/*
 * Maps SelfPay entities to table tbl_self_pay, keyed by their Id property.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SelfPayMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SelfPay>
    {
        public SelfPayMapping()
        {
            ToTable("tbl_self_pay");
            HasKey(l => l.Id);
        }
    }
}
