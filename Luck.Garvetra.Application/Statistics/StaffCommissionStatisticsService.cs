/*
 * Builds MySQL commission reports from tbl_staff_commission_log and either runs them on the read
 * connection or stores them as export tasks. Each query is limited to the work context's CompID.
 * String filters are inserted into the SQL text after passing through EscapeSqlValue. In SQL,
 * AssignType is 1 when Remark contains '(指定提成)' and 0 otherwise, and the C# code splits totals on
 * that flag. The paged methods append SELECT FOUND_ROWS() so the repository can return one page
 * together with the full match count, while the export methods only save the SQL in a DoTaskLog
 * record with waiting state.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Luck.Garvetra.Application.Statistics
{
    /// <summary>
    /// Commission statistics service built on ServiceBase. It reads CompID and ReadConnectString
    /// from the work context passed to the base constructor.
    /// </summary>
    public class StaffCommissionStatisticsService : ServiceBase
    {
        /// <summary>
        /// Helper bound to the MySQL read connection, created once for each service instance.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        public StaffCommissionStatisticsService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }
        /// <summary>
        /// 查询员工提成统计报表
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="startCreateTime"></param>
        /// <param name="endCreateTime"></param>
        /// <param name="staffId"></param>
        /// <param name="strStaffType">员工类别</param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<CommissionStatisticsDto> StaffCommissionReport(string shopId, long startCreateTime, long endCreateTime, string staffId, string strStaffType, int page, int rows, out int total)
        {
            // Holds one merged row per staff ID from the current page, in the order the paged
            // query returned the IDs.
            List<CommissionStatisticsDto> CommisionResult = new List<CommissionStatisticsDto>();
            StringBuilder DataSql = new StringBuilder();
            // First pass of two. It collects only the distinct staff IDs that match the filters,
            // one per GROUP BY group. SQL_CALC_FOUND_ROWS then counts staff, not log rows, so
            // total is the number of staff across all pages.
            DataSql.Append(@" SELECT SQL_CALC_FOUND_ROWS *  FROM  ("); 
            DataSql.Append(@" select s.StaffID");
            DataSql.Append(@" from tbl_staff_commission_log  as s");
            // CompID is formatted straight into the text. It scopes the whole report to the
            // current company.
            DataSql.AppendFormat(@" where  s.CompID = {0} ", this._WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(strStaffType))
            {
                // int.Parse throws FormatException for a non-numeric staff type, so callers must
                // send digits or leave the value blank.
                DataSql.AppendFormat(@" and s.StaffType ={0} ", int.Parse(strStaffType));
            }
            else
            {
                // With no staff type given, the query falls back to this fixed set of five types.
                // The same set is repeated in every query in this class, so a change must be made
                // in all of them.
                DataSql.Append(@" and (s.StaffType = 5 or s.StaffType = 6 or s.StaffType = 7 or s.StaffType = 10 or s.StaffType = 11)");
            }
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                DataSql.AppendFormat(@" and s.ShopID = '{0}'", EscapeSqlValue(shopId));
            }
            if (!string.IsNullOrWhiteSpace(staffId))
            {
                DataSql.AppendFormat(@" and s.StaffID = '{0}'", EscapeSqlValue(staffId));
            }
            // Both bounds are inclusive and are compared as quoted numbers. This relies on
            // CreateTime using the same fixed-width digit form that StaffCommissionDetailReport
            // builds (date digits followed by time digits).
            DataSql.AppendFormat(@" and s.CreateTime >= '{0}' and s.CreateTime <= '{1}'", startCreateTime, endCreateTime);
            DataSql.Append(@" GROUP BY s.StaffID");
            // Offset is (page - 1) * rows, and page 0 is treated like page 1. For example, page 3
            // with rows 20 gives LIMIT 40,20, and page 1 gives LIMIT 0,20.
            DataSql.AppendFormat(@" ) tbl LIMIT {0},{1}; SELECT FOUND_ROWS() as total; ", page == 0 ? 0 : (page - 1) * rows, rows);
            total = 0;
            MySqlDapperRepository _MySqlDapperRepository = new MySqlDapperRepository(this._WorkContext.ReadConnectString);
            // The statement returns two result sets, the page of staff IDs and then FOUND_ROWS()
            // as total. GetPaged reads them into the list and the out value.
            List<StaffCommissionDto> staffCommission = _MySqlDapperRepository.GetPaged<StaffCommissionDto>(DataSql.ToString(), out total);
            List<string> StaffIds = new List<string>();
            // When the page holds no staff, the detail query is skipped entirely and an empty list
            // is returned. This also avoids building an empty IN () list.
            if (staffCommission != null && staffCommission.Count > 0)
            {
                StaffIds = staffCommission.Select(s => s.StaffID).ToList();
                string StaffId = string.Empty;
                //遍历员工
                foreach (string StaffIdItem in StaffIds)
                {
                    // Builds a quoted, comma-separated list with a trailing comma. IDs A and B
                    // give 'A','B', and the last comma is cut off where the IN clause is formed.
                    StaffId += "'" + EscapeSqlValue(StaffIdItem) + "',";
                }
                StringBuilder detailSql = new StringBuilder();
                // Second pass. It aggregates the page's staff rows by name, shop, class and
                // AssignType. Goods and time amounts count only from log rows whose commission is
                // not negative.
                detailSql.Append(@" select tbl.StaffID, tbl.StaffName,tbl.ShopName,tbl.ClassName,tbl.AssignType,Sum(tbl.SumCommission) as SumCommission,");
                detailSql.Append(@"Sum( IF(tbl.SumCommission>=0,tbl.GoodsTotalMoney,0) ) AS GoodsTotalMoney,sum( IF(tbl.SumCommission>=0,tbl.TimeTotalMoney,0)) AS TimeTotalMoney,Sum(tbl.count) AS CommissionCount");
                // The row commission is Point + Money + Project + Other. Goods money is pro-rated
                // when only part of the quantity is still refundable. For example, TotalMoney 300,
                // Number 3 and RefundableQty 2 give 200. count is 1 only for a strictly positive
                // commission.
                detailSql.Append(@" from(select s.StaffID, f.StaffName, p.ShopName, c.ClassName, IF((locate('(指定提成)', s.Remark)), 1, 0) as AssignType, (s.Point + s.Money + s.Project + s.Other) as SumCommission, t.DiscountMoney*t.RefundableQty as TimeTotalMoney, CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney ELSE (d.TotalMoney/d.Number)*d.RefundableQty END as GoodsTotalMoney,IF(( s.Point + s.Money + s.Project + s.Other )>0,1,0) as count,s.OrderCode,s.GoodsID");
                detailSql.Append(@" from tbl_staff_commission_log s");
                detailSql.Append(@" left join tbl_staff f on s.StaffID = f.Id and s.CompID=f.CompID ");
                detailSql.Append(@" left join tbl_shop p on s.ShopID = p.Id and s.CompID=p.CompID ");
                detailSql.Append(@" left join tbl_staff_class c on s.ClassID = c.Id and s.CompID=c.CompID ");
                // Time and goods detail are both left-joined on OrderDetailID. A side with no
                // matching row yields NULL, which SUM skips.
                detailSql.Append(@" left join tbl_order_goodstime_detail t on s.OrderDetailID = t.Id and t.CompID=s.CompID ");
                detailSql.Append(@" left join tbl_order_detail d on s.OrderDetailID = d.Id and d.CompID=s.CompID ");
                // This inner join drops every log row whose bill has no order-log row with
                // RevokeState 0. Because the first pass has no such join, a staff ID on the page
                // can get no detail rows and is then left out, so the returned list can be shorter
                // than rows.
                detailSql.Append(@" inner JOIN tbl_order_log o on s.OrderCode = o.BillCode and s.CompID = o.CompID and o.RevokeState = 0");
                detailSql.AppendFormat(@" where s.CompID = {0}", _WorkContext.CompID);
                if (!string.IsNullOrWhiteSpace(strStaffType))
                {
                    detailSql.AppendFormat(@" and s.StaffType ={0} ", int.Parse(strStaffType));
                }
                else
                {
                    detailSql.Append(@" and (s.StaffType = 5 or s.StaffType = 6 or s.StaffType = 7 or s.StaffType = 10 or s.StaffType = 11)");  
                }
                // The shop filter is repeated here because the detail query reads the log table
                // again rather than reusing the first pass.
                if (!string.IsNullOrEmpty(shopId))
                {
                    detailSql.AppendFormat(@" and s.ShopID = '{0}'", EscapeSqlValue(shopId));
                }
                detailSql.AppendFormat(@" and s.CreateTime >= '{0}' and s.CreateTime <= '{1}'", startCreateTime, endCreateTime);
                // The staffId parameter is not reapplied here. The IN list already limits the
                // query to the staff chosen on this page.
                detailSql.AppendFormat(@" and s.StaffID in ({0})", StaffId.Substring(0, StaffId.LastIndexOf(",")));
                detailSql.Append(@" ORDER BY s.CreateTime desc) as tbl");
                // A staff member can produce several rows: one per AssignType, and more if the
                // joined name, shop or class differ. The loop below merges these rows back into
                // one result per staff.
                detailSql.Append(@" GROUP BY tbl.StaffID, tbl.StaffName,tbl.ShopName,tbl.ClassName,tbl.AssignType");
                List<StaffCommissionStatisticsDto> staffCommissionList = _MySqlDapperRepository.Get<StaffCommissionStatisticsDto>(detailSql.ToString());
                // Iterating the paged IDs rather than the detail rows keeps the output in the
                // first query's page order.
                foreach (string StaffIdItem in StaffIds)
                {
                    List < StaffCommissionStatisticsDto > staffCommissionData = staffCommissionList.Where(s => s.StaffID == StaffIdItem).ToList();
                    if (staffCommissionData != null && staffCommissionData.Count > 0)
                    {
                        CommissionStatisticsDto staffCommissionResult = new CommissionStatisticsDto();
                        // Display names come from the first grouped row. If a staff member has
                        // rows for several shops or classes, only one name of each is shown.
                        staffCommissionResult.StaffName = staffCommissionData.FirstOrDefault().StaffName;
                        staffCommissionResult.ShopName = staffCommissionData.FirstOrDefault().ShopName;
                        staffCommissionResult.ClassName = staffCommissionData.FirstOrDefault().ClassName;
                        // Round totals come from AssignType 0 and Spot totals from AssignType 1.
                        // Sums are formatted with "#0.00", so 12.5 becomes "12.50" and 0.333
                        // becomes "0.33".
                        staffCommissionResult.RoundSumCommission = staffCommissionData.Where(s => s.AssignType == 0).Sum(p => p.SumCommission).ToString("#0.00");
                        // A group counts toward the entry count only when its summed commission is
                        // not negative.
                        staffCommissionResult.RoundCommissionCount = staffCommissionData.Where(s => s.AssignType == 0 && s.SumCommission >= 0).Sum(p => p.CommissionCount);
                        // Amount is goods plus time money from groups with at least one positive
                        // commission. Groups with only zero or negative commissions add nothing.
                        staffCommissionResult.RoundTotalMoney = staffCommissionData.Where(s => s.AssignType == 0 && s.CommissionCount > 0).Sum(p => p.GoodsTotalMoney+p.TimeTotalMoney).ToString("#0.00");
                        staffCommissionResult.SpotSumCommission = staffCommissionData.Where(s => s.AssignType == 1).Sum(p => p.SumCommission).ToString("#0.00");
                        staffCommissionResult.SpotCommissionCount = staffCommissionData.Where(s => s.AssignType == 1 && s.SumCommission >= 0).Sum(p => p.CommissionCount);
                        staffCommissionResult.SpotTotalMoney = staffCommissionData.Where(s => s.AssignType == 1 && s.CommissionCount > 0).Sum(p => p.GoodsTotalMoney+p.TimeTotalMoney).ToString("#0.00");
                        staffCommissionResult.SumCommission = staffCommissionData.Sum(s => s.SumCommission).ToString("#0.00");
                        // Count total is the Round count plus the Spot count. There is no separate
                        // query for it.
                        staffCommissionResult.SumCommissionCount = staffCommissionResult.RoundCommissionCount + staffCommissionResult.SpotCommissionCount;
                        // The grand amount is parsed back from the two rounded strings, so it is
                        // the sum of rounded parts. For example, "10.00" plus "5.50" gives
                        // "15.50".
                        staffCommissionResult.SumTotalMoney = (Convert.ToDecimal(staffCommissionResult.RoundTotalMoney) + Convert.ToDecimal(staffCommissionResult.SpotTotalMoney)).ToString("#0.00");
                        CommisionResult.Add(staffCommissionResult);
                    }
                }
            }
            return CommisionResult;
        }
        /// <summary>
        /// 导出员工提成时间消费统计明细表
        /// </summary>
        /// <returns></returns>
        public ToResultJson ExportStaffCommission_Plan(string shopId, long startCreateTime, long endCreateTime, string staffId, string strStaffType,  string date)
        {
            // Builds the same grouped query as the second pass of StaffCommissionReport, but
            // without paging. The staff filter is an inline subquery rather than a list of IDs, so
            // the export covers every matching staff.
            StringBuilder sql = new StringBuilder();

            // The exported rows keep one row per staff, name, shop, class and AssignType group.
            // They are not merged per staff the way StaffCommissionReport merges them.
            sql.Append(@" select tbl.StaffID, tbl.StaffName,tbl.ShopName,tbl.ClassName,tbl.AssignType,Sum(tbl.SumCommission) as SumCommission,Sum( IF(tbl.SumCommission>=0,tbl.GoodsTotalMoney,0) ) AS GoodsTotalMoney,sum( IF(tbl.SumCommission>=0,tbl.TimeTotalMoney,0)) AS TimeTotalMoney,Sum(tbl.count) AS CommissionCount");
            sql.Append(@" from(select s.StaffID, f.StaffName, p.ShopName, c.ClassName, IF((locate('(指定提成)', s.Remark)), 1, 0) as AssignType, (s.Point + s.Money + s.Project + s.Other) as SumCommission, t.DiscountMoney*t.RefundableQty as TimeTotalMoney, CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney ELSE (d.TotalMoney/d.Number)*d.RefundableQty END as GoodsTotalMoney,IF(( s.Point + s.Money + s.Project + s.Other )>0,1,0) as count,s.OrderCode,s.GoodsID");
            sql.Append(@" from tbl_staff_commission_log s");
            sql.Append(@" left join tbl_staff f on s.StaffID = f.Id and s.CompID=f.CompID ");
            sql.Append(@" left join tbl_shop p on s.ShopID = p.Id and s.CompID=p.CompID ");
            sql.Append(@" left join tbl_staff_class c on s.ClassID = c.Id and s.CompID=c.CompID ");
            sql.Append(@" left join tbl_order_goodstime_detail t on s.OrderDetailID = t.Id and t.CompID=s.CompID ");
            sql.Append(@" left join tbl_order_detail d on s.OrderDetailID = d.Id and d.CompID=s.CompID ");
            // As in the report, only commissions whose bill has an order-log row with RevokeState
            // 0 are exported.
            sql.Append(@" inner JOIN tbl_order_log o on s.OrderCode = o.BillCode and s.CompID=o.CompID and o.RevokeState=0");
            sql.AppendFormat(@" where s.CompID = {0}", this._WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(strStaffType))
            {
                sql.AppendFormat(@" and s.StaffType ={0} ", int.Parse(strStaffType));
            }
            else
            {
                sql.Append(@" and(s.StaffType = 5 or s.StaffType = 6 or s.StaffType = 7 or s.StaffType = 10 or s.StaffType = 11)");
            }
            if (!string.IsNullOrEmpty(shopId))
            {
                sql.AppendFormat(@" and s.ShopID = '{0}'", EscapeSqlValue(shopId));
            }
            sql.AppendFormat(@" and s.CreateTime >= '{0}' and s.CreateTime <= '{1}'", startCreateTime, endCreateTime);
            // This subquery reproduces the first pass of StaffCommissionReport: the same staff
            // type, shop, staffId and time filters, grouped by StaffID.
            sql.Append(@" and s.StaffID in (");
            sql.Append(@" select l.StaffID");
            sql.Append(@" from tbl_staff_commission_log  as l");
            sql.AppendFormat(@" where  l.CompID = {0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(strStaffType))
            {
                sql.AppendFormat(@" and l.StaffType ={0} ", int.Parse(strStaffType));
            }
            else
            {
                sql.Append(@" and (l.StaffType = 5 or l.StaffType = 6 or l.StaffType = 7 or l.StaffType = 10 or l.StaffType = 11)");
            }
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                sql.AppendFormat(@" and l.ShopID = '{0}'", EscapeSqlValue(shopId));
            }
            if (!string.IsNullOrWhiteSpace(staffId))
            {
                sql.AppendFormat(@" and l.StaffID = '{0}'", EscapeSqlValue(staffId));
            }
            sql.AppendFormat(@" and l.CreateTime >= '{0}' and l.CreateTime <= '{1}'", startCreateTime, endCreateTime);
            sql.Append(@" GROUP BY l.StaffID");
            sql.Append(@" )");
            sql.Append(@" ORDER BY s.CreateTime desc) as tbl");
            sql.Append(@" GROUP BY tbl.StaffID, tbl.StaffName,tbl.ShopName,tbl.ClassName,tbl.AssignType");
            // The SQL is not executed here. It is saved as task text, with the caller's date in
            // ChildCloumns and the Export type in waiting state, and the result of
            // DoTaskLogService.Add is returned.
            DoTaskLogService _DoTaskLogService = new DoTaskLogService(this._WorkContext);
            DoTaskLog _DoTaskLog = new DoTaskLog();
            _DoTaskLog.MainCloumns = sql.ToString();
            _DoTaskLog.ChildCloumns = date;
            _DoTaskLog.TaskType = (int)TaskTypeEnum.Export;
            _DoTaskLog.TaskState = (int)TaskStateEnum.TaskWaiting;
            // The task name is the description of the report enum followed by the literal "导出".
            _DoTaskLog.TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.StaffCommission_StatisticsExport) + "导出";
            _DoTaskLog.ReportType = (int)TaskReportTypeEnum.StaffCommission_StatisticsExport;
            return _DoTaskLogService.Add(_DoTaskLog);
        }
        /// <summary>
        /// 查询员工提成明细
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="strStartCreateTime"></param>
        /// <param name="strEndCreateTime"></param>
        /// <param name="staffId"></param>
        /// <param name="orderCode"></param>
        /// <param name="assignType"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<StaffDetailDto> StaffCommissionDetailReport(string shopId, string strStartCreateTime, string strEndCreateTime, string staffId, string orderCode, string assignType, int page, int rows, out int total)
        {
            List<StaffDetailDto> result = new List<StaffDetailDto>();

            long startCreateTime = 0;
            long endCreateTime = 0;
            // When both bounds are blank, the range defaults to today, from the date digits plus
            // 000000 to the date digits plus 235959. If only one bound is blank, long.Parse throws
            // on it, so callers must supply both bounds or neither.
            if (string.IsNullOrWhiteSpace(strStartCreateTime) && string.IsNullOrWhiteSpace(strEndCreateTime))
            {
                startCreateTime = long.Parse(System.DateTime.Now.ToString("yyyyMMdd") + "000000");
                endCreateTime = long.Parse(System.DateTime.Now.ToString("yyyyMMdd") + "235959");
            }
            else
            {
                startCreateTime = long.Parse(strStartCreateTime);
                endCreateTime = long.Parse(strEndCreateTime);
            }
            StringBuilder sql = new StringBuilder();
            // Paged wrapper around the per-order detail query. FOUND_ROWS() afterward counts the
            // grouped detail rows across all pages.
            sql.Append(@" SELECT SQL_CALC_FOUND_ROWS *FROM(");
            sql.Append(@" SELECT dd.*,l.DiscountMoney as TotalMoney FROM(");
            sql.Append(@" SELECT tbl.StaffID, tbl.StaffName, tbl.AssignType, GROUP_CONCAT(tbl.GoodsName SEPARATOR ',') GoodsName, tbl.OrderCode, Sum(tbl.SumCommission) AS SumCommission,");
            sql.Append(@"tbl.CreateTime, tbl.Remark");
            sql.Append(@" FROM(");
            sql.Append(@" SELECT s.StaffID, f.StaffName, (s.Point + s.Money + s.Project + s.Other) AS SumCommission,");
            // Staff types 5, 6 and 11 show the goods name, or the room name when no goods row
            // matches. The other types show the combo name. All three tables are joined on the
            // same GoodsID.
            sql.Append(@"IF((s.StaffType = 5 OR s.StaffType = 6 OR s.StaffType = 11),(case when g.GoodsName is null then r.room_name else g.GoodsName end),b.ComboName) as GoodsName, s.OrderCode, ");
            sql.Append(@"IF((locate('(指定提成)', s.Remark)), 1, 0) AS AssignType, s.CreateTime, s.Remark");
            sql.Append(@" FROM tbl_staff_commission_log s");
            sql.Append(@" LEFT JOIN tbl_staff f ON s.StaffID = f.Id");
            sql.Append(@" LEFT JOIN tbl_shop p ON s.ShopID = p.Id");
            sql.Append(@" LEFT JOIN tbl_staff_class c ON s.ClassID = c.Id");
            sql.Append(@" LEFT JOIN tbl_goods g ON g.Id=s.GoodsID");
            sql.Append(@" LEFT JOIN tbl_combo b ON b.Id=s.GoodsID");
            sql.Append(@" LEFT JOIN tbl_new_room r ON r.id=s.GoodsID");
            // This method has no staff-type parameter, so the fixed five-type set always applies.
            sql.AppendFormat(@" WHERE s.CompID = {0} AND (s.StaffType = 5 OR s.StaffType = 6 OR s.StaffType = 7 OR s.StaffType = 10 OR s.StaffType = 11)", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                sql.AppendFormat(@" and s.ShopID = '{0}'", EscapeSqlValue(shopId));
            }
            if (!string.IsNullOrWhiteSpace(staffId))
            {
                sql.AppendFormat(@" and s.StaffID = '{0}'", EscapeSqlValue(staffId));
            }
            sql.AppendFormat(@" AND s.CreateTime >= '{0}'  AND s.CreateTime <= '{1}'", startCreateTime, endCreateTime);
            if (!string.IsNullOrWhiteSpace(orderCode))
            {
                sql.AppendFormat(@" AND s.OrderCode = '{0}'", EscapeSqlValue(orderCode));
            }
            sql.Append(@" ) AS tbl");
            // The assignType filter goes on the derived table because AssignType exists only as a
            // computed column. A non-numeric value makes int.Parse throw.
            if (!string.IsNullOrWhiteSpace(assignType))
            {
                sql.AppendFormat(@" where  tbl.AssignType ={0}", int.Parse(assignType));
            }
            // Rows are grouped per staff, order, CreateTime and Remark, with commissions summed
            // and goods names joined by commas. Log rows that share those values become one line.
            sql.Append(@"  GROUP BY tbl.StaffID, tbl.StaffName, tbl.AssignType, tbl.OrderCode, tbl.CreateTime, tbl.Remark");
            // The order amount comes from the order log's DiscountMoney, joined by bill code.
            // Without a matching order row it is NULL.
            sql.Append(@") as dd LEFT JOIN tbl_order_log l ON dd.OrderCode=l.BillCode");
            sql.AppendFormat(@" ) AS tl LIMIT {0},{1}; SELECT FOUND_ROWS() as total;", page == 0 ? 0 : (page - 1) * rows, rows);
            MySqlDapperRepository _MySqlDapperRepository = new MySqlDapperRepository(this._WorkContext.ReadConnectString);
            result = _MySqlDapperRepository.GetPaged<StaffDetailDto>(sql.ToString(), out total);
            if (result != null && result.Count > 0)
            {
                foreach (StaffDetailDto r in result)
                {
                    // The string fields are parsed and reformatted to two decimals.
                    // Convert.ToDecimal turns a null string into 0, so an order with no log row
                    // shows "0.00".
                    r.SumCommission = Convert.ToDecimal(r.SumCommission).ToString("#0.00");
                    //根据提成类型:0轮班提成,1指定提成,转换字段值
                    r.TotalMoney = Convert.ToDecimal(r.TotalMoney).ToString("#0.00");
                    // Maps the computed 0 and 1 to display labels. Any other value is left as it
                    // is.
                    switch (r.AssignType)
                    {
                        case "0":
                            r.AssignType = "轮排提成";
                            break;
                        case "1":
                            r.AssignType = "指定提成";
                            break;
                    }
                    if (!string.IsNullOrWhiteSpace(r.CreateTime))
                    {
                        // Turns 14 digits into date-time text. For example, "12345678901234"
                        // becomes "1234-56-78 90:12:34". Each insert index accounts for the
                        // characters already added, and input shorter than 12 characters makes
                        // Insert throw.
                        r.CreateTime = r.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 导出员工提成明细
        /// </summary>
        /// <returns></returns>
        public ToResultJson ExportStaffCommissionDetail_Plan(string shopId, long startCreateTime, long endCreateTime, string staffId, string orderCode, string assignType, string date)
        {
            // Same query as StaffCommissionDetailReport without the paging wrapper. The times
            // arrive as numbers, so there is no today default.
            StringBuilder sql = new StringBuilder();

            sql.Append(@" SELECT dd.*,l.DiscountMoney as TotalMoney FROM(");
            sql.Append(@" SELECT tbl.StaffID, tbl.StaffName, tbl.AssignType, GROUP_CONCAT(tbl.GoodsName SEPARATOR ',') GoodsName, tbl.OrderCode, Sum(tbl.SumCommission) AS SumCommission,");
            sql.Append(@"tbl.CreateTime, tbl.Remark");
            sql.Append(@" FROM(");
            sql.Append(@" SELECT s.StaffID, f.StaffName, (s.Point + s.Money + s.Project + s.Other) AS SumCommission,");
            sql.Append(@"IF((s.StaffType = 5 OR s.StaffType = 6 OR s.StaffType = 11),(case when g.GoodsName is null then r.room_name else g.GoodsName end),b.ComboName) as GoodsName, s.OrderCode, ");
            sql.Append(@"IF((locate('(指定提成)', s.Remark)), 1, 0) AS AssignType, s.CreateTime, s.Remark");
            sql.Append(@" FROM tbl_staff_commission_log s");
            sql.Append(@" LEFT JOIN tbl_staff f ON s.StaffID = f.Id");
            sql.Append(@" LEFT JOIN tbl_shop p ON s.ShopID = p.Id");
            sql.Append(@" LEFT JOIN tbl_staff_class c ON s.ClassID = c.Id");
            sql.Append(@" LEFT JOIN tbl_goods g ON g.Id=s.GoodsID");
            sql.Append(@" LEFT JOIN tbl_combo b ON b.Id=s.GoodsID");
            sql.Append(@" LEFT JOIN tbl_new_room r ON r.id=s.GoodsID");
            sql.AppendFormat(@" WHERE s.CompID = {0} AND (s.StaffType = 5 OR s.StaffType = 6 OR s.StaffType = 7 OR s.StaffType = 10 OR s.StaffType = 11)", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                sql.AppendFormat(@" and s.ShopID = '{0}'", EscapeSqlValue(shopId));
            }
            if (!string.IsNullOrWhiteSpace(staffId))
            {
                sql.AppendFormat(@" and s.StaffID = '{0}'", EscapeSqlValue(staffId));
            }
            sql.AppendFormat(@" AND s.CreateTime >= '{0}'  AND s.CreateTime <= '{1}'", startCreateTime, endCreateTime);
            if (!string.IsNullOrWhiteSpace(orderCode))
            {
                sql.AppendFormat(@" AND s.OrderCode = '{0}'", EscapeSqlValue(orderCode));
            }
            sql.Append(@" ) AS tbl");
            if (!string.IsNullOrWhiteSpace(assignType))
            {
                sql.AppendFormat(@" where  tbl.AssignType ={0}", int.Parse(assignType));
            }
            sql.Append(@"  GROUP BY tbl.StaffID, tbl.StaffName, tbl.AssignType, tbl.OrderCode, tbl.CreateTime, tbl.Remark");
            sql.Append(@") as dd LEFT JOIN tbl_order_log l ON dd.OrderCode=l.BillCode");

            // Like the summary export, this stores the SQL with the caller's date as a waiting
            // export task instead of running it. It returns the result of DoTaskLogService.Add.
            DoTaskLogService _DoTaskLogService = new DoTaskLogService(this._WorkContext);
            DoTaskLog _DoTaskLog = new DoTaskLog();
            _DoTaskLog.MainCloumns = sql.ToString();
            _DoTaskLog.ChildCloumns = date;
            _DoTaskLog.TaskType = (int)TaskTypeEnum.Export;
            _DoTaskLog.TaskState = (int)TaskStateEnum.TaskWaiting;
            _DoTaskLog.TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.StaffCommissionDetail_StatisticsExport) + "导出";
            _DoTaskLog.ReportType = (int)TaskReportTypeEnum.StaffCommissionDetail_StatisticsExport;
            return _DoTaskLogService.Add(_DoTaskLog);
        }

        /// <summary>
        /// 获取合计提成金额
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="strStartCreateTime"></param>
        /// <param name="strEndCreateTime"></param>
        /// <param name="staffId"></param>
        /// <param name="orderCode"></param>
        /// <param name="assignType"></param>
        /// <returns></returns>
        public decimal SumCommission(string shopId, string strStartCreateTime, string strEndCreateTime, string staffId, string orderCode, string assignType)
        {
            // Uses the same today default and the same rule of both bounds or neither as
            // StaffCommissionDetailReport.
            long startCreateTime = 0;
            long endCreateTime = 0;
            if (string.IsNullOrWhiteSpace(strStartCreateTime) && string.IsNullOrWhiteSpace(strEndCreateTime))
            {
                startCreateTime = long.Parse(System.DateTime.Now.ToString("yyyyMMdd") + "000000");
                endCreateTime = long.Parse(System.DateTime.Now.ToString("yyyyMMdd") + "235959");
            }
            else
            {
                startCreateTime = long.Parse(strStartCreateTime);
                endCreateTime = long.Parse(strEndCreateTime);
            }

            StringBuilder sql = new StringBuilder();
            // Sums the commission over all matching log rows, with no paging and no order-log
            // join. The AssignType filter sits outside because the flag is computed in the inner
            // select.
            sql.Append(@" select Sum(SumCommission) AS SumCommission from (");
            sql.Append(@" SELECT (s.Point + s.Money + s.Project + s.Other) AS SumCommission,IF((locate('(指定提成)', s.Remark)), 1, 0) AS AssignType");
            sql.Append(@" FROM   tbl_staff_commission_log s");
            sql.Append(@" LEFT JOIN tbl_goods g ON g.Id = s.GoodsID");
            sql.AppendFormat(@" WHERE s.CompID = {0} AND (s.StaffType = 5 OR s.StaffType = 6 OR s.StaffType = 7 OR s.StaffType = 10 OR s.StaffType = 11)", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                sql.AppendFormat(@" and s.ShopID = '{0}'", EscapeSqlValue(shopId));
            }
            if (!string.IsNullOrWhiteSpace(staffId))
            {
                sql.AppendFormat(@" and s.StaffID = '{0}'", EscapeSqlValue(staffId));
            }
            sql.AppendFormat(@" AND s.CreateTime >= '{0}'  AND s.CreateTime <= '{1}'", startCreateTime, endCreateTime);
            if (!string.IsNullOrWhiteSpace(orderCode))
            {
                sql.AppendFormat(@" AND s.OrderCode = '{0}'", EscapeSqlValue(orderCode));
            }
            sql.Append(@" ) as tbl");
            if (!string.IsNullOrWhiteSpace(assignType))
            {
                sql.AppendFormat(@" where tbl.AssignType ={0}", int.Parse(assignType));
            }
            MySqlDapperRepository _MySqlDapperRepository = new MySqlDapperRepository(this._WorkContext.ReadConnectString);
            // With no matching rows, SUM gives NULL. Both that case and a null result object
            // return 0, since Convert.ToDecimal maps a null string to 0.
            StaffDetailDto result = _MySqlDapperRepository.Single<StaffDetailDto>(sql.ToString());
            if (result != null)
            {
                return Convert.ToDecimal(result.SumCommission);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 转义SQL字符串值
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Null is passed through unchanged. Every caller in this class checks for blank input
            // before calling.
            if (value == null)
            {
                return value;
            }
            // Backslashes are doubled first, then single quotes, so the quotes added in the second
            // step are not touched by the first. For example, a'b\ becomes a''b\\.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
