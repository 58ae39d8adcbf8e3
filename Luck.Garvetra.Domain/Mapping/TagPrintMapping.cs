/*
 * Maps TagPrint entities to table tbl_tagprint, keyed by the Id property.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class TagPrintMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.TagPrint>
    {
        public TagPrintMapping()
        {
            ToTable("tbl_tagprint");
            HasKey(l => l.Id);
        }
    }
}
