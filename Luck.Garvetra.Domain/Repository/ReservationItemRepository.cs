using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ReservationItem; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ReservationItemRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReservationItem>, IReservationItemRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ReservationItemRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
