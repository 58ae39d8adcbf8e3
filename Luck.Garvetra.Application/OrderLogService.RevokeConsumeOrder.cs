/*
 * Reverses a consume order in a fixed order of steps, then commits once. A repeat of the same
 * request within ten seconds is refused, and a revoke password is checked when the company enables
 * one. An order that has an unrevoked return is refused. An order whose `IsResting` is not 1 is
 * only marked cancelled. For any other order the steps run in this order: balances, points and
 * referrer points come back; gifted coupons are removed and used coupons restored; count-card
 * times, stock and daughter-card quota are returned; online payments are refunded; mirror payments
 * and negative commission rows are written. `ReturnStockOut` writes the stock-in rows that undo a
 * bill's stock-out rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 撤销消费订单, the inverse of a checkout save (as the count-card recharge is revoked): the
        /// balances and points the order moved go back (a gift it made must still be there, or the
        /// revoke is refused), its count-card times, stock and coupons come back, the coupons its
        /// activities gave are taken away (refused once used), its online payment is refunded
        /// through its channel (or, when a refund way is chosen, to that way: 002 the balance),
        /// each payment gets its mirror row, its staff commission its negative rows, and the order
        /// is marked revoked. A resting order is only marked revoked. An order goods were returned
        /// from is not revoked. The revoke password is asked when the company sets one.
        /// </summary>
        public ToResultJson RevokeConsumeOrder(RevokeOrderBillDto inputDto)
        {
            // The key hashes the whole request, including password, refund way and remark,
            // together with company and user. Only an identical request from the same user counts
            // as a repeat.
            string key = SecureHelper.MD532(string.Format("{0}&CompID={1}&UserID={2}", JsonConvert.SerializeObject(inputDto), _WorkContext.CompID, _WorkContext.UID));
            if (LuckCache.CacheInstance.StringExist(key) && LuckCache.CacheInstance.StringGet(key) == "1")
            {
                return new ToResultJson(0, "009906");
            }
            // The key is set before any check, so even a refused attempt blocks the identical
            // request for ten seconds.
            LuckCache.CacheInstance.StringSet(key, "1", DateTime.Now.AddSeconds(10));
            if (SysArguments.IsEnableRevokePwd == 1 && inputDto.RevokePwd != SecureHelper.Decrypt(SysArguments.RevokePwd))
            {
                return new ToResultJson(0, "300018");
            }
            var orderId = inputDto.OrderID;
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            if (model == null)
            {
                return new ToResultJson(0, "300901");
            }
            if (model.RevokeState == 1)
            {
                return new ToResultJson(0, "300903");
            }
            var billCodeOfOrder = model.BillCode;
            // A live order whose `SourceBillCode` names this bill means goods were returned from
            // it, so it cannot be revoked.
            if (_OrderLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.SourceBillCode == billCodeOfOrder && p.RevokeState == 0))
            {
                return new ToResultJson(0, "300051", I18n.T("订单已退货，不能撤单"));
            }
            long now = DateTime.Now.ToLongValue();
            model.RevokeState = 1;
            model.RevokeUid = _WorkContext.UID;
            model.RevokeTime = now;
            model.RevokeRemark = inputDto.Remark;
            // Here `IsResting` not 1 means a resting order, the same test the resting list uses.
            // Nothing was paid or taken on it, so only its state changes.
            if (model.IsResting != 1)
            {
                model.Status = OrderLog.StatusEnum.已取消;
                _OrderLogRepository.Update(model);
                return _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
            }
            var memId = model.MemID;
            var member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            if (member == null)
            {
                return new ToResultJson(0, "300001");
            }
            var account = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            if (account == null)
            {
                return new ToResultJson(0, "300002");
            }
            var billCode = model.BillCode;

            //余额（各账户）、积分冲回
            var moneyLogs = _MoneyLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == billCode && p.MemID == memId);
            // The money logs are grouped by account type so that each account is reversed by the
            // negative of its own net change. For example, logs of −50 on the main account (type
            // 0) give +50 back to `account.Money`.
            foreach (var group in moneyLogs.GroupBy(p => p.AccountType))
            {
                decimal change = 0 - group.Sum(p => p.ChangeMoney);
                // Type 1 maps to `PetrolMoney`, 2 to `DieselOilMoney`, 3 to `NaturalGasMoney` and
                // 4 to `GiveMoney`. Any other type maps to `Money`.
                decimal balance = group.Key == 1 ? account.PetrolMoney : group.Key == 2 ? account.DieselOilMoney : group.Key == 3 ? account.NaturalGasMoney : group.Key == 4 ? account.GiveMoney : account.Money;
                // Only a deduction is checked. For example, a gift of +20 that has partly been
                // spent to leave 15 gives a change of −20, and 15 − 20 < 0 refuses the revoke.
                if (change < 0 && balance + change < 0)
                {
                    return new ToResultJson(0, "300008", string.Format(I18n.T("会员当前余额") + "：{0}," + I18n.T("撤单扣减余额") + "：{1}," + I18n.T("余额不足!"), balance, 0 - change));
                }
                UpdateMemberMoney(model, account, MoneyChangeTypeEnum.撤单, change, I18n.T("撤单时，变动余额") + (string.IsNullOrEmpty(inputDto.Remark) ? "" : " 备注：" + inputDto.Remark), false, group.Key);
            }
            var pointTypes = new[] { (int)PointChangeTypeEnum.Order, (int)PointChangeTypeEnum.UsePoint, (int)PointChangeTypeEnum.ActivityGive };
            // Only points earned by the order, points it used, and points its activities gave are
            // reversed here. Referrer points are handled below.
            var pointLogs = _PointLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == billCode && p.MemID == memId && pointTypes.Contains(p.PointType));
            // For example, 30 earned and 10 used give a net of +20, so the change is −20, and the
            // member must still hold at least 20 points.
            decimal pointChange = 0 - pointLogs.Sum(p => p.ChangePoint);
            if (pointChange != 0)
            {
                if (account.Point + pointChange < 0)
                {
                    return new ToResultJson(0, "300009", string.Format(I18n.T("会员当前积分") + "：{0}," + I18n.T("撤单扣减积分") + "：{1}," + I18n.T("积分不足!"), account.Point, 0 - pointChange));
                }
                var pointLog = new PointLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = billCode,
                    MemID = memId,
                    ShopID = model.ShopID,
                    PointType = (int)PointChangeTypeEnum.撤单,
                    ChangeInfo = I18n.T("撤单时，变动积分"),
                    ChangePoint = pointChange,
                    StartPoint = account.Point
                };
                account.Point += pointChange;
                // `TotalPoint` loses only what was earned or given. In the example above that is
                // 30, since the 10 used never counted toward it.
                account.TotalPoint -= pointLogs.Where(p => p.PointType != (int)PointChangeTypeEnum.UsePoint).Sum(p => p.ChangePoint);
                pointLog.EndPoint = account.Point;
                pointLog.Create(_WorkContext.User);
                _PointLogRepository.Create(pointLog);
            }
            //推荐人所得积分收回
            foreach (var refererLog in _PointLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == billCode && p.PointType == (int)PointChangeTypeEnum.RefererPoint))
            {
                var refererId = refererLog.MemID;
                var refererAccount = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == refererId);
                if (refererAccount != null)
                {
                    // Each referrer log is reversed on the referrer's own account. A referrer
                    // whose account is gone is skipped.
                    UpdateMemberPoint(model, refererAccount, PointChangeTypeEnum.撤单, 0 - refererLog.ChangePoint, I18n.T("撤单变动积分"));
                    _MemberAccountRepository.Update(refererAccount);
                }
            }

            //活动赠送的优惠券
            foreach (var actLog in _ActivityLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == billCode))
            {
                var actLogId = actLog.Id;
                // Coupons the order's activities gave are fetched, except those already
                // transferred to someone else.
                var given = _ConponSendLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.ActivityUseId == actLogId && p.IsTransferred == 0);
                var givenIds = given.Select(p => p.Id).ToList();
                // If any one of these coupons has a use log, the whole revoke is refused with
                // 300010.
                if (givenIds.Any() && _ConponUseLogRepository.Contains(p => p.CompID == _WorkContext.CompID && givenIds.Contains(p.ConponSendID)))
                {
                    return new ToResultJson(0, "300010");
                }
                foreach (var sendLog in given)
                {
                    _ConponSendLogRepository.Delete(sendLog);
                }
                _ActivityLogRepository.Delete(actLog);
            }
            //使用的优惠券退回
            foreach (var useLog in _ConponUseLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id))
            {
                var sendId = useLog.ConponSendID;
                var sendLog = _ConponSendLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == sendId);
                var conponId = useLog.ConponID;
                var conpon = _ConponInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == conponId);
                if (sendLog != null)
                {
                    // A voucher (category 1) gets back the quota this use consumed. Other
                    // categories keep their quota.
                    if (sendLog.Category == 1)
                    {
                        sendLog.Quota += useLog.ConponQuota;
                    }
                    // The coupon's used count drops only when this sent coupon had reached state
                    // 1, and it never drops below zero.
                    if (sendLog.State == 1 && conpon != null && conpon.UsedCount > 0)
                    {
                        conpon.UsedCount--;
                        _ConponInfoRepository.Update(conpon);
                    }
                    sendLog.State = 0;
                    sendLog.UseTime = 0;
                    _ConponSendLogRepository.Update(sendLog);
                }
                // The use log is deleted even when its sent coupon no longer exists.
                _ConponUseLogRepository.Delete(useLog);
            }

            //计次、库存退回
            foreach (var countLog in _MemberCountChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == billCode && p.ChangeType == (int)CountChangeTypeEnum.GoodsConsume))
            {
                var countId = countLog.CountID;
                var card = _MemberCountCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == countId);
                // The return row copies the used log's `ChangeCount` and adds it back unchanged.
                var back = new MemberCountChangeLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = billCode,
                    MemID = countLog.MemID,
                    CountID = countLog.CountID,
                    GoodsID = countLog.GoodsID,
                    ChangeType = (int)CountChangeTypeEnum.RevokeGoodsConsume,
                    ChangeCount = countLog.ChangeCount,
                    ChangeInfo = I18n.T("消费撤单退还次数"),
                    ShopID = model.ShopID
                };
                // Only a limited card (`IsLimit` 1) gets its times and the account's remaining
                // count restored. An unlimited card gets the log row alone.
                if (card != null && card.IsLimit == 1)
                {
                    back.StartCount = card.Number;
                    card.Number += back.ChangeCount;
                    back.EndCount = card.Number;
                    account.RemainingCount += back.ChangeCount;
                    _MemberCountCardRepository.Update(card);
                }
                back.Create(_WorkContext.User);
                _MemberCountChangeLogRepository.Create(back);
            }
            ReturnStockOut(billCode, StockChangeTypeEnum.GoodsConsumeOut, I18n.T("消费撤单入库"));
            //亲情卡额度退回
            if (!string.IsNullOrWhiteSpace(model.DaughterID))
            {
                var daughterId = model.DaughterID;
                var daughter = _MemberDaughterCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == daughterId);
                // Daughter-card use is logged as negative `ChangeType` 0 quota. For example, a sum
                // of −40 gives 40 back to the daughter card.
                var used = _OrderDaughterCardLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.ChangeType == 0).Sum(p => p.ChangeQuota);
                if (daughter != null && used < 0)
                {
                    UpdateMemberDaughterCardQuota(model, daughter, 1, 0 - used, I18n.T("子卡消费撤单退还"));
                }
            }

            //退款
            var onlineCodes = new[] { "010", "020", "021", "200", "300" };
            var payments = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.OrderStatus == 0);
            // Only payments not already revoked (`OrderStatus` 0) are reversed, and only the first
            // online payment with a positive amount is refunded.
            var onlinePaid = payments.FirstOrDefault(p => onlineCodes.Contains(p.PaymentCode) && p.PayAmount > 0);
            if (onlinePaid != null)
            {
                // A chosen refund way replaces the channel refund. Only 002 moves money here,
                // crediting the balance with the online amount. Other offline ways are only
                // written onto the mirror row.
                if (!string.IsNullOrEmpty(inputDto.PaymentCode))
                {
                    // Card 0000 is the walk-in card, the one that stands for an order without a
                    // member, and it cannot take a refund to balance or points.
                    if (member.CardID == "0000" && (inputDto.PaymentCode == "002" || inputDto.PaymentCode == "003"))
                    {
                        return new ToResultJson(0, "300039", I18n.T("散客在线支付选择的退款方式不能为余额或积分"));
                    }
                    if (inputDto.PaymentCode == "003" || onlineCodes.Contains(inputDto.PaymentCode))
                    {
                        return new ToResultJson(0, "300904", "在线支付选择的退款方式不能为其他在线支付方式和积分");
                    }
                    if (!new CustomPaymentTypeService(_WorkContext).AllPaymentList(false).Any(p => p.PaymentCode == inputDto.PaymentCode))
                    {
                        return new ToResultJson(0, "300905");
                    }
                    if (inputDto.PaymentCode == "002")
                    {
                        UpdateMemberMoney(model, account, MoneyChangeTypeEnum.RevAccount, onlinePaid.PayAmount, I18n.T("在线支付退款到余额"));
                    }
                }
                else
                {
                    // Without a chosen way, the money goes back through the merchant that took it,
                    // as looked up from the payment's `PayContent`.
                    var merchant = new ShopMerchantCodeService(_WorkContext).GetRefundMerchatInfo(onlinePaid.PayContent);
                    if (merchant.IsEnableQuickPayment != 1)
                    {
                        return new ToResultJson(0, "300907", I18n.T("订单在线支付退款失败,企业已关闭在线支付"));
                    }
                    // The amount is sent in cents, so 12.34 becomes "1234". The original payment
                    // code and time go along with it.
                    var refund = Refund(merchant, onlinePaid.PayContent, Convert.ToInt32(onlinePaid.PayAmount * 100).ToString(), onlinePaid.PaymentCode, onlinePaid.CreateTime);
                    // The refund attempt is logged whether it succeeds or fails.
                    CreateLog(null, new { Order = model, Member = member }, ActionsType.Refund, I18n.T("消费在线支付退款"), (refund.status == 1 ? "订单在线支付退款成功," : "订单在线支付退款失败,") + refund.msg, (byte)refund.status);
                    if (refund.status != 1)
                    {
                        return new ToResultJson(0, "300907", "订单在线支付退款失败," + refund.msg);
                    }
                }
            }
            // Each live payment, online or not, gets a mirror row with the negated amount and the
            // revoked status. The originals are left as they were.
            foreach (var payment in payments)
            {
                var mirror = new OrderPayment
                {
                    Id = IdWorker.Current.nextId(),
                    OrderID = payment.OrderID,
                    OrderType = payment.OrderType,
                    OrderTime = payment.OrderTime,
                    OrderStatus = (int)OrderStatusEnum.已撤单,
                    PayAmount = 0 - payment.PayAmount,
                    PayContent = payment.PayContent,
                    PaymentCode = payment == onlinePaid && !string.IsNullOrEmpty(inputDto.PaymentCode) ? inputDto.PaymentCode : payment.PaymentCode,
                    ShopID = payment.ShopID,
                    MemID = payment.MemID,
                    CompID = _WorkContext.CompID
                };
                mirror.Create(_WorkContext.User);
                _OrderPaymentRepository.Create(mirror);
            }
            // Points payments (003) never counted toward `TotalBuy`. For example, 80 in cash plus
            // 20 in points lowers it by 80, with 0 as the floor.
            account.TotalBuy -= payments.Where(p => p.PaymentCode != "003").Sum(p => p.PayAmount);
            if (account.TotalBuy < 0)
            {
                account.TotalBuy = 0;
            }

            //员工提成冲回
            foreach (var commission in _StaffCommissionLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderCode == billCode).ToList())
            {
                var back = new StaffCommissionLog
                {
                    Id = IdWorker.Current.nextId(),
                    OrderCode = billCode,
                    StaffType = commission.StaffType,
                    StaffID = commission.StaffID,
                    GoodsID = commission.GoodsID,
                    ClassID = commission.ClassID,
                    ShopID = commission.ShopID,
                    LevelID = commission.LevelID,
                    SpecsId = commission.SpecsId,
                    OrderDetailID = commission.OrderDetailID,
                    Money = 0 - commission.Money,
                    Other = 0 - commission.Other,
                    Point = 0 - commission.Point,
                    Project = 0 - commission.Project,
                    AssignType = commission.AssignType,
                    Remark = I18n.T("顾客撤单")
                };
                back.Create(_WorkContext.User);
                // `CreateTime` is set after `Create`, so every reversal row carries the single
                // revoke moment `now`.
                back.CreateTime = now;
                _StaffCommissionLogRepository.Create(back);
            }

            // The walk-in card has no level, so only a real member's level is recomputed after its
            // totals changed.
            if (member.CardID != "0000")
            {
                MemberUpgrade(member, account);
                _MemCardRepository.Update(member);
            }
            _MemberAccountRepository.Update(account);
            _OrderLogRepository.Update(model);
            int status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Revoke, I18n.T("消费撤单"), "", (byte)status);
            if (status != 1)
            {
                return new ToResultJson(0, "009902");
            }
            // These follow-up calls run only after a successful commit.
            new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(model.Id, model.BillCode, model.OrderType, model.Source);
            UpdateCardPackagePoint(model, member, account);
            return new ToResultJson(1, "000000") { extend = model.BillCode };
        }

        /// <summary>
        /// The stock a bill took out (its change logs of outType) goes back to its goods, spec and
        /// shop, each with a log of its own (CancelOrderInto).
        /// </summary>
        private void ReturnStockOut(string billCode, StockChangeTypeEnum outType, string remark)
        {
            // Only rows of `outType` are reversed. Rows of other action types on the same bill are
            // left alone.
            foreach (var stockLog in _GoodsStockChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == billCode && p.ActionType == (int)outType))
            {
                var goodsId = stockLog.GoodsID;
                var shopId = stockLog.ShopID;
                var specsId = stockLog.SpecsId;
                // A log without a spec matches the first stock row of that goods and shop,
                // whatever its spec.
                var stock = _GoodsStockRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsId && p.ShopID == shopId && (specsId == null || p.SpecsId == specsId));
                // If the stock row is gone, the quantity is not returned and no log is written for
                // it.
                if (stock == null)
                {
                    continue;
                }
                var back = new GoodsStockChangeLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = billCode,
                    BatchCode = "0",
                    ActionType = (int)StockChangeTypeEnum.CancelOrderInto,
                    GoodsID = stockLog.GoodsID,
                    GoodsCode = stockLog.GoodsCode,
                    GoodsName = stockLog.GoodsName,
                    OldQty = stock.StockNum,
                    ChangeQty = stockLog.ChangeQty,
                    NewQty = stock.StockNum + stockLog.ChangeQty,
                    ShopID = shopId,
                    ChangeShopID = shopId,
                    SpecsId = specsId,
                    Remark = remark
                };
                stock.StockNum = back.NewQty;
                back.Create(_WorkContext.User);
                _GoodsStockChangeLogRepository.Create(back);
                _GoodsStockRepository.Update(stock);
            }
        }
    }
}
