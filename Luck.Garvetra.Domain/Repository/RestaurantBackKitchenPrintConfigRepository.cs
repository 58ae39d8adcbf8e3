using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RestaurantBackKitchenPrintConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantBackKitchenPrintConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantBackKitchenPrintConfig>, IRestaurantBackKitchenPrintConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantBackKitchenPrintConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
