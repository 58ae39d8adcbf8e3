using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderCommissionLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderCommissionLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderCommissionLog>, IOrderCommissionLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderCommissionLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
