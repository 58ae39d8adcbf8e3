using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderLog>, IOrderLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
