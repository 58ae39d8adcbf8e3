/*
 * Maps OilsOrder entities to table tbl_oils_order, with Id as the single key property.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OilsOrderMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OilsOrder>
    {
        public OilsOrderMapping()
        {
            ToTable("tbl_oils_order");
            HasKey(l => l.Id);
        }
    }
}
