/*
 * Computes daily statistics for the current company over a millisecond time window: member delays
 * with perform-card selling orders, top-ups, and revoked top-ups. Each helper builds repository
 * filters from _WorkContext.CompID plus an optional shop and user, loads the matching rows and
 * sums amounts into a DTO. When matching payments exist, it then loads the order payments for
 * those order ids and groups them by payment code into ConsumeDetail lines, named through the
 * passed payments dictionary. When nothing matches, the amount fields keep their default values
 * and the detail lists stay unset.
 */
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// DataStatistics 业务实现
    /// </summary>
    public partial class DataStatisticsService : ServiceBase
    {
        /// <summary>
        /// 按计算接口统计今日延期数据
        /// </summary>
        /// <param name="_ST">开始时间(毫秒)</param>
        /// <param name="_ET">结束时间(毫秒)</param>
        /// <param name="shopId">店铺Id</param>
        /// <param name="userId">开卡员工Id</param>
        /// <returns></returns>
        private DailyMemberDelayStatisticsDto GetDailyMemberDelayStatisticsByDate(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments)
        {
            DailyMemberDelayStatisticsDto model = new DailyMemberDelayStatisticsDto();
            // Filters are gathered in a list so the optional shop and user conditions can be
            // appended, and are passed to the repository in a single Get call.
            List<System.Linq.Expressions.Expression<Func<MemberDelayLog, bool>>> expressions = new List<System.Linq.Expressions.Expression<Func<MemberDelayLog, bool>>>();
            expressions.Add(p => p.CompID == _WorkContext.CompID);
            // Both bounds are inclusive, so a log created exactly at _ET is counted.
            expressions.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            // A null or empty shopId adds no shop condition, so logs from every shop of the
            // company are included.
            if (!string.IsNullOrEmpty(shopId))
            {
                expressions.Add(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                expressions.Add(p => p.CreateUid == userId);
            }
            var delayList = _MemberDelayLogRepository.Get(expressions, null, true);
            if (delayList.Any())
            {
                // Rows with MoneyType 0 go to MemberDelayTotalCash and rows with MoneyType 1 go to
                // MemberDelayTotalMoney; rows with any other value count in neither. For example,
                // rows (0, 50), (1, 30) and (0, 20) give 70 and 30.
                model.MemberDelayTotalCash = delayList.Where(p => p.MoneyType == 0).Sum(p => p.Money);
                model.MemberDelayTotalMoney = delayList.Where(p => p.MoneyType == 1).Sum(p => p.Money);
            }
            // The shop and user filters for these orders run in memory after AsEnumerable. When
            // both shopId and userId are given, only the user filter applies, whereas the
            // delay-log query above applies both.
            var sellCouponOrderList = _SellingCardOrderRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderType == (int)OrderType.SCOrder_PerformCard && p.CreateTime >= _ST && p.CreateTime <= _ET, null, true).AsEnumerable();
            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                sellCouponOrderList = sellCouponOrderList.Where(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                sellCouponOrderList = sellCouponOrderList.Where(p => p.CreateUid == userId);
            }
            // Sum over an empty sequence yields 0, so DelayTotalAmount is always assigned, even
            // when no orders match.
            model.DelayTotalAmount = sellCouponOrderList.ToList().Sum(p => p.CardMoney);
            if (sellCouponOrderList.Any())
            {
                // The order ids restrict the payment lookup to the orders selected above.
                List<string> orderIds = sellCouponOrderList.Select(p => p.Id).ToList();
                // The Contains probe guards the Get call, so MemberDelayDetail stays unset when
                // these orders have no effective payments.
                if (_OrderPaymentRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OrderType == (int)OrderType.SCOrder_PerformCard && p.OrderStatus == (int)OrderStatus.EffectivePayment && orderIds.Contains(p.OrderID)))
                {
                    List<OrderPayment> orderPaymentList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderType == (int)OrderType.SCOrder_PerformCard && p.OrderStatus == (int)OrderStatus.EffectivePayment && orderIds.Contains(p.OrderID), null, true);
                    // Payments are grouped per PaymentCode, and a code missing from payments gets
                    // an empty name. For example, two payments of one code for 30 and 20 become
                    // one line with amount 50.
                    model.MemberDelayDetail = orderPaymentList.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail { code = p.Key, name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "", amount = p.Sum(o => o.PayAmount) }).ToList();
                }
            }
            return model;
        }

        /// <summary>
        /// 按计算接口统计今日充值数据
        /// </summary>
        /// <param name="_ST"></param>
        /// <param name="_ET"></param>
        /// <param name="shopId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        private DailyTopUpStatisticsDto GetDailyTopUpStatisticsByDate(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments)
        {
            DailyTopUpStatisticsDto model = new DailyTopUpStatisticsDto();
            List<System.Linq.Expressions.Expression<Func<TopUpOrder, bool>>> expressions = new List<System.Linq.Expressions.Expression<Func<TopUpOrder, bool>>>();
            expressions.Add(p => p.CompID == _WorkContext.CompID);
            expressions.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            if (!string.IsNullOrEmpty(shopId))
            {
                expressions.Add(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                expressions.Add(p => p.CreateUid == userId);
            }
            var topupList = _TopUpOrderRepository.Get(expressions, null, true);
            if (topupList.Any())
            {
                // The count and TotalMoney cover top-ups in every revoke state, while the next
                // line sums GiveMoney only for orders whose RevokeState is Normal.
                model.MemberTopUpCount = topupList.Count();
                model.TopUpTotalAmount = topupList.Sum(p => p.TotalMoney);
                model.TopUpGiveAmount = topupList.Where(p => p.RevokeState == (int)GarvetraRevokeEnum.Normal).Sum(p => p.GiveMoney);
                var toupIds = topupList.Select(p => p.Id).ToList();
                // Only payments with EffectivePayment status on top-up orders are broken down
                // here; revoked payments are handled by the revoke statistics below.
                if (_OrderPaymentRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OrderType == (int)OrderType.TopUp_Order && p.OrderStatus == (int)OrderStatus.EffectivePayment && toupIds.Contains(p.OrderID)))
                {
                    var orderPaymentList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderType == (int)OrderType.TopUp_Order && p.OrderStatus == (int)OrderStatus.EffectivePayment && toupIds.Contains(p.OrderID), null, true);
                    // Same grouping as the delay detail: one ConsumeDetail per payment code, with
                    // the name looked up in payments or left empty.
                    model.TopUpDetail = orderPaymentList.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail { code = p.Key, name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "", amount = p.Sum(o => o.PayAmount) }).ToList();
                }
            }

            return model;
        }

        /// <summary>
        /// 按计算接口统计今日撤销充值数据
        /// </summary>
        /// <param name="_ST"></param>
        /// <param name="_ET"></param>
        /// <param name="shopId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        private DailyTopUpStatisticsDto GetDailyTopUpRevokeStatisticsByDate(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments)
        {
            DailyTopUpStatisticsDto model = new DailyTopUpStatisticsDto();
            List<System.Linq.Expressions.Expression<Func<TopUpOrder, bool>>> expressions = new List<System.Linq.Expressions.Expression<Func<TopUpOrder, bool>>>();
            expressions.Add(p => p.CompID == _WorkContext.CompID);
            // The window is applied to RevokeTime rather than CreateTime, so a top-up created
            // earlier but revoked inside the window is counted.
            expressions.Add(p => p.RevokeState == (int)GarvetraRevokeEnum.IsRevoke);
            expressions.Add(p => p.RevokeTime >= _ST && p.RevokeTime <= _ET);
            // Revoke records carry no shop, so the shop filter is applied through the revoking
            // user: only revokes made by that shop's staff are kept. When the shop has no staff,
            // no revokes are counted.
            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                // The shop's staff ids are read from MasterService and then matched against
                // RevokeUid in the query.
                var shopMasterIds = new MasterService(_WorkContext).GetAll(false).Where(p => p.ShopID == shopId).Select(p => p.Id).ToArray();
                if (shopMasterIds.Count() > 0)
                {
                    expressions.Add(p => shopMasterIds.Contains(p.RevokeUid));
                }
                else
                {
                    // A predicate that is always false makes the query return no rows, so the
                    // model keeps its defaults.
                    expressions.Add(p => false);
                }
            }
            if (!string.IsNullOrEmpty(userId))
            {
                // userId is compared with RevokeUid, so the filter selects the user who revoked
                // the order, not the user who created it.
                expressions.Add(p => p.RevokeUid == userId);
            }
            var topUpRevokeList = _TopUpOrderRepository.Get(expressions, null, true);
            if (topUpRevokeList.Any())
            {
                model.MemberTopUpCount = topUpRevokeList.Count();
                model.TopUpTotalAmount = topUpRevokeList.Sum(p => p.TotalMoney);
                // Every row here is already revoked, so GiveMoney is summed without the
                // RevokeState check used for daily top-ups.
                model.TopUpGiveAmount = topUpRevokeList.Sum(p => p.GiveMoney);
                var revokeIds = topUpRevokeList.Select(p => p.Id).ToList();
                // Only payments marked with Revoke status are broken down, matching the revoked
                // orders selected above.
                if (_OrderPaymentRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OrderType == (int)OrderType.TopUp_Order && p.OrderStatus == (int)OrderStatus.Revoke && revokeIds.Contains(p.OrderID)))
                {
                    var orderPaymentList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderType == (int)OrderType.TopUp_Order && p.OrderStatus == (int)OrderStatus.Revoke && revokeIds.Contains(p.OrderID), null, true);
                    model.TopUpDetail = orderPaymentList.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail { code = p.Key, name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "", amount = p.Sum(o => o.PayAmount) }).ToList();
                }
            }

            // When no revoked top-ups match, the returned model keeps zero amounts and TopUpDetail
            // stays unset.
            return model;
        }
    }
}
