using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository.Restaurant
{
    /// <summary>
    /// Repository for RestaurantOrderLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantOrderLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantOrderLog>, IRestaurantOrderLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantOrderLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
