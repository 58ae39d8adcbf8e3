using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ReservationStaffSpecialShift; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ReservationStaffSpecialShiftRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReservationStaffSpecialShift>, IReservationStaffSpecialShiftRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ReservationStaffSpecialShiftRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
