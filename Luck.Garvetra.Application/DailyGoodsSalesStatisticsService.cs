/*
 * Returns per-shop figures for one goods item within the current company. GetGoodsTotalNumber sums
 * the TotalNumber column of the daily statistics rows through the repository. GetGoodsTotalSales
 * skips the statistics table and runs raw SQL over order detail rows joined to their order log,
 * using the read-connection Dapper helper.
 */
using System;
using System.Linq;
using System.Data;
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
    ///商品销售每日统计数据表  服务类
    /// </summary>	
    public class DailyGoodsSalesStatisticsService : ServiceBase
    {

        #region [ DI ]
        /// <summary>
        /// Reads daily goods sales statistics rows and is built over the unit of work's write and
        /// read contexts.
        /// </summary>
        private readonly IDailyGoodsSalesStatisticsRepository _DailyGoodsSalesStatisticsRepository;
        /// <summary>
        /// MySQL helper bound to the read connection string and used for the raw SQL query below.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;

        public DailyGoodsSalesStatisticsService(Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._DailyGoodsSalesStatisticsRepository =
                    new DailyGoodsSalesStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            this._GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);

        }
        #endregion

        public decimal GetGoodsTotalNumber(string goodsId, string shopId)
        {
            // DefaultIfEmpty makes the query yield 0 for a company, shop and goods id with no
            // rows.
            return _DailyGoodsSalesStatisticsRepository.GetAll(true).Where(x => x.CompID == _WorkContext.CompID && x.ShopID == shopId && x.GoodsID == goodsId).Select(x => x.TotalNumber).DefaultIfEmpty().Sum();
        }

        public decimal GetGoodsTotalSales(string goodsId, string shopId)
        {
            // Sums the Number column of detail rows whose order type is in the fixed list, and
            // IFNULL turns no match into 0. Shop and goods ids go through
            // MySqlHelper.EscapeString, with null treated as an empty string. The company id is
            // formatted in directly.
            string sql = string.Format("SELECT IFNULL(SUM(Number),0)TotalNumber FROM (SELECT a.GoodsID,a.TotalMoney,a.Number,a.Profit,a.DiscountAmount,a.CouponAmount,b.CompID,b.ShopID,b.IsResting,b.OrderType FROM tbl_order_detail a INNER JOIN tbl_order_log b on a.CompID=b.CompID and a.OrderID=b.Id ) o where CompID={0} and ShopID='{1}' and GoodsID='{2}' and OrderType in (2,5,7,8,9,10,16,17)"
                ,_WorkContext.CompID,
                global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(shopId ?? ""),
                global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(goodsId ?? ""));
            // Single<decimal> reads the one scalar column the query returns.
            return _GarvetraDapperHelper.Instance.Single<decimal>(sql);
        }

    }
}
