/*
 * Builds three report-center reports, each as SQL text plus a ReportFilter that holds condition
 * text and its parameters. Each report's filter builder is shared by its list method and its
 * export method, so the screen and the export run the same conditions. List methods run the SQL
 * through the Dapper helper and format figures with Money. Export methods hand the SQL and filter
 * to AddReportTask under a task type. The {n} placeholders in the SQL constants take filter.Where
 * text, and the values go in as parameters from filter.Args.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The report center's payment-type report, referral analysis and sub-card spending report,
    /// each with its export task.
    /// </summary>
    public partial class OrderLogService
    {
        #region 支付方式报表

        /// <summary>
        /// The money taken by each shop and payment type, split by what was paid for and whether
        /// the order came online (WeChat account or mini program, Source 4 or 5) or at the
        /// counter. Revoked orders are left out.
        /// </summary>
        private const string PayTypeReportSql = @"SELECT x.ShopID Id,s.ShopName,x.PaymentCode PayCode,
SUM(CASE WHEN x.OrderType=11 AND x.Online=1 THEN x.PayAmount ELSE 0 END) OnTopup,SUM(CASE WHEN x.OrderType=11 AND x.Online=0 THEN x.PayAmount ELSE 0 END) OffTopup,
SUM(CASE WHEN x.OrderType=12 AND x.Online=1 THEN x.PayAmount ELSE 0 END) OnCount,SUM(CASE WHEN x.OrderType=12 AND x.Online=0 THEN x.PayAmount ELSE 0 END) OffCount,
SUM(CASE WHEN x.OrderType IN(1,18,21) AND x.Online=1 THEN x.PayAmount ELSE 0 END) OnQuick,SUM(CASE WHEN x.OrderType IN(1,18,21) AND x.Online=0 THEN x.PayAmount ELSE 0 END) OffQuick,
SUM(CASE WHEN x.OrderType IN(2,7,16,17,22) AND x.Room=0 AND x.Online=1 THEN x.PayAmount ELSE 0 END) OnGoods,SUM(CASE WHEN x.OrderType IN(2,7,16,17,22) AND x.Room=0 AND x.Online=0 THEN x.PayAmount ELSE 0 END) OffGoods,
SUM(CASE WHEN x.OrderType=9 THEN x.PayAmount ELSE 0 END) OffVenue,
SUM(CASE WHEN x.OrderType=10 AND x.Online=1 THEN x.PayAmount ELSE 0 END) OnOil,SUM(CASE WHEN x.OrderType=10 AND x.Online=0 THEN x.PayAmount ELSE 0 END) OffOil,
SUM(CASE WHEN x.OrderType IN(2,7,16,17,22) AND x.Room=1 THEN x.PayAmount ELSE 0 END) OffRoom,
SUM(CASE WHEN x.OrderType=20 THEN x.PayAmount ELSE 0 END) OffCard,SUM(CASE WHEN x.OrderType=19 THEN x.PayAmount ELSE 0 END) OffDelay
FROM (SELECT p.ShopID,p.PaymentCode,p.OrderType,p.PayAmount,p.CompID,
CASE WHEN COALESCE(o.Source,t.Source,r.Source,0) IN(4,5) THEN 1 ELSE 0 END Online,CASE WHEN IFNULL(o.RoomID,'')<>'' THEN 1 ELSE 0 END Room
FROM tbl_order_payment p
LEFT JOIN tbl_order_log o ON o.Id=p.OrderID AND o.CompID=p.CompID
LEFT JOIN tbl_topup_log t ON p.OrderType=11 AND t.Id=p.OrderID AND t.CompID=p.CompID
LEFT JOIN tbl_recharge_count_log r ON p.OrderType=12 AND r.Id=p.OrderID AND r.CompID=p.CompID
WHERE p.OrderStatus=0 AND p.PayAmount<>0 AND p.OrderType IN(1,2,7,9,10,11,12,16,17,18,19,20,21,22) AND COALESCE(o.RevokeState,t.RevokeState,r.RevokeState,0)=0{0}) x
LEFT JOIN tbl_shop s ON s.Id=x.ShopID AND s.CompID=x.CompID
GROUP BY x.ShopID,s.ShopName,x.PaymentCode ORDER BY x.ShopID,x.PaymentCode";

        /// <summary>
        /// Payments are filtered by company, shop and the payment's own CreateTime; this text lands
        /// at {0} inside the inner query, so it narrows the rows before they are grouped.
        /// </summary>
        private ReportFilter PayTypeReportFilter(PayTypeSearchDto inputDto)
        {
            return NewReportFilter("p.CompID", "p.ShopID", inputDto.ShopID).Time("p.CreateTime", inputDto.STime, inputDto.ETime);
        }

        /// <summary>支付方式报表: one row a shop and payment type, each sum and its total as two-decimal text beside it.</summary>
        public List<PayTypeReportDto> PayTypeList(PayTypeSearchDto inputDto)
        {
            // The filter's Where text is formatted into the inner query and its Args are passed as
            // parameters.
            var filter = PayTypeReportFilter(inputDto);
            var list = _GarvetraDapperHelper.Instance.Get<PayTypeReportDto>(string.Format(PayTypeReportSql, filter.Where), filter.Args);
            // The payment names are loaded once and then looked up for each row by its code.
            var names = ReportPaymentNames();
            foreach (var item in list)
            {
                item.PayName = PaymentName(names, item.PayCode);
                // Each sum adds its online and counter parts, e.g. OnTopup 100 and OffTopup 50
                // give SumTopup 150; AllSum adds the five sums and the four counter-only columns.
                item.SumTopup = item.OnTopup + item.OffTopup;
                item.SumCount = item.OnCount + item.OffCount;
                item.SumQuick = item.OnQuick + item.OffQuick;
                item.SumGoods = item.OnGoods + item.OffGoods;
                item.SumOil = item.OnOil + item.OffOil;
                item.AllSum = item.SumTopup + item.SumCount + item.SumQuick + item.SumGoods + item.OffVenue + item.SumOil + item.OffRoom + item.OffCard + item.OffDelay;
                // Every figure gets a text twin from Money, and the numeric fields keep their
                // values.
                item.OnTopupS = Money(item.OnTopup); item.OffTopupS = Money(item.OffTopup); item.SumTopupS = Money(item.SumTopup);
                item.OnCountS = Money(item.OnCount); item.OffCountS = Money(item.OffCount); item.SumCountS = Money(item.SumCount);
                item.OnQuickS = Money(item.OnQuick); item.OffQuickS = Money(item.OffQuick); item.SumQuickS = Money(item.SumQuick);
                item.OnGoodsS = Money(item.OnGoods); item.OffGoodsS = Money(item.OffGoods); item.SumGoodsS = Money(item.SumGoods);
                item.OffVenueS = Money(item.OffVenue);
                item.OnOilS = Money(item.OnOil); item.OffOilS = Money(item.OffOil); item.SumOilS = Money(item.SumOil);
                item.OffRoomS = Money(item.OffRoom); item.OffCardS = Money(item.OffCard); item.OffDelayS = Money(item.OffDelay);
                item.AllSumS = Money(item.AllSum);
            }
            return list;
        }

        /// <summary>支付方式报表导出: the export task of the period.</summary>
        public ToResultJson ExportPayTypeList_Plan(PayTypeSearchDto inputDto, string date)
        {
            // The export runs the same SQL and filter as PayTypeList under the 支付通道导出 task source.
            var filter = PayTypeReportFilter(inputDto);
            return AddReportTask(filter, string.Format(PayTypeReportSql, filter.Where), date, (int)DoTaskSource.支付通道导出);
        }

        #endregion

        #region 推荐分析报表

        /// <summary>
        /// Each member who recommended others (tbl_member_card.Referer): how many members name
        /// them, and the litres and money of the oil (gasoline 1, diesel 2, natural gas 3) those
        /// members bought in the period.
        /// </summary>
        private const string RecommendReportSql = @"SELECT {0} r.Id,r.PlateNumber,r.CardID,r.CardName,l.LevelName,COUNT(DISTINCT c.Id) RecomCount,
IFNULL(SUM(CASE WHEN i.OilsClassID='1' THEN d.Number END),0) SumGasoline,IFNULL(SUM(CASE WHEN i.OilsClassID='1' THEN d.TotalMoney END),0) SumGasolineMoney,
IFNULL(SUM(CASE WHEN i.OilsClassID='2' THEN d.Number END),0) SumDieseloil,IFNULL(SUM(CASE WHEN i.OilsClassID='2' THEN d.TotalMoney END),0) SumDieseloilMoney,
IFNULL(SUM(CASE WHEN i.OilsClassID='3' THEN d.Number END),0) SumGasoil,IFNULL(SUM(CASE WHEN i.OilsClassID='3' THEN d.TotalMoney END),0) SumGasoilMoney
FROM tbl_member_card r
JOIN tbl_member_card c ON c.Referer=r.Id AND c.CompID=r.CompID AND c.IsDelete=0
LEFT JOIN tbl_order_log o ON o.MemID=c.Id AND o.CompID=c.CompID AND o.OrderType=10 AND o.IsResting=1 AND o.Status NOT IN(0,5,7) AND o.RevokeState=0{1}
LEFT JOIN tbl_order_detail d ON d.OrderID=o.Id AND d.CompID=o.CompID
LEFT JOIN tbl_order_oils_detail i ON i.Id=d.IndustryObjectID AND i.CompID=d.CompID
LEFT JOIN tbl_member_level l ON l.Id=r.LevelID AND l.CompID=r.CompID
WHERE r.IsDelete=0{2} GROUP BY r.Id,r.PlateNumber,r.CardID,r.CardName,l.LevelName ORDER BY COUNT(DISTINCT c.Id) DESC,r.CardID";

        /// <summary>
        /// {0} takes "SQL_CALC_FOUND_ROWS" or nothing. {1} puts the period into the ON clause of
        /// the order join, so a referrer still counts recommended members who bought nothing in the
        /// period. {2} filters the referrers in the WHERE clause.
        /// </summary>
        private string RecommendReportSqlOf(ReportFilter period, ReportFilter filter, string found)
        {
            return string.Format(RecommendReportSql, found, period.Where, filter.Where);
        }

        /// <summary>The referrers' filter: company, member, level and shop (or the shops the operator's data rights hold).</summary>
        private ReportFilter RecommendReportFilter(RecomSearchDto inputDto, out ReportFilter period)
        {
            // The period is kept apart from the referrer filter because its text goes into the
            // join rather than the WHERE clause.
            period = new ReportFilter().Time("o.CreateTime", inputDto.STime, inputDto.ETime);
            // A data-rights shop list, when given, replaces the shop filter: the referrer's shop
            // must be in that comma list, and ShopId is ignored.
            var filter = string.IsNullOrEmpty(inputDto.dataLimitShopIdList)
                ? NewReportFilter("r.CompID", "r.ShopID", inputDto.ShopId)
                : new ReportFilter().Add(" AND r.CompID=@CompID", "CompID", _WorkContext.CompID)
                    .Add(" AND FIND_IN_SET(r.ShopID,@ShopIds)", "ShopIds", inputDto.dataLimitShopIdList);
            filter.Member("r", inputDto.CardId);
            // The level filter is added only when a level id is given.
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel)) filter.Add(" AND r.LevelID=@MemLevel", "MemLevel", inputDto.MemLevel);
            return filter;
        }

        /// <summary>推荐分析: a page of the referrers, the most recommending first; total gets their count.</summary>
        public List<RecomDto> GetRecommendReportList(int page, int rows, out int total, RecomSearchDto inputDto)
        {
            ReportFilter period;
            var filter = RecommendReportFilter(inputDto, out period);
            // The period's parameters are merged into filter.Args, so one parameter set serves
            // both the {1} and {2} conditions.
            filter.Args.AddDynamicParams(period.Args);
            // With SQL_CALC_FOUND_ROWS and PageClause, GetPaged returns one page and sets total to
            // the count of all referrers matching the filter.
            var list = _GarvetraDapperHelper.Instance.GetPaged<RecomDto>(RecommendReportSqlOf(period, filter, "SQL_CALC_FOUND_ROWS") + PageClause(filter, page, rows), out total, filter.Args);
            foreach (var item in list)
            {
                // The litres and money are reformatted in place with Money.
                item.SumGasoline = Money(item.SumGasoline); item.SumGasolineMoney = Money(item.SumGasolineMoney);
                item.SumDieseloil = Money(item.SumDieseloil); item.SumDieseloilMoney = Money(item.SumDieseloilMoney);
                item.SumGasoil = Money(item.SumGasoil); item.SumGasoilMoney = Money(item.SumGasoilMoney);
            }
            return list;
        }

        /// <summary>推荐分析导出: the export task of the whole filter.</summary>
        public ToResultJson ExportRecommendReportList_Plan(RecomSearchDto inputDto, string date)
        {
            ReportFilter period;
            var filter = RecommendReportFilter(inputDto, out period);
            // The export passes only the referrer filter to AddReportTask, after the SQL has been
            // passed through period.Inline, and builds it without SQL_CALC_FOUND_ROWS or paging.
            return AddReportTask(filter, period.Inline(RecommendReportSqlOf(period, filter, "")), date, (int)TaskReportTypeEnum.Type32);
        }

        #endregion

        #region 子卡消费明细

        /// <summary>
        /// The derived columns of each order: RebateMoney = TotalMoney − DiscountMoney, PayMoney =
        /// DiscountMoney minus the four deductions, and Preferential = the sum of those deductions.
        /// For example, 120 total, 100 discount, 5 activity, 10 coupon, 0.5 zero and 0 single give
        /// 20, 84.5 and 15.5.
        /// </summary>
        private const string DaughterCardReportColumns = @"o.Id,o.BillCode,o.OrderType,e.DauCardID,e.DauCardName,m.CardID,m.CardName,o.TotalMoney,o.TotalMoney-o.DiscountMoney RebateMoney,
o.SingleAmount,o.ZeroAmount,o.ActivityAmount,o.CouponAmount,o.DiscountMoney-o.ActivityAmount-o.CouponAmount-o.ZeroAmount-o.SingleAmount PayMoney,o.DiscountMoney,
o.ActivityAmount+o.CouponAmount+o.ZeroAmount+o.SingleAmount Preferential,u.UserName,s.ShopName,o.CreateTime";

        /// <summary>
        /// The inner join keeps only orders whose DaughterID matches a sub card; WHERE 1=1 lets
        /// each filter condition start with " AND".
        /// </summary>
        private const string DaughterCardReportFrom = @" FROM tbl_order_log o
JOIN tbl_member_daughtercard e ON e.Id=o.DaughterID AND e.CompID=o.CompID
LEFT JOIN tbl_member_card m ON m.Id=o.MemID AND m.CompID=o.CompID
LEFT JOIN tbl_user u ON u.Id=o.CreateUid AND u.CompID=o.CompID
LEFT JOIN tbl_shop s ON s.Id=o.ShopID AND s.CompID=o.CompID WHERE 1=1";

        /// <summary>The filter of the sub-card report: the settled orders paid with a sub card, by sub card, main card, order type, shop, time and operator.</summary>
        private ReportFilter DaughterCardReportFilter(DaughterCardDetailReportSearchDto inputDto)
        {
            var filter = NewReportFilter("o.CompID", "o.ShopID", inputDto.ShopID).Add(SettledOrder)
                .Time("o.CreateTime", inputDto.STime, inputDto.ETime)
                .Member("m", inputDto.CardID);
            if (!string.IsNullOrWhiteSpace(inputDto.DauCardID))
            {
                // One search term matches the sub card's number or mobile exactly, or its name as
                // a substring. The second Add has empty text and only adds the %term% parameter
                // that the first one uses.
                filter.Add(" AND (e.DauCardID=@DauCardID OR e.DauMobile=@DauCardID OR e.DauCardName LIKE @DauCardName)", "DauCardID", inputDto.DauCardID.Trim());
                filter.Add("", "DauCardName", "%" + inputDto.DauCardID.Trim() + "%");
            }
            int orderType;
            // An order type that is not a whole number, or is 0 or less, adds no condition.
            if (int.TryParse(inputDto.OrderType, out orderType) && orderType > 0) filter.Add(" AND o.OrderType=@OrderType", "OrderType", orderType);
            if (!string.IsNullOrWhiteSpace(inputDto.MasterID)) filter.Add(" AND o.CreateUid=@MasterID", "MasterID", inputDto.MasterID);
            return filter;
        }

        /// <summary>子卡消费明细: a page of the sub-card orders, newest first; total gets the count of the whole filter.</summary>
        public List<DaughterCardDetailReportOutDto> GetDaughterCardDetailPage(int page, int rows, ref int total, DaughterCardDetailReportSearchDto inputDto)
        {
            var filter = DaughterCardReportFilter(inputDto);
            // Ordering comes before PageClause, so each page continues the newest-first order.
            string sql = "SELECT SQL_CALC_FOUND_ROWS " + DaughterCardReportColumns + DaughterCardReportFrom + filter.Where + " ORDER BY o.CreateTime DESC" + PageClause(filter, page, rows);
            var list = _GarvetraDapperHelper.Instance.GetPaged<DaughterCardDetailReportOutDto>(sql, out total, filter.Args);
            // Payments are loaded once for the ids on this page, then picked per row by the
            // order's Id.
            var payments = ReportPayments(list.Select(p => p.Id));
            foreach (var item in list)
            {
                // The order type and the time are turned into display text, and the money columns
                // are reformatted with Money.
                item.OrderType = OrderTypeName(item.OrderType);
                item.TotalMoney = Money(item.TotalMoney);
                item.RebateMoney = Money(item.RebateMoney);
                item.PayMoney = Money(item.PayMoney);
                item.DiscountMoney = Money(item.DiscountMoney);
                item.Preferential = Money(item.Preferential);
                item.Payments = payments[item.Id];
                item.CreateTime = ReportTime(item.CreateTime);
            }
            return list;
        }

        /// <summary>The money of every sub-card order of the filter (summed by the caller).</summary>
        public List<DaughterCardDetailReportOutDto> GetDaughterCardDetailSum(DaughterCardDetailReportSearchDto inputDto)
        {
            var filter = DaughterCardReportFilter(inputDto);
            // Only the money columns are read, for every matching order with no paging or
            // ordering, so the caller can total them.
            var list = _GarvetraDapperHelper.Instance.Get<DaughterCardDetailReportOutDto>(@"SELECT o.TotalMoney,o.TotalMoney-o.DiscountMoney RebateMoney,o.SingleAmount,o.ZeroAmount,o.ActivityAmount,o.CouponAmount,
o.DiscountMoney-o.ActivityAmount-o.CouponAmount-o.ZeroAmount-o.SingleAmount PayMoney" + DaughterCardReportFrom + filter.Where, filter.Args);
            foreach (var item in list)
            {
                item.TotalMoney = Money(item.TotalMoney);
                item.RebateMoney = Money(item.RebateMoney);
                item.PayMoney = Money(item.PayMoney);
            }
            return list;
        }

        /// <summary>子卡消费明细导出: the export task of the whole filter ("true" IsExportDetail adds the goods lines).</summary>
        public ToResultJson ExportDaughterCardDetailReport_Plan(DaughterCardDetailReportSearchDto inputDto, string date)
        {
            var filter = DaughterCardReportFilter(inputDto);
            // IsExportDetail must be exactly "true" to pass 1; any other value, including null,
            // passes 0.
            return AddReportTask(filter, "SELECT " + DaughterCardReportColumns + DaughterCardReportFrom + filter.Where + " ORDER BY o.CreateTime DESC",
                date, (int)TaskUserTypeEnum.DaughterCardDetailReport, "true".Equals(inputDto.IsExportDetail) ? 1 : 0);
        }

        #endregion
    }
}
