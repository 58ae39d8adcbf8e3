using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderDaughterCardLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderDaughterCardLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderDaughterCardLog>, IOrderDaughterCardLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderDaughterCardLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
