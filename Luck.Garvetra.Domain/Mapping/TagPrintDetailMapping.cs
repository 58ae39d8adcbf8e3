/*
 * Maps TagPrintDetail to table tbl_tagprint_detail, where tagprint is one word, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class TagPrintDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.TagPrintDetail>
    {
        public TagPrintDetailMapping()
        {
            ToTable("tbl_tagprint_detail");
            HasKey(l => l.Id);
        }
    }
}
