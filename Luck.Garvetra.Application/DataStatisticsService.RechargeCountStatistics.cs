/*
 * Builds statistics for count-based member recharge orders of the current company, one method for
 * orders created in a time window and one for orders voided in a window. Both filter
 * RechargeCountOrder records by company, time and an optional shop or user, then sum order
 * amounts. Each then loads the orders' OrderPayment rows of order type 12 and groups paid amounts
 * by payment code, naming codes through the passed payments dictionary. The created-orders method
 * reads payments with OrderStatus 0, the void method those with OrderStatus 1. When no order
 * matches, a newly constructed DTO is returned with none of its fields set.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using Luck.Garvetra.Data;
using Luck.Common.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Common.Extensions;
using Luck.Weixin.Application;
using Omu.ValueInjecter;
using Luck.TuyaIoT;
using Luck.Common.Couponsync;
using Luck.Server.Application;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class DataStatisticsService : ServiceBase
    {
        #region  会员充值统计

        /// <summary>
        /// _ST and _ET bound CreateTime inclusively on both ends. The shop and user filters are
        /// independent, so either, both or neither may apply.
        /// </summary>
        private DailyRechargeCountStatisticsDto GetDailyRechargeCountStatisticsByDate(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments)
        {
            var statistics = new DailyRechargeCountStatisticsDto();
            // Each condition goes into its own predicate, and the whole list is handed to the
            // repository in one query.
            var preds = new List<Expression<Func<RechargeCountOrder, bool>>>();
            preds.Add(p => p.CompID == this._WorkContext.CompID);
            preds.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            if (!string.IsNullOrEmpty(shopId)) preds.Add(p => p.ShopID == shopId);
            if (!string.IsNullOrEmpty(userId)) preds.Add(p => p.CreateUid == userId);
            var orders = _RechargeCountOrderRepository.Get(preds);

            if (orders.Any())
            {
                // Orders are counted regardless of RevokeState, so revoked orders created in the
                // window are included here.
                statistics.MemberRechargeCount = orders.Count();
                statistics.RechargeCountTotalAmount = orders.Sum(p => p.DiscountMoney);
                statistics.RechargeCountPreferentialDetail = new PreferentialData
                {
                    ActivityAmount = orders.Sum(p => p.ActivityAmount),
                    SingleAmount = orders.Sum(p => p.SingleAmount),
                    ZeroAmount = orders.Sum(p => p.ZeroAmount),
                    CouponAmount = orders.Sum(p => p.CouponAmount),
                    DiscountAmount = orders.Sum(p => p.TotalMoney) - orders.Sum(p => p.DiscountMoney)
                };
                //优惠统计修改，活动折扣需要单独的统计
                statistics.RechargeCountTotalAmount -= statistics.RechargeCountPreferentialDetail.ActivityAmount;
                // After the activity amount, the single, zero and coupon amounts are also removed,
                // all summed over every matched order. For example, a DiscountMoney sum of 100
                // with activity 10, single 5, zero 1 and coupon 4 leaves 80.
                statistics.RechargeCountTotalAmount -= statistics.RechargeCountPreferentialDetail.SingleAmount;
                statistics.RechargeCountTotalAmount -= statistics.RechargeCountPreferentialDetail.ZeroAmount;
                statistics.RechargeCountTotalAmount -= statistics.RechargeCountPreferentialDetail.CouponAmount;

                // The breakdown is rebuilt from orders with RevokeState 0 only, so the reported
                // parts can differ from the amounts subtracted above. DiscountAmount is TotalMoney
                // minus DiscountMoney for those orders, e.g. 120 minus 100 gives 20.
                statistics.RechargeCountPreferentialDetail = new PreferentialData
                {
                    ActivityAmount = orders.Where(p => p.RevokeState == 0).Sum(p => p.ActivityAmount),
                    SingleAmount = orders.Where(p => p.RevokeState == 0).Sum(p => p.SingleAmount),
                    ZeroAmount = orders.Where(p => p.RevokeState == 0).Sum(p => p.ZeroAmount),
                    CouponAmount = orders.Where(p => p.RevokeState == 0).Sum(p => p.CouponAmount),
                    DiscountAmount = orders.Where(p => p.RevokeState == 0).Sum(p => p.TotalMoney) - orders.Where(p => p.RevokeState == 0).Sum(p => p.DiscountMoney)
                };
                var details = new List<OrderPayment>();
                var orderIds = orders.Select(p => p.Id).ToList();
                // When no payment row matches, RechargeCountDetail and the balance and points
                // fields stay unset.
                if (_OrderPaymentRepository.Contains(p => p.CompID == this._WorkContext.CompID && p.OrderType == 12 && p.OrderStatus == 0 && orderIds.Contains(p.OrderID)))
                {
                    var orderPayments = _OrderPaymentRepository.Get(p => p.CompID == this._WorkContext.CompID && p.OrderType == 12 && p.OrderStatus == 0 && orderIds.Contains(p.OrderID));
                    // Rows are grouped by PaymentCode and PayAmount is summed per group. A code
                    // missing from payments gets an empty name.
                    statistics.RechargeCountDetail = orderPayments.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail { code = p.Key, name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "", amount = p.Sum(o => o.PayAmount) }).ToList();
                    //余额和积分统计
                    details = orderPayments.Where(p => p.PaymentCode == "002" || p.PaymentCode == "003" || p.PaymentCode == "011").ToList();
                    // Only when at least one payment with code 002, 003 or 011 exists are those
                    // codes grouped the same way and their sum stored as the combined total.
                    if (details != null && details.Any())
                    {
                        statistics.RechargeCountYeandJfDetail = details.GroupBy(p => p.PaymentCode)
                        .Select(p => new ConsumeDetail
                        {
                            code = p.Key,
                            name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "",
                            amount = p.Sum(o => o.PayAmount)
                        }).ToList();
                        statistics.RechargeCountYeandJfTotalAmount = statistics.RechargeCountYeandJfDetail.Sum(p => p.amount);
                    }                    
                }
            }
            return statistics;
        }

        /// <summary>
        /// Matches orders with RevokeState 1 whose RevokeTime lies inclusively in the window, so
        /// the user filter applies to who voided the order, not who created it.
        /// </summary>
        private DailyRechargeCountStatisticsDto GetDailyRechargeCountRevokeStatisticsByDate(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments)
        {
            var statistics = new DailyRechargeCountStatisticsDto();
            var preds = new List<Expression<Func<RechargeCountOrder, bool>>>();
            preds.Add(p => p.CompID == this._WorkContext.CompID);
            preds.Add(p => p.RevokeState == 1);
            preds.Add(p => p.RevokeTime >= _ST && p.RevokeTime <= _ET);
            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                // When only a shop is given, it is mapped to the Ids of masters in that shop, and
                // orders are matched on RevokeUid. If the shop has no masters, a shop filter is
                // added that matches no order, so no voided order is included.
                var shopMasterIds = new MasterService(this._WorkContext).GetAll(false).Where(p => p.ShopID == shopId).Select(p => p.Id).ToArray();
                if (shopMasterIds.Count() > 0)
                {
                    preds.Add(p => shopMasterIds.Contains(p.RevokeUid));
                }
                else
                {
                    preds.Add(p => false);
                }
            }
            // When userId is given, the shop-to-masters lookup above is skipped and shopId has no
            // effect on the result.
            if (!string.IsNullOrEmpty(userId)) preds.Add(p => p.RevokeUid == userId);
            var orders = _RechargeCountOrderRepository.Get(preds);

            if (orders.Any())
            {
                // RechargeCountTotalAmount here is the plain DiscountMoney sum with no discount
                // parts subtracted, and the preferential breakdown is left as an empty object.
                statistics.MemberRechargeCount = orders.Count();//作废订单数量
                statistics.RechargeCountTotalAmount = orders.Sum(p => p.DiscountMoney);
                statistics.RechargeCountPreferentialDetail = new PreferentialData();
                var details = new List<OrderPayment>();
                var orderIds = orders.Select(p => p.Id).ToList();
                // Payments of voided orders are read with OrderStatus 1, unlike the OrderStatus 0
                // rows used for created orders.
                if (_OrderPaymentRepository.Contains(p => p.CompID == this._WorkContext.CompID && p.OrderType == 12 && p.OrderStatus == 1 && orderIds.Contains(p.OrderID)))
                {
                    var orderPayments = _OrderPaymentRepository.Get(p => p.CompID == this._WorkContext.CompID && p.OrderType == 12 && p.OrderStatus == 1 && orderIds.Contains(p.OrderID));
                    statistics.RechargeCountDetail = orderPayments.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail { code = p.Key, name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "", amount = p.Sum(o => o.PayAmount) }).ToList();
                    //余额和积分统计
                    details = orderPayments.Where(p => p.PaymentCode == "002" || p.PaymentCode == "003" || p.PaymentCode == "011").ToList();
                    if (details != null && details.Any())
                    {
                        // Unlike the created-orders method, RechargeCountYeandJfTotalAmount is not
                        // set here, so callers only get the per-code amounts.
                        statistics.RechargeCountYeandJfDetail = details.GroupBy(p => p.PaymentCode)
                        .Select(p => new ConsumeDetail
                        {
                            code = p.Key,
                            name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "",
                            amount = p.Sum(o => o.PayAmount)
                        }).ToList();
                    }
                }
            }
            return statistics;
        }

        #endregion

    }
}
