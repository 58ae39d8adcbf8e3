/*
 * Builds one daily consumption summary for the current company over the CreateTime window from _ST
 * to _ET, optionally narrowed by shop and creator. It filters order logs, sums their amounts and
 * discounts, and counts walk-in and member customers. It then groups matching payment rows by
 * payment code. For searchType 0 or 2 it also appends voucher redemption totals read through a raw
 * SQL query. Inputs that match nothing leave the DTO fields at their defaults.
 */
using Luck.Common.Utility;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using Luck.Common.Pay;
using Luck.Weixin.Application;
using Luck.TuyaIoT;
using System.Runtime.Remoting.Messaging;
using Luck.Common.Redis;
using Luck.Server.Application;
using Newtonsoft.Json;
using StackExchange.Redis;
using MySql.Data;
using System.Drawing.Printing;
using Luck.Common.Core;

namespace Luck.Garvetra.Application
{
    public partial class DataStatisticsService: ServiceBase
    {




        /// <summary>
        /// payments maps payment codes to display names. searchType 1 keeps only type-10 orders, 2
        /// drops type 10 along with the usual excluded types, and any other value only drops the
        /// usual ones.
        /// </summary>
        private DailyConsumeStatisticsDto GetDailyConsumeStatisticsByDate(long _ST, long _ET,
            string shopId, string userId,Dictionary<string,string> payments,int searchType=0)
        {
            DailyConsumeStatisticsDto kzjz = new DailyConsumeStatisticsDto();
            // Looks up the member card with CardID "0000" for this company. Its Id is used below
            // to tell walk-in orders apart from orders by real members.
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0&&p.CompID == this._WorkContext.CompID, true);
            var _efwhere = new List<Expression<Func<OrderLog, bool>>>();
            _efwhere.Add(p => p.CompID == this._WorkContext.CompID);
            _efwhere.Add(p => p.IsResting == 1);
            if (searchType==1)
            {
                _efwhere.Add(p => p.OrderType == 10);
            }else if (searchType == 2)
            {
                _efwhere.Add(p => p.OrderType != 6 && p.OrderType != 3 && p.OrderType != 8 && p.OrderType != 13 &&
                                  p.OrderType != 10);
            }
            else
            {
                _efwhere.Add(p => p.OrderType != 6 && p.OrderType != 3 && p.OrderType != 8 && p.OrderType != 13);
            }

            // Both ends of the time window are inclusive.
            _efwhere.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            if (!String.IsNullOrEmpty(shopId))
            {
                _efwhere.Add(p => p.ShopID == shopId);
            }

            if (!String.IsNullOrEmpty(userId))
            {
                _efwhere.Add(p => p.CreateUid == userId);
            }

