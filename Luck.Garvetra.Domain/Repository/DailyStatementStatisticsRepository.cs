using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for DailyStatementStatistics; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class DailyStatementStatisticsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, DailyStatementStatistics>, IDailyStatementStatisticsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public DailyStatementStatisticsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
