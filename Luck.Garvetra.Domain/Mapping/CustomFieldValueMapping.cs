/*
 * Maps the CustomFieldValue entity to table tbl_custom_field_value, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CustomFieldValueMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CustomFieldValue>
    {
        public CustomFieldValueMapping()
        {
            ToTable("tbl_custom_field_value");
            HasKey(l => l.Id);
        }
    }
}
