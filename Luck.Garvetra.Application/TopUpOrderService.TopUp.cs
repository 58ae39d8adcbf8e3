/*
 * Records a member top-up in one pass. A short-lived Redis marker turns away a repeat of the same
 * request, then the card, account, level, amounts, activities and payments are checked in turn,
 * and each failure returns a ToResultJson carrying a code. Balance, point, coupon and count-card
 * changes, activity logs, payments, member, account and order rows are staged through the
 * repositories and saved together by _UnitOfWork.Commit. SMS, WeChat and card-package messages
 * follow only a successful commit. Coupons handed out by activities go back to their Redis stock
 * through RestoreTopUpConponStock on each later failure.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Domain.Entities;
using Luck.Utils.Printer;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;

namespace Luck.Garvetra.Application
{
    public partial class TopUpOrderService : BusinessService
    {
        /// <summary>
        /// Static, so one monitor is shared by every TopUpOrderService instance in the process; it
        /// serializes only the Redis exist/get/set sequence in TopUp, not the rest of the top-up.
        /// </summary>
        private static readonly object _TopUpRepeatLock = new object();

        /// <summary>
        /// 会员充值
        /// </summary>
        /// <param name="inputDto">输入参数</param>
        /// <returns>ToResultJson</returns>
        public ToResultJson TopUp(TopupBillDto inputDto, int IsSupplement = 0)
        {
            // The repeat key is the MD5 of the whole serialized request plus company and user, so
            // requests differing in any field, such as CreateTime or a payment amount, get
            // different keys. The same user posting the same JSON twice within five seconds
            // produces the same key, and the second call is turned away.
            string redisKey = SecureHelper.MD532(string.Format("{0}&CompID={1}&UserID={2}", JsonConvert.SerializeObject(inputDto), _WorkContext.CompID, _WorkContext.UID));
            // Holding the lock stops two threads from both seeing the key missing and both setting
            // it; without it, identical requests arriving together could both pass.
            lock (_TopUpRepeatLock)
            {
                if (LuckCache.CacheInstance.StringExist(redisKey))
                {
                    // Only the value "1" counts as a repeat; a key that exists with any other
                    // value lets the request through and is not reset.
                    if (LuckCache.CacheInstance.StringGet(redisKey) == "1")
                    {
                        return new ToResultJson(0, "009906");
                    }
                }
                else
                {
                    // The marker expires after five seconds and nothing in this method removes it,
                    // so an attempt that fails validation also blocks an identical retry until the
                    // expiry.
                    LuckCache.CacheInstance.StringSet(redisKey, "1", DateTime.Now.AddSeconds(5));
                }
            }
            //检查会员卡是否存在
            var memInfo = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == inputDto.Order.MemID);
            if (memInfo == null)
            {
                return new ToResultJson(0, "300001");
            }
            //会员启用禁用状态 0启用 1禁用
            if (memInfo.State == 1)
            {
                return new ToResultJson(0, "300031");
            }
            // NowTime is used only as the fallback when the caller sends CreateTime 0.
            var NowTime = DateTimeExtension.ToLongValue(DateTime.Now);
            long LogTime = 0;
            // A caller-supplied CreateTime becomes LogTime, which then decides both the card
            // expiry test and the birthday match below.
            if (inputDto.Order.CreateTime == 0)
            {
                LogTime = NowTime;
            }
            else
            {
                LogTime = inputDto.Order.CreateTime;
            }
            // nowDT comes from LogTime rather than straight from the clock, so a backdated order
            // is checked against its own date.
            var nowDT = (LogTime.ToString()).ToDate().ToDateTime(DateTime.Now);
            long NowDate = nowDT.ToShortValue();
            // PassDate 0 means the card has no expiry date. Otherwise a card whose PassDate is
            // before the order's short date value fails with 300137; one expiring on that same
            // date still passes, because the comparison is strict.
            if (memInfo.PassDate != 0 && memInfo.PassDate < NowDate)
            {
                return new ToResultJson(0, "300137");
            }
            //缓存原始会员信息
            var OriginalMemberInfo = memInfo.DeepCopyByReflect();
            //检查会员账户是否存在
            var memAccountInfo = _MemberAccountRepository.Single(
                p => p.CompID == _WorkContext.CompID && p.MemID == memInfo.Id);
            // The account row found here is the object that every balance, point and count update
            // below is applied to, and it is saved with the member afterwards.
            if (memAccountInfo == null)
            {
                return new ToResultJson(0, "300002");
            }
            //检查实际金额不能低于总金额
            if (inputDto.Order.RealMoney < inputDto.Order.TotalMoney)
            {
                return new ToResultJson(0, "300003");
            }
            //检查实际金额=总金额+赠送金额
            if (inputDto.Order.RealMoney != inputDto.Order.TotalMoney + inputDto.Order.GiveMoney)
            {
                // Together with the previous check, this requires RealMoney to equal TotalMoney +
                // GiveMoney exactly. For example, TotalMoney 100 with GiveMoney 20 must arrive
                // with RealMoney 120, otherwise 300004; a negative GiveMoney was already excluded
                // by the RealMoney >= TotalMoney test.
                return new ToResultJson(0, "300004");
            }
            // The member's current level must exist and be undeleted; its Id is later stored on
            // the queued task.
            var memberLevelInfo =
                _MemberLevelRepository.Single(p => p.Id == memInfo.LevelID && p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            if (memberLevelInfo == null)
            {
                return new ToResultJson(0, "300101");
            }
            //任何地点可调整金额 0关闭 1启用 如果充值赠送不支持修改，则判断是否后台修改赠送金额
            var sysArgsBll = new SysArgumentService(_WorkContext);
            // sysArgsInfo is reused later for the gift account switch and the SMS switch.
            var sysArgsInfo = sysArgsBll.GetCacheByCompID();
            // A manually modified gift (IsModify 1) is refused with 300913 unless the company
            // setting allows adjusting gift money.
            if (sysArgsInfo.IsAllowGiveWayMoney == 0 && inputDto.Order.IsModify == 1)
            {
                return new ToResultJson(0, "300913");
            }
            // hasProdcut is true when either GetHasOrderTodo or GetHasOrderTemp reports true for
            // the payments; the mandatory-staff rule below applies only when both are false.
            bool hasProdcut = GetHasOrderTodo(inputDto.Payments);
            if (!hasProdcut)
            {
                hasProdcut = GetHasOrderTemp(inputDto.Payments);
            }
            //其他操作员 为会员充值时的操作员
            if (!hasProdcut && SysArguments.IsTopUpMandatoryStaff == 1)
            {
                // When the company requires staff on top-ups, a null or empty Staffs list fails
                // with 990130.
                if (inputDto.Staffs == null || !inputDto.Staffs.Any())
                {
                    return new ToResultJson(0, "990130");
                }
            }
            // The order starts as a copy of the input order fields. Create, a fresh id, the
            // current shop and then a bill code generated from that id are applied in that order,
            // so the bill code always matches the new id.
            var orderInfo = new TopUpOrder();
            orderInfo.InjectFrom(inputDto.Order);
            orderInfo.Create(_WorkContext.User);
            orderInfo.Id = IdWorker.Current.nextId();
            orderInfo.ShopID = _WorkContext.ShopID;
            orderInfo.BillCode = SingleNumGenerator.AutoGenerateBillCode(orderInfo.Id, BillTypeEnum.TopUpOrder);
            /**
             * 1.检查会员是否享受当前折扣
             * 2.组织被充值账户数据MemAccountInfo
             * 3.累加会员账户金额
             * 4.插入会员账户日志表（根据现金数插入一条记录，赠送金额插入一条记录）
             * 5.检查赠送积分，若存在则累加会员积分
             * 6.插入充值单
             * -- 匹配支付方式
             * 9.更新会员信息
             * 10.充值活动
             */
            //记录会员积分变化日志
            List<PointLog> memberPointLogList = new List<PointLog>();

            // The description is localized through I18n.T, and any order remark is appended after
            // it.
            var desc = I18n.T("会员充值增加余额");
            if (!string.IsNullOrEmpty(orderInfo.Remark))
            {
                desc += " 备注：" + orderInfo.Remark;
            }
            // The paid amount (TotalMoney, with no gift) is credited first under the Charge change
            // type to the order's own account type, together with the payments. Gift amounts are
            // credited separately below so that each carries its own change type.
            UpdateMemberMoneyByTopUp(orderInfo, memAccountInfo, MoneyChangeTypeEnum.Charge, orderInfo.TotalMoney, desc, orderInfo.AccountType, inputDto.Payments);

            // Gift money normally goes to the same account type as the charge. It goes to the
            // separate gift account only when the giveaccount module is present, the company has
            // it switched on and the order targets account type 0; fuel account types keep their
            // own type.
            int AccountTypeGive = orderInfo.AccountType;
            if (_WorkContext.SoftModuleJson.Contains("member.account.giveaccount"))
            {
                if (sysArgsInfo.IsOpenGiveAccount == 1 && orderInfo.AccountType == 0)
                {
                    AccountTypeGive = (int)TopupAccountTypeEnum.GiveMoney;
                }
            }
            //充值赠送金额--SAAS后台手动赠送
            if (orderInfo.IsModify == 1 && orderInfo.GiveMoney > 0)
            {
                // A manual gift (IsModify 1) is credited once, here. With IsModify 1 the activity
                // loop below skips activity gift money, so the gift is not credited twice.
                UpdateMemberMoneyByTopUp(orderInfo, memAccountInfo, MoneyChangeTypeEnum.GiveMoney, orderInfo.GiveMoney, I18n.T("会员充值手动赠送余额"),
                AccountTypeGive);
            }
            // giveConponList collects coupons handed out by activities so their Redis stock can be
            // restored if the top-up fails later; topCardMobile gathers the data for the coupon
            // WeChat message sent after the commit.
            var giveConponList = new List<object>();
            var topCardMobile = new List<object>();
            //检查活动是否存在
            if (inputDto.Activitys != null && inputDto.Activitys.Any())
            {
                ActivityLog actLogInfo = null;
                //活动查询条件
                string[] actIds = inputDto.Activitys.Select(p => p.ActivityId).ToArray();
                // Activities are matched by requested id, company, top-up type and the order's
                // account type. Each must apply to all shops or list the current shop, and apply
                // to all levels or list the member's level. LimitShop and LimitLevel are matched
                // by substring position, not as parsed lists.
                var actList =
                    _ActivityRepository.Get(
                        p =>
                            p.CompID == _WorkContext.CompID &&
                            actIds.Contains(p.Id) && p.ActType == (int)ActivityTypeEnum.TopUp && p.AccountType == orderInfo.AccountType
                            && (p.LimitShopWay == 1 || p.LimitShop.IndexOf(_WorkContext.ShopID) > -1)
                            && (p.LimitLevelWay == 1 || p.LimitLevel.IndexOf(memInfo.LevelID) > -1));

                if (actList != null && actList.Any())
                {
                    // Every requested activity must pass the filter: if the caller asked for three
                    // and only two qualify, the whole top-up fails with 300036.
                    if (actList.Count() != inputDto.Activitys.Count)
                    {
                        return new ToResultJson(0, "300036");
                    }
                    // Several activities together are allowed only under BirthdayActivityRule 3,
                    // with at most one of them ValidType 4. One must be ValidType 4, and its
                    // birthday must match the order date; otherwise 300044, 300029, 300028 or
                    // 300025 is returned.
                    if (actList.Count() > 1)
                    {
                        if (SysArguments.BirthdayActivityRule != 3)
                        {
                            
                            return new ToResultJson(0, "300044");
                        }
                        if (actList.Where(p => p.ValidType == 4).Count() > 1)
                           
                        {
                            return new ToResultJson(0, "300029");
                        }
                        if (actList.FirstOrDefault(p => p.ValidType == 4) != null)
                        {
                            // BirthdayYear 0 is taken as an unset birthday and fails. Otherwise
                            // month and day must equal those of nowDT, the order date.
                            if (memInfo.BirthdayYear != 0)
                            {
                                var day = nowDT.Day;
                                var month = nowDT.Month;
                                if (memInfo.BirthdayMonth != month || memInfo.BirthdayDay != day)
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
                    // These are running totals of activity gift money and points; when the gift
                    // was not entered manually, giveMoney later replaces the order's GiveMoney.
                    decimal giveMoney = 0;
                    decimal givePoint = 0;
                    foreach (var item in actList)
                    {
                        // Each activity needs TotalMoney of at least its LimitUsedAmount. One that
                        // falls short ends the whole top-up even after earlier activities in the
                        // loop were applied, because the method returns before reaching
                        // _UnitOfWork.Commit.
                        if (orderInfo.TotalMoney >= item.LimitUsedAmount)
                        {
                            // Each qualifying activity gets its own log row, tied to the order's
                            // id, bill code, time, member, company and shop; it is staged at the
                            // end of the iteration.
                            actLogInfo = new ActivityLog();
                            actLogInfo.Create(_WorkContext.User);
                            actLogInfo.Id = IdWorker.Current.nextId();
                            actLogInfo.OrderID = orderInfo.Id;
                            actLogInfo.BillCode = orderInfo.BillCode;
                            actLogInfo.CreateTime = orderInfo.CreateTime;
                            actLogInfo.MemID = orderInfo.MemID;
                            actLogInfo.CompID = orderInfo.CompID;
                            actLogInfo.ShopID = orderInfo.ShopID;
                            actLogInfo.ActId = item.Id;
                            actLogInfo.ActType = item.ActType;
                            actLogInfo.OrderType = (int)OrderStyleEnum.TopUp;
                            actLogInfo.ReduceAmount = item.ReduceAmount;
                            actLogInfo.AccountType = item.AccountType;
                            // Activity gift money is applied only for non-manual orders; with
                            // IsModify 1, the manual gift credited earlier takes its place.
                            if (orderInfo.IsModify == 0)
                            {
                                //充值赠送金额
                                if (item.IsGiveMoney == 1)
                                {
                                    if (item.ActIsDouble == 1)
                                    {
                                        // Doubling multiplies the gift by the whole number of
                                        // thresholds reached: TotalMoney 350, LimitUsedAmount 100
                                        // and GiveMoney 20 give Math.Floor(3.5) * 20 = 60. The
                                        // result is written back onto item, and a LimitUsedAmount
                                        // of 0 throws DivideByZeroException in decimal division.
                                        item.GiveMoney = Math.Floor(orderInfo.TotalMoney / item.LimitUsedAmount) * item.GiveMoney;
                                    }
                                    // The gift is credited to AccountTypeGive, so it lands in the
                                    // gift account when that account was selected above.
                                    UpdateMemberMoneyByTopUp(orderInfo, memAccountInfo, MoneyChangeTypeEnum.ActivityGiveMoney, item.GiveMoney, I18n.T("充值有礼"),
                                        AccountTypeGive);
                                    giveMoney = giveMoney + item.GiveMoney;
                                }
                            }
                            //充值赠送积分
                            if (item.IsGivePoint == 1)
                            {
                                // Points double the same way: TotalMoney 250, LimitUsedAmount 100
                                // and GivePoint 10 give 2 * 10 = 20 points.
                                if (item.PointIsDouble == 1)
                                {
                                    item.GivePoint = Math.Floor(orderInfo.TotalMoney / item.LimitUsedAmount) * item.GivePoint;
                                }
                                actLogInfo.GivePoint = item.GivePoint;
                                PointLog pointLog = new PointLog();
                                // UpdateMemberPointByTopUp fills pointLog through ref; the
                                // collected logs are handed to the card-package update after the
                                // commit.
                                UpdateMemberPointByTopUp(orderInfo, memAccountInfo, item.GivePoint, ref pointLog);
                                memberPointLogList.Add(pointLog);
                                givePoint = givePoint + item.GivePoint;
                            }
                            //优惠卷赠送
                            if (item.IsGiveConpon == 1 && !string.IsNullOrEmpty(item.GiveConpon))
                            {
                                // Coupons given here are added to giveConponList and topCardMobile
                                // through ref. That is what lets a later failure restore their
                                // stock and what feeds the coupon message.
                                GiveConpon(item, memInfo, actLogInfo, ref giveConponList, ref topCardMobile);
                            }
                            //充值送次卡
                            if (item.IsGiveCountCombo == 1 && !string.IsNullOrEmpty(item.GiveCountCombo))
                            {
                                // GiveCountCombo handles the count cards themselves; the loop
                                // below only adds up quantities to raise the account's
                                // RemainingCount.
                                GiveCountCombo(item, memInfo.Id, orderInfo.BillCode);
                                //充值送次卡
                                var countcomboList =
                                    JsonConvert
                                    .DeserializeObject<List<ActivityGiveCountComboDto>>(item.GiveCountCombo);
                                decimal Qty = 0;
                                // Only entries whose count combo still exists, undeleted, in this
                                // company add to Qty. For example, entries with Qty 5 and 3, where
                                // the second combo was deleted, add 5.
                                foreach (var countcombo in countcomboList)
                                {
                                    var countcomboInfo =
                                        _GoodsCountComboInfoRepository.Single(p =>
                                        p.Id == countcombo.Id && p.CompID == _WorkContext.CompID && p.IsDelete == 0);
                                    if (countcomboInfo != null)
                                    {
                                        Qty += countcombo.Qty;
                                    }

                                }
                                memAccountInfo.RemainingCount += Qty;
                            }
                            // 新增活动记录到活动流水表
                            _ActivityLogRepository.Create(actLogInfo);
                        }
                        else
                        {
                            // Coupons already given by earlier activities in this loop are put
                            // back into their Redis stock before the method fails with 300030.
                            RestoreTopUpConponStock(giveConponList);
                            return new ToResultJson(0, "300030");
                        }
                    }
                    // ActivityGiveMoney records the activity gift total, which stays 0 when the
                    // gift was manual.
                    orderInfo.ActivityGiveMoney = giveMoney;
                    if (orderInfo.IsModify == 0)
                    {
                        // For a non-manual order, the activity total overrides the client's
                        // GiveMoney and RealMoney is rebuilt. TotalMoney 300 with activity gifts
                        // of 30 and 20 yields GiveMoney 50 and RealMoney 350, whatever the client
                        // sent.
                        if (giveMoney != orderInfo.GiveMoney)
                        {
                            orderInfo.GiveMoney = giveMoney;
                            orderInfo.RealMoney = (orderInfo.TotalMoney + giveMoney);
                        }
                    }
                }
                else
                {
                    // A request whose activities all fail the filter ends here, before any coupon
                    // has been given.
                    return new ToResultJson(0, "300036");
                }
            }
            //支付项
            if (inputDto.Payments == null || !inputDto.Payments.Any())
            {
                // From here on every failure restores the reserved coupon stock first, because
                // activities may already have given coupons.
                RestoreTopUpConponStock(giveConponList);
                return new ToResultJson(0, "300019");
            }
            //检查支付方式总金额与充值总金额
            if (inputDto.Order.TotalMoney != inputDto.Payments.Sum(p => p.PayAmount))
            {
                // The payments must add up to the input TotalMoney exactly; gift money is not
                // paid, so it is not part of this sum.
                RestoreTopUpConponStock(giveConponList);
                return new ToResultJson(0, "300005");
            }
            //校验支付方式有效性
            List<string> invalidPayType = new List<string>() { "002", "003", "006", "007", "008" };
            // Any payment using one of these listed codes rejects the whole top-up with 300020.
            if (inputDto.Payments.Any(p => invalidPayType.Contains(p.PaymentCode)))
            {
                RestoreTopUpConponStock(giveConponList);
                return new ToResultJson(0, "300020");
            }
            //有效的线上支付类型
            List<string> onlinePayType = new List<string>()
            {  "010"
             , "020"
             , "021"
             , "200"
             , "300"
            };
            // At most one payment may use a code from the online list; two such payments fail with
            // 300059.
            if (inputDto.Payments.Where(p => onlinePayType.Contains(p.PaymentCode)).Count() > 1)
            {
                RestoreTopUpConponStock(giveConponList);
                return new ToResultJson(0, "300059");
            }
            //找出允许的支付方式
            List<string> payOnType = new List<string>();
            // IsSupplement 1 allows every payment type returned by AllPaymentList(true); otherwise
            // only the company's enabled list applies.
            if (IsSupplement == 1)
            {
                var plist = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true).Select(p => (p.PaymentCode)).ToList();
                payOnType = plist;
            }
            else
            {
                var payOnCodes = new SysArgumentService(_WorkContext).PayOnList().Select(p => p.code).ToList();
                payOnType = payOnCodes;
                if (payOnType != null && payOnType.Any())
                {
                    // If the enabled list holds any one code of the online set, all five are
                    // added, so enabling one admits the others in this check. An enabled list
                    // containing "020" grows to include "010", "021", "200" and "300" as well.
                    if (payOnType.Any(x => x == "010" || x == "020" || x == "021" || x == "200" || x == "300"))
                    {
                        if (!payOnType.Exists(it => it == "010"))
                        {
                            payOnType.Add("010");
                        }
                        if (!payOnType.Exists(it => it == "020"))
                        {
                            payOnType.Add("020");
                        }
                        if (!payOnType.Exists(it => it == "021"))
                        {
                            payOnType.Add("021");
                        }
                        if (!payOnType.Exists(it => it == "200"))
                        {
                            payOnType.Add("200");
                        }
                        if (!payOnType.Exists(it => it == "300"))
                        {
                            payOnType.Add("300");
                        }
                    }
                }
            }
            //判断支付方式是否允许
            if (inputDto.Payments.Any(p => !payOnType.Contains(p.PaymentCode)))
            {
                // A payment whose code is not in the allowed list fails with 300058.
                RestoreTopUpConponStock(giveConponList);
                return new ToResultJson(0, "300058");
            }
            //支付方式为线上结算时，检查流水号不能为空
            if (inputDto.Payments.Any(p => p.PaymentCode == "010" || p.PaymentCode == "020" || p.PaymentCode == "021"
            || p.PaymentCode == "200" || p.PaymentCode == "300"))
            {
                // Each online-set payment must carry its trade number in PayContent; an empty one
                // fails with the same 300058.
                if (inputDto.Payments.Any(p => (p.PaymentCode == "010" || p.PaymentCode == "020" || p.PaymentCode == "021"
                 || p.PaymentCode == "200" || p.PaymentCode == "300")
                && string.IsNullOrEmpty(p.PayContent)))
                {
                    RestoreTopUpConponStock(giveConponList);
                    return new ToResultJson(0, "300058");
                }
            }
            //使用捷富通支付方式时，检查订单已经生成
            string[] onlinePaymentType = { "010", "020", "004", "021", "200", "300" };
            if (inputDto.Payments.Any(p => onlinePaymentType.Contains(p.PaymentCode)))
            {
                var payList = inputDto.Payments.Where(p => onlinePaymentType.Contains(p.PaymentCode) && !string.IsNullOrEmpty(p.PayContent)).ToList();
                if (payList.Any())
                {
                    var strTradeNos = payList.Select(p => p.PayContent);
                    // A PayContent already stored on any order payment fails with 990113, so one
                    // trade number can back only one payment.
                    if (_OrderPaymentRepository.Contains(p => strTradeNos.Contains(p.PayContent)))
                    {
                        RestoreTopUpConponStock(giveConponList);
                        return new ToResultJson(0, "990113");
                    }
                }
            }
            // Each input payment becomes an OrderPayment staged for the commit, tied to the new
            // order id, its shop and company, and the order's CreateTime.
            foreach (var item in inputDto.Payments)
            {
                var payMentInfo = new OrderPayment();
                payMentInfo.InjectFrom(item);
                payMentInfo.Id = IdWorker.Current.nextId();
                payMentInfo.Create(_WorkContext.User);
                payMentInfo.OrderType = (int)OrderStyleEnum.TopUp;
                payMentInfo.OrderStatus = (int)OrderStatusEnum.DefaultPay;
                payMentInfo.OrderID = orderInfo.Id;
                payMentInfo.ShopID = orderInfo.ShopID;
                payMentInfo.CompID = _WorkContext.CompID;
                payMentInfo.CreateTime = orderInfo.CreateTime;
                payMentInfo.CreateTime = orderInfo.CreateTime;
                // For a payment with a trade number, the payment log database is searched by
                // FlowNo; the value is escaped before it enters the SQL text.
                if (onlinePaymentType.Contains(payMentInfo.PaymentCode) && !payMentInfo.PayContent.IsNullOrWhiteSpace())
                {
                    var Strsql = string.Format(@"select * from tbl_quickpaylog where FlowNo='{0}'", MySql.Data.MySqlClient.MySqlHelper.EscapeString(payMentInfo.PayContent));
                    var quickPayLogInfo = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr)
                        .Single<QuickPayLog>(Strsql);
                    if (quickPayLogInfo != null)
                    {
                        // The log amount is a string in hundredths: an Ammount of "5000" divides
                        // to 50 and must equal a PayAmount of 50.00, otherwise 300916. When no log
                        // row matches, the check is skipped and the payment is still recorded.
                        if (decimal.Parse(quickPayLogInfo.Ammount) / 100 != payMentInfo.PayAmount)
                        {
                            RestoreTopUpConponStock(giveConponList);
                            return new ToResultJson(0, "300916");
                        }
                    }

                }
                _OrderPaymentRepository.Create(payMentInfo);
            }

            // CurrentMoney snapshots the balance of the account type that was topped up, read from
            // memAccountInfo after the credits above. For the plain balance, it includes the gift
            // balance when the giveaccount module is present.
            if (orderInfo.AccountType == (int)TopupAccountTypeEnum.PetrolMoney)
            {
                orderInfo.CurrentMoney = memAccountInfo.PetrolMoney;
            }
            else if (orderInfo.AccountType == (int)TopupAccountTypeEnum.DieselOilMoney)
            {
                orderInfo.CurrentMoney = memAccountInfo.DieselOilMoney;
            }
            else if (orderInfo.AccountType == (int)TopupAccountTypeEnum.NaturalGasMoney)
            {
                orderInfo.CurrentMoney = memAccountInfo.NaturalGasMoney;
            }
            else
            {
                orderInfo.CurrentMoney = memAccountInfo.Money;
                if (_WorkContext.SoftModuleJson.Contains("member.account.giveaccount"))
                {
                    orderInfo.CurrentMoney = orderInfo.CurrentMoney + memAccountInfo.GiveMoney;
                }
            }
            // CurrentPoint is taken after the activity points above, so it includes them.
            orderInfo.CurrentPoint = memAccountInfo.Point;
            //会员升级
            MemberUpgrade(memInfo, memAccountInfo, "", "", true);
            _MemCardRepository.Update(memInfo);
            _MemberAccountRepository.Update(memAccountInfo);
            _TopUpOrderRepository.Create(orderInfo);
            //是否异步顺序执行队列(0是1否)
            string OrderTaskAsync = Configs.AppSettingsValue("OrderTaskAsync");
            var OrderTaskMemCards = new List<MemCard>();
            var OrderTaskMemberAccounts = new List<MemberAccount>();
            if (OrderTaskAsync == "1")
            {
                // The member is copied into a fresh object and the order deep-copied, both with
                // Remark cleared, so the originals keep their remarks for the messages below.
                MemCard newMemInfo = new MemCard();
                newMemInfo.InjectFrom(memInfo);
                newMemInfo.Remark = string.Empty;
                TopUpOrder newOrderInfo = orderInfo.DeepCopyByReflect();
                newOrderInfo.Remark = "";
                OrderTaskQueue taskQueue = new OrderTaskQueue
                {
                    Id = IdWorker.Current.nextId(),
                    OrderType = (int)OrderStyleEnum.TopUp,
                    OrderInfo = JsonConvert.SerializeObject(newOrderInfo),
                    StaffData = JsonConvert.SerializeObject(inputDto.Staffs),
                    CompID = orderInfo.CompID,
                    CompCode = _WorkContext.CompCode,
                    CreateTime = orderInfo.CreateTime,
                    State = (int)OrderTaskStateEnum.UnBegin,
                    PayMentInfo = JsonConvert.SerializeObject(inputDto.Payments),
                    MemberInfo = JsonConvert.SerializeObject(newMemInfo),
                    MemberAccountInfo = JsonConvert.SerializeObject(memAccountInfo),
                    MasterID = orderInfo.CreateUid,
                    ShopID = orderInfo.ShopID,
                    MemLevelInfo = memberLevelInfo.Id
                };
                // The queue row is staged through a repository, so it is saved in the same commit
                // as the order.
                _IOrderTaskQueueRepository.Create(taskQueue);
            }
            else
            {
                // Inline processing receives the live member, account, staff and payment objects
                // instead of JSON snapshots.
                new OrderTaskQueueService(_WorkContext).OrderLogicDealwithAsync(
                    (int)OrderStyleEnum.TopUp, null, orderInfo, null, null, null, null, inputDto.Staffs, null, inputDto.Payments, memInfo,
                    memAccountInfo, ref OrderTaskMemCards, ref OrderTaskMemberAccounts);
            }
            //消费结算员工销售业绩
            new OrderTaskQueueService(_WorkContext).ConsumeCalculateStaffCommissionSynchro((int)OrderStyleEnum.TopUp, null, orderInfo, null, null, null, null, inputDto.Staffs, null, inputDto.Payments, memInfo);
            // Everything staged above is saved here as one unit. tran 1 means success and gates
            // every message and the success result; 0 leads to coupon restoration and 009902.
            var tran = _UnitOfWork.Commit() ? 1 : 0;
            if (tran == 1)
            {
                //更新第三方聚合支付,关联系统单号
                new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(orderInfo.Id, orderInfo.BillCode, (int)OrderStyleEnum.TopUp, orderInfo.Source);
                //启用短信通知，并手机号有效则发送短信
                if (!string.IsNullOrEmpty(memInfo.Mobile) &&
                    memInfo.Mobile.IsMobile() &&
                    sysArgsInfo.IsSystemSMS == 1)
                {
                    //现发送会员充值短信
                    SMSMsgTemplateOutputDto smsResult = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYCZTZ");
                    //模板存在且打开开关
                    if (smsResult != null && smsResult.IsAble == 1)
                    {
                        // The keys are the placeholder names passed with the HYCZTZ template code
                        // to SendSysSMS.
                        IDictionary<string, string> dto = new Dictionary<string, string>();
                        dto.Add("姓名", memInfo.CardName);
                        dto.Add("性别", memInfo.Sex == (int)SexEnum.Female ? "女士" : "先生");
                        dto.Add("卡号", memInfo.CardID);
                        // The card tail keeps the last three characters: CardID "10023456" gives
                        // "456", and an id of three characters or fewer is used whole.
                        dto.Add("卡片尾号", memInfo.CardID.Length > 3 ? memInfo.CardID.Substring(memInfo.CardID.Length - 3) : memInfo.CardID);
                        // Format "0.##" drops trailing zeros: 100.50 prints as 100.5 and 100.00 as
                        // 100.
                        dto.Add("充值金额", orderInfo.TotalMoney.ToString("0.##"));
                        dto.Add("赠送金额", orderInfo.GiveMoney.ToString("0.##"));
                        if (orderInfo.AccountType == (int)TopupAccountTypeEnum.PetrolMoney)
                        {
                            dto.Add("充值账户", "汽油账户");
                            dto.Add("会员账户余额", memAccountInfo.PetrolMoney.ToString("0.##"));
                        }
                        else if (orderInfo.AccountType == (int)TopupAccountTypeEnum.DieselOilMoney)
                        {
                            dto.Add("充值账户", "柴油账户");
                            dto.Add("会员账户余额", memAccountInfo.DieselOilMoney.ToString("0.##"));
                        }
                        else if (orderInfo.AccountType == (int)TopupAccountTypeEnum.NaturalGasMoney)
                        {
                            dto.Add("充值账户", "天然气账户");
                            dto.Add("会员账户余额", memAccountInfo.NaturalGasMoney.ToString("0.##"));
                        }
                        else
                        {
                            dto.Add("充值账户", "余额账户");
                            // For the plain balance account, the gift balance is added when the
                            // giveaccount module is present, matching CurrentMoney.
                            var dsMoney = memAccountInfo.Money;
                            if (_WorkContext.SoftModuleJson.Contains("member.account.giveaccount"))
                            {
                                dsMoney = memAccountInfo.Money + memAccountInfo.GiveMoney;
                            }
                            dto.Add("会员账户余额", dsMoney.ToString("0.##"));
                        }
                        dto.Add("当前时间", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var shopModel = new ShopInfoService(_WorkContext).GetByID(orderInfo.ShopID);
                        dto.Add("店面", shopModel != null ? shopModel.ShopName : string.Empty);
                        new SmsSendHelper(_WorkContext).SendSysSMS("HYCZTZ", dto, memInfo.Mobile);
                    }

                    //会员升级短信
                    SMSMsgTemplateOutputDto smsResultUp = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYSJJTZ");
                    //模板存在且打开开关
                    if (smsResultUp != null && smsResultUp.IsAble == 1 && OriginalMemberInfo.LevelID != memInfo.LevelID)
                    {
                        IDictionary<string, string> dto = new Dictionary<string, string>();
                        dto.Add("姓名", memInfo.CardName);
                        dto.Add("性别", memInfo.Sex == (int)SexEnum.Female ? "女士" : "先生");
                        dto.Add("卡号", memInfo.CardID);
                        dto.Add("卡片尾号", memInfo.CardID.Length > 3 ? memInfo.CardID.Substring(memInfo.CardID.Length - 3) : memInfo.CardID);
                        // The old and new level names are looked up separately by id; a missing
                        // level yields an empty name.
                        var oldLevelInfo = new MemberLevelService(_WorkContext).GetByID(OriginalMemberInfo.LevelID);
                        dto.Add("旧等级", oldLevelInfo != null ? oldLevelInfo.LevelName : string.Empty);
                        var newLevelInfo = new MemberLevelService(_WorkContext).GetByID(memInfo.LevelID);
                        dto.Add("新等级", newLevelInfo != null ? newLevelInfo.LevelName : string.Empty);
                        dto.Add("当前时间", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var shopModel = new ShopInfoService(_WorkContext).GetByID(orderInfo.ShopID);
                        dto.Add("店面", shopModel != null ? shopModel.ShopName : string.Empty);
                        new SmsSendHelper(_WorkContext).SendSysSMS("HYSJJTZ", dto, memInfo.Mobile);
                    }
                }

                //发送模板消息（会员账户充值成功通知）
                if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID))
                {
                    // WeChat messages need both an authorizer app id and an original app id in the
                    // work context.
                    if (!string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                    {
                        if (memInfo != null)
                        {
                            // An empty OpenID result skips both WeChat messages below.
                            string EntryMode = new WxMemberService(_WorkContext).GetOpenID(memInfo.Id, _WorkContext.AuthorizerAppID, 0);
                            //存在OpenID（旧）
                            if (!string.IsNullOrEmpty(EntryMode))
                            {
                                var wxTmpBLL = new WxPushMsgTemplateService(_WorkContext);
                                WxPushMsgTemplateOutputDto wxTmpInfo = wxTmpBLL.GetTemplateMsg(_WorkContext.CompID, "HYCZTZ");
                                var sendflag = false;
                                // Sending needs the first lookup to have an Id and State 1. With
                                // AuthType 1, the company-level template must pass the same test,
                                // and its Token and TempCode replace the first lookup's in the
                                // send.
                                if (!string.IsNullOrWhiteSpace(wxTmpInfo.Id) && wxTmpInfo.State == 1)
                                {
                                    sendflag = true;
                                    if (_WorkContext.AuthType == 1)
                                    {
                                        wxTmpInfo = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYCZTZ", _WorkContext.CompID);

                                        if (!string.IsNullOrWhiteSpace(wxTmpInfo.Id) && wxTmpInfo.State == 1)
                                        {
                                            sendflag = true;
                                        }
                                        else
                                        {
                                            sendflag = false;
                                        }

                                    }
                                }

                                if (sendflag)
                                {
                                    //余额账户类型
                                    string accountType = "余额账户";
                                    //会员账户余额
                                    decimal accountBalance = memAccountInfo.Money;
                                    if (_WorkContext.SoftModuleJson.Contains("member.account.giveaccount"))
                                    {
                                        accountBalance = memAccountInfo.Money + memAccountInfo.GiveMoney;
                                    }
                                    if (orderInfo.AccountType == (int)TopupAccountTypeEnum.PetrolMoney)
                                    {
                                        accountType = "汽油账户";
                                        accountBalance = memAccountInfo.PetrolMoney;
                                    }
                                    else if (orderInfo.AccountType == (int)TopupAccountTypeEnum.DieselOilMoney)
                                    {
                                        accountType = "柴油账户";
                                        accountBalance = memAccountInfo.DieselOilMoney;
                                    }
                                    else if (orderInfo.AccountType == (int)TopupAccountTypeEnum.NaturalGasMoney)
                                    {
                                        accountType = "天然气账户";
                                        accountBalance = memAccountInfo.NaturalGasMoney;
                                    }
                                    var wxErrorMessage = wxTmpBLL.GetWaChartNew(Tuple.Create(memInfo.CardID, orderInfo.TotalMoney, accountBalance, _WorkContext.ShopName, orderInfo.CreateTime, accountType, orderInfo.Id), "HYCZTZ", memInfo, EntryMode, wxTmpInfo.Token, wxTmpInfo.TempCode, string.IsNullOrEmpty(orderInfo.Remark) ? null : orderInfo.Remark);
                                    if (!wxErrorMessage.IsSuccess)
                                    {
                                        // A failed send is only logged; the committed top-up is
                                        // unaffected.
                                        LoggerHelper.Redis("模板消息" + "HYCZTZ" + "发送失败,code:" + wxErrorMessage.errcode.ToString() + ",msg:" + wxErrorMessage.ChineseMessage);
                                    }
                                }

                                // Any exception from the category message is caught and logged, so
                                // the successful result is still returned.
                                try
                                {
                                    //发送类目模板(充值成功通知)
                                    var wxtempBll = new WxPushMsgCategoryTemplateService(_WorkContext);
                                    WxPushMsgCategoryTemplate wxTmpCategoryInfo = wxtempBll.GetTemplateByTempKey("CZCGTZ");
                                    var canSend = false;
                                    // When the first lookup finds a template, AuthType 1 also
                                    // requires the company-level one to be valid; when it finds
                                    // nothing, AuthType 1 falls back to the company-level
                                    // template. The temp_code sent always comes from
                                    // wxTmpCategoryInfo.
                                    if (wxTmpCategoryInfo != null)
                                    {
                                        if (!string.IsNullOrWhiteSpace(wxTmpCategoryInfo.id) && wxTmpCategoryInfo.state == 1)
                                        {
                                            canSend = true;
                                            if (_WorkContext.AuthType == 1)
                                            {
                                                var wxTmpCategory = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("CZCGTZ", _WorkContext.CompID);
                                                if (wxTmpCategory != null && !string.IsNullOrWhiteSpace(wxTmpCategory.id) && wxTmpCategory.state == 1)
                                                {
                                                    canSend = true;
                                                }
                                                else
                                                {
                                                    canSend = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (_WorkContext.AuthType == 1)
                                        {
                                            wxTmpCategoryInfo = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("CZCGTZ", _WorkContext.CompID);
                                            if (wxTmpCategoryInfo != null && !string.IsNullOrWhiteSpace(wxTmpCategoryInfo.id) && wxTmpCategoryInfo.state == 1)
                                            {
                                                canSend = true;
                                            }
                                            else
                                            {
                                                canSend = false;
                                            }
                                        }
                                    }
                                    if (canSend)
                                    {
                                        MemberLevel memLevelInfo = _MemberLevelRepository.Single(p => p.Id == memInfo.LevelID && p.CompID == _WorkContext.CompID && p.IsDelete == 0, true);
                                        //准备基础数据
                                        SendCategoryTemplateDto dto = new SendCategoryTemplateDto();
                                        dto.CardName = memInfo.CardName;
                                        // Sex maps to the female label, the male label, or the
                                        // undisclosed label for any other value.
                                        dto.Sex = memInfo.Sex == (int)SexEnum.Female ? "女" : (memInfo.Sex == (int)SexEnum.Male ? "男" : "保密");
                                        dto.CardID = memInfo.CardID;
                                        dto.EndCardID = memInfo.CardID.Length > 3 ? memInfo.CardID.Substring(memInfo.CardID.Length - 3) : memInfo.CardID;
                                        dto.PlateNumber = memInfo.PlateNumber;
                                        dto.LevelName = memLevelInfo == null ? "" : memLevelInfo.LevelName;
                                        dto.AccountType = "余额账户";
                                        // Money is the CurrentMoney snapshot taken before the
                                        // commit, so it already includes this top-up.
                                        dto.Money = orderInfo.CurrentMoney;
                                        if (orderInfo.AccountType == (int)TopupAccountTypeEnum.PetrolMoney)
                                        {
                                            dto.AccountType = "汽油账户";
                                        }
                                        else if (orderInfo.AccountType == (int)TopupAccountTypeEnum.DieselOilMoney)
                                        {
                                            dto.AccountType = "柴油账户";
                                        }
                                        else if (orderInfo.AccountType == (int)TopupAccountTypeEnum.NaturalGasMoney)
                                        {
                                            dto.AccountType = "天然气账户";
                                        }
                                        dto.Point = orderInfo.CurrentPoint;
                                        dto.TotalMoney = orderInfo.TotalMoney;
                                        dto.GiveMoney = orderInfo.GiveMoney;
                                        dto.RealMoney = orderInfo.RealMoney;
                                        // Points gained are re-read from the saved point log by
                                        // this order's bill code and member and then summed; with
                                        // no rows the total is 0.
                                        List<PointLog> pointList =
                                        _GarvetraDapperHelper.Instance.Get<PointLog>(
                                            $"select * from tbl_member_point_log where CompID={_WorkContext.CompID} and BillCode='{orderInfo.BillCode}' and MemID='{memInfo.Id}'");
                                        decimal getPoint = 0;
                                        if (pointList != null && pointList.Any())
                                        {
                                            getPoint = pointList.Sum(p => p.ChangePoint);
                                        }
                                        dto.GetPoint = getPoint;
                                        dto.CreateTime = orderInfo.CreateTime;
                                        dto.ShopName = _WorkContext.ShopName;
                                        List<string> lsPayInfo = new List<string>();
                                        List<PaymentTypeDto> listPayMent = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
                                        // Only payments with a positive amount are listed, each
                                        // with two decimals, joined by a full-width semicolon; a
                                        // code missing from the payment type list is left out.
                                        foreach (var p in inputDto.Payments)
                                        {
                                            if (p.PayAmount > 0)
                                            {
                                                var paymentInfo = listPayMent.Where(x => x.PaymentCode == p.PaymentCode).FirstOrDefault();
                                                if (paymentInfo != null && !string.IsNullOrEmpty(paymentInfo.PaymentCode))
                                                {
                                                    lsPayInfo.Add(I18n.T($"{paymentInfo.PaymentName}支付{p.PayAmount.ToString("#0.00")}元"));
                                                }
                                            }
                                        }
                                        dto.PayInfo = lsPayInfo.Join("；");
                                        dto.OrderCode = orderInfo.BillCode;
                                        dto.Id = orderInfo.Id;
                                        var wxErrorMessage = wxtempBll.SendCategoryTemplate(dto, EntryMode, _WorkContext.OriginalAppID, "CZCGTZ", wxTmpCategoryInfo.temp_code);
                                        if (!wxErrorMessage.IsSuccess)
                                        {
                                            LoggerHelper.Redis("模板消息" + "CZCGTZ" + "发送失败token:" + _WorkContext.OriginalAppID + ",code:" + wxErrorMessage.errcode.ToString() + ",msg:" + wxErrorMessage.ChineseMessage + ",订单号：" + orderInfo.BillCode + "企业ID：" + _WorkContext.CompID);
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    LoggerHelper.Error(string.Format("类目消息模板发送失败：{0}", ex.Message), ex);
                                }
                            }

                        }
                    }
                }
                //发送优惠券组微信模板消息
                new BusinessService(_WorkContext).SendWxCategoryTemplateForConpon(topCardMobile, memInfo);
                // Only the "0" setting updates the card package here; with any other value this
                // step is skipped.
                if (OrderTaskAsync == "0")
                {
                    //发送会员等级卡更新消息队列
                    var cardPackageBll = new WxCardPackageService(_WorkContext);
                    MemberLevel memberLevel;
                    // The level is reloaded by id alone; when it is not found, the card-package
                    // update is skipped.
                    memberLevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("tbl_member_level", $@" Id='{memInfo.LevelID}'");
                    if (memberLevel != null)
                    {
                        cardPackageBll.UpdateCardPointInfo(
                        memInfo, memberPointLogList, memberLevel, memAccountInfo, "");
                    }
                }
            }

            //充值单上报
            try
            {
                // This upload sits outside the commit check, so it runs whenever IotReceiptSend is
                // "1", reporting TotalMoney as both amounts with the first payment's code. Any
                // exception is logged at info level.
                if (inputDto.IotReceiptSend == "1")
                {
                    //生成支付宝请求
                    var response = AlipayOrderUpload.OrderUploadToAlipay(orderInfo.Id, _WorkContext.ShopName, inputDto.Order.TotalMoney, inputDto.Order.TotalMoney,
                        0, orderInfo.CreateTime, inputDto.Payments[0].PaymentCode, inputDto.IotAlipayUID, inputDto.IotDeviceID, inputDto.IotFtoken);

                    // Response code "10000" is taken as success; anything else is logged with its
                    // sub message and sub code.
                    if (response.Code == "10000")
                    {
                        LoggerHelper.Info("会员充值--订单上报成功，订单号:" + orderInfo.Id + "。");
                    }
                    else
                    {
                        LoggerHelper.Info("会员充值--订单上报失败，订单号:" + orderInfo.Id + "，错误原因：" + response.SubMsg + "，错误码：" + response.SubCode + "。");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("会员充值--订单上报代码报错，订单号:" + orderInfo.Id + "，报错原因：" + ex.ToString() + "。");
            }

            if (tran == 1)
            {
                //返回数据格式化
                var json = new ToResultJson(1, "000000");
                // extend carries the bill code on success for every response shape below.
                json.extend = orderInfo.BillCode;
                //纳钱小程序返回打印结果
                if (inputDto.Order.BillType == (int)BillTypeEnum.TopUpCloudPrinting)
                {
                    // Cloud-printing orders get the reprint data and also print it; a printing
                    // failure is logged, and the success result is still returned.
                    json.data = TopUpOrderRePrint(orderInfo.Id, false).data;
                    try
                    {
                        dynamic data = json.data;
                        this.MPConsumeCloudPrinting(data, TicketTypeEnum.TopUp);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("纳钱小程序充值订单--打印小票异常:" + ex.Message, ex);
                    }
                }
                else
                {
                    // Callers sending a positive APIVersionNumber get a compact result with the
                    // order's payments; the rest get the reprint data.
                    if (inputDto.APIVersionNumber > 0)
                    {
                        ConsumeResultDto dto = new ConsumeResultDto();
                        dto.OrderID = orderInfo.Id;
                        dto.BillCode = orderInfo.BillCode;
                        dto.OrderType = (int)OrderStyleEnum.TopUp;
                        dto.CreateTime = orderInfo.CreateTime;
                        dto.TotalMoney = orderInfo.TotalMoney;
                        dto.Payments = GetCustomOrderPaymentList(orderInfo.Id);
                        json.data = dto;
                    }
                    else
                    {
                        json.data = TopUpOrderRePrint(orderInfo.Id, false).data;
                    }
                }
                // A failed voice announcement is only logged and does not change the result.
                try
                {
                    //充值语音通知
                    ConsumeVoiceAnnouncements(orderInfo.Id, orderInfo.ShopID);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"会员充值播报异常：OrderID-{orderInfo.Id}", ex);
                }
                return json;
            }
            else
            {
                //提交失败之后--将优惠券组加回优惠券组库存量
                RestoreTopUpConponStock(giveConponList, "提交失败");
                //返回格式化
                return new ToResultJson(0, "009902");
            }

        }

        /// <summary>
        /// 将优惠券组加回优惠券组库存量
        /// </summary>
        private void RestoreTopUpConponStock(List<object> giveConponList, string step = "校验失败")
        {
            // Errors are caught and logged with step, which labels whether a failed validation or
            // a failed commit triggered the restore; the caller's own result is unaffected.
            try
            {
                if (giveConponList != null && giveConponList.Any())
                {
                    // Each entry is read dynamically through ConponID and Qty. An entry missing
                    // either member throws, which stops the remaining entries and is logged by the
                    // catch.
                    foreach (dynamic giveConpon in giveConponList)
                    {
                        // Stock is held as one value in a Redis list keyed by company code and
                        // coupon id. Popping removes the value, so other code doing the same pop
                        // finds the list empty until it is pushed back.
                        dynamic stock = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, giveConpon.ConponID));
                        // An empty pop means the value is currently taken; the loop polls once per
                        // second until it returns, blocking this request meanwhile.
                        while (string.IsNullOrWhiteSpace(stock))
                        {
                            Thread.Sleep(1000);
                            stock = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, giveConpon.ConponID));
                        }
                        int countN = 0;
                        // TryParse turns a non-numeric stock or quantity into 0: stock "7" with
                        // Qty 3 pushes back 10, and stock "abc" with Qty 3 pushes back 3.
                        int.TryParse(stock, out countN);
                        int countP = 0;
                        int.TryParse(giveConpon.Qty.ToString(), out countP);
                        int count = countN + countP;
                        LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, giveConpon.ConponID), count);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("会员充值--" + step + " 加回优惠券组:" + ex.Message, ex);
            }
        }



    }
}
