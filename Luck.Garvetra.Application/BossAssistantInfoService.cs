/*
 * Produces read-only reporting figures for one company, whose CompID comes from the work context:
 * goods sales rankings, gross margin per shop, cashier reconciliation, member counts and
 * structure, stock rankings and warnings, category consumption, and a daily consumption summary.
 * Most methods build MySQL text by concatenation and run it through the Dapper helper on the read
 * connection string. The text filters by company, by an optional shop, and by a time range turned
 * into long values with ToLongValue. Paged methods add SQL_CALC_FOUND_ROWS and a second FOUND_ROWS
 * statement, which GetPaged reads into total. The daily summary uses the repositories instead. The
 * order-log filter on IsResting, RevokeState, Status and OrderType is repeated in each sales
 * query, so a change in one report does not carry over to the others.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Utils.Printer;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Statistics;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Weixin.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using NPOI.SS.Formula.Functions;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// BOSS助手返回的一些数据(会员消费数，消费总金额)
    /// </summary>
    public class BossAssistantInfoService : ServiceBase
    {
        /// <summary>
        /// dapper要用到的实体对象
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// Second Dapper helper, bound in the constructor to the read log connection string rather
        /// than the main read string.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperLogHelper;

        /// <summary>
        /// Repositories over the unit of work's write and read contexts. In the code shown they
        /// serve the member-card lookups and the order and payment queries in the daily summary.
        /// </summary>
        protected readonly IMemCardRepository _MemCardRepository;
        protected readonly IOrderPaymentRepository _OrderPaymentRepository;
        
        protected readonly IOrderLogRepository _OrderLogRepository;

        public BossAssistantInfoService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Queries in this class run on the read connection strings, and the repositories get
            // both the write and read contexts.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperLogHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ReadLogConnectString);
            this._MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderPaymentRepository = new OrderPaymentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 转义拼接到SQL中的字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Null or empty input is returned unchanged. Other values are escaped for use inside
            // single-quoted SQL literals.
            return string.IsNullOrEmpty(value) ? value : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// 商品热销排行
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<GoodsHotSaleDataAnalysisDto> GetshopMoneyList(ChainWorkContext workContext, GoodsHotSaleDataAnalysisDto dto, int page, int rows, out int total)
        {
            total = 0;
            GoodsHotSaleDataAnalysisShowDto data = new GoodsHotSaleDataAnalysisShowDto()
            {
                MemDataAnalysis = new List<GoodsHotSaleDataAnalysisDto>(),
                SankeDataAnalysis = new List<GoodsHotSaleDataAnalysisDto>()
            };
            // Placeholder {0} is the company ID, filled into both halves of the union and into
            // both goods lists, so each set is cut to one company before the joins. Net amount per
            // line is TotalMoney minus CouponAmount minus DiscountAmount; for example, a line of
            // 100 with a 10 coupon and a 5 discount adds 85 to ConsumeAmount.
            StringBuilder sb = new StringBuilder();
            // Ordinary order lines and timed order lines are merged. Timed lines expose
            // DiscountMoney as TotalMoney so both halves feed the same sum. Only lines with
            // RefundableQty > 0 count. The inner join to the merged goods and combos list keeps
            // non-deleted, non-gift items, and combos always count as non-gift.
            sb.AppendFormat(@"SELECT SQL_CALC_FOUND_ROWS c.GoodsType,c.NameCode,c.Price,d.GoodsCode,d.GoodsName, SUM(d.RefundableQty) as SalesNum,SUM(d.TotalMoney-d.CouponAmount-d.DiscountAmount) ConsumeAmount,l.MemID from (select OrderCode,OrderID,GoodsID,CompID,GoodsType,GoodsCode,GoodsName,RefundableQty, TotalMoney,CouponAmount,DiscountAmount From tbl_order_detail where CompID={0} and RefundableQty>0
UNION all select OrderCode,OrderID,GoodsID,CompID,GoodsType,GoodsCode,GoodsName,RefundableQty, DiscountMoney as TotalMoney,CouponAmount,DiscountAmount From tbl_order_goodstime_detail where CompID={0} and RefundableQty>0) d 
             INNER JOIN (select id, GoodsType,NameCode, Price,CompID,IsDelete,IsGift from tbl_goods where CompID={0}
						 UNION all select id,ComboType GoodsType,ComboCode NameCode, Price,CompID,IsDelete,0 IsGift from tbl_combo where CompID={0})  c ON d.GoodsID = c.Id 
        AND d.CompID = c.CompID 
        AND c.IsDelete = 0 
        AND c.IsGift = 0
        LEFT JOIN tbl_order_log l ON d.OrderID = l.Id 
        AND d.CompID = l.CompID   WHERE  l.IsResting = 1 
        AND l.RevokeState = 0 
        AND l.`Status` NOT IN ( 0, 5, 7 ) 
        AND l.OrderType NOT IN ( 3, 6, 8, 13, 15 )   ", workContext.CompID);
            // Because the WHERE clause tests columns of l, the LEFT JOIN to tbl_order_log keeps
            // only detail lines that have a matching order log. The CompID here comes from the
            // workContext argument, while several other methods use the inherited _WorkContext.
            if (!string.IsNullOrEmpty(workContext.CompID.ToString()))
            {
                sb.Append(" and l.CompID=" + workContext.CompID.ToString());
            }
            // The shop is compared as a quoted, escaped string against the order log's ShopID.
            if (!string.IsNullOrEmpty(dto.ShopID))
            {
                sb.Append(" and l.ShopID='" + EscapeSql(dto.ShopID) + "'");
            }
            // DateTime.MinValue means no lower bound. Otherwise the date is turned into the same
            // long form as CreateTime, and both bounds are inclusive.
            if (dto.StartTime != DateTime.MinValue)
            {
                sb.Append(" and l.CreateTime>=" + dto.StartTime.ToLongValue().ToString());
            }
            if (dto.EndTime != DateTime.MinValue)
            {
                sb.Append(" and l.CreateTime<=" + dto.EndTime.ToLongValue().ToString());
            }
            // GoodsName is a single search text. It must equal the goods or combo NameCode or the
            // line's GoodsCode, or occur anywhere in the line's GoodsName.
            if (!string.IsNullOrEmpty(dto.GoodsName))
            {
                sb.Append(" and (c.NameCode='" + EscapeSql(dto.GoodsName) + "'");
                sb.Append(" or d.GoodsName  like  '%" + EscapeSql(dto.GoodsName) + "%'");
                sb.Append(" or d.GoodsCode ='" + EscapeSql(dto.GoodsName) + "')");
            }
            if(!String.IsNullOrEmpty(dto.SortId))
            {
                // int.Parse throws on a non-numeric SortId. 0 sorts by quantity sold, and any
                // other number sorts by net amount.
                if (int.Parse(dto.SortId) == 0)
                {
                    // Offset is (page - 1) * rows, and page 0 is treated as page 1. Example: page
                    // 3, rows 20 gives LIMIT 40,20.
                    sb.Append(@" GROUP BY d.GoodsID ORDER BY SalesNum desc  LIMIT " + (page == 0 ? 0 : (page - 1) * rows) + "," + rows + " ;SELECT  FOUND_ROWS() AS total;");
                }
                else
                {
                    sb.Append(@" GROUP BY d.GoodsID ORDER BY ConsumeAmount desc  LIMIT " + (page == 0 ? 0 : (page - 1) * rows) + "," + rows + " ;SELECT  FOUND_ROWS() AS total;");
                }
            }
            else
            {
                // With no SortId the ranking is by quantity sold, the same as SortId 0.
                sb.Append(@" GROUP BY d.GoodsID ORDER BY SalesNum desc  LIMIT " + (page == 0 ? 0 : (page - 1) * rows) + "," + rows + " ;SELECT  FOUND_ROWS() AS total;");
            }
            
            // GetPaged reads two result sets: the page rows, then the FOUND_ROWS total.
            // SQL_CALC_FOUND_ROWS in the SELECT makes that total count every group, ignoring
            // LIMIT.
            var data_list = _GarvetraDapperHelper.Instance.GetPaged<GoodsHotSaleDataAnalysisDto>(sb.ToString(), out total);
            //过滤数量是0的记录
            if (data_list.Count > 0)
            {
                // Rows are removed after paging, so a page can hold fewer than rows items while
                // total still counts the removed groups.
                data_list.RemoveAll(p => p.SalesNum == 0);
            }

            // Each row is one goods or combo item with its summed quantity and net amount for the
            // filtered orders.
            return data_list;
        }
        /// <summary>
        /// 毛利统计
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public List<bossShopinfoDTO> GetGrossProfitSummaryList(GoodsAnalysisInputDto dto)
        {
            // A user at a shop other than the head shop is limited to their own shop, whatever
            // ShopId was requested.
            if (_WorkContext.MShopID != _WorkContext.ShopID)//当前门店不为总店门店
            {
                dto.ShopId = _WorkContext.ShopID;//则获取当前门店的门店排行
            }
            // The shop condition tests l.Id. In the shop query below, l is tbl_shop, so there it
            // keeps only the chosen shop. The sales query text has no {1} placeholder, so sales of
            // every shop are loaded and matched to shops by ShopID in memory.
            string stringwhereshop = string.Empty;
            if (!String.IsNullOrEmpty(dto.ShopId))
            {
                stringwhereshop = " and l.Id = '" + EscapeSql(dto.ShopId) + "'";
            }
            // The time bounds apply to the order log's CreateTime and are both inclusive. A
            // MinValue bound is left out.
            string stringwhere = string.Empty;
            if (dto.StartTime != DateTime.MinValue)
            {
                stringwhere = " and l.CreateTime>=" + dto.StartTime.ToLongValue().ToString();
            }
            if (dto.EndTime != DateTime.MinValue)
            {
                stringwhere += " and l.CreateTime<=" + dto.EndTime.ToLongValue().ToString();
            }
            // Grouping by ShopID and GoodsID makes each row one item's sales in one shop. That
            // per-shop split is what the loop below sums per shop.
            string sql = string.Format(@"SELECT  l.ShopID,c.XPrice,c.GoodsType,c.NameCode,c.Price,d.GoodsCode,d.GoodsName, SUM(d.RefundableQty) as SalesNum,SUM(d.TotalMoney-d.CouponAmount-d.DiscountAmount) ConsumeAmount,l.MemID from (select OrderCode,OrderID,GoodsID,CompID,GoodsType,GoodsCode,GoodsName,RefundableQty, TotalMoney,CouponAmount,DiscountAmount From tbl_order_detail where CompID={0} and RefundableQty>0
UNION all select OrderCode,OrderID,GoodsID,CompID,GoodsType,GoodsCode,GoodsName,RefundableQty, DiscountMoney as TotalMoney,CouponAmount,DiscountAmount From tbl_order_goodstime_detail where CompID={0} and RefundableQty>0) d 
             INNER JOIN (select id,XPrice,GoodsType,NameCode, Price,CompID,IsDelete,IsGift from tbl_goods where CompID={0}
						 UNION all select id,Price XPrice,ComboType GoodsType,ComboCode NameCode, Price,CompID,IsDelete,0 IsGift from tbl_combo where CompID={0}) c ON d.GoodsID = c.Id 
        AND d.CompID = c.CompID 
        AND c.IsDelete = 0 
        AND c.IsGift = 0
        LEFT JOIN tbl_order_log l ON d.OrderID = l.Id 
        AND d.CompID = l.CompID   WHERE 
		l.CompID ={0} {2}
		 and l.IsResting = 1 
        AND l.RevokeState = 0 
        AND l.`Status` NOT IN ( 0, 5, 7 ) 
        AND l.OrderType NOT IN ( 3, 6, 8, 13, 15 )  GROUP BY l.ShopID,d.GoodsID", _WorkContext.CompID, stringwhereshop, stringwhere);
            // Only ShopID, SalesNum, ConsumeAmount and XPrice of these rows are read below.
            var gianfo_list = _GarvetraDapperHelper.Instance.Get<GoodsHotSaleDataAnalysisDto>(sql);
            // Every shop starts with zeros, so a shop with no sales in the range stays at "0".
            var result_info = _GarvetraDapperHelper.Instance.Get<bossShopinfoDTO>($@"SELECT id as ShopID,ShopName,0 as sumDiscountPrice,0 as sumTotalMoney,0 as MaoliMoney,0 as Maolilv FROM tbl_shop l  WHERE   CompID={_WorkContext.CompID} {stringwhereshop} order by CreateTime ");
            // With no sales rows at all, the shop rows are returned with every amount still at
            // "0".
            if (gianfo_list.Count > 0)
            {
                foreach (bossShopinfoDTO item in result_info)
                {
                    // sumDiscountPrice is net takings and sumTotalMoney is cost, XPrice times
                    // quantity. Combos use their Price as XPrice.
                    item.sumDiscountPrice = gianfo_list.FindAll(p => p.ShopID == item.ShopID && p.SalesNum > 0).Sum(p => p.ConsumeAmount).ToString();
                    // Cost adds XPrice times quantity for each item row of the shop. For example,
                    // XPrice 4 and SalesNum 25 add 100.
                    item.sumTotalMoney = gianfo_list.FindAll(p => p.ShopID == item.ShopID && p.SalesNum > 0).Sum(p => p.XPrice * p.SalesNum).ToString();
                }
                foreach (var item in result_info)
                {
                    
                    // Amounts are kept as strings and round-tripped through Double.Parse and
                    // ToString, both in the current culture.
                    item.sumDiscountPrice = Math.Round(Double.Parse(item.sumDiscountPrice), 2).ToString();
                    item.sumTotalMoney = Math.Round(Double.Parse(item.sumTotalMoney), 2).ToString();
                    // Margin is set only when takings are non-zero and exceed cost; otherwise
                    // MaoliMoney and Maolilv keep "0". Example: takings 150, cost 100 gives margin
                    // 50 and rate 33.33.
                    if (item.sumDiscountPrice != "0" && (Double.Parse(item.sumDiscountPrice) > Double.Parse(item.sumTotalMoney)))
                    {
                        item.MaoliMoney = Math.Round((Double.Parse(item.sumDiscountPrice) - Double.Parse(item.sumTotalMoney)), 2).ToString();
                        // The rate divides the rounded margin by the rounded takings, so it is a
                        // percentage of takings, not of cost.
                        item.Maolilv = Math.Round((Double.Parse(item.MaoliMoney) / Double.Parse(item.sumDiscountPrice) * 100), 2).ToString();
                    }
                    
                }
            }
            // One row per shop of the company, or just the chosen shop, ordered by shop creation
            // time.
            return result_info;
        }
        /// <summary>
        /// 收银员对账
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public List<CashierReconciliation> GetCashierReconciliationDataList(GoodsAnalysisInputDto dto)
        {
            
            // This condition has no table alias, so it tests tbl_order_payment.ShopID in each of
            // the three payment queries.
            string stringwhere = string.Empty;
            if (!String.IsNullOrEmpty(dto.ShopId))
            {
                stringwhere = string.Format(" AND ShopID = '{0}'", EscapeSql(dto.ShopId));
            }
            // There is no MinValue check here, so both bounds are always converted and always
            // applied, even when a date is unset.
            var st = dto.StartTime.ToLongValue();
            var et = dto.EndTime.ToLongValue();

            // BETWEEN includes both ends of the range.
            string total = string.Format(@"SELECT CreateUid,SUM(PayAmount) AS TotalAmount from tbl_order_payment where CompId={0} {1} and CreateTime BETWEEN {2} AND {3} AND PaymentCode NOT IN ('002','003','006','007','008')   GROUP BY CreateUid  ", _WorkContext.CompID,stringwhere, st, et);//支付类型(002:优惠券，003：应收清零，006：线上优惠，007：积分，008：满减折扣)， 储值支付列表部分不统计
            // This total has no sign filter, so negative refund payments whose codes pass the
            // exclusion are netted into it.
            List<UserBaseStatisticsDto> income_list = _GarvetraDapperHelper.Instance.Get<UserBaseStatisticsDto>(total);

            // Same exclusions as above, limited to OrderType 11.
            string topup = string.Format(@"SELECT CreateUid,SUM(PayAmount) AS TotalAmount from tbl_order_payment where CompId={0} {1} and CreateTime BETWEEN {2} AND {3} AND PaymentCode NOT IN ('002','003','006','007','008') AND OrderType = 11  GROUP BY CreateUid  ", _WorkContext.CompID, stringwhere, st, et);
            List<UserBaseStatisticsDto> topup_list = _GarvetraDapperHelper.Instance.Get<UserBaseStatisticsDto>(topup);

            // Refunds are payments with a negative amount, with no payment-code exclusion, so
            // these totals are negative.
            string returns = string.Format(@"SELECT CreateUid,SUM(PayAmount) AS TotalAmount from tbl_order_payment where CompId={0} {1} and CreateTime BETWEEN {2} AND {3} AND PayAmount<0  GROUP BY CreateUid  ", _WorkContext.CompID, stringwhere, st, et);
            List<UserBaseStatisticsDto> return_list = _GarvetraDapperHelper.Instance.Get<UserBaseStatisticsDto>(returns);

            // Lists every user of the company with their shop, ordered by shop name and then by
            // user creation time. The three sums start at 0 and are filled in below.
            string info_list = string.Format(@"select  l.ShopID,ShopName,l.id as UserId,UserName,0 sumDiscountPrice,0 sumStoredValue,0 sumRefundAmount From tbl_user l
            inner join tbl_shop b on l.ShopID = b.Id and l.CompID = b.CompID where  l.CompID ={0} {1} ORDER BY ShopName,l.CreateTime",_WorkContext.CompID.ToString(), string.IsNullOrEmpty(dto.ShopId) ? "" : string.Format(" AND l.ShopID = '{0}'", EscapeSql(dto.ShopId)));
            List<CashierReconciliation> result_info = _GarvetraDapperHelper.Instance.Get<CashierReconciliation>(info_list);
            if (result_info.Count > 0)
            {
                // Users are matched to payment rows by UserId equal to CreateUid. Any and then
                // Find scan the list twice for each user.
                result_info.ForEach(p => {
                    // Each list holds one row per CreateUid. A user with no matching payments gets
                    // "0".
                    p.sumDiscountPrice = income_list.Any(o => o.CreateUid == p.UserId)?income_list.Find(o=>o.CreateUid==p.UserId).TotalAmount.ToString(): "0";
                    p.sumStoredValue = topup_list.Any(o => o.CreateUid == p.UserId) ? topup_list.Find(o => o.CreateUid == p.UserId).TotalAmount.ToString() : "0";
                    p.sumRefundAmount = return_list.Any(o => o.CreateUid == p.UserId) ? return_list.Find(o => o.CreateUid == p.UserId).TotalAmount.ToString() : "0"; 
                });
            }
            // Amounts are set with the default decimal ToString of the summed TotalAmount, with no
            // rounding.
            return result_info;

        }

        /// <summary>
        /// 获取门店分析
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetCustomerAnalysisData(GoodsAnalysisInputDto dto)
        {
            // All three figures are kept as strings and returned inside an anonymous object.
            string TotalMemCount = ""; //总会员数
            string AddMemCount = "";//新增会员数
            string ConsumeRate = "";//会员消费率
            // The filter uses alias l, which is tbl_member_card in the card query and
            // tbl_order_log in the order query, so it selects the card's shop in one and the
            // order's shop in the other.
            string stringwhere = string.Empty;
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                stringwhere = " and l.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }
            // CreateTime has no alias and the card query has a single table, so it is the card's
            // creation time.
            string CreateTime = string.Empty;
            if (dto.StartTime != DateTime.MinValue)
            {
                CreateTime = " and CreateTime>=" + dto.StartTime.ToLongValue().ToString();
            }
            if (dto.EndTime != DateTime.MinValue)
            {
                CreateTime += " and CreateTime<=" + dto.EndTime.ToLongValue().ToString();
            }
            // New members are cards created within the range. The '0000' card is left out, as it
            // is the one this class treats as the walk-in customer.
            string memcard = $"select id from tbl_member_card l where CompID={_WorkContext.CompID} {stringwhere} {CreateTime} and IsDelete=0 and CardID!='0000' ";
            // Only Ids are selected, because only the count of new cards is used.
            var memcard_list = _GarvetraDapperHelper.Instance.Get<MemCard>(memcard);
            // The total member count ignores the date range. The shop filter is applied in memory
            // after loading.
            var mem_list = this._MemCardRepository.Get(m => m.CompID == _WorkContext.CompID && m.CardID != "0000" && m.IsDelete == 0 );
            if (!string.IsNullOrWhiteSpace(dto.ShopId))
            {
                mem_list = mem_list.Where(m => m.ShopID == dto.ShopId).ToList();
            }
            AddMemCount = memcard_list.Count().ToString();
            // The total comes from the repository and the new count from SQL. Both leave out
            // deleted cards and the '0000' card.
            TotalMemCount =mem_list.Count().ToString();

            // This query has no date filter. ConsumeRate is the average DiscountMoney per order.
            // Example: 3 orders totalling 300.00 give 100.00. With no orders it stays "".
            string ordersql = $@"SELECT l.DiscountMoney,l.Profit,l.MemID FROM tbl_order_log l WHERE l.IsResting=1 and l.RevokeState=0 and l.`Status` not in(0,5,7) AND OrderType not in(3,6,8,13,15)  and l.CompID ={_WorkContext.CompID}{stringwhere} ";
            var orderlss_list = _GarvetraDapperHelper.Instance.Get<CustomerConsumeDataAnalysisDto>(ordersql);
            // The sum is formatted to two decimals and parsed back to decimal, divided by the
            // order count, and then rounded again to two places.
            if (orderlss_list != null && orderlss_list.Count > 0)
            {
                ConsumeRate = Math.Round(new CustomerConsumeShowDto()
                {
                    MemConsumeTotalAmount = orderlss_list.Sum(p => p.DiscountMoney).ToString("f2").ToDecimal()
                }.MemConsumeTotalAmount / orderlss_list.Count, 2).ToString();
               
            }
            var _dto = new
            {
                AddMemCount= AddMemCount,
                TotalMemCount = TotalMemCount,
                ConsumeRate= ConsumeRate
            };
            // The payload is nested: the outer ToResultJson with code 1 wraps an inner
            // ToResultJson whose data holds the three strings.
            var _ToResult = new ToResultJson()
            {
                data = _dto,
            };
            return new ToResultJson(1, "000000", "操作成功", _ToResult);
        }

        /// <summary>
        /// Returns the top goods by quantity for one customer group chosen by Number. It uses the
        /// same sales query as GetshopMoneyList, plus a LEFT JOIN to the order's member card to
        /// reach Sex.
        /// </summary>
        public ToResultJson GetConsumptionData(ChainWorkContext workContext, GoodsHotSaleDataAnalysisDto dto, int Number)
        {
            GoodsHotSaleDataAnalysisShowDto data = new GoodsHotSaleDataAnalysisShowDto()
            {
                MemDataAnalysis = new List<GoodsHotSaleDataAnalysisDto>(),
                SankeDataAnalysis = new List<GoodsHotSaleDataAnalysisDto>()
            };
            // The Id of the '0000' card marks walk-in sales in the Number filter below.
            var result = this._MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            StringBuilder sb = new StringBuilder();
            
            // Placeholder {0} is filled from the workContext argument, while the '0000' card
            // lookup above uses _WorkContext.
            sb.AppendFormat(@"SELECT SQL_CALC_FOUND_ROWS c.GoodsType,c.NameCode,c.Price,d.GoodsCode,d.GoodsName, SUM(d.RefundableQty) as SalesNum,SUM(d.TotalMoney-d.CouponAmount-d.DiscountAmount) ConsumeAmount,l.MemID,m.Sex from (select OrderCode,OrderID,GoodsID,CompID,GoodsType,GoodsCode,GoodsName,RefundableQty, TotalMoney,CouponAmount,DiscountAmount From tbl_order_detail where CompID={0} and RefundableQty>0
UNION all select OrderCode,OrderID,GoodsID,CompID,GoodsType,GoodsCode,GoodsName,RefundableQty, DiscountMoney as TotalMoney,CouponAmount,DiscountAmount From tbl_order_goodstime_detail where CompID={0} and RefundableQty>0) d 
             INNER JOIN (select id, GoodsType,NameCode, Price,CompID,IsDelete,IsGift from tbl_goods where CompID={0}
						 UNION all select id,ComboType GoodsType,ComboCode NameCode, Price,CompID,IsDelete,0 IsGift from tbl_combo where CompID={0}) c ON d.GoodsID = c.Id 
        AND d.CompID = c.CompID 
        AND c.IsDelete = 0 
        AND c.IsGift = 0
        LEFT JOIN tbl_order_log l ON d.OrderID = l.Id 
        AND d.CompID = l.CompID   
        left join tbl_member_card m 
        on m.Id=l.MemID AND m.CompID = l.CompID 
        WHERE  l.IsResting = 1 
        AND l.RevokeState = 0 
        AND l.`Status` NOT IN ( 0, 5, 7 ) 
        AND l.OrderType NOT IN ( 3, 6, 8, 13, 15 )   ", workContext.CompID);
            // As in GetshopMoneyList, conditions on l keep only lines with a matching order log.
            if (!string.IsNullOrEmpty(workContext.CompID.ToString()))
            {
                sb.Append(" and l.CompID=" + workContext.CompID.ToString());
            }
            if (!string.IsNullOrEmpty(dto.ShopID))
            {
                sb.Append(" and l.ShopID='" + EscapeSql(dto.ShopID) + "'");
            }
            if (dto.StartTime != DateTime.MinValue)
            {
                sb.Append(" and l.CreateTime>=" + dto.StartTime.ToLongValue().ToString());
            }
            if (dto.EndTime != DateTime.MinValue)
            {
                sb.Append(" and l.CreateTime<=" + dto.EndTime.ToLongValue().ToString());
            }
            // Cases 2 and 3 also exclude walk-in sales. Any other Number adds no member filter.
            switch (Number)
            {
                case 0:
                    sb.AppendFormat(" and l.MemID!={0}", result.Id);//非散客
                    break;
                case 1:
                    sb.AppendFormat(" and l.MemID={0}", result.Id);//散客
                    break;
                case 2:
                    // Sex is tested on m, which comes from a LEFT JOIN, so orders without a
                    // matching card row drop out in cases 2 and 3.
                    sb.AppendFormat(" and m.Sex=1  and l.MemID!={0}", result.Id);//男性
                    break;
                case 3:
                    sb.AppendFormat(" and m.Sex=0 and l.MemID!={0}", result.Id);//女性
                    break;
                default:
                    break;
            }
            // Only the top 10 by quantity are returned, and no total is read.
            sb.Append(" GROUP BY d.GoodsID ORDER BY SalesNum desc LIMIT 10");
            // Get reads only the rows. SQL_CALC_FOUND_ROWS stays in the SELECT, but no FOUND_ROWS
            // statement follows, so no total is produced.
            var data_list = _GarvetraDapperHelper.Instance.Get<GoodsHotSaleDataAnalysisDto>(sb.ToString());
            //过滤数量是0的记录
            if (data_list.Count > 0)
            {
                data_list.RemoveAll(p => p.SalesNum == 0);
            }
            // The ten or fewer rows are returned under the key dicts inside the nested result.
            var _ToResult = new ToResultJson()
            {
                data = new
                {
                    dicts = data_list,
                },
            };
            return new ToResultJson(1, "000000", "操作成功", _ToResult);
        }

        /// <summary>
        /// Pages through the company's non-deleted member cards, leaving out '0000', with balances
        /// from the member account, shop name, level name and creating user's name, newest first.
        /// </summary>
        public List<MemberCardDto> GetMemberCardInfo(ChainWorkContext workContext, GoodsHotSaleDataAnalysisDto dto, int page, int rows, out int total)
        {
            StringBuilder sb = new StringBuilder();

            // mc.* takes every card column. All the joins are LEFT, so a card with no account,
            // shop, level or user row still appears, with nulls in those fields.
            sb.AppendFormat(@" select SQL_CALC_FOUND_ROWS mc.*,ma.Money,ma.PetrolMoney,ma.DieselOilMoney,ma.NaturalGasMoney,ma.Point,ma.TotalPay,ma.TotalPoint,ma.TotalBuy,ma.TotalCount,ma.RemainingCount,s.ShopName,ml.LevelName,u.UserName CreateUserName ");
            sb.Append(" from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID ");
            sb.Append(" LEFT JOIN tbl_shop s ON mc.ShopID=s.Id AND mc.CompID=s.CompID ");
            sb.Append(" LEFT JOIN tbl_member_level ml ON mc.LevelID=ml.Id AND mc.CompID=ml.CompID ");
            sb.Append(" LEFT JOIN tbl_user u ON mc.CreateUid=u.Id AND mc.CompID=u.CompID ");
            sb.AppendFormat(" where mc.IsDelete=0 and mc.CompID={0} and mc.CardID<>'0000'  ", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(dto.ShopID))
            {
                sb.AppendFormat(" and mc.ShopID='{0}'", EscapeSql(dto.ShopID));
            }
            if (!string.IsNullOrEmpty(dto.GoodsName))
            {
                // GoodsName serves as the search text here. It is matched as a substring of card
                // name, card number or mobile, and the escaped value fills all three patterns.
                sb.AppendFormat(" and ( mc.CardName like '%{0}%' or mc.CardID like '%{0}%' or mc.Mobile like '%{0}%')", EscapeSql(dto.GoodsName));
            }
            // Page 0 is treated as the first page. FOUND_ROWS then gives the number of matching
            // cards, ignoring LIMIT.
            sb.Append(@"Order by CreateTime DESC LIMIT " + (page == 0 ? 0 : (page - 1) * rows) + "," + rows + " ;SELECT FOUND_ROWS() AS total; ");

            var data = _GarvetraDapperHelper.Instance.GetPaged<MemberCardDto>(sb.ToString(), out total);
            // A null result is turned into an empty list, so callers can always iterate it.
            if (data == null)
            {
                return new List<MemberCardDto>();
            }
            foreach (var mem in data)
            {
                if (string.IsNullOrEmpty(mem.Mobile))
                {
                    // An empty mobile number is returned as "0".
                    mem.Mobile = "0";
                }
            }
            return data;
        }
        /// <summary>
        /// 品类库存排行
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<GoodsHotSaleDataAnalysisDto> GetCategoryInventory(ChainWorkContext workContext, GoodsHotSaleDataAnalysisDto dto, int page, int rows, out int total)
        {
            // Builds per-category stock figures from the stock rows joined to their goods, specs
            // and category. Grouping is by category Id.
            StringBuilder sb = new StringBuilder();
            // Gives stock quantity and value (StockNum * AveragePrice) per category. Goods with
            // SpecsType 1 need a non-deleted spec row, and only GoodsType 1 is counted.
            sb.AppendFormat(@"select SQL_CALC_FOUND_ROWS c.ClassName as GoodsName,SUM(s.StockNum) as  SalesNum,SUM(s.StockNum*s.AveragePrice) as ConsumeAmount 
            from tbl_goods g
            left
            join tbl_goods_stock s on g.ID = s.GoodsID and g.CompID=s.CompID
            left 
            join tbl_goods_specs p ON p.Id = s.SpecsId and g.CompID=p.CompID
            INNER
            join tbl_goods_class c on g.GoodsClass = c.Id and g.CompID=c.CompID
            where  	g.IsDelete = 0 
	AND ((
			g.SpecsType = 1 
			AND p.IsDelete = 0 
			) 
	OR ( g.SpecsType = 0 AND 1 = 1 )) AND g.GoodsType = 1  and s.CompID = {0} ", _WorkContext.CompID);
            // The shop and category-name filters narrow the stock rows before grouping, so
            // categories with no matching stock are missing from this query.
            if (!string.IsNullOrEmpty(dto.ShopID))
            {
                sb.Append(" and s.ShopID='" + EscapeSql(dto.ShopID) + "'");
            }
            if (!string.IsNullOrEmpty(dto.GoodsName))
            {
                sb.AppendFormat(" and c.ClassName like '%{0}%' ", EscapeSql(dto.GoodsName));
            }
            // There is no ORDER BY, so which categories fall on a page follows the grouping order.
            sb.Append(" GROUP BY c.Id "+ @" LIMIT " + (page == 0 ? 0 : (page - 1) * rows) + "," + rows + " ;SELECT FOUND_ROWS() AS total; ");
            // The paged rows carry ClassName as GoodsName, stock quantity as SalesNum and stock
            // value as ConsumeAmount.
            var data_list = _GarvetraDapperHelper.Instance.GetPaged<GoodsHotSaleDataAnalysisDto>(sb.ToString(), out total);

            //引用记录获取所有总店分类赋值数量均为0
            var dictslist = _GarvetraDapperHelper.Instance.Get<GoodsHotSaleDataAnalysisDto>($@"select id,ClassName as GoodsName,0 SalesNum,0 ConsumeAmount from tbl_goods_class where CompID ={_WorkContext.CompID}  ");
            // Each paged category's figures are copied onto the full category list by matching the
            // name. Find returns the first category with that name, so if two categories share a
            // name only the first one receives the figures.
            if (data_list.Count > 0 && dictslist.Count > 0)
            {
                foreach (var item in data_list)
                {
                    dictslist.Find(p => p.GoodsName == item.GoodsName).SalesNum = item.SalesNum;
                    dictslist.Find(p => p.GoodsName == item.GoodsName).ConsumeAmount = item.ConsumeAmount;
                }
                // The list is re-sorted by quantity only when some stock rows were found.
                dictslist = dictslist.OrderByDescending(a => a.SalesNum).ToList();
            }
            
            // The list returned is the full category list, with unpaged categories left at zero,
            // so its length does not follow rows. total still comes from the paged query.
            if (data_list == null)
            {
                return new List<GoodsHotSaleDataAnalysisDto>();
            }
            // The total row is appended last, after sorting. Its sums are rounded to 2 decimals.
            GoodsHotSaleDataAnalysisDto count = new GoodsHotSaleDataAnalysisDto();
            // Example: categories summing 12.341 and 7.5 in stock value give 19.841, stored on
            // this row as 19.84.
            count.GoodsName = "合计";
            count.SalesNum = dictslist.Sum(p => p.SalesNum).ToString("f2").ToDecimal();
            count.ConsumeAmount = dictslist.Sum(p => p.ConsumeAmount).ToString("f2").ToDecimal();
            dictslist.Add(count);
            return dictslist;
        }
        /// <summary>
        ///库存查询
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<GoodsStockclassDto> GetInventoryQuery(ChainWorkContext workContext, GoodsHotSaleDataAnalysisDto dto,int GroupID, int page, int rows, out int total)
        {
            // sb collects only the optional conditions. They are added after the fixed WHERE
            // clause and before the LIMIT text.
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(dto.ShopID))
            {
                sb.AppendFormat(" and s.ShopID='{0}'", EscapeSql(dto.ShopID));
            }
            // The search text is matched exactly against NameCode, GoodsCode or the spec's
            // SpecsNo, or as a substring of GoodsName.
            if (!string.IsNullOrEmpty(dto.GoodsName))
            {
                sb.Append(" and (g.NameCode='" + EscapeSql(dto.GoodsName) + "'");
                sb.Append(" or g.GoodsName  like  '%" + EscapeSql(dto.GoodsName) + "%'");
                sb.Append(" or g.GoodsCode ='" + EscapeSql(dto.GoodsName) + "'");
                sb.Append(" or p.SpecsNo ='" + EscapeSql(dto.GoodsName) + "')");
            }
            if (GroupID > 0)
            {
                // The bands are cumulative: "<5" also includes zero stock. Values above 4 behave
                // as "<15", and 0 or negative applies no stock filter.
                switch (GroupID)
                {
                    case 1://无库存
                        sb.Append(" and s.StockNum<=0 ");
                        break;
                    case 2://<5
                        sb.Append(" and s.StockNum<5 ");
                        break;
                    case 3://<10
                        sb.Append(" and s.StockNum<10 ");
                        break;
                    case 4://<15
                    default:
                        sb.Append(" and s.StockNum<15 ");
                        break;
                }
            }
            // Same offset rule as above: page 0 is treated as the first page.
            string limitSql = string.Format(@" LIMIT {0}, {1}  ; SELECT FOUND_ROWS() as total;", page == 0 ? 0 : (page - 1) * rows, rows);
            // Each row is one stock record, so an item stocked in several shops or specs appears
            // once per shop and spec. SumAveragePrice is that record's value, AveragePrice times
            // StockNum.
            string sql = $@"SELECT SQL_CALC_FOUND_ROWS
	g.ID,
	g.GoodsCode,
	g.GoodsName,
	g.SpecsName,
	g.Images,
	g.IsGift,
	g.IsWeighable,
	g.GoodsType,
	g.SpecsType,
    g.MeasureUnit,
	s.ShopID,
	s.StockNum AS SumStockNum,
	(s.AveragePrice*s.StockNum) AS SumAveragePrice,
	p.SpecsNo,
	p.SpecsDetail 
FROM
	`tbl_goods_stock` s
	LEFT JOIN `tbl_goods` g ON g.Id = s.GoodsID
	LEFT JOIN tbl_goods_specs p ON p.Id = s.SpecsId 
WHERE
	g.IsDelete = 0 
	AND ((
			g.SpecsType = 1 
			AND p.IsDelete = 0 
			) 
	OR ( g.SpecsType = 0 AND 1 = 1 )) 
	AND g.CompId = {_WorkContext.CompID} 
	AND g.GoodsType = 1 {sb.ToString()} {limitSql}";
            // total is the count of matching stock records, ignoring LIMIT.
            var data = _GarvetraDapperHelper.Instance.GetPaged<GoodsStockclassDto>(sql, out total);
            if (data == null)
            {
                return new List<GoodsStockclassDto>();
            }
            return data;
        }
        /// <summary>
        /// 商品库存首页 
        /// </summary>
        /// <param name="workContext"></param>
        /// <param name="ShopID"></param>
        /// <returns></returns>
        public InventoryHomePag GetInventoryHomePage(ChainWorkContext workContext,string ShopID)
        {
            // Reads one row with three subquery figures: the count of non-deleted categories, the
            // count of non-deleted non-gift goods, and the total stock value.
            StringBuilder sb = new StringBuilder();
            string shop = string.Empty;
            string shops = string.Empty;
            if(!string.IsNullOrEmpty(ShopID))
            {
                // The stock-value subquery is limited to the chosen shop's stock only.
                shop = "  and s.ShopID = '" + EscapeSql(ShopID) + "'";
                // For a chosen shop, the goods count includes the head shop's goods (IsMasterShop
                // = '1'). The category count is never filtered by shop.
                shops = "  and  ShopID  in ( '"+ EscapeSql(ShopID) + "',(select id from tbl_shop where  CompID="+ _WorkContext.CompID.ToString() + " and IsMasterShop='1'))";
            }
            // {1} is the goods shop list and {2} is the stock shop filter. ShopID is passed as a
            // fourth argument that the format text does not use.
            sb.AppendFormat(@"select 
(select COUNT(Id) from tbl_goods_class where  CompID={0}   and IsDelete=0) CategoryNumbe,
(select  COUNT(Id) from tbl_goods where  CompID={0}  {1}  and IsDelete=0 AND IsGift = 0) GoodsNumber,
(SELECT  Sum(AveragePrice * StockNum) AS SumAveragePrice FROM `tbl_goods_stock` s LEFT JOIN `tbl_goods` g ON g.Id=s.GoodsID 
LEFT JOIN tbl_goods_specs p ON p.Id=s.SpecsId  WHERE g.IsDelete=0 AND ((g.SpecsType=1 AND p.IsDelete=0 ) or (g.SpecsType=0 AND 1=1))  
AND g.GoodsType =1 and  s.CompID={0} {2}   ) SumAveragePrice ", _WorkContext.CompID, shops, shop , ShopID); 
            var data = _GarvetraDapperHelper.Instance.Single<InventoryHomePag>(sb.ToString());
            if (data != null)
            {
                // Stock value is rounded to 2 decimals.
                data.SumAveragePrice = data.SumAveragePrice.ToString("f2").ToDecimal();
            }
            // The row is returned as read, with only SumAveragePrice rounded.
            return data;

        }
        /// <summary>
        ///预警信息
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public ToResultJson GetInventoryWarningData(ChainWorkContext workContext, string ShopID)
        {
            // The shop filter tests the stock record's ShopID.
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(ShopID))
            {
                sb.AppendFormat(" and s.ShopID='{0}'", EscapeSql(ShopID));
            }
            // This is the same stock query as GetInventoryQuery without paging, search or band
            // filters, so every stock record of the shop, or of the whole company, is loaded and
            // counted in memory.
            string sql = $@"SELECT g.ID,
	g.GoodsCode,
	g.GoodsName,
	g.SpecsName,
	g.Images,
	g.IsGift,
	g.IsWeighable,
	g.GoodsType,
	g.SpecsType,
	s.ShopID,
	s.StockNum AS SumStockNum,
	(s.AveragePrice*s.StockNum) AS SumAveragePrice,
	p.SpecsNo,
	p.SpecsDetail 
FROM
	`tbl_goods_stock` s
	LEFT JOIN `tbl_goods` g ON g.Id = s.GoodsID
	LEFT JOIN tbl_goods_specs p ON p.Id = s.SpecsId 
WHERE
	g.IsDelete = 0 
	AND ((
			g.SpecsType = 1 
			AND p.IsDelete = 0 
			) 
	OR ( g.SpecsType = 0 )) 
	AND g.CompId = {_WorkContext.CompID} 
	AND g.GoodsType = 1 {sb.ToString()} ";
            var data = _GarvetraDapperHelper.Instance.Get<GoodsStockclassDto>(sql);
            // The counts are of stock records, not of distinct goods. An item with two specs at
            // zero stock counts twice.
            int GoodsNumberSell = 0;//无库存
            int GoodsNumber5 = 0;//库存小于5
            int GoodsNumber10 = 0;//库存小于10
            int GoodsNumber15 = 0;//库存小于15
            
            if (data != null && data.Count > 0)
            {
                // The bands overlap, so an item with zero stock is counted in all four numbers.
                GoodsNumberSell = data.Where(p => p.SumStockNum <= 0).Count();
                GoodsNumber5 = data.Where(p => p.SumStockNum < 5).Count();
                GoodsNumber10 = data.Where(p => p.SumStockNum < 10).Count();
                GoodsNumber15 = data.Where(p => p.SumStockNum < 15).Count();
            }
            var _dto = new
            {
                GoodsNumberSell = GoodsNumberSell,
                GoodsNumber5 = GoodsNumber5,
                GoodsNumber10 = GoodsNumber10,
                GoodsNumber15 = GoodsNumber15
            };
            var _ToResult = new ToResultJson()
            {
                data = _dto,
            };
            // The four counts are returned in the nested ToResultJson form used by the other
            // summary methods.
            return new ToResultJson(1, "000000", "操作成功", _ToResult); ;

        }
        /// <summary>
        /// Returns, for a date range, the top-up total, the number of member orders, and the
        /// DiscountMoney taken on those orders.
        /// </summary>
        public ToResultJson GetMemberAnalysisData(ChainWorkContext workContext, GoodsHotSaleDataAnalysisDto dto)
        {
            string stringwhere = "";
            if (!string.IsNullOrEmpty(dto.ShopID))
            {
                // The filter uses alias l, which names tbl_topup_log in the top-up query and
                // tbl_order_log in the order query, so each is filtered by its own ShopID.
                stringwhere = string.Format("and l.ShopID='{0}' ", EscapeSql(dto.ShopID));
            }
            // Unlike the other methods, there is no MinValue check here, so both time bounds
            // always apply.
            string cardsql = string.Format(@"select  IFNULL(SUM(TotalMoney),0) as CardMoney  from tbl_topup_log l where CompID={0} and RevokeState=0 and  CreateTime>={1} and CreateTime<={2} {3}", _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue(), stringwhere);
            // IFNULL turns an empty sum into 0, so Single<decimal> always gets a number from this
            // query.
            decimal data1 = _GarvetraDapperHelper.Instance.Single<decimal>(cardsql);
            #region 当前门店会员具体信息
            // The service is built on the workContext argument, while the queries take CompID from
            // the inherited _WorkContext.
            MemCardService _MemCardService = new MemCardService(workContext);
            // Orders from the walk-in guest returned by GetGuest are left out.
            string RetailGuestID = _MemCardService.GetGuest().Id;
            // Because l is tested in WHERE, only cards with at least one matching order give rows.
            // This SQL does not exclude OrderType 3 or revoked orders; both are removed in memory
            // below.
            string ordersql = $@"select l.DiscountMoney,l.Profit,m.Sex,l.RevokeState,l.OrderType from tbl_member_card m LEFT JOIN tbl_order_log l on m.CompID=l.CompID and m.Id=l.MemID WHERE m.Id!='{RetailGuestID}' and l.IsResting=1 and l.`Status` not in(0,5,7) and l.OrderType not in(6,8,13,15) and l.CompID={_WorkContext.CompID} and l.CreateTime>={dto.StartTime.ToLongValue()} and l.CreateTime<={dto.EndTime.ToLongValue()} {stringwhere}";
            var result = _GarvetraDapperHelper.Instance.Get<MemSexDataAnalysisDto>(ordersql);
            MemSexDataAnalysisShowDto data = new MemSexDataAnalysisShowDto();
            if (result != null && result.Count > 0)
            {
                // Revoked orders and OrderType 3 are filtered here in memory rather than in the
                // SQL. No Sex filter is applied, so members of both sexes are counted.
                data.MaleConsumeTotalAmount = result.Where(p => p.RevokeState ==0 && p.OrderType!=3).Sum(p => p.DiscountMoney);
                data.MaleConsumeCount = result.Where(p => p.RevokeState ==0 && p.OrderType!=3).Count();
            }
            #endregion

            
            // totalCount is the order count and totalMoney the DiscountMoney sum. Both stay at the
            // DTO defaults when no orders match.
            var _dto = new
            {
                totalCount = data.MaleConsumeCount,
                cardMoney= data1,
                totalMoney = data.MaleConsumeTotalAmount
            };
            var _ToResult = new ToResultJson()
            {
                data = _dto,
            };
            return new ToResultJson(1, "000000", "操作成功", _ToResult);
        }

        /// <summary>
        /// Returns four member counts, each from a separate COUNT query over non-deleted cards
        /// other than '0000'.
        /// </summary>
        public ToResultJson GetMembershipStructureAnalysis(ChainWorkContext workContext, GoodsHotSaleDataAnalysisDto dto)
        {
            string stringwhere = "";
            if (!string.IsNullOrEmpty(dto.ShopID))
            {
                // This condition has no alias, so it limits the cards by their own ShopID. The
                // order-log subqueries are not filtered by shop.
                stringwhere = string.Format(" and ShopID='{0}'", EscapeSql(dto.ShopID));
            }
            // Each upper bound is 23:59:59 today, built as midnight tomorrow minus one second.
            // Each lower bound is taken at midnight on the day it falls on.
            string sql = string.Empty;
            // Cards created from midnight one month ago up to the end of today.
            sql = string.Format(@"select COUNT(1) from tbl_member_card where CompID={0} {3} and IsDelete=0 and CardID<>'0000' and CreateTime>={1} and CreateTime<={2} ", _WorkContext.CompID, DateTime.Now.AddMonths(-1).Date.ToLongValue(), DateTime.Now.Date.AddDays(1).AddSeconds(-1).ToLongValue(), stringwhere);
            int data1 = _GarvetraDapperHelper.Instance.Single<int>(sql);
            // Members with a qualifying order within the last 6 months.
            sql = string.Format(@"select COUNT(1) from tbl_member_card where CompID={0} {3} and IsDelete=0 and CardID<>'0000' and Id in (select MemID from tbl_order_log where CompID={0} and IsResting=1 and RevokeState=0 and `Status` not in(0,5,7) AND OrderType not in(3,6,8,13,15) and CreateTime>={1} and CreateTime<={2})", _WorkContext.CompID, DateTime.Now.AddMonths(-6).Date.ToLongValue(), DateTime.Now.Date.AddDays(1).AddSeconds(-1).ToLongValue(), stringwhere);
            int data2 = _GarvetraDapperHelper.Instance.Single<int>(sql);
            // Members with an order between one year and six months ago but none in the last six
            // months.
            sql = string.Format(@"select COUNT(1) from tbl_member_card where CompID={0} {4} and IsDelete=0 and CardID<>'0000' and Id not in (select MemID from tbl_order_log where CompID={0} and IsResting=1 and RevokeState=0 and `Status` not in(0,5,7) AND OrderType not in(3,6,8,13,15) and CreateTime>={1} and CreateTime<={2})  and Id in (select MemID from tbl_order_log where CompID={0} and IsResting=1 and RevokeState=0 and `Status` not in(0,5,7) AND OrderType not in(3,6,8,13,15) and CreateTime>={3} and CreateTime<{1})", _WorkContext.CompID, DateTime.Now.AddMonths(-6).Date.ToLongValue(), DateTime.Now.Date.AddDays(1).AddSeconds(-1).ToLongValue(), DateTime.Now.AddYears(-1).Date.ToLongValue(), stringwhere);
            int data3 = _GarvetraDapperHelper.Instance.Single<int>(sql);
            // Members with no order in the last year whose card was created at or before one year
            // ago.
            sql = string.Format(@"select COUNT(1) from tbl_member_card where CompID={0} {3} and IsDelete=0 and CardID<>'0000' and Id not in (select MemID from tbl_order_log where CompID={0} and IsResting=1 and RevokeState=0 and `Status` not in(0,5,7) AND OrderType not in(3,6,8,13,15) and CreateTime>={1} and CreateTime<={2}) and CreateTime<={1}", _WorkContext.CompID, DateTime.Now.AddYears(-1).Date.ToLongValue(), DateTime.Now.Date.AddDays(1).AddSeconds(-1).ToLongValue(), stringwhere);
            int data4 = _GarvetraDapperHelper.Instance.Single<int>(sql);
            // data1 to data4 are returned under the four keys in query order.
            return new ToResultJson(1, "000000", "操作成功", new { oldMembersCount = data1, nurMembersCount = data2, mucMembersCount = data3, lostMembersCount = data4 });
        }

        /// <summary>
        /// 门店消费分析
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="dto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<GoodsTypeAnalysDataDto> GetConsumeAnalysisDataPage(int page, int rows, GoodsAnalysisInputDto dto, out int total)
        {
            // total is set before the query so the out parameter has a value on every path.
            total = 0;
            // Same head-shop rule as in GetGrossProfitSummaryList.
            if (_WorkContext.MShopID != _WorkContext.ShopID)//当前门店不为总店门店
            {
                dto.ShopId = _WorkContext.ShopID;//则获取当前门店的门店排行
            }
            string stringwhere = string.Empty;
            // A ShopId of "0" is treated like an empty one, and no shop filter is added.
            if (!string.IsNullOrEmpty(dto.ShopId) && dto.ShopId != "0")
            {
                stringwhere = " and o.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }
            if (!string.IsNullOrEmpty(dto.SortId))
            {
                if (int.Parse(dto.SortId) > 0)
                {
                    // SortId is replaced by one of two fixed SQL expressions and placed in ORDER
                    // BY. A non-numeric value throws in int.Parse.
                    dto.SortId = "IFNULL(h.TotalMoney,0)";
                }
                else
                {
                    // Number is the alias given to the quantity column in the outer SELECT.
                    dto.SortId = "IFNULL(Number,0)";
                }
            }
            else
            {
                dto.SortId = "IFNULL(h.TotalMoney,0)";
            }
            // The RIGHT JOIN on categories lists every non-deleted category, with 0 when it has no
            // sales.
            string sql = string.Format(
            @"SELECT SQL_CALC_FOUND_ROWS g.ClassName,IFNULL(h.TotalMoney,0) as TotalMoney,IFNULL(h.TotalNumber,0) as  Number,g.ParentID,g.Id as ClassID,0 as Proportion  from (
SELECT
    f.GoodsClass as ClassID,SUM(f.TotalMoney-f.DiscountAmount-f.CouponAmount) as TotalMoney,SUM(f.RefundableQty) as TotalNumber
FROM
    (
        SELECT
            t.TotalMoney,t.DiscountAmount,t.CouponAmount, d.Id as GoodsClass ,(case d.ParentID WHEN 0 THEN c.GoodsClass ELSE d.ParentID END) as ParentID,t.RefundableQty
        FROM
            (
                SELECT
                    o.CompID,o.GoodsID,o.TotalMoney,o.DiscountAmount,o.CouponAmount,o.RefundableQty
                FROM
                    (
                        SELECT
                        a.CompID,
                        a.GoodsID,
                        a.TotalMoney,
                        a.DiscountAmount,
                        a.CouponAmount,
                        b.IsResting,
                        b.RevokeState,
                        b.`Status` AS OrderStatus,
                        b.ShopID,
                        b.CreateTime,
                        a.RefundableQty,
                        b.OrderType 
                        FROM
                            (select OrderCode,OrderID,GoodsID,CompID,GoodsType,GoodsCode,GoodsName,RefundableQty, TotalMoney,CouponAmount,DiscountAmount From tbl_order_detail  where 1 = 1 and CompID ={0} and RefundableQty>0
UNION all select OrderCode,OrderID,GoodsID,CompID,GoodsType,GoodsCode,GoodsName,RefundableQty,DiscountMoney as TotalMoney,CouponAmount,DiscountAmount From tbl_order_goodstime_detail where 1 = 1 and CompID ={0} and RefundableQty>0) a
                        INNER JOIN tbl_order_log b ON a.CompID = b.CompID
                        AND a.OrderID = b.Id  AND b.OrderType not in(3,6,8,13,15)
                    ) o
                WHERE
                    o.IsResting = 1
                AND o.RevokeState = 0
                AND o.OrderStatus NOT IN (0, 5, 7)
                AND o.CompID = {0}
                AND o.CreateTime >= {1}
                AND o.CreateTime <= {2} {3}
                AND o.OrderType NOT IN ( 3, 6, 8, 13 ) 

            ) t
INNER JOIN tbl_goods c on t.CompID = c.CompID and t.GoodsID =c.Id
LEFT  JOIN tbl_goods_class d on t.CompID=d.CompID and c.GoodsClass=d.Id 
    ) f GROUP BY f.GoodsClass) h
RIGHT JOIN (select Id,ClassName,ParentID from tbl_goods_class where CompID = {0}  {4} and IsDelete=0) g on h.ClassID=g.Id 
ORDER BY {5} desc LIMIT {6},{7}; SELECT FOUND_ROWS() as total;"
        , _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue(), stringwhere, "", dto.SortId, page == 0 ? 0 : (page - 1) * rows, rows);
            // The nested query sums net amount and quantity per goods class from live order lines
            // in the range, and the RIGHT JOIN then lists each non-deleted category. FOUND_ROWS
            // therefore counts categories, not sales. {4} receives an empty string and adds no
            // filter.
            var data = _GarvetraDapperHelper.Instance.GetPaged<GoodsTypeAnalysDataDto>(sql, out total);
            if (data.Count > 0)
            {
                // Categories with zero quantity have their amount forced to 0.
                data.FindAll(p => p.Number == 0).ForEach(p => { p.TotalMoney = 0; });
            }
            if (data != null && data.Count > 0)
            {
                // Proportion is a percentage of this page's total, not of all pages. A zero total
                // becomes 1 so the division stays defined. Example: 30 of 120 gives 25.
                var pageTotalMoney = data.Sum(p => p.TotalMoney);
                if(pageTotalMoney==0)
                {
                    pageTotalMoney = 1;
                }
                foreach (var item in data)
                {
                    item.Proportion = (item.TotalMoney / pageTotalMoney) * 100;
                }
            }
            // Rows are ordered by the chosen SortId expression, highest first.
            return data;

        }

        /// <summary>
        /// 获取某日的营销统计数据
        /// </summary>
        /// <param name="seachDate">查询某日数据</param>
        /// <returns></returns>
        private DailyConsumeStatisticsDto GetDailyConsumeStatisticsByDate(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments, int searchType = 0)
        {
            // When no order matches, the returned DTO keeps its default values.
            var model = new DailyConsumeStatisticsDto();
            // The '0000' card is the walk-in customer. Its Id splits walk-in counts from member
            // counts below.
            var sanke = this._MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            // The conditions are collected as a list of expressions and passed together to the
            // repository's Get.
            var consume_condition = new List<Expression<Func<OrderLog, bool>>>();
            consume_condition.Add(p => p.CompID == _WorkContext.CompID);
            consume_condition.Add(p => p.IsResting == 1);
            if (searchType == 1)//套餐核销   10 : 套餐核销
            {
                consume_condition.Add(p => p.OrderType == 10);
            }
            else if (searchType == 2)
            {
                // Type 2 drops package redemptions (type 10) on top of the usual exclusions.
                consume_condition.Add(p => p.OrderType != 6 && p.OrderType != 3 && p.OrderType != 8 && p.OrderType != 13 && p.OrderType != 10);
            }
            else
            {
                // Any searchType other than 1 or 2 uses this default set of exclusions.
                consume_condition.Add(p => p.OrderType != 6 && p.OrderType != 3 && p.OrderType != 8 && p.OrderType != 13);
            }
            // _ST and _ET are inclusive bounds on the order's CreateTime.
            consume_condition.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            if (!string.IsNullOrEmpty(shopId))
            {
                consume_condition.Add(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                // When set, only orders created by that user are kept.
                consume_condition.Add(p => p.CreateUid == userId);
            }
            // expr holds every matching order, whatever its RevokeState. Revoked orders are left
            // out only where RevokeState == 0 is tested below.
            var expr = this._OrderLogRepository.Get(consume_condition);
            if (expr.Any())
            {
                // ConsumeCount and the postage total include revoked orders.
                model.ConsumeCount = expr.Count();
                model.PostageTotalAmount = expr.Sum(p => p.Postage);
                //退单
                var returnOrderIds = this._OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderType == 3 && p.RevokeTime>=_ST && p.RevokeTime <= _ET).Select(p => p.SourceBillCode).ToArray();
                // DiscountAmount is the summed TotalMoney minus the summed DiscountMoney. For
                // example, a list total of 200 with 180 charged gives 20.
                model.PreferentialDetail = new DTO.PreferentialData()
                {
                    ActivityAmount = expr.Sum(p => p.ActivityAmount),
                    SingleAmount = expr.Sum(p => p.SingleAmount),
                    ZeroAmount = expr.Sum(p => p.ZeroAmount),
                    CouponAmount = expr.Sum(p => p.CouponAmount),
                    DiscountAmount = (expr.Sum(p => p.TotalMoney) - expr.Sum(p => p.DiscountMoney))
                };
                // This total subtracts preferential amounts taken from all orders, revoked and
                // returned ones included. The detail is then rebuilt from only live, non-returned
                // orders, so the total and the detail rest on different sets.
                model.ConsumeTotalAmount = expr.Sum(p => p.DiscountMoney);
                model.ConsumeTotalAmount -= model.PreferentialDetail.ActivityAmount;
                model.ConsumeTotalAmount -= model.PreferentialDetail.SingleAmount;
                model.ConsumeTotalAmount -= model.PreferentialDetail.ZeroAmount;
                model.ConsumeTotalAmount -= model.PreferentialDetail.CouponAmount;
                //减退单的优惠金额
                model.PreferentialDetail = new DTO.PreferentialData()
                {
                    ActivityAmount = expr.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode)).Sum(p => p.ActivityAmount),
                    SingleAmount = expr.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode)).Sum(p => p.SingleAmount),
                    ZeroAmount = expr.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode)).Sum(p => p.ZeroAmount),
                    CouponAmount = expr.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode)).Sum(p => p.CouponAmount),
                    DiscountAmount = (expr.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode)).Sum(p => p.TotalMoney) - expr.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode)).Sum(p => p.DiscountMoney))
                };
                // The walk-in figure counts orders of the '0000' card that are not revoked.
                if (expr.Any(p => p.MemID == sanke.Id))
                {
                    model.SankeConsumeNum = expr.Where(p => p.MemID == sanke.Id && p.RevokeState == 0).Count();
                }
                if (expr.Any(p => p.MemID != sanke.Id))
                {
                    // Counts distinct members, not orders.
                    model.MemberConsumeNum = expr.Where(p => p.MemID != sanke.Id && p.RevokeState == 0).GroupBy(p => p.MemID).Select(p => p.Key).Count();
                }
                // orderIds includes revoked orders, so their payments enter the breakdown when the
                // payment's OrderStatus is 0.
                var orderIds = expr.Select(p => p.Id).ToList();
                // Only payments with OrderStatus 0 are broken down. A code missing from payments
                // gets an empty name.
                if (this._OrderPaymentRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OrderStatus == 0 && orderIds.Contains(p.OrderID)))
                {
                    // This reruns the filter tested by Contains. When no payment matches,
                    // ConsumeDetail keeps its default.
                    var orderPayments = this._OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderStatus == 0 && orderIds.Contains(p.OrderID));
                    // One detail entry per payment code, with amount being the sum of PayAmount
                    // for that code.
                    model.ConsumeDetail = orderPayments.GroupBy(p => p.PaymentCode).Select(p => new DTO.ConsumeDetail()
                    {
                        code = p.Key,
                        name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "",
                        amount = p.Sum(o => o.PayAmount)
                    }).ToList();
                }
            }
            // The DTO carries the counts, totals, preferential detail and payment breakdown filled
            // above.
            return model;
        }
    }
}
