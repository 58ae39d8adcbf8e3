using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The goods reports of the report center, read from the order lines (tbl_order_detail) of
    /// the company's orders: goods sales, timed goods, returns, goods sales summed by goods and
    /// gift redemptions; each with its page, its totals and its export task.
    /// </summary>
    public partial class OrderLogService
    {
        private const string GoodsLineFrom = @" FROM tbl_order_detail d
JOIN tbl_order_log o ON o.Id=d.OrderID AND o.CompID=d.CompID
LEFT JOIN tbl_member_card m ON m.Id=o.MemID AND m.CompID=d.CompID
LEFT JOIN tbl_user u ON u.Id=o.CreateUid AND u.CompID=d.CompID
LEFT JOIN tbl_shop s ON s.Id=o.ShopID AND s.CompID=d.CompID
LEFT JOIN tbl_goods g ON g.Id=d.GoodsID AND g.CompID=d.CompID
LEFT JOIN tbl_goods_specs gs ON gs.Id=d.SpecsId AND gs.CompID=d.CompID WHERE 1=1";

        private static ReportFilter GoodsCode(ReportFilter filter, string column, string nameColumn, string goodsCode)
        {
            if (!string.IsNullOrWhiteSpace(goodsCode))
            {
                filter.Add(" AND (" + column + "=@GoodsCode OR " + nameColumn + " LIKE @GoodsName)", "GoodsCode", goodsCode.Trim());
                filter.Add("", "GoodsName", "%" + goodsCode.Trim() + "%");
            }
            return filter;
        }

        private static ReportFilter BillCode(ReportFilter filter, string billCode)
        {
            return string.IsNullOrWhiteSpace(billCode) ? filter : filter.Add(" AND o.BillCode=@BillCode", "BillCode", billCode.Trim());
        }

        private static SumOrderGoodsDto SumGoods(dynamic sum)
        {
            return new SumOrderGoodsDto
            {
                sumDiscountPrice = Money(sum.sumDiscountPrice),
                sumNumber = Money(sum.sumNumber),
                sumTotalMoney = Money(sum.sumTotalMoney),
                sumCouponAmount = Money(sum.sumCouponAmount),
                sumDiscountAmount = Money(sum.sumDiscountAmount)
            };
        }

        private const string SumGoodsColumns = "SELECT SUM(d.DiscountPrice) sumDiscountPrice,SUM(d.Number) sumNumber,SUM(d.TotalMoney) sumTotalMoney,SUM(d.CouponAmount) sumCouponAmount,SUM(d.DiscountAmount) sumDiscountAmount";

        #region 商品销售明细

        private const string GoodsReportColumns = @"d.Id OrderDetailID,o.Id,o.BillCode,m.CardID,m.CardName,d.GoodsCode,gs.SpecsNo,d.GoodsName,d.GoodsType,g.SpecsType,g.SpecsName,gs.SpecsDetail,
d.DiscountPrice,d.Number,d.TotalMoney,d.DiscountAmount+d.CouponAmount PrefMoney,d.TotalMoney-d.DiscountAmount-d.CouponAmount PaidMoney,u.UserName,o.CreateUid,o.ShopID,s.ShopName,
o.CreateTime,IFNULL(m.IsDelete,0) MemDelStatus,IFNULL(g.IsDelete,0) ProDelStatus,IFNULL(g.IsWeighable,0) IsWeighable,d.RefundableQty,d.DiscountAmount,d.CouponAmount,o.Remark";

        /// <summary>
        /// The filter of the goods sales report: the lines of the settled sales orders, by time,
        /// member, bill, goods (code or name) and specs number, order and goods type, member
        /// level, member or walk-in, shop, operator and payment type.
        /// </summary>
        private ReportFilter GoodsReportFilter(OrderGoodsReportSearchDto inputDto)
        {
            var filter = NewReportFilter("d.CompID", "o.ShopID", inputDto.ShopId).Add(SettledOrder)
                .Time("o.CreateTime", inputDto.STime, inputDto.ETime)
                .Member("m", inputDto.CardId)
                .Customer(inputDto.CustomerType)
                .Payment(inputDto.PaymentCode);
            BillCode(filter, inputDto.BillCode);
            GoodsCode(filter, "d.GoodsCode", "d.GoodsName", inputDto.GoodsCode);
            if (!string.IsNullOrWhiteSpace(inputDto.SpecsNo)) filter.Add(" AND gs.SpecsNo=@SpecsNo", "SpecsNo", inputDto.SpecsNo.Trim());
            if (inputDto.OrderType > 0) filter.Add(" AND o.OrderType=@OrderType", "OrderType", inputDto.OrderType);
            else filter.Add(SalesOrderTypes);
            if (inputDto.GoodsType > 0) filter.Add(" AND d.GoodsType=@GoodsType", "GoodsType", inputDto.GoodsType);
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel)) filter.Add(" AND m.LevelID=@MemLevel", "MemLevel", inputDto.MemLevel);
            if (!string.IsNullOrWhiteSpace(inputDto.MasterId)) filter.Add(" AND o.CreateUid=@MasterId", "MasterId", inputDto.MasterId);
            return filter;
        }

        /// <summary>商品销售明细: a page of the sold goods lines, newest first; total gets the count of the whole filter.</summary>
        public List<OrderGoodsReportDto> GetGoodsReportList(int page, int rows, ref int total, OrderGoodsReportSearchDto inputDto)
        {
            var filter = GoodsReportFilter(inputDto);
            string sql = "SELECT SQL_CALC_FOUND_ROWS " + GoodsReportColumns + GoodsLineFrom + filter.Where + " ORDER BY o.CreateTime DESC,d.Id" + PageClause(filter, page, rows);
            var list = _GarvetraDapperHelper.Instance.GetPaged<OrderGoodsReportDto>(sql, out total, filter.Args);
            foreach (var item in list)
            {
                item.GoodsType = GoodsTypeName(item.GoodsType);
                item.SpecsType = item.SpecsType == "1" ? "多规格" : "标准";
                item.DiscountPrice = Money(item.DiscountPrice);
                item.Number = Money(item.Number);
                item.TotalMoney = Money(item.TotalMoney);
                item.PrefMoney = Money(item.PrefMoney);
                item.PaidMoney = Money(item.PaidMoney);
                item.CreateTime = ReportTime(item.CreateTime);
            }
            return list;
        }

        /// <summary>The totals of the goods sales report over the whole filter.</summary>
        public SumOrderGoodsDto GetSumGoodsInfo(OrderGoodsReportSearchDto inputDto)
        {
            var filter = GoodsReportFilter(inputDto);
            return SumGoods(_GarvetraDapperHelper.Instance.Get<dynamic>(SumGoodsColumns + GoodsLineFrom + filter.Where, filter.Args).First());
        }

        /// <summary>商品销售明细导出: the export task of the whole filter.</summary>
        public ToResultJson ExportGoodsReportList_Plan(OrderGoodsReportSearchDto inputDto, string date)
        {
            var filter = GoodsReportFilter(inputDto);
            return AddReportTask(filter, "SELECT " + GoodsReportColumns + GoodsLineFrom + filter.Where + " ORDER BY o.CreateTime DESC,d.Id", date, (int)ExportType.ExportOrderGoods);
        }

        #endregion

        #region 计时商品消费明细

        private const string TimeGoodsReportSql = @"SELECT {0} o.Id,o.BillCode,m.CardID,m.CardName,t.GoodsCode,t.GoodsName,g.SpecsName,t.StartTime,t.EndTime,t.DiscountMoney,
