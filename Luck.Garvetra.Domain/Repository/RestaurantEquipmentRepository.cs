using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RestaurantEquipment; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RestaurantEquipmentRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RestaurantEquipment>, IRestaurantEquipmentRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RestaurantEquipmentRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
