using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RestaurantBackKitchenPrintLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantBackKitchenPrintLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantBackKitchenPrintLog>, IRestaurantBackKitchenPrintLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantBackKitchenPrintLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
