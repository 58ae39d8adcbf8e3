using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ReservationSchedulingShift; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ReservationSchedulingShiftRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReservationSchedulingShift>, IReservationSchedulingShiftRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ReservationSchedulingShiftRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
