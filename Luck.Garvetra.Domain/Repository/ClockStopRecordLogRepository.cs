using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for ClockStopRecordLog; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class ClockStopRecordLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ClockStopRecordLog>, IClockStopRecordLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ClockStopRecordLogRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
