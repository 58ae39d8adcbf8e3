using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderTaskQueue; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderTaskQueueRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderTaskQueue>, IOrderTaskQueueRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderTaskQueueRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
