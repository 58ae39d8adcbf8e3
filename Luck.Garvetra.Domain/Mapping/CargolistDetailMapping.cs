/*
 * Maps the CargolistDetail entity to table tbl_cargolist_detail, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CargolistDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CargolistDetail>
    {
        public CargolistDetailMapping()
        {
            ToTable("tbl_cargolist_detail");
            HasKey(l => l.Id);
        }
    }
}
