using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderVenueDetail; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderVenueDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderVenueDetail>, IOrderVenueDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderVenueDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
