/*
 * Maps AdvanceChargeLog to table tbl_AdvanceChargeLog, keyed by Id, with no further column rules.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class AdvanceChargeLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.AdvanceChargeLog>
    {
        public AdvanceChargeLogMapping()
        {
            ToTable("tbl_AdvanceChargeLog");
            HasKey(l => l.Id);

        }
    }
}
