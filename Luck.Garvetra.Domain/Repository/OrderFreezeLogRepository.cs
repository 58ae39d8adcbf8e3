using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderFreezeLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderFreezeLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderFreezeLog>, IOrderFreezeLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderFreezeLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
