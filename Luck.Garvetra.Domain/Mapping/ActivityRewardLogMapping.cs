/*
 * Maps the ActivityRewardLog entity to table tbl_activity_reward_log, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ActivityRewardLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ActivityRewardLog>
    {
        public ActivityRewardLogMapping()
        {
            ToTable("tbl_activity_reward_log");
            HasKey(l => l.Id);
        }
    }
}
