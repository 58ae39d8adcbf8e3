using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RestaurantConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantConfig>, IRestaurantConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
