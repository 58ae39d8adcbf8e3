/*
 * Maps the Activity entity to table tbl_activity, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ActivityMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.Activity>
    {
        public ActivityMapping()
        {
            ToTable("tbl_activity");
            HasKey(l => l.Id);
        }
    }
}
