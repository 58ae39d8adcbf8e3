using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderDetail; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderDetail>, IOrderDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
