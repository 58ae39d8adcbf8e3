using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RestaurantOrderUploadLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantOrderUploadLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantOrderUploadLog>, IRestaurantOrderUploadLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantOrderUploadLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
