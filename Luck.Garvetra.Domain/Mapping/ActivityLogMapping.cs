/*
 * Maps the ActivityLog entity to table tbl_activity_log, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ActivityLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ActivityLog>
    {
        public ActivityLogMapping()
        {
            ToTable("tbl_activity_log");
            HasKey(l => l.Id);
        }
    }
}
