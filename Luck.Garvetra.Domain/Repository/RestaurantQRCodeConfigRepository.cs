using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RestaurantQRCodeConfig; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantQRCodeConfigRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantQRCodeConfig>, IRestaurantQRCodeConfigRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantQRCodeConfigRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
