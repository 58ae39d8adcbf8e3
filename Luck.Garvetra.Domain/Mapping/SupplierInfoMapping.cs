/*
 * Maps SupplierInfo to table tbl_supplier, dropping the Info suffix, with Id as key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SupplierInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SupplierInfo>
    {
        public SupplierInfoMapping()
        {
            ToTable("tbl_supplier");
            HasKey(l => l.Id);
        }
    }
}
