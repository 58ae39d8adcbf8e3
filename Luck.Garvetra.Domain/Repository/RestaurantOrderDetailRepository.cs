using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RestaurantOrderDetail; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantOrderDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantOrderDetail>, IRestaurantOrderDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantOrderDetailRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
