/*
 * Maps the MoneyLog entity to table tbl_member_money_log, keyed by its Id property.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MoneyLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MoneyLog>
    {
        public MoneyLogMapping()
        {
            ToTable("tbl_member_money_log");
            HasKey(l => l.Id);
        }
    }
}
