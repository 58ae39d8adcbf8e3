using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RoomInfoNew; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RoomInfoNewRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RoomInfoNew>, IRoomInfoNewRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RoomInfoNewRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
