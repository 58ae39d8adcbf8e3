/*
 * Maps the CashierAdvert entity to table tbl_cashier_advert, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CashierAdvertMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CashierAdvert>
    {
        public CashierAdvertMapping()
        {
            ToTable("tbl_cashier_advert");
            HasKey(l => l.Id);
        }
    }
}
