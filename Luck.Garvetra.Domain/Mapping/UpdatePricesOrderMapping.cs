/*
 * Maps UpdatePricesOrder onto table tbl_update_prices_order, with Id as the primary key Entity
 * Framework uses.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class UpdatePricesOrderMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.UpdatePricesOrder>
    {
        public UpdatePricesOrderMapping()
        {
            ToTable("tbl_update_prices_order");
            HasKey(l => l.Id);
        }
    }
}
