using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ReservationOrder; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ReservationOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReservationOrder>, IReservationOrderRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ReservationOrderRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
