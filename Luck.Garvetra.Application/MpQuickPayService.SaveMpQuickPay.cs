/*
 * Checks and books one quick-pay consume order for a member card. It first resolves the card, then
 * checks the account, level, payment totals, activities and electronic coupons, and returns a
 * status-0 ToResultJson with a code on the first failed check. Along the way it builds the order,
 * payment, activity-log and coupon-use records and changes the member's money and points through
 * repositories. The returned status comes from _UnitOfWork.Commit. After a successful commit it
 * runs follow-up work: cache removal, coupon sync, SMS, WeChat messages, card-package points and
 * ticket printing. After a failed commit it adds gifted coupon quantities back to their cache
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Application;
using Luck.Garvetra.DTO;
using System.Linq.Expressions;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Data;
using System.Data;
using Omu.ValueInjecter;
using Luck.Common.Couponsync;
using Luck.Common.Extensions;
using MySql.Data.MySqlClient;
using Luck.Common.Log4Net;
using Luck.Common.Utility;


namespace Luck.Garvetra.Application
{
    public partial class MpQuickPayService : BusinessService
    {
        /// <summary>The work context under the name this piece reads it by.</summary>
        private Luck.Server.Application.ChainWorkContext WorkContext => _WorkContext;
        /// <summary>
        /// Returns status 1 with code "000000" and the new BillCode in extend when the commit
        /// succeeds, and status 0 with a code otherwise. The method also changes inputDto: it
        /// rewrites Order.MemID and may replace a null Payments list.
        /// </summary>
        public ToResultJson SaveMpQuickPay(QuickConsumeBillDto inputDto)
        {
            // The amount left after activity, zero and single reductions. For example,
            // DiscountMoney 100, ActivityAmount 10, ZeroAmount 0.5 and SingleAmount 4.5 give 85.
            // It is used only as a second accepted value for CouponAmount in the coupon check
            // below.
            decimal payableMoney = inputDto.Order.DiscountMoney - inputDto.Order.ActivityAmount - inputDto.Order.ZeroAmount - inputDto.Order.SingleAmount;
            MemCard member = null;
            // With no MemID the order falls to the company's card whose CardID is "0000".
            // Otherwise the card is looked up by Id. Both lookups skip deleted cards and cards of
            // other companies.
            if (string.IsNullOrEmpty(inputDto.Order.MemID))
            { member = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == WorkContext.CompID); }
            else
            { member = _MemCardRepository.Single(p => p.Id == inputDto.Order.MemID && p.IsDelete == 0 && p.CompID == WorkContext.CompID); }
            // A missing card stops the order before any record is built.
            if (member == null)
            {
                return new ToResultJson(0, "300001");
            }
            // The State check applies only to real member cards; the "0000" card is never rejected
            // for its state.
            if (member.CardID != "0000")
            {
                if (member.State == 1)
                {
                    return new ToResultJson(0, "300031");
                }
            }
            // Writes the resolved card Id back, so the injected order, payments, activity logs and
            // coupon logs all carry it, including on the "0000" path.
            inputDto.Order.MemID = member.Id;

            // now is taken once; it also becomes verify_datetime for every coupon sync item, so
            // all of them share one timestamp.
            long now = DateTime.Now.ToLongValue();
            long currentTime = 0;
            // A CreateTime of 0 means the client sent no time, so the current time is used.
            if (inputDto.Order.CreateTime == 0)
            {
                currentTime = now;
            }
            else
            {
                currentTime = inputDto.Order.CreateTime;
            }
            // date drives the birthday, weekday and day-of-month checks and the coupon use-limit
            // window. currentDate (short form) is compared with PassDate and coupon
            // StartTime/EndTime, while currentTime (long form) is compared with activity
            // ValidStartTime/ValidEndTime.
            DateTime date = currentTime.ToString().ToDate().ToDateTime(DateTime.Now);
            long currentDate = date.ToShortValue();
            // A PassDate of 0 means the card has no expiry; any other value must not be earlier
            // than the order date. The "0000" card skips this check.
            if (member.CardID != "0000")
            {
                if (member.PassDate != 0)
                {
                    if (member.PassDate < currentDate)
                    {
                        return new ToResultJson(0, "300137");
                    }
                }
            }

            // Every card, including "0000", needs an account row, because balances, points and
            // TotalBuy are read from it and written to it later.
            MemberAccount memberAccount = _MemberAccountRepository.Single(p => p.CompID == WorkContext.CompID && p.MemID == member.Id);
            if (memberAccount == null)
            {
                return new ToResultJson(0, "300002");
            }
            // Loads the company's levels and then picks the card's level in memory. Its Id is kept
            // so that after MemberUpgrade a changed member.LevelID can trigger the upgrade SMS.
            MemberLevel memberLevel = _MemberLevelRepository.Get(p => p.CompID == WorkContext.CompID).FirstOrDefault(p => p.Id == member.LevelID && p.IsDelete == 0);
            if (memberLevel == null)
            {
                return new ToResultJson(0, "300101");
            }
            // An empty list stands in for null so the Any, Sum and foreach calls below can run
            // without null checks.
            if (inputDto.Payments == null)
            {
                inputDto.Payments = new List<OrderPaymentDto>();
            }
            // If anything is still owed after the coupon, single, zero and activity reductions, at
            // least one payment is required. For example, 100 - (20 + 0 + 0 + 10) = 70 > 0, so an
            // empty payment list is rejected.
            if (inputDto.Order.DiscountMoney - (inputDto.Order.CouponAmount + inputDto.Order.SingleAmount + inputDto.Order.ZeroAmount + inputDto.Order.ActivityAmount) > 0)
            {
                if (inputDto.Payments == null || !inputDto.Payments.Any())
                {
                    return new ToResultJson(0, "300019");
                }
            }
            #region 验证营销价格计算结果
            // An activity amount with no listed activity is rejected; when activities are listed,
            // the amount is recomputed and compared further down.
            if (inputDto.Activities == null || inputDto.Activities.Count == 0)
            {
                if (inputDto.Order.ActivityAmount > 0)
                {
                    return new ToResultJson(0, "300211");
                }
            }
            // With coupons, CouponAmount must equal the sum of the per-coupon amounts or else
            // equal payableMoney. Coupons of 30 and 20 pass with 50, and with payableMoney 85 they
            // also pass with 85. Without coupons, any positive CouponAmount is rejected.
            if (inputDto.Conpons != null && inputDto.Conpons.Any())
            {
                if (inputDto.Order.CouponAmount != inputDto.Conpons.Sum(p => p.CouponAmount))
                {
                    if (inputDto.Order.CouponAmount != payableMoney)
                    {
                        return new ToResultJson(0, "300212");
                    }
                }
            }
            else
            {
                if (inputDto.Order.CouponAmount > 0)
                {
                    return new ToResultJson(0, "300212");
                }
            }
            #endregion

            #region 线上支付验证
            // Payment codes treated as online. The same array is used later to decide which
            // payment records are matched against tbl_quickpaylog.
            string[] onlinePaymentType = new string[]
                {
                    "010",
                    "020",
                    "200",
                    "300"
                };
            // Single requires that the payment list hold at most one payment with an online code.
            if (inputDto.Payments.Any(p => onlinePaymentType.Contains(p.PaymentCode)))
            {
                OrderPaymentDto onlinepay = inputDto.Payments.Single(p => onlinePaymentType.Contains(p.PaymentCode));
                // A PayContent already stored on an existing OrderPayment is refused, so the same
                // online transaction cannot be booked onto a second order. An empty PayContent is
                // not checked.
                if (!string.IsNullOrEmpty(onlinepay.PayContent))
                {
                    if(_OrderPaymentRepository.Single(p=>p.PayContent== onlinepay.PayContent, true)!=null)
                    {
                        return new ToResultJson(0, "990113");
                    }
                }
            }
            #endregion

            #region 验证支付合计与实际支付合计一致
            // Reductions plus all payments must add up to DiscountMoney exactly. For example, 100
            // = 20 coupon + 0 + 0 + 10 activity + 70 paid passes, while a payment total of 69 is
            // rejected.
            decimal allpayTotalMoney = inputDto.Payments.Sum(p => p.PayAmount);
            if (inputDto.Order.DiscountMoney != inputDto.Order.CouponAmount + inputDto.Order.SingleAmount + inputDto.Order.ZeroAmount + inputDto.Order.ActivityAmount + allpayTotalMoney)
            {
                return new ToResultJson(0, "300032");
            }
            #endregion
            // isOnline is true when either helper reports true for these payments. When it is
            // true, balance and point shortfalls and the 满减券 quota shortfall are not rejected, the
            // 满减券 quota is not reduced, and coupons whose State is 1 are still accepted.
            bool isOnline = GetHasOrderTodo(inputDto.Payments);
            if (!isOnline)
            {
                isOnline = GetHasOrderTemp(inputDto.Payments);
            }
            // InjectFrom runs after the initializer, so same-named properties of inputDto.Order
            // overwrite these defaults. The assignments below run after it and always win.
            OrderLog model = new OrderLog { IsResting = 1, Status = (int)OrderStatusEnum.已完成, LogisticsWay = (int)LogisticsWayEnum.自提, Postage = 0.00m };
            model.InjectFrom(inputDto.Order);
            model.Create(WorkContext.User);
            // The Id must be set before BillCode, because the bill code is generated from it.
            model.Id = IdWorker.Current.nextId();
            model.BillCode = SingleNumGenerator.AutoGenerateBillCode(model.Id, BillTypeEnum.Consume);
            model.ShopID = WorkContext.ShopID;
            model.Source = (int)ChannelTypeEnum.微信;
            model.OrderType = (int)OrderTypeEnum.纳钱小程序;
            model.OpenID = inputDto.OpenID;
            // The "0000" card may not pay with "002" or "003", may not use coupons, and earns no
            // points.
            if (member.CardID == "0000")
            {
                if (inputDto.Payments.Any(p => p.PaymentCode == "002") ||
                    inputDto.Payments.Any(p => p.PaymentCode == "003"))
                {
                    return new ToResultJson(0, "300039");
                }
                if (inputDto.Conpons != null && inputDto.Conpons.Any())
                {
                    return new ToResultJson(0, "300041");
                }
                model.TotalPoint = 0;//非会员无法获得积分
            }
            else
            {

                // A "002" payment is charged against the account Money. A shortfall is rejected
                // only when isOnline is false. The daily-limit result is returned unchanged when
                // its status is 0, and only then is the balance deduction staged.
                if (inputDto.Payments.Any(p => p.PaymentCode == "002"))
                {
                    var charge = inputDto.Payments.FirstOrDefault(p => p.PaymentCode == "002");
                    //验证余额
                    if (charge.PayAmount > memberAccount.Money)
                    {
                        if (!isOnline)
                        {
                            return new ToResultJson(0, "300033");
                        }
                    }
                    var dmuLlimitResult = DailyMoneyUseLimit(member.Id, charge.PayAmount);
                    if (dmuLlimitResult.status == 0)
                    {
                        return dmuLlimitResult;
                    }
                    UpdateMemberMoney(model, memberAccount, MoneyChangeTypeEnum.会员消费, charge.PayAmount, I18n.T("会员余额支付扣减余额"), isOnline, 0, false);
                }
                decimal allpointmount = 0;
                // A "003" payment is turned into points. PointOffsetCashPrecent must not be 0
                // because it is the divisor. For example, PayAmount 10 and PointOffsetCashPrecent
                // 0.01 give 1000 points, rounded to PointPrecision. A shortfall is rejected only
                // offline. The points are passed negated to deduct them.
                if (inputDto.Payments.Any(p => p.PaymentCode == "003"))
                {
                    var charge = inputDto.Payments.FirstOrDefault(p => p.PaymentCode == "003");
                    decimal pointnum = 0;
                    if (SysArguments.PointOffsetCashPrecent == 0)
                    {
                        return new ToResultJson(0, "300057");
                    }
                    pointnum = (charge.PayAmount / SysArguments.PointOffsetCashPrecent).Precision(SysArguments.PointPrecision);

                    //验证积分
                    if (pointnum > memberAccount.Point)
                    {
                        if (!isOnline)
                        {
                            return new ToResultJson(0, "300034");
                        }
                    }
                    // Keeps the cash value paid with points so that it is left out of the points
                    // earned below.
                    allpointmount = charge.PayAmount;
                    UpdateMemberPoint(model, memberAccount, PointChangeTypeEnum.积分支付, pointnum * -1, I18n.T("会员积分支付扣减积分"), isOnline);
                }
                //计算积分赠送数额
                if (memberLevel.PointPercent == 0)
                {
                    model.TotalPoint = 0;
                }
                else
                {
                    model.TotalPoint = ((model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount - allpointmount) * memberLevel.PointPercent).Precision(SysArguments.PointPrecision);
                }
                // The award call runs even when TotalPoint is 0.
                UpdateMemberPoint(model, memberAccount, PointChangeTypeEnum.消费获得, model.TotalPoint, I18n.T(string.Format("会员{0}获得积分", LuckEnumUtil.ConvertToDesc((OrderTypeEnum)model.OrderType))));
                // TotalBuy grows by every payment except the points payment "003".
                memberAccount.TotalBuy += inputDto.Payments.Where(p => p.PaymentCode != "003").Sum(p => p.PayAmount);
            }
            #region 创建支付记录
            // One OrderPayment per input payment, copied by InjectFrom and then tied to this
            // order's Id, type, shop and member with OrderStatus 0.
            foreach (OrderPaymentDto opdto in inputDto.Payments)
            {
                OrderPayment paymentModel = new OrderPayment();
                paymentModel.InjectFrom(opdto);
                paymentModel.Id = IdWorker.Current.nextId();
                paymentModel.OrderType = model.OrderType;
                paymentModel.OrderStatus = 0;
                paymentModel.OrderID = model.Id;
                paymentModel.ShopID = model.ShopID;
                paymentModel.MemID = model.MemID;
                paymentModel.Create(WorkContext.User);
                //线上支付交易流水
                if (onlinePaymentType.Contains(paymentModel.PaymentCode))
                {
                    Luck.Server.Domain.Entities.QuickPayLog quickpaylog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<Luck.Server.Domain.Entities.QuickPayLog>(string.Format("select * from tbl_quickpaylog where FlowNo='{0}'", MySqlHelper.EscapeString(paymentModel.PayContent ?? string.Empty)));
                    if (quickpaylog != null)
                    {
                        if ((decimal.Parse(quickpaylog.Ammount) / 100) != paymentModel.PayAmount)
                        {
                            return new ToResultJson(0, "300916");
                        }
                    }
                }
                _OrderPaymentRepository.Create(paymentModel);
            }
            #endregion


            // GiveConpon fills both lists through ref. gifts is read only when the commit fails,
            // to add quantities back to the cache; ticketmsgcard is passed to the coupon template
            // message after a successful commit.
            List<object> gifts = new List<object>();
            List<object> ticketmsgcard = new List<object>();

            #region 创建优惠记录

            if (inputDto.Activities != null && inputDto.Activities.Any())
            {
                // Unless BirthdayActivityRule is 3, at most one activity is allowed; with rule 3,
                // at most two. This matches the later limit of one birthday (ValidType 4) activity
                // plus one other.
                if (SysArguments.BirthdayActivityRule != 3 && inputDto.Activities.Count >= 2)
                {
                    return new ToResultJson(0, "300044");
                }
                if (SysArguments.BirthdayActivityRule == 3 && inputDto.Activities.Count > 2)
                {
                    return new ToResultJson(0, "300044");
                }
                List<string> useActivityIds = new List<string>();
                // Every listed ActId must be an enabled, undeleted activity of ActType 1 in this
                // company; the first one that fails is reported by its ActName.
                foreach (OrderUseActivityDto item in inputDto.Activities)
                {
                    if (_ActivityRepository.Contains(p =>
                        p.Id == item.ActId
                        && p.CompID == WorkContext.CompID
                        && p.ActType == 1
                        && p.IsEnable == 1
                        && p.IsDelete == 0))
                    {
                        useActivityIds.Add(item.ActId);
                    }
                    else
                    {
                        return new ToResultJson(0, "300036", string.Format("优惠活动[{0}]不存在", item.ActName));
                    }

                }
                // Recomputes the reduction from stored activity data rather than trusting the
                // client. With IsReduceAmount and SubIsDouble both 1, the reduction repeats per
                // full LimitUsedAmount: DiscountMoney 250, LimitUsedAmount 100 and ReduceAmount 10
                // give floor(2.5) × 10 = 20. Otherwise ReduceAmount counts once.
                decimal useActivityAmount = 0;
                var useActivities = _ActivityRepository.Get(p => p.CompID == WorkContext.CompID && useActivityIds.Contains(p.Id));
                if (useActivities != null && useActivities.Count > 0)
                {
                    foreach (Activity a in useActivities)
                    {
                        if (a.IsReduceAmount == 1 && a.SubIsDouble == 1)
                        {
                            useActivityAmount += Math.Floor(model.DiscountMoney / a.LimitUsedAmount) * a.ReduceAmount;
                        }
                        else
                        {
                            useActivityAmount += a.ReduceAmount;
                        }
                    }
                }
                // Caps the reduction at the order amount, so an activity cannot reduce below zero.
                if (useActivityAmount > model.DiscountMoney)
                {
                    useActivityAmount = inputDto.Order.DiscountMoney;
                }
                // The client's ActivityAmount must match the recomputed value exactly.
                if (inputDto.Order.ActivityAmount != useActivityAmount)
                {
                    return new ToResultJson(0, "300211");
                }
                //验证活动有效时间
                if (useActivities.Any(p => p.IsEnable == 0))
                {
                    return new ToResultJson(0, "300030", string.Format("优惠活动[{0}]不满足使用条件", useActivities.Where(p => p.IsEnable == 0).Select(p => p.ActName).ToList().ListToString("，")));
                }
                // LimitShop and LimitLevel are comma lists. They are only used when the matching way
                // is not 1 (all).
                if (useActivities.Any(p => p.LimitShopWay != 1 && (p.LimitShop.Split(',').Any(shopid => shopid == WorkContext.ShopID) == false)))
                {
                    return new ToResultJson(0, "300042", string.Format("优惠活动[{0}]指定门店不包含当前门店", useActivities.Where(p => p.LimitShopWay != 1 && (p.LimitShop.Split(',').Any(shopid => shopid == WorkContext.ShopID) == false)).Select(p => p.ActName).ToList().ListToString("，")));
                }
                // LevelID is matched against each comma-separated item as an exact string.
                if (useActivities.Any(p => p.LimitLevelWay != 1 && (p.LimitLevel.Split(',').Any(lid => lid == member.LevelID) == false)))
                {
                    return new ToResultJson(0, "300043", string.Format("优惠活动[{0}]指定等级不包含当前会员等级", useActivities.Where(p => p.LimitLevelWay != 1 && (p.LimitLevel.Split(',').Any(lid => lid == member.LevelID) == false)).Select(p => p.ActName).ToList().ListToString("，")));
                }
                // Birthday activities (ValidType 4) need a real member card, may appear only once,
                // and the order date's month and day must equal the card's birthday fields.
                if (useActivities.Any(p => p.ValidType == 4))
                {
                    if (member.CardID == "0000")
                    {
                        return new ToResultJson(0, "300040");
                    }
                    if (useActivities.Where(p => p.ValidType == 4).Count() > 1)
                    {
                        return new ToResultJson(0, "300029");
                    }
                    int day = date.Day;
                    int month = date.Month;
                    if (member.BirthdayMonth != month || member.BirthdayDay != day)
                    {
                        return new ToResultJson(0, "300025");
                    }
                }
                // At most one activity that is not ValidType 4 may be used, and currentTime must
                // fall inside its start and end. ValidType 2 lists weekdays by the DayOfWeek
                // number (Sunday 0, so Wednesday is "3"). ValidType 3 lists days of the month (the
                // 15th is "15").
                if (useActivities.Any(p => p.ValidType != 4))
                {
                    if (useActivities.Where(p => p.ValidType != 4).Count() > 1)
                    {
                        return new ToResultJson(0, "300028");
                    }
                    if (useActivities.Any(p => p.ValidStartTime > currentTime || p.ValidEndTime < currentTime))
                    {
                        return new ToResultJson(0, "300038", string.Format("优惠活动[{0}]不在有效期内", useActivities.Where(p => p.ValidStartTime > currentTime || p.ValidEndTime < currentTime).Select(p => p.ActName).ToList().ListToString("，")));
                    }
                    string currentDayOfWeek = ((int)date.DayOfWeek).ToString();
                    if (useActivities.Any(p => p.ValidType == 2 && p.ValidDays.Split(',').Contains(currentDayOfWeek) == false))
                    {
                        return new ToResultJson(0, "300038", string.Format("优惠活动[{0}]不在有效期内", useActivities.Where(p => p.ValidType == 2 && p.ValidDays.Split(',').Contains(currentDayOfWeek) == false).Select(p => p.ActName).ToList().ListToString("，")));
                    }
                    string currentDay = date.Day.ToString();
                    if (useActivities.Any(p => p.ValidType == 3 && p.ValidDays.Split(',').Contains(currentDay) == false))
                    {
                        return new ToResultJson(0, "300038", string.Format("优惠活动[{0}]不在有效期内", useActivities.Where(p => p.ValidType == 3 && p.ValidDays.Split(',').Contains(currentDay) == false).Select(p => p.ActName).ToList().ListToString("，")));
                    }
                }


                // Writes one ActivityLog per activity. Each log carries the whole
                // useActivityAmount rather than a per-activity share. Money, point and coupon
                // gifts go only to real member cards.
                foreach (Activity a in useActivities)
                {
                    ActivityLog log = new ActivityLog()
                    {
                        Id = IdWorker.Current.nextId(),
                        BillCode = model.BillCode,
                        OrderID = model.Id,
                        OrderType = model.OrderType,
                        ActId = a.Id,
                        ActType = a.ActType,
                        MemID = model.MemID,
                        ShopID = model.ShopID,
                        ReduceAmount = useActivityAmount
                    };
                    if (member.CardID != "0000")
                    {
                        if (a.IsGiveMoney == 1)
                        {
                            // With ActIsDouble the gift repeats per full LimitUsedAmount and the
                            // result is written back onto a.GiveMoney. For example, 250 / 100
                            // gives 2 × GiveMoney.
                            if (a.ActIsDouble == 1)
                            {
                                a.GiveMoney = Math.Floor(model.DiscountMoney / a.LimitUsedAmount) * a.GiveMoney;
                            }
                            UpdateMemberMoney(model, memberAccount, MoneyChangeTypeEnum.有奖消费赠送, a.GiveMoney, I18n.T("会员消费有礼赠送余额"), false, 0, false);
                        }
                        if (a.IsGivePoint == 1)
                        {
                            // PointIsDouble scales GivePoint the same way; for example, GivePoint
                            // 5 at 250 / 100 becomes 10. The gift is then added to the order's
                            // TotalPoint.
                            if (a.PointIsDouble == 1)
                            {
                                a.GivePoint = Math.Floor(model.DiscountMoney / a.LimitUsedAmount) * a.GivePoint;
                            }
                            UpdateMemberPoint(model, memberAccount, PointChangeTypeEnum.有奖消费赠送, a.GivePoint, I18n.T("会员消费有礼赠送积分"));
                            model.TotalPoint += a.GivePoint;
                        }
                        if (a.IsGiveConpon == 1)
                        {
                            GiveConpon(a, member, log, ref gifts, ref ticketmsgcard);
                        }
                    }

                    log.Create(WorkContext.User);
                    _ActivityLogRepository.Create(log);
                }
            }
            #endregion

            #region 电子优惠券核销、添加使用记录

                // Collects the coupons to report to the external sync after a successful commit.
                LuckCouponsyncResponse luckcouponsyncItem;
                List<LuckCouponsyncResponse> luckcouponsyncList = new List<LuckCouponsyncResponse>();
            if (inputDto.Conpons != null && inputDto.Conpons.Any())
            { 
                // With IsAllowUseManyConpon 0, an order may carry only one coupon.
                if (SysArguments.IsAllowUseManyConpon == 0 && inputDto.Conpons.Count > 1)
                {
                    return new ToResultJson(0, "300139");
                }
                List<string> useConponSendIds = new List<string>();
                foreach (OrderUseConponDto item in inputDto.Conpons)
                {
                    // Each ConponSendId must belong to this company and this member and must not
                    // be transferred. A send log with State 1 is accepted only when isOnline is
                    // true.
                    if (_ConponSendLogRepository.Contains(p =>
                       p.Id == item.ConponSendId
                       && p.CompID == WorkContext.CompID
                       && p.MemID == model.MemID
                       && (isOnline == true ? true : p.State != 1)
                       && p.IsTransferred == 0))
                    {
                        //满减券or代金券 判断余额
                        if (!isOnline)
                        {
                            // Offline, a 满减券 coupon whose remaining Quota is less than the
                            // requested amount is rejected; for example, Quota 20 with a request
                            // of 30.
                            if (_ConponSendLogRepository.Contains(p =>
                                p.Id == item.ConponSendId
                                && p.Category == (int)ConponCategoryEnum.满减券
                                && p.Quota < item.CouponAmount
                                && p.IsTransferred == 0))
                            {
                                return new ToResultJson(0, "300147", string.Format("电子优惠券号[{0}]可抵扣额度不足", item.ConponCode));
                            }
                        }
                        useConponSendIds.Add(item.ConponSendId);
                    }
                    else
                    {
                        return new ToResultJson(0, "300140", string.Format("电子优惠券号[{0}]不存在", item.ConponCode));
                    }
                }
                // At most one 代金券 per order, and a 代金券 cannot be combined with a 满减券.
                List<ConponSendLog> confriendlylogarr = _ConponSendLogRepository.Get(p => p.CompID == WorkContext.CompID
                    && useConponSendIds.Contains(p.Id)
                    && p.IsTransferred == 0);
                if (confriendlylogarr.Count(p => p.Category == (int)ConponCategoryEnum.代金券) > 1)
                {
                    return new ToResultJson(0, "300138");
                }
                if (confriendlylogarr.Any(p => p.Category == (int)ConponCategoryEnum.代金券))
                {
                    if (confriendlylogarr.Any(p => p.Category == (int)ConponCategoryEnum.满减券))
                    {
                        return new ToResultJson(0, "300136");
                    }
                }

                //如果有范围外的不能使用
                if (confriendlylogarr.Any(p => p.EndTime < currentDate || p.StartTime > currentDate))
                {
                    return new ToResultJson(0, "300141", string.Format("电子优惠券号[{0}]不在有效期内", confriendlylogarr.Where(p => p.EndTime < currentDate || p.StartTime > currentDate).ToList().Select(p => p.ConponCode).ListToString("，")));
                }

                // Checks the coupon definitions: none may be deleted, only the 代金券 and 满减券
                // categories are accepted, and the WithUseAmount threshold is compared with the
                // amount left after activity, zero and single reductions.
                List<string> conponIds = confriendlylogarr.Select(p => p.ConponID).ToList();
                var conponarr = _ConponInfoRepository.Get(p => p.CompID == WorkContext.CompID && conponIds.Contains(p.Id));
                if (conponarr.Any(p => p.IsDelete == 1))
                {
                    return new ToResultJson(0, "300146", string.Format("电子优惠券[{0}]可用状态异常", conponarr.Where(p => p.IsDelete == 1).ToList().Select(p => p.Title).ListToString("，")));
                }
                if (conponarr.Any(p => p.Category != (int)ConponCategoryEnum.代金券 && p.Category != (int)ConponCategoryEnum.满减券))
                {
                    return new ToResultJson(0, "300144", string.Format("电子优惠券[{0}]类型不支持消费", conponarr.Where(p => p.Category != (int)ConponCategoryEnum.代金券 && p.Category != (int)ConponCategoryEnum.满减券).ToList().Select(p => p.Title).ListToString("，")));
                }
                //如果满金额不足，那么不允许消费
                decimal discountMoney = model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount;
                if (conponarr.Any(p => p.WithUseAmount > discountMoney))
                {
                    return new ToResultJson(0, "300143", string.Format("电子优惠券[{0}]不满足使用门槛", conponarr.Where(p => p.WithUseAmount > discountMoney).ToList().Select(p => p.Title).ListToString("，")));
                }
                //如果不是所有商品都可用，那么不允许消费
                if (conponarr.Any(p => p.LimitGoodsWay != 1))
                {
                    return new ToResultJson(0, "300142", string.Format("电子优惠券[{0}]存在限制条件不能使用", conponarr.Where(p => p.LimitGoodsWay != 1).ToList().Select(p => p.Title).ListToString("，")));
                }
                //指定商品不可用不能使用
                if (conponarr.Any(p => p.LimitGoods != ""))
                {
                    return new ToResultJson(0, "300142", string.Format("电子优惠券[{0}]存在限制条件不能使用", conponarr.Where(p => p.LimitGoods != "").ToList().Select(p => p.Title).ListToString("，")));
                }
                //现场使用时间检查
                foreach (ConponInfo conpon in conponarr)
                {
                    if (conpon.IsLimitUse == 1)
                    {
                        long starttime = date.AddDays(1 - conpon.LimitUseDays).ToShortValue() * 1000000L;
                        int useCount = _ConponUseLogRepository.GetAll().Where(p => p.CompID == WorkContext.CompID && p.CreateTime >= starttime && p.ConponID == conpon.Id && p.MemID == member.Id).Count();
                        if (useCount > conpon.LimitUseCount - confriendlylogarr.Count(p => p.ConponID == conpon.Id))
                        {
                            return new ToResultJson(0, "300145", string.Format("电子优惠券[{0}]超出限用张数", conpon.Title));
                        }
                    }
                }
                //开始记录卡券的使用记录
                Dictionary<string, ConponInfo> shopconponid = new Dictionary<string, ConponInfo>();
                foreach (OrderUseConponDto item in inputDto.Conpons)
                {
                    // Reloads each send log singly so that its State, UseTime and Quota can be
                    // changed and updated.
                    ConponSendLog sendLog = _ConponSendLogRepository.Single(p => p.Id == item.ConponSendId
                                   && p.CompID == WorkContext.CompID
                                   && p.MemID == model.MemID
                                   && p.IsTransferred == 0);
                    ConponInfo sitem;
                    if (shopconponid.Keys.Contains(sendLog.ConponID))
                    {
                        sitem = shopconponid[sendLog.ConponID];
                    }
                    else
                    {
                        sitem = conponarr.FirstOrDefault(p => p.Id == sendLog.ConponID);
                    }
                    ConponUseLog conponuselog = new ConponUseLog();
                    conponuselog.Id = IdWorker.Current.nextId();
                    conponuselog.BillCode = model.BillCode;
                    conponuselog.OrderID = model.Id;
                    conponuselog.MemID = model.MemID;
                    conponuselog.ShopID = model.ShopID;
                    conponuselog.ConponID = sendLog.ConponID;
                    conponuselog.ConponSendID = sendLog.Id;
                    conponuselog.Create(WorkContext.User);
                    //如果是代金券，需要把领取记录设置为已使用
                    if (sitem.Category == (int)ConponCategoryEnum.代金券)
                    {
                        sendLog.State = 1;
                        sendLog.UseTime = model.CreateTime;
                        sitem.UsedCount += 1;
                        conponuselog.ConponQuota = sendLog.Quota;
                    }
                    //满减券，更新领取的金额
                    if (sitem.Category == (int)ConponCategoryEnum.满减券)
                    {
                        sendLog.UseTime = model.CreateTime;
                        conponuselog.ConponQuota = item.CouponAmount;
                        if (!isOnline)
                        {
                            sendLog.Quota = sendLog.Quota - item.CouponAmount;
                        }
                        if (sendLog.Quota > 0)
                        {
                            //不允许多次使用
                            if (sitem.IsAllowManyTimesUse == 0)
                            {
                                sendLog.State = 1;
                                sitem.UsedCount += 1;
                            }
                        }
                        else
                        {
                            sendLog.State = 1;
                            sitem.UsedCount += 1;
                        }
                    }
                    _ConponUseLogRepository.Create(conponuselog);
                    _ConponSendLogRepository.Update(sendLog);

                    // Only codes longer than 8 characters are queued for sync. Money is sent as
                    // integer hundredths through Convert.ToInt32, so 85.5 becomes 8550.
                    if (sendLog.ConponCode.Length > 8)
                    {
                        luckcouponsyncItem = new LuckCouponsyncResponse();
                        luckcouponsyncItem.compid = WorkContext.CompID;
                        luckcouponsyncItem.couponlog_id = sendLog.Id;
                        luckcouponsyncItem.coupon_no = sendLog.ConponCode;
                        luckcouponsyncItem.verify_datetime = now.ToString();
                        luckcouponsyncItem.order_no = model.BillCode;
                        luckcouponsyncItem.total_money = Convert.ToInt32(model.TotalMoney * 100);
                        luckcouponsyncItem.discount_money = Convert.ToInt32(model.DiscountMoney * 100);
                        luckcouponsyncItem.coupon_amount = Convert.ToInt32(item.CouponAmount * 100);
                        luckcouponsyncList.Add(luckcouponsyncItem);
                    }
                    if (!shopconponid.Keys.Contains(sendLog.ConponID))
                    {
                        shopconponid.Add(sendLog.ConponID, sitem);
                    }
                    else
                    {
                        shopconponid[sendLog.ConponID] = sitem;
                    }
                }
                foreach (string ci in shopconponid.Keys)
                {
                    _ConponInfoRepository.Update(shopconponid[ci]);
                }
            }
            #endregion
            // The upgrade and write-off run after all balance and point changes, so CurrentMoney
            // and CurrentPoint snapshot the final account values.
            MemberUpgrade(member, memberAccount, "", "", true);
            CardTicketWriteOff(model);
            model.CurrentMoney = memberAccount.Money;
            model.CurrentPoint = memberAccount.Point;
            // Profit counts every payment except the points payment "003", the same total that was
            // added to TotalBuy.
            model.Profit = inputDto.Payments.Where(p => p.PaymentCode != "003").Sum(p => p.PayAmount);
            model.PlateNumber = member.PlateNumber;

            #region 更新操作，为了提高并发速度，把所有的操作在末尾一次性提交

            // Member, account and order go through the repositories only here, after all checks
            // have passed.
            _MemCardRepository.Update(member);
            _MemberAccountRepository.Update(memberAccount);
            _OrderLogRepository.Create(model);

            // With "1", the order is queued as a task holding JSON snapshots, including a copy of
            // the card with Remark cleared. Any other value runs OrderLogicDealwithAsync inline,
            // which fills the daughter-card lists through ref. Card-package points further down
            // run only for "0", so an empty setting takes the inline path but skips that step.
            string OrderTaskAsync = Configs.AppSettingsValue("OrderTaskAsync", "");
            List<MemCard> daughtercardlist = new List<MemCard>();
            List<MemberAccount> daughtercardaccountlist = new List<MemberAccount>();
            if (OrderTaskAsync == "1")
            {
                MemCard itm = new MemCard();
                itm.InjectFrom(member);
                itm.Remark = string.Empty;
                OrderTaskQueue task = new OrderTaskQueue
                {
                    Id = IdWorker.Current.nextId(),
                    OrderType = (int)OrderTypeEnum.纳钱小程序,
                    OrderInfo = Newtonsoft.Json.JsonConvert.SerializeObject(model),
                    StaffData = Newtonsoft.Json.JsonConvert.SerializeObject(inputDto.Staffs),
                    CompID = model.CompID,
                    CompCode = WorkContext.CompCode,
                    CreateTime = model.CreateTime,
                    State = (int)OrderTaskStateEnum.正在进行,
                    PayMentInfo = Newtonsoft.Json.JsonConvert.SerializeObject(inputDto.Payments),
                    MemberInfo = Newtonsoft.Json.JsonConvert.SerializeObject(itm),
                    MemberAccountInfo = Newtonsoft.Json.JsonConvert.SerializeObject(memberAccount),
                    MasterID = model.CreateUid,
                    ShopID = model.ShopID,
					MemLevelInfo=memberLevel.Id
                };
                _IOrderTaskQueueRepository.Create(task);
            }
            else
            {
                OrderTaskQueueService orderqueueservice = new OrderTaskQueueService(WorkContext);
                orderqueueservice.OrderLogicDealwithAsync(
                    (int)OrderTypeEnum.纳钱小程序,
                    model,
                    null,
                    null,
                    null,
                    null,
                    null,
                    inputDto.Staffs,
                    null,
                    inputDto.Payments,
                    member,
                    memberAccount,
                    ref daughtercardlist,
                    ref daughtercardaccountlist);
            }
            // Staff commission is computed here whichever branch ran above.
            OrderTaskQueueService taskservice = new OrderTaskQueueService(WorkContext);
            taskservice.ConsumeCalculateStaffCommissionSynchro(
                (int)OrderTypeEnum.纳钱小程序,
                model,
                null,
                null,
                null,
                null,
                null,
                inputDto.Staffs,
                null,
                inputDto.Payments,
                member);

            #endregion

            ToResultJson result = new ToResultJson(1, "000000");
            // The order's final status is the commit result; everything below depends on it.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                // After a commit, failures in the follow-up work below are logged or ignored and
                // do not change the status already set.
                result.extend = model.BillCode;
                RemoveCacheList();
                new ShopMerchantCodeService(WorkContext).LuckPayMentQuickPayEditNew(model.Id, model.BillCode, model.OrderType, model.Source);

                if (luckcouponsyncList != null && luckcouponsyncList.Any())
                {
                    // Coupon sync runs only for one agent account. A non-1 result is logged per
                    // coupon. An exception stops the remaining items, and the whole list is
                    // logged.
                    if (!string.IsNullOrWhiteSpace(WorkContext.AgentAccount) && WorkContext.AgentAccount == "fengfu")
                    {
                        try
                        {
                            foreach (LuckCouponsyncResponse luckcouponsyncItem1 in luckcouponsyncList)
                            {
                                LuckCouponsyncResult luckcouponsyncresult = LuckCouponsync.LuckCounponSync(luckcouponsyncItem1);
                                if (luckcouponsyncresult.status != 1)
                                {
                                    LoggerHelper.Redis("优惠券核销通知第三方--接口失败：" + luckcouponsyncresult.msg + ",参数:" + Newtonsoft.Json.JsonConvert.SerializeObject(luckcouponsyncItem1));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Error("优惠券核销通知第三方--接口失败：" + ex.Message.ToString() + ",参数:" + Newtonsoft.Json.JsonConvert.SerializeObject(luckcouponsyncList), null);
                        }
                    }
                }
                //发送短信(消费引发的变化，会收到2条短信，一条会员卡变化短信，一条会员等级升级短信（如果符合升级规则的，会得到此短信））
                if (!string.IsNullOrEmpty(member.Mobile) && member.Mobile.IsMobile())
                {
                    if (SysArguments.IsSystemSMS == 1)
                    {
                        this.SMSSend(model, member, memberAccount, "HYKSXFTZ");
                        if (member.LevelID != memberLevel.Id)
                        {
                            this.SMSSend(model, member, memberLevel, "HYSJJTZ");
                        }
                    }
                }
                //发送微信通知
                this.WxPushMsg(model, member, memberAccount, "HYXFTX");
                try
                {
                    // A template message needs both app ids and an openid. An active global
                    // template allows sending, but when AuthType is 1 the company template must
                    // also be active. With no global template, only AuthType 1 falls back to the
                    // company template, whose temp_code is then used.
                    if (!string.IsNullOrWhiteSpace(WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(WorkContext.OriginalAppID))
                    {
                        string openid = new WxMemberService(WorkContext).GetOpenID(member.Id, WorkContext.AuthorizerAppID);
                        if (!string.IsNullOrWhiteSpace(openid))
                        {
                            #region 消费通知 -- 类目消息模板
                            WxPushMsgCategoryTemplate Template = new WxPushMsgCategoryTemplateService(WorkContext).GetTemplateByTempKey("SPXFTZ");
                            bool issend = false;
                            if (Template != null)
                            {
                                if (!string.IsNullOrWhiteSpace(Template.id) && Template.state == 1)
                                {
                                    issend= true;
                                    if (WorkContext.AuthType == 1)
                                    {
                                        WxPushMsgCategoryTemplate Template1 = new WxPushMsgCategoryTemplateService(WorkContext).FindWxPushMsgCategoryTemplateInfo("SPXFTZ", WorkContext.CompID);
                                        if (Template1 != null && !Template1.id.IsNullOrWhiteSpace() && Template1.state == 1)
                                        {
                                            issend= true;
                                        }
                                        else
                                        {
                                            issend= false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (WorkContext.AuthType == 1)
                                {
                                    Template = new WxPushMsgCategoryTemplateService(WorkContext).FindWxPushMsgCategoryTemplateInfo("SPXFTZ", WorkContext.CompID);
                                    if (Template != null && !Template.id.IsNullOrWhiteSpace() && Template.state == 1)
                                    {
                                        issend = true;
                                    }
                                    else
                                    {
                                        issend = false;
                                    }
                                }
                            }
                            if (issend)
                            {
                                #region 组模板消息企业状态信息
                                // The level is reloaded by member.LevelID after MemberUpgrade, so
                                // LevelName shows any new level.
                                MemberLevel _memberLevel = _MemberLevelRepository.Single(p => p.CompID == WorkContext.CompID && p.Id == member.LevelID && p.IsDelete == 0, true);


                                SendCategoryTemplateDto _mb = new SendCategoryTemplateDto();
                                _mb.CardName = member.CardName;
                                _mb.Sex = member.Sex == 0 ? "女" : member.Sex == 1 ? "男" : "保密";
                                _mb.CardID = member.CardID;
                                // The last three characters of CardID; for example, "12345678"
                                // gives "678".
                                _mb.EndCardID = member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID;
                                _mb.PlateNumber = member.PlateNumber;
                                _mb.LevelName = _memberLevel == null ? "" : _memberLevel.LevelName;
                                _mb.Money = model.CurrentMoney;
                                _mb.Point = model.CurrentPoint;
                                _mb.ConsumptionTotalMoney = model.TotalMoney;
                                // The real amount is DiscountMoney minus all reductions; for
                                // example, 100 - (20 + 0 + 0 + 10) = 70. PreferentialMoney is
                                // TotalMoney minus that.
                                _mb.ConsumptionRealMoney = model.DiscountMoney - (model.CouponAmount + model.SingleAmount + model.ZeroAmount + model.ActivityAmount);
                                _mb.PreferentialMoney = _mb.ConsumptionTotalMoney - _mb.ConsumptionRealMoney;
                                _mb.GetPoint = model.TotalPoint;
                                _mb.CreateTime = model.CreateTime;
                                _mb.ShopName = WorkContext.ShopName;
                                _mb.PayInfo = GetPayInfo(model);
                                _mb.GoodsInfos = GetWxTemplateGoodsConsumeDetail(model, false, false);
                                _mb.OrderCode = model.BillCode;
                                _mb.Id = model.Id;

                                //发送模板消息 消费通知--启用字段
                                Luck.Weixin.DTO.ErrorMessage errorMsg = new WxPushMsgCategoryTemplateService(WorkContext).SendCategoryTemplate(_mb, openid, WorkContext.OriginalAppID, "SPXFTZ", Template.temp_code, "");
                                if (!errorMsg.IsSuccess)
                                {
                                    LoggerHelper.Redis("模板消息SPXFTZ发送失败token:" + WorkContext.OriginalAppID + ",code:" + errorMsg.errcode + ",msg:" + errorMsg.ChineseMessage + ",订单号：" + model.BillCode + "企业ID：" + WorkContext.CompID);
                                }
                                #endregion
                            }
                            // Coupon template messages are sent whether or not the consume
                            // template was sent.
                            new BusinessService(WorkContext).SendWxCategoryTemplateForConpon(ticketmsgcard, member);

                            #endregion
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error(string.Format("类目消息模板发送失败：{0}", ex.Message), ex);
                }



                #region 积分发送队列不可用，改为直接发
                //发送积分卡包卡积分（子卡消费，积分全部进入父卡）
                if (OrderTaskAsync == "0")
                {
                    // The main card and each daughter card gathered by the inline order logic
                    // receive card-package points, and the main card is passed along with each
                    // daughter card.
                    this.UpdateCardPackagePoint(model, member, memberAccount);
                    foreach (MemCard item in daughtercardlist)
                    {
                        MemberAccount accountitem = daughtercardaccountlist.Where(p => p.MemID == item.Id).FirstOrDefault();
                        this.UpdateCardPackagePoint(model, item, accountitem, member);
                    }
                }
                #endregion
                #region   创建小票信息写入打印机缓存
                // Printing errors are caught and logged so they cannot change the result of a
                // committed order.
                try
                {
                    dynamic ticketorderinfo = CreateTicketMsg(model, false);
                    MPConsumeCloudPrinting(ticketorderinfo, Luck.Utils.Printer.TicketTypeEnum.快速消费单);
                }
                catch (Exception ex)
                {
                    Luck.Common.Log4Net.LoggerHelper.Error("纳钱小程序快速消费订单--打印小票异常:" + ex.Message, ex);
                }
                #endregion
            }
            else
            {
                // On a failed commit, each gifted coupon's count is popped from its cache list,
                // waiting one second between tries until a value appears. Qty is then added and
                // the sum is pushed back; for example, popped 40 with Qty 2 pushes 42.
                result = new ToResultJson(0, "009902");
                //如果提交失败，那么需要把优惠券加回去
                try
                {
                    if (gifts != null && gifts.Any())
                    {
                        foreach (dynamic item in gifts)
                        {
                            dynamic value = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                            while (string.IsNullOrWhiteSpace(value))
                            {
                                System.Threading.Thread.Sleep(1000);
                                value = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                            }
                            int qty = 0;
                            int.TryParse(value.ToString(), out qty);
                            int addqty = 0;
                            int.TryParse(item.Qty.ToString(), out addqty);
                            int countqty = qty + addqty;
                            LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID), countqty);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Luck.Common.Log4Net.LoggerHelper.Error("快速买单--提交失败 加回优惠券组:" + ex.Message, ex);
                }
            }
            // Status 0 codes from the checks return earlier; here the result reflects the commit.
            return result;
        }
    }
}
