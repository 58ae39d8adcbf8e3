/*
 * Maps OilsClass to table tbl_oils_class, using the tbl_ prefix, with Id as the key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OilsClassMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OilsClass>
    {
        public OilsClassMapping()
        {
            ToTable("tbl_oils_class");
            HasKey(l => l.Id);
        }
    }
}
