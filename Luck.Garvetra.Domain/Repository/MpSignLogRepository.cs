using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for MpSignLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class MpSignLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpSignLog>, IMpSignLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpSignLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