IFNULL(d.TotalMoney,t.DiscountMoney) TotalMoney,IFNULL(t.DiscountAmount,0)+IFNULL(t.CouponAmount,0) PrefMoney,t.DiscountMoney-IFNULL(t.DiscountAmount,0)-IFNULL(t.CouponAmount,0) PaidMoney,
u.UserName,o.CreateUid,o.ShopID,s.ShopName,o.CreateTime,IFNULL(m.IsDelete,0) MemDelStatus,IFNULL(g.IsDelete,0) ProDelStatus,t.RefundableQty,IFNULL(t.DiscountAmount,0) DiscountAmount,
IFNULL(t.CouponAmount,0) CouponAmount,t.Id GoodsTimeDetailID FROM tbl_order_goodstime_detail t
JOIN tbl_order_log o ON o.Id=t.OrderID AND o.CompID=t.CompID
LEFT JOIN tbl_order_detail d ON d.OrderID=t.OrderID AND d.IndustryObjectID=CAST(t.Id AS CHAR) AND d.CompID=t.CompID
LEFT JOIN tbl_member_card m ON m.Id=o.MemID AND m.CompID=t.CompID
LEFT JOIN tbl_user u ON u.Id=o.CreateUid AND u.CompID=t.CompID
LEFT JOIN tbl_shop s ON s.Id=o.ShopID AND s.CompID=t.CompID
LEFT JOIN tbl_goods g ON g.Id=t.GoodsID AND g.CompID=t.CompID WHERE 1=1";

        /// <summary>The filter of the timed goods report: the timed lines of settled orders, by time, member, bill, goods, member level, member or walk-in and shop.</summary>
        private ReportFilter TimeGoodsReportFilter(OrderTimeGoodsReportSearchDto inputDto)
        {
            var filter = NewReportFilter("t.CompID", "o.ShopID", inputDto.ShopId).Add(SettledOrder)
                .Time("o.CreateTime", inputDto.STime, inputDto.ETime)
                .Member("m", inputDto.CardId)
                .Customer(inputDto.CustomerType);
            BillCode(filter, inputDto.BillCode);
            GoodsCode(filter, "t.GoodsCode", "t.GoodsName", inputDto.GoodsCode);
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel)) filter.Add(" AND m.LevelID=@MemLevel", "MemLevel", inputDto.MemLevel);
            return filter;
        }

        /// <summary>
        /// 计时商品消费明细: a page of the timed goods lines, newest first, each with its charged
        /// time and the time its clock stood stopped; total gets the count of the whole filter.
        /// </summary>
        public List<OrderTimeGoodsReportDto> GetTimeGoodsReportList(int page, int rows, ref int total, OrderTimeGoodsReportSearchDto inputDto)
        {
            var filter = TimeGoodsReportFilter(inputDto);
            string sql = string.Format(TimeGoodsReportSql, "SQL_CALC_FOUND_ROWS") + filter.Where + " ORDER BY o.CreateTime DESC,t.Id" + PageClause(filter, page, rows);
            var list = _GarvetraDapperHelper.Instance.GetPaged<OrderTimeGoodsReportDto>(sql, out total, filter.Args);
            var lineIds = list.Select(p => p.GoodsTimeDetailID).ToList();
            var stops = _ClockStopRecordLogRepository.Get(p => p.CompID == _WorkContext.CompID && lineIds.Contains(p.GoodsTimeDetailID) && p.EndTime > p.StartTime).ToList();
            foreach (var item in list)
            {
                long start, end;
                long.TryParse(item.StartTime, out start);
                long.TryParse(item.EndTime, out end);
                item.ChargingDuration = start > 0 && end > start ? Luck.Common.Utility.CommonUtil.GetTimeLength(start, end) : Minutes(0);
                item.ClockStopChargingDuration = Minutes(stops.Where(p => p.GoodsTimeDetailID == item.GoodsTimeDetailID)
                    .Sum(p => (int)p.EndTime.ToDateTimeByLong().Subtract(p.StartTime.ToDateTimeByLong()).TotalMinutes));
                item.StartTime = ReportTime(item.StartTime);
                item.EndTime = ReportTime(item.EndTime);
                item.DiscountMoney = Money(item.DiscountMoney);
                item.TotalMoney = Money(item.TotalMoney);
                item.PrefMoney = Money(item.PrefMoney);
                item.PaidMoney = Money(item.PaidMoney);
                item.CreateTime = ReportTime(item.CreateTime);
            }
            return list;
        }

        /// <summary>计时商品消费明细导出: the export task of the whole filter.</summary>
        public ToResultJson ExportTimeGoodsReportList_Plan(OrderTimeGoodsReportSearchDto inputDto, string date)
        {
            var filter = TimeGoodsReportFilter(inputDto);
            return AddReportTask(filter, string.Format(TimeGoodsReportSql, "") + filter.Where + " ORDER BY o.CreateTime DESC,t.Id", date, (int)ExportType.ExportOrderTimeGoods);
        }

        #endregion

        #region 会员退货明细

        private const string ReturnReportColumns = @"o.Id,o.BillCode,o.SourceBillCode,m.CardID,m.CardName,d.GoodsType,d.GoodsCode,d.GoodsName,d.Number,d.TotalMoney,u.UserName,s.ShopName,o.CreateTime,
