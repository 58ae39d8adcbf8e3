/*
 * Maps the InventoryOrder entity to table tbl_inventory_order, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class InventoryOrderMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.InventoryOrder>
    {
        public InventoryOrderMapping()
        {
            ToTable("tbl_inventory_order");
            HasKey(l => l.Id);
        }
    }
}