            var orders = _OrderLogRepository.Get(_efwhere, null, true);
            if (orders.Any())
            {
                // These two figures cover every matched order, including revoked ones.
                kzjz.ConsumeCount = orders.Count();
                kzjz.PostageTotalAmount = orders.Sum(p => p.Postage);
                // Type-3 orders in the same window are loaded only for their SourceBillCode
                // values. Matched orders whose BillCode appears in that list are excluded from the
                // second discount breakdown.
                var retorders = _OrderLogRepository.Get(p =>
                    p.CompID == this._WorkContext.CompID && p.OrderType == 3 && p.CreateTime >= _ST &&
                    p.CreateTime <= _ET, null, true);
                var returnOrderIds = retorders.Select(p => p.SourceBillCode).ToArray();
                kzjz.PreferentialDetail = new PreferentialData()
                {
                    ActivityAmount = orders.Sum(p => p.ActivityAmount),
                    SingleAmount = orders.Sum(p => p.SingleAmount),
                    ZeroAmount = orders.Sum(p => p.ZeroAmount),
                    CouponAmount = orders.Sum(p => p.CouponAmount),
                    DiscountAmount = orders.Sum(p => p.TotalMoney) - orders.Sum(p => p.DiscountMoney)
                };
                // Net consumption is the DiscountMoney total minus the four discount totals. For
                // example, 500 - 20 activity - 10 single - 1 zero - 30 coupon gives 439.
                kzjz.ConsumeTotalAmount = orders.Sum(p => p.DiscountMoney);
                kzjz.ConsumeTotalAmount -= kzjz.PreferentialDetail.ActivityAmount;
                kzjz.ConsumeTotalAmount -= kzjz.PreferentialDetail.SingleAmount;
                kzjz.ConsumeTotalAmount -= kzjz.PreferentialDetail.ZeroAmount;
                kzjz.ConsumeTotalAmount -= kzjz.PreferentialDetail.CouponAmount;
                // Replaces the breakdown with one limited to non-revoked orders that no type-3
                // order references. The reported discount figures can therefore be smaller than
                // the ones subtracted above.
                kzjz.PreferentialDetail = new PreferentialData()
                {
                    ActivityAmount = orders.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode))
                        .Sum(p => p.ActivityAmount),
                    SingleAmount = orders.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode))
                        .Sum(p => p.SingleAmount),
                    ZeroAmount = orders.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode))
                        .Sum(p => p.ZeroAmount),
                    CouponAmount = orders.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode))
                        .Sum(p => p.CouponAmount),
                    DiscountAmount = orders.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode))
                                         .Sum(p => p.TotalMoney) -
                                     orders.Where(p => p.RevokeState == 0 && !returnOrderIds.Contains(p.BillCode))
                                         .Sum(p => p.DiscountMoney)
                };
                // The Any guards leave a count at its default when no order of that kind exists.
                if (orders.Any(p => p.MemID == sanke.Id))
                {
                    // Counts walk-in orders, not distinct customers.
                    kzjz.SankeConsumeNum = orders.Where(p => p.MemID == sanke.Id && p.RevokeState == 0).Count();
                }

                if (orders.Any(p => p.MemID != sanke.Id))
                {
                    // Counts distinct member IDs among non-revoked orders, so one member with
                    // three orders counts once.
                    kzjz.MemberConsumeNum = orders.Where(p => p.MemID != sanke.Id && p.RevokeState == 0)
                        .GroupBy(p => p.MemID).Select(p => p.Key).Count();
                }

                var orderIds = orders.Select(p => p.Id).ToList();
                // The Contains check comes first so that ConsumeDetail stays null when there are
                // no matching payment rows.
                if (_OrderPaymentRepository.Contains(p =>
                        p.CompID == this._WorkContext.CompID && p.OrderStatus == 0 &&
                        p.OrderType != 11 && p.OrderType != 12 && orderIds.Contains(p.OrderID)))
                {
                    var orderpayments = _OrderPaymentRepository.Get(p =>
                        p.CompID == this._WorkContext.CompID && p.OrderStatus == 0 &&
                        p.OrderType != 11 && p.OrderType != 12 && orderIds.Contains(p.OrderID), null, true);
                    // One entry per payment code, summing PayAmount. A code missing from payments
                    // gets an empty name rather than throwing.
                    kzjz.ConsumeDetail = orderpayments.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail()
                    {
                        code = p.Key,
                        name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "",
                        amount = p.Sum(o => o.PayAmount)
                    }).ToList();
                }
            }

            // The voucher totals are added only for searchType 0 or 2.
            if (searchType == 0 || searchType == 2)
            {
                string Exec_sql = "";
                // CompID fills {0} twice, once unquoted and once quoted. The user and shop clauses
                // are appended only when non-blank, with each value passed through
                // MySqlHelper.EscapeString.
                Exec_sql = string.Format(
                    "SELECT p.* FROM tbl_group_buy_vouchers_detail p INNER JOIN tbl_order_log d ON d.Id = p.order_id WHERE d.CompID={0} and p.check_status=0 and p.compId='{0}' and p.order_id != '' and p.order_id is not null and p.create_time >= {1} and p.create_time <={2} {3} {4}",
                    _WorkContext.CompID, _ST, _ET,
                    string.IsNullOrWhiteSpace(userId) ? "" : "and p.create_uid ='" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(userId) + "'",
                    string.IsNullOrWhiteSpace(shopId) ? "" : "and p.shop_id ='" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(shopId) + "'");
                var detail = _GarvetraDapperHelper.Instance.Get<GroupBuyVouchersDetail>(Exec_sql);
                if (detail != null && detail.Any())
                {
                    // The list may still be null if the payment section found nothing, so it is
                    // created before the voucher entries are appended.
                    if (kzjz.ConsumeDetail == null)
                    {
                        kzjz.ConsumeDetail = new List<ConsumeDetail>();
                    }

                    // auth_plat values 1, 4 and 6 are merged into a single entry with code "1".
                    var detailmt = detail.Where(p => p.auth_plat == 1 || p.auth_plat == 4 || p.auth_plat == 6).ToList();
                    if (detailmt != null && detailmt.Any())
                    {
                        var mtdetail = new ConsumeDetail()
                        {
                            code = "1",
                            name = "美团券核销总额",
                            amount = detailmt.Sum(p => p.coupon_income)
                        };
                        // Each voucher entry is added only when it has at least one row, after any
                        // payment-code entries.
                        kzjz.ConsumeDetail.Add(mtdetail);
                    }

                    // auth_plat 3 becomes its own entry with code "3".
                    var detaildy = detail.Where(p => p.auth_plat == 3).ToList();
                    if (detaildy != null && detaildy.Any())
                    {
                        var dydetail = new ConsumeDetail()
                        {
                            code = "3",
                            name = "抖音券核销总额",
                            amount = detaildy.Sum(p => p.coupon_income)
                        };
                        kzjz.ConsumeDetail.Add(dydetail);
                    }
                }
            }

            // With no matching orders and no voucher rows, every field keeps its default value.
            return kzjz;
        }
    }
}