IFNULL(m.IsDelete,0) MemDelStatus,IFNULL(g.IsDelete,0) ProDelStatus,IFNULL(g.IsWeighable,0) IsWeighable,IFNULL(g.SpecsType,0) SpecsType";

        /// <summary>The filter of the returns report: the lines of the return orders (not revoked), by time, member, bill (the return's or the sale's), goods and shop.</summary>
        private ReportFilter ReturnReportFilter(ReturnReportSearchDto inputDto)
        {
            var filter = NewReportFilter("d.CompID", "o.ShopID", inputDto.ShopId).Add(" AND o.OrderType=3 AND o.RevokeState=0")
                .Time("o.CreateTime", inputDto.STime, inputDto.ETime)
                .Member("m", inputDto.CardId);
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode)) filter.Add(" AND (o.BillCode=@BillCode OR o.SourceBillCode=@BillCode)", "BillCode", inputDto.BillCode.Trim());
            GoodsCode(filter, "d.GoodsCode", "d.GoodsName", inputDto.GoodsCode);
            return filter;
        }

        /// <summary>会员退货明细: a page of the returned goods lines, newest first, each with the ways its money went back.</summary>
        public List<ReturnReportDto> GetReturnReportList(int page, int rows, out int total, ReturnReportSearchDto inputDto)
        {
            var filter = ReturnReportFilter(inputDto);
            string sql = "SELECT SQL_CALC_FOUND_ROWS " + ReturnReportColumns + GoodsLineFrom + filter.Where + " ORDER BY o.CreateTime DESC,d.Id" + PageClause(filter, page, rows);
            var list = _GarvetraDapperHelper.Instance.GetPaged<ReturnReportDto>(sql, out total, filter.Args);
            var payments = ReportPayments(list.Select(p => p.Id));
            foreach (var item in list)
            {
                item.GoodsType = GoodsTypeName(item.GoodsType);
                item.Number = Money(item.Number);
                item.TotalMoney = Money(item.TotalMoney);
                item.Payments = payments[item.Id];
                item.CreateTime = ReportTime(item.CreateTime);
            }
            return list;
        }

        /// <summary>The totals of the returns report over the whole filter.</summary>
        public SumOrderGoodsDto GetSumReturnInfo(ReturnReportSearchDto inputDto)
        {
            var filter = ReturnReportFilter(inputDto);
            return SumGoods(_GarvetraDapperHelper.Instance.Get<dynamic>(SumGoodsColumns + GoodsLineFrom + filter.Where, filter.Args).First());
        }

        /// <summary>会员退货明细导出: the export task of the whole filter.</summary>
        public ToResultJson ExportReturnReportList_Plan(ReturnReportSearchDto inputDto, string date)
        {
            var filter = ReturnReportFilter(inputDto);
            return AddReportTask(filter, "SELECT " + ReturnReportColumns + GoodsLineFrom + filter.Where + " ORDER BY o.CreateTime DESC,d.Id", date, (int)DoTaskSource.退货记录导出);
        }

        #endregion

        #region 商品销售统计

        private const string SumGoodsReportSql = @"SELECT {0} d.GoodsID Id,MAX(d.GoodsCode) GoodsCode,MAX(gs.SpecsNo) SpecsNo,MAX(d.GoodsName) GoodsName,MAX(IFNULL(g.SpecsType,0)) SpecsType,
