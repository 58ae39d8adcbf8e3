/*
 * Serves the member top-up pages and reports: one member's paged top-up history, payment-result
 * lookups by external trade number, a top-up detail report with totals and a deferred export, and
 * a recharge-count detail report with totals. Each report method turns the optional fields of its
 * search DTO into SQL predicates appended to a StringBuilder. It always adds the context's CompID,
 * and limits shops by the rule comparing ShopID with MShopID. The list, sum and export variants of
 * a report repeat the same filter block, so a new filter must be added to each of them to keep
 * rows, totals and exports in agreement. After the query runs, numeric columns are reformatted to
 * two decimals and compact time strings are punctuated.
 */
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Luck.Garvetra.LogStrategy.MySql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 储值统计表
    /// </summary>
    public partial class TopUpOrderService : BusinessService
    {

        /// <summary>
        /// Every user-supplied text value goes through this before being placed between single
        /// quotes in SQL. It returns null for null input.
        /// </summary>
        private static string SqlText(string value)
        {
            // Backslashes are doubled first and quotes second, so the backslashes added for quotes
            // are not doubled again; for example a\'b becomes a\\''b.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 会员储值记录
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="memId"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MemTopUpOrderOutputDto> GetMemTopUpOrderPage(Int32 page, Int32 rows, String memId, out Int32 total)
        {
            // A blank member id returns an empty list with total 0 and queries nothing.
            if (string.IsNullOrWhiteSpace(memId))
            {
                total = 0;
                return new List<MemTopUpOrderOutputDto>();
            }

            string condition;
            // The ORDER BY is carried inside the condition string, so the paging helper must
            // append this text after WHERE with nothing following it.
            condition = string.Format(" CompID = {0} AND RevokeState = 0 and MemID='{1}' order by CreateTime desc",
                                      _WorkContext.CompID, SqlText(memId));
            // The joins are wrapped in a derived table aliased o, so the condition's unqualified
            // CompID, RevokeState and MemID refer to the top-up log columns exposed by a.*.
            var table = "(SELECT a.*,b.CardID,b.CardName,c.UserName,d.ShopName FROM tbl_topup_log a LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID) o";
            var columns = "Id,BillCode,CreateTime,CardID,CardName,TotalMoney,GiveMoney,RealMoney,AccountType,UserName,ShopName,Remark";
            // The column list is split into an array; the names must match both the derived
            // table's columns and the properties of MemTopUpOrderOutputDto.
            var data= _GarvetraDapperHelper.Instance.GetPaged<MemTopUpOrderOutputDto>(page, rows, table, condition, out total, columns.Split(','));
            if (data != null && data.Count > 0)
            {
                // Payments for the whole page are fetched in one repository call using the page's
                // ids, instead of one call per row.
                string[] payIds = data.Select(p => p.Id).ToArray();            
                // Only payment rows with OrderStatus 0 are considered here.
                var datas = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && payIds.Contains(p.OrderID) && p.OrderStatus == 0);
                foreach (var item in data)
                {
                    // OrderType 11 picks top-up payments from the batch. A row with no match keeps
                    // the DTO's own default for Payments.
                    var datas1 = datas.Where(p => p.OrderID == item.Id && p.OrderType == 11).ToList();
                    if (datas1 != null && datas1.Count > 0)
                    {
                        // Each payment becomes a name from GetPayType plus its amount; for example
                        // two payments on one order give a two-element list.
                        var datas2 = datas1.Select(p=> new OrderPaymentOutputDto() { PaymentName = GetPayType(p.PaymentCode),PayAmount=p.PayAmount }).ToList();
                        item.Payments = datas2;
                    }

                }
            }
            return data;
           
        }

        #region 储值统计表

        /// <summary>
        /// 储值完成回调查营结果
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        public ToResultJson QueryTopupResult(string out_trade_no)
        {
            //检查订单号是否有效
            var order = _OrderPaymentRepository.Find(p => p.PayContent == out_trade_no && p.OrderType == 11 && p.OrderStatus ==0);          
            // A payment row counts as found only if it exists and has a non-blank Id.
            if (order != null && !String.IsNullOrWhiteSpace(order.Id))
            {
                LoggerHelper.Info("回调查询订单状态结果：" + order.ToJson());
                // On success the order id linked to the payment is returned under data with status
                // 1 and code 000000.
                return new ToResultJson(1, "000000", "操作成功", new { data = order.OrderID});               
            }
            else
            {
                LoggerHelper.Info("回调查询订单状态结果：null");
                // When no payment matches, status 0 and code 300901 are returned, with no data.
                return new ToResultJson(0, "300901");
            }

        }

        /// <summary>
        /// 消费完成回调查询结果
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        public ToResultJson QueryConsumptionResult(string out_trade_no)
        {
            //检查订单号是否有效
            var order = _OrderPaymentRepository.Find(p => p.PayContent == out_trade_no  && p.OrderStatus == 0);          
            // Unlike QueryTopupResult, this lookup does not restrict OrderType, so any payment row
            // with this PayContent and OrderStatus 0 matches.
            if (order != null && !String.IsNullOrWhiteSpace(order.Id))
            {
                LoggerHelper.Info("回调查询订单状态结果：" + order.ToJson());
                return new ToResultJson(1, "000000", "操作成功", new { data = order.OrderID });
            }
            else
            {
                LoggerHelper.Info("回调查询订单状态结果：null");
                return new ToResultJson(0, "300901");
            }
        }
        #region 充值明细报表

        /// <summary>
        /// Returns one page of the top-up detail report. It reads through the log database helper,
        /// unlike GetMemTopUpOrderPage, and total is set from the query's found-row count.
        /// </summary>
        public List<TopupReportDto> GetTopupReportList(Int32 page, Int32 rows, out Int32 total, TopupReportSearchDto inputDto)
        {
            total = 0;
            var filter = new StringBuilder();
            // Zero or negative STime and ETime mean no time bound; positive values are compared
            // with CreateTime as quoted literals.
            if (inputDto.STime > 0)
            {
                filter.AppendFormat(" AND t.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                filter.AppendFormat(" AND t.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                // One search text matches the card number, mobile or external card id exactly, or
                // the card name as a substring.
                filter.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", SqlText(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SMoney))
            {
                // Convert.ToDecimal throws FormatException if SMoney or EMoney is not numeric, so
                // invalid amounts fail the whole call.
                filter.AppendFormat(" AND t.TotalMoney>='{0}' ", Convert.ToDecimal(inputDto.SMoney));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.EMoney))
            {
                filter.AppendFormat(" AND t.TotalMoney<='{0}' ", Convert.ToDecimal(inputDto.EMoney));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel))
            {
                filter.AppendFormat(" AND m.LevelID='{0}' ", SqlText(inputDto.MemLevel));
            }
            // When ShopID equals MShopID, the shop filter is optional and taken from the input.
            // Otherwise the input ShopId is ignored and rows are limited to the context's own
            // ShopID.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    filter.AppendFormat(" AND t.ShopId='{0}' ", SqlText(inputDto.ShopId));
                }
            }
            else
            {
                filter.AppendFormat(" AND t.ShopId='{0}' ", _WorkContext.ShopID);
            }

            if (!string.IsNullOrWhiteSpace(inputDto.MemShopId))
            {
                filter.AppendFormat(" AND m.ShopId='{0}' ", SqlText(inputDto.MemShopId));
            }

            if (!string.IsNullOrWhiteSpace(inputDto.AccountType))
            {
                filter.AppendFormat(" AND t.AccountType='{0}' ", SqlText(inputDto.AccountType));
            }
            // The company predicate is always appended last, whatever other filters are present.
            filter.AppendFormat(" AND t.CompID='{0}' ", _WorkContext.CompID);

            // Page 0 is treated like page 1. For example, page 3 with 20 rows gives LIMIT 40, 20.
            string sqlPagedFilter = string.Format(" ORDER BY t.CreateTime desc  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
           
            // SQL_CALC_FOUND_ROWS lets the trailing SELECT FOUND_ROWS() report how many rows
            // matched without the LIMIT, which is the value returned as total.
            string sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS t.Id,BillCode,m.CardID,m.CardName,t.TotalMoney,t.GiveMoney,t.RealMoney,u.UserName,s.ShopName,t.Remark,t.CreateTime,t.AccountType,p.ShopName MemShopName,m.IsDelete MemDelStatus  FROM tbl_topup_log t
LEFT JOIN tbl_member_card m ON t.MemID=m.Id
LEFT JOIN tbl_shop p ON p.Id=m.ShopID
LEFT JOIN tbl_user u ON u.Id=t.CreateUid
LEFT JOIN tbl_shop s ON s.Id=t.ShopID WHERE 1=1 and t.RevokeState=0 {0} {1};  SELECT FOUND_ROWS() as total;", filter.ToString(), sqlPagedFilter);

            // The raw SQL is passed with null parameters, because every value has already been
            // formatted into the text.
            var Dto = _GarvetraLogDapperHelper.Instance.GetPaged<TopupReportDto>(sql, out total, null);
            if (Dto != null && Dto.Count > 0)
            {
                foreach (var item in Dto)
                {
                    // Amounts come back as strings and are rewritten with two decimals: 5 becomes
                    // 5.00, and a null string converts to 0 and becomes 0.00.
                    item.TotalMoney = Convert.ToDecimal(item.TotalMoney).ToString("#0.00");
                    item.GiveMoney = Convert.ToDecimal(item.GiveMoney).ToString("#0.00");
                    item.RealMoney = Convert.ToDecimal(item.RealMoney).ToString("#0.00");

                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        // Inserts split the digits 4-2-2-2-2, turning a 14-digit value into
                        // dddd-dd-dd dd:dd:dd. The last Insert needs at least 12 original
                        // characters, or it throws ArgumentOutOfRangeException.
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                    item.Payments = "";

                    // Payments are queried once per report row, with OrderType 11 and CompID; no
                    // OrderStatus filter is applied here.
                    var paymentList = _OrderPaymentRepository.Get(m => m.OrderID == item.Id && m.OrderType == 11 && m.CompID == _WorkContext.CompID);
                    // The custom payment service is built for each row, and its list is only read
                    // when a payment code is outside the fixed codes below.
                    var customPaymentTypeService = new CustomPaymentTypeService(_WorkContext);
                    if (paymentList != null && paymentList.Count > 0)
                    {
                        var payments = new List<String>();
                        foreach (var p in paymentList)
                        {
                            // Each fixed code maps to a label followed by a yuan amount with two
                            // decimals, and the text is passed through I18n.T with zh_CN.
                            if (p.PaymentCode == "001")//现金
                            {
                                payments.Add(Luck.Garvetra.Core.I18n.T("现金：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "002")//余额
                            {
                                payments.Add(Luck.Garvetra.Core.I18n.T("余额：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if(p.PaymentCode == "003")//积分
                            {
                                // Points (003) are shown as a number followed by 分, with no
                                // currency sign.
                                payments.Add(Luck.Garvetra.Core.I18n.T("积分：" + p.PayAmount.ToString("#0.00") + "分", "zh_CN"));
                            }
                            else if (p.PaymentCode == "004")//银行卡
                            {
                                payments.Add(Luck.Garvetra.Core.I18n.T("银行卡：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "010")//微信
                            {
                                payments.Add(Luck.Garvetra.Core.I18n.T("微信：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "020")//支付宝
                            {
                                payments.Add(Luck.Garvetra.Core.I18n.T("支付宝：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "200")//数字人民币
                            {
                                payments.Add(Luck.Garvetra.Core.I18n.T("数字人民币：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "300")//一卡通
                            {
                                payments.Add(Luck.Garvetra.Core.I18n.T("一卡通：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode=="999")
                            {
                                payments.Add(Luck.Garvetra.Core.I18n.T("优惠券：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else
                            {
                                // For other codes, the list returned by AllPaymentList(false) is
                                // searched first.
                                var other = customPaymentTypeService.AllPaymentList(false).Where(x => x.PaymentCode == p.PaymentCode).FirstOrDefault();
                                if (other !=null && !string.IsNullOrEmpty(other.PaymentCode))
                                {
                                    payments.Add(Luck.Garvetra.Core.I18n.T(other.PaymentName + "：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                                }
                                else
                                {
                                    // If the first list has no match, the list from
                                    // AllPaymentList(true) is tried. A code found in neither list
                                    // is left out of the text.
                                    var other1 = customPaymentTypeService.AllPaymentList(true).Where(x => x.PaymentCode == p.PaymentCode).FirstOrDefault();
                                    if (other1 != null && !string.IsNullOrEmpty(other1.PaymentCode))
                                    {
                                        payments.Add(Luck.Garvetra.Core.I18n.T(other1.PaymentName + "：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                                    }
                                }
                            }
                        }
                        // Labels are joined with a full-width semicolon, for example
                        // 现金：￥100.00；微信：￥50.50. Rows without payments keep the empty string set
                        // earlier.
                        item.Payments = payments.Join("；");
                    }
                }
            }
            return Dto;
        }


        /// <summary>
        /// Sums the three amounts over all rows that match the same filters as GetTopupReportList,
        /// without paging, so the totals cover every page.
        /// </summary>
        public SumTopupDto GetSumTopInfo(TopupReportSearchDto inputDto)
        {
            //计算钱的
            var filter = new StringBuilder();
            if (inputDto.STime > 0)
            {
                filter.AppendFormat(" AND t.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                filter.AppendFormat(" AND t.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                filter.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", SqlText(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SMoney))
            {
                filter.AppendFormat(" AND t.TotalMoney>='{0}' ", Convert.ToDecimal(inputDto.SMoney));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.EMoney))
            {
                filter.AppendFormat(" AND t.TotalMoney<='{0}' ", Convert.ToDecimal(inputDto.EMoney));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel))
            {
                filter.AppendFormat(" AND m.LevelID='{0}' ", SqlText(inputDto.MemLevel));
            }
            // This shop scoping must stay identical to the list query, or the totals will not
            // match the listed rows.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    filter.AppendFormat(" AND t.ShopId='{0}' ", SqlText(inputDto.ShopId));
                }
            }
            else
            {
                filter.AppendFormat(" AND t.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MemShopId))
            {
                filter.AppendFormat(" AND m.ShopId='{0}' ", SqlText(inputDto.MemShopId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.AccountType))
            {
                filter.AppendFormat(" AND t.AccountType='{0}' ", SqlText(inputDto.AccountType));
            }
            filter.AppendFormat(" AND t.CompID='{0}' ", _WorkContext.CompID);
            string sql = string.Format(@"SELECT SUM(t.TotalMoney) AS sumTotalMoney,SUM(t.GiveMoney) AS sumGiveMoney,SUM(t.RealMoney) AS sumRealMoney  FROM tbl_topup_log t
LEFT JOIN tbl_member_card m ON t.MemID=m.Id
LEFT JOIN tbl_shop p ON p.Id=m.ShopID
LEFT JOIN tbl_user u ON u.Id=t.CreateUid
LEFT JOIN tbl_shop s ON s.Id=t.ShopID WHERE 1=1 and t.RevokeState=0 {0}; ", filter.ToString());

            // With no matching rows, SUM yields NULL; the Convert.ToDecimal calls below turn a
            // null string into 0.00.
            var Dto = _GarvetraLogDapperHelper.Instance.Single<SumTopupDto>(sql);

            // Each sum is reformatted to two decimals, the same as the list amounts.
            Dto.sumTotalMoney = Convert.ToDecimal(Dto.sumTotalMoney).ToString("#0.00");
            Dto.sumGiveMoney = Convert.ToDecimal(Dto.sumGiveMoney).ToString("#0.00");
            Dto.sumRealMoney = Convert.ToDecimal(Dto.sumRealMoney).ToString("#0.00");
            return Dto;
        }

        #endregion

        #region 导出储值充值
        /// <summary>
        /// Builds the full unpaged report SQL and stores it as a task through DoTaskLogService. The
        /// query is not run here; the result of Add is returned, and date is saved alongside the
        /// SQL.
        /// </summary>
        public ToResultJson ExportTopupReportList_Plan(TopupReportSearchDto inputDto, string date)
        {
            var filter = new StringBuilder();
            if (inputDto.STime > 0)
            {
                filter.AppendFormat(" AND t.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                filter.AppendFormat(" AND t.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                filter.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", SqlText(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SMoney))
            {
                filter.AppendFormat(" AND t.TotalMoney>='{0}' ", Convert.ToDecimal(inputDto.SMoney));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.EMoney))
            {
                filter.AppendFormat(" AND t.TotalMoney<='{0}' ", Convert.ToDecimal(inputDto.EMoney));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel))
            {
                filter.AppendFormat(" AND m.LevelID='{0}' ", SqlText(inputDto.MemLevel));
            }
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    filter.AppendFormat(" AND t.ShopId='{0}' ", SqlText(inputDto.ShopId));
                }
            }
            else
            {
                filter.AppendFormat(" AND t.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MemShopId))
            {
                filter.AppendFormat(" AND m.ShopId='{0}' ", SqlText(inputDto.MemShopId));
            }

            if (!string.IsNullOrWhiteSpace(inputDto.AccountType))
            {
                filter.AppendFormat(" AND t.AccountType='{0}' ", SqlText(inputDto.AccountType));
            }

            filter.AppendFormat(" AND t.CompID='{0}' ", _WorkContext.CompID);
            // No LIMIT is added, so the stored query covers every matching row.
            string sqlPagedFilter = string.Format(" ORDER BY t.CreateTime desc ");

            // Unlike the list query, each join here also matches on CompID, so joined names come
            // only from the same company.
            string sql = string.Format(@"SELECT t.Id,BillCode,m.CardID,m.CardName,t.TotalMoney,t.GiveMoney,t.RealMoney,u.UserName,s.ShopName,t.Remark,t.CreateTime,t.AccountType,p.ShopName MemShopName,m.IsDelete MemDelStatus  FROM tbl_topup_log t
LEFT JOIN tbl_member_card m ON t.MemID=m.Id and m.CompID=t.CompID
LEFT JOIN tbl_shop p ON p.Id=m.ShopID and p.CompID=t.CompID
LEFT JOIN tbl_user u ON u.Id=t.CreateUid and u.CompID=t.CompID
LEFT JOIN tbl_shop s ON s.Id=t.ShopID and s.CompID=t.CompID WHERE 1=1 and t.RevokeState=0 {0} {1}; ", filter.ToString(), sqlPagedFilter);


            // The SQL text goes into MainCloumns and date into ChildCloumns, with TaskType and
            // TaskState both 1. The report type comes from TaskUserTypeEnum.TopupReport.
            var taskService = new DoTaskLogService(this._WorkContext);
            return taskService.Add(new DoTaskLog()
            {
                MainCloumns = sql,
                ChildCloumns = date,
                TaskType = 1,
                TaskState = 1,
                TaskName = TaskReportTypeEnum.Type23.ConvertToDesc() + "导出",
                ReportType = (int)TaskUserTypeEnum.TopupReport,
            });
        }

        #endregion

        #region 充值统计报表

        /// <summary>
        /// Returns one page of recharge-count detail rows, one row per detail record rather than
        /// per order, and sets total from the found-row count.
        /// </summary>
        public List<RechargeCountReport> GetRechargeReportList(Int32 page, Int32 rows, out Int32 total, RechargeCountSearchReport inputDto)
        {
            total = 0;
            var filter = new StringBuilder();
            if (inputDto.STime > 0)
            {
                filter.AppendFormat(" AND r.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                filter.AppendFormat(" AND r.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                filter.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", SqlText(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                // Bill code matches the detail row exactly, while times and shop are checked on
                // the joined log row r.
                filter.AppendFormat(" AND d.BillCode='{0}' ", SqlText(inputDto.BillCode));
            }
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    filter.AppendFormat(" AND r.ShopId='{0}' ", SqlText(inputDto.ShopId));
                }
            }
            else
            {
                filter.AppendFormat(" AND r.ShopId='{0}' ", _WorkContext.ShopID);
            }

            // Company is checked on the detail table d.
            filter.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);

            // Ordering is by detail Id, newest first. Page 0 again maps to offset 0.
            string sqlPagedFilter = string.Format(" ORDER BY d.Id desc  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            // Because the WHERE clause tests r.RevokeState = 0, detail rows with no matching log
            // row drop out even though the join is a LEFT JOIN.
            string sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS d.BillCode,m.CardID,m.CardName,d.GoodsCode,d.GoodsName,d.Number,d.TotalMoney,d.CouponAmount,d.DiscountAmount,u.UserName,s.ShopName,r.Remark,r.CreateTime,r.Id,p.ShopName MemShopName,m.IsDelete MemDelStatus,d.IsLimit
FROM tbl_recharge_count_detail d
LEFT JOIN tbl_recharge_count_log r ON d.OrderID=r.Id
LEFT JOIN tbl_member_card m ON r.MemID=m.Id
LEFT JOIN tbl_shop p ON p.Id=m.ShopID
LEFT JOIN tbl_user u ON u.Id=r.CreateUid
LEFT JOIN tbl_shop s ON s.Id=r.ShopID  WHERE 1=1 and r.RevokeState=0 {0} {1};  SELECT FOUND_ROWS() as total;", filter.ToString(), sqlPagedFilter);

            // This report reads through _GarvetraDapperHelper, not the log helper used by the
            // top-up report.
            var Dto = _GarvetraDapperHelper.Instance.GetPaged<RechargeCountReport>(sql, out total, null);
            if (Dto != null && Dto.Count > 0)
            {
                foreach (var item in Dto)
                {
                    item.TotalMoney = Convert.ToDecimal(item.TotalMoney).ToString("#0.00");
                    // Number is formatted with two decimals like money, for example 3 becomes
                    // 3.00. CouponAmount and DiscountAmount are returned unformatted in the list.
                    item.Number = Convert.ToDecimal(item.Number).ToString("#0.00");

                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                }
            }

            return Dto;
        }


        /// <summary>
        /// Totals for the recharge-count report use the same filters as GetRechargeReportList, over
        /// all pages.
        /// </summary>
        public SumOrderGoodsDto GetSumRechargeInfo(RechargeCountSearchReport inputDto)
        {
            //计算钱的
            var filter = new StringBuilder();
            if (inputDto.STime > 0)
            {
                filter.AppendFormat(" AND r.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                filter.AppendFormat(" AND r.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                filter.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", SqlText(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                filter.AppendFormat(" AND d.BillCode='{0}' ", SqlText(inputDto.BillCode));
            }
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    filter.AppendFormat(" AND r.ShopId='{0}' ", SqlText(inputDto.ShopId));
                }
            }
            else
            {
                filter.AppendFormat(" AND r.ShopId='{0}' ", _WorkContext.ShopID);
            }
            // Filters here must match GetRechargeReportList clause for clause, so the totals line
            // up with the listed detail rows.
            filter.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);

            string sql = string.Format(@"SELECT SUM(d.Number) AS sumNumber,SUM(d.TotalMoney) as sumTotalMoney,SUM(d.CouponAmount) as sumCouponAmount,SUM(d.DiscountAmount) as sumDiscountAmount
FROM tbl_recharge_count_detail d
LEFT JOIN tbl_recharge_count_log r ON d.OrderID=r.Id
LEFT JOIN tbl_member_card m ON r.MemID=m.Id
LEFT JOIN tbl_shop p ON p.Id=m.ShopID
LEFT JOIN tbl_user u ON u.Id=r.CreateUid
LEFT JOIN tbl_shop s ON s.Id=r.ShopID  WHERE 1=1 and r.RevokeState=0 {0}; ", filter.ToString());

            // A single row with four SUM columns is read. With no matches, every sum is NULL and
            // becomes 0.00 below.
            var Dto = _GarvetraDapperHelper.Instance.Single<SumOrderGoodsDto>(sql);

            // All four totals, including the quantity sumNumber, are formatted with two decimals.
            Dto.sumTotalMoney = Convert.ToDecimal(Dto.sumTotalMoney).ToString("#0.00");
            Dto.sumCouponAmount = Convert.ToDecimal(Dto.sumCouponAmount).ToString("#0.00");
            Dto.sumDiscountAmount = Convert.ToDecimal(Dto.sumDiscountAmount).ToString("#0.00");
            Dto.sumNumber = Convert.ToDecimal(Dto.sumNumber).ToString("#0.00");

            return Dto;
        }
        #endregion

        #endregion


    }
}
