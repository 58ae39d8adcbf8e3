/*
 * Builds refund, consumption, top-up, payment and home-page figures for the current company from
 * payment, order-log, top-up and withdrawal records. Time bounds are long numbers compared with
 * CreateTime. Some methods get them by zeroing the last six digits of the current time value. The
 * month helpers build them as a yyyyMMdd date string followed by six time digits. Most queries are
 * scoped by _WorkContext.CompID and narrowed to one shop when the context's ShopID differs from
 * MShopID, or to a given shop or user where a parameter is passed. The refund query returns raw
 * payment rows, which GetRefundPayMentByOrder then groups by payment code.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;


namespace Luck.Garvetra.Application
{
    public partial class DataStatisticsService : ServiceBase
    {

        #region 营业额 消费明细 退款明细

        /// <summary>
        /// 退款明细
        /// </summary>
        private List<OrderPayment> GetNewRefundPayMent(long _ST, long _ET, string shopId, string userId)
        {
            // Extra filters are appended as SQL fragments. A user filter takes precedence, and the
            // shop filter below is added only when no user is given.
            var dyWhereSql = new StringBuilder();
            if (!string.IsNullOrEmpty(userId))
            {
                // Backslashes and single quotes are doubled before the value is placed inside the
                // quoted literal.
                dyWhereSql.AppendFormat(" and CreateUid='{0}'", userId.Replace("\\", "\\\\").Replace("'", "''"));
            }

            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                var masterService = new MasterService(_WorkContext);
                // Collects the Ids of masters that belong to the shop; these are comma-joined into
                // one string that CreateUid is matched against.
                var userIds = masterService.GetAll().Where(p => p.ShopID == shopId).Select(p => p.Id).ToArray();
                if (userIds != null && userIds.Any())
                {
                  
                    var _strUserIds=string.Join(",",userIds);
                    // MySQL locate returns the position of CreateUid inside the joined string, and
                    // a nonzero position keeps the row.
                    dyWhereSql.AppendFormat(" and locate(CreateUid,'{0}')", _strUserIds.Trim().Replace("\\", "\\\\").Replace("'", "''"));
                }
                else
                {
                    // When the shop has no masters, the code filters on the shop column instead,
                    // bound through the @shopId parameter in the anonymous object passed below.
                    dyWhereSql.Append(" and ShopID=@shopId");
                }
            }

            // Only rows with OrderStatus 1 inside the inclusive CreateTime range are read; CompID
            // and both bounds are formatted straight into the text.
            string sqlStr = string.Format(@" select * from tbl_order_payment where CompID={0} {1} and OrderStatus=1 
                                                and CreateTime>={2} and CreateTime<={3}", _WorkContext.CompID,
                dyWhereSql.ToString(), _ST, _ET);
            return _GarvetraDapperHelper.Instance.Get<OrderPayment>(sqlStr, new { shopId });
        }

        /// <summary>
        /// 计算各订单类型统计
        /// </summary>
        /// <param name="payMents"></param>
        /// <param name="orderTypes">订单类型</param>
        /// <param name="payments">支付方式字典</param>
        private List<ConsumeDetail> GetRefundPayMentByOrder(List<OrderPayment> payMents, List<int> orderTypes, Dictionary<string, string> payments)
        {
            var payMentsTmp = payMents;
            // A null or empty type list means no filtering, so every payment passed in is grouped.
            if (orderTypes != null && orderTypes.Any())
            {
                payMentsTmp = payMents.Where(p => orderTypes.Contains(p.OrderType)).ToList();
            }
            // Produces one entry per distinct PaymentCode with the summed PayAmount, and a code
            // missing from the dictionary gets an empty name. Example: two rows with the same code
            // for 10 and 5 give one entry of 15.
            var detailList = payMentsTmp.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail
            {
                code = p.Key,
                name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "",
                amount = p.Sum(o => o.PayAmount)
            }).ToList();

            return detailList;
        }
        #endregion



        /// <summary>
        ///     根据类型查询消费额
        /// </summary>
        /// <param name="type">0-昨日,1-7天,2-30天</param>
        /// <param name="method">0-散客,1-会员</param>
        public decimal ConsumptionPay(int type, int method)
        {
            // Integer division then multiplication by 1000000 drops the last six digits, the
            // time-of-day part, so a value ending in 143000 becomes one ending in 000000. For a
            // type outside 0–2, both bounds stay at this same value.
            var btime = DateTime.Now.ToLongValue()/1000000*1000000;
            var etime = DateTime.Now.ToLongValue() / 1000000 * 1000000;
            switch (type)
            {
                // Type 0 runs from the start of today to the start of tomorrow, inclusive at both
                // ends.
                case 0:
                    btime = DateTime.Now.ToLongValue()/1000000*1000000;
                    etime = DateTime.Now.AddDays(1).ToLongValue()/1000000*1000000;
                    break;
                case 1:
                    // Type 1 starts six days back, so together with today it covers seven calendar
                    // days.
                    btime = DateTime.Now.AddDays(-6).ToLongValue()/1000000*1000000;
                    etime = DateTime.Now.AddDays(1).ToLongValue()/1000000*1000000;
                    break;
                case 2:
                    // Type 2 starts 29 days back, so together with today it covers thirty calendar
                    // days.
                    btime = DateTime.Now.AddDays(-29).ToLongValue()/1000000*1000000;
                    etime = DateTime.Now.AddDays(1).ToLongValue()/1000000*1000000;
                    break;
            }
            var conditions = new List<Expression<Func<OrderLog, bool>>>();
            conditions.Add(p => p.CompID == _WorkContext.CompID);
            conditions.Add(p => p.IsResting == 1);
            conditions.Add(p => p.RevokeState == 0);
            // Renew is excluded here, but the monthly total in GetMonthConsumeTotalAmount does not
            // exclude it.
            conditions.Add(p => p.OrderType != EnumOrderType.Knock &&
                                p.OrderType != EnumOrderType.Prepaid &&
                                p.OrderType != EnumOrderType.Reward &&
                                p.OrderType != EnumOrderType.Present &&
                                p.OrderType != EnumOrderType.Renew); //加钟
            conditions.Add(p => p.CreateTime >= btime && p.CreateTime <= etime);
            // Looks up the company's undeleted card with CardID "0000". Method 0 keeps orders on
            // that card, and any other value keeps all the rest.
            var mem = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            // A shop other than the master shop sees only its own records, while the master shop
            // sees every shop of the company.
            if (this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                conditions.Add(p => p.ShopID == _WorkContext.ShopID);
            }
            if (method == 0)
            {
                conditions.Add(p => p.MemID == mem.Id);
            }
            else
            {
                conditions.Add(p => p.MemID != mem.Id);
            }
            return _OrderLogRepository.Get(conditions).Sum(m => m.DiscountMoney);
        }

        /// <summary>
        /// 根据充值类型
        /// </summary>
        /// <param name="type">0-昨日,1-7天,2-30天</param>
        public List<TopUpOrder> TopupPay(int type)
        {
            // Uses the same range selection as ConsumptionPay, but returns the matching top-up
            // orders instead of a total.
            var btime = DateTime.Now.ToLongValue()/1000000*1000000;
            var etime = DateTime.Now.ToLongValue()/1000000*1000000;
            switch (type)
            {
                case 0:
                    btime = DateTime.Now.ToLongValue()/1000000*1000000;
                    etime = DateTime.Now.AddDays(1).ToLongValue()/1000000*1000000;
                    break;
                case 1:
                    btime = DateTime.Now.AddDays(-6).ToLongValue()/1000000*1000000;
                    etime = DateTime.Now.AddDays(1).ToLongValue()/1000000*1000000;
                    break;
                case 2:
                    btime = DateTime.Now.AddDays(-29).ToLongValue()/1000000*1000000;
                    etime = DateTime.Now.AddDays(1).ToLongValue()/1000000*1000000;
                    break;
            }
            var conditions = new List<Expression<Func<TopUpOrder, bool>>>();
            conditions.Add(p => p.CompID == _WorkContext.CompID);
            conditions.Add(p => p.RevokeState == 0);
            conditions.Add(p => p.CreateTime >= btime && p.CreateTime <= etime);

            if (this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                conditions.Add(p => p.ShopID == _WorkContext.ShopID);
            }
            return _TopUpOrderRepository.Get(conditions);
        }

        /// <summary>
        ///     统计时间范围内的支付总额(扣除提现)
        /// </summary>
        public decimal AllPay(long btime, long etime)
        {
            var conditions = new List<Expression<Func<OrderPayment, bool>>>();
            conditions.Add(p => p.CompID == _WorkContext.CompID);
            conditions.Add(p => p.CreateTime >= btime && p.CreateTime <= etime);
            // Payments with any of these five codes are left out of the sum.
            conditions.Add(p => p.PaymentCode != "002" && p.PaymentCode != "003" && p.PaymentCode != "006" &&
                p.PaymentCode != "007" && p.PaymentCode != "008");
            if (this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                conditions.Add(p => p.ShopID == _WorkContext.ShopID);
            }
            var msg = _OrderPaymentRepository.Get(conditions).Sum(p => p.PayAmount);
            var vivo = 0.0M;
            
            //退财务流水
            var withConditions = new List<Expression<Func<WithdrawalOrder, bool>>>();
            withConditions.Add(p => p.CompID == _WorkContext.CompID);
            withConditions.Add(p => p.CreateTime >= btime && p.CreateTime <= etime);
            // Only withdrawal orders of type Withdraw are subtracted, by their DeductQuota.
            withConditions.Add(p => p.OrderType == EnumWithdrawalOrderType.Withdraw);
            if (this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                withConditions.Add(p => p.ShopID == _WorkContext.ShopID);
            }

            var withMoney = _WithdrawalOrderRepository.Get(withConditions).Sum(p => p.DeductQuota);

            // Example: payments of 500 and withdrawals deducting 120 give 380.
            return msg + vivo - withMoney;
        }

        #region 首页统计
        #region 获取近7天的消费及退菜统计数据
        /// <summary>
        /// 获取近7天的消费及退菜统计数据
        /// </summary>
        public ToResultJson GetAppNearSevenDaysConsumeStatementStatisticsData(string shopId)
        {
            // Day 0 is six days ago and day 6 is today.
            var startDate = DateTime.Now.AddDays(-6);
            string idStr = "";

            // An explicit shopId wins. Otherwise a shop other than the master shop uses its own
            // ID, and the master shop passes an empty string.
            if (!string.IsNullOrEmpty(shopId))
            {
                idStr = shopId;
            }
            else if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                idStr = _WorkContext.ShopID;
            }
            var result = new List<AppReportIndexDailyStatementStatisticsDataOutputDto>();
            for (int i = 0; i < 7; i++)
            {
                // Each day runs from its midnight to one second before the next midnight. The
                // day's figure is the consumption total plus the returned-goods total from the two
                // daily helpers, each given a freshly built payments dictionary.
                result.Add(new AppReportIndexDailyStatementStatisticsDataOutputDto()
                {
                    ConsumeTotalAmount =
                        GetDailyConsumeStatisticsByDate(startDate.AddDays(i).Date.ToLongValue(),
                            startDate.AddDays(i + 1).Date.AddSeconds(-1).ToLongValue(), idStr, "", GetPaymentsDic(),0).ConsumeTotalAmount +
                        GetDailyConsumeReturnStatisticsByDate(startDate.AddDays(i).Date.ToLongValue(),
                            startDate.AddDays(i + 1).Date.AddSeconds(-1).ToLongValue(), idStr, "", GetPaymentsDic(), 0).ReturnGoodsTotalAmount,
                    Day = startDate.AddDays(i).Date.ToString("MM.dd")
                });
            }

            return new ToResultJson(1, "000000") { data = result };
        }
        #endregion
        #endregion
        #region 电脑端首页
        /// <summary>
        /// 餐厅小程序首页数据概览
        /// </summary>
        public RestaurantAppletHomeDto GetRestaurantAppletHomeInfo(DateTime _SD, DateTime _ED,string shopId,string userId)
        {
            var obj = new RestaurantAppletHomeDto();
            // The caller's dates are used exactly as given, with no truncation to day boundaries.
            var st = _SD.ToLongValue();
            var et = _ED.ToLongValue();
            var payments = GetPaymentsDic();
            var dailyConsumeStatisticsObj = new DailyConsumeStatisticsDto();
            dailyConsumeStatisticsObj = this.GetDailyConsumeStatisticsByDate(st, et, shopId, userId, payments,0);//消费统计
            // The month total always covers the current calendar month, whatever period _SD and
            // _ED describe.
            dailyConsumeStatisticsObj.MonthConsumeTotalAmount = this.GetMonthConsumeTotalAmount(shopId, userId);
            var restaurantAppletRechargeObj = new RestaurantAppletRechargeDto();//充值统计
            // Passed flag 0 here and 1 in the month call below; the result of the month call
            // supplies only MonthRechargeTotalAmount.
            restaurantAppletRechargeObj = this.GetRestaurantAppletRecharge(st, et, shopId, userId, payments, 0);//充值
            //月充值额
            var mSDate = long.Parse(getStartMonth().ToString("yyyyMMdd") + "000000");
            var mEDate = long.Parse(getEndMonth().ToString("yyyyMMdd") + "235959");
            // The month result's total is copied into the period result, with 0 when the call
            // returns null.
            var mObj = this.GetRestaurantAppletRecharge(mSDate, mEDate, shopId, userId,payments,1);//充值
            restaurantAppletRechargeObj.MonthRechargeTotalAmount =
                (mObj != null) ? mObj.MonthRechargeTotalAmount : 0;

            obj.ConsumeInfo = dailyConsumeStatisticsObj;
            obj.RechargeInfo = restaurantAppletRechargeObj;
            return obj;
        }

        
        /// <summary>
        /// 本月消费额
        /// </summary>
        private decimal GetMonthConsumeTotalAmount(string shopId,string userId)
        {
            decimal totalAmount = 0.0M;
            var conditions = new List<Expression<Func<OrderLog, bool>>>();
            conditions.Add(p => p.CompID == _WorkContext.CompID);
            conditions.Add(p => p.IsResting == 1);
            conditions.Add(p => p.RevokeState == 0);
            conditions.Add(p => p.OrderType != EnumOrderType.Knock &&
                                p.OrderType != EnumOrderType.Prepaid &&
                                p.OrderType != EnumOrderType.Reward &&
                                p.OrderType != EnumOrderType.Present);
            // Month bounds are the first day's date with 000000 and the last day's date with
            // 235959.
            var _ST = long.Parse(getStartMonth().ToString("yyyyMMdd") + "000000");
            var _ET = long.Parse(getEndMonth().ToString("yyyyMMdd") + "235959");
            conditions.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            // Unlike the other queries here, the shop and user filters come only from the
            // parameters, not from the work context.
            if (!string.IsNullOrEmpty(shopId))
            {
                conditions.Add(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                conditions.Add(p => p.CreateUid==userId);
            }
            var orders = _OrderLogRepository.Get(conditions);
            // With no matching orders the total stays 0.
            if (orders.Any())
            {
                // Net amount is DiscountMoney minus activity, single, zero and coupon amounts.
                // Example: 100 with 5, 2, 0.5 and 10 off gives 82.5.
                totalAmount = orders.Sum(p => p.DiscountMoney);
                totalAmount -= orders.Sum(p => p.ActivityAmount);
                totalAmount -= orders.Sum(p => p.SingleAmount);
                totalAmount -= orders.Sum(p => p.ZeroAmount);
                totalAmount -= orders.Sum(p => p.CouponAmount);
            }

            return totalAmount;
        }
        public static DateTime getEndMonth()
        {
            // The last day of the current month. Callers read only its date and append 235959.
            return DateTime.Now.GetLastDayOfThisMonth();
        }
        public static DateTime getStartMonth()
        {
            // Moves back Day minus one days from now, which lands on the first of the month but
            // keeps the current time of day; callers read only the date.
            var currentDay = DateTime.Now.Day;
            currentDay--;
            return DateTime.Now.AddDays(-currentDay);
        }
        #endregion
    }
}
