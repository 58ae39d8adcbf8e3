using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Dapper;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// A sales order as the reports count it (as the oil sales report reads them): checked
        /// out, neither unpaid, cancelled nor refunded, and not revoked.
        /// </summary>
        private const string SettledOrder = " AND o.IsResting=1 AND o.Status NOT IN(0,5,7) AND o.RevokeState=0";

        /// <summary>
        /// The order types the sales reports list when no type is asked: every sale, but not the
        /// returns (3) and gift redemptions (6, 8), which have reports of their own, nor the
        /// refunds (13, 15): the types the boss assistant's goods figures leave out.
        /// </summary>
        private const string SalesOrderTypes = " AND o.OrderType NOT IN(3,6,8,13,15)";

        /// <summary>
        /// The WHERE conditions of a report with their values: run as parameters by the report
        /// pages, written into the text by the exports (an export task stores its SQL as text in
        /// tbl_do_task_log for the export worker to run).
        /// </summary>
        private sealed class ReportFilter
        {
            public readonly StringBuilder Where = new StringBuilder();
            public readonly DynamicParameters Args = new DynamicParameters();
            private readonly List<KeyValuePair<string, object>> _values = new List<KeyValuePair<string, object>>();

            public ReportFilter Add(string clause, string name = null, object value = null)
            {
                Where.Append(clause);
                if (name != null)
                {
                    Args.Add(name, value);
                    _values.Add(new KeyValuePair<string, object>(name, value));
                }
                return this;
            }

            /// <summary>A time range on a yyyyMMddHHmmss column; 0 or less means no bound.</summary>
            public ReportFilter Time(string column, long start, long end)
            {
                if (start > 0) Add(" AND " + column + ">=@STime", "STime", start);
                if (end > 0) Add(" AND " + column + "<=@ETime", "ETime", end);
                return this;
            }

            /// <summary>The member searched by card number, mobile or outer card number, or by a part of the name.</summary>
            public ReportFilter Member(string alias, string cardId)
            {
                if (!string.IsNullOrWhiteSpace(cardId))
                {
                    Add(string.Format(" AND ({0}.CardID=@CardId OR {0}.Mobile=@CardId OR {0}.OutCardID=@CardId OR {0}.CardName LIKE @CardName)", alias), "CardId", cardId.Trim());
                    Add("", "CardName", "%" + cardId.Trim() + "%");
                }
                return this;
            }

            /// <summary>Member (CustomerType "0") or walk-in ("0000" card) orders only, as the oil sales report filters them.</summary>
            public ReportFilter Customer(string customerType)
            {
                if (!string.IsNullOrEmpty(customerType))
                {
                    Add(customerType.Equals("0") ? " AND m.CardID<>'0000'" : " AND m.CardID='0000'");
                }
                return this;
            }

            /// <summary>Orders paid (in part) by the payment type.</summary>
            public ReportFilter Payment(string paymentCode)
            {
                if (!string.IsNullOrWhiteSpace(paymentCode))
                {
                    Add(" AND EXISTS(SELECT 1 FROM tbl_order_payment op WHERE op.CompID=o.CompID AND op.OrderID=o.Id AND op.PaymentCode=@PaymentCode)", "PaymentCode", paymentCode.Trim());
                }
                return this;
            }

            public string Inline(string sql)
            {
                foreach (var value in _values.OrderByDescending(p => p.Key.Length))
                {
                    sql = sql.Replace("@" + value.Key, Literal(value.Value));
                }
                return sql;
            }

            private static string Literal(object value)
            {
                if (value is string)
                {
                    return "'" + MySqlHelper.EscapeString((string)value) + "'";
                }
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A report's filter, held to the company; the head shop may name a shop (or see all), a
        /// branch is always held to its own shop.
        /// </summary>
        private ReportFilter NewReportFilter(string compColumn, string shopColumn, string shopId)
        {
            var filter = new ReportFilter().Add(" AND " + compColumn + "=@CompID", "CompID", _WorkContext.CompID);
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                filter.Add(" AND " + shopColumn + "=@ShopId", "ShopId", _WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(shopId))
            {
                filter.Add(" AND " + shopColumn + "=@ShopId", "ShopId", shopId.Trim());
            }
            return filter;
        }

        private static string PageClause(ReportFilter filter, int page, int rows)
        {
            filter.Args.Add("Skip", (page <= 0 ? 0 : page - 1) * rows);
            filter.Args.Add("Rows", rows);
            return " LIMIT @Skip,@Rows; SELECT FOUND_ROWS() total;";
        }

        /// <summary>An export task of the report: its SQL with the values written in, the period's label.</summary>
        private ToResultJson AddReportTask(ReportFilter filter, string sql, string date, int reportType, int isExportDetail = 0)
        {
            return new DoTaskLogService(_WorkContext).Add(new DoTaskLog
            {
                MainCloumns = filter.Inline(sql),
                ChildCloumns = date,
                TaskType = (int)DoTaskTypeEnum.导出,
                TaskState = (int)TaskStateEnum.待执行,
                IsExportDetail = isExportDetail,
                TaskName = ((TaskReportTypeEnum)reportType).ConvertToDesc() + "导出",
                ReportType = reportType
            });
        }

        private static string Money(object value)
        {
            return Convert.ToDecimal(value ?? 0m, CultureInfo.InvariantCulture).ToString("#0.00");
        }

        /// <summary>yyyyMMddHHmmss as yyyy-MM-dd HH:mm:ss (20240105093000 gives 2024-01-05 09:30:00).</summary>
        private static string ReportTime(string value)
        {
            return value != null && value.Length >= 14 ? value.Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":") : value;
        }

        private static string Minutes(int minutes)
        {
            return minutes < 60 ? minutes + "分钟" : minutes / 60 + "小时" + (minutes % 60 > 0 ? minutes % 60 + "分钟" : "");
        }

        private static readonly string[] DetailGoodsTypeNames = { "", "普通商品", "服务商品", "计时商品", "计次商品", "商品套餐", "油品" };

        private static string GoodsTypeName(string goodsType)
        {
            int type;
            return int.TryParse(goodsType, out type) && type > 0 && type < DetailGoodsTypeNames.Length ? DetailGoodsTypeNames[type] : goodsType;
        }

        private static string OrderTypeName(string orderType)
        {
            int type;
            return int.TryParse(orderType, out type) && Enum.IsDefined(typeof(OrderTypeEnum), type) ? ((OrderTypeEnum)type).ConvertToDesc() : orderType;
        }

        /// <summary>
        /// The payments of each order, as the reports show them: "name：￥amount" joined by "；",
        /// each under its payment type's name (deleted types included); nothing paid gives "".
        /// </summary>
        private Dictionary<string, string> ReportPayments(IEnumerable<string> orderIds)
        {
            var ids = orderIds.Where(p => !string.IsNullOrEmpty(p)).Distinct().ToList();
            var result = ids.ToDictionary(p => p, p => "");
            if (ids.Count == 0)
            {
                return result;
            }
            var names = ReportPaymentNames();
            var payments = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && ids.Contains(p.OrderID) && p.PayAmount > 0).OrderBy(p => p.CreateTime).ToList();
            foreach (var group in payments.GroupBy(p => p.OrderID))
            {
                result[group.Key] = string.Join("；", group.Select(p => PaymentName(names, p.PaymentCode) + "：￥" + p.PayAmount.ToString("#0.00")));
            }
            return result;
        }

        /// <summary>The names of the payment types: the built-in ones (Configs/SoftPaymentConfig.config), then the company's own, deleted ones included.</summary>
        private List<KeyValuePair<string, string>> ReportPaymentNames()
        {
            var names = ConfigureManager.PaymentConfig == null ? new List<KeyValuePair<string, string>>()
                : ConfigureManager.PaymentConfig.Payments.Select(p => new KeyValuePair<string, string>(p.code, p.name)).ToList();
            names.AddRange(new CustomPaymentTypeService(_WorkContext).GetAll(true).Select(p => new KeyValuePair<string, string>(p.PaymentCode, p.PaymentName)));
            return names;
        }

        private static string PaymentName(List<KeyValuePair<string, string>> names, string code)
        {
            return names.Where(p => p.Key == code).Select(p => p.Value).FirstOrDefault() ?? code;
        }
    }
}
