/*
 * Queries the tbl_quickpaylog payment log for the current company in three ways, as a page of
 * rows, as amount and fee totals, and as a deferred export task, plus a single-record detail view.
 * The first three build the same WHERE clause from PaymentTransactionRecordSearchDto: time range,
 * amount range in hundredths, shop scope, pay type and a pay-state code. A change to one filter
 * block has to be repeated in the other two to keep page, totals and export in agreement. Rows
 * with OperateType 1 have their StrAmmount negated before being shown or summed. Queries run
 * through MySqlDapperRepository on the payment read connection string.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.IRepository;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 统计报表(微信支付宝对账)服务
    /// </summary>
    public class PaymentTransactionRecordService : ServiceBase
    {
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        protected readonly GarvetraDapperHelper _GarvetraDapperWriteHelper;
        protected readonly ServerDapperHelper _ServerDapperHelper;
        protected readonly ServerDapperHelper _ServerWriteDapperHelper;

        /// <summary>
        /// Builds read and write Dapper helpers for the Garvetra log connection and for the
        /// manage-center database; the methods below open their own MySqlDapperRepository for each
        /// query.
        /// </summary>
        public PaymentTransactionRecordService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadLogConnectString);
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
            _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
            _ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
        }

        /// <summary>
        /// Escapes a string with MySqlHelper.EscapeString for use inside a quoted SQL literal; null
        /// passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        #region  查询原生交易流水记录(分页)
        public List<PaymentTransactionRecordDto> GetPaymentTransactionRecordPage(int page, int rows, out int total, PaymentTransactionRecordSearchDto inputDto)
        {
            total = 0;
            StringBuilder searchSql = new StringBuilder();
            searchSql.Append(" select Id QuickPayLogID, OrderID,OrderCode,OrderType,FlowNo,CientID, ShopID, ShopName, ");
            searchSql.Append(" StrAmmount,PayType,PayFee,PayTime,CreateTime,ReturnCode,DescInfo,DetailErrorCode,DetailErrorDesc,OperateType ");
            searchSql.AppendFormat(" from tbl_quickpaylog where CompID={0} ", _WorkContext.CompID);
            if (inputDto.StartTime > 0)
            {
                // StartTime and EndTime are numbers formatted into quoted literals, and a value of
                // 0 or below leaves that side of the range open.
                searchSql.AppendFormat(" AND CreateTime>='{0}' ", inputDto.StartTime);
            }
            if (inputDto.EndTime > 0)
            {
                searchSql.AppendFormat(" AND CreateTime<='{0}' ", inputDto.EndTime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StartAmount))
            {
                // The input is in whole units while StrAmmount is stored in hundredths, so it is
                // multiplied by 100. For example, "12.5" becomes 1250.0 and keeps rows with
                // StrAmmount of 1250 or more. A non-numeric input makes decimal.Parse throw a
                // FormatException.
                decimal start = decimal.Parse(inputDto.StartAmount) * 100;
                searchSql.AppendFormat(" AND CONVERT (StrAmmount, DECIMAL(10,2))>={0} ", start);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.EndAmount))
            {
                decimal end = decimal.Parse(inputDto.EndAmount) * 100;
                searchSql.AppendFormat(" AND CONVERT (StrAmmount, DECIMAL(10,2))<={0} ", end);
            }
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                var shopIdArray = inputDto.dataLimitShopIdList.Split(',');
                // A comma-separated list becomes an IN list, each id escaped on its own. For
                // example, "s1,s2" yields ShopID in ('s1','s2'). This scope takes priority over
                // both branches below.
                searchSql.AppendFormat(" and ShopID in ('{0}') ", string.Join("','", shopIdArray.Select(s => EscapeSql(s))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                // A user whose ShopID equals MShopID may narrow to one shop or, with no ShopID,
                // see every shop of the company. Any other user is always limited to their own
                // ShopID.
                if (!string.IsNullOrWhiteSpace(inputDto.ShopID))
                {
                    searchSql.AppendFormat(" AND ShopID='{0}' ", EscapeSql(inputDto.ShopID));
                }
            }
            else
            {
                searchSql.AppendFormat(" AND ShopID='{0}' ", EscapeSql(_WorkContext.ShopID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PayType))
            {
                // LOCATE searches for the row's PayType inside the supplied text, so the input can
                // name several types. For example, input "1,3" keeps rows whose PayType is "1" or
                // "3", since each occurs in that text.
                searchSql.AppendFormat(" AND locate(PayType, '{0}')", EscapeSql(inputDto.PayType));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PayState))
            {
                // PayState picks a fixed combination of OperateType, ReturnCode and
                // DetailErrorCode. "0" takes rows with both codes '01' for either operation type.
                // "1" to "4" each take one case. Any other value adds no filter.
                if (inputDto.PayState == "0")
                {
                    searchSql.Append(" AND ((OperateType=0 and ReturnCode='01' and DetailErrorCode='01') or (OperateType=1 and ReturnCode='01' and DetailErrorCode='01'))");
                }
                else if (inputDto.PayState == "1")
                {
                    searchSql.Append(" AND OperateType=0 and (ReturnCode='02' or DetailErrorCode='02') ");
                }
                else if (inputDto.PayState == "2")
                {
                    searchSql.Append(" AND OperateType=0 and ReturnCode='01' and DetailErrorCode='03' ");
                }
                else if (inputDto.PayState == "3")
                {
                    searchSql.Append(" AND OperateType=1 and ReturnCode='01' and DetailErrorCode='01' ");
                }
                else if (inputDto.PayState == "4")
                {
                    searchSql.Append(" AND OperateType=1 and (ReturnCode='02' or  DetailErrorCode='02') ");
                }
            }
            searchSql.Append(" ORDER BY CreateTime desc ");

            //分页
            string order = string.Format(" LIMIT {0}, {1}  ", ((page == 0 ? 0 : (page - 1) * rows)), rows);
            // The filtered query is wrapped as a subquery so SQL_CALC_FOUND_ROWS and FOUND_ROWS()
            // can report the full match count into total while LIMIT returns one page. Page 0 and
            // page 1 both start at offset 0. Page 3 with 20 rows gives LIMIT 40, 20.
            string selectSql = string.Format(" select SQL_CALC_FOUND_ROWS * from ({0}) tbl {1} ;  SELECT FOUND_ROWS() as total; ", searchSql.ToString(), order);
            List<PaymentTransactionRecordDto> items = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentReadDbContextStr).GetPaged<PaymentTransactionRecordDto>(selectSql, out total);
            if (items == null || !items.Any())
            {
                // An empty result comes back as a new empty list, never null, and total keeps the
                // count from the query.
                return new List<PaymentTransactionRecordDto>();
            }
            foreach (var item in items)
            {
                // Blank text fields are normalised to "" so callers always get a string for them.
                item.OrderID = string.IsNullOrWhiteSpace(item.OrderID) ? "" : item.OrderID;
                item.OrderCode = string.IsNullOrWhiteSpace(item.OrderCode) ? "" : item.OrderCode;
                item.ShopID = string.IsNullOrWhiteSpace(item.ShopID) ? "" : item.ShopID;
                item.ShopName = string.IsNullOrWhiteSpace(item.ShopName) ? "" : item.ShopName;
                if (item.OperateType == 1)
                {
                    // Rows with OperateType 1 are shown with a negative amount. For example,
                    // "1500" becomes "-1500". The value stays in hundredths.
                    if (!string.IsNullOrWhiteSpace(item.StrAmmount)) { item.StrAmmount = ((decimal.Parse(item.StrAmmount)) * (-1)).ToString(); }
                }
                // Only the part of CientID before the first '$' is kept. For example, "abc$x"
                // becomes "abc", and a value without '$' is unchanged.
                if (!string.IsNullOrWhiteSpace(item.CientID)) { item.CientID = item.CientID.Split('$')[0]; }
            }
            return items;
        }
        #endregion

        #region 导出原生消费流水表
        /// <summary>
        /// 导出原生消费流水表
        /// </summary>
        public ToResultJson ExportPaymentTransactionRecord_Plan(PaymentTransactionRecordSearchDto inputDto, string date)
        {
            StringBuilder searchSql = new StringBuilder();
            // Selects only the columns the export needs; the filters that follow are the same as
            // in the paged query.
            searchSql.Append(" select OrderCode,FlowNo,CientID,ShopName,StrAmmount,PayType,PayFee,PayTime, ");
            searchSql.Append(" CreateTime,ReturnCode,DescInfo,DetailErrorCode,DetailErrorDesc,OperateType ");
            searchSql.AppendFormat(" from tbl_quickpaylog where CompID={0} ", _WorkContext.CompID);
            if (inputDto.StartTime > 0)
            {
                searchSql.AppendFormat(" AND CreateTime>='{0}' ", inputDto.StartTime);
            }
            if (inputDto.EndTime > 0)
            {
                searchSql.AppendFormat(" AND CreateTime<='{0}' ", inputDto.EndTime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StartAmount))
            {
                decimal start = decimal.Parse(inputDto.StartAmount) * 100;
                searchSql.AppendFormat(" AND CONVERT (StrAmmount, DECIMAL(10,2))>={0} ", start);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.EndAmount))
            {
                decimal end = decimal.Parse(inputDto.EndAmount) * 100;
                searchSql.AppendFormat(" AND CONVERT (StrAmmount, DECIMAL(10,2))<={0} ", end);
            }
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                var shopIdArray = inputDto.dataLimitShopIdList.Split(',');
                searchSql.AppendFormat(" and ShopID in ('{0}') ", string.Join("','", shopIdArray.Select(s => EscapeSql(s))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopID))
                {
                    searchSql.AppendFormat(" AND ShopID='{0}' ", EscapeSql(inputDto.ShopID));
                }
            }
            else
            {
                searchSql.AppendFormat(" AND ShopID='{0}' ", EscapeSql(_WorkContext.ShopID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PayType))
            {
                searchSql.AppendFormat(" AND locate(PayType, '{0}')", EscapeSql(inputDto.PayType));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PayState))
            {
                if (inputDto.PayState == "0")
                {
                    searchSql.Append(" AND ((OperateType=0 and ReturnCode='01' and DetailErrorCode='01') or (OperateType=1 and ReturnCode='01' and DetailErrorCode='01'))");
                }
                else if (inputDto.PayState == "1")
                {
                    searchSql.Append(" AND OperateType=0 and (ReturnCode='02' or DetailErrorCode='02') ");
                }
                else if (inputDto.PayState == "2")
                {
                    searchSql.Append(" AND OperateType=0 and ReturnCode='01' and DetailErrorCode='03' ");
                }
                else if (inputDto.PayState == "3")
                {
                    searchSql.Append(" AND OperateType=1 and ReturnCode='01' and DetailErrorCode='01' ");
                }
                else if (inputDto.PayState == "4")
                {
                    searchSql.Append(" AND OperateType=1 and (ReturnCode='02' or  DetailErrorCode='02') ");
                }
            }
            searchSql.Append(" ORDER BY CreateTime desc ");

            // No query runs here. The finished SQL text is stored in MainCloumns and date in
            // ChildCloumns of a new export task in the Doing state, and the method returns
            // whatever result DoTaskLogService.Add returns.
            return new DoTaskLogService(_WorkContext).Add(new DoTaskLog
            {
                MainCloumns = searchSql.ToString(),
                ChildCloumns = date,
                TaskType = (int)TaskTypeEnum.Export,
                TaskState = (int)TaskStateEnum.Doing,
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.导出交易流水表) + "导出",
                ReportType = (int)TaskReportTypeEnum.导出交易流水表
            });
        }
        #endregion

        #region  查询原生交易流水记录统计(搜索)
        public PaymentTransactionRecordSumDto GetSumPaymentTransactionRecord(PaymentTransactionRecordSearchDto inputDto)
        {
            // Totals start as "0.00", which is what the caller gets when no row matches.
            PaymentTransactionRecordSumDto sumDto = new PaymentTransactionRecordSumDto() { TotalAmmount = "0.00", TotalPayFee = "0.00" };
            StringBuilder searchSql = new StringBuilder();
            searchSql.Append(" select StrAmmount, PayFee,OperateType ");
            searchSql.AppendFormat(" from tbl_quickpaylog where CompID={0} ", _WorkContext.CompID);
            if (inputDto.StartTime > 0)
            {
                searchSql.AppendFormat(" AND CreateTime>='{0}' ", inputDto.StartTime);
            }
            if (inputDto.EndTime > 0)
            {
                searchSql.AppendFormat(" AND CreateTime<='{0}' ", inputDto.EndTime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StartAmount))
            {
                decimal start = decimal.Parse(inputDto.StartAmount) * 100;
                searchSql.AppendFormat(" AND CONVERT (StrAmmount, DECIMAL(10,2))>={0} ", start);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.EndAmount))
            {
                decimal end = decimal.Parse(inputDto.EndAmount) * 100;
                searchSql.AppendFormat(" AND CONVERT (StrAmmount, DECIMAL(10,2))<={0} ", end);
            }
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                var shopIdArray = inputDto.dataLimitShopIdList.Split(',');
                searchSql.AppendFormat(" and ShopID in ('{0}') ", string.Join("','", shopIdArray.Select(s => EscapeSql(s))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopID))
                {
                    searchSql.AppendFormat(" AND ShopID='{0}' ", EscapeSql(inputDto.ShopID));
                }
            }
            else
            {
                searchSql.AppendFormat(" AND ShopID='{0}' ", EscapeSql(_WorkContext.ShopID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PayType))
            {
                searchSql.AppendFormat(" AND locate(PayType, '{0}')", EscapeSql(inputDto.PayType));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PayState))
            {
                if (inputDto.PayState == "0")
                {
                    searchSql.Append(" AND ((OperateType=0 and ReturnCode='01' and DetailErrorCode='01') or (OperateType=1 and ReturnCode='01' and DetailErrorCode='01'))");
                }
                else if (inputDto.PayState == "1")
                {
                    searchSql.Append(" AND OperateType=0 and (ReturnCode='02' or DetailErrorCode='02') ");
                }
                else if (inputDto.PayState == "2")
                {
                    searchSql.Append(" AND OperateType=0 and ReturnCode='01' and DetailErrorCode='03' ");
                }
                else if (inputDto.PayState == "3")
                {
                    searchSql.Append(" AND OperateType=1 and ReturnCode='01' and DetailErrorCode='01' ");
                }
                else if (inputDto.PayState == "4")
                {
                    searchSql.Append(" AND OperateType=1 and (ReturnCode='02' or  DetailErrorCode='02') ");
                }
            }
            searchSql.Append(" ORDER BY CreateTime desc ");
            // All matching rows are loaded without paging, so the totals cover the whole filtered
            // range rather than one page.
            var items = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentReadDbContextStr).Get<PaymentTransactionRecordDto>(searchSql.ToString());
            if (items == null || !items.Any())
            {
                return sumDto;
            }
            decimal sumStrAmmount = 0.00M;
            decimal sumPayFee = 0.00M;
            foreach (var item in items)
            {
                // A blank amount or fee counts as 0 instead of making decimal.Parse throw.
                if (string.IsNullOrWhiteSpace(item.StrAmmount)) { item.StrAmmount = "0"; }
                if (string.IsNullOrWhiteSpace(item.PayFee)) { item.PayFee = "0"; }
                if (item.OperateType == 1)//退款

                {
                    item.StrAmmount = ((decimal.Parse(item.StrAmmount)) * (-1)).ToString();
                }
                // Payments add and refunds subtract. For example, rows of 1500 and a refund of 500
                // sum to 1000.
                sumStrAmmount = sumStrAmmount + decimal.Parse(item.StrAmmount);
                sumPayFee = sumPayFee + decimal.Parse(item.PayFee);
            }
            // Only the amount is divided by 100, so 1000 becomes "10.00". PayFee is summed as
            // stored, so 0.09 and 0.03 give "0.12".
            sumDto.TotalAmmount = (sumStrAmmount / 100).ToString("#0.00");
            sumDto.TotalPayFee = (sumPayFee).ToString("#0.00");
            return sumDto;
        }
        #endregion

        #region  查询原生交易记录详情
        public PaymentTransactionRecordDetail FindPaymentTransactionRecordDetail(string logid)
        {
            PaymentTransactionRecordDetail sumDto = null;
            // The lookup matches both the log Id and the current company, so a log from another
            // company returns null just like a missing one.
            Luck.Server.Domain.Entities.QuickPayLog quickPayLog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentReadDbContextStr).Single<Luck.Server.Domain.Entities.QuickPayLog>(string.Format("select * from tbl_quickpaylog where Id='{0}' and CompID={1} ", EscapeSql(logid), _WorkContext.CompID));
            if (quickPayLog == null)
            {
                return sumDto;
            }
            sumDto = new PaymentTransactionRecordDetail();
            sumDto.CompID = quickPayLog.CompID;
            sumDto.CompName = _WorkContext.CompName;
            // The merchant code is the part of CientID before the first '$', or "" when CientID is
            // blank.
            sumDto.MerchantCode = string.IsNullOrWhiteSpace(quickPayLog.CientID) ? "" : quickPayLog.CientID.Split('$')[0];
            sumDto.TerminalID = quickPayLog.TerminalID;
            sumDto.ShopID = quickPayLog.ShopID;
            sumDto.ShopName = quickPayLog.ShopName;
            sumDto.OrderCode = quickPayLog.OrderCode;
            sumDto.FlowNo = quickPayLog.FlowNo;
            sumDto.StrAmmount = quickPayLog.StrAmmount;
            // As in the list and totals, rows with OperateType 1 get a negated StrAmmount, while
            // the stored value is left unchanged.
            if (quickPayLog.OperateType == 1)
            {
                if (!string.IsNullOrWhiteSpace(quickPayLog.StrAmmount)) { sumDto.StrAmmount = ((decimal.Parse(quickPayLog.StrAmmount)) * (-1)).ToString(); }
            }
            sumDto.PayType = quickPayLog.PayType;
            sumDto.PayMode = quickPayLog.PayMode;
            sumDto.PayFee = quickPayLog.PayFee;
            sumDto.FeeRate = quickPayLog.FeeRate;
            sumDto.CreateTime = quickPayLog.CreateTime;
            sumDto.PayTime = quickPayLog.PayTime;
            sumDto.ReturnCode = quickPayLog.ReturnCode;
            sumDto.DetailErrorCode = quickPayLog.DetailErrorCode;
            sumDto.DetailErrorDesc = quickPayLog.DetailErrorDesc;
            sumDto.OperateType = quickPayLog.OperateType;
            sumDto.BuyerName = quickPayLog.BuyerName;
            return sumDto;
        }
        #endregion
    }
}
