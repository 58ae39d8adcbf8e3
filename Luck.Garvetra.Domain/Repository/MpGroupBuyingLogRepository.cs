using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpGroupBuyingLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpGroupBuyingLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpGroupBuyingLog>, IMpGroupBuyingLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpGroupBuyingLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
