using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for AdvanceChargeLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class AdvanceChargeLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, AdvanceChargeLog>, IAdvanceChargeLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public AdvanceChargeLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
