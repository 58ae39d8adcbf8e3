using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RoomRegionNew; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RoomRegionNewRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RoomRegionNew>, IRoomRegionNewRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RoomRegionNewRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
