using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderPayment; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderPaymentRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderPayment>, IOrderPaymentRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderPaymentRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
