using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ReservationSchedulingGroup; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ReservationSchedulingGroupRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReservationSchedulingGroup>, IReservationSchedulingGroupRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ReservationSchedulingGroupRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
