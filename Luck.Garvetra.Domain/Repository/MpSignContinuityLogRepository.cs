using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpSignContinuityLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpSignContinuityLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpSignContinuityLog>, IMpSignContinuityLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpSignContinuityLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
