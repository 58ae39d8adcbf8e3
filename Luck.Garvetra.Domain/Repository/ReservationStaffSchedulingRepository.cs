using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ReservationStaffScheduling; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ReservationStaffSchedulingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReservationStaffScheduling>, IReservationStaffSchedulingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ReservationStaffSchedulingRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
