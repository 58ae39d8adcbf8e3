/*
 * Maps the CustomFields entity to table tbl_custom_fields, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CustomFieldsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CustomFields>
    {
        public CustomFieldsMapping()
        {
            ToTable("tbl_custom_fields");
            HasKey(l => l.Id);
        }
    }
}