MAX(g.SpecsName) SpecsName,MAX(gs.SpecsDetail) SpecsDetail,SUM(d.Number) Number,SUM(d.TotalMoney) TotalMoney,MAX(IFNULL(g.IsDelete,0)) ProDelStatus";

        /// <summary>The filter of the goods sales summary: the lines of the settled sales orders, by time, goods, specs number, member, bill, shop and operator.</summary>
        private ReportFilter SumGoodsReportFilter(SumGoodsReportSearchDto inputDto)
        {
            var filter = NewReportFilter("d.CompID", "o.ShopID", inputDto.ShopId).Add(SettledOrder).Add(SalesOrderTypes)
                .Time("o.CreateTime", inputDto.STime, inputDto.ETime)
                .Member("m", inputDto.CardId);
            BillCode(filter, inputDto.BillCode);
            GoodsCode(filter, "d.GoodsCode", "d.GoodsName", inputDto.GoodsCode);
            if (!string.IsNullOrWhiteSpace(inputDto.SpecsNo)) filter.Add(" AND gs.SpecsNo=@SpecsNo", "SpecsNo", inputDto.SpecsNo.Trim());
            if (!string.IsNullOrWhiteSpace(inputDto.MasterId)) filter.Add(" AND o.CreateUid=@MasterId", "MasterId", inputDto.MasterId);
            return filter;
        }

        /// <summary>
        /// 商品销售统计: a page of the goods sold, one row a goods and specs with its number and
        /// money summed, the most sold first; total gets the count of the rows.
        /// </summary>
        public List<SumGoodsReportDto> GetSumGoodsReportList(int page, int rows, out int total, SumGoodsReportSearchDto inputDto)
        {
            var filter = SumGoodsReportFilter(inputDto);
            string sql = string.Format(SumGoodsReportSql, "SQL_CALC_FOUND_ROWS") + GoodsLineFrom + filter.Where + " GROUP BY d.GoodsID,d.SpecsId ORDER BY SUM(d.Number) DESC,d.GoodsID" + PageClause(filter, page, rows);
            var list = _GarvetraDapperHelper.Instance.GetPaged<SumGoodsReportDto>(sql, out total, filter.Args);
            foreach (var item in list)
            {
                item.SpecsType = item.SpecsType == "1" ? "多规格" : "标准";
                item.Number = Money(item.Number);
                item.TotalMoney = Money(item.TotalMoney);
            }
            return list;
        }

        /// <summary>The totals of the goods sales summary over the whole filter.</summary>
        public SumOrderGoodsDto GetSumGoodsInfo(SumGoodsReportSearchDto inputDto)
        {
            var filter = SumGoodsReportFilter(inputDto);
            return SumGoods(_GarvetraDapperHelper.Instance.Get<dynamic>(SumGoodsColumns + GoodsLineFrom + filter.Where, filter.Args).First());
        }

        /// <summary>商品销售统计导出: the export task of the whole filter.</summary>
        public ToResultJson ExportSumGoodsReportList_Plan(SumGoodsReportSearchDto inputDto, string date)
        {
            var filter = SumGoodsReportFilter(inputDto);
            return AddReportTask(filter, string.Format(SumGoodsReportSql, "") + GoodsLineFrom + filter.Where + " GROUP BY d.GoodsID,d.SpecsId ORDER BY SUM(d.Number) DESC,d.GoodsID", date, (int)DoTaskSource.分类销售表导出);
        }

        #endregion

        #region 礼品兑换明细

        private const string GiftReportColumns = @"o.Id,o.BillCode,o.OrderType,m.CardID,m.CardName,d.GoodsCode,d.GoodsName,d.GoodsType,d.DiscountPrice,CAST(d.Number AS SIGNED) Number,d.TotalMoney,
