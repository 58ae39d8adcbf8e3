using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for DailyGoodsSalesStatistics; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class DailyGoodsSalesStatisticsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, DailyGoodsSalesStatistics>, IDailyGoodsSalesStatisticsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public DailyGoodsSalesStatisticsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
