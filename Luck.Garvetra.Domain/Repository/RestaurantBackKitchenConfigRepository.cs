using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RestaurantBackKitchenConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantBackKitchenConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantBackKitchenConfig>, IRestaurantBackKitchenConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantBackKitchenConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
