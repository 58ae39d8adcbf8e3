/*
 * Revokes a recharge-count order for the current company and reverses everything the order
 * created. A duplicate-submission lock and an optional revoke password come first. The order,
 * member and account are then loaded and checked against what the order produced: unconsumed count
 * cards, money and point totals the account can still absorb, and unused coupons. Each failed
 * check ends in a coded result. Reversing records follow for count cards, payments (with an online
 * refund when needed), balances, points, staff commission and extra point grants, all committed
 * through one unit-of-work call. The quick-pay notification, card package update and upgrade SMS
 * run only after a successful commit.
 */
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.Application;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Garvetra.SMS;
using System.Net;
using Luck.Weixin.DTO;

namespace Luck.Garvetra.Application
{
    public partial class RechargeCountOrderService : BusinessService
    {
        #region 撤消充次订单
        public ToResultJson RevokeRechargeCountOrder(MemRechargeCountRevokeDto inputDto)
        {
            // The key combines the serialized request with the company and user, so only an
            // identical resubmission by the same user is caught. It is set only if absent, so of
            // identical requests arriving together one passes. It stays set for 10 seconds and
            // is not removed on any return path, so even a rejected attempt blocks an identical
            // retry until it expires.
            string key = SecureHelper.MD532(string.Format("{0}&CompID={1}&UserID={2}", JsonConvert.SerializeObject(inputDto), _WorkContext.CompID, _WorkContext.UID));
            if (!LuckCache.CacheInstance.StringNX(key, "1", 10)) { return new ToResultJson(0, "009906"); }
            string revokePwd;
            // The password check runs only when the switch equals 1. The stored value is decrypted
            // and compared with the submitted one by exact string equality.
            if (SysArguments.IsEnableRevokePwd == 1)
            {
                revokePwd = SecureHelper.Decrypt(SysArguments.RevokePwd);
                if (inputDto.RevokePwd != revokePwd) { return new ToResultJson(0, "300018"); }
            }
            // The lookup is limited to the current company, so an order ID from another company
            // returns 300901.
            RechargeCountOrder model = _RechargeCountOrderRepository.Single(p => p.Id == inputDto.OrderID && p.CompID == _WorkContext.CompID, false);
            if (model == null) { return new ToResultJson(0, "300901"); }
            else if (model.RevokeState == 1)
            {
                return new ToResultJson(0, "300903");//充次单已撤销，不能重复撤销
            }
            // A soft-deleted member (IsDelete not 0) counts as missing, as does a member whose
            // account row is absent.
            MemCard member = _MemCardRepository.Single(p => p.Id == model.MemID && p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            if (member == null) { return new ToResultJson(0, "300001"); }
            // The snapshot is taken before any account change so its LevelID can be compared with
            // the member's LevelID after the upgrade step; only a difference triggers the
            // level-change SMS.
            MemCard oldMember = member.DeepCopyByReflect();
            MemberAccount account = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id);
            if (account == null) { return new ToResultJson(0, "300002"); }
            // One timestamp is shared by the commission reversal rows and the order's RevokeTime.
            long createTime = DateTime.Now.ToLongValue();
            // Count cards are tied to the order only through its BillCode, and cards already
            // marked deleted are ignored.
            IList<MemberCountCard> countCardList = _MemberCountCardRepository.Get(p => p.CompID == model.CompID && p.IsDelete == 0 && p.BillCode == model.BillCode);
            foreach (var count in countCardList)
            {
                // For each card, the ChangeType 3 counts are summed and compared with the sum of
                // ChangeType 4 and 5 counts. For example, 3 against 1 rejects the revoke, while 2
                // against 2 lets it continue.
                if (_MemberCountChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.CountID == count.Id && p.ChangeType == 3).Sum(p => p.ChangeCount) > _MemberCountChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.CountID == count.Id && (p.ChangeType == 4 || p.ChangeType == 5)).Sum(p => p.ChangeCount))
                {
                    return new ToResultJson(0, "300046");//已有充次卡出库，不能撤销
                }
                // Cards are soft-deleted by setting IsDelete, not removed.
                count.IsDelete = 1;
                _MemberCountCardRepository.Update(count);
                // Only cards with IsLimit 1 change the account counters. With TotalNum 10,
                // TotalCount 25 becomes 15 and RemainingCount 12 becomes 2; no lower bound is
                // applied. Other cards are only marked deleted and get no change log.
                if (count.IsLimit == 1)
                {
                    MemberCountChangeLog countLog = new MemberCountChangeLog
                    {
                        Id = IdWorker.Current.nextId(false),
                        BillCode = model.BillCode,
                        ChangeCount = count.TotalNum,
                        ChangeInfo = I18n.T("会员充次撤单", "zh_CN"),
                        ChangeType = 2,
                        CompID = count.CompID,
                        CountID = count.Id,
                        StartCount = count.TotalNum,
                        EndCount = count.Number,
                        GoodsID = count.GoodsID,
                        MemID = count.MemID,
                        ShopID = count.ShopID
                    };
                    account.TotalCount = account.TotalCount - count.TotalNum;
                    account.RemainingCount = account.RemainingCount - count.TotalNum;
                    countLog.Create(_WorkContext.User);
                    _MemberCountChangeLogRepository.Create(countLog);
                }
            }
            IList<MoneyLog> moneyLogs = new List<MoneyLog>();
            // All money logs of this bill for this member are read. Those with AccountType 4 are
            // summed separately from all other account types.
            moneyLogs = _MoneyLogRepository.Get(p => p.BillCode == model.BillCode && p.CompID == model.CompID && p.MemID == model.MemID);
            decimal totalChangeMoneyAll = 0;
            decimal totalChangeGiveMoneyAll = 0;
            if (moneyLogs.Any())
            {
                // Example: logs of 100 (AccountType 0) and 20 (AccountType 4) give 100 for the
                // main balance and 20 for the gift balance.
                totalChangeMoneyAll = moneyLogs.Where(p => p.AccountType != 4).Sum(p => p.ChangeMoney);
                totalChangeGiveMoneyAll = moneyLogs.Where(p => p.AccountType == 4).Sum(p => p.ChangeMoney);
            }
            // The revoke takes back what the order added, so the current balance must cover it. A
            // balance of 80 against 100 is rejected with 300008, and the message shows both
            // figures.
            if (totalChangeMoneyAll > account.Money)
            {
                ToResultJson toMsg = new ToResultJson(0, "300008");
                toMsg.msg = string.Format(I18n.T("会员当前余额") + "：{0}," + I18n.T("撤单扣减余额", "zh_CN") + "：{1}," + I18n.T("余额不足!", "zh_CN"), account.Money, totalChangeMoneyAll);
                return toMsg;
            }
            // This is the same check against GiveMoney for the AccountType 4 total. It uses the
            // same code and message format with the gift figures.
            if (totalChangeGiveMoneyAll > account.GiveMoney)
            {
                ToResultJson toMsg = new ToResultJson(0, "300008");
                toMsg.msg = string.Format(I18n.T("会员当前余额") + "：{0}," + I18n.T("撤单扣减余额", "zh_CN") + "：{1}," + I18n.T("余额不足!", "zh_CN"), account.GiveMoney, totalChangeGiveMoneyAll);
                return toMsg;
            }
            // Point logs of types 3, 4 and 8 for this bill are summed, and the account's Point
            // must be at least that total.
            IList<PointLog> pointLogs = _PointLogRepository.Get(p => p.BillCode == model.BillCode && (p.PointType == 3 || p.PointType == 4 || p.PointType == 8) && p.CompID == model.CompID);
            decimal totalChangePoint = 0;
            if (pointLogs.Any())
            {
                totalChangePoint = pointLogs.Sum(p => p.ChangePoint);
            }
            if (totalChangePoint > account.Point)
            {
                ToResultJson toMsg = new ToResultJson(0, "300009");
                toMsg.msg = string.Format(I18n.T("会员当前积分") + "：{0}," + I18n.T("撤单扣减积分", "zh_CN") + "：{1}," + I18n.T("积分不足!", "zh_CN"), account.Point, totalChangePoint);
                return toMsg;
            }
            //判断优惠券活动优惠券是否统一使用
            IList<ConponSendLog> conponSendList = new List<ConponSendLog>();
            // Each activity log of this bill is handled separately, and conponSendList is reloaded
            // for every one of them.
            IList<ActivityLog> actLogs = _ActivityLogRepository.Get(p => p.BillCode == model.BillCode && p.CompID == model.CompID);
            #region 优惠券
            if (actLogs != null && actLogs.Any())
            {
                foreach (var actLog in actLogs)
                {
                    // Only coupons issued by this activity log and not transferred (IsTransferred
                    // 0) are considered.
                    conponSendList = _ConponSendLogRepository.Get(p => p.CompID == actLog.CompID && p.ActivityUseId == actLog.Id && p.IsTransferred == 0);
                    if (conponSendList.Any())
                    {
                        string[] conponIds = conponSendList.Select(p => p.Id).ToArray();
                        // If any of those coupons has a use record, the revoke stops with 300010.
                        // Otherwise the coupons and then the activity log are deleted.
                        if (_ConponUseLogRepository.Contains(p => p.CompID == actLog.CompID && conponIds.Contains(p.ConponSendID)))
                        {
                            return new ToResultJson(0, "300010");//优惠券已经使用
                        }
                        _ConponSendLogRepository.Delete(p => p.CompID == actLog.CompID && p.ActivityUseId == actLog.Id && p.IsTransferred == 0);//删除优惠券记录
                    }
                    _ActivityLogRepository.Delete(actLog);//删除活动记录
                }
            }
            #endregion
            #region 退款
            // Payment codes in this array are treated as online payments both when validating the
            // refund method and when deciding whether to refund.
            string[] onlinePaymentType = new string[] { "010", "020", "021", "200", "300" };//在线支付方式
            // Only payment rows with OrderStatus 0 are reversed; the reversing rows written below
            // use OrderStatus 1.
            var orderPayments = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.OrderStatus == 0);
            // When a refund method is given, no online refund is attempted here. The method is
            // validated: 002 or 003 is refused for card number 0000, 003 is refused for everyone,
            // and online codes are refused. Any other code must exist in the company's payment
            // list.
            if (!string.IsNullOrEmpty(inputDto.PaymentCode))//退款方式
            {
                if (new[] { "002", "003" }.Contains(inputDto.PaymentCode)
                    && member.CardID == "0000")
                {
                    return new ToResultJson(0, "300039", I18n.T("散客在线支付选择的退款方式不能为余额或积分", "zh_CN"));
                }
                else if (inputDto.PaymentCode == "003")
                {
                    return new ToResultJson(0, "300904",  "在线支付选择的退款方式不能为其他在线支付方式和积分" );
                }
                else if (onlinePaymentType.Contains(inputDto.PaymentCode))
                {                      
                    return new ToResultJson(0, "300904", "在线支付选择的退款方式不能为其他在线支付方式和积分");//选择的退款方式不能为在线支付
                }
                else
                {
                    var payMentTypeList = new CustomPaymentTypeService(_WorkContext).AllPaymentList(false);
                    // For example, 002 for a card other than 0000 passes the first three checks
                    // and is accepted only if the payment list contains it.
                    if (!payMentTypeList.Any(p => p.PaymentCode == inputDto.PaymentCode))
                    {
                        return new ToResultJson(0, "300905");//在线支付不存在该退款方式
                    }
                }
            }
            else if (orderPayments.Any(p => onlinePaymentType.Contains(p.PaymentCode))) //有第三方支付方式
            {
                // LINQ Single throws if more than one payment row matches an online code, so
                // exactly one is expected here.
                OrderPayment orderPayment = orderPayments.Single(p => onlinePaymentType.Contains(p.PaymentCode));//充次只能订单有一笔在线支付
                var compPayment = new ShopMerchantCodeService(_WorkContext).GetRefundMerchatInfo(orderPayment.PayContent);
                if (compPayment.IsEnableQuickPayment == 1)
                {
                    // The amount is passed in cents, so a PayAmount of 12.34 is sent as 1234 after
                    // Convert.ToInt32 rounding.
                    ToResultJson refundResult = Refund(compPayment, orderPayment.PayContent, Convert.ToInt32(orderPayment.PayAmount * 100).ToString(), orderPayment.PaymentCode, orderPayment.CreateTime);
                    var source = new { Order = model, Member = member, AccountModel = account };
                    // The refund attempt is logged with its status whether it succeeded or not; a
                    // failed refund then ends the revoke with 300907.
                    CreateLog(null, source, ActionsType.Refund, I18n.T("充次在线支付退款", "zh_CN"), (refundResult.status == 1 ? "订单在线支付退款成功," : "订单在线支付退款失败,") + refundResult.msg, (byte)refundResult.status);
                    if (refundResult.status != 1)//退款失败
                    {
                        return new ToResultJson(0, "300907", "订单在线支付退款失败," + refundResult.msg);
                    }
                }
                else
                {
                    // When quick payment is switched off for the merchant, no refund is tried and
                    // the revoke is refused.
                    return new ToResultJson(0, "300907", I18n.T("订单在线支付退款失败,企业已关闭在线支付", "zh_CN"));
                }
            }
            foreach (var orderPayment in orderPayments)
            {

                // Each original payment gets a mirror row with the amount negated, so 50 becomes
                // -50 while the order ID, type, content and shop are kept.
                OrderPayment reOrderPayment = new OrderPayment
                {
                    Id = IdWorker.Current.nextId(),
                    OrderID = orderPayment.OrderID,
                    OrderStatus = 1,
                    OrderType = orderPayment.OrderType,
                    PayAmount = 0 - orderPayment.PayAmount,
                    PayContent = orderPayment.PayContent,
                    PaymentCode = orderPayment.PaymentCode,
                    ShopID = orderPayment.ShopID,
                    CompID = _WorkContext.CompID
                };
                //在线支付退款变动
                if (!string.IsNullOrEmpty(inputDto.PaymentCode) && onlinePaymentType.Contains(orderPayment.PaymentCode))
                {
                    // When a refund method was chosen and this payment was online, the mirror row
                    // carries the chosen method instead of the online code.
                    reOrderPayment.PaymentCode = inputDto.PaymentCode;//退款方式
                    //退款至余额
                    if (inputDto.PaymentCode == "002")
                    {
                        // With refund method 002, the original online amount (positive) is passed
                        // to UpdateMemberMoneyByRechargeCount together with the RevAccount change
                        // type.
                        UpdateMemberMoneyByRechargeCount(model, account, MoneyChangeTypeEnum.RevAccount, orderPayment.PayAmount, I18n.T("在线支付退款到余额"));
                    }
                }
                reOrderPayment.Create(_WorkContext.User);
                _OrderPaymentRepository.Create(reOrderPayment);
            }
            #endregion
            #region 映射充次撤销信息
            // Payments with code 003 are left out of the reduction. For example, TotalBuy 30 minus
            // payments of 50 gives -20, which is then clamped to 0.
            account.TotalBuy -= orderPayments.Where(p => p.PaymentCode != "003").Sum(p => p.PayAmount);
            if (account.TotalBuy < 0) { account.TotalBuy = 0; }
            IList<PointLog> newPointLogs = new List<PointLog>();
            // A single type 5 log records the point reversal, with its start and end points taken
            // around the change.
            if (totalChangePoint != 0)
            {
                PointLog rep = new PointLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = model.BillCode,
                    MemID = model.MemID,
                    ShopID = model.ShopID,
                    PointType = 5,
                    ChangeInfo = I18n.T("撤单时，变动积分", "zh_CN"),
                    ChangePoint = 0 - totalChangePoint,
                    StartPoint = account.Point
                };
                // Point drops by the full 3/4/8 total, but TotalPoint drops only by types 3 and 8.
                // With 10 of type 3 and 5 of type 4, Point falls by 15 and TotalPoint by 10.
                account.Point = account.Point + rep.ChangePoint;//充值撤销变动积分计入会员总基本积份
                account.TotalPoint -= pointLogs.Where(p => p.PointType == 3 || p.PointType == 8).Sum(p => p.ChangePoint);//充值撤销基本积分更变
                rep.EndPoint = account.Point;
                rep.Create(_WorkContext.User);
                _PointLogRepository.Create(rep);
                newPointLogs.Add(rep);
            }
            if (totalChangeMoneyAll != 0)
            {
                // The total is negated so the log records a negative change and adding it to Money
                // subtracts it; for example, 100 becomes -100 and Money 150 becomes 50.
                totalChangeMoneyAll = totalChangeMoneyAll * -1;
                string remarkTag = I18n.T("撤单时，变动余额");
                // RevokeRemark is read from the stored order here; the remark from this request is
                // assigned to the order only later, so it is not part of this text.
                if (!string.IsNullOrEmpty(model.RevokeRemark))
                {
                    remarkTag = remarkTag + " 备注：" + model.RevokeRemark;
                }
                MoneyLog moneyLog = new MoneyLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = model.BillCode,
                    MemID = model.MemID,
                    ShopID = model.ShopID,
                    ChangeType = 5,
                    ChangeInfo = remarkTag,
                    ChangeMoney = totalChangeMoneyAll,
                    StartMoney = account.Money,
                    AccountType = 0
                };
                account.Money += totalChangeMoneyAll;//充值撤销正数冲反
                moneyLog.EndMoney = account.Money;
                moneyLog.Create(_WorkContext.User);
                _MoneyLogRepository.Create(moneyLog);
            }
            if (totalChangeGiveMoneyAll != 0)
            {
                // This mirrors the main-balance reversal for the gift balance, logged with
                // AccountType 4 against GiveMoney.
                totalChangeGiveMoneyAll = totalChangeGiveMoneyAll * -1;
                string remarkTag = I18n.T("撤单时，变动赠送账户余额");
                if (!string.IsNullOrEmpty(model.RevokeRemark))
                {
                    remarkTag = remarkTag + " 备注：" + model.RevokeRemark;
                }
                MoneyLog moneyLog = new MoneyLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = model.BillCode,
                    MemID = model.MemID,
                    ShopID = model.ShopID,
                    ChangeType = 5,
                    ChangeInfo = remarkTag,
                    ChangeMoney = totalChangeGiveMoneyAll,
                    StartMoney = account.GiveMoney,
                    AccountType = 4
                };
                account.GiveMoney += totalChangeGiveMoneyAll;//充值撤销正数冲反
                moneyLog.EndMoney = account.GiveMoney;
                moneyLog.Create(_WorkContext.User);
                _MoneyLogRepository.Create(moneyLog);
            }
          
            // This runs after the count, point and balance adjustments, so it receives the account
            // as it stands after the reversal.
            MemberUpgrade(member, account,"", "", true);
            #endregion
            #region 顾客提成撤单
            // Commission rows are matched by OrderCode equal to the bill code. Each gets a new row
            // with Money, Other, Point and Project negated, while the original rows stay
            // unchanged.
            IList<StaffCommissionLog> staffCommissionLogList = _StaffCommissionLogRepository.Get(p => p.OrderCode == model.BillCode && p.CompID == model.CompID);
            if (staffCommissionLogList != null && staffCommissionLogList.Count > 0)
            {
                foreach (var commissionLog in staffCommissionLogList)
                {
                    StaffCommissionLog dto = new StaffCommissionLog()
                    {
                        Id = IdWorker.Current.nextId(false),
                        OrderCode = model.BillCode,
                        StaffType = commissionLog.StaffType,
                        StaffID = commissionLog.StaffID,
                        GoodsID = commissionLog.GoodsID,
                        ClassID = commissionLog.ClassID,
                        ShopID = commissionLog.ShopID,
                        LevelID = commissionLog.LevelID,
                        Money = 0 - commissionLog.Money,
                        Other = 0 - commissionLog.Other,
                        Point = 0 - commissionLog.Point,
                        Project = 0 - commissionLog.Project,
                        CompID = commissionLog.CompID,
                        CreateUid = _WorkContext.UID,
                        CreateTime = createTime,
                        Remark = I18n.T("顾客撤单", "zh_CN"),
                    };
                    // A source remark containing the designated-commission marker carries over
                    // into the new remark and sets AssignType to 1.
                    if (commissionLog.Remark.Contains("指定提成"))
                    {
                        dto.Remark = dto.Remark + ",备注：(指定提成)";
                        dto.AssignType = 1;
                    }
                    _StaffCommissionLogRepository.Create(dto);
                }
            }
            #endregion
            //撤销增加积分
            var pointAddLogList = _PointLogRepository.Get(p => p.CompID == model.CompID && p.ShopID == model.ShopID && p.BillCode == model.BillCode && p.PointType == 9);
            foreach (var item in pointAddLogList)
            {
                var tempMember = _MemCardRepository.Single(p => p.Id == item.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
                var tempAccount = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == item.MemID);
                // Entries whose member is deleted or has no account are skipped silently. The
                // others are reversed by the negated ChangePoint and passed through the upgrade
                // step.
                if (tempMember != null && tempAccount != null)
                {
                    UpdateMemberPointByRechargeCount(model, tempAccount, PointChangeTypeEnum.RevokeCount, 0 - item.ChangePoint, I18n.T("撤单变动积分"));
                    MemberUpgrade(tempMember, tempAccount);
                }
            }

            // The order is stamped as revoked last, and the account and order are updated just
            // before the single commit.
            model.RevokeState = 1;
            model.RevokeUid = _WorkContext.UID;
            model.RevokeTime = createTime;
            model.RevokeRemark = inputDto.Remark;
            _MemberAccountRepository.Update(account);
            _RechargeCountOrderRepository.Update(model);
            // A failed commit still writes the operation log with result 0 and then returns
            // 009902.
            int result = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Revoke, I18n.T("充次撤单", "zh_CN"), "", (byte)result);
            if (result != 1) { return new ToResultJson(0, "009902"); }
            // The quick-pay notification is sent only after a successful commit.
            new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(model.Id, model.BillCode, 12, model.Source);
            ToResultJson resultJson = new ToResultJson(1, "000000");
            // The success result is fixed before this block, so nothing inside it can turn the
            // revoke into a failure.
            try
            {
                #region 会员卡包更新/短信发送
                WxCardPackageService receivedCardBagService = new WxCardPackageService(_WorkContext);
                // The level ID is built into the condition string with backslashes doubled and
                // single quotes doubled for quoting; a null LevelID becomes an empty string.
                MemberLevel dtoLevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("tbl_member_level", " Id='" + (member.LevelID ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'", new string[] { "*" });
                if (dtoLevel != null)
                {
                    // newPointLogs holds only the reversal log created above, or nothing when no
                    // points changed.
                    receivedCardBagService.UpdateCardPointInfo(member, newPointLogs.ToList(), dtoLevel, account, "");
                }
                if (!string.IsNullOrEmpty(member.Mobile) && member.Mobile.IsMobile() && SysArguments.IsSystemSMS == 1)
                {
                    //发送显短信会员升级通知
                    SMSMsgTemplateOutputDto templateMsg = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYSJJTZ");
                    // The SMS is sent only for a valid mobile number with system SMS switched on,
                    // an enabled template, and a LevelID that differs from the snapshot.
                    if (templateMsg != null && templateMsg.IsAble == 1 && oldMember.LevelID != member.LevelID)
                    {
                        IDictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("姓名", member.CardName);
                        dic.Add("性别", member.Sex == 0 ? "女士" : "先生");
                        dic.Add("卡号", member.CardID);
                        // For card number 12345 this gives 345; IDs of three characters or fewer
                        // are used whole.
                        dic.Add("卡片尾号", member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID);
                        MemberLevelDto oldLevelDto = new MemberLevelService(_WorkContext).GetByID(oldMember.LevelID);
                        dic.Add("旧等级", oldLevelDto != null ? oldLevelDto.LevelName : string.Empty);
                        MemberLevelDto levelDto = new MemberLevelService(_WorkContext).GetByID(member.LevelID);
                        dic.Add("新等级", levelDto != null ? levelDto.LevelName : string.Empty);
                        dic.Add("当前时间", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        ShopInfo shopInfo = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
                        dic.Add("店面", shopInfo != null ? shopInfo.ShopName : string.Empty);
                        new SmsSendHelper(_WorkContext).SendSysSMS("HYSJJTZ", dic, member.Mobile);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors here are only logged, and the caller still receives the success result.
                LoggerHelper.Error("充次撤单成功，卡包积分更新或短信发送失败原因：" + ex.Message, null);
            }
            return resultJson;
        }
        #endregion
    }
}
