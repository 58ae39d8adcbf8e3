using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MPDeliveryRuleSetting; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MPDeliveryRuleSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPDeliveryRuleSetting>, IMPDeliveryRuleSettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPDeliveryRuleSettingRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
