using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for UserShiftTurnoverStatistics; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class UserShiftTurnoverStatisticsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, UserShiftTurnoverStatistics>, IUserShiftTurnoverStatisticsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public UserShiftTurnoverStatisticsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
