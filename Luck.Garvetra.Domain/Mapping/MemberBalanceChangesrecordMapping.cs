/*
 * Maps MemberBalanceChangesRecord to tbl_member_balance_changesrecord, keyed by Id, requiring both
 * CompID and MemId so neither column may be null.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemberBalanceChangesrecordMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemberBalanceChangesRecord>
    {
        public MemberBalanceChangesrecordMapping()
        {
            ToTable("tbl_member_balance_changesrecord");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
            Property(l => l.MemId).IsRequired();
        }
    }
}
