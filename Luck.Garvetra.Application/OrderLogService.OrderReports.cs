/*
 * Builds the sales detail report as raw MySQL text. One column list and one FROM with left joins
 * serve the page, the export and the single-order detail, while the sums select their own money
 * columns over the same FROM. OrderReportFilter turns a search into a WHERE fragment plus
 * parameters, and each public method appends filter.Where to the shared text and passes
 * filter.Args with it. Rows come back raw, and FormatOrderReportRows then rewrites their type
 * codes, money and times as display text in place and attaches each order's payments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 销售明细报表: the company's settled sales orders (a page, their totals, the export task and
    /// one order's detail), as the report center reads them.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// Derived columns, e.g. TotalMoney 100, DiscountMoney 90 and the four discounts
        /// 5+3+0.5+1.5: RebateMoney is 100-90=10, Preferential is 10 and PayMoney is 90-10=80.
        /// IFNULL gives MemDelStatus 0 when no card row joins.
        /// </summary>
        private const string OrderReportColumns = @"o.Id,o.BillCode,o.OrderType,m.CardID,m.CardName,ms.ShopName MemShopName,o.TotalMoney,o.TotalMoney-o.DiscountMoney RebateMoney,
o.SingleAmount,o.ZeroAmount,o.ActivityAmount,o.CouponAmount,o.DiscountMoney-o.ActivityAmount-o.CouponAmount-o.ZeroAmount-o.SingleAmount PayMoney,o.DiscountMoney,
o.ActivityAmount+o.CouponAmount+o.ZeroAmount+o.SingleAmount Preferential,u.UserName,s.ShopName,o.CreateTime,o.Remark,IFNULL(m.IsDelete,0) MemDelStatus";

        /// <summary>
        /// Every join also matches CompID, so a member, shop or user of another company never
        /// joins. The WHERE 1=1 lets every filter fragment start with " AND".
        /// </summary>
        private const string OrderReportFrom = @" FROM tbl_order_log o
LEFT JOIN tbl_member_card m ON m.Id=o.MemID AND m.CompID=o.CompID
LEFT JOIN tbl_shop ms ON ms.Id=m.ShopID AND ms.CompID=o.CompID
LEFT JOIN tbl_user u ON u.Id=o.CreateUid AND u.CompID=o.CompID
LEFT JOIN tbl_shop s ON s.Id=o.ShopID AND s.CompID=o.CompID WHERE 1=1";

        /// <summary>
        /// The filter of the sales detail report: time, bill code, member, order type (every sale
        /// when none), member level, shop, payment type and operator.
        /// </summary>
        private ReportFilter OrderReportFilter(OrderLogReportSearchDto inputDto)
        {
            // The company, shop, settled-order, time, member and payment conditions are always
            // chained first. The optional conditions below are added only when their input is
            // filled in.
            var filter = NewReportFilter("o.CompID", "o.ShopID", inputDto.ShopId).Add(SettledOrder)
                .Time("o.CreateTime", inputDto.STime, inputDto.ETime)
                .Member("m", inputDto.CardId)
                .Payment(inputDto.PaymentCode);
            // The bill code must match exactly after trimming, so a partial code finds nothing
            // here.
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode)) filter.Add(" AND o.BillCode=@BillCode", "BillCode", inputDto.BillCode.Trim());
            // A positive OrderType filters to that one type, even outside the sales set. Zero or a
            // negative value falls back to SalesOrderTypes.
            if (inputDto.OrderType > 0) filter.Add(" AND o.OrderType=@OrderType", "OrderType", inputDto.OrderType);
            else filter.Add(SalesOrderTypes);
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel)) filter.Add(" AND m.LevelID=@MemLevel", "MemLevel", inputDto.MemLevel);
            if (!string.IsNullOrWhiteSpace(inputDto.MasterId)) filter.Add(" AND o.CreateUid=@MasterId", "MasterId", inputDto.MasterId);
            return filter;
        }

        /// <summary>
        /// Turns raw column values into display text in place. The order type code becomes a name,
        /// and money and time become formatted strings. It must run only once on a row, since it
        /// overwrites the raw values.
        /// </summary>
        private void FormatOrderReportRows(List<OrderLogReportDto> rows)
        {
            // Payments are loaded for all the rows' ids in one call, not once per row. Each row
            // then takes its entry by its own Id.
            var payments = ReportPayments(rows.Select(p => p.Id));
            foreach (var item in rows)
            {
                item.OrderType = OrderTypeName(item.OrderType);
                item.TotalMoney = Money(item.TotalMoney);
                item.RebateMoney = Money(item.RebateMoney);
                item.PayMoney = Money(item.PayMoney);
                item.DiscountMoney = Money(item.DiscountMoney);
                item.Preferential = Money(item.Preferential);
                item.CreateTime = ReportTime(item.CreateTime);
                item.Payments = payments[item.Id];
            }
        }

        /// <summary>
        /// 销售明细: a page of the settled sales orders, newest first; total gets the count of the
        /// whole filter.
        /// </summary>
        public List<OrderLogReportDto> GetOrderLogReportList(int page, int rows, ref int total, OrderLogReportSearchDto inputDto)
        {
            var filter = OrderReportFilter(inputDto);
            // SQL_CALC_FOUND_ROWS makes MySQL count every row the filter matches, ignoring the
            // page limit, so total can cover the whole filter. The page clause comes after ORDER
            // BY, so pages follow the newest-first order.
            string sql = "SELECT SQL_CALC_FOUND_ROWS " + OrderReportColumns + OrderReportFrom + filter.Where + " ORDER BY o.CreateTime DESC" + PageClause(filter, page, rows);
            var list = _GarvetraDapperHelper.Instance.GetPaged<OrderLogReportDto>(sql, out total, filter.Args);
            FormatOrderReportRows(list);
            return list;
        }

        /// <summary>
        /// The money of every order of the filter (its totals are summed by the caller): total,
        /// rebate and paid as two-decimal text, the four discounts as numbers.
        /// </summary>
        public List<OrderLogReportDto> GetSumGoodsInfo(OrderLogReportSearchDto inputDto)
        {
            var filter = OrderReportFilter(inputDto);
            // The same FROM and filter as the page query, but with no ordering or paging. Every
            // matching order is returned for the caller to add up.
            string sql = @"SELECT o.TotalMoney,o.TotalMoney-o.DiscountMoney RebateMoney,o.SingleAmount,o.ZeroAmount,o.ActivityAmount,o.CouponAmount,
o.DiscountMoney-o.ActivityAmount-o.CouponAmount-o.ZeroAmount-o.SingleAmount PayMoney" + OrderReportFrom + filter.Where;
            var list = _GarvetraDapperHelper.Instance.Get<OrderLogReportDto>(sql, filter.Args);
            foreach (var item in list)
            {
                // Only the three text fields are formatted. The four discount amounts stay as they
                // were read.
                item.TotalMoney = Money(item.TotalMoney);
                item.RebateMoney = Money(item.RebateMoney);
                item.PayMoney = Money(item.PayMoney);
            }
            return list;
        }

        /// <summary>销售明细导出: the export task of the whole filter ("true" Detail adds the goods lines).</summary>
        public ToResultJson ExportReportList_Plan(OrderLogReportSearchDto inputDto, string Detail, string date)
        {
            var filter = OrderReportFilter(inputDto);
            // The query has the page query's columns and order but no page clause, so the task
            // covers the whole filter.
            string sql = "SELECT " + OrderReportColumns + OrderReportFrom + filter.Where + " ORDER BY o.CreateTime DESC";
            // "true".Equals is case-sensitive and takes null. "True", null or any other value
            // gives 0, meaning no goods lines.
            return AddReportTask(filter, sql, date, (int)ExportType.ExportOrderLog, "true".Equals(Detail) ? 1 : 0);
        }

        /// <summary>
        /// 流水详情: one order of the company as the sales report shows it, with its goods lines,
        /// and the oil, venue and timed-goods lines it holds; null when the company has no such
        /// order.
        /// </summary>
        public OrderLogReportDto GetDetail(string orderId)
        {
            // This filter holds only the company and the id, with no settled-order or order-type
            // condition. Any order of the company can be shown. The same CompID and OrderId
            // arguments are reused by the two detail queries below.
            var filter = new ReportFilter().Add(" AND o.CompID=@CompID", "CompID", _WorkContext.CompID).Add(" AND o.Id=@OrderId", "OrderId", orderId);
            var order = _GarvetraDapperHelper.Instance.Get<OrderLogReportDto>("SELECT " + OrderReportColumns + OrderReportFrom + filter.Where, filter.Args).FirstOrDefault();
            if (order == null)
            {
                return null;
            }
            FormatOrderReportRows(new List<OrderLogReportDto> { order });
            // The order log is joined only to reach its member's delete flag. A line whose goods
            // or member row is gone reads 0 from IFNULL.
            order.OrderDetail = _GarvetraDapperHelper.Instance.Get<OrderDetailDto>(@"SELECT d.GoodsCode,d.GoodsName,d.GoodsType,d.DiscountPrice,d.Number,d.RefundableQty,d.TotalMoney,gs.SpecsNo,g.SpecsName,
IFNULL(m.IsDelete,0) MemDelStatus,IFNULL(g.IsDelete,0) ProDelStatus FROM tbl_order_detail d
LEFT JOIN tbl_order_log o ON o.Id=d.OrderID AND o.CompID=d.CompID
LEFT JOIN tbl_member_card m ON m.Id=o.MemID AND m.CompID=d.CompID
LEFT JOIN tbl_goods g ON g.Id=d.GoodsID AND g.CompID=d.CompID
LEFT JOIN tbl_goods_specs gs ON gs.Id=d.SpecsId AND gs.CompID=d.CompID
WHERE d.CompID=@CompID AND d.OrderID=@OrderId ORDER BY d.CreateTime", filter.Args);
            foreach (var line in order.OrderDetail)
            {
                line.GoodsType = GoodsTypeName(line.GoodsType);
                line.DiscountPrice = Money(line.DiscountPrice);
                line.Number = Money(line.Number);
                line.RefundableQty = Money(line.RefundableQty);
                line.TotalMoney = Money(line.TotalMoney);
            }
            // An inner join, so only lines whose IndustryObjectID points to an oil detail row of
            // the company appear.
            order.OilDetail = _GarvetraDapperHelper.Instance.Get<OilsOrderDetailReportDto>(@"SELECT i.OilGunNum,i.GoodsName,d.DiscountPrice,d.Number,d.TotalMoney FROM tbl_order_detail d
JOIN tbl_order_oils_detail i ON i.Id=d.IndustryObjectID AND i.CompID=d.CompID WHERE d.CompID=@CompID AND d.OrderID=@OrderId", filter.Args);
            foreach (var line in order.OilDetail)
            {
                line.DiscountPrice = Money(line.DiscountPrice);
                line.Number = Money(line.Number);
                line.TotalMoney = Money(line.TotalMoney);
            }
            // The projection runs after ToList on the loaded rows. TimeLength is worked out only
            // when StartTime is positive and EndTime is later than it; otherwise it is Minutes(0).
            order.VenueDatail = _OrderVenueDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId).OrderBy(p => p.StartTime).ToList()
                .Select(p => new VenueReportDto
                {
                    VenueName = p.VenueName,
                    StartTime = ReportTime(p.StartTime.ToString()),
                    EndTime = ReportTime(p.EndTime.ToString()),
                    TimeLength = p.StartTime > 0 && p.EndTime > p.StartTime ? Luck.Common.Utility.CommonUtil.GetTimeLength(p.StartTime, p.EndTime) : Minutes(0),
                    TotalMoney = Money(p.TotalMoney)
                }).ToList();
            // Timed-goods lines follow the same rule as venue lines: a charging duration only for
            // a positive start and a later end, otherwise Minutes(0).
            order.TimDetails = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId).OrderBy(p => p.StartTime).ToList()
                .Select(p => new TimGoodsOrderDetailReportDto
                {
                    GoodsTypeName = GoodsTypeName(p.GoodsType.ToString()),
                    GoodsCode = p.GoodsCode,
                    GoodsName = p.GoodsName,
                    StartTime = ReportTime(p.StartTime.ToString()),
                    EndTime = ReportTime(p.EndTime.ToString()),
                    DiscountMoney = p.DiscountMoney,
                    ChargingDuration = p.StartTime > 0 && p.EndTime > p.StartTime ? Luck.Common.Utility.CommonUtil.GetTimeLength(p.StartTime, p.EndTime) : Minutes(0)
                }).ToList();
            return order;
        }
    }
}
