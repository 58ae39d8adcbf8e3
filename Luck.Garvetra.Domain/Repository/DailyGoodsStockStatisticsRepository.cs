using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Repository for DailyGoodsStockStatistics; it passes the write and read contexts unchanged to the generic base.
    /// </summary>
    public class DailyGoodsStockStatisticsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, DailyGoodsStockStatistics>, IDailyGoodsStockStatisticsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public DailyGoodsStockStatisticsRepository(TContext context, TContext readContext)
            : base(context, readContext)
        {
        }
    }
}
