using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ReservationTechnician; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ReservationTechnicianRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReservationTechnician>, IReservationTechnicianRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ReservationTechnicianRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
