using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RestaurantCodes; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantCodesRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantCodes>, IRestaurantCodesRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantCodesRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
