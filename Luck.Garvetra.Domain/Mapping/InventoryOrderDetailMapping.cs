/*
 * Maps the InventoryOrderDetail entity to table tbl_inventory_order_detail, using its Id property
 * as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class InventoryOrderDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.InventoryOrderDetail>
    {
        public InventoryOrderDetailMapping()
        {
            ToTable("tbl_inventory_order_detail");
            HasKey(l => l.Id);
        }
    }
}
