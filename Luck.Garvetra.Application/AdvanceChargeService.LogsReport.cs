/*
 * Reads advance-charge change records for one company as a page with readable payment names,
 * totals their payment, refund and settlement amounts under the same filters, and queues an export
 * of them. Each of the three public methods first narrows inputDto to the current shop when the
 * context's MShopID and ShopID differ. It then builds a MySQL WHERE fragment from the DTO fields
 * over the log table joined to member cards and shops, always restricted by the context's CompID.
 * The list method runs a paged query and fills name fields from GetPayList, with a fixed table as
 * fallback; the sum method runs one aggregate query and formats it; the export method runs nothing
 * and stores the SQL in a pending task. The filter blocks are written out separately in each
 * method, so editing one without the others makes list, totals and export disagree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.Core;

using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Utility;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    public partial class AdvanceChargeService : ServiceBase
    {
        /// <summary>
        /// 获取预存款变更记录-App
        /// </summary>
        public List<AdvanceChargeLogListDto> GetAdvanceChargeLogsRepost(int page, int rows, AdvanceChargeLogsReportDto inputDto, out int total)
        {
            // When the context's MShopID differs from its ShopID, the caller's own shop replaces
            // any ShopID the request asked for, so results cannot reach another shop. When the two
            // are equal, the requested ShopID is used as given, and an empty one leaves all shops
            // of the company. The assignment changes the caller's inputDto object, so the caller
            // sees the overwritten ShopID afterwards.
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                inputDto.ShopID = _WorkContext.ShopID;
            }

            // Each filter below appends its own leading " and ...", so the fragment can be placed
            // straight after "g.CompID=..." with no extra joining logic. An empty fragment means
            // only the company filter applies.
            string strWhere = string.Empty;

            // String values are passed through MySqlHelper.EscapeString before being wrapped in
            // single quotes, and each one is compared for exact equality.
            if (!string.IsNullOrEmpty(inputDto.ShopID))
            {
                strWhere += " and g.ShopID = '" + MySqlHelper.EscapeString(inputDto.ShopID) + "'";
            }

            if (!string.IsNullOrEmpty(inputDto.PaymentCode))
            {
                strWhere += " and g.PaymentCode = '" + MySqlHelper.EscapeString(inputDto.PaymentCode) + "'";
            }

            // Only a positive Status adds a filter, so 0 or a negative value means any status. The
            // integer is appended directly with no quoting.
            if (inputDto.Status > 0)
            {
                strWhere += " and g.Status =" + inputDto.Status;
            }

            if (!string.IsNullOrEmpty(inputDto.ReservationBillCode))
            {
                strWhere += " and g.ReservationBillCode = '" + MySqlHelper.EscapeString(inputDto.ReservationBillCode) + "'";
            }

            if (!string.IsNullOrEmpty(inputDto.BillCode))
            {
                strWhere += " and g.BillCode = '" + MySqlHelper.EscapeString(inputDto.BillCode) + "'";
            }

            // CreateTime is compared against plain numbers, so both bounds are appended unquoted.
            // Only a positive converted value adds a bound, and both bounds are inclusive: min 100
            // and max 200 keep rows with CreateTime from 100 through 200.
            if (inputDto.OptMinTime.ToLongValue() > 0)
            {
                strWhere += " and g.CreateTime >= " + inputDto.OptMinTime.ToLongValue();
            }

            if (inputDto.OptMaxTime.ToLongValue() > 0)
            {
                strWhere += " and g.CreateTime <=" + inputDto.OptMaxTime.ToLongValue();
            }

            // One search value is matched against card ID, mobile number and card name at once.
            // The parentheses keep the ORs grouped, so they do not undo the AND filters around
            // them. These columns come from the left-joined member card table.
            if (!string.IsNullOrEmpty(inputDto.CardCode))
            {
                strWhere += " and (m.CardID='" + MySqlHelper.EscapeString(inputDto.CardCode) + "' or m.Mobile='" + MySqlHelper.EscapeString(inputDto.CardCode) + "' or m.CardName='" + MySqlHelper.EscapeString(inputDto.CardCode) + "')";
            }

            total = 0;
            // Page numbers start at 1, and page 0 is treated like page 1. For example, page 3 with
            // 20 rows gives LIMIT 40, 20. SQL_CALC_FOUND_ROWS in the SELECT plus the trailing
            // SELECT FOUND_ROWS() makes MySQL report how many rows matched without the LIMIT,
            // which is the count intended for total.
            string strOrder = string.Format(" ORDER BY g.CreateTime desc LIMIT {0}, {1}; SELECT FOUND_ROWS() as total;  ", page == 0 ? 0 : (page - 1) * rows, rows);

            StringBuilder sbSelect = new StringBuilder();
            // The column list is the same as the export query's, so both produce records with the
            // same fields.
            sbSelect.Append(@" SELECT SQL_CALC_FOUND_ROWS g.Id,g.BillCode,g.ReservationBillCode,g.MemID,m.CardID,m.CardName,g.PaymentCode,g.PaymentAmount,g.PaymentCreateTime,g.RefundAmount,g.RefundCode,g.RefundCreateTime,g.SettlementAmount,g.SettlementCode,g.SettlementCreateTime,g.CreateTime,g.Status,p.ShopName,g.ChangeType,g.PayContent,g.DeletePaymentCode,g.CancelPaymentCode ");
            sbSelect.Append(@" from tbl_advancechargelog g left join tbl_member_card m on m.Id=g.MemID left join tbl_shop p on p.Id=g.ShopID ");
            // Order matters here: CompID, then the filters, then ORDER BY/LIMIT and the FOUND_ROWS
            // statement. ORDER BY and LIMIT must follow the complete WHERE clause. Newest records
            // come first.
            sbSelect.AppendFormat(" where g.CompID={0}{1}{2} ", _WorkContext.CompID, strWhere, strOrder);


            // The query runs against the read connection string from the work context.
            var dbRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);

            // total is passed to GetPaged as an out argument, so whatever value GetPaged assigns
            // replaces the 0 set above.
            var lstAdvanceChargeLog = dbRepository.GetPaged<AdvanceChargeLogListDto>(sbSelect.ToString(), out total);

            // A null or empty result returns a new empty list, never null, and skips fetching the
            // payment list.
            if (lstAdvanceChargeLog == null || !lstAdvanceChargeLog.Any())
            {
                return new List<AdvanceChargeLogListDto>();
            }



            //结果返回后，名称处理
            var list = new List<PaymentTypeDto>();
            // GetPayList().data is read through dynamic, so its list member is resolved only at
            // run time. If data lacks a list member of a compatible type, a runtime binder
            // exception is thrown here rather than a compile error.
            list = ((dynamic)GetPayList().data).list;

            foreach (var item in lstAdvanceChargeLog)
            {
                // A ChangeType of 1 gives all five name fields the same fixed label, whatever
                // codes the row holds. Every other ChangeType resolves each non-empty code
                // separately in the five blocks below.
                if (item.ChangeType == 1)
                {
                    item.PaymentCodeName = "计次账户";
                    item.RefundCodeName = "计次账户";
                    item.SettlementCodeName = "计次账户";
                    item.CancelPaymentCodeName = "计次账户";
                    item.DeletePaymentCodeName = "计次账户";
                }
                else
                {
                    //1.消费支出

                    if (!string.IsNullOrEmpty(item.PaymentCode))
                    {
                        // SingleOrDefault throws InvalidOperationException if the payment list
                        // contains the same PaymentCode twice, so codes in that list must be
                        // unique. A configured name from the list takes priority over the fixed
                        // table.
                        var objPaymentCode = list.SingleOrDefault(p => p.PaymentCode == item.PaymentCode);
                        if (objPaymentCode != null)
                        {
                            item.PaymentCodeName = objPaymentCode.PaymentName;
                        }
                        else  //兼容旧数据
                        {
                            // Codes missing from the payment list fall back to this fixed
                            // code-to-name table. A code that is in neither leaves PaymentCodeName
                            // unchanged. The same table is repeated in the four blocks below, so
                            // an added code must be added to all five.
                            switch (item.PaymentCode)
                            {
                                case "001":
                                    item.PaymentCodeName = "现金";
                                    break;
                                case "002":
                                    item.PaymentCodeName = "余额";
                                    break;
                                case "003":
                                    item.PaymentCodeName = "积分";
                                    break;
                                case "004":
                                    item.PaymentCodeName = "银行卡";
                                    break;
                                case "006":
                                    item.PaymentCodeName = "汽油账户";
                                    break;
                                case "007":
                                    item.PaymentCodeName = "柴油账户";
                                    break;
                                case "008":
                                    item.PaymentCodeName = "天然气账户";
                                    break;
                                case "021":
                                    item.PaymentCodeName = "花呗分期";
                                    break;
                                case "010":
                                    item.PaymentCodeName = "微信";
                                    break;
                                case "011":
                                    item.PaymentCodeName = "赠送账户";
                                    break;
                                case "020":
                                    item.PaymentCodeName = "支付宝";
                                    break;
                                case "200":
                                    item.PaymentCodeName = "数字人民币";
                                    break;
                                case "300":
                                    item.PaymentCodeName = "一卡通";
                                    break;
                            }
                        }
                    }
                    //2.撤单支出
                    if (!string.IsNullOrEmpty(item.RefundCode))
                    {
                        // The refund code goes through the same lookup: the payment list first,
                        // then the fixed table. It has the same duplicate rule and leaves the name
                        // unset when nothing matches.
                        var objPaymentCode = list.SingleOrDefault(p => p.PaymentCode == item.RefundCode);
                        if (objPaymentCode != null)
                        {
                            item.RefundCodeName = objPaymentCode.PaymentName;
                        }
                        else  //兼容旧数据
                        {
                            switch (item.RefundCode)
                            {
                                case "001":
                                    item.RefundCodeName = "现金";
                                    break;
                                case "002":
                                    item.RefundCodeName = "余额";
                                    break;
                                case "003":
                                    item.RefundCodeName = "积分";
                                    break;
                                case "004":
                                    item.RefundCodeName = "银行卡";
                                    break;
                                case "006":
                                    item.RefundCodeName = "汽油账户";
                                    break;
                                case "007":
                                    item.RefundCodeName = "柴油账户";
                                    break;
                                case "008":
                                    item.RefundCodeName = "天然气账户";
                                    break;
                                case "021":
                                    item.RefundCodeName = "花呗分期";
                                    break;
                                case "010":
                                    item.RefundCodeName = "微信";
                                    break;
                                case "011":
                                    item.RefundCodeName = "赠送账户";
                                    break;
                                case "020":
                                    item.RefundCodeName = "支付宝";
                                    break;
                                case "200":
                                    item.RefundCodeName = "数字人民币";
                                    break;
                                case "300":
                                    item.RefundCodeName = "一卡通";
                                    break;
                            }
                        }
                    }
                    //3.消费、撤单退现金
                    if (!string.IsNullOrEmpty(item.SettlementCode))
                    {
                        // The settlement code is resolved the same way into SettlementCodeName.
                        var objPaymentCode = list.SingleOrDefault(p => p.PaymentCode == item.SettlementCode);
                        if (objPaymentCode != null)
                        {
                            item.SettlementCodeName = objPaymentCode.PaymentName;
                        }
                        else  //兼容旧数据
                        {
                            switch (item.SettlementCode)
                            {
                                case "001":
                                    item.SettlementCodeName = "现金";
                                    break;
                                case "002":
                                    item.SettlementCodeName = "余额";
                                    break;
                                case "003":
                                    item.SettlementCodeName = "积分";
                                    break;
                                case "004":
                                    item.SettlementCodeName = "银行卡";
                                    break;
                                case "006":
                                    item.SettlementCodeName = "汽油账户";
                                    break;
                                case "007":
                                    item.SettlementCodeName = "柴油账户";
                                    break;
                                case "008":
                                    item.SettlementCodeName = "天然气账户";
                                    break;
                                case "021":
                                    item.SettlementCodeName = "花呗分期";
                                    break;
                                case "010":
                                    item.SettlementCodeName = "微信";
                                    break;
                                case "011":
                                    item.SettlementCodeName = "赠送账户";
                                    break;
                                case "020":
                                    item.SettlementCodeName = "支付宝";
                                    break;
                                case "200":
                                    item.SettlementCodeName = "数字人民币";
                                    break;
                                case "300":
                                    item.SettlementCodeName = "一卡通";
                                    break;
                            }
                        }
                    }

                    //3.撤单支出
                    if (!string.IsNullOrEmpty(item.CancelPaymentCode))
                    {
                        // The cancel payment code is resolved the same way into
                        // CancelPaymentCodeName.
                        var objPaymentCode = list.SingleOrDefault(p => p.PaymentCode == item.CancelPaymentCode);
                        if (objPaymentCode != null)
                        {
                            item.CancelPaymentCodeName = objPaymentCode.PaymentName;
                        }
                        else  //兼容旧数据
                        {
                            switch (item.CancelPaymentCode)
                            {
                                case "001":
                                    item.CancelPaymentCodeName = "现金";
                                    break;
                                case "002":
                                    item.CancelPaymentCodeName = "余额";
                                    break;
                                case "003":
                                    item.CancelPaymentCodeName = "积分";
                                    break;
                                case "004":
                                    item.CancelPaymentCodeName = "银行卡";
                                    break;
                                case "006":
                                    item.CancelPaymentCodeName = "汽油账户";
                                    break;
                                case "007":
                                    item.CancelPaymentCodeName = "柴油账户";
                                    break;
                                case "008":
                                    item.CancelPaymentCodeName = "天然气账户";
                                    break;
                                case "021":
                                    item.CancelPaymentCodeName = "花呗分期";
                                    break;
                                case "010":
                                    item.CancelPaymentCodeName = "微信";
                                    break;
                                case "011":
                                    item.CancelPaymentCodeName = "赠送账户";
                                    break;
                                case "020":
                                    item.CancelPaymentCodeName = "支付宝";
                                    break;
                                case "200":
                                    item.CancelPaymentCodeName = "数字人民币";
                                    break;
                                case "300":
                                    item.CancelPaymentCodeName = "一卡通";
                                    break;
                            }
                        }
                    }

                    //撤销单据支出类型
                    if (!string.IsNullOrEmpty(item.DeletePaymentCode))
                    {
                        // The delete payment code is resolved the same way into
                        // DeletePaymentCodeName.
                        var objPaymentCode = list.SingleOrDefault(p => p.PaymentCode == item.DeletePaymentCode);
                        if (objPaymentCode != null)
                        {
                            item.DeletePaymentCodeName = objPaymentCode.PaymentName;
                        }
                        else  //兼容旧数据
                        {
                            switch (item.DeletePaymentCode)
                            {
                                case "001":
                                    item.DeletePaymentCodeName = "现金";
                                    break;
                                case "002":
                                    item.DeletePaymentCodeName = "余额";
                                    break;
                                case "003":
                                    item.DeletePaymentCodeName = "积分";
                                    break;
                                case "004":
                                    item.DeletePaymentCodeName = "银行卡";
                                    break;
                                case "006":
                                    item.DeletePaymentCodeName = "汽油账户";
                                    break;
                                case "007":
                                    item.DeletePaymentCodeName = "柴油账户";
                                    break;
                                case "008":
                                    item.DeletePaymentCodeName = "天然气账户";
                                    break;
                                case "021":
                                    item.DeletePaymentCodeName = "花呗分期";
                                    break;
                                case "010":
                                    item.DeletePaymentCodeName = "微信";
                                    break;
                                case "011":
                                    item.DeletePaymentCodeName = "赠送账户";
                                    break;
                                case "020":
                                    item.DeletePaymentCodeName = "支付宝";
                                    break;
                                case "200":
                                    item.DeletePaymentCodeName = "数字人民币";
                                    break;
                                case "300":
                                    item.DeletePaymentCodeName = "一卡通";
                                    break;
                            }
                        }
                    }
                }
            }

            // The returned list is the same list the repository produced, with its name fields
            // filled in place.
            return lstAdvanceChargeLog;
        }


        /// <summary>
        /// 获取预存款变更统计信息-App
        /// </summary>
        public SumAdvanceChargeLogDto SumAdvanceChargeLog(AdvanceChargeLogsReportDto inputDto)
        {
            // The shop narrowing and the filters below match the list method exactly, so the
            // totals cover the same rows as the paged list. Because no LIMIT is added, they cover
            // every matching row, not just one page.
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                inputDto.ShopID = _WorkContext.ShopID;
            } 

            string strWhere = string.Empty;

            if (!string.IsNullOrEmpty(inputDto.ShopID))
            {
                strWhere += " and g.ShopID = '" + MySqlHelper.EscapeString(inputDto.ShopID) + "'";
            }

            if (!string.IsNullOrEmpty(inputDto.PaymentCode))
            {
                strWhere += " and g.PaymentCode = '" + MySqlHelper.EscapeString(inputDto.PaymentCode) + "'";
            }

            if (inputDto.Status > 0)
            {
                strWhere += " and g.Status =" + inputDto.Status;
            }

            if (!string.IsNullOrEmpty(inputDto.ReservationBillCode))
            {
                strWhere += " and g.ReservationBillCode = '" + MySqlHelper.EscapeString(inputDto.ReservationBillCode) + "'";
            }

            if (!string.IsNullOrEmpty(inputDto.BillCode))
            {
                strWhere += " and g.BillCode = '" + MySqlHelper.EscapeString(inputDto.BillCode) + "'";
            }

            if (inputDto.OptMinTime.ToLongValue() > 0)
            {
                strWhere += " and g.CreateTime >= " + inputDto.OptMinTime.ToLongValue();
            }

            if (inputDto.OptMaxTime.ToLongValue() > 0)
            {
                strWhere += " and g.CreateTime <=" + inputDto.OptMaxTime.ToLongValue();
            }


            if (!string.IsNullOrEmpty(inputDto.CardCode))
            {
                strWhere += " and (m.CardID='" + MySqlHelper.EscapeString(inputDto.CardCode) + "' or m.Mobile='" + MySqlHelper.EscapeString(inputDto.CardCode) + "' or m.CardName='" + MySqlHelper.EscapeString(inputDto.CardCode) + "')";
            }


            // This query has no GROUP BY, so MySQL returns exactly one row even when nothing
            // matches. In that case each SUM is NULL.
            StringBuilder sbSelect = new StringBuilder();
            sbSelect.Append(@" SELECT SUM(g.PaymentAmount) AS sumPaymentAmount,SUM(g.RefundAmount) AS sumRefundAmount,SUM(g.SettlementAmount) AS sumSettlementAmount");
            sbSelect.Append(@" from tbl_advancechargelog g left join tbl_member_card m on m.Id=g.MemID left join tbl_shop p on p.Id=g.ShopID ");
            // The fragment follows the company filter with nothing after it, because an aggregate
            // query needs no ordering or paging.
            sbSelect.AppendFormat(" where g.CompID={0}{1}", _WorkContext.CompID, strWhere);

            var dbRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);

            // The three sum values are read into string fields, as the formatting below shows.
            var dataTable = dbRepository.Single<SumAdvanceChargeLogDto>(sbSelect.ToString());

            // Convert.ToDecimal turns a null string (an empty SUM) into 0, which gives "0.00". A
            // value of 1234.5 becomes "1234.50". The "#0.00" format always keeps two decimals and
            // at least one integer digit. The string is parsed with the current culture.
            dataTable.sumPaymentAmount = Convert.ToDecimal(dataTable.sumPaymentAmount).ToString("#0.00");
            dataTable.sumRefundAmount = Convert.ToDecimal(dataTable.sumRefundAmount).ToString("#0.00");
            dataTable.sumSettlementAmount = Convert.ToDecimal(dataTable.sumSettlementAmount).ToString("#0.00");

            return dataTable;
        }



        /// <summary>
        /// 导出预存款变更记录
        /// </summary>
        public ToResultJson ExportAdvanceChargeLogsRepost_Plan(AdvanceChargeLogsReportDto inputDto, string date)
        {
            // The shop narrowing and filters are the same as in the list and sum methods, so the
            // export selects the same rows as the list, but without paging.
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                inputDto.ShopID = _WorkContext.ShopID;
            }

            string strWhere = string.Empty;

            if (!string.IsNullOrEmpty(inputDto.ShopID))
            {
                strWhere += " and g.ShopID = '" + MySqlHelper.EscapeString(inputDto.ShopID) + "'";
            }

            if (!string.IsNullOrEmpty(inputDto.PaymentCode))
            {
                strWhere += " and g.PaymentCode = '" + MySqlHelper.EscapeString(inputDto.PaymentCode) + "'";
            }

            if (inputDto.Status > 0)
            {
                strWhere += " and g.Status =" + inputDto.Status;
            }

            if (!string.IsNullOrEmpty(inputDto.ReservationBillCode))
            {
                strWhere += " and g.ReservationBillCode = '" + MySqlHelper.EscapeString(inputDto.ReservationBillCode) + "'";
            }

            if (!string.IsNullOrEmpty(inputDto.BillCode))
            {
                strWhere += " and g.BillCode = '" + MySqlHelper.EscapeString(inputDto.BillCode) + "'";
            }

            if (inputDto.OptMinTime.ToLongValue() > 0)
            {
                strWhere += " and g.CreateTime >= " + inputDto.OptMinTime.ToLongValue();
            }

            if (inputDto.OptMaxTime.ToLongValue() > 0)
            {
                strWhere += " and g.CreateTime <=" + inputDto.OptMaxTime.ToLongValue();
            }


            if (!string.IsNullOrEmpty(inputDto.CardCode))
            {
                strWhere += " and (m.CardID='" + MySqlHelper.EscapeString(inputDto.CardCode) + "' or m.Mobile='" + MySqlHelper.EscapeString(inputDto.CardCode) + "' or m.CardName='" + MySqlHelper.EscapeString(inputDto.CardCode) + "')";
            }

            // The column list matches the paged query without SQL_CALC_FOUND_ROWS. The export
            // therefore carries raw payment codes only; none of the name resolution done in the
            // list method happens here.
            StringBuilder sbSelect = new StringBuilder();
            sbSelect.Append(@" select g.Id,g.BillCode,g.ReservationBillCode,g.MemID,m.CardID,m.CardName,g.PaymentCode,g.PaymentAmount,g.PaymentCreateTime,g.RefundAmount,g.RefundCode,g.RefundCreateTime,g.SettlementAmount,g.SettlementCode,g.SettlementCreateTime,g.CreateTime,g.Status,p.ShopName,g.ChangeType,g.PayContent,g.DeletePaymentCode,g.CancelPaymentCode ");
            sbSelect.Append(@" from tbl_advancechargelog g left join tbl_member_card m on m.Id=g.MemID left join tbl_shop p on p.Id=g.ShopID ");
            // The order here is ascending by CreateTime, the reverse of the paged list. There is
            // no LIMIT, so every matching row is included.
            sbSelect.AppendFormat(" where g.CompID={0}{1} order by g.CreateTime", _WorkContext.CompID, strWhere);
            string sql = sbSelect.ToString();
          

            // The query is not run here. Its full text is stored in MainCloumns and the date
            // argument in ChildCloumns of a task marked as an export in Pending state. The task
            // name is the description of report type Type53 followed by the word for export, and
            // ReportType records the same enum value.
            var taskModel = new Luck.Garvetra.Domain.Entities.DoTaskLog
            {
                MainCloumns = sql,
                ChildCloumns = date,
                TaskType = (int)DoTaskType.Export,
                TaskState = (int)DoTaskLogState.Pending,
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.Type53) + "导出",
                ReportType = (int)TaskReportTypeEnum.Type53
            };
            // The result returned to the caller is whatever DoTaskLogService.Add returns for the
            // new task, built with the same work context.
            return new DoTaskLogService(_WorkContext).Add(taskModel);

        }
    }
}
