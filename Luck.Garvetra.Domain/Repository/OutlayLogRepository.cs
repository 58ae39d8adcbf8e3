using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OutlayLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OutlayLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OutlayLog>, IOutlayLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OutlayLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
