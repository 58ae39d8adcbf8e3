/*
 * Maps UpdatePricesOrderDetail onto table tbl_update_prices_order_detail, with Id as the primary
 * key Entity Framework uses.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class UpdatePricesOrderDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.UpdatePricesOrderDetail>
    {
        public UpdatePricesOrderDetailMapping()
        {
            ToTable("tbl_update_prices_order_detail");
            HasKey(l => l.Id);
        }
    }
}
