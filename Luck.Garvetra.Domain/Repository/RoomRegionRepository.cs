using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RoomRegion; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RoomRegionRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RoomRegion>, IRoomRegionRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RoomRegionRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
