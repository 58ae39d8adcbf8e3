/*
 * Builds shift-handover and member-count reports for the current company by combining several
 * per-window statistics. GetUserShiftTurnoverStatisticsByDate loads the payment-code name map
 * once, passes it with the same time window, shop and operator to each daily helper, and copies
 * their figures into one DTO. It then adjusts the consumption detail with two raw SQL queries:
 * venue payments not yet tied to an order are added, and payments created before the window for
 * orders logged inside it are taken away. GetMemberStatisticsByShopByDate counts member cards over
 * fixed recent periods, and GetDailyMemberStatisticsByDate counts opened cards and card-sale
 * payments within a window.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Garvetra.Application
{
    public partial class DataStatisticsService : ServiceBase
    {
        #region PC端 ERP_MIS 报表统计接口

        #region 用户班结统计报表

        /// 指定 日期&区间  门店业绩 汇总数据
        private UserShiftTurnoverStatisticsDto GetUserShiftTurnoverStatisticsByDate(long _ST, long _ET, string shopId, string userId)
        {
            // The map from payment code to display name is read once and shared by every helper
            // below, so detail rows in all sections name codes the same way.
            System.Collections.Generic.Dictionary<string, string> payments = this.GetPaymentsDic();

            DailyMemberStatisticsDto _DailyMemberStatisticsDto = this.GetDailyMemberStatisticsByDate(_ST, _ET, shopId, userId, payments);

            DailyMemberDelayStatisticsDto _DailyMemberDelayStatisticsDto = this.GetDailyMemberDelayStatisticsByDate(_ST, _ET, shopId, userId, payments);

            DailyTopUpStatisticsDto _DailyTopUpStatisticsDto = this.GetDailyTopUpStatisticsByDate(_ST, _ET, shopId, userId, payments);

            DailyRechargeCountStatisticsDto _DailyRechargeCountStatisticsDto = this.GetDailyRechargeCountStatisticsByDate(_ST, _ET, shopId, userId, payments);

            DailyConsumeStatisticsDto _DailyConsumeStatisticsDto = this.GetDailyConsumeStatisticsByDate(_ST, _ET, shopId, userId, payments, 0);
            DailyConsumeReturnStatisticsDto _DailyConsumeReturnStatisticsDto = this.GetDailyConsumeReturnStatisticsByDate(_ST, _ET, shopId, userId, payments, 0);

            DailyTotalInComeStatisticsDto _DailyPerformanceStatisticsDto = this.GetPerformanceTotalInComeByDate(_ST, _ET, shopId, userId, payments);

            // The report window is echoed back: StatisticalTime holds the start timestamp and
            // TurnOverTime the end timestamp.
            UserShiftTurnoverStatisticsDto userShiftTurnoverStatisticsDto = new UserShiftTurnoverStatisticsDto();
            userShiftTurnoverStatisticsDto.StatisticalTime = _ST;
            userShiftTurnoverStatisticsDto.TurnOverTime = _ET;

            userShiftTurnoverStatisticsDto.MemberTopUpCount = _DailyTopUpStatisticsDto.MemberTopUpCount;
            userShiftTurnoverStatisticsDto.MemberRechargeCount = _DailyRechargeCountStatisticsDto.MemberRechargeCount;
            userShiftTurnoverStatisticsDto.ConsumeCount = _DailyConsumeStatisticsDto.ConsumeCount;
            userShiftTurnoverStatisticsDto.MemberConsumeNum = _DailyConsumeStatisticsDto.MemberConsumeNum;
            userShiftTurnoverStatisticsDto.SankeConsumeNum = _DailyConsumeStatisticsDto.SankeConsumeNum;


            userShiftTurnoverStatisticsDto.OpenCardNum = _DailyMemberStatisticsDto.OpenCardNum;
            userShiftTurnoverStatisticsDto.SaleCardAmount = _DailyMemberStatisticsDto.SaleCardAmount;
            userShiftTurnoverStatisticsDto.OpenCardDetail = _DailyMemberStatisticsDto.OpenCardDetail;

            userShiftTurnoverStatisticsDto.MemberDelayTotalCash = _DailyMemberDelayStatisticsDto.MemberDelayTotalCash;
            userShiftTurnoverStatisticsDto.MemberDelayTotalMoney = _DailyMemberDelayStatisticsDto.MemberDelayTotalMoney;
            userShiftTurnoverStatisticsDto.SaleCardDetail = _DailyMemberStatisticsDto.SaleCardDetail;

            userShiftTurnoverStatisticsDto.MemberDelayTotalAmount = _DailyMemberDelayStatisticsDto.DelayTotalAmount;
            userShiftTurnoverStatisticsDto.MemberDelayDetail = _DailyMemberDelayStatisticsDto.MemberDelayDetail;




            // Selects venue payments whose venue detail has no OrderID yet and whose StartTime and
            // EndTime both lie inside the window. The operator filter is added only when userId is
            // not blank, with backslashes and single quotes doubled before it is placed between
            // quotes; otherwise the query filters by company alone.
            var sqlnew = string.Format(@"SELECT p.* FROM tbl_order_payment p LEFT JOIN tbl_order_venue_detail d ON p.IndustryObjectID = d.Id AND d.CompID = {0} WHERE p.CompID = {0} AND(d.OrderID = '' OR d.OrderID IS NULL) AND d.StartTime >= {1}  AND d.EndTime <={2} {3} ", _WorkContext.CompID, _ST, _ET, string.IsNullOrWhiteSpace(userId) ? "" : ("AND p.CreateUid ='" + userId.Replace("\\", "\\\\").Replace("'", "''") + "'"));
   
            var venueDetailList = _GarvetraDapperHelper.Instance.Get<OrderPayment>(sqlnew);


            decimal venueDetailAmount = 0;
            if (venueDetailList != null && venueDetailList.Count > 0)
            {
                // The consume helper may return no detail list, so an empty one is created to let
                // venue payments be merged in.
                if (_DailyConsumeStatisticsDto.ConsumeDetail == null)
                {
                    _DailyConsumeStatisticsDto.ConsumeDetail = new List<ConsumeDetail>();
                }
                venueDetailAmount = venueDetailList.Sum(x => x.PayAmount);
              
                foreach (var item in venueDetailList)
                {
                    // Each venue payment merges into the existing row for its code or adds a new
                    // row. For example, a cash row of 100 and two venue cash payments of 20 and 10
                    // leave one cash row of 130, and venueDetailAmount is 30.
                    var temp = _DailyConsumeStatisticsDto.ConsumeDetail.Find(x => x.code == item.PaymentCode);
                    if (temp != null)
                        temp.amount += item.PayAmount;
                    else
                        _DailyConsumeStatisticsDto.ConsumeDetail.Add(new ConsumeDetail()
                        {
                            code = item.PaymentCode,
                            name = payments.Keys.Contains(item.PaymentCode) ? payments[item.PaymentCode] : "",
                            amount = item.PayAmount
                        });
                }

            }




            // Selects payments with OrderStatus 0 created before the window start whose order log
            // entry was created inside the window (BETWEEN is inclusive). These amounts are
            // removed from the shift figures. The operator filter applies to the order log rows,
            // not to the payment rows.
            var sqlnew1 = string.Format(@"SELECT * FROM tbl_order_payment WHERE  CompID ={0} AND CreateTime<{1} AND OrderStatus=0 AND OrderID IN(SELECT Id FROM tbl_order_log WHERE CompID ={0} {3} AND CreateTime BETWEEN {1} AND {2}  )", _WorkContext.CompID, _ST, _ET, string.IsNullOrWhiteSpace(userId) ? "" : ("AND CreateUid ='" + userId.Replace("\\", "\\\\").Replace("'", "''") + "'"));

            var lastList = _GarvetraDapperHelper.Instance.Get<OrderPayment>(sqlnew1);


            decimal lastTotalAmount = 0;


            // 如果不为空  
            if (lastList != null && lastList.Count > 0)
            {
                lastTotalAmount = lastList.Sum(x => x.PayAmount);

                // Detail rows are reduced only when some exist; lastTotalAmount is still
                // subtracted from the total further down either way.
                if (_DailyConsumeStatisticsDto.ConsumeDetail != null && _DailyConsumeStatisticsDto.ConsumeDetail.Count > 0)
                {
                    foreach (var item in lastList)
                    {
                        var temp = _DailyConsumeStatisticsDto.ConsumeDetail.Find(x => x.code == item.PaymentCode);
                        // A payment whose code has no detail row is skipped here, though it still
                        // counts toward lastTotalAmount.
                        if (temp != null)
                        {
                            temp.amount -= item.PayAmount;
                            // A row brought to zero or below is dropped. For example, a card row
                            // of 50 reduced by a payment of 50 disappears, while one reduced by 30
                            // stays at 20. Removing rows inside this loop works because the loop
                            // walks lastList, not ConsumeDetail.
                            if (temp.amount <= 0)
                            {
                                _DailyConsumeStatisticsDto.ConsumeDetail.Remove(temp);
                            }
                        }
                    }
                }
            }
           
            if (_DailyConsumeStatisticsDto.PreferentialDetail != null)
            {
                // The total adds back all five preferential amounts, then the venue payments,
                // minus the earlier payments. For example, 500 consumed, discount 20, single 0,
                // zero 1, coupon 10, activity 0, venue 30 and earlier 40 give
                // 500+20+0+1+10+0+30-40 = 521.
                userShiftTurnoverStatisticsDto.ConsumeTotalAmount = _DailyConsumeStatisticsDto.ConsumeTotalAmount + _DailyConsumeStatisticsDto.PreferentialDetail.DiscountAmount + _DailyConsumeStatisticsDto.PreferentialDetail.SingleAmount + _DailyConsumeStatisticsDto.PreferentialDetail.ZeroAmount + _DailyConsumeStatisticsDto.PreferentialDetail.CouponAmount + _DailyConsumeStatisticsDto.PreferentialDetail.ActivityAmount + venueDetailAmount - lastTotalAmount;
            }
            else
            {
                // Without a preferential detail only the venue and earlier-payment adjustments
                // apply.
                userShiftTurnoverStatisticsDto.ConsumeTotalAmount = _DailyConsumeStatisticsDto.ConsumeTotalAmount + venueDetailAmount - lastTotalAmount;
            }

            // The detail list assigned here is the one adjusted above, so it reflects both the
            // added venue payments and the removed earlier payments.
            userShiftTurnoverStatisticsDto.ConsumeDetail = _DailyConsumeStatisticsDto.ConsumeDetail;
            userShiftTurnoverStatisticsDto.PreferentialDetail = _DailyConsumeStatisticsDto.PreferentialDetail;

            userShiftTurnoverStatisticsDto.PostageTotalAmount = _DailyConsumeStatisticsDto.PostageTotalAmount;


            userShiftTurnoverStatisticsDto.TopUpTotalAmount = _DailyTopUpStatisticsDto.TopUpTotalAmount;
            userShiftTurnoverStatisticsDto.TopUpGiveAmount = _DailyTopUpStatisticsDto.TopUpGiveAmount;
            userShiftTurnoverStatisticsDto.TopUpDetail = _DailyTopUpStatisticsDto.TopUpDetail;

            // Withdrawal cash comes from its own query over the same window, shop and operator.
            userShiftTurnoverStatisticsDto.WithdrawalCashTotalAmount = GetWithdrawalCashTotalAmountByDate(_ST, _ET, shopId, userId);



            if (_DailyRechargeCountStatisticsDto.RechargeCountPreferentialDetail != null)
            {
                // The count-card recharge total also adds back its five preferential amounts, in
                // the same way as the consumption total.
                userShiftTurnoverStatisticsDto.RechargeCountTotalAmount = _DailyRechargeCountStatisticsDto.RechargeCountTotalAmount + _DailyRechargeCountStatisticsDto.RechargeCountPreferentialDetail.DiscountAmount + _DailyRechargeCountStatisticsDto.RechargeCountPreferentialDetail.ActivityAmount + _DailyRechargeCountStatisticsDto.RechargeCountPreferentialDetail.CouponAmount + _DailyRechargeCountStatisticsDto.RechargeCountPreferentialDetail.ZeroAmount + _DailyRechargeCountStatisticsDto.RechargeCountPreferentialDetail.SingleAmount;
            }
            else
            {
                userShiftTurnoverStatisticsDto.RechargeCountTotalAmount = _DailyRechargeCountStatisticsDto.RechargeCountTotalAmount;
            }
            userShiftTurnoverStatisticsDto.RechargeCountPreferentialDetail = _DailyRechargeCountStatisticsDto.RechargeCountPreferentialDetail;
            userShiftTurnoverStatisticsDto.RechargeCountDetail = _DailyRechargeCountStatisticsDto.RechargeCountDetail;


            var refundPayMents = this.GetRefundPayMent(_ST, _ET, shopId, userId);
            // The refund payments are summed and the sum made positive, so payments of -20 and -30
            // report 50.
            userShiftTurnoverStatisticsDto.ReturnGoodsTotalAmount = Math.Abs(refundPayMents.Sum(p => p.PayAmount));

            // The same refund payments feed the detail, so the total and the detail come from one
            // query.
            userShiftTurnoverStatisticsDto.ReturnGoodsDetail = this.GetRefundPayMentByOrder(refundPayMents, null, payments);



            userShiftTurnoverStatisticsDto.RedeemTotalPoint = GetRedeemTotalPointByDate(_ST, _ET, shopId, userId);
            // Total income and its detail are taken unchanged from the performance helper.
            userShiftTurnoverStatisticsDto.TotalInCome = _DailyPerformanceStatisticsDto.TotalInCome;
            userShiftTurnoverStatisticsDto.TotalInComeDetail = _DailyPerformanceStatisticsDto.TotalInComeDetail;

            return userShiftTurnoverStatisticsDto;

        }

        #endregion




        #region QY 人卡统计
        /// <summary>
        /// 人卡统计
        /// </summary>
        public QyMemberCountStatisticsDto GetMemberStatisticsByShopByDate(string shopId, string userId)
        {
            QyMemberCountStatisticsDto _QyMemberCountStatisticsDto = new QyMemberCountStatisticsDto();

            // The card with CardID "0000" is the walk-in card, and it is excluded from every count
            // below.
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == (int)IsDelete.No && p.CompID == _WorkContext.CompID, true);

            List<Expression<Func<MemCard, bool>>> conditions = new List<Expression<Func<MemCard, bool>>>();
            // Only non-deleted cards of the current company are counted, optionally limited to one
            // shop; no operator filter applies here.
            conditions.Add(p => p.CompID == _WorkContext.CompID && p.IsDelete == (int)IsDelete.No);
            conditions.Add(p => p.Id != sanke.Id);

            if (!string.IsNullOrEmpty(shopId))
            {
                conditions.Add(p => p.ShopID == shopId);
            }

            // 会员总数 
            var cards = _MemCardRepository.Get(conditions, null, true);
            // With no cards all three counts stay at their defaults.
            if (cards.Any())
            {
                _QyMemberCountStatisticsDto.MemCount = cards.Count();

                // Both bounds are cut to midnight through the yyyy-MM-dd round trip, then
                // converted by ToLongValue for comparison with CreateTime. The end is midnight
                // today (or the previous midnight if now is within the first second of the day),
                // so the window covers the five previous whole days and cards made earlier today
                // are not counted.
                var sdate = DateTime.Parse(DateTime.Now.AddDays(-5).ToString("yyyy-MM-dd")).ToLongValue();
                var edate = DateTime.Parse(DateTime.Now.AddSeconds(-1).ToString("yyyy-MM-dd")).ToLongValue();
                // 近5日增长数量
                _QyMemberCountStatisticsDto.MemCountFive = cards.Where(it => it.CreateTime >= sdate && it.CreateTime <= edate).Count();

                // The month window starts at midnight 29 days ago and ends now, covering today
                // plus the 29 days before it, 30 calendar days in all.
                var sdate1 = DateTime.Parse(DateTime.Now.AddDays(-29).ToString("yyyy-MM-dd")).ToLongValue();
                var edate1 = DateTime.Now.ToLongValue();
                // 近一个月增长数量
                _QyMemberCountStatisticsDto.MemCountMonth = cards.Where(it => it.CreateTime >= sdate1 && it.CreateTime <= edate1).Count();
            }
            return _QyMemberCountStatisticsDto;
        }

        #endregion

        #region 指定时间段会员统计
        /// <summary>
        /// 汇总 开卡统计  售卡统计
        /// </summary>
        private DailyMemberStatisticsDto GetDailyMemberStatisticsByDate(long _ST, long _ET, string shopId, string userId, System.Collections.Generic.Dictionary<string, string> payments)
        {
            DailyMemberStatisticsDto _DailyMemberStatisticsDto = new DailyMemberStatisticsDto();
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == (int)IsDelete.No && p.CompID == _WorkContext.CompID, true);



            #region 开卡统计(会员等级)
            // These open-card conditions are built here but queried only further down; unlike the
            // member count they carry no IsDelete condition, so deleted cards opened in the window
            // are counted too.
            List<Expression<Func<MemCard, bool>>> conditions = new List<Expression<Func<MemCard, bool>>>();
            conditions.Add(p => p.CompID == _WorkContext.CompID);
            conditions.Add(p => p.Id != sanke.Id);


            conditions.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);

            if (!string.IsNullOrEmpty(shopId))
            {
                conditions.Add(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                conditions.Add(p => p.CreateUid == userId);
            }
            #endregion

            #region 售卡统计(会员等级) 购卡订单
            // Card sales cover three order types, and the same list filters both the orders and
            // their payments.
            var orderTypes = new List<int> { (int)OrderType.TYPE_NEW, (int)OrderType.TYPE_YDZF, (int)OrderType.TYPE_LXSH };

            // AsEnumerable makes the shop and operator filters below run in memory over the orders
            // Get returns, and query is enumerated again by each Sum, Any and Select that follows.
            var query = _SellingCardOrderRepository.Get(p => p.CompID == _WorkContext.CompID && orderTypes.Contains(p.OrderType) && p.CreateTime >= _ST && p.CreateTime <= _ET, null, true).AsEnumerable();

            // The shop filter applies only when no operator is given, so an operator filter
            // replaces it.
            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                query = query.Where(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                query = query.Where(p => p.CreateUid == userId);
            }

            // SaleCardAmount sums CardMoney over every matching order whatever its payment status,
            // while SaleCardDetail below uses only payments in normal status, so the two figures
            // can differ.
            _DailyMemberStatisticsDto.SaleCardAmount = query.ToList().Sum(p => p.CardMoney);

            if (query.Any())
            {
                var orderIds = query.Select(p => p.Id).ToList();

                // When no normal payment matches these orders, SaleCardDetail keeps its default.
                if (_OrderPaymentRepository.Contains(p => p.CompID == _WorkContext.CompID && orderTypes.Contains(p.OrderType) && p.OrderStatus == (int)OrderStatus.Normal && orderIds.Contains(p.OrderID)))
                {
                    var pays = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && orderTypes.Contains(p.OrderType) && p.OrderStatus == (int)OrderStatus.Normal && orderIds.Contains(p.OrderID), null, true).ToList();
                    // Payments are grouped by code, with an empty name for codes missing from the
                    // map; for example, payments of 200 and 100 under one code give one row of
                    // 300.
                    _DailyMemberStatisticsDto.SaleCardDetail = pays.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail
                    {
                        code = p.Key,
                        name = payments.ContainsKey(p.Key) ? payments[p.Key] : "",
                        amount = p.Sum(o => o.PayAmount)
                    }).ToList();
                }






            }
            #endregion

            var list = _MemCardRepository.Get(conditions, null, true);
            if (list.Any())
            {

                #region 开卡数量

                #region 开卡统计(会员等级)

                // OpenCardNum counts every card found, while the level detail below leaves out
                // cards whose LevelID equals the walk-in card's Id.
                _DailyMemberStatisticsDto.OpenCardNum = list.Count();

                // One row per LevelID with the number of cards opened at that level; for example,
                // three cards at one level and one at another give rows of 3 and 1.
                _DailyMemberStatisticsDto.OpenCardDetail = list.Where(p => p.LevelID != sanke.Id).GroupBy(p => p.LevelID).Select(p => new OpenCardDetail()
                {
                    level = p.Key,
                    num = p.Count()

                }).ToList();

                var levels = new MemberLevelService(_WorkContext).GetAll(true);
                // Names are filled in from the member levels; a level missing from that list keeps
                // its default name, and Single throws if two levels share an Id.
                _DailyMemberStatisticsDto.OpenCardDetail.ForEach(p =>
                {
                    if (levels.Any(l => l.Id == p.level))
                        p.name = levels.Single(l => l.Id == p.level).LevelName;
                });

                #endregion

                #endregion









            }

            // Fields stay at their defaults when no orders or cards match.
            return _DailyMemberStatisticsDto;
        }
        #endregion


        #endregion

    }
}
