/*
 * Builds the figures behind an app report for the current company: member rankings and totals,
 * counted-goods usage and remaining balances, and goods sales rankings plus overall sales. Each
 * public method takes a ReportInputDto with a time range, an optional shop and an optional
 * creating staff member. It turns the range into long values compared with CreateTime columns,
 * then mixes raw MySQL text run through the Dapper helper with repository queries filtered in C#.
 * In every method a branch-shop caller is restricted to their own ShopID by overwriting
 * dto.ShopId, so the dto passed in is changed. The three methods are independent of each other
 * once the constructor has pointed the read connection at ReadLogConnectString.
 */
using Luck.Server.Application;
using Luck.Common.Extensions;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO.Report;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Luck.Garvetra.Application.AppReport
{
    /// <summary>
    /// app报表概要
    /// </summary>
    public class APPReportService : ServiceBase
    {
        /// <summary>
        /// Runs the hand-built SQL strings in this class. It is created on ReadLogConnectString, so
        /// raw report queries read from that connection, except the count-usage query in
        /// GetMeteringClassDto, which opens its own repository on ReadConnectString.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        protected readonly IMemCardRepository _MemCardRepository;
        protected readonly IOrderLogRepository _OrderLogRepository;
        protected readonly ITopUpOrderRepository _TopUpOrderRepository;
        private readonly IMemberCountCardRepository _MemberCountCardRepository;
        private readonly IMemberCountChangeLogRepository _MemberCountChangeLogRepository;
        protected readonly IGoodsInfoRepository _GoodsInfoRepository;
        /// <summary>
        /// Combo repository, read only to fetch ComboName when the best-selling item is a combo.
        /// </summary>
        private readonly IComboInfoRepository _ComboGoodsRepository;
        private readonly IMemberBalanceChangesrecordRepository _MemberBalanceChangesrecordRepository;


        public APPReportService(ChainWorkContext _WorkContext)
          : base(_WorkContext)
        {
            // The Dapper helper and the unit of work's ReadContext are both pointed at
            // ReadLogConnectString before any repository is built, so raw SQL and repository reads
            // target the same source. The assignment changes the shared ReadContext itself, so it
            // also affects every later user of that ReadContext.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ReadLogConnectString);
            this._UnitOfWork.ReadContext.Database.Connection.ConnectionString = _WorkContext.ReadLogConnectString;
            // Each repository gets both the write Context and the redirected ReadContext, and each
            // is built after the connection string change.
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _TopUpOrderRepository = new TopUpOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberCountCardRepository = new MemberCountCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberCountChangeLogRepository =
                new MemberCountChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ComboGoodsRepository = new ComboInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberBalanceChangesrecordRepository = new MemberBalanceChangesrecordRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Escapes a caller-supplied value with MySqlHelper.EscapeString so it can sit inside a
        /// single-quoted SQL literal, and returns null unchanged. It is applied to dto.ShopId and
        /// dto.CreateUid. Numeric CompID values and the context ShopID are formatted into the SQL
        /// directly.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// 会员数量统计
        /// </summary>
        public MemClassDto GetMemClassDto(ReportInputDto dto)
        {
            var result = new MemClassDto();
            // A branch-shop user, whose ShopID differs from the main MShopID, is pinned to their
            // own shop by overwriting the caller's dto. Every filter below then uses the branch
            // ShopID whatever was requested.
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                dto.ShopId = _WorkContext.ShopID;
            }

            // Both bounds are compared inclusively (>= and <=) with CreateTime in every query of
            // this method. Unlike GetGoodClassDto, there is no check for zero bounds.
            long btime = dto.StartTime.ToLongValue();
            long etime = dto.EndTime.ToLongValue();

            #region 会员消费
            StringBuilder sbonline = new StringBuilder();
            // Top 20 members by net consumption. The inner query sums DiscountMoney minus
            // ActivityAmount, CouponAmount, ZeroAmount and SingleAmount per MemID; for one order,
            // 100 - (10 + 5 + 0.5 + 0) = 84.5. Although it is a RIGHT join, the WHERE conditions
            // on mc columns drop any total whose MemID has no matching card row. So only carded
            // members with orders in range appear, and deleted cards are not excluded here.
            sbonline.Append(" select mc.CardID, IFNULL(ol.Money,0) ConsumeMoney, mc.CardName from tbl_member_card mc ");
            sbonline.Append(" RIGHT join (select Sum(DiscountMoney-(ActivityAmount+CouponAmount+ZeroAmount+SingleAmount)) Money,MemID from tbl_order_log where IsResting=1 and RevokeState=0 and OrderType NOT IN ( 6, 3, 8, 13, 15 ) ");
            sbonline.AppendFormat(" and CreateTime >= {0} and CreateTime <= {1} and CompID={2} Group By MemID ) ", btime, etime, _WorkContext.CompID);
            sbonline.Append(" ol ON ol.MemID = mc.Id  ");
            sbonline.AppendFormat(" where mc.CardID!='0000' and mc.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(dto.ShopId))
            {
                sbonline.AppendFormat(" and mc.ShopID='{0}' ", EscapeSql(dto.ShopId));
            }
            if (!string.IsNullOrWhiteSpace(dto.CreateUid))
            {
                sbonline.AppendFormat(" and mc.CreateUid='{0}' ", EscapeSql(dto.CreateUid));
            }
            // Grouping by mc.Id gives one row per card, and LIMIT 20 keeps only the highest
            // ConsumeMoney values.
            sbonline.Append(" Group By mc.Id Order by ConsumeMoney desc LIMIT 20 ");

            var memberConsumptionDtos = _GarvetraDapperHelper.Instance.Get<MemberConsumptionDto>(sbonline.ToString());
            // When the query returns no rows, MemberConsumptionDto keeps whatever default
            // MemClassDto gives it.
            if (memberConsumptionDtos != null && memberConsumptionDtos.Any())
            {
                result.MemberConsumptionDto = memberConsumptionDtos;
            }
            #endregion

            #region 会员储值
            StringBuilder sbonline1 = new StringBuilder();
            // Top 20 members by stored value: RealMoney from non-revoked top-up logs in range,
            // summed per MemID. Deleted cards still take part and show the label (已删除) in place of
            // their name.
            sbonline1.Append(" select  mc.CardID, IFNULL(tl.Money,0) TopUpMoney, case mc.IsDelete when 1 then '(已删除)' else mc.CardName end as CardName from tbl_member_card mc  ");
            sbonline1.Append(" RIGHT join (select Sum(RealMoney) Money,MemID from tbl_topup_log where RevokeState=0 ");
            sbonline1.AppendFormat(" and CreateTime>={0} and CreateTime<={1} and CompID={2} GROUP BY MemID ) tl on tl.MemID=mc.Id ", btime, etime, _WorkContext.CompID);
            sbonline1.AppendFormat(" where mc.CardID!='0000' and mc.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(dto.ShopId))
            {
                sbonline1.AppendFormat(" and mc.ShopID='{0}' ", EscapeSql(dto.ShopId));
            }
            if (!string.IsNullOrWhiteSpace(dto.CreateUid))
            {
                sbonline1.AppendFormat(" and mc.CreateUid='{0}' ", EscapeSql(dto.CreateUid));
            }
            sbonline1.Append(" Group By mc.Id Order by TopUpMoney desc LIMIT 20 ");

            // As with consumption, the property is set only when at least one row comes back.
            var topUp = _GarvetraDapperHelper.Instance.Get<MemberOfTheStoredValueDto>(sbonline1.ToString());
            if (topUp != null && topUp.Any())
            {
                result.MemberOfTheStoredValueDto = topUp;
            }

            #endregion

            #region 会员总量 会员消费 会员储值
            // Summary totals come from repository queries. They take the company's non-deleted
            // cards except CardID '0000', then narrow them by shop and staff in C#. The resulting
            // card Ids bound the order and top-up sums below, so a member filtered out here adds
            // nothing to MemConsumeMoney or MemTopUpTotalMoney.
            var memberCards = _MemCardRepository.Get(m => m.CompID == _WorkContext.CompID && m.CardID != "0000" && m.IsDelete == (int)IsDeleteEnum.NotDelete);
            if (!string.IsNullOrWhiteSpace(dto.ShopId))
            {
                memberCards = memberCards.Where(m => m.ShopID == dto.ShopId).ToList();
            }
            if (!string.IsNullOrWhiteSpace(dto.CreateUid))
            {
                memberCards = memberCards.Where(m => m.CreateUid == dto.CreateUid).ToList();
            }
            var vipCountDtos = new vipCountDto();

            // Counts the card rows that survived the filters, not orders or distinct spending
            // members.
            vipCountDtos.MemCount = memberCards.Count();

            var memIds = memberCards.Select(p => p.Id).ToArray();

            List<Expression<Func<OrderLog, bool>>> ologgather = new List<Expression<Func<OrderLog, bool>>>();
            // The expressions in ologgather are passed together to the repository's Get. The
            // order-type exclusions here use OrderTypeEnum names, while the ranking SQL above uses
            // a numeric list.
            ologgather.Add(p => p.CompID == _WorkContext.CompID && p.IsResting == (int)IsRestingEnum.Yes && p.RevokeState == (int)RevokeStateEnum.NoRevoke);
            ologgather.Add(p => p.OrderType != (int)OrderTypeEnum.RechargeOrder && p.OrderType != (int)OrderTypeEnum.TopUpOrder && p.OrderType != (int)OrderTypeEnum.GrantOrder
                                            && p.OrderType != (int)OrderTypeEnum.CardOpenOrder && p.OrderType != (int)OrderTypeEnum.CardDelayOrder);
            ologgather.Add(p => btime <= p.CreateTime && p.CreateTime <= etime);
            ologgather.Add(p => memIds.Contains(p.MemID));
            // Uses the same net-money formula as the consumption ranking, but sums every matching
            // order rather than just the top 20 members.
            vipCountDtos.MemConsumeMoney = _OrderLogRepository.Get(ologgather).Sum(m => m.DiscountMoney - (m.ActivityAmount + m.SingleAmount + m.CouponAmount + m.ZeroAmount));
            List<Expression<Func<TopUpOrder, bool>>> topupOrder = new List<Expression<Func<TopUpOrder, bool>>>();
            topupOrder.Add(p => p.CompID == _WorkContext.CompID && p.RevokeState == (int)RevokeStateEnum.NoRevoke);
            topupOrder.Add(p => btime <= p.CreateTime && p.CreateTime <= etime);
            topupOrder.Add(p => memIds.Contains(p.MemID));
            // Sum of RealMoney over non-revoked top-ups in range that belong to the filtered
            // cards.
            vipCountDtos.MemTopUpTotalMoney = _TopUpOrderRepository.Get(topupOrder).Sum(m => m.RealMoney);

            result.vipCountDtos = vipCountDtos;
            #endregion

            return result;
        }

        /// <summary>
        /// 计次数据统计
        /// </summary>
        public MeteringClassDto GetMeteringClassDto(ReportInputDto dto)
        {
            var result = new MeteringClassDto();
            var sumGoodsSummaryDto = new SumGoodsSummaryDto();
            long btime = dto.StartTime.ToLongValue();
            long etime = dto.EndTime.ToLongValue();

            // Captured once. Remaining counts are judged against the current date, not against the
            // report range.
            DateTime dateTime = DateTime.Now;

            #region 计次消耗
            var sqlCountUse = new StringBuilder();
            // Net usage per goods is the total ChangeCount of type 3 logs minus that of types 4
            // and 5; uses of 5 and 3 with a type 4 entry of 2 give 8 - 2 = 6. Types 0, 1 and 2 are
            // removed by the WHERE clause. If a goods has no type 3 row in range, the first SUM is
            // NULL, and so is the difference.
            sqlCountUse.Append(" SELECT  b.Id, b.GoodsCode, b.GoodsName, sum(Case when a.ChangeType=3 then a.ChangeCount end) - sum(IFNULL(Case when a.ChangeType=4 or a.ChangeType=5 then a.ChangeCount end,0)) AS TotalUseCount ");
            sqlCountUse.AppendFormat(" FROM tbl_member_count_log a, tbl_goods b");
            sqlCountUse.AppendFormat(" WHERE a.CompID = '{0}' AND a.GoodsID = b.Id AND a.ChangeType NOT IN (0,1,2)", _WorkContext.CompID);

            sqlCountUse.AppendFormat(" AND a.CreateTime>={0}  AND a.CreateTime<={1} ", btime, etime);
            //分店
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(dto.ShopId))
                {
                    sqlCountUse.AppendFormat(" AND a.ShopID='{0}' ", EscapeSql(dto.ShopId));
                }
            }
            else
            {
                // Overwriting dto.ShopId also matters later: the registration loop checks
                // dto.ShopId to decide whether to match logs through that shop's count cards.
                dto.ShopId = _WorkContext.ShopID;
                sqlCountUse.AppendFormat(" AND a.ShopID='{0}' ", _WorkContext.ShopID);
            }
            //员工归属
            if (!string.IsNullOrWhiteSpace(dto.CreateUid))
            {
                sqlCountUse.AppendFormat(" AND a.CreateUid='{0}'", EscapeSql(dto.CreateUid));
            }
            // GROUP BY Id gives one row per goods, ordered by net usage from highest down.
            sqlCountUse.Append("  GROUP BY Id ORDER BY TotalUseCount DESC ");

            // Wraps the usage query to keep its first 20 rows, followed by a FOUND_ROWS statement.
            // It runs through a new MySqlDapperRepository on ReadConnectString, not through the
            // Dapper helper.
            var pageGoodsSql = "SELECT SQL_CALC_FOUND_ROWS *" + "  FROM  (" + sqlCountUse.ToString() + ") tbl" + "  LIMIT 20 ; SELECT FOUND_ROWS() as total;";
            var countUseGoods = new Luck.Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString).Get<CountGoodsSummaryDto>(pageGoodsSql);

            result.countGoodsSummaryDtos = countUseGoods;
            // Adds up the usage of the returned rows only, so goods outside the top 20 are not
            // part of this total.
            sumGoodsSummaryDto.TotalUseCount = countUseGoods.Select(p => p.TotalUseCount).Sum();
            #endregion

            #region 剩余有效次数 剩余无限次数

            // Remaining valid counts per goods come from count cards. Only IsLimit=1 cards add
            // their Number, and only when PassDate is 0 or not before today's ToShortValue; other
            // cards add 0. Cards with any type 2 log are left out, as are cards of deleted
            // members, and the result is grouped by GoodsID.
            var sqlCountCardRemainId = new StringBuilder();
            //取剩余次数
            sqlCountCardRemainId.AppendFormat(" SELECT GoodsID as Id,GoodsCode, GoodsName, SUM(CASE WHEN IsLimit=1 AND (PassDate = 0 OR PassDate>={0}) THEN Number ELSE 0 END) AS LeftoverValidCount ",
                                                         dateTime.ToShortValue());
            sqlCountCardRemainId.AppendFormat(" FROM tbl_member_count_card WHERE CompID={0} AND IsDelete=0 ", _WorkContext.CompID);
            //分店
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(dto.ShopId))
                {
                    sqlCountCardRemainId.AppendFormat(" AND ShopID='{0}' ", EscapeSql(dto.ShopId));
                }
            }
            else
            {
                sqlCountCardRemainId.AppendFormat(" AND ShopID='{0}' ", _WorkContext.ShopID);
            }
            //剔除 退卡 的数据
            sqlCountCardRemainId.AppendFormat(" AND Id not in (select CountID from tbl_member_count_log where CompID = {0} and ChangeType=2) ", _WorkContext.CompID);
            //剔除 会员已删除的
            sqlCountCardRemainId.AppendFormat(" and MemID in (select Id from tbl_member_card where CompID={0} AND IsDelete=0) ", _WorkContext.CompID);
            sqlCountCardRemainId.Append(" GROUP BY GoodsID ");
            // There is no LIMIT here, so every goods contributes to the summed LeftoverValidCount.
            var sumGoodsSummarysql = "SELECT SQL_CALC_FOUND_ROWS *" + " FROM  (" + sqlCountCardRemainId.ToString() + ") tbl ; SELECT FOUND_ROWS() as total";
            var sumGoodsSummary = _GarvetraDapperHelper.Instance.Get<SumGoodsSummaryDto>(sumGoodsSummarysql);
            if (sumGoodsSummary != null && sumGoodsSummary.Any())
            {
                // LeftoverValidCount stays at its default when the query returns no rows.
                sumGoodsSummaryDto.LeftoverValidCount = sumGoodsSummary.Select(p => p.LeftoverValidCount).Sum();
            }

            #endregion

            #region 总登记次数
            // Lists each goods that has any count log matching the shop, time and staff filters,
            // with zero placeholders. Its Ids then drive the in-memory registration count. Time
            // bounds are added only when greater than 0, so a zero bound leaves that side open.
            var sqlCountGoods = new StringBuilder();
            sqlCountGoods.Append(" SELECT  (b.Id) AS Id, b.GoodsCode, b.GoodsName, 0 AS TotalRegCount, 0 AS TotalUseCount, 0 AS LeftoverValidCount ");
            sqlCountGoods.AppendFormat(" FROM tbl_member_count_log a, tbl_goods b");
            sqlCountGoods.AppendFormat(" WHERE a.CompID = '{0}' AND a.GoodsID = b.Id  ", _WorkContext.CompID);
            //分店
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(dto.ShopId))
                {
                    sqlCountGoods.AppendFormat(" AND a.ShopID='{0}' ", EscapeSql(dto.ShopId));
                }
            }
            else
            {
                sqlCountGoods.AppendFormat(" AND a.ShopID='{0}' ", _WorkContext.ShopID);
            }
            //时间段
            if (btime > 0)
            {
                sqlCountGoods.AppendFormat(" AND a.CreateTime>={0}", btime);
            }
            if (etime > 0)
            {
                sqlCountGoods.AppendFormat(" AND a.CreateTime<={0}", etime);
            }
            //员工归属
            if (!string.IsNullOrWhiteSpace(dto.CreateUid))
            {
                sqlCountGoods.AppendFormat(" AND a.CreateUid='{0}'", EscapeSql(dto.CreateUid));
            }
            sqlCountGoods.Append("  GROUP BY Id ");
            var pagesumGoodsSql = "SELECT SQL_CALC_FOUND_ROWS *" + " FROM  (" + sqlCountGoods.ToString() + ") tbl ; SELECT FOUND_ROWS() as total";
            var sumGoods = _GarvetraDapperHelper.Instance.Get<SumGoodsSummaryDto>(pagesumGoodsSql);
            // These goods Ids bound both repository loads below.
            var sumgoodsids = sumGoods.Select(p => p.Id).ToArray();

            var changeTypes = new List<int>() { (int)ChangeTypeEnum.Buy, (int)ChangeTypeEnum.Reset, (int)ChangeTypeEnum.Extend };
            // Loads Buy, Reset and Extend logs for these goods, then narrows them in C# by the
            // same shop, time and staff rules as the SQL above.
            var countChangeLogs = _MemberCountChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && sumgoodsids.Contains(p.GoodsID) && changeTypes.Contains(p.ChangeType));
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(dto.ShopId))
                {
                    countChangeLogs = countChangeLogs.Where(p => p.ShopID == dto.ShopId).ToList();
                }
            }
            else
            {
                countChangeLogs = countChangeLogs.Where(p => p.ShopID == _WorkContext.ShopID).ToList();
            }
            //时间段
            if (btime > 0)
            {
                countChangeLogs = countChangeLogs.Where(p => p.CreateTime >= btime).ToList();
            }
            if (etime > 0)
            {
                countChangeLogs = countChangeLogs.Where(p => p.CreateTime <= etime).ToList();
            }
            //员工归属
            if (!string.IsNullOrWhiteSpace(dto.CreateUid))
            {
                countChangeLogs = countChangeLogs.Where(p => p.CreateUid == dto.CreateUid).ToList();
            }
            // Loads the company's count cards for these goods. They are used only to map a shop's
            // cards to log CountIDs when a shop filter is set, and IsDelete is not filtered here.
            var memberCountCards = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID && sumgoodsids.Contains(p.GoodsID));


            // Fills TotalRegCount on each goods row in place.
            using (var enumerable = sumGoods.GetEnumerator())
            {
                while (enumerable.MoveNext())
                {
                    SumGoodsSummaryDto item = enumerable.Current;
                    // Starts from 0, so a goods with no cards in the chosen shop ends with 0.
                    item.TotalRegCount = 0.0M;

                    // With a shop set, logs are matched through the CountIDs of this goods' cards
                    // whose ShopID is that shop. Otherwise they are matched by GoodsID alone.
                    if (!string.IsNullOrWhiteSpace(dto.ShopId))
                    {
                        var countids = memberCountCards.Where(p => p.GoodsID == item.Id && p.ShopID == dto.ShopId).Select(p => p.Id).ToArray();
                        if (countids != null && countids.Any())
                        {
                            // Registered count is Buy plus Reset counts minus Extend counts; Buy
                            // 10 and Reset 5 with Extend 2 gives 13.
                            item.TotalRegCount = countChangeLogs.Where(p => countids.Contains(p.CountID) && new List<int>() { (int)ChangeTypeEnum.Buy, (int)ChangeTypeEnum.Reset }.Contains(p.ChangeType)).Select(p => p.ChangeCount).Sum()
                                - countChangeLogs.Where(p => countids.Contains(p.CountID) && new List<int>() { (int)ChangeTypeEnum.Extend }.Contains(p.ChangeType)).Select(p => p.ChangeCount).Sum();
                            if (sumGoods != null && sumGoods.Any())
                            {
                                // The grand total is recomputed from all rows after each filled
                                // item. Rows not yet visited still hold 0 from the query, so each
                                // recompute reflects the items filled so far.
                                sumGoodsSummaryDto.TotalRegCount = sumGoods.Select(p => p.TotalRegCount).Sum();
                            }
                        }
                    }
                    else
                    {
                        item.TotalRegCount = countChangeLogs.Where(p => p.GoodsID == item.Id && new List<int>() { (int)ChangeTypeEnum.Buy, (int)ChangeTypeEnum.Reset }.Contains(p.ChangeType)).Select(p => p.ChangeCount).Sum() -
                            countChangeLogs.Where(p => p.GoodsID == item.Id && new List<int>() { (int)ChangeTypeEnum.Extend }.Contains(p.ChangeType)).Select(p => p.ChangeCount).Sum();
                        if (sumGoods != null && sumGoods.Any())
                        {
                            sumGoodsSummaryDto.TotalRegCount = sumGoods.Select(p => p.TotalRegCount).Sum();
                        }
                    }
                }
            }
            #endregion
            result.sumGoodsSummaryDto = sumGoodsSummaryDto;

            return result;
        }


        /// <summary>
        /// 商品统计
        /// </summary>
        public GoodClassDto GetGoodClassDto(ReportInputDto dto)
        {
            var result = new GoodClassDto();

            // Same branch-shop pinning as in GetMemClassDto, so later ShopID checks see the branch
            // shop even where the branch case is not tested.
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                dto.ShopId = _WorkContext.ShopID;
            }

            long btime = dto.StartTime.ToLongValue();
            long etime = dto.EndTime.ToLongValue();


            #region 商品销量统计
            {
                StringBuilder sb = new StringBuilder();
                // Top 20 goods by quantity, summing RefundableQty over detail rows of orders that
                // pass these filters: IsResting = 1, RevokeState = 0, Status not 0, 5 or 7,
                // OrderType not 6 or 8, GoodsType not 6, and RefundableQty above 0. The three
                // queries that follow use the same filters.
                sb.Append(" SELECT  a.GoodsName, a.GoodsCode,  SUM(a.RefundableQty) AS Number ");
                sb.Append(" FROM tbl_order_detail a INNER JOIN tbl_order_log b ON a.OrderID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_goods c ON a.GoodsID = c.Id AND a.CompID = c.CompID  ");
                sb.AppendFormat(" WHERE b.CompID={0}", _WorkContext.CompID);
                sb.Append(" 	AND a.RefundableQty > 0  AND b.IsResting = 1 AND b.RevokeState = 0 AND b.`Status` NOT IN(0, 5, 7) AND b.OrderType NOT IN(6, 8) AND a.GoodsType != 6  ");
                //开始时间
                if (btime > 0)
                {
                    sb.AppendFormat(" AND b.CreateTime>={0}", btime);
                }
                if (etime > 0)
                {
                    sb.AppendFormat(" AND b.CreateTime<={0}", etime);
                }
                if (!string.IsNullOrWhiteSpace(dto.CreateUid))//所属员工
                {
                    sb.AppendFormat(" AND b.CreateUid='{0}'", EscapeSql(dto.CreateUid));
                }
                // For a branch user dto.ShopId already equals ShopID, so both branches end in the
                // same shop filter.
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    if (!string.IsNullOrWhiteSpace(dto.ShopId))
                    {
                        sb.AppendFormat(" AND b.ShopId='{0}' ", EscapeSql(dto.ShopId));
                    }

                }
                else
                {
                    sb.AppendFormat(" AND b.ShopID='{0}' ", this._WorkContext.ShopID);
                }
                // Rows are grouped by GoodsName, so different goods that share a name are merged
                // into one row.
                sb.Append(" Group By GoodsName Order by Number desc LIMIT 20 ");

                var goodSalesVolumes = _GarvetraDapperHelper.Instance.Get<GoodSalesVolume>(sb.ToString());
                if (goodSalesVolumes != null || !goodSalesVolumes.Any())
                {
                    result.goodSalesVolumes = goodSalesVolumes;
                }
            }
            #endregion

            #region 商品销售统计
            {
                StringBuilder sb = new StringBuilder();
                // The sales amount is pro-rated to the quantity still counted. When RefundableQty
                // differs from Number, TotalMoney is scaled by RefundableQty/Number; 100 for 4
                // items with 3 left counts as 75.
                sb.Append(" SELECT  a.GoodsName, a.GoodsCode,  SUM(CASE WHEN a.RefundableQty=a.Number THEN a.TotalMoney ELSE (a.TotalMoney/a.Number)*a.RefundableQty END) AS TotalMoney ");
                sb.Append(" FROM tbl_order_detail a INNER JOIN tbl_order_log b ON a.OrderID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_goods c ON a.GoodsID = c.Id AND a.CompID = c.CompID  ");
                sb.AppendFormat(" WHERE b.CompID={0}", _WorkContext.CompID);
                sb.Append(" 	AND b.IsResting = 1 AND b.RevokeState = 0 AND a.RefundableQty > 0 AND b.`Status` NOT IN(0, 5, 7) AND b.OrderType NOT IN(6, 8) AND a.GoodsType != 6  ");
                //开始时间
                if (btime > 0)
                {
                    sb.AppendFormat(" AND b.CreateTime>={0}", btime);
                }
                if (etime > 0)
                {
                    sb.AppendFormat(" AND b.CreateTime<={0}", etime);
                }
                if (!string.IsNullOrWhiteSpace(dto.CreateUid))//所属员工
                {
                    sb.AppendFormat(" AND b.CreateUid='{0}'", EscapeSql(dto.CreateUid));
                }
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    if (!string.IsNullOrWhiteSpace(dto.ShopId))
                    {
                        sb.AppendFormat(" AND b.ShopId='{0}' ", EscapeSql(dto.ShopId));
                    }

                }
                else
                {
                    sb.AppendFormat(" AND b.ShopID='{0}' ", this._WorkContext.ShopID);
                }
                sb.Append(" Group By GoodsName Order by TotalMoney desc LIMIT 20 ");

                var goodSells = _GarvetraDapperHelper.Instance.Get<GoodSell>(sb.ToString());
                if (goodSells != null || !goodSells.Any())
                {
                    result.goodSells = goodSells;
                }
            }
            #endregion

            #region 商品利润
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" SELECT  GoodsName, GoodsCode,  SUM( Profit ) AS Profit ");
                // Profit is pro-rated the same way per detail row in the inner query, then summed
                // per GoodsName outside it.
                sb.Append(" FROM (SELECT a.GoodsCode,  a.GoodsName,(CASE WHEN a.RefundableQty = a.Number THEN a.Profit ELSE (a.Profit / a.Number) * a.RefundableQty END ) AS Profit");
                sb.Append(" FROM tbl_order_detail a INNER JOIN tbl_order_log b ON a.OrderID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_goods c ON a.GoodsID = c.Id AND a.CompID = c.CompID");
                sb.AppendFormat(" WHERE  b.CompID={0}", _WorkContext.CompID);
                sb.Append(" 	AND b.IsResting = 1 AND b.RevokeState = 0 AND a.RefundableQty > 0 AND b.`Status` NOT IN(0, 5, 7) AND b.OrderType NOT IN(6, 8) AND a.GoodsType != 6  ");
                //开始时间
                if (btime > 0)
                {
                    sb.AppendFormat(" AND b.CreateTime>={0}", btime);
                }
                if (etime > 0)
                {
                    sb.AppendFormat(" AND b.CreateTime<={0}", etime);
                }
                if (!string.IsNullOrWhiteSpace(dto.CreateUid))//所属员工
                {
                    sb.AppendFormat(" AND b.CreateUid='{0}'", EscapeSql(dto.CreateUid));
                }
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    if (!string.IsNullOrWhiteSpace(dto.ShopId))
                    {
                        sb.AppendFormat(" AND b.ShopId='{0}' ", EscapeSql(dto.ShopId));
                    }

                }
                else
                {
                    sb.AppendFormat(" AND b.ShopId='{0}' ", this._WorkContext.ShopID);
                }
                sb.Append("  ) t");
                sb.Append(" Group By GoodsName Order by Profit desc LIMIT 20 ");

                var goodProfits = _GarvetraDapperHelper.Instance.Get<GoodProfit>(sb.ToString());
                if (goodProfits != null || !goodProfits.Any())
                {
                    result.goodProfits = goodProfits;
                }
            }
            #endregion

            #region 商品销售数，销售总额
            {
                // This block applies the shop and staff filters straight from dto, testing with
                // IsNullOrEmpty and without the main-shop check, and relies on dto.ShopId having
                // been pinned earlier for branch users. It always applies both time bounds, even
                // when they are zero.
                string shopId = "";
                string createId = "";
                if (!string.IsNullOrEmpty(dto.ShopId))
                    shopId = $" and b.ShopID = '{EscapeSql(dto.ShopId)}'";
                if (!string.IsNullOrEmpty(dto.CreateUid))
                    createId = $" and b.CreateUid = '{EscapeSql(dto.CreateUid)}'";

                // Produces one row per goods per order with pro-rated TotalMoney and Profit. These
                // rows feed the order count, the overall totals and the best seller below.
                string sql = $@"SELECT GoodsID,GoodsType, OrderID, SUM(TotalMoney ) AS TotalMoney, SUM( Profit ) AS Profit FROM(SELECT a.GoodsID,a.GoodsType,a.OrderID,(CASE WHEN a.RefundableQty=a.Number THEN a.TotalMoney ELSE (a.TotalMoney/a.Number)*a.RefundableQty END ) as TotalMoney,(CASE WHEN a.RefundableQty=a.Number THEN a.Profit ELSE (a.Profit/a.Number)*a.RefundableQty END ) as Profit FROM tbl_order_detail a INNER JOIN tbl_order_log b ON a.OrderID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_goods c ON a.GoodsID = c.Id AND a.CompID = c.CompID WHERE b.IsResting = 1 AND b.RevokeState = 0 AND a.RefundableQty > 0 AND b.`Status` NOT IN ( 0, 5, 7 ) and a.GoodsType!=6 AND b.OrderType NOT IN ( 6, 8) AND b.CompID = {_WorkContext.CompID} AND b.CreateTime >= {dto.StartTime.ToLongValue()} AND b.CreateTime <= {dto.EndTime.ToLongValue()} {shopId}{createId} )t GROUP BY GoodsID, OrderID";
                var goodSalesVolumes = _GarvetraDapperHelper.Instance.Get<GoodSalesVolume>(sql);
                var productData = new ProductData();
                if (goodSalesVolumes != null && goodSalesVolumes.Any())
                {
                    // Number counts distinct OrderIDs; rows (A, o1), (B, o1), (A, o2) give 2
                    // orders.
                    productData.Number = goodSalesVolumes.GroupBy(p => p.OrderID).Count();
                    // TotalMoney and Profit add up every row, so all of an order's goods lines
                    // count.
                    productData.TotalMoney = goodSalesVolumes.Select(p => p.TotalMoney).Sum();
                    productData.Profit = goodSalesVolumes.Select(p => p.Profit).Sum();

                    // Picks the group, keyed by Id and GoodsType, with the highest summed
                    // TotalMoney. OrderByDescending keeps ties in grouping order, so the first
                    // such group wins.
                    var maxgoods = goodSalesVolumes.GroupBy(p => new { p.Id, p.GoodsType })
                                                                 .Select(p => new
                                                                 {
                                                                     p.Key.Id,
                                                                     p.Key.GoodsType,
                                                                     TotalMoney = p.Sum(m => m.TotalMoney),
                                                                     Profit = p.Sum(m => m.Profit)
                                                                 }).OrderByDescending(p => p.TotalMoney).FirstOrDefault();

                    if (maxgoods != null && !string.IsNullOrWhiteSpace(maxgoods.Id))
                    {
                        // Combos are looked up in the combo repository and other goods in the
                        // goods repository. If the record is missing, GoodsName keeps its default.
                        if (maxgoods.GoodsType == (int)GoodsTypeEnum.Combo)
                        {
                            var good = _ComboGoodsRepository.Single(p => p.Id == maxgoods.Id);
                            if (good != null)
                            {
                                productData.GoodsName = good.ComboName;
                            }
                        }
                        else
                        {
                            var good = _GoodsInfoRepository.Single(p => p.Id == maxgoods.Id);
                            if (good != null)
                            {
                                productData.GoodsName = good.GoodsName;
                            }
                        }
                    }
                }
                // productData is always assigned, even when no sales rows matched.
                result.productData = productData;
            }

            #endregion

            return result;
        }
    }
}
