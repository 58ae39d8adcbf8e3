/*
 * Holds the daily goods stock statistics repository for the current work context and defines no
 * operations beyond ServiceBase.
 */
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Common.Core;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///商品库存每日统计数据表  服务类
    /// </summary>	
    public  class DailyGoodsStockStatisticsService : ServiceBase
    {

        #region [ DI ]
        private readonly IDailyGoodsStockStatisticsRepository _DailyGoodsStockStatisticsRepository;
    
        /// <summary>
        /// Creates the repository over the unit of work's write and read contexts, wired the same
        /// way as the sales statistics service.
        /// </summary>
        public DailyGoodsStockStatisticsService(Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._DailyGoodsStockStatisticsRepository =
                    new DailyGoodsStockStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion

     }
}
