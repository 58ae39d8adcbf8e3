using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ReservationSettings; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ReservationSettingsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ReservationSettings>, IReservationSettingsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ReservationSettingsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
