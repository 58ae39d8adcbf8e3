using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for RoomInfo; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class RoomInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, RoomInfo>, IRoomInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public RoomInfoRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
