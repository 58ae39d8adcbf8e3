using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RechargeCountOrder; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RechargeCountOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RechargeCountOrder>, IRechargeCountOrderRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RechargeCountOrderRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
