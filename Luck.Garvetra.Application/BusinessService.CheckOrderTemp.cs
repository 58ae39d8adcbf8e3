using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService
    {
        /// <summary>The payment codes paid online: scan (005, 010 WeChat, 020 Alipay, 021), digital RMB 200, card 300.</summary>
        private static readonly string[] OnlinePaymentCodes = { "005", "010", "020", "021", "200", "300" };

        /// <summary>
        /// Checks a temp order before its online payment is asked for, as cancelling it is undone by
        /// OrderTempService: the order's payments, coupons and member are read from payDetail where
        /// the order type's bill carries them (Payments, Conpons, Order.MemID, or the same under
        /// PayDetail or Data); the parts paid from the member's accounts (balance 002, points 003 with the
        /// points in PayContent, petrol 006, diesel 007, natural gas 008, gift money 011) are taken
        /// off those accounts, refused when one does not cover its part (300002 no account, 300008
        /// balance, 300009 points); the coupons are marked used, refused when one is not there or
        /// already used (140106). money is the part paid online. data carries the account
        /// movements (OrderTempAccountLogList) and, for a top-up, the shop the top-up is made in
        /// (topupShopID). The changes are saved with the temp order by the unit of work.
        /// </summary>
        protected ToResultJson CheckOrderTemp(int orderType, string payDetail, int source, out decimal money)
        {
            money = 0M;
            JObject bill;
            try
            {
                bill = JObject.Parse(payDetail ?? "");
            }
            catch (JsonException)
            {
                return new ToResultJson(0, "009901");
            }
            // a bill kept as its whole request carries them under Data
            var inner = bill["PayDetail"] as JObject ?? bill["Data"] as JObject;
            var body = bill["Payments"] == null && inner != null ? inner : bill;
            var payments = ReadBillList<OrderPaymentDto>(body["Payments"]);
            var conpons = ReadBillList<OrderUseConponDto>(body["Conpons"]);
            var memId = (string)body.SelectToken("Order.MemID") ?? (string)body["MemID"] ?? (string)bill["MemID"];
            money = payments.Where(p => OnlinePaymentCodes.Contains(p.PaymentCode)).Sum(p => p.PayAmount);
            if (orderType == (int)OrderSource.MpQuickPay)
            {
                // a quick pay carries its balance part as PayMoney (used unless an activity pays it) and its online part as PayWeChat
                var payMoney = (decimal?)bill["PayMoney"] ?? 0M;
                payments = payMoney > 0 && string.IsNullOrEmpty((string)bill["ActivityId"])
                    ? new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "002", PayAmount = payMoney } }
                    : new List<OrderPaymentDto>();
                money = (decimal?)bill["PayWeChat"] ?? 0M;
            }
            else if (!string.IsNullOrEmpty((string)bill["TopupId"]))
            {
                // paid through a top-up made with it: nothing comes off the accounts
                payments = new List<OrderPaymentDto>();
            }

            var logs = new List<OrderTempAccountLog>();
            var accountParts = new[] { "002", "003", "006", "007", "008", "011" }
                .Select(code => payments.FirstOrDefault(p => p.PaymentCode == code))
                .Where(p => p != null && p.PayAmount > 0).ToList();
            if (accountParts.Any())
            {
                var account = string.IsNullOrEmpty(memId) ? null : _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
                if (account == null)
                {
                    return new ToResultJson(0, "300002");
                }
                foreach (var part in accountParts)
                {
                    decimal amount = part.PaymentCode == "003" ? decimal.Parse(part.PayContent ?? "0", NumberStyles.Number, CultureInfo.InvariantCulture) : part.PayAmount;
                    decimal before;
                    AccountTypeEnum accountType;
                    switch (part.PaymentCode)
                    {
                        case "003": before = account.Point; accountType = AccountTypeEnum.ScoreAccount; break;
                        case "006": before = account.PetrolMoney; accountType = AccountTypeEnum.PetrolMoneyAccount; break;
                        case "007": before = account.DieselOilMoney; accountType = AccountTypeEnum.GasMoneyAccount; break;
                        case "008": before = account.NaturalGasMoney; accountType = AccountTypeEnum.NaturalGasMoneyAccount; break;
                        case "011": before = account.GiveMoney; accountType = AccountTypeEnum.PresentAccount; break;
                        default: before = account.Money; accountType = AccountTypeEnum.BalanceAccount; break;
                    }
                    if (before < amount)
                    {
                        return new ToResultJson(0, part.PaymentCode == "003" ? "300009" : "300008");
                    }
                    switch (part.PaymentCode)
                    {
                        case "003": account.Point -= amount; break;
                        case "006": account.PetrolMoney -= amount; break;
                        case "007": account.DieselOilMoney -= amount; break;
                        case "008": account.NaturalGasMoney -= amount; break;
                        case "011": account.GiveMoney -= amount; break;
                        default: account.Money -= amount; break;
                    }
                    logs.Add(new OrderTempAccountLog
                    {
                        Id = IdWorker.Current.nextId(),
                        MemID = memId,
                        StartMoney = before,
                        ChangeMoney = -amount,
                        EndMoney = before - amount,
                        AccountType = (int)accountType,
                        ChangeType = 1,
                        ChangeInfo = I18n.T("在线支付待付款订单扣减"),
                        ShopID = _WorkContext.ShopID,
                        CreateUid = _WorkContext.UID,
                        CreateTime = DateTime.Now.ToLongValue(),
                        CompID = _WorkContext.CompID
                    });
                }
                _MemberAccountRepository.Update(account);
            }

            foreach (var conpon in conpons.Where(p => !string.IsNullOrEmpty(p.ConponSendId)))
            {
                var sendLog = _ConponSendLogRepository.Single(p => p.Id == conpon.ConponSendId && p.CompID == _WorkContext.CompID && p.IsTransferred == 0);
                var info = sendLog == null ? null : _ConponInfoRepository.Single(p => p.Id == sendLog.ConponID && p.CompID == _WorkContext.CompID);
                bool manyTimes = info != null && info.Category != (int)ConponTypeEnum.Vouchers && info.IsAllowManyTimesUse != 0;
                if (info == null || sendLog.State == 1 || (manyTimes && sendLog.Quota < conpon.CouponAmount))
                {
                    return new ToResultJson(0, "140106");
                }
                sendLog.State = manyTimes ? 2 : 1;
                sendLog.UseTime = DateTime.Now.ToLongValue();
                if (info.Category != (int)ConponTypeEnum.Vouchers)
                {
                    sendLog.Quota -= conpon.CouponAmount;
                }
                _ConponSendLogRepository.Update(sendLog);
            }

            var topupShopId = (string)body.SelectToken("Order.ShopID");
            return new ToResultJson(1, "000000", "", new
            {
                OrderTempAccountLogList = logs,
                topupShopID = string.IsNullOrEmpty(topupShopId) ? _WorkContext.ShopID : topupShopId
            });
        }

        /// <summary>A list of the bill, written in it as an array or as the JSON text of one.</summary>
        private static List<T> ReadBillList<T>(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return new List<T>();
            }
            if (token.Type == JTokenType.String)
            {
                var text = (string)token;
                return string.IsNullOrWhiteSpace(text) ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(text);
            }
            return token.ToObject<List<T>>() ?? new List<T>();
        }
    }
}
