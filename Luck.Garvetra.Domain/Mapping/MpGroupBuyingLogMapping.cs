/*
 * Maps the MpGroupBuyingLog entity to table mp_groupbuying_log, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpGroupBuyingLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpGroupBuyingLog>
    {
        public MpGroupBuyingLogMapping()
        {
            ToTable("mp_groupbuying_log");
            HasKey(l => l.Id);
        }
    }
}
