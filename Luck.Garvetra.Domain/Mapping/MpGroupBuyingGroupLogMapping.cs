/*
 * Maps the MpGroupBuyingGroupLog entity to table mp_groupbuying_grouplog, using its Id property as
 * the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpGroupBuyingGroupLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpGroupBuyingGroupLog>
    {
        public MpGroupBuyingGroupLogMapping()
        {
            ToTable("mp_groupbuying_grouplog");
            HasKey(l => l.Id);
        }
    }
}
