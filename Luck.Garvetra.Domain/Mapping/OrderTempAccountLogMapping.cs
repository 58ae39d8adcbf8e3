/*
 * Maps OrderTempAccountLog to table tbl_ordertemp_account_log, where ordertemp is one word, and
 * sets Id as the key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderTempAccountLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderTempAccountLog>
    {
        public OrderTempAccountLogMapping()
        {
            ToTable("tbl_ordertemp_account_log");
            HasKey(l => l.Id);
        }
    }
}
