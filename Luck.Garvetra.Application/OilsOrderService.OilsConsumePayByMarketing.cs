/*
 * Handles one oil-station order in which a member tops up an account and pays for fuel in a single
 * step. It first checks the member, card, account and level. It then builds a TopUpOrder that
 * credits the paid amount plus any matching top-up activity gifts. Next it builds a SelfOils
 * OrderLog that takes what is owed from fuel and general balances and writes payment rows, order
 * details, points, consumption activities and coupon redemptions. The same MemberAccount instance
 * is changed by every money and point helper along the way and is saved once before a single
 * unit-of-work commit. After the commit, tickets, SMS, WeChat messages and coupon sync go out on
 * success; on failure, gifted coupon stock is pushed back to Redis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Utility;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Extensions;
using Luck.Utils.Printer;
using Newtonsoft.Json;
using Luck.Common.Log4Net;
using Luck.Common.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.CacheStrategy.Redis;
using System.Drawing;
using System.Globalization;
using System.Threading;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using QRCoder;
using Luck.Common.Couponsync;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Data;
using Omu.ValueInjecter;
using Luck.Common.Pay;

namespace Luck.Garvetra.Application
{
    public partial class OilsOrderService : BusinessService
    {
        /// <summary>
        ///  充值活动
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson OilsConsumePayByMarketing(SelfOilsOrderDto inputDto)
        {
            // Stays at status 0 until the commit result is assigned near the end. Every early
            // return builds its own failure result instead, so nothing staged before such a return
            // reaches the commit.
            ToResultJson result = new ToResultJson(0);

            MemCard member = null;
            // The member id from the order is required, because every later lookup, balance change
            // and log entry is keyed on this member.
            if (string.IsNullOrEmpty(inputDto.PayDetail.Order.MemID))
            {
                return new ToResultJson(0, "300001");
            }
            // Only a card that is not deleted and belongs to the current company counts. A missing
            // card gives the same failure code as an empty id.
            member = _MemCardRepository.Single(p => p.Id == inputDto.PayDetail.Order.MemID && p.IsDelete == 0 &&            
            p.CompID == _WorkContext.CompID, false);
            if (member == null)
            {
                return new ToResultJson(0, "300001");
            }
            // For a card whose CardID is not the literal "0000", State 1 rejects the order. A
            // "0000" card skips this check and the expiry check below.
            if (member.CardID != "0000" && member.State == 1)
            {
                return new ToResultJson(0, "300031");
            }

            // currentTime is later compared with activity ValidStartTime/ValidEndTime. currentDate
            // is compared with the card's PassDate.
            var currentTime = DateTime.Now.ToLongValue();
            var currentDate = DateTime.Now.ToShortValue();
            // A PassDate of 0 skips the expiry test. Otherwise a PassDate earlier than today
            // rejects the order.
            if (member.CardID != "0000" && member.PassDate != 0 && member.PassDate < currentDate)
            {
                return new ToResultJson(0, "300137");
            }

            // This account is the single object that every top-up, gift, deduction and point
            // helper below changes. It is written back at the end with
            // _MemberAccountRepository.Update.
            var memberAccount = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id, false);

            if (memberAccount == null)
            {
                return new ToResultJson(0, "300002");
            }

            // memLevel is captured before MemberUpgrade runs. Its Id is compared with
            // member.LevelID after the commit to decide whether a level-change SMS is sent.
            var memLevel = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID, false);

            if (memLevel == null)
            {
                return new ToResultJson(0, "300101");
            }
            // These payment codes are treated as online payments. The list is used twice: for the
            // duplicate-reference check below and for the amount check against the payment log
            // when consumption payments are saved.
            string[] onlinePaymentType = new[] { "010", "020" ,"200", "300"};
            if (inputDto.PayDetail.Payments.Any(p => onlinePaymentType.Contains(p.PaymentCode)))
            {
                // Enumerable.Single needs exactly one online payment in the list. Two matching
                // entries make it throw instead of returning a result.
                var onlinepay = inputDto.PayDetail.Payments.Single(p => onlinePaymentType.Contains(p.PaymentCode));
                if (!string.IsNullOrEmpty(onlinepay.PayContent))
                {
                    // An OrderPayment that already holds the same PayContent means this external
                    // transaction reference is already booked. Rejecting it stops the same payment
                    // from being credited twice.
                    var exitOutTradeNo = _OrderPaymentRepository.Single(p => p.PayContent == onlinepay.PayContent, true);
                    if (exitOutTradeNo != null)
                    {
                        return new ToResultJson(0, "990113");
                    }
                }
            }
            // The TopUpOrder holds the top-up half of the order. Its BillCode is derived from its
            // freshly generated Id with the TopUp bill type, so the id must be set before the bill
            // code.
            var orderInfo = new TopUpOrder();
            orderInfo.Create(_WorkContext.User);
            orderInfo.CreateTime = inputDto.CreateTime;
            orderInfo.Id = IdWorker.Current.nextId();
            orderInfo.ShopID = _WorkContext.ShopID;
            orderInfo.BillCode = SingleNumGenerator.AutoGenerateBillCode(orderInfo.Id, BillTypeEnum.TopUp);
            orderInfo.MemID = inputDto.PayDetail.Order.MemID;
            // Gift totals start at zero. IsModify 0 is the condition that lets activity money
            // gifts be applied in the loop below.
            orderInfo.GiveMoney = 0;
            orderInfo.IsModify = 0;
            orderInfo.TopUpRuleGiveMoney = 0;
            orderInfo.Source = (int)OrderSourceTypeEnum.Oils;
            orderInfo.AccountType = inputDto.AccountType;

            List<PointLog> pointLoglist = new List<PointLog>();
            // The paid amount is credited to the account named by the order's AccountType before
            // any gift or deduction. Later balance checks therefore already see this money.
            UpdateMemberMoneyByTopUp(orderInfo, memberAccount, MoneyChangeTypeEnum.TopUpAdd, inputDto.PayMoney, I18n.T("会员充值增加余额"), orderInfo.AccountType);

            // orderAccountType is the account that receives activity money gifts. By default it is
            // the same account that was topped up.
            int orderAccountType = orderInfo.AccountType;
            //全局赠送账户开关开启同时充值账户为余额账户,赠送充值账户变更
            if (_WorkContext.SoftModuleJson.Contains("member.account.giveaccount") && SysArguments.IsOpenGiveAccount == 1 && orderInfo.AccountType == 0)
            {
                // Gift money is routed to the give account only when all three conditions above
                // hold. The paid amount stays in the original account.
                orderAccountType = (int)MemberAccountTypeEnum.GiveAccount;
            }

            // liststockcontent collects coupon stock that GiveConpon takes, and it is the input of
            // the stock-return block run when the commit fails. wxcardcontent collects gifted
            // cards for the WeChat coupon notice sent after success.
            List<dynamic> liststockcontent = new List<dynamic>();
            List<dynamic> wxcardcontent = new List<dynamic>();
            // Without a TopupId, no top-up activity is checked and no gift is applied.
            if (!string.IsNullOrEmpty(inputDto.TopupId))
            {
                // Matches enabled, undeleted top-up activities (ActType 2) for the same account
                // type. LimitShopWay 1 or LimitLevelWay 1 lifts the shop or level restriction;
                // otherwise the shop or level id must appear inside the stored
                // LimitShop/LimitLevel string, found with IndexOf.
                var act = _ActivityRepository.Get(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.TopupId && p.ActType == 2 && p.AccountType == orderInfo.AccountType &&
                 p.IsEnable == 1 && p.IsDelete == 0 &&
                 (p.LimitShopWay == 1 || p.LimitShop.IndexOf(_WorkContext.ShopID) > -1) &&
                 (p.LimitLevelWay == 1 || p.LimitLevel.IndexOf(member.LevelID) > -1));
                // When a TopupId was given but nothing matches, the order is rejected in the else
                // branch further down.
                if (act != null && act.Any())
                {
                    #region 生日活动
                    // A single match is applied without any birthday check. Several matches are
                    // allowed only when BirthdayActivityRule is 3, at most one of them is a
                    // birthday activity, and today is the member's birthday. For example, two
                    // matches under rule 3 with one birthday activity and a birthday today lead to
                    // both being applied.
                    if (act.Count() > 1)
                    {
                        if (SysArguments.BirthdayActivityRule != 3)
                        {
                            return new ToResultJson(0, "300044");
                        }
                        else if (act.Where(p => p.ValidType == (int)ActValidTypeEnum.DateRangeBirthday).Count() > 1)
                        {
                            return new ToResultJson(0, "300029");
                        }
                        //可参与生日活动
                        else if (act.FirstOrDefault(p => p.ValidType == (int)ActValidTypeEnum.DateRangeBirthday) != null)
                        {
                            //生日补全
                            if (member.BirthdayYear != 0)
                            {
                                int day = DateTime.Now.Day;
                                int month = DateTime.Now.Month;
                                // For a lunar birthday, today's month and day come from
                                // ChineseLunisolarCalendar. In a year with a leap month, that
                                // calendar numbers the leap month as a month of its own, so later
                                // months carry a number one higher.
                                if (member.BirthdayType == (int)BirthdayTypeEnum.LunarBirthday)
                                {
                                    ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();
                                    day = calendar.GetDayOfMonth(DateTime.Now);
                                    month = calendar.GetMonth(DateTime.Now);
                                }
                                if (member.BirthdayMonth != month || member.BirthdayDay != day)
                                {
                                    return new ToResultJson(0, "300025");
                                }
                            }
                            else
                            {
                                return new ToResultJson(0, "300025");
                            }
                        }
                        else
                        {
                            return new ToResultJson(0, "300028");
                        }
                    }
                    #endregion

                    // These totals add up the money and point gifts over every applied activity
                    // and feed the order's gift fields after the loop.
                    decimal actgivemoney = 0;
                    decimal actgivepoint = 0;

                    foreach (var item in act)
                    {
                        // The same PayMoney is assigned on each pass. It is the amount every
                        // activity threshold and multiplier is measured against.
                        orderInfo.TotalMoney = inputDto.PayMoney;
                        // Every matched activity must meet its LimitUsedAmount. A single one that
                        // falls short returns a failure before the commit, even if earlier
                        // activities were already applied in memory.
                        if (orderInfo.TotalMoney >= item.LimitUsedAmount)
                        {
                            ActivityLog activityLog = new ActivityLog();
                            activityLog.Create(_WorkContext.User);
                            activityLog.Id = IdWorker.Current.nextId();
                            activityLog.OrderID = orderInfo.Id;
                            activityLog.BillCode = orderInfo.BillCode;
                            activityLog.CreateTime = orderInfo.CreateTime;
                            activityLog.MemID = orderInfo.MemID;
                            activityLog.CompID = orderInfo.CompID;
                            activityLog.ShopID = orderInfo.ShopID;
                            activityLog.ActId = item.Id;
                            activityLog.ActType = item.ActType;
                            activityLog.OrderType = (int)OrderTypeEnum.Recharge;
                            activityLog.ReduceAmount = item.ReduceAmount;
                            activityLog.AccountType = item.AccountType;

                            // With ActIsDouble the gift is repeated for each whole multiple of the
                            // threshold. For example, with TotalMoney 250, LimitUsedAmount 100 and
                            // GiveMoney 10, Math.Floor(2.5)=2 gives 20; without doubling the gift
                            // is a flat 10.
                            if (orderInfo.IsModify == 0 && item.IsGiveMoney == 1)
                            {
                                decimal giveMoney = 0.0m;
                                if (item.ActIsDouble == 1 && item.LimitUsedAmount > 0.0m)
                                {
                                    giveMoney = giveMoney + Math.Floor(orderInfo.TotalMoney / item.LimitUsedAmount) * item.GiveMoney;
                                }
                                else
                                {
                                    giveMoney = item.GiveMoney;
                                }
                                // The gift goes to orderAccountType, which may be the give account
                                // rather than the topped-up account.
                                UpdateMemberMoneyByTopUp(orderInfo, memberAccount, MoneyChangeTypeEnum.TopUpGiveAdd, giveMoney, I18n.T("充值有礼"), orderAccountType);
                                actgivemoney = actgivemoney + giveMoney;
                            }

                            if (item.IsGivePoint == 1)
                            {
                                // The activity log records the activity's base GivePoint, while
                                // the member is credited with the possibly multiplied value
                                // computed next.
                                activityLog.GivePoint = item.GivePoint;

                                var pointRecord = new PointLog();

                                decimal tempgivepoint = 0.0m;
                                // The point multiplier works the same way as for money. For
                                // example, GivePoint 5, TotalMoney 250 and LimitUsedAmount 100
                                // give 5*2=10 points.
                                if (item.PointIsDouble == 1 && item.LimitUsedAmount > 0.0m)
                                {
                                    tempgivepoint = tempgivepoint + Math.Floor(orderInfo.TotalMoney / item.LimitUsedAmount) * item.GivePoint;
                                }
                                else
                                {
                                    tempgivepoint = item.GivePoint;
                                }
                                // pointRecord is filled through ref and kept in pointLoglist. That
                                // list is passed to the WeChat card-package point update after a
                                // successful commit.
                                UpdateMemberPointByTopUp(orderInfo, memberAccount, tempgivepoint, ref pointRecord);

                                pointLoglist.Add(pointRecord);

                                actgivepoint = actgivepoint + tempgivepoint;
                            }

                            if (item.IsGiveConpon == 1 && !string.IsNullOrEmpty(item.GiveConpon))
                            {
                                // GiveConpon appends to the stock and card lists passed by ref.
                                // These lists drive the stock return on failure and the coupon
                                // notice on success.
                                GiveConpon(item, member, activityLog, ref liststockcontent, ref wxcardcontent);
                            }

                            //赠送充次卡
                            if (item.IsGiveCountCombo == 1 && !string.IsNullOrEmpty(item.GiveCountCombo))
                            {
                                // GiveCountCombo gets the full combo list. Only combos that still
                                // exist undeleted in this company add their Qty to RemainingCount.
                                // For example, entries of qty 3 and 2 where the second is deleted
                                // add 3.
                                GiveCountCombo(item, member.Id, orderInfo.BillCode);
                                List<ActivityGiveCountComboDto> glist = JsonConvert.DeserializeObject<List<ActivityGiveCountComboDto>>(item.GiveCountCombo);
                                int countcombototalvalue = 0;
                                foreach (var countcombo in glist)
                                {
                                    var gglist = _GoodsCountComboInfoRepository.Single(p => p.Id == countcombo.Id && p.CompID == _WorkContext.CompID && p.IsDelete == (int)DeleteEnum.Unremoved, false);
                                    if (gglist != null)
                                    {
                                        countcombototalvalue += countcombo.Qty;
                                    }
                                }
                                memberAccount.RemainingCount = memberAccount.RemainingCount + countcombototalvalue;
                            }

                            // One ActivityLog is staged for each activity that met its threshold.
                            _ActivityLogRepository.Create(activityLog);
                        }
                        else
                        {
                            return new ToResultJson(0, "300030");
                        }
                    }

                    // Both gift fields hold the summed activity money. RealMoney adds it to the
                    // paid amount, for example 250 paid plus 20 gifted gives 270.
                    orderInfo.ActivityGiveMoney = actgivemoney;
                    orderInfo.GiveMoney = actgivemoney;
                    orderInfo.RealMoney = orderInfo.TotalMoney + orderInfo.ActivityGiveMoney;

                    if (orderInfo.IsModify == 0 && actgivemoney != orderInfo.GiveMoney)
                    {
                        return new ToResultJson(0, "300037");
                    }
                }
                else
                {
                    return new ToResultJson(0, "300036");
                }
            }

            // 保存订单支付渠道信息
            string paymentID = string.Empty;

            // Each payment with a non-empty PayContent is stored against the top-up order as a
            // Recharge payment; entries with an empty PayContent are skipped. paymentID keeps the
            // id of the last one saved and stays empty if none is saved.
            foreach (var item in inputDto.PayDetail.Payments)
            {
                if (!string.IsNullOrEmpty(item.PayContent))
                {
                    var opm = new OrderPayment();

                    opm.InjectFrom(item);
                    opm.Id = IdWorker.Current.nextId();
                    opm.Create(_WorkContext.User);
                    opm.OrderType = (int)OrderTypeEnum.Recharge;
                    opm.OrderStatus = (int)OrderStatusEnum.Completed;
                    opm.OrderID = orderInfo.Id;
                    opm.ShopID = orderInfo.ShopID;
                    opm.CompID = _WorkContext.CompID;
                    opm.CreateTime = orderInfo.CreateTime;
                    _OrderPaymentRepository.Create(opm);
                    // This id is later written as IndustryObjectID on the consumption payment
                    // rows, which links them to the top-up payment.
                    paymentID = opm.Id;
                }
            }

            // This snapshot is taken after the top-up and gifts but before fuel is paid for. It
            // uses the balance that matches the top-up account type and falls back to the general
            // Money balance for any other type.
            orderInfo.CurrentMoney = memberAccount.Money;
            if (orderInfo.AccountType == (int)MemberAccountTypeEnum.PetrolAccount)
            {
                orderInfo.CurrentMoney = memberAccount.PetrolMoney;
            }
            else if (orderInfo.AccountType == (int)MemberAccountTypeEnum.DieselOilAccount)
            {
                orderInfo.CurrentMoney = memberAccount.DieselOilMoney;
            }
            else if (orderInfo.AccountType == (int)MemberAccountTypeEnum.NaturalGasAccount)
            {
                orderInfo.CurrentMoney = memberAccount.NaturalGasMoney;
            }

            orderInfo.CurrentPoint = memberAccount.Point;


            bool isNotlimitStockQty = false;

            // The OrderLog holds the consumption half of the order. It gets its own id and a
            // SelfOils bill code, and it is only created after the top-up side is complete.
            var orderLog = new OrderLog();
            orderLog.IsResting = (int)OrderRestingEnum.Carded;
            orderLog.Status = (int)OrderStatusNewEnum.Completed;
            orderLog.LogisticsWay = (int)OrderLogisticsWayEnum.SelfMention;
            orderLog.Postage = 0.0m;
            orderLog.Create(_WorkContext.User);
            orderLog.CreateTime = inputDto.CreateTime;
            orderLog.Id = IdWorker.Current.nextId();
            orderLog.BillCode = SingleNumGenerator.AutoGenerateBillCode(orderLog.Id, BillTypeEnum.SelfOils);
            orderLog.ShopID = _WorkContext.ShopID;
            orderLog.Source = (int)OrderSourceTypeEnum.Oils;
            orderLog.OrderType = (int)OrderTypeEnum.SelfOils;
            orderLog.MemID = member.Id;
            orderLog.TotalNum = 0.0m;
            // TotalMoney and DiscountMoney come straight from the client order. DiscountMoney is
            // the base for the amount owed, the detail totals, the activity thresholds and
            // TotalBuy.
            orderLog.TotalMoney = inputDto.PayDetail.Order.TotalMoney;
            orderLog.DiscountMoney = inputDto.PayDetail.Order.DiscountMoney;

            // This client point total is replaced later by the sum of the detail points.
            orderLog.TotalPoint = inputDto.PayDetail.Order.TotalPoint;
            orderLog.Profit = 0.0m;
            // This assignment comes after the SelfMention value set above, so CloudPOS is the
            // logistics way that gets saved.
            orderLog.LogisticsWay = (int)OrderLogisticsWayEnum.CloudPOS;
            orderLog.OpenID = inputDto.OpenID;
            orderLog.IsDelete = 0;

            // 复制优惠信息
            orderLog.ActivityAmount = inputDto.PayDetail.Order.ActivityAmount;
            orderLog.CouponAmount = inputDto.PayDetail.Order.CouponAmount;
            orderLog.ZeroAmount = inputDto.PayDetail.Order.ZeroAmount;

            // 零头计算，优先会员账户
            List<OrderPaymentDto> paymentList = new List<OrderPaymentDto>();
            // The amount still owed from member accounts is DiscountMoney minus all discount
            // parts. For example, 300 - 10 activity - 20 coupon - 0 single - 0.5 zero = 269.5.
            // Zero or less means no account deduction and no payment rows.
            decimal zeroAmount = orderLog.DiscountMoney - orderLog.ActivityAmount - orderLog.CouponAmount - orderLog.SingleAmount - orderLog.ZeroAmount;
            if (zeroAmount > 0)
            {
                bool useBalance = false;
                // The general balance is a funding source only if a "002" payment is present.
                if (inputDto.PayDetail.Payments.Any(p => p.PaymentCode == "002"))
                {
                    useBalance = true;
                }
                bool veryUnion = false;
                // The first of "006", "007" or "008" chooses a fuel account. "006" maps to
                // PetrolMoney (type 1), "007" to DieselOilMoney (type 2) and "008" to
                // NaturalGasMoney (type 3).
                if (inputDto.PayDetail.Payments.Any(p => p.PaymentCode == "006" || p.PaymentCode == "007" || p.PaymentCode == "008"))
                {
                    veryUnion = true;
                }
                decimal balanceAmount = 0.00m;
                decimal veryUnionAmount = 0.00m;
                int unionPaymentType = 0;
                string unionPaymentCode = "";
                if (useBalance)
                {
                    balanceAmount = memberAccount.Money;
                }
                if (veryUnion)
                {
                    var unionPayment = inputDto.PayDetail.Payments.FirstOrDefault(p => p.PaymentCode == "006" || p.PaymentCode == "007" || p.PaymentCode == "008");
                    unionPaymentCode = unionPayment.PaymentCode;
                    if(unionPayment.PaymentCode == "006")
                    {
                        unionPaymentType = 1;
                        veryUnionAmount = memberAccount.PetrolMoney;
                    }
                    else if (unionPayment.PaymentCode == "007")
                    {
                        unionPaymentType = 2;
                        veryUnionAmount = memberAccount.DieselOilMoney;
                    }
                    else if (unionPayment.PaymentCode == "008")
                    {
                        unionPaymentType = 3;
                        veryUnionAmount = memberAccount.NaturalGasMoney;
                    }
                }
                // The selected sources together must cover the amount owed. With neither code
                // present both sources are 0, so any positive amount is rejected. For example,
                // Money 200 with "002" plus PetrolMoney 100 with "006" covers 269.5.
                if(zeroAmount > veryUnionAmount + balanceAmount && isNotlimitStockQty == false)
                {
                    return new ToResultJson(0, "300033");
                }


                //每日余额可使用额限制
                var res1 = DailyMoneyUseLimit(member.Id, zeroAmount);

                if (res1.status == 0)
                {
                    return res1;
                }

                // The fuel account is drawn first and any remainder comes from the general
                // balance. For example, PetrolMoney 100 against 269.5 writes 100 under "006" and
                // 169.5 under "002".
                if (veryUnion)
                {
                    if (veryUnionAmount >= zeroAmount)
                    {
                        UpdateMemberMoney(orderLog, memberAccount, MoneyChangeTypeEnum.ConsumeReduce, zeroAmount, I18n.T("会员油品账户余额支付扣减余额"),false,unionPaymentType);
                        paymentList.Add(new OrderPaymentDto { PaymentCode = unionPaymentCode, PayAmount = zeroAmount, PayContent = "", CreateTime = orderLog.CreateTime });
                    }
                    else
                    {
                        if (veryUnionAmount > 0)
                        {
                            UpdateMemberMoney(orderLog, memberAccount, MoneyChangeTypeEnum.ConsumeReduce, veryUnionAmount, I18n.T("会员油品账户余额支付扣减余额"), false, unionPaymentType);
                            paymentList.Add(new OrderPaymentDto { PaymentCode = unionPaymentCode, PayAmount = veryUnionAmount, PayContent = "", CreateTime = orderLog.CreateTime });
                        }
                        // This path is only reached when "002" was also supplied. Without it the
                        // sufficiency check above already required the fuel account to cover the
                        // full amount.
                        UpdateMemberMoney(orderLog, memberAccount, MoneyChangeTypeEnum.ConsumeReduce, zeroAmount - veryUnionAmount, I18n.T("会员余额支付扣减余额"), false, 0);
                        paymentList.Add(new OrderPaymentDto { PaymentCode = "002", PayAmount = zeroAmount - veryUnionAmount, PayContent = "", CreateTime = orderLog.CreateTime });
                    }
                }
                else
                {
                    // Here only the general balance is used. The sufficiency check guarantees that
                    // "002" was present and that Money covers the amount.
                    UpdateMemberMoney(orderLog, memberAccount, MoneyChangeTypeEnum.ConsumeReduce, zeroAmount, I18n.T("会员余额支付扣减余额"), false,0);
                    paymentList.Add(new OrderPaymentDto { PaymentCode = "002", PayAmount = zeroAmount, PayContent = "", CreateTime = orderLog.CreateTime });
                }
                // TotalBuy grows by the full DiscountMoney, not only by the part paid from
                // accounts. It is updated only when something was owed.
                memberAccount.TotalBuy = memberAccount.TotalBuy + orderLog.DiscountMoney;
                memberAccount.LastBuy = orderLog.CreateTime;
            }
            // Each deduction line becomes an OrderPayment on the consumption order.
            // IndustryObjectID carries the top-up payment id saved earlier.
            foreach (OrderPaymentDto paymentDto in paymentList)
            {
                OrderPayment models = new OrderPayment();
                models.Id = IdWorker.Current.nextId();
                models.PaymentCode = paymentDto.PaymentCode;
                models.PayAmount = paymentDto.PayAmount;
                models.OrderType = orderLog.OrderType;
                models.OrderStatus = (int)OrderStatusEnum.Completed;
                models.OrderID = orderLog.Id;
                models.ShopID = orderLog.ShopID;
                models.IndustryObjectID = paymentID;
                models.Create(_WorkContext.User);
                models.CreateTime = orderLog.CreateTime;
                //在线支付
                if (onlinePaymentType.Contains(models.PaymentCode))
                {
                    // For online codes, the amount is compared with the QuickPayLog in the
                    // payments database. Ammount is divided by 100 before the comparison, so
                    // "26950" matches a PayAmount of 269.50.
                    var q = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<QuickPayLog>("select * from tbl_quickpaylog where FlowNo=@FlowNo", new { FlowNo = models.PayContent });
                    if (q != null)
                    {
                        if (decimal.Parse(q.Ammount) / 100 != models.PayAmount)
                        {
                            return new ToResultJson(0, "300916");
                        }
                    }
                }
                _OrderPaymentRepository.Create(models);
            }

            // 明细生成
            List<OrderDetail> orderdetailList = new List<OrderDetail>();
            // These keep the values of the last detail processed. They pick the fuel balance shown
            // on the order and the gun number for the voice announcement.
            string oilClassID = "";
            string oilGunNum = "";

            foreach (var item in inputDto.PayDetail.Details)
            {

                var classname = string.Empty;
                var classid = string.Empty;

                OrderDetail models = new OrderDetail();
                models.InjectFrom(item);
                models.Id = IdWorker.Current.nextId();

                // The whole quantity starts out as refundable.
                models.RefundableQty = item.Number;
                models.OrderID = orderLog.Id;
                models.OrderCode = orderLog.BillCode;

                models.CompID = orderLog.CompID;
                models.CreateTime = orderLog.CreateTime;
                models.Staff = JsonConvert.SerializeObject(item.Staffs);

                models.IsWriteOff = 1;

                models.SpecsId = item.SpecsId;

                // Every detail line gets the whole order's DiscountMoney as its total, not a
                // per-line share.
                models.TotalMoney = orderLog.DiscountMoney;

                // The oil goods record is looked up for this shop. When it is missing, Unit and
                // Price keep the values injected from the client detail and the class fields stay
                // empty.
                var oilsInfo = _OilsGoodsRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID &&
                  p.OilGoodID == item.GoodsID, false);

                if (oilsInfo != null)
                {
                    models.Unit = oilsInfo.Unit;
                    // The time-limited special price is used whenever IsTimeLimitPriceChange is
                    // not 0; otherwise the normal unit price is used.
                    models.Price = oilsInfo.IsTimeLimitPriceChange == 0 ? oilsInfo.UnitPrice : oilsInfo.OilsSpecial;
                    // All oil classes are loaded from the server-side oils service on each
                    // iteration and then filtered to this goods' ClassID.
                    var oilClass = new Luck.Server.Application.OilsService().GetOilClassAll(false).Where(p => p.Id == oilsInfo.ClassID).FirstOrDefault();
                    if (oilClass != null)
                    {
                        classname = oilClass.ClassName;
                        classid = oilClass.Id;
                    }
                    else
                    {
                        classname = "";
                        classid = "";
                    }
                }

                // 积分计算         
                if (member.CardID != "0000")
                {
                    var zreduceMoney = orderLog.DiscountMoney - orderLog.ActivityAmount - orderLog.CouponAmount - orderLog.ZeroAmount - orderLog.SingleAmount;
                    OilsDiscountFilter filter = new OilsDiscountFilter();
                    filter.LevelID = member.LevelID;
                    filter.OilGoodID = models.GoodsID;
                    OilsDiscountOutDto consumeOilsDiscount = FindConsumeOilsDiscountInfo(filter);
                    if (consumeOilsDiscount != null)
                    {
                        OilsDiscountDto oilsDiscount = null;
                        // Special tiers are tried first. ThresholdType 0 tiers are matched against
                        // the order TotalMoney; only if none fit, ThresholdType 1 tiers are
                        // matched against the current Money balance. In each case the highest
                        // threshold met wins, for example tiers 100 and 200 with a total of 250
                        // pick 200.
                        if (consumeOilsDiscount.SpecialDiscountList != null && consumeOilsDiscount.SpecialDiscountList.Any())
                        {
                            if (consumeOilsDiscount.SpecialDiscountList.Any(p => p.ConsumThreshold <= orderLog.TotalMoney && p.ThresholdType == 0))
                            {
                                oilsDiscount = consumeOilsDiscount.SpecialDiscountList.Where(p => p.ConsumThreshold <= orderLog.TotalMoney && p.ThresholdType == 0).OrderByDescending(p => p.ConsumThreshold).FirstOrDefault();
                            }
                            else if (consumeOilsDiscount.SpecialDiscountList.Any(p => p.ConsumThreshold <= memberAccount.Money && p.ThresholdType == 1))
                            {
                                oilsDiscount = consumeOilsDiscount.SpecialDiscountList.Where(p => p.ConsumThreshold <= memberAccount.Money && p.ThresholdType == 1).OrderByDescending(p => p.ConsumThreshold).FirstOrDefault();
                            }
                        }
                        // Without a matching tier the base discount settings are used.
                        if (oilsDiscount == null)
                        {
                            oilsDiscount = consumeOilsDiscount;
                        }

                        if (oilsDiscount.Point > decimal.Zero)
                        {
                            models.IsPoint = 1;
                            // Fixed points multiply the quantity cut to a whole number, for
                            // example 35.6 units at 2 points gives 35*2=70. By amount, the owed
                            // money is divided by Point, for example 269.5/10 = 26.95, and then
                            // passed through CommonUtil.Precision with PointPrecision.
                            if (oilsDiscount.PointType == 1) //固定积分
                            {
                                models.Point = CommonUtil.Precision(((int)models.Number * oilsDiscount.Point), SysArguments.PointPrecision);
                            }
                            else  //按金额
                            {
                                models.Point = CommonUtil.Precision((zreduceMoney / oilsDiscount.Point), SysArguments.PointPrecision);
                            }
                        }
                    }
                }

                // The oil-specific detail records class and gun data. Its Id is stored on the
                // OrderDetail as IndustryObjectID to link the two rows.
                OilsOrderDetail oilsOrderDetail = new OilsOrderDetail();
                oilsOrderDetail.Id = IdWorker.Current.nextId();
                oilsOrderDetail.OrderID = orderLog.Id;
                oilsOrderDetail.OrderCode = orderLog.BillCode;
                oilsOrderDetail.OilsID = item.GoodsID;
                oilsOrderDetail.GoodsName = item.GoodsName;
                oilsOrderDetail.OilsClassID = classid;
                oilsOrderDetail.OilsClassName = classname;
                oilsOrderDetail.OilGunID = item.OilGunID;
                oilsOrderDetail.OilGunNum = item.OilGunNum;
                oilsOrderDetail.CompID = orderLog.CompID;
                oilsOrderDetail.CreateTime = orderLog.CreateTime;
                _OilsOrderDetailRepository.Create(oilsOrderDetail);


                models.IndustryObjectID = oilsOrderDetail.Id;

                orderdetailList.Add(models);
                _OrderDetailRepository.Create(models);
                oilClassID = oilsOrderDetail.OilsClassID;
                oilGunNum = oilsOrderDetail.OilGunNum;
            }

            // The order's point total is recalculated from the details and replaces the client
            // value. TotalNum is likewise the sum of the detail quantities.
            orderLog.TotalPoint = CommonUtil.Precision(orderdetailList.Sum(p => p.Point), SysArguments.PointPrecision);

            orderLog.TotalNum = orderdetailList.Sum(p => p.Number);

            if (orderLog.TotalPoint > 0)
            {
                // Consumption points are credited before the consumption activities run. Activity
                // points are added to TotalPoint later.
                UpdateMemberPoint(orderLog, memberAccount, PointChangeTypeEnum.Needer, orderLog.TotalPoint, I18n.T(string.Format("会员{0}获得积分", LuckEnumUtil.ConvertToDesc((OrderTypeEnum)orderLog.OrderType))), false, 0);
            }

            // 优惠活动
            if (inputDto.PayDetail.Activities != null && inputDto.PayDetail.Activities.Any())
            {
                // Outside rule 3 only one activity is allowed. Under rule 3 up to two are allowed,
                // and the checks below then require at most one birthday activity and at most one
                // other.
                if (SysArguments.BirthdayActivityRule != 3 && inputDto.PayDetail.Activities.Count >= 2)
                {
                    return new ToResultJson(0, "300044");
                }
                if (SysArguments.BirthdayActivityRule == 3 && inputDto.PayDetail.Activities.Count > 2)
                {
                    return new ToResultJson(0, "300044");
                }

                List<string> useActivityIds = new List<string>();
                foreach (var item in inputDto.PayDetail.Activities)
                {
                    // Each requested activity must exist in this company as an enabled, undeleted
                    // ActType 1 or 5. The first one that fails returns an error with its ActName.
                    if (_ActivityRepository.Contains(p => p.Id == item.ActId && p.CompID == _WorkContext.CompID && (p.ActType == 5 || p.ActType == 1) && p.IsEnable == 1 && p.IsDelete == 0))
                    {
                        useActivityIds.Add(item.ActId);
                    }
                    else
                    {
                        return new ToResultJson(0, "300036", string.Format("优惠活动[{0}]不存在", item.ActName));
                    }
                }

                var useActivities = _ActivityRepository.Get(p => p.CompID == _WorkContext.CompID && useActivityIds.Contains(p.Id), null, true);

                // An activity whose LimitUsedAmount is above DiscountMoney fails. All failing
                // names are joined into one message.
                var unmetActivities = useActivities.Where(p => p.LimitUsedAmount > orderLog.DiscountMoney).ToList();
                if (unmetActivities.Any())
                {
                    return new ToResultJson(0, "300030", string.Format("优惠活动[{0}]不满足使用条件", unmetActivities.Select(p => p.ActName).ToList().ListToString("，")));
                }

                // LimitShopWay 2 marks a restricted list, and the current shop must appear in
                // LimitShop.
                var shopLimitedActivities = useActivities.Where(p => p.LimitShopWay == 2 && !p.LimitShop.Contains(orderLog.ShopID)).ToList();
                if (shopLimitedActivities.Any())
                {
                    return new ToResultJson(0, "300042", string.Format("优惠活动[{0}]指定门店不包含当前门店", shopLimitedActivities.Select(p => p.ActName).ToList().ListToString("，")));
                }

                var levelLimitedActivities = useActivities.Where(p => p.LimitLevelWay == 2 && !p.LimitLevel.Contains(member.LevelID)).ToList();
                if (levelLimitedActivities.Any())
                {
                    return new ToResultJson(0, "300043", string.Format("优惠活动[{0}]指定等级不包含当前会员等级", levelLimitedActivities.Select(p => p.ActName).ToList().ListToString("，")));
                }

                // 生日活动
                var birthdayActivities = useActivities.Where(p => p.ValidType == (int)ActValidTypeEnum.DateRangeBirthday).ToList();
                if (birthdayActivities.Any())
                {
                    if (member.CardID == "0000")
                    {
                        return new ToResultJson(0, "300040");
                    }
                    if (birthdayActivities.Count > 1)
                    {
                        return new ToResultJson(0, "300029");
                    }
                    int day = DateTime.Now.Day;
                    int month = DateTime.Now.Month;
                    if (member.BirthdayType == (int)BirthdayTypeEnum.LunarBirthday)
                    {
                        ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();
                        day = calendar.GetDayOfMonth(DateTime.Now);
                        month = calendar.GetMonth(DateTime.Now);
                    }
                    if (member.BirthdayMonth != month || member.BirthdayDay != day)
                    {
                        return new ToResultJson(0, "300025");
                    }
                }

                // At most one non-birthday activity may be used.
                var normalActivities = useActivities.Where(p => p.ValidType != (int)ActValidTypeEnum.DateRangeBirthday).ToList();
                if (normalActivities.Any())
                {
                    if (normalActivities.Count > 1)
                    {
                        return new ToResultJson(0, "300028");
                    }

                    // The validity checks run over every selected activity. ValidType 1 is a
                    // start/end range compared with currentTime, ValidType 2 needs today's
                    // DayOfWeek number (Sunday is 0) in ValidDays, and ValidType 3 needs today's
                    // day of the month in ValidDays.
                    var expiredActivities = useActivities.Where(p => p.ValidType == 1 && (p.ValidStartTime > currentTime || p.ValidEndTime < currentTime)).ToList();
                    if (expiredActivities.Any())
                    {
                        return new ToResultJson(0, "300038", string.Format("优惠活动[{0}]不在有效期内", expiredActivities.Select(p => p.ActName).ToList().ListToString("，")));
                    }

                    string currentDayOfWeek = ((int)DateTime.Now.DayOfWeek).ToString();
                    var weekInvalidActivities = useActivities.Where(p => p.ValidType == 2 && !p.ValidDays.Contains(currentDayOfWeek)).ToList();
                    if (weekInvalidActivities.Any())
                    {
                        return new ToResultJson(0, "300038", string.Format("优惠活动[{0}]不在有效期内", weekInvalidActivities.Select(p => p.ActName).ToList().ListToString("，")));
                    }

                    string currentDay = DateTime.Now.Day.ToString();
                    var monthInvalidActivities = useActivities.Where(p => p.ValidType == 3 && !p.ValidDays.Contains(currentDay)).ToList();
                    if (monthInvalidActivities.Any())
                    {
                        return new ToResultJson(0, "300038", string.Format("优惠活动[{0}]不在有效期内", monthInvalidActivities.Select(p => p.ActName).ToList().ListToString("，")));
                    }
                }

                // A log is staged for every selected activity, but gifts are only granted to cards
                // whose CardID is not "0000".
                foreach (var activity in useActivities)
                {
                    ActivityLog activityLog = new ActivityLog
                    {
                        Id = IdWorker.Current.nextId(),
                        BillCode = orderLog.BillCode,
                        OrderID = orderLog.Id,
                        OrderType = orderLog.OrderType,
                        ActId = activity.Id,
                        ActType = activity.ActType,
                        MemID = orderLog.MemID,
                        ShopID = orderLog.ShopID
                    };

                    if (member.CardID != "0000")
                    {
                        if (activity.IsGiveMoney == 1)
                        {
                            if (activity.ActIsDouble == 1 && activity.LimitUsedAmount > 0.0m)
                            {
                                // The multiplied gift is written back into the activity's own
                                // GiveMoney before it is credited. For example, DiscountMoney 300,
                                // LimitUsedAmount 100 and GiveMoney 5 give Math.Floor(3)*5 = 15.
                                // The gift goes to account type 0.
                                activity.GiveMoney = Math.Floor(orderLog.DiscountMoney / activity.LimitUsedAmount) * activity.GiveMoney;
                            }
                            UpdateMemberMoney(orderLog, memberAccount, MoneyChangeTypeEnum.TopUpGiveAdd, activity.GiveMoney, I18n.T("会员消费有礼赠送余额"), false, 0);
                        }

                        if (activity.IsGivePoint == 1)
                        {
                            if (activity.PointIsDouble == 1 && activity.LimitUsedAmount > 0.0m)
                            {
                                activity.GivePoint = Math.Floor(orderLog.DiscountMoney / activity.LimitUsedAmount) * activity.GivePoint;
                            }
                            UpdateMemberPoint(orderLog, memberAccount, PointChangeTypeEnum.ActivityGive, activity.GivePoint, I18n.T("会员消费有礼赠送积分"), false, 0);
                            // Activity points are credited on their own and then added to the
                            // total already posted from the details.
                            orderLog.TotalPoint = orderLog.TotalPoint + activity.GivePoint;
                        }

                        if (activity.IsGiveConpon == 1)
                        {
                            // Gifted coupons from consumption activities go into the same stock
                            // and card lists as those from top-up activities.
                            GiveConpon(activity, member, activityLog, ref liststockcontent, ref wxcardcontent);
                        }
                    }

                    activityLog.Create(_WorkContext.User);
                    _ActivityLogRepository.Create(activityLog);
                }
            }

            // 优惠券核销
            List<LuckCouponsyncResponse> couponsyncList = new List<LuckCouponsyncResponse>();
            if (inputDto.PayDetail.Conpons != null && inputDto.PayDetail.Conpons.Any())
            {
                // The send logs and coupon definitions are fetched in bulk once. Each send log is
                // then fetched again on its own with the member check.
                var useConponSendIds = inputDto.PayDetail.Conpons.Select(p => p.ConponSendId).ToList();
                var conponSendLogs = _ConponSendLogRepository.Get(p => p.CompID == _WorkContext.CompID && useConponSendIds.Contains(p.Id) && p.IsTransferred == 0, null, false);
                var conponIds = conponSendLogs.Select(p => p.ConponID).ToList();
                var conponInfos = _ConponInfoRepository.Get(p => p.CompID == _WorkContext.CompID && conponIds.Contains(p.Id), null, false);

                // usedConpons keeps one ConponInfo per coupon id, so UsedCount increments add up
                // across several sends of the same coupon. Each coupon is then updated once after
                // the loop.
                Dictionary<string, ConponInfo> usedConpons = new Dictionary<string, ConponInfo>();
                foreach (var item in inputDto.PayDetail.Conpons)
                {
                    // A send log qualifies if it belongs to this member or has MemID "0", is in
                    // this company, and has not been transferred.
                    var sendLog = _ConponSendLogRepository.Single(p => p.Id == item.ConponSendId && (p.MemID == orderLog.MemID || p.MemID == "0") && p.CompID == _WorkContext.CompID && p.IsTransferred == 0, false);

                    var conpon = usedConpons.ContainsKey(sendLog.ConponID)
                        ? usedConpons[sendLog.ConponID]
                        : conponInfos.FirstOrDefault(p => p.Id == sendLog.ConponID);

                    var useLog = new ConponUseLog
                    {
                        Id = IdWorker.Current.nextId(),
                        BillCode = orderLog.BillCode,
                        OrderID = orderLog.Id,
                        MemID = orderLog.MemID,
                        ShopID = orderLog.ShopID,
                        ConponID = sendLog.ConponID,
                        ConponSendID = sendLog.Id
                    };
                    useLog.Create(_WorkContext.User);

                    // A Category 2 coupon is used up at once. State becomes 1, UsedCount rises and
                    // its whole Quota is logged as the amount used.
                    if (conpon.Category == 2)
                    {
                        sendLog.State = 1;
                        sendLog.UseTime = orderLog.CreateTime;
                        conpon.UsedCount += 1;
                        useLog.ConponQuota = sendLog.Quota;
                    }

                    // Categories 1 and 6 draw CouponAmount from the remaining Quota. For example,
                    // Quota 50 minus 20 leaves 30, so a multi-use coupon gets State 2 and a
                    // single-use one gets State 1 with UsedCount raised. A quota of zero or less
                    // always ends at State 1.
                    if (conpon.Category == 1 || conpon.Category == 6)
                    {
                        sendLog.UseTime = orderLog.CreateTime;
                        useLog.ConponQuota = item.CouponAmount;
                        if (!isNotlimitStockQty)
                        {
                            sendLog.Quota -= item.CouponAmount;
                        }
                        if (sendLog.Quota > 0)
                        {
                            if (conpon.IsAllowManyTimesUse == 0)
                            {
                                sendLog.State = 1;
                                conpon.UsedCount += 1;
                            }
                            else
                            {
                                sendLog.State = 2;
                            }
                        }
                        else
                        {
                            sendLog.State = 1;
                            conpon.UsedCount += 1;
                        }
                    }

                    // A send log still held under "0" is bound to this member when the card's
                    // CardID is not "0000".
                    if (sendLog.MemID == "0" && member.CardID != "0000")
                    {
                        sendLog.MemID = member.Id;
                    }

                    _ConponUseLogRepository.Create(useLog);
                    _ConponSendLogRepository.Update(sendLog);

                    // Coupon codes longer than 8 characters are queued for external sync after a
                    // successful commit. Money is sent as integer cents, for example 269.5 becomes
                    // 26950. Convert.ToInt32 rounds any fraction of a cent to the nearest even
                    // number.
                    if (sendLog.ConponCode.Length > 8)
                    {
                        LuckCouponsyncResponse couponsync = new LuckCouponsyncResponse();
                        couponsync.compid = _WorkContext.CompID;
                        couponsync.couponlog_id = sendLog.Id;
                        couponsync.coupon_no = sendLog.ConponCode;
                        couponsync.verify_datetime = useLog.CreateTime.ToString();
                        couponsync.order_no = orderLog.BillCode;
                        couponsync.total_money = Convert.ToInt32(orderLog.TotalMoney * 100);
                        couponsync.discount_money = Convert.ToInt32(orderLog.DiscountMoney * 100);
                        couponsync.coupon_amount = Convert.ToInt32(item.CouponAmount * 100);
                        couponsyncList.Add(couponsync);
                    }

                    if (usedConpons.ContainsKey(sendLog.ConponID))
                    {
                        usedConpons[sendLog.ConponID] = conpon;
                    }
                    else
                    {
                        usedConpons.Add(sendLog.ConponID, conpon);
                    }
                }

                foreach (var conponID in usedConpons.Keys)
                {
                    _ConponInfoRepository.Update(usedConpons[conponID]);
                }
            }

            // MemberUpgrade may change member.LevelID. The change is detected after the commit by
            // comparing with memLevel.
            MemberUpgrade(member, memberAccount, "", "", true);

            // The value "1" defers the follow-up order logic to a queued task; any other value,
            // including empty, runs it inline. The card-package point update after the commit only
            // runs for the exact value "0".
            string orderTaskAsync = Configs.AppSettingsValue("OrderTaskAsync", "");
            List<MemCard> relatedMembers = new List<MemCard>();
            List<MemberAccount> relatedAccounts = new List<MemberAccount>();
            if (inputDto.PayDetail.Staffs == null)
            {
                // An empty list replaces null so that the queue serialization and the commission
                // calculation below always get a list.
                inputDto.PayDetail.Staffs = new List<OrderStaffCommissionDto>();
            }

            if (orderTaskAsync == "1")
            {
                // A copy of the member with Remark cleared goes into the queued task. The real
                // member entity is left unchanged.
                MemCard memberInfo = new MemCard();
                memberInfo.InjectFrom(member);
                memberInfo.Remark = string.Empty;

                RechargeMarketingPayInfo payInfo = new RechargeMarketingPayInfo { orderInfo = orderLog, topUpOrder = orderInfo };

                OrderTaskQueue taskQueue = new OrderTaskQueue
                {
                    Id = IdWorker.Current.nextId(),
                    OrderType = (int)OrderTypeEnum.SelfOils,
                    OrderInfo = JsonConvert.SerializeObject(payInfo),
                    OrderDetailInfo = JsonConvert.SerializeObject(inputDto.PayDetail.Details),
                    StaffData = JsonConvert.SerializeObject(inputDto.PayDetail.Staffs),
                    CompID = orderLog.CompID,
                    CompCode = _WorkContext.CompCode,
                    CreateTime = orderLog.CreateTime,
                    State = 0,
                    PayMentInfo = JsonConvert.SerializeObject(paymentList),
                    MemberInfo = JsonConvert.SerializeObject(memberInfo),
                    MemberAccountInfo = JsonConvert.SerializeObject(memberAccount),
                    MasterID = orderLog.CreateUid,
                    ShopID = orderLog.ShopID,
                    MemLevelInfo = memLevel.Id
                };
                _IOrderTaskQueueRepository.Create(taskQueue);
            }
            else
            {
                // The inline path fills relatedMembers and relatedAccounts. Their card-package
                // points are updated after the commit.
                new OrderTaskQueueService(_WorkContext).OrderLogicDealwithAsync((int)OrderTypeEnum.SelfOils, orderLog, orderInfo, null, null, null, inputDto.PayDetail.Details, inputDto.PayDetail.Staffs, null, paymentList, member, memberAccount, ref relatedMembers, ref relatedAccounts);
            }

            // Staff commission is always worked out synchronously, whichever path handled the
            // order logic above.
            new OrderTaskQueueService(_WorkContext).ConsumeCalculateStaffCommissionSynchro((int)OrderTypeEnum.SelfOils, orderLog, orderInfo, null, null, null, inputDto.PayDetail.Details, inputDto.PayDetail.Staffs, null, paymentList, member);

            // These balances are taken after all deductions and gifts. The fuel balance follows
            // the last detail's oil class id "1", "2" or "3", and any other class leaves it at 0.
            orderLog.CurrentMoney = memberAccount.Money;
            orderLog.CurrentOilMoney = 0.0m;
            if (oilClassID == "1")
            {
                orderLog.CurrentOilMoney = memberAccount.PetrolMoney;
            }
            else if (oilClassID == "2")
            {
                orderLog.CurrentOilMoney = memberAccount.DieselOilMoney;
            }
            else if (oilClassID == "3")
            {
                orderLog.CurrentOilMoney = memberAccount.NaturalGasMoney;
            }
            orderLog.CurrentPoint = memberAccount.Point;
            orderLog.PlateNumber = member.PlateNumber;

            // Member, account and both orders are only staged here. The commit below saves them
            // together with everything staged earlier.
            _MemCardRepository.Update(member);
            _MemberAccountRepository.Update(memberAccount);

            _TopUpOrderRepository.Create(orderInfo);
            _OrderLogRepository.Create(orderLog);

            // Status becomes 1 only if the unit of work commits. The failure path below then
            // returns the gifted coupon stock.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                // The caller gets the consumption bill code. The quick-pay record update uses the
                // top-up order's id and bill code.
                result.extend = orderLog.BillCode;
                new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(orderInfo.Id, orderInfo.BillCode, (int)OrderTypeEnum.Recharge, orderInfo.Source);

                // The self-pay setting comes from the given SelfpayId, or else from the order's
                // creating user. Only the oil member consumption QR type qualifies.
                var selfPayInfo = !string.IsNullOrEmpty(inputDto.PayDetail.SelfpayId)
                    ? _ISelfPayRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.PayDetail.SelfpayId && p.IsDelete == 0 && p.QRCodeType == (int)SelfPayTypeEnum.OilMemberConsumption, true)
                    : _ISelfPayRepository.Single(p => p.CompID == _WorkContext.CompID && p.UserID == orderLog.CreateUid && p.IsDelete == 0 && p.QRCodeType == (int)SelfPayTypeEnum.OilMemberConsumption, true);
                if (selfPayInfo != null)
                {
                    // When ticketing is on, the ticket text is returned in result.data. Thermal
                    // printers get it pushed to the creating user, or to OtherUserID when the
                    // device belongs to another user; the other device type checked here prints
                    // through cloud printing when an EquipmentID is set.
                    if (selfPayInfo.IsOpenTicket == 1)
                    {
                        result.data = CreateTicketMsg(orderLog, false);
                        if (selfPayInfo.EquipmentType == (int)OilsDeviceTypeEnum.ThermalPrinter)
                        {
                            var uid = orderLog.CreateUid;
                            if (selfPayInfo.IsOwnEqu == (int)FuelDeviceEnum.Other && !string.IsNullOrEmpty(selfPayInfo.OtherUserID))
                            {
                                uid = selfPayInfo.OtherUserID;
                            }
                            OrderExecutePush(orderLog.CompID, uid, result.data, zeroAmount, orderLog.Id);
                        }
                        else if (selfPayInfo.EquipmentType == (int)OilsDeviceTypeEnum.BaiWang && !string.IsNullOrWhiteSpace(selfPayInfo.EquipmentID))
                        {
                            SelfHelpConsumeCloudPrinting(selfPayInfo.EquipmentID, result.data, TicketTypeEnum.OilMemberConsumptionTicket);
                        }
                    }

                    //分屏设备
                    if (!string.IsNullOrWhiteSpace(selfPayInfo.BroadcastEquipmentID))
                    {
                        // The announcement uses the gun number of the last detail line.
                        ConsumeVoiceAnnouncements(orderLog.Id, orderLog.ShopID, oilGunNum, selfPayInfo.BroadcastEquipmentID);
                    }
                }

                // SMS needs a valid mobile number and system SMS switched on. Non-type-4 goods and
                // type-4 goods each send their own template, and a level-change SMS goes out when
                // MemberUpgrade changed LevelID.
                if (!string.IsNullOrEmpty(member.Mobile) && member.Mobile.IsMobile() && SysArguments.IsSystemSMS == 1)
                {
                    if (inputDto.PayDetail.Details.Any(p => p.GoodsType != 4))
                    {
                        SMSSend(orderLog, member, memberAccount, "HYYPXFTZ", (MemberDaughterCard)null);
                    }
                    if (inputDto.PayDetail.Details.Any(p => p.GoodsType == 4))
                    {
                        SMSSend(orderLog, member, memberAccount, "HYJCXFTZ", (MemberDaughterCard)null);
                    }
                    if (member.LevelID != memLevel.Id)
                    {
                        SMSSend(orderLog, member, memLevel, "HYSJJTZ");
                    }
                }

                // WeChat messages only go out when at least one detail is not GoodsType 4. The
                // outer try keeps an OpenID or level lookup failure from affecting the result that
                // is returned.
                if (orderdetailList.Where(p => p.GoodsType != 4).Any())
                {
                    WxPushMsg(orderLog, member, memberAccount, "XFCGTZ", null);
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                        {
                            string openId = new WxMemberService(_WorkContext).GetOpenID(member.Id, _WorkContext.AuthorizerAppID, 0);
                            if (!string.IsNullOrWhiteSpace(openId))
                            {
                                // The level is read again after the commit, so the message shows
                                // the level name as it is after any upgrade.
                                var currentLevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("SELECT * FROM tbl_member_level where Id = @Id", new { Id = member.LevelID });

                                // 充值成功通知
                                try
                                {
                                    // A platform template with an id and state 1 turns the message
                                    // on. Under AuthType 1 the company's own template must also be
                                    // enabled; with no platform template, the company template
                                    // alone decides and provides temp_code.
                                    var topUpTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("CZCGTZ");
                                    bool topUpEnabled = false;
                                    if (topUpTemplate != null)
                                    {
                                        if (!string.IsNullOrWhiteSpace(topUpTemplate.id) && topUpTemplate.state == 1)
                                        {
                                            topUpEnabled = true;
                                            if (_WorkContext.AuthType == 1)
                                            {
                                                var compTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("CZCGTZ", _WorkContext.CompID);
                                                topUpEnabled = compTemplate != null && !string.IsNullOrWhiteSpace(compTemplate.id) && compTemplate.state == 1;
                                            }
                                        }
                                    }
                                    else if (_WorkContext.AuthType == 1)
                                    {
                                        topUpTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("CZCGTZ", _WorkContext.CompID);
                                        topUpEnabled = topUpTemplate != null && !string.IsNullOrWhiteSpace(topUpTemplate.id) && topUpTemplate.state == 1;
                                    }

                                    if (topUpEnabled)
                                    {
                                        SendCategoryTemplateDto topUpDto = new SendCategoryTemplateDto();
                                        topUpDto.CardName = member.CardName;
                                        topUpDto.Sex = member.Sex == 0 ? "女" : member.Sex == 1 ? "男" : "保密";
                                        topUpDto.CardID = member.CardID;
                                        // Only the last three characters of the card number are
                                        // shown, for example "12345678" becomes "678".
                                        topUpDto.EndCardID = member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID;
                                        topUpDto.PlateNumber = member.PlateNumber;
                                        topUpDto.LevelName = currentLevel == null ? "" : currentLevel.LevelName;
                                        topUpDto.AccountType = "余额账户";
                                        // The top-up message uses the balance captured right after
                                        // the top-up, before fuel was paid for, and labels it by
                                        // the account type that was topped up.
                                        topUpDto.Money = orderInfo.CurrentMoney;
                                        if (orderInfo.AccountType == (int)MemberAccountTypeEnum.PetrolAccount)
                                        {
                                            topUpDto.AccountType = "汽油账户";
                                        }
                                        else if (orderInfo.AccountType == (int)MemberAccountTypeEnum.DieselOilAccount)
                                        {
                                            topUpDto.AccountType = "柴油账户";
                                        }
                                        else if (orderInfo.AccountType == (int)MemberAccountTypeEnum.NaturalGasAccount)
                                        {
                                            topUpDto.AccountType = "天然气账户";
                                        }
                                        topUpDto.Point = orderInfo.CurrentPoint;
                                        topUpDto.TotalMoney = orderInfo.TotalMoney;
                                        topUpDto.GiveMoney = orderInfo.GiveMoney;
                                        topUpDto.RealMoney = orderInfo.RealMoney;

                                        // Points earned are summed from the point logs saved under
                                        // the top-up BillCode, which are the top-up gift points
                                        // committed above.
                                        var topUpPointLogs = _GarvetraDapperHelper.Instance.Get<PointLog>("select * from tbl_member_point_log where CompID=@CompID and BillCode=@BillCode and MemID=@MemID", new { CompID = _WorkContext.CompID, BillCode = orderInfo.BillCode, MemID = member.Id });
                                        decimal getPoint = 0.0m;
                                        if (topUpPointLogs != null && topUpPointLogs.Any())
                                        {
                                            getPoint = topUpPointLogs.Sum(p => p.ChangePoint);
                                        }
                                        topUpDto.GetPoint = getPoint;
                                        topUpDto.CreateTime = orderInfo.CreateTime;
                                        topUpDto.ShopName = _WorkContext.ShopName;

                                        List<string> payInfos = new List<string>();
                                        // Payment lines come from rows saved under the top-up
                                        // order id. Non-positive amounts and codes with no known
                                        // payment type are left out.
                                        var topUpPayments = _GarvetraDapperHelper.Instance.Get<OrderPayment>("select * from tbl_order_payment where OrderID=@OrderID and CompID=@CompID", new { OrderID = orderInfo.Id, CompID = _WorkContext.CompID });
                                        var paymentTypes = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
                                        foreach (var payment in topUpPayments)
                                        {
                                            if (payment.PayAmount <= 0)
                                            {
                                                continue;
                                            }
                                            var paymentType = paymentTypes.Where(x => x.PaymentCode == payment.PaymentCode).FirstOrDefault();
                                            if (paymentType != null && !string.IsNullOrEmpty(paymentType.PaymentCode))
                                            {
                                                payInfos.Add(I18n.T(paymentType.PaymentName + "支付" + payment.PayAmount.ToString("#0.00") + "元"));
                                            }
                                        }
                                        topUpDto.PayInfo = payInfos.Join("；");
                                        topUpDto.OrderCode = orderInfo.BillCode;
                                        topUpDto.Id = orderInfo.Id;

                                        // A failed send is only logged to Redis and does not
                                        // change the result.
                                        var topUpResult = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(topUpDto, openId, _WorkContext.OriginalAppID, "CZCGTZ", topUpTemplate.temp_code, "");
                                        if (!topUpResult.IsSuccess)
                                        {
                                            LoggerHelper.Redis("模板消息CZCGTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + topUpResult.errcode.ToString() + ",msg:" + topUpResult.ChineseMessage + ",订单号：" + orderInfo.BillCode + "企业ID：" + _WorkContext.CompID.ToString());
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Each template has its own catch, so a failure in the top-up
                                    // message does not stop the consumption message.
                                    LoggerHelper.Error(string.Format("类目消息模板发送失败：{0}", ex.Message), ex);
                                }

                                // 消费成功通知
                                try
                                {
                                    // Same enablement rules as the top-up template, applied to the
                                    // consumption template key.
                                    var consumeTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("KSXFTZ");
                                    bool consumeEnabled = false;
                                    if (consumeTemplate != null)
                                    {
                                        if (!string.IsNullOrWhiteSpace(consumeTemplate.id) && consumeTemplate.state == 1)
                                        {
                                            consumeEnabled = true;
                                            if (_WorkContext.AuthType == 1)
                                            {
                                                var compTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("KSXFTZ", _WorkContext.CompID);
                                                consumeEnabled = compTemplate != null && !string.IsNullOrWhiteSpace(compTemplate.id) && compTemplate.state == 1;
                                            }
                                        }
                                    }
                                    else if (_WorkContext.AuthType == 1)
                                    {
                                        consumeTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("KSXFTZ", _WorkContext.CompID);
                                        consumeEnabled = consumeTemplate != null && !string.IsNullOrWhiteSpace(consumeTemplate.id) && consumeTemplate.state == 1;
                                    }

                                    if (consumeEnabled)
                                    {
                                        SendCategoryTemplateDto consumeDto = new SendCategoryTemplateDto();
                                        consumeDto.CardName = member.CardName;
                                        consumeDto.Sex = member.Sex == 0 ? "女" : member.Sex == 1 ? "男" : "保密";
                                        consumeDto.CardID = member.CardID;
                                        consumeDto.EndCardID = member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID;
                                        consumeDto.PlateNumber = member.PlateNumber;
                                        consumeDto.LevelName = currentLevel == null ? "" : currentLevel.LevelName;
                                        consumeDto.Money = orderLog.CurrentMoney;
                                        consumeDto.Point = orderLog.CurrentPoint;
                                        consumeDto.ConsumptionTotalMoney = orderLog.TotalMoney;
                                        // Real money uses the same formula as the owed amount, and
                                        // the preferential amount is the difference. For example,
                                        // 320 total against 269.5 real gives 50.5.
                                        consumeDto.ConsumptionRealMoney = orderLog.DiscountMoney - (orderLog.CouponAmount + orderLog.SingleAmount + orderLog.ZeroAmount + orderLog.ActivityAmount);
                                        consumeDto.PreferentialMoney = consumeDto.ConsumptionTotalMoney - consumeDto.ConsumptionRealMoney;
                                        consumeDto.GetPoint = orderLog.TotalPoint;
                                        consumeDto.CreateTime = orderLog.CreateTime;
                                        consumeDto.ShopName = _WorkContext.ShopName;
                                        consumeDto.PayInfo = GetPayInfo(orderLog);
                                        consumeDto.OrderCode = orderLog.BillCode;
                                        consumeDto.Id = orderLog.Id;

                                        var consumeResult = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(consumeDto, openId, _WorkContext.OriginalAppID, "KSXFTZ", consumeTemplate.temp_code, "");
                                        if (!consumeResult.IsSuccess)
                                        {
                                            LoggerHelper.Redis("模板消息KSXFTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + consumeResult.errcode.ToString() + ",msg:" + consumeResult.ChineseMessage + ",订单号：" + orderLog.BillCode + "企业ID：" + _WorkContext.CompID.ToString());
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LoggerHelper.Error(string.Format("类目消息模板KSXFTZ发送失败：{0}", ex.Message), ex);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error(string.Format("类目消息模板KSXFTZ发送失败：{0}", ex.Message), ex);
                    }
                }

                // Sends the WeChat notices for the coupon cards gifted by the activities.
                new BusinessService(_WorkContext).SendWxCategoryTemplateForConpon(wxcardcontent, member);

                if (orderTaskAsync == "0")
                {
                    // Card-package points are updated here only in the "0" mode. Related members
                    // found by the inline order logic are updated with the main member passed as
                    // the last argument.
                    new WxCardPackageService(_WorkContext).UpdateCardPointInfo(member, pointLoglist, memLevel, memberAccount, "");
                    UpdateCardPackagePoint(orderLog, member, memberAccount, null);
                    foreach (var relatedMember in relatedMembers)
                    {
                        var relatedAccount = relatedAccounts.Where(p => p.MemID == relatedMember.Id).FirstOrDefault();
                        UpdateCardPackagePoint(orderLog, relatedMember, relatedAccount, member);
                    }
                }

                // External coupon sync runs only for the one agent account named here. Failures
                // are logged and the result stays a success.
                if (couponsyncList != null && couponsyncList.Any() && !string.IsNullOrWhiteSpace(_WorkContext.AgentAccount) && _WorkContext.AgentAccount == "velvinia")
                {
                    try
                    {
                        foreach (var couponsync in couponsyncList)
                        {
                            var syncResult = LuckCouponsync.LuckCounponSync(couponsync);
                            if (syncResult.status != 1)
                            {
                                LoggerHelper.Redis("优惠券核销通知第三方--接口失败：" + syncResult.msg + ",参数:" + JsonConvert.SerializeObject(couponsync));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("优惠券核销通知第三方--接口失败：" + ex.Message + ",参数:" + JsonConvert.SerializeObject(couponsyncList), null);
                    }
                }

                result.code = "000000";

                return result;
            }
            else
            {
                // A failed commit keeps status 0 and sets this code, then goes on to return the
                // gifted coupon stock.
                result.code = "009902";
            }

            #region 退优惠券组

            try
            {
                // Each gifted coupon's stock counter lives in a Redis list keyed by company code
                // and coupon id. The value is popped, the taken Qty is added back and the sum is
                // pushed, for example "40" plus 2 pushes 42.
                if (liststockcontent != null && liststockcontent.Any())
                {
                    foreach (var item in liststockcontent)
                    {
                        var stockKey = string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID);
                        var stockValue = LuckCache.CacheInstance.ListLeftPop(stockKey);
                        // When the list is empty, the loop sleeps one second and tries again, and
                        // keeps doing so until a value is popped. The request thread waits for
                        // that whole time.
                        while (string.IsNullOrWhiteSpace(stockValue))
                        {
                            Thread.Sleep(1000);
                            stockValue = LuckCache.CacheInstance.ListLeftPop(stockKey);
                        }

                        int stockQty = 0;
                        // A value that cannot be parsed counts as 0, so only the returned quantity
                        // would be pushed back.
                        int.TryParse(stockValue, out stockQty);
                        int backQty = 0;
                        int.TryParse(item.Qty.ToString(), out backQty);
                        LuckCache.CacheInstance.ListRightPush(stockKey, stockQty + backQty);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error while returning stock is logged, and the failure result is still
                // returned.
                LoggerHelper.Error("（先充值后支付）充值活动充值后消费--提交失败 加回优惠券组:" + ex.Message, ex);
            }

            #endregion

            // Only the failed-commit path reaches here. A successful commit returns earlier with
            // code 000000.
            return result;
        }
    }
}
