/*
 * Maps the CustomRemind entity to table tbl_custom_remind, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CustomRemindMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CustomRemind>
    {
        public CustomRemindMapping()
        {
            ToTable("tbl_custom_remind");
            HasKey(l => l.Id);
        }
    }
}
