using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MPEvaluateLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MPEvaluateLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPEvaluateLog>, IMPEvaluateLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPEvaluateLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
