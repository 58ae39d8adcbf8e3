/*
 * Maps the CargolistLog entity to table tbl_cargolist_log, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CargolistLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CargolistLog>
    {
        public CargolistLogMapping()
        {
            ToTable("tbl_cargolist_log");
            HasKey(l => l.Id);
        }
    }
}
