/*
 * Runs a mini-program "top up, then pay" flow for one member. It checks the member, card, account
 * and level. It then records a top-up order funded by the WeChat amount, with optional
 * recharge-activity gifts of money, points, coupons and count combos. After that it creates a
 * quick-pay sales order whose DiscountMoney is deducted from the freshly raised balance. Both
 * orders work on the same in-memory MemberAccount, so the top-up must be applied before the
 * balance check and deduction. Follow-up processing is either queued or run inline, all pending
 * changes go through one unit-of-work commit, and on failure the coupon quantities collected
 * during gifting are pushed back onto their Redis lists.
 */
namespace Luck.Garvetra.Application
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Luck.Common.Utility;
    using Luck.Common.Extensions;
    using Luck.Garvetra.CacheStrategy.Redis;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Data;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.DTO;
    using Newtonsoft.Json;
    using Omu.ValueInjecter;
    using Luck.Garvetra.Data.Enums;
    using Luck.Utils.Printer;
    using Luck.Garvetra.Domain;
    using System.IO;
    using StackExchange.Redis;
    using System.Threading;
    using System.Dynamic;
    using Luck.Common.Log4Net;

    public partial class MpQuickPayService : BusinessService
    {
        /// <summary>
        /// 小程序快速买单--快速买单
        /// </summary>
        public ToResultJson MpQuickPayByMarketing(MpQuickPayInputDto inputDto)
        {
            // Starts with status 0; only a successful Commit near the end turns it into 1, and
            // every early return below carries status 0 with its own code.
            ToResultJson result = new ToResultJson(0, "");
            MemCard member = null;
            if (String.IsNullOrEmpty(inputDto.MemID))
            {
                return new ToResultJson(0, "300001");
            }

            // The member must belong to the current company and not be deleted; the final argument
            // is passed the same way to every lookup that is only read here.
            member = _MemCardRepository.Single(p => p.Id == inputDto.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);
            if (member == null)
            {
                return new ToResultJson(0, "300001");
            }

            // Cards whose CardID is "0000" skip this state check and the expiry check below; any
            // other card with State 1 is rejected.
            if(member.CardID != "0000" && member.State == 1)
            {
                return new ToResultJson(0, "300031");
            }

            // When the caller sends CreateTime 0, the current time is used, so dt and the expiry
            // and birthday checks follow the real clock; otherwise they follow the supplied time.
            long createTime = DateTime.Now.ToLongValue();
            long time = 0;
            if(inputDto.CreateTime == 0)
            {
                time = createTime;
            }
            else
            {
                time = inputDto.CreateTime;
            }
            DateTime dt = time.ToString().ToDate().ToDateTime(DateTime.Now);
            long shortCreateTime = dt.ToShortValue();
            // PassDate 0 means no expiry is checked; otherwise it is compared in the same short
            // form as shortCreateTime, and a card that expired before the order time is rejected.
            if(member.CardID != "0000" && member.PassDate != 0 && member.PassDate < shortCreateTime)
            {
                return new ToResultJson(0, "300137");
            }

            // The account holds Money, Point, RemainingCount and TotalBuy, which this method
            // changes in memory and saves in one Update at the end.
            MemberAccount memberAccount = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id, true);
            if (memberAccount == null)
            {
                return new ToResultJson(0, "300002");
            }

            //会员类型
            var memberLevel = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID, true);
            if (memberLevel == null)
            {
                return new ToResultJson(0, "300101");
            }

            // A WeChat trade number that already appears as PayContent on any payment row is
            // rejected, so the same external payment cannot be booked twice.
            if(inputDto.PayWeChat > 0 && !String.IsNullOrEmpty(inputDto.OutTradeNo))
            {
                OrderPayment isExistPay = _OrderPaymentRepository.Single(p => p.PayContent == inputDto.OutTradeNo,true);  
                if(isExistPay != null)
                {
                    return new ToResultJson(0, "990113");
                }
            }

            // Stays false throughout this method, so the balance check before the deduction always
            // applies and UpdateMemberMoney is always told this is not a settlement-centre order.
            bool isSettlementCenter = false;

            #region 充值
            var orderInfo = new TopUpOrder();
            orderInfo.CreateTime = inputDto.CreateTime;
            // Create is called before Id, ShopID and the bill code are assigned; the bill code is
            // derived from the new Id, so Id must be set first.
            orderInfo.Create(_WorkContext.User);
            orderInfo.Id = IdWorker.Current.nextId();
            orderInfo.ShopID = _WorkContext.ShopID;
            orderInfo.BillCode = SingleNumGenerator.AutoGenerateBillCode(orderInfo.Id, BillTypeEnum.TopUp);
            orderInfo.MemID = inputDto.MemID;
            orderInfo.GiveMoney = 0;
            orderInfo.IsModify = 0;
            orderInfo.TopUpRuleGiveMoney = 0;
            orderInfo.Source = (int)FromSourceEnum.小程序;
            orderInfo.AccountType = (int)TopUpAccountTypeEnum.本金;

            List<PointLog> pointLogs = new List<PointLog>();
            //会员余额变动
            UpdateMemberMoneyByTopUp(orderInfo, memberAccount, MoneyChangeTypeEnum.会员充值, inputDto.PayWeChat, I18n.T("会员充值增加余额", "zh_CN"), orderInfo.AccountType);
           
            // payType is used only for activity gift money; the top-up itself keeps AccountType
            // 本金.
            var payType = orderInfo.AccountType;
            //充赠分离
            if (_WorkContext.SoftModuleJson.Contains("member.account.giveaccount") && SysArguments.IsOpenGiveAccount == (int)IsYesEnum.是 && orderInfo.AccountType == (int)TopUpAccountTypeEnum.本金)
            {
                payType = (int)TopUpAccountTypeEnum.赠金;
            }
            //会员充值活动
            List<object> CouponGroupIDs = new List<object>();
            List<object> ActiviyGoodGiftSendWxMsgList = new List<object>();
            if (!String.IsNullOrEmpty(inputDto.ActivityId))
            {
                ActivityLog ActivityLog = null;
                // Matches the requested Id only among enabled, undeleted 充值优惠 activities whose
                // shop and level limits allow this shop and this member level.
                var activityList = _ActivityRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.ActivityId && p.ActType == (int)ActivityTypeEnum.充值优惠 && p.IsEnable == (int)IsYesEnum.是 && p.IsDelete == (int)IsYesEnum.否 && (p.LimitShopWay == (int)Activity_LimitShopWayEnum.All || p.LimitShop.IndexOf(orderInfo.ShopID) > -1) && (p.LimitLevelWay == (int)Activity_LimitLevelWayEnum.All || p.LimitLevel.IndexOf(member.LevelID) > -1)).ToList();

                if (activityList != null && activityList.Any())
                {
                    // More than one matching row is accepted only under the 多个生日活动条件同时满足规则 rule,
                    // and then exactly one of the rows must be a birthday-month activity.
                    if (activityList.Count() > 1)
                    {
                        if (SysArguments.BirthdayActivityRule != (int)BirthdayActivityRuleEnum.多个生日活动条件同时满足规则)
                        {
                            return new ToResultJson(0, "300044");
                        }
                        else
                        {
                            var birthdayActivityCount = activityList.Where(p => p.ValidType == (int)ActivityValidTypeEnum.生日月).Count();
                            if (birthdayActivityCount > 1)
                            {
                                return new ToResultJson(0, "300029");
                            }
                            var birthdayActivity = activityList.FirstOrDefault(p => p.ValidType == (int)ActivityValidTypeEnum.生日月);
                            if (birthdayActivity != null)
                            {
                                // A member with BirthdayYear 0 counts as having no birthday, so
                                // the birthday activity is refused; otherwise month and day must
                                // equal those of dt, the order time.
                                if(member.BirthdayYear != 0)
                                {
                                    var day = dt.Day;
                                    var month = dt.Month;
                                    if(!(member.BirthdayMonth == month && member.BirthdayDay == day))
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
                    }

                    decimal sumActivityGiveMoney = 0;
                    decimal sumActivityGivePoint = 0;

                    // Each qualifying activity writes its own ActivityLog and adds its gifts to
                    // the running sums that become the order's ActivityGiveMoney.
                    foreach (var item in activityList)
                    {
                        //判断是否满足条件
                        orderInfo.TotalMoney = item.LimitUsedAmount;
                        if (orderInfo.TotalMoney >= item.LimitUsedAmount)
                        {
                            #region  记录活动日志
                            ActivityLog = new ActivityLog();
                            ActivityLog.Create(_WorkContext.User);
                            ActivityLog.Id = IdWorker.Current.nextId();
                            ActivityLog.OrderID = orderInfo.Id;
                            ActivityLog.BillCode = orderInfo.BillCode;
                            ActivityLog.CreateTime = orderInfo.CreateTime;
                            ActivityLog.MemID = orderInfo.MemID;
                            ActivityLog.CompID = orderInfo.CompID;
                            ActivityLog.ShopID = orderInfo.ShopID;
                            ActivityLog.ActId = item.Id;
                            ActivityLog.ActType = item.ActType;
                            ActivityLog.OrderType = (int)OrderTypeEnum.会员充值;
                            ActivityLog.ReduceAmount = item.ReduceAmount;
                            if (orderInfo.IsModify == (int)IsYesEnum.否 && item.IsGiveMoney == (int)IsYesEnum.是)
                            {
                                decimal giveMoney = 0;
                                // With doubling on, the gift is floor(TotalMoney /
                                // LimitUsedAmount) × GiveMoney. Because TotalMoney was just set to
                                // LimitUsedAmount, a limit of 100 and a gift of 20 give
                                // floor(100/100) × 20 = 20.
                                if(item.ActIsDouble == (int)IsYesEnum.是)
                                {
                                    giveMoney += Math.Floor(orderInfo.TotalMoney / item.LimitUsedAmount) * item.GiveMoney;
                                }
                                else
                                {
                                    giveMoney = item.GiveMoney;
                                }
                                // Credits the gift money to the account in memory under payType,
                                // so it is already included when the balance is checked for the
                                // sales-order deduction.
                                UpdateMemberMoneyByTopUp(orderInfo, memberAccount, MoneyChangeTypeEnum.赠送金额活动, giveMoney, I18n.T("充值有礼", "zh_CN"), payType);
                                sumActivityGiveMoney += giveMoney;
                            }

                            if (item.IsGivePoint == (int)IsYesEnum.是)
                            {
                                ActivityLog.GivePoint = item.GivePoint;
                                PointLog pointLog = new PointLog();
                                decimal point = 0;
                                // Points follow the same doubling rule as money. Each award fills
                                // a PointLog that is kept in pointLogs for the wallet push after
                                // commit.
                                if (item.PointIsDouble == (int)IsYesEnum.是)
                                {
                                    point += Math.Floor(orderInfo.TotalMoney / item.LimitUsedAmount) * item.GivePoint;
                                }
                                else
                                {
                                    point = item.GivePoint;
                                }
                                // The account's point total changes here, so CurrentPoint taken
                                // later includes activity points.
                                UpdateMemberPointByTopUp(orderInfo, memberAccount, point, ref pointLog);
                                pointLogs.Add(pointLog);
                                sumActivityGivePoint += point;
                            }

                            if (item.IsGiveConpon == (int)IsYesEnum.是 && !String.IsNullOrEmpty(item.GiveConpon))
                            {
                                GiveConpon(item, member, ActivityLog, ref CouponGroupIDs, ref ActiviyGoodGiftSendWxMsgList);
                            }

                            if (item.IsGiveCountCombo == (int)IsYesEnum.是 && !String.IsNullOrEmpty(item.GiveCountCombo))
                            {
                                // Besides granting the combos, the method adds the Qty of every
                                // combo entry that still exists, is undeleted and belongs to this
                                // company to the account's RemainingCount; entries not found add
                                // nothing.
                                GiveCountCombo(item, member.Id, orderInfo.BillCode);
                                var giveCountCombos = JsonConvert.DeserializeObject<List<ActivityGiveCountComboDto>>(item.GiveCountCombo);
                                decimal sumCountCombo = 0;
                                foreach (var countcombo in giveCountCombos)
                                {
                                    var countComboInfo = _GoodsCountComboInfoRepository.Single(p => p.Id == countcombo.Id && p.CompID == _WorkContext.CompID && p.IsDelete == (int)IsYesEnum.否, false);
                                    if (countComboInfo != null)
                                    {
                                        sumCountCombo += countcombo.Qty;
                                    }
                                }

                                //计次数
                                memberAccount.RemainingCount += sumCountCombo;
                            }
                            // The log is created only after every gift branch has run, so it
                            // carries the GivePoint set above.
                            _ActivityLogRepository.Create(ActivityLog);
                            #endregion
                        }
                        else
                        {
                            return new ToResultJson(0, "300030");
                        }
                    }

                    // ActivityGiveMoney and GiveMoney both take the summed gift money, and
                    // RealMoney is the recharge amount plus that sum.
                    orderInfo.ActivityGiveMoney = sumActivityGiveMoney;
                    orderInfo.GiveMoney = sumActivityGiveMoney;
                    //应收  加活动赠送金额
                    orderInfo.RealMoney = orderInfo.TotalMoney + orderInfo.ActivityGiveMoney;

                    if (orderInfo.IsModify == (int)IsYesEnum.否 && sumActivityGiveMoney != orderInfo.GiveMoney)
                    {
                        return new ToResultJson(0, "300037");//传值赠送金额与实际赠送金额不一致
                    }
                }
                else
                {
                    return new ToResultJson(0, "300036");//未找到会员充值活动
                }
            }
            #endregion
            // A top-up with no WeChat amount is refused; this runs after the activity section, so
            // activity-related errors come first.
            if(inputDto.PayWeChat == 0)
            {
                return new ToResultJson(0, "300019");
            }
            // The WeChat amount must equal TotalMoney exactly, and TotalMoney is only assigned
            // inside the activity loop above.
            if(inputDto.PayWeChat != orderInfo.TotalMoney)
            {
                return new ToResultJson(0, "300005");
            }
            List<OrderPaymentDto> orderPayments = new List<OrderPaymentDto>();
            //微信钱业金额
            if (inputDto.PayWeChat > 0)
            {
                // At most one payment row is built for the top-up; its PayContent keeps the trade
                // number that the duplicate check at the start searches for.
                orderPayments.Add(new OrderPaymentDto
                {
                    PaymentCode = "010",
                    PayAmount = inputDto.PayWeChat,
                    PayContent = inputDto.OutTradeNo,
                });
            }
            foreach (var item in orderPayments)
            {
                var orderPayment = new OrderPayment();
                // Copies the matching fields from the DTO before the Id, audit, order and shop
                // fields are overwritten.
                orderPayment.InjectFrom(item);
                orderPayment.Id = IdWorker.Current.nextId();
                orderPayment.Create(_WorkContext.User);
                orderPayment.OrderType = (int)OrderTypeEnum.会员充值;
                orderPayment.OrderStatus = 0;
                orderPayment.OrderID = orderInfo.Id;
                orderPayment.ShopID = orderInfo.ShopID;
                orderPayment.CompID = _WorkContext.CompID;
                orderPayment.CreateTime = orderInfo.CreateTime;
                _OrderPaymentRepository.Create(orderPayment);
            }
            // Snapshot taken after the top-up and gifts but before the sales-order deduction, so
            // the top-up order records the raised balance.
            orderInfo.CurrentMoney = memberAccount.Money;
            orderInfo.CurrentPoint = memberAccount.Point;

            #region 创建消费订单表，一般订单表
            // Quick-pay orders are stored already in the 已失效 status.
            var orderLog = new OrderLog
            {
                IsResting = 1,
                Status = (int)OrderStatusEnum.已失效,//快速买单后的订单状态为已失效状态
                LogisticsWay = (int)LogisticsWayEnumV2.无需物流,
                Postage = 0
            };
            orderLog.Create(_WorkContext.User);
            orderLog.Id = IdWorker.Current.nextId();
            orderLog.BillCode = SingleNumGenerator.AutoGenerateBillCode(orderLog.Id, BillTypeEnum.SalesBill);
            orderLog.ShopID = orderInfo.ShopID;
            orderLog.Source = (int)FromSourceEnum.小程序;
            orderLog.OrderType = (int)OrderTypeEnum.快速买单;
            orderLog.MemID = member.Id;
            orderLog.TotalNum = 0;
            // The order totals come straight from the input; only DiscountMoney is paid from the
            // balance and used for points and TotalBuy.
            orderLog.TotalMoney = inputDto.OrderTotalMoney;
            orderLog.DiscountMoney = inputDto.OrderDiscountMoney;
            orderLog.TotalPoint = 0;
            // Profit is taken as the amount paid from the balance.
            orderLog.Profit = orderLog.DiscountMoney;
            orderLog.LogisticsWay = (int)SalesLogisticsWayEnum.无需物流;
            orderLog.OpenID = inputDto.OpenID;
            orderLog.IsDelete = (int)IsYesEnum.否;

            // When nothing is paid from the balance, no deduction, points or TotalBuy change
            // happen, but a zero "002" payment row is still written.
            if (orderLog.DiscountMoney > 0)
            {
                // The balance here already includes the top-up and any gift money added above.
                if (orderLog.DiscountMoney > memberAccount.Money && !isSettlementCenter)
                {
                    return new ToResultJson(0, "300033");//会员余额不足
                }
                // A failed daily-limit result is returned as it is, so the caller sees that
                // check's own code.
                var dailyMoneyUseLimit = DailyMoneyUseLimit(member.Id, orderLog.DiscountMoney);
                if (dailyMoneyUseLimit.status == (int)StatusEnum.Failed)
                {
                    return dailyMoneyUseLimit;
                }
                this.UpdateMemberMoney(orderLog, memberAccount, MoneyChangeTypeEnum.会员余额支付, orderLog.DiscountMoney, I18n.T("会员余额支付扣减余额", "zh_CN"), isSettlementCenter);
                if (memberLevel.PointPercent == 0)
                {
                    orderLog.TotalPoint = 0;
                }
                else
                {
                    // Points are (DiscountMoney − ActivityAmount − ZeroAmount − SingleAmount −
                    // CouponAmount) × PointPercent, rounded to PointPrecision; for example, 50
                    // with no other amounts and a PointPercent of 0.1 gives 5.
                    orderLog.TotalPoint = CommonUtil.Precision((orderLog.DiscountMoney - orderLog.ActivityAmount - orderLog.ZeroAmount-orderLog.SingleAmount-orderLog.CouponAmount)* memberLevel.PointPercent, SysArguments.PointPrecision);
                }
                this.UpdateMemberPoint(orderLog, memberAccount, PointChangeTypeEnum.消费获得, orderLog.TotalPoint, I18n.T($"会员{((OrderTypeEnum)orderLog.OrderType).ConvertToDesc()}获得积分", "zh_CN"));

                //2020-12-08  添加累计消费金额（在余额消费后执行）
                memberAccount.TotalBuy += orderLog.DiscountMoney;
            }
            // Replaces the top-up payment list; this sales-side list is the one serialized into
            // the task queue and passed to the follow-up services.
            orderPayments = new List<OrderPaymentDto>();
            //扣除余额 如果金额为0 也创建一笔记录
            orderPayments.Add(new OrderPaymentDto
            {
                PaymentCode = "002",
                PayAmount = orderLog.DiscountMoney
            });
            //添加支付方式
            foreach (var item in orderPayments)
            {
                var orderPayment = new OrderPayment();
                orderPayment.InjectFrom(item);
                orderPayment.Id = IdWorker.Current.nextId();
                orderPayment.OrderType = orderLog.OrderType;
                orderPayment.OrderStatus = 0;
                orderPayment.OrderID = orderLog.Id;
                orderPayment.ShopID = orderLog.ShopID;
                orderPayment.Create(_WorkContext.User);
                _OrderPaymentRepository.Create(orderPayment);
            }

            // Snapshot taken after the deduction and points, so the sales order records the final
            // balance.
            orderLog.CurrentMoney = memberAccount.Money;
            orderLog.CurrentPoint = memberAccount.Point;

            #endregion
            orderLog.PlateNumber = member.PlateNumber;

            ////消费相关
            MemberUpgrade(member, memberAccount, "", "", true);
            #region 创建积分变更日志

            // Filled by reference only in the inline branch; after commit they drive the
            // per-member card-package updates.
            var memCards = new List<MemCard>();
            var memAccounts = new List<MemberAccount>();

            // "1" queues the follow-up work with serialized snapshots. Any other value runs it
            // inline, but the wallet and card-package pushes after commit run only for "0".
            string configTask = Configs.AppSettingsValue("OrderTaskAsync");
            if (configTask == "1")
            {
                #region 异步累计交易 注意：会员充值赠送金额 赠送积分 会立即处理
                var paymentAsyncTask = new RechargeMarketingPayInfo
                {
                    orderInfo = orderLog,
                    topUpOrder = orderInfo,
                };
                // The queued member snapshot is a copy with Remark cleared; the member object
                // itself keeps its Remark.
                var memberInfo = new MemCard();
                memberInfo.InjectFrom(member);
                memberInfo.Remark = string.Empty;

                var orderTaskQueue = new OrderTaskQueue()
                {
                    Id = IdWorker.Current.nextId(),
                    OrderType = (int)OrderTypeEnum.快速买单,
                    OrderInfo = JsonConvert.SerializeObject(paymentAsyncTask),
                    StaffData = JsonConvert.SerializeObject(new List<OrderStaffCommissionDto>()),
                    CompID = orderLog.CompID,
                    CompCode = _WorkContext.CompCode,
                    CreateTime = orderLog.CreateTime,
                    State = 0,
                    PayMentInfo = JsonConvert.SerializeObject(orderPayments),
                    MemberInfo = JsonConvert.SerializeObject(memberInfo),
                    MemberAccountInfo = JsonConvert.SerializeObject(memberAccount),
                    MasterID = orderLog.CreateUid,
                    ShopID = orderLog.ShopID,
                    MemLevelInfo = memberLevel.Id
                };
                // The queue row holds both orders, the sales payments, the member, the account and
                // the level id for later processing.
                _IOrderTaskQueueRepository.Create(orderTaskQueue);
                #endregion
            }
            else
            {
                //订单操作积分逻辑处理
                new OrderTaskQueueService(_WorkContext).OrderLogicDealwithAsync(10, orderLog, orderInfo, null, null, null, null, new List<OrderStaffCommissionDto>(), null, orderPayments, member, memberAccount, ref memCards, ref memAccounts);
            }
            //会员消费--计算员工提成
            new OrderTaskQueueService(_WorkContext).ConsumeCalculateStaffCommissionSynchro(10, orderLog, orderInfo, null, null, null, null, new List<OrderStaffCommissionDto>(), null, orderPayments, member);
            #endregion

            // Member, account and both orders are registered before Commit.
            this._MemCardRepository.Update(member);
            this._MemberAccountRepository.Update(memberAccount);
            this._TopUpOrderRepository.Create(orderInfo);
            this._OrderLogRepository.Create(orderLog);


            // All repository work in this method is settled by this single Commit; only a true
            // result makes the status 1.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                // Returns the sales bill code, not the top-up bill code, to the caller.
                result.extend = orderLog.BillCode;

                //新增到会员支付码表
                new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(orderInfo.Id, orderInfo.BillCode, (int)OrderTypeEnum.会员充值, orderInfo.Source);
                // Each ticket print has its own try, so a printing failure is logged without
                // changing the successful result or stopping the other ticket.
                try
                {
                    //提交支付后打印小票
                    var printJson = new TopUpOrderService(_WorkContext).TopUpOrderRePrint(orderInfo.Id, false);
                    MPConsumeCloudPrinting(printJson.data, TicketTypeEnum.player);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("纳钱小程序先充值后买单--充值订单--打印小票异常:" + ex.Message, ex);
                }
                try
                {
                    dynamic printJson = this.CreateTicketMsg(orderLog, false);
                    MPConsumeCloudPrinting(printJson, TicketTypeEnum.QuickPay);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("纳钱小程序先充值后买单--快速买单订单--打印小票异常:" + ex.Message, ex);
                }
                if(configTask == "0")
                {
                    // Pushes the point changes collected in pointLogs from activity gifts.
                    new WxCardPackageService(_WorkContext).UpdateCardPointInfo(member, pointLogs, memberLevel, memberAccount); //推送积分变化
                    
                    //更新卡密余额和积分
                    this.UpdateCardPackagePoint(orderLog, member, memberAccount);

                    // Updates the card package for each member row gathered by the inline
                    // processing, pairing it with that member's account.
                    foreach (var item in memCards)
                    {
                        var paymentAccount = memAccounts.Where(p => p.MemID == item.Id).FirstOrDefault();  //获取订单会员账户
                        UpdateCardPackagePoint(orderLog, item, paymentAccount, member);
                    }
                }
                //发送模板消息
                new BusinessService(_WorkContext).SendWxCategoryTemplateForConpon(ActiviyGoodGiftSendWxMsgList, member);

                result.code = ("000000").ToString();
                return result;
            }

            //加回优惠券
            result.code = ("009902").ToString();
            try
            {
                if(CouponGroupIDs != null && CouponGroupIDs.Any())
                {
                    foreach (dynamic item in CouponGroupIDs)
                    {
                        // Each coupon's stock lives in a list keyed by company code and coupon id;
                        // the value is popped from the left, increased and pushed back on the
                        // right.
                        var stock = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                        // If the list yields no value, it is polled again once a second until a
                        // value appears.
                        while (String.IsNullOrWhiteSpace(stock))
                        {
                            Thread.Sleep(1000);
                            stock = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                        }
                        var qty = 0;
                        // A value that does not parse counts as 0; for example, stock "5" and a
                        // Qty of 2 push back 7.
                        Int32.TryParse(stock, out qty);
                        var qty1 = 0;
                        Int32.TryParse(item.Qty.ToString(), out qty1);
                        int num = qty + qty1;
                        LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID), num);
                    }
                }
            }catch(Exception ex)
            {
                // Any error while returning stock is logged, and the failure result is still
                // returned.
                LoggerHelper.Error("小程序支付（先充值后支付）--提交失败 加回优惠券组:" + ex.Message, ex);
            }
            return result;
        }
    }
}
