using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for OrderVenueTime; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class OrderVenueTimeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, OrderVenueTime>, IOrderVenueTimeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public OrderVenueTimeRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
