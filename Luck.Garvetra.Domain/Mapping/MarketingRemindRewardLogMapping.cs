/*
 * Entity Framework configuration mapping MarketingRemindRewardLog to table
 * tbl_marketing_remind_reward_log, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingRemindRewardLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingRemindRewardLog>
    {
        public MarketingRemindRewardLogMapping()
        {
            ToTable("tbl_marketing_remind_reward_log");
            HasKey(l => l.Id);
        }
    }
}
