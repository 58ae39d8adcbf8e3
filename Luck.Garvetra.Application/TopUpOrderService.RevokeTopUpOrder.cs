/*
 * Reverses a member's top-up order for the current company. It first rejects repeat requests and
 * checks the optional revoke password. It then loads the order, member card and account, and
 * refuses the revoke if stored value, gifted count-card items, balance, points or coupons tied to
 * the order's bill code were already used or can't be taken back. If every check passes, it queues
 * reversing records through the repositories: deleted count cards, negative payments, negative
 * money and point logs, and negated staff commission. It also adjusts the account in memory and
 * commits everything with a single _UnitOfWork.Commit. Any automatic online refund runs before
 * that commit, while coupon stock queues, payment state, the WeChat card package and the
 * level-change SMS are handled only after a successful commit.
 */
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Application;
using Luck.Common.Core;
using Dapper;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Common.Pay;
using Newtonsoft.Json;
using Luck.Server.DTO;
using Luck.Common.Log4Net;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    public partial class TopUpOrderService : BusinessService
    {
       

        /// <summary>
        /// 充值订单撤单方法
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson RevokeTopUpOrder(RevokeTopUpOrderDto inputDto)
        {
            // The duplicate-request key is an MD5 of the serialized input plus company and user,
            // so the same user sending identical input gets the same key. For example, two clicks
            // on the same order within ten seconds produce one key.
            var repetitionRevokeKey = SecureHelper.MD532(string.Format("{0}&CompID={1}&UserID={2}",
                JsonConvert.SerializeObject(inputDto), _WorkContext.CompID, _WorkContext.UID));
            // A key holding "1" rejects the call with 009906. A missing key is created with a
            // ten-second expiry. Nothing in this method deletes the key, so any second identical
            // call inside that window is rejected, whether the first one succeeded or returned
            // early.
            if (LuckCache.CacheInstance.StringExist(repetitionRevokeKey))
            {
                if (LuckCache.CacheInstance.StringGet(repetitionRevokeKey) == "1")
                {
                    return new ToResultJson(0, "009906");
                }
            }
            else
            {
                LuckCache.CacheInstance.StringSet(repetitionRevokeKey, "1", DateTime.Now.AddSeconds(10));
            }

            // The password is checked only when IsEnableRevokePwd is 1. The stored value is
            // decrypted and compared by exact string equality, so a null or differently cased
            // password returns 300018.
            if (SysArguments.IsEnableRevokePwd == 1)
            {
                string sysPwd = SecureHelper.Decrypt(SysArguments.RevokePwd);
                if (inputDto.RevokePwd != sysPwd)
                {
                    return new ToResultJson(0, "300018");
                }
            }

            #region 判断订单是存在和可否退款
            // The lookup filters on the current company as well as the Id, so an order belonging
            // to another company is treated as not found (300006).
            TopUpOrder model = _TopUpOrderRepository.Single(p => p.Id == inputDto.OrderID && p.CompID == _WorkContext.CompID, false);
            if (model == null) { return new ToResultJson(0, "300006"); }
            // A RevokeState of 1 is set only at the end of a committed revoke, so an order can be
            // revoked once. Later attempts return 300007.
            if (model.RevokeState == 1) { return new ToResultJson(0, "300007"); }


            // The member card must exist in this company and have IsDelete 0. A deleted card stops
            // the revoke with 300001.
            MemCard member = _MemCardRepository.Single(p => p.Id == model.MemID
                     && p.CompID == _WorkContext.CompID && p.IsDelete == 0, true);
            if (member == null) { return new ToResultJson(0, "300001"); }
            // The snapshot is taken before MemberUpgrade can alter the card, so the SMS section
            // can compare the old LevelID with the new one.
            MemCard MemCardBeforeChanged = member.DeepCopyByReflect();

            // The account row holds all balances, points and counts that the later steps debit. It
            // is changed in memory and saved once before the commit.
            MemberAccount memberAccount = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id, true);
            if (memberAccount == null) { return new ToResultJson(0, "300002"); }
            #endregion

            #region 使用过的储值卡不能撤单(储值卡上线，根据要求特别加入此段)
            // The stored-value usage check applies only when the company's value service logs
            // contain an entry named "商家结算". With a null or non-matching list the whole block is
            // skipped.
            List<WelrelixValueServiceLog> welrelixValueServiceLog = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
            if (welrelixValueServiceLog != null)
            {
                if (welrelixValueServiceLog.Any(p => p.ServiceName == "商家结算"))
                {
                    // The first matching entry is taken. It is either an entry for this shop with
                    // IsPermanent 2 or 3, or an entry with IsPermanent 0 or 1 regardless of its
                    // shop.
                    WelrelixValueServiceLog CheckMerchant = welrelixValueServiceLog.FirstOrDefault(p => p.ServiceName == "商家结算" && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (CheckMerchant != null)
                    {
                        // The service counts as active when IsPermanent is 1 or 2, or when
                        // PassDate is set and its date is today or later. An entry with
                        // IsPermanent 0 and PassDate 0 therefore skips the check.
                        if (CheckMerchant.IsPermanent == 1 || CheckMerchant.IsPermanent == 2 || (CheckMerchant.PassDate > 0L && CheckMerchant.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                        {
                            // The Money of every balance-change record for this bill is summed and
                            // compared with the order's RealMoney. For example, RealMoney 100
                            // against records summing 100 passes, while records summing 60 return
                            // 300046. No records at all also passes.
                            List<MemberBalanceChangesRecord> memberBalanceChangesRecord = _MemberBalanceChangesrecordRepository.Get(p => p.BillCode == model.BillCode && p.CompID == model.CompID && p.MemId == member.Id);
                            if (memberBalanceChangesRecord.Count > 0)
                            {
                                decimal realMoneys = 0M;
                                foreach (MemberBalanceChangesRecord item in memberBalanceChangesRecord)
                                {
                                    realMoneys += item.Money;
                                }
                                if (model.RealMoney - realMoneys != 0M)
                                {
                                    return new ToResultJson(0, "300046", "充值订单已使用，撤单失败");
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            #region 计次撤单判断
            // These are count cards created by this bill and not yet deleted. The same list is
            // reused at the end to save the deletions again before the commit.
            var countCard = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == model.MemID
                     && p.BillCode == model.BillCode && p.IsDelete == 0);
            if (countCard.Count > 0)
            {
                foreach (var item in countCard)
                {
                    // 判断项目赠送的计次项目有没有使用过，使用过不能撤单
                    var operationChange = _MemberCountChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.CountID == item.Id);
                    // For each card, the ChangeCount totals of type 3 logs and of type 4 or 5 logs
                    // are compared. For example, type 3 totalling 5 against types 4 and 5
                    // totalling 2 rejects the revoke with 300046. Equal totals let it continue.
                    if (_MemberCountChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.CountID == item.Id && p.ChangeType == 3).Sum(p => p.ChangeCount) >
                    _MemberCountChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.CountID == item.Id && (p.ChangeType == 4 || p.ChangeType == 5)).Sum(p => p.ChangeCount)
                    )
                    {
                        return new ToResultJson(0, "300046", "充值订单中赠送的计次项目已使用，撤单失败");
                    }

                    // Cards earlier in the loop are already marked and queued for update when a
                    // later card fails the check and the method returns.
                    item.IsDelete = 1;
                    _MemberCountCardRepository.Update(item);

                    // Only cards with IsLimit 1 get a type 7 change log and reduce the account's
                    // RemainingCount by the card's TotalNum. Other cards are just marked deleted.
                    if (item.IsLimit == 1)
                    {
                        var memberCountChangeLog = new MemberCountChangeLog
                        {
                            Id = IdWorker.Current.nextId(false),
                            BillCode = model.BillCode,
                            ChangeCount = item.TotalNum,
                            ChangeInfo = I18n.T("会员充值赠送的计次卡项目的充值订单撤单"),
                            ChangeType = 7,
                            CompID = item.CompID,
                            CountID = item.Id,
                            StartCount = item.TotalNum,
                            EndCount = item.Number,
                            GoodsID = item.GoodsID,
                            MemID = item.MemID,
                            ShopID = item.ShopID,
                        };
                        memberAccount.RemainingCount -= item.TotalNum;
                        memberCountChangeLog.Create(_WorkContext.User);
                        _MemberCountChangeLogRepository.Create(memberCountChangeLog);
                    }
                }
            }

            #endregion

            //因为会员的实时余额可能在程序执行过程中有进出账变动，这里把交易时间截止在程序执行时的时刻，确保撤销的交易记录明确截止时间可知不会丢失
            long changeTime = System.DateTime.Now.ToLongValue();

            #region 还原余额
            // All money logs of the bill for this member are read. Their sums decide how much to
            // take back from the order's account and how much from the gift side.
            var moneyLogs = _MoneyLogRepository.Get(p => p.BillCode == model.BillCode && p.CompID == model.CompID
                    && p.MemID == member.Id);
            decimal changeMoneysum = 0M;//充值账户的减少额
            decimal changeGiveMoneysum = 0M;//赠送账户的减少额
            bool IsGiveMoney = false;
            // When any log has AccountType 4, the gift was kept in its own account. changeMoneysum
            // then counts only non-gift logs and changeGiveMoneysum counts the gift logs. Example:
            // 100 on account 0 and 20 on account 4 gives 100 and 20.
            if (moneyLogs.Any())
            {
                changeMoneysum = moneyLogs.Sum(p => p.ChangeMoney);
                if (moneyLogs.Any(p => p.AccountType == 4))
                {
                    IsGiveMoney = true;
                    changeMoneysum = moneyLogs.Where(p => p.AccountType != 4).Sum(p => p.ChangeMoney);
                    changeGiveMoneysum = moneyLogs.Where(p => p.AccountType == 4).Sum(p => p.ChangeMoney);
                }
                else
                {
                    // Without a separate gift account, changeMoneysum keeps the total of all logs.
                    // The ChangeType 6 or 9 part is summed only to split the lifetime totals.
                    // Example: logs 100 and 20 (ChangeType 6) give 120 to debit, with 20 of it
                    // counted as gift.
                    changeGiveMoneysum = moneyLogs.Where(p => p.ChangeType == 6 || p.ChangeType == 9).Sum(p => p.ChangeMoney);
                }
            }


            // The order's AccountType picks which balance is checked and named in the message.
            // Types 1, 2 and 3 map to dedicated balances, and any other value falls back to Money.
            string accountName = "余额账户";
            decimal endMonney = memberAccount.Money;
            if (model.AccountType == 1) { accountName = "汽油账户"; endMonney = memberAccount.PetrolMoney; }
            if (model.AccountType == 2) { accountName = "柴油账户"; endMonney = memberAccount.DieselOilMoney; }
            if (model.AccountType == 3) { accountName = "天然气账户"; endMonney = memberAccount.NaturalGasMoney; }

            // The revoke stops with 300008 when the chosen balance is smaller than the amount to
            // take back. For example, balance 80 against 120 fails, with both values shown to two
            // decimals.
            if (changeMoneysum > endMonney)
            {
                return new ToResultJson(0, "300008")
                {
                    msg = string.Format(I18n.T("会员当前") + "{2}：{0}," + I18n.T("撤单扣减") + "{2}：{1},{2}" + I18n.T("不足!"), endMonney.ToString("f2"), changeMoneysum.ToString("f2"), accountName)
                };
            }

            // The gift balance is checked only when the gift was kept in its own account. In the
            // other case the gift part is already inside changeMoneysum.
            if (IsGiveMoney && changeGiveMoneysum > memberAccount.GiveMoney)
            {
                return new ToResultJson(0, "300008")
                {
                    msg = string.Format("会员当前赠送账户[{0}]撤单扣减[{1}]余额不足", memberAccount.GiveMoney, changeGiveMoneysum)
                };
            }
            #endregion

            #region 还原积分
            // The points granted by this bill are summed. If the member now has fewer points than
            // that total, the revoke stops with 300009 before any points are taken.
            decimal point = 0;
            var poinLogs = _PointLogRepository.Get(p => p.BillCode == model.BillCode && p.CompID == model.CompID
                    && p.MemID == member.Id);
            if (poinLogs.Any())
            {
                point = poinLogs.Sum(p => p.ChangePoint);
            }

            if (point > memberAccount.Point)
            {
                ToResultJson tres = new ToResultJson(0, "300009");
                tres.msg = string.Format(I18n.T("会员当前积分") + "：{0}," + I18n.T("撤单扣减积分") + "：{1}," + I18n.T("积分不足!"), memberAccount.Point, point);
                return tres;
            }
            #endregion

            #region 还原优惠
            // conponStocks collects one rebuilt stock value per coupon queue key. The values are
            // written to the cache only after the commit succeeds.
            var ConponSendLogs = new List<ConponSendLog>();
            var conponStocks = new Dictionary<string, int>();
            var actLogs = _ActivityLogRepository.Get(p => p.BillCode == model.BillCode && p.CompID == model.CompID);
            if (actLogs != null && actLogs.Any())
            {
                foreach (ActivityLog actLog in actLogs)
                {
                    // For each activity log of the bill, only coupon sends with IsTransferred 0
                    // are considered. Sends already transferred are neither checked nor deleted.
                    ConponSendLogs = _ConponSendLogRepository.Get(p => p.CompID == actLog.CompID && p.ActivityUseId == actLog.Id && p.IsTransferred == 0);
                    if (ConponSendLogs.Any())
                    {
                        string[] conponIds = ConponSendLogs.Select(p => p.Id).ToArray();
                        // If any of these sends has a use log, the revoke stops with 300010.
                        // Deletions queued for earlier activity logs in this loop are not
                        // committed in that case.
                        if (_ConponUseLogRepository.Contains(p => p.CompID == actLog.CompID && conponIds.Contains(p.ConponSendID)))
                        {
                            return new ToResultJson(0, "300010");
                        }

                        _ConponSendLogRepository.Delete(p => p.CompID == actLog.CompID && p.ActivityUseId == actLog.Id && p.IsTransferred == 0);

                        // The coupon definitions are loaded (skipping deleted ones) together with
                        // every send of those coupons in the company. These give the quota and the
                        // send counts for the stock rebuild.
                        string[] conponid = ConponSendLogs.Select(p => p.ConponID).ToArray();
                        var conponInfos = _ConponInfoRepository.GetAll().Where(s => s.IsDelete == 0 && s.CompID == _WorkContext.CompID && conponid.Contains(s.Id)).ToList();
                        var conponSendLogswd = _ConponSendLogRepository.GetAll().Where(p => p.CompID == actLog.CompID && conponid.Contains(p.ConponID)).ToList();
                        foreach (var item in conponInfos)
                        {
                            var sendslog = ConponSendLogs.Where(s => s.ConponID == item.Id).ToList();
                            var sendslogw = conponSendLogswd.Where(s => s.ConponID == item.Id).ToList();
                            // The rebuilt stock is the quota minus every send of the coupon, with
                            // this order's sends added back. For example, quota 100 with 30 sent,
                            // 2 of them from this order, gives 72. The queue key is rebuilt after
                            // the commit so it holds a single value.
                            int stock = item.Quota - sendslogw.Count() + sendslog.Count();
                            // The key combines company code and coupon id. A coupon reached
                            // through several activity logs keeps the value from the last one.
                            conponStocks[string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.Id)] = stock;
                        }
                    }
                    // Each activity log is deleted whether or not it had coupon sends.
                    _ActivityLogRepository.Delete(actLog);
                }
            }
            #endregion

            #region 退线上支付的款项
            // Payments whose code is in this list are refunded automatically. The same list is
            // also refused as a manually chosen refund method.
            string[] onlinePaymentType = { "010", "020", "021", "200", "300" };
            // Only this order's payments with OrderStatus 0 are taken. Each one later gets a
            // mirror row with OrderStatus 1.
            var orderPayment = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID
                             && p.OrderID == model.Id && p.OrderStatus == 0);

            // When the caller names a refund method, no automatic refund happens. The code must
            // not appear in either list, and it must exist in the company's payment list, or the
            // call returns 300904 or 300905.
            if (!string.IsNullOrEmpty(inputDto.PaymentCode))
            {
                string[] excludePaymentType = { "002", "003", "006", "007", "008" };
                if (excludePaymentType.Contains(inputDto.PaymentCode))
                {
                    return new ToResultJson(0, "300904", "在线支付选择的退款方式不能为其他在线支付方式、余额和积分");
                }

                if (onlinePaymentType.Contains(inputDto.PaymentCode))
                {
                    return new ToResultJson(0, "300904", "在线支付选择的退款方式不能为其他在线支付方式、余额和和积分");
                }
                if (!new CustomPaymentTypeService(_WorkContext).AllPaymentList(false).Any(p => p.PaymentCode == inputDto.PaymentCode))
                {
                    return new ToResultJson(0, "300905");
                }
            }
            //源支付方式为线上支付时，自动退款
            else if (orderPayment.Any(p => onlinePaymentType.Contains(p.PaymentCode)))
            {
                // Single throws if more than one payment of the order has an online code. Exactly
                // one is expected here.
                Luck.Garvetra.Domain.Entities.OrderPayment entity = orderPayment.Single(p => onlinePaymentType.Contains(p.PaymentCode));

                CompPaymentDto paymentDto = new ShopMerchantCodeService(_WorkContext).GetRefundMerchatInfo(entity.PayContent);
                // Automatic refund needs quick payment enabled in the merchant info. Otherwise the
                // revoke stops with 300907 and nothing is refunded.
                if (paymentDto.IsEnableQuickPayment == 1)
                {

                    // The amount goes to Refund in cents as a string, so 12.34 becomes "1234".
                    // Convert.ToInt32 rounds any leftover fraction to the nearest integer. The
                    // refund attempt is logged whether it succeeds or fails.
                    var resultJson = Refund(paymentDto, entity.PayContent, Convert.ToInt32(entity.PayAmount * 100).ToString(), entity.PaymentCode, entity.CreateTime);
                    CreateLog(null, model, ActionsType.充值消费撤单, I18n.T("在线支付退款"), string.Format(resultJson.status == 1
                        ? "订单在线支付退款成功,{0}" : "订单在线支付退款失败,{0}", resultJson.msg), (byte)resultJson.status);
                    // A failed refund stops the revoke with 300907 and the gateway message. A
                    // successful refund has already run before the later checks and the commit.
                    if (resultJson.status != 1)
                    {
                        return new ToResultJson(0, "300907", string.Format("订单在线支付退款失败,{0}", resultJson.msg));
                    }
                }
                else
                {
                    return new ToResultJson(0, "300907", I18n.T("订单在线支付退款失败,企业已关闭在线支付"));
                }
            }

            // Every original payment gets a reversing row with the negated amount and OrderStatus
            // 1. For example, a 50.00 payment adds -50.00 with the same code and content.
            foreach (Luck.Garvetra.Domain.Entities.OrderPayment item in orderPayment)
            {
                Luck.Garvetra.Domain.Entities.OrderPayment orderPaymentAdd = new Luck.Garvetra.Domain.Entities.OrderPayment
                {
                    Id = IdWorker.Current.nextId(false),
                    OrderID = item.OrderID,
                    OrderStatus = 1,
                    OrderType = item.OrderType,
                    PayAmount = 0M - item.PayAmount,
                    PayContent = item.PayContent,
                    PaymentCode = item.PaymentCode,
                    ShopID = item.ShopID,
                    CompID = _WorkContext.CompID,
                };

                orderPaymentAdd.Create(_WorkContext.User);
                _OrderPaymentRepository.Create(orderPaymentAdd);
            }
            #endregion

            #region 添加积分日志
            var pointLogs = new List<PointLog>(); //操作积分日志集合
            // A point log is written only when the bill granted points. It records the negated
            // change and the balance before and after the debit.
            if (point != 0)
            {
                var pointLog = new PointLog();
                pointLog.Id = IdWorker.Current.nextId(false);
                pointLog.BillCode = model.BillCode;
                pointLog.MemID = model.MemID;
                pointLog.ShopID = model.ShopID;
                pointLog.PointType = 5;
                pointLog.ChangeInfo = I18n.T("撤单时，变动积分");
                pointLog.ChangePoint = point * -1;
                pointLog.StartPoint = memberAccount.Point;
                memberAccount.Point -= point;
                pointLog.EndPoint = memberAccount.Point;
                pointLog.Create(_WorkContext.User);
                _PointLogRepository.Create(pointLog);

                // pointLogs is passed to the WeChat card update after the commit, and it stays
                // empty when no points changed.
                pointLogs.Add(pointLog);
            }
            #endregion

            #region 添加消费日志
            // The reversing money log uses ChangeType 5 and the order's AccountType. Its start and
            // end values come from the same balance that was checked earlier.
            if (changeMoneysum != 0)
            {
                string remark = I18n.T("撤单时，变动余额");
                if (!string.IsNullOrEmpty(inputDto.Remark))
                {
                    remark += " 备注：" + inputDto.Remark;
                }

                var moneyLog = new MoneyLog();
                moneyLog.Id = IdWorker.Current.nextId(false);
                moneyLog.BillCode = model.BillCode;
                moneyLog.MemID = model.MemID;
                moneyLog.ShopID = model.ShopID;
                moneyLog.ChangeType = 5;
                moneyLog.ChangeInfo = remark;
                moneyLog.ChangeMoney = changeMoneysum * -1;
                moneyLog.AccountType = model.AccountType;

                // The debit hits the same balance chosen for the sufficiency check. For example,
                // with AccountType 2 and changeMoneysum 120, DieselOilMoney 300 becomes 180.
                if (model.AccountType == 1)
                {
                    moneyLog.StartMoney = memberAccount.PetrolMoney;
                    memberAccount.PetrolMoney -= changeMoneysum;
                    moneyLog.EndMoney = memberAccount.PetrolMoney;
                }
                else if (model.AccountType == 2)
                {
                    moneyLog.StartMoney = memberAccount.DieselOilMoney;
                    memberAccount.DieselOilMoney -= changeMoneysum;
                    moneyLog.EndMoney = memberAccount.DieselOilMoney;
                }
                else if (model.AccountType == 3)
                {
                    moneyLog.StartMoney = memberAccount.NaturalGasMoney;
                    memberAccount.NaturalGasMoney -= changeMoneysum;
                    moneyLog.EndMoney = memberAccount.NaturalGasMoney;
                }
                else
                {
                    moneyLog.StartMoney = memberAccount.Money;
                    memberAccount.Money -= changeMoneysum;
                    moneyLog.EndMoney = memberAccount.Money;
                }
                // TotalPay drops only by the non-gift part and TotalGiveMoney by the gift part
                // (in the gift account block when the gift was kept separately).
                // Both are clamped at zero so the lifetime totals never go negative.
                memberAccount.TotalPay -= changeMoneysum - (IsGiveMoney ? 0M : changeGiveMoneysum);//减去撤单减少的充值账户的余额
                memberAccount.TotalGiveMoney -= IsGiveMoney ? 0M : changeGiveMoneysum;//减去撤单减少的赠送账户的余额
                if (memberAccount.TotalPay < 0M)
                {
                    memberAccount.TotalPay = 0M;
                }
                if (memberAccount.TotalGiveMoney < 0M)
                {
                    memberAccount.TotalGiveMoney = 0M;
                }
                moneyLog.Create(_WorkContext.User);
                _MoneyLogRepository.Create(moneyLog);
            }

            // With a separate gift account, a second log with AccountType 4 debits GiveMoney and
            // TotalGiveMoney by the gift total. TotalGiveMoney is clamped at zero again.
            if (IsGiveMoney && changeGiveMoneysum > 0)//赠送账户单独操作，便于区分查询
            {
                string remark = I18n.T("撤单时，变动赠送账户余额");
                if (!string.IsNullOrEmpty(inputDto.Remark))
                {
                    remark += " 备注：" + inputDto.Remark;
                }

                var moneyLog = new MoneyLog();
                moneyLog.Id = IdWorker.Current.nextId(false);
                moneyLog.BillCode = model.BillCode;
                moneyLog.MemID = model.MemID;
                moneyLog.ShopID = model.ShopID;
                moneyLog.ChangeType = 5;
                moneyLog.ChangeInfo = remark;
                moneyLog.ChangeMoney = changeGiveMoneysum * -1;
                moneyLog.AccountType = 4;

                moneyLog.StartMoney = memberAccount.GiveMoney;
                memberAccount.GiveMoney -= changeGiveMoneysum;
                memberAccount.TotalGiveMoney -= changeGiveMoneysum;
                if (memberAccount.TotalGiveMoney < 0M)
                {
                    memberAccount.TotalGiveMoney = 0M;
                }
                moneyLog.EndMoney = memberAccount.GiveMoney;

                moneyLog.Create(_WorkContext.User);
                _MoneyLogRepository.Create(moneyLog);
            }

            BusinessService memberBalanceChangesrecords = new BusinessService(_WorkContext);
            // The bill code is passed to EditMemberBalanceChangesrecord on a new BusinessService
            // built from the same work context. This happens after the balances were adjusted in
            // memory.
            memberBalanceChangesrecords.EditMemberBalanceChangesrecord(model.BillCode);
            #endregion

            #region 撤消会员/员工等级升级及员工提成

            // MemberUpgrade runs after the account has been reduced. The SMS section afterwards
            // compares member.LevelID with the snapshot taken before any changes.
            MemberUpgrade(member, memberAccount, "", "", true);

            // Each commission row of the bill gets a mirror row with Money, Other, Point and
            // Project negated. The mirror is stamped with changeTime and the current user.
            var staffCommission = _StaffCommissionLogRepository.Get(p => p.OrderCode == model.BillCode
                       && p.CompID == model.CompID);
            if (staffCommission != null && staffCommission.Count > 0)
            {
                foreach (var item in staffCommission)
                {
                    var staffCommissionLog = new StaffCommissionLog();
                    staffCommissionLog.Id = IdWorker.Current.nextId(false);
                    staffCommissionLog.OrderCode = model.BillCode;
                    staffCommissionLog.StaffType = item.StaffType;
                    staffCommissionLog.StaffID = item.StaffID;
                    staffCommissionLog.GoodsID = item.GoodsID;
                    staffCommissionLog.ClassID = item.ClassID;
                    staffCommissionLog.ShopID = item.ShopID;
                    staffCommissionLog.LevelID = item.LevelID;
                    staffCommissionLog.Money = 0M - item.Money;
                    staffCommissionLog.Other = 0M - item.Other;
                    staffCommissionLog.Point = 0M - item.Point;
                    staffCommissionLog.Project = 0M - item.Project;
                    staffCommissionLog.CompID = item.CompID;
                    staffCommissionLog.CreateUid = _WorkContext.UID;
                    staffCommissionLog.CreateTime = changeTime;
                    staffCommissionLog.Remark = I18n.T("顾客撤单");
                    // Rows whose remark contains "指定提成" keep that marker in the new remark and get
                    // AssignType 1.
                    if (item.Remark.Contains("指定提成"))
                    {
                        staffCommissionLog.Remark += ",备注：(指定提成)";
                        staffCommissionLog.AssignType = 1;
                    }
                    _StaffCommissionLogRepository.Create(staffCommissionLog);

                }
            }
            #endregion

            #region 修改状态

            // The revoke time uses the same changeTime as the commission rows, so all reversal
            // records of one revoke share one timestamp.
            model.RevokeState = 1;// 撤单
            model.RevokeUid = _WorkContext.UID;
            model.RevokeTime = changeTime;
            model.RevokeRemark = inputDto.Remark;

            // The account is saved once here with every in-memory change from the count, point,
            // money and gift steps.
            _MemberAccountRepository.Update(memberAccount);
            _TopUpOrderRepository.Update(model);

            if (countCard.Count > 0)
            {
                foreach (var item in countCard)
                {
                    item.IsDelete = 1;
                    _MemberCountCardRepository.Update(item);
                }
            }

            // All queued repository work is committed together, and the outcome is logged as 1 or
            // 0. A failed commit returns 009902 and skips the cache, payment-state, card-package
            // and SMS steps.
            int result = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.充值消费撤单, I18n.T("充值消费撤单"), "", (byte)result);
            if (result != 1) { return new ToResultJson(0, "009902"); }
            // Each coupon queue key is emptied and then given the single rebuilt stock value, so
            // the list holds exactly one entry.
            foreach (var stockItem in conponStocks)
            {
                LuckCache.CacheInstance.KeyDelete(stockItem.Key);
                LuckCache.CacheInstance.ListRightPush(stockItem.Key, stockItem.Value);
            }



            #endregion

            // The success result is built before the post-commit updates. Those steps run after
            // the commit and don't set the returned status.
            ToResultJson tR = new ToResultJson(1, "000000");
            #region 在线支付状态更新

            // The payment status update receives the order id, bill code, the value 11 and the
            // order's Source.
            new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(model.Id, model.BillCode, 11, model.Source);
            #endregion

            #region 更新会员微信卡包信息
            WxCardPackageService wxCardPackageService = new WxCardPackageService(_WorkContext);
            // The member's level is read with a raw condition string in which single quotes are
            // doubled. A null LevelID becomes an empty string, and the card update runs only when
            // a level is found.
            var memlevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("tbl_member_level", " Id='" + (member.LevelID ?? string.Empty).Replace("'", "''") + "'", new string[] { "*" });
            if (memlevel != null)
            {
                wxCardPackageService.UpdateCardPointInfo(member, pointLogs, memlevel, memberAccount, "");
            }
            #endregion

            #region 充值会员等级变更发送短信
            // A level-change SMS is considered only for a valid mobile number with system SMS
            // enabled. It is sent only if the HYSJJTZ template is enabled and the level differs
            // from the snapshot.
            if (!string.IsNullOrEmpty(member.Mobile)
                && member.Mobile.IsMobile()
                && SysArguments.IsSystemSMS == 1)
            {
                var smsMsgTemplate = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYSJJTZ");
                if (smsMsgTemplate != null && smsMsgTemplate.IsAble == 1
                    && MemCardBeforeChanged.LevelID != member.LevelID)
                {
                    IDictionary<string, string> dict = new Dictionary<string, string>();
                    dict.Add("姓名", member.CardName);
                    // Sex 0 maps to "女士", and any other value maps to "先生".
                    dict.Add("性别", member.Sex == 0 ? "女士" : "先生");
                    dict.Add("卡号", member.CardID);
                    // Only the last three characters of the card number are shown, for example
                    // "1234567" becomes "567". Card numbers of three characters or fewer are used
                    // whole.
                    dict.Add("卡片尾号", member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID);
                    var oldLevel = new MemberLevelService(_WorkContext).GetByID(MemCardBeforeChanged.LevelID);
                    dict.Add("旧等级", oldLevel != null ? oldLevel.LevelName : string.Empty);
                    var newLevel = new MemberLevelService(_WorkContext).GetByID(member.LevelID);
                    dict.Add("新等级", newLevel != null ? newLevel.LevelName : string.Empty);

                    dict.Add("当前时间", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    var shopInfo = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
                    dict.Add("店面", shopInfo != null ? shopInfo.ShopName : string.Empty);

                    new SmsSendHelper(_WorkContext).SendSysSMS("HYSJJTZ", dict, member.Mobile);
                }
            }

            #endregion

            // The success result is returned even if the SMS or card-package updates produced no
            // output.
            return tR;
        }
    }

    
}
