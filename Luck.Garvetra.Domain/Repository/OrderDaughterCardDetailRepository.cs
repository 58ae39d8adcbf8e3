using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderDaughterCardDetail; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderDaughterCardDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderDaughterCardDetail>, IOrderDaughterCardDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderDaughterCardDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