u.UserName,s.ShopName,o.CreateTime,IFNULL(m.IsDelete,0) MemDelStatus,IFNULL(g.IsDelete,0) ProDelStatus";

        /// <summary>The filter of the gift report: the lines of the gift redemptions (offline and online, or the type asked), not revoked, by time, member, bill, gift, gift type and shop.</summary>
        private ReportFilter GiftReportFilter(GiftReportSearchDto inputDto)
        {
            var filter = NewReportFilter("d.CompID", "o.ShopID", inputDto.ShopId).Add(" AND o.RevokeState=0")
                .Time("o.CreateTime", inputDto.STime, inputDto.ETime)
                .Member("m", inputDto.CardId);
            int orderType, goodsType;
            if (int.TryParse(inputDto.OrderType, out orderType) && orderType > 0) filter.Add(" AND o.OrderType=@OrderType", "OrderType", orderType);
            else filter.Add(" AND o.OrderType IN(6,8)");
            if (int.TryParse(inputDto.GoodsType, out goodsType) && goodsType > 0) filter.Add(" AND d.GoodsType=@GoodsType", "GoodsType", goodsType);
            BillCode(filter, inputDto.BillCode);
            GoodsCode(filter, "d.GoodsCode", "d.GoodsName", inputDto.GoodsCode);
            return filter;
        }

        /// <summary>礼品兑换明细: a page of the redeemed gifts, newest first, with the points each took.</summary>
        public List<GiftReportDto> GetGiftReportList(int page, int rows, out int total, GiftReportSearchDto inputDto)
        {
            var filter = GiftReportFilter(inputDto);
            string sql = "SELECT SQL_CALC_FOUND_ROWS " + GiftReportColumns + GoodsLineFrom + filter.Where + " ORDER BY o.CreateTime DESC,d.Id" + PageClause(filter, page, rows);
            var list = _GarvetraDapperHelper.Instance.GetPaged<GiftReportDto>(sql, out total, filter.Args);
            foreach (var item in list)
            {
                item.OrderType = OrderTypeName(item.OrderType);
                item.GoodsType = GoodsTypeName(item.GoodsType);
                item.DiscountPrice = Money(item.DiscountPrice);
                item.NumberS = item.Number.ToString();
                item.TotalMoneyS = Money(item.TotalMoney);
                item.CreateTime = ReportTime(item.CreateTime);
            }
            return list;
        }

        /// <summary>The totals of the gift report over the whole filter.</summary>
        public SumOrderGoodsDto GetSumGiftInfo(GiftReportSearchDto inputDto)
        {
            var filter = GiftReportFilter(inputDto);
            return SumGoods(_GarvetraDapperHelper.Instance.Get<dynamic>(SumGoodsColumns + GoodsLineFrom + filter.Where, filter.Args).First());
        }

        /// <summary>礼品兑换明细导出: the export task of the whole filter.</summary>
        public ToResultJson ExportGiftReportList_Plan(GiftReportSearchDto inputDto, string date)
        {
            var filter = GiftReportFilter(inputDto);
            return AddReportTask(filter, "SELECT " + GiftReportColumns + GoodsLineFrom + filter.Where + " ORDER BY o.CreateTime DESC,d.Id", date, (int)DoTaskSource.赠送记录导出);
        }

        #endregion
    }
}
