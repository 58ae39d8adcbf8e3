/*
 * Maps OilsGun entities to table tbl_oils_gun, with Id as the single key property.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OilsGunMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OilsGun>
    {
        public OilsGunMapping()
        {
            ToTable("tbl_oils_gun");
            HasKey(l => l.Id);
        }
    }
}
