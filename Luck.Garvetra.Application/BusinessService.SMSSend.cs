/*
 * Fills SMS template placeholders from order, card and account data and hands them to
 * SmsSendHelper for sending. Each sending method loads the template by key and goes on only when
 * it exists and IsAble is 1. A switch on the key then fills a dictionary of placeholder names and
 * values, and a key the switch does not list leaves it empty, so nothing is sent. The recipient is
 * the member's, the daughter card's or the referrer's mobile, depending on method and key.
 * GetGoodsConsumeDetail turns an order's detail lines into one text, and two consumption keys
 * embed it.
 */
using Jiguang.JPush.Model;
using Luck.Server.Application;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Couponsync;
using Luck.Common.Extensions;
using Luck.Garvetra.SMS;
using Luck.Weixin;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Log4Net;
using Omu.ValueInjecter;
using System.Collections;
using System.Drawing;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Utils.Printer;
using Luck.Common.Utility;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {



        /// <summary>
        /// 发送自定义短信
        /// </summary>
        /// <param name="model">订单</param>
        /// <param name="member">卡信息</param>
        /// <param name="memberAccount">账户信息</param>
        public void SMSSend(OrderLog model, MemCard member, MemberAccount memberAccount, string templateKey, MemberDaughterCard memdaucard = null)
        {
            // The balance shown in messages starts from the main account money and may be raised
            // by the gift balance below.
            var memberMoney = memberAccount.Money;
            // This is a plain substring test on the module JSON text, not a parse, so any
            // occurrence of the marker enables it.
            var isAddGiveAccountMoney =
                   _WorkContext.SoftModuleJson.Contains("member.account.giveaccount");
            if (isAddGiveAccountMoney)
            {
                // Example: Money 100 and GiveMoney 20 give a displayed balance of 120. Without the
                // module flag it stays 100.
                memberMoney += memberAccount.GiveMoney;
            }
            // The template is looked up by the same key that later picks the switch case and is
            // passed to SendSysSMS.
            var template = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg(templateKey);
            // A missing or disabled template ends the method silently, and no message is built.
            if (template != null && template.IsAble == 1)
            {
                // Keys are the placeholder names of the template. Each case adds each name once,
                // because Dictionary.Add throws on a repeated key.
                IDictionary<string, string> pairs = new Dictionary<string, string>();
                switch (templateKey)
                {
                    // This case and the next two share most placeholders. They differ only in
                    // extra entries such as goods detail or fuel data.
                    case "HYKSXFTZ":
                        {
                            //模版短信
                            pairs.Add("姓名", member.CardName);
                            // Sex 0 maps to the female form of address, and every other value maps
                            // to the male form.
                            pairs.Add("性别", (member.Sex == 0 ? "女士" : "先生"));
                            pairs.Add("卡号", member.CardID);
                            // Keeps the last three characters when the card ID is longer than
                            // three. For example, "88001234" gives "234", while "123" stays "123".
                            pairs.Add("卡片尾号", (member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID));
                            pairs.Add("折前金额", model.TotalMoney.RemoveZero());
                            // Net amount is DiscountMoney less the activity, zero, single and
                            // coupon amounts. For example, 100 − 5 − 0.5 − 2 − 10 gives 82.5.
                            pairs.Add("折后金额", (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount).RemoveZero());
                            pairs.Add("可获得积分", model.TotalPoint.RemoveZero());
                            pairs.Add("会员账户余额", memberMoney.RemoveZero());
                            pairs.Add("会员账户积分", memberAccount.Point.RemoveZero());
                            pairs.Add("支付信息", GetPayInfo(model));
                            pairs.Add("优惠活动信息", GetActMsg(model));
                            pairs.Add("当前时间", model.CreateTime.ToDateTimeStrByLong("M月d日H时m分"));
                            // PassDate 0 means no expiry. Any other value gets six zeros appended
                            // as text before ToShortDate formats it.
                            pairs.Add("会员过期时间", member.PassDate == 0 ? "长期有效" : (member.PassDate + "000000").ToShortDate());
                            pairs.Add("店面", _WorkContext.ShopName);
                            break;
                        }
                    // Same fields as the previous case plus a goods detail line built from the
                    // order's detail rows.
                    case "HYCPXFTZ":
                        {
                            //模版短信
                            pairs.Add("姓名", member.CardName);
                            pairs.Add("性别", (member.Sex == 0 ? "女士" : "先生"));
                            pairs.Add("卡号", member.CardID);
                            pairs.Add("卡片尾号", (member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID));
                            pairs.Add("折前金额", model.TotalMoney.RemoveZero());
                            pairs.Add("折后金额", (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount).RemoveZero());
                            pairs.Add("可获得积分", model.TotalPoint.RemoveZero());
                            pairs.Add("会员账户余额", memberMoney.RemoveZero());
                            pairs.Add("会员账户积分", memberAccount.Point.RemoveZero());
                            pairs.Add("支付信息", GetPayInfo(model));
                            pairs.Add("优惠活动信息", GetActMsg(model));
                            // GetGoodsConsumeDetail queries the order detail rows again for this
                            // order and returns an empty string when none exist.
                            pairs.Add("商品详情", GetGoodsConsumeDetail(model));
                            pairs.Add("当前时间", model.CreateTime.ToDateTimeStrByLong("M月d日H时m分"));
                            pairs.Add("会员过期时间", member.PassDate == 0 ? "长期有效" : (member.PassDate + "000000").ToShortDate());
                            pairs.Add("店面", _WorkContext.ShopName);
                            break;
                        }
                    // Fuel consumption: the fuel placeholders are added only when a fuel detail
                    // record exists for this order.
                    case "HYYPXFTZ":
                        {
                            pairs.Add("姓名", member.CardName);
                            pairs.Add("性别", (member.Sex == 0 ? "女士" : "先生"));
                            pairs.Add("卡号", member.CardID);
                            pairs.Add("卡片尾号", (member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID));
                            pairs.Add("折前金额", model.TotalMoney.RemoveZero());
                            pairs.Add("折后金额", (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount).RemoveZero());
                            pairs.Add("可获得积分", model.TotalPoint.RemoveZero());
                            pairs.Add("会员账户余额", memberMoney.RemoveZero());
                            pairs.Add("会员账户积分", memberAccount.Point.RemoveZero());
                            pairs.Add("支付信息", GetPayInfo(model));
                            pairs.Add("优惠活动信息", GetActMsg(model));
                            pairs.Add("当前时间", model.CreateTime.ToDateTimeStrByLong("M月d日H时m分"));
                            pairs.Add("店面", _WorkContext.ShopName);
                            pairs.Add("会员过期时间", member.PassDate == 0 ? "长期有效" : (member.PassDate + "000000").ToShortDate());
                            // The lookup is scoped to the current company and this order's Id.
                            var oilsOrderDetail =
                                    _OilsOrderDetailRepository.Find(
                                        p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                            if (oilsOrderDetail != null)
                            {
                                pairs.Add("消费油品", oilsOrderDetail.GoodsName);

                                // The quantity placeholder depends on a second lookup in the
                                // general order details. If it finds nothing, the quantity entry
                                // is left out while the fuel name is kept.
                                var orderDetail =
                                    _OrderDetailRepository.Find(
                                        p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                                if (orderDetail != null)
                                {
                                    pairs.Add("油品数量", orderDetail.Number.RemoveZero());
                                }
                                // OilsClassID is a string code. "1", "2" and "3" pick the petrol,
                                // diesel and natural gas balances respectively.
                                switch (oilsOrderDetail.OilsClassID)
                                {
                                    case "1":
                                        pairs.Add("会员油品账户余额", memberAccount.PetrolMoney.RemoveZero());
                                        break;
                                    case "2":
                                        pairs.Add("会员油品账户余额", memberAccount.DieselOilMoney.RemoveZero());
                                        break;
                                    case "3":
                                        pairs.Add("会员油品账户余额", memberAccount.NaturalGasMoney.RemoveZero());
                                        break;
                                    // An unknown class still adds the placeholder, with an empty
                                    // value, so the template slot is filled.
                                    default:
                                        pairs.Add("会员油品账户余额", "");
                                        break;
                                }
                            }
                            break;
                        }
                    // Gift redemption: no money or balance fields, only points and the redeemed
                    // gift detail.
                    case "HYLPDHTZ":
                        {
                            //模版短信
                            pairs.Add("姓名", member.CardName);
                            pairs.Add("性别", (member.Sex == 0 ? "女士" : "先生"));
                            pairs.Add("卡号", member.CardID);
                            pairs.Add("卡片尾号", (member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID));
                            // The redeemed points total is taken from the order's TotalMoney
                            // field.
                            pairs.Add("兑换总积分", model.TotalMoney.RemoveZero());
                            pairs.Add("会员账户积分", memberAccount.Point.RemoveZero());
                            pairs.Add("礼品兑换详情", GetRedeemGiftDetail(model));
                            pairs.Add("当前时间", model.CreateTime.ToDateTimeStrByLong("M月d日H时m分"));
                            pairs.Add("店面", _WorkContext.ShopName);
                            break;
                        }
                    // Count-card consumption: the detail text comes in two forms, and remaining
                    // counts are fetched per member through model.MemID.
                    case "HYJCXFTZ":
                        {
                            //模版短信
                            pairs.Add("姓名", member.CardName);
                            pairs.Add("性别", (member.Sex == 0 ? "女士" : "先生"));
                            pairs.Add("卡号", member.CardID);
                            pairs.Add("卡片尾号", (member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID));
                            pairs.Add("会员账户余额", memberMoney.RemoveZero());
                            pairs.Add("会员账户积分", memberAccount.Point.RemoveZero());
                            pairs.Add("消费详情", GetGoodsConsumeDetail(model));
                            // A second variant of the consumption detail, supplied by
                            // GetCountConsumeDetail.
                            pairs.Add("消费详情不显示有效期", GetCountConsumeDetail(model));
                            pairs.Add("当前时间", model.CreateTime.ToDateTimeStrByLong("M月d日H时m分"));
                            pairs.Add("店面", _WorkContext.ShopName);
                            // Both remaining-count placeholders are computed for the member of the
                            // order, not for this order alone.
                            pairs.Add("消费后剩余总次数", GetMemSurplusCount(model.MemID));
                            pairs.Add("剩余详情", GetMemSurplusCountDetail(model.MemID));
                            pairs.Add("会员过期时间", member.PassDate == 0 ? "长期有效" : (member.PassDate + "000000").ToShortDate());

                            break;
                        }
                    // Daughter card used, message sent to the main card holder. It reads
                    // memdaucard, so callers must pass it for this key.
                    case "HYZKXFZKTZ":
                        {
                            #region 模版短信
                            pairs.Add("姓名", member.CardName);
                            pairs.Add("卡号", member.CardID);
                            // memdaucard is only dereferenced in these two daughter-card cases,
                            // which is why it can default to null for other keys.
                            pairs.Add("子卡卡号", memdaucard.DauCardID);
                            pairs.Add("卡片尾号", (member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID));
                            pairs.Add("折前金额", model.TotalMoney.RemoveZero());
                            pairs.Add("折后金额", (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount).RemoveZero());
                            // IsLimitQuota 1 shows the remaining quota. Any other value shows the
                            // unlimited wording instead of a number.
                            pairs.Add("剩余额度", (memdaucard.IsLimitQuota == 1 ? memdaucard.SurplusQuota.RemoveZero() : "不限额"));
                            pairs.Add("会员账户余额", memberMoney.RemoveZero());
                            pairs.Add("店面", _WorkContext.ShopName);
                            pairs.Add("当前时间", model.CreateTime.ToDateTimeStrByLong("M月d日H时m分"));
                            pairs.Add("会员过期时间", member.PassDate == 0 ? "长期有效" : (member.PassDate + "000000").ToShortDate());
                            #endregion
                            break;
                        }
                    // Daughter-card message addressed to the daughter card itself: name, card
                    // number, tail and expiry all come from memdaucard.
                    case "HYZKXFTZ":
                        {
                            #region 模版短信
                            // Unlike the previous case, the main card's name and balance are not
                            // included here.
                            pairs.Add("姓名", memdaucard.DauCardName);
                            pairs.Add("卡号", memdaucard.DauCardID);
                            pairs.Add("卡片尾号", (memdaucard.DauCardID.Length > 3 ? memdaucard.DauCardID.Substring(memdaucard.DauCardID.Length - 3) : memdaucard.DauCardID));
                            pairs.Add("折前金额", model.TotalMoney.RemoveZero());
                            pairs.Add("折后金额", (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount).RemoveZero());
                            pairs.Add("剩余额度", (memdaucard.IsLimitQuota == 1 ? memdaucard.SurplusQuota.RemoveZero() : "不限额"));
                            pairs.Add("店面", _WorkContext.ShopName);
                            pairs.Add("当前时间", model.CreateTime.ToDateTimeStrByLong("M月d日H时m分"));
                            // Expiry uses the daughter card's own PassDate with the same
                            // 0-means-no-expiry rule.
                            pairs.Add("会员过期时间", memdaucard.PassDate == 0 ? "长期有效" : (memdaucard.PassDate + "000000").ToShortDate());
                            #endregion
                            break;
                        }
                }
                // An empty dictionary means the key matched no case, so no SMS is sent.
                if (pairs.Any())
                {
                    // Only this key sends to the daughter card's mobile. Every other key,
                    // including the other daughter-card key, goes to the main card's mobile.
                    if (templateKey.Equals("HYZKXFTZ"))
                    {
                        new SmsSendHelper(_WorkContext).SendSysSMS(templateKey, pairs, memdaucard.DauMobile);
                    }
                    else
                    {
                        new SmsSendHelper(_WorkContext).SendSysSMS(templateKey, pairs, member.Mobile);
                    }
                }
            }
        }
        /// <summary>
        /// Level-change message: the old level comes from the caller, and the new level is read
        /// from member.LevelID, so the member must already carry the new level.
        /// </summary>
        public void SMSSend(OrderLog model, MemCard member, MemberLevel oLevel, string templateKey)
        {
            var template = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg(templateKey);
            if (template != null && template.IsAble == 1)
            {
                IDictionary<string, string> pairs = new Dictionary<string, string>();
                switch (templateKey)
                {
                    case "HYSJJTZ":
                        {
                            //模版短信
                            pairs.Add("姓名", member.CardName);
                            pairs.Add("性别", (member.Sex == 0 ? "女士" : "先生"));
                            pairs.Add("卡号", member.CardID);
                            pairs.Add("卡片尾号", (member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID));
                            pairs.Add("旧等级", oLevel.LevelName);
                            // The level is fetched by ID without a null check, so member.LevelID
                            // must refer to an existing level.
                            var level = new MemberLevelService(_WorkContext).GetByID(member.LevelID);
                            pairs.Add("新等级", level.LevelName);
                            // The shop name here comes from the order's ShopID, whereas the other
                            // messages use the work context's shop name.
                            var shop = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
                            pairs.Add("店面", shop.ShopName);
                            pairs.Add("当前时间", model.CreateTime.ToDateTimeStrByLong("M月d日H时m分"));
                            break;
                        }
                }
                if (pairs.Any())
                {
                    new SmsSendHelper(_WorkContext).SendSysSMS(templateKey, pairs, member.Mobile);
                }
            }
        }
        /// <summary>
        /// Referral message: describes the member's purchase and is sent to the referrer, with
        /// pointLog supplying the referrer's earned points.
        /// </summary>
        public void SMSRefererSend(OrderLog model, MemCard member, MemCard refererMem, PointLog pointLog, string templateKey)
        {
            var template = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg(templateKey);
            if (template != null && template.IsAble == 1)
            {
                IDictionary<string, string> pairs = new Dictionary<string, string>();
                switch (templateKey)
                {
                    case "HYXFTJRTZ":
                        {
                            //模版短信
                            pairs.Add("推荐人姓名", refererMem.CardName);
                            pairs.Add("推荐人性别", (refererMem.Sex == 0 ? "女士" : "先生"));
                            pairs.Add("推荐人卡号", refererMem.CardID);
                            pairs.Add("推荐人卡尾号", (refererMem.CardID.Length > 3 ? refererMem.CardID.Substring(refererMem.CardID.Length - 3) : refererMem.CardID));
                            pairs.Add("姓名", member.CardName);
                            pairs.Add("性别", (member.Sex == 0 ? "女士" : "先生"));
                            pairs.Add("卡号", member.CardID);
                            pairs.Add("卡片尾号", (member.CardID.Length > 3 ? member.CardID.Substring(member.CardID.Length - 3) : member.CardID));
                            // OrderType is cast to OrderTypeEnum, and its description text becomes
                            // the consumption type.
                            pairs.Add("消费类型", ((OrderTypeEnum)model.OrderType).ConvertToDesc());
                            // Net amount here subtracts activity, zero and single amounts from
                            // DiscountMoney. For example, 100 − 5 − 0.5 − 2 gives 92.5.
                            pairs.Add("消费折后金额", (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount).RemoveZero());
                            pairs.Add("可获得积分", model.TotalPoint.RemoveZero());
                            // The referrer's points come from the point log entry passed in, not
                            // from the order.
                            pairs.Add("推荐人可获得积分", pointLog.ChangePoint.RemoveZero());
                            pairs.Add("当前时间", model.CreateTime.ToDateTimeStrByLong("M月d日H时m分"));
                            pairs.Add("店面", _WorkContext.ShopName);
                            break;
                        }
                }
                if (pairs.Any())
                {
                    // Recipient is the referrer's mobile, not the consuming member's.
                    new SmsSendHelper(_WorkContext).SendSysSMS(templateKey, pairs, refererMem.Mobile);
                }
            }
        }
        #region 综合次卡消费详情
        /// <summary>
        /// Builds one detail text per order by joining per-line fragments. Time goods show minutes,
        /// count goods show remaining counts, and other goods show price and quantity.
        /// </summary>
        public string GetGoodsConsumeDetail(OrderLog model)
        {
            // All detail rows of this order within the current company are loaded at once. No rows
            // give an empty string.
            var orderDetails = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id).ToList();
            var sb = new StringBuilder();
            // i counts fragments already written, so the separator goes before every fragment
            // except the first. Each branch must increment it before continuing.
            int i = 0;
            foreach (var item in orderDetails)
            {
                if (i != 0)
                {
                    sb.Append("、");
                }

                //时间消费,需要转换为分钟
                if (item.GoodsType == 3)
                {
                    // Number is divided by 60000 to get minutes and rounded to two places. For
                    // example, 90000 gives "1.5", and "0.##" drops trailing zeros.
                    sb.AppendFormat("（{0}：单价{1},时间{2}分钟）", item.GoodsName.HandleSubstring(9),
                        item.DiscountPrice.ToString("0.##"),
                        Math.Round((item.Number / 60000M), 2).ToString("0.##"));
                    // Increment before continue keeps the separator rule working for the next
                    // line.
                    i++;
                    continue;
                }
                //次数消费，显示剩余次数
                if (item.GoodsType == 4)
                {
                    // Count goods: BatchCode is first tried as the Id of a single, non-deleted
                    // count card of this member.
                    var countCard = _MemberCountCardRepository.Find(p => p.CompID == _WorkContext.CompID
                                                                         && p.MemID == model.MemID && p.Id == item.BatchCode
                                                                         && p.IsDelete == 0);
                    if (countCard != null)
                    {
                        // PassDate 0 shows as permanent. Other values are converted with
                        // NumberToShortDate.
                        var passDateStr = "";
                        if (countCard.PassDate == 0)
                        {
                            passDateStr = "永久有效";
                        }
                        else
                        {
                            passDateStr = countCard.PassDate.ToString().NumberToShortDate();
                        }
                        // By default the remaining count is that single card's Number.
                        var surplusNumber = countCard.Number;
                        // With merged counting on, the remaining count becomes the sum over all
                        // the member's unexpired, non-deleted limited cards for the same goods.
                        // PassDate 0 counts as unexpired.
                        if (_SysArguments.IsSMSMemCountMerge == 1)
                        {
                            var shortDateTime = DateTime.Now.ToShortValue();
                            surplusNumber = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID
                                                                     && p.GoodsID == item.GoodsID
                                                                     && p.MemID == model.MemID && (p.PassDate == 0 || p.PassDate >= shortDateTime)
                                                                     && p.IsDelete == 0 && p.IsLimit == 1).Sum(p => p.Number);
                        }

                        // Only the unmerged form shows the card's expiry. The merged sum spans
                        // several cards, so no single pass date is shown.
                        if (_SysArguments.IsSMSMemCountMerge == 0)
                        {
                            // A limited card always shows its number, even 0. An unlimited card
                            // shows a number only when it is positive, otherwise the unlimited
                            // wording.
                            if ((countCard.IsLimit == 0 && surplusNumber > 0) || countCard.IsLimit == 1)
                            {
                                sb.AppendFormat("（{0}：数量{1},剩余{2},过期时间:{3}）",
                                    item.GoodsName.HandleSubstring(9),
                                    item.Number.ToString("0.##") + item.Unit, surplusNumber.ToString("0.##") + item.Unit,
                                    passDateStr);
                            }
                            else
                            {
                                sb.AppendFormat("（{0}：数量{1},剩余{2},过期时间:{3}）",
                                    item.GoodsName.HandleSubstring(9),
                                    item.Number.ToString("0.##") + item.Unit, "不限次", passDateStr);
                            }
                        }
                        else
                        {
                            // Same number-or-unlimited rule as above, but without the expiry part.
                            if ((countCard.IsLimit == 0 && surplusNumber > 0) || countCard.IsLimit == 1)
                            {
                                sb.AppendFormat("（{0}：数量{1},剩余{2}）",
                                    item.GoodsName.HandleSubstring(9),
                                    item.Number.ToString("0.##") + item.Unit,
                                    surplusNumber.ToString("0.##") + item.Unit);
                            }
                            else
                            {
                                sb.AppendFormat("（{0}：数量{1},剩余{2}）",
                                    item.GoodsName.HandleSubstring(9),
                                    item.Number.ToString("0.##") + item.Unit, "不限次");
                            }
                        }
                    }
                    else
                    {
                        // No card matched by Id, so BatchCode is tried as the BillCode, which can
                        // match several cards of the same goods.
                        var countCards = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID
                                                                     && p.GoodsID == item.GoodsID && p.BillCode == item.BatchCode
                                                                     && p.MemID == model.MemID && p.IsDelete == 0);
                        if (countCards != null && countCards.Count > 0)
                        {
                            // If any matched card is unlimited, the whole group is treated as
                            // unlimited.
                            var isLimit = 1;
                            if (countCards.Any(p => p.IsLimit == 0)) isLimit = 0;
                            // For example, matched cards with 3 and 2 remaining give a remaining
                            // count of 5.
                            var surplusNumber = countCards.Sum(p => p.Number);
                            // Merged counting replaces both the card list and the sum with all
                            // unexpired limited cards of the goods. The isLimit flag still comes
                            // from the BillCode match.
                            if (_SysArguments.IsSMSMemCountMerge == 1)
                            {
                                var shortDateTime = DateTime.Now.ToShortValue();
                                countCards = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID
                                                                     && p.GoodsID == item.GoodsID
                                                                     && p.MemID == model.MemID && (p.PassDate == 0 || p.PassDate >= shortDateTime)
                                                                     && p.IsDelete == 0 && p.IsLimit == 1);
                                surplusNumber = countCards.Sum(p => p.Number);
                            }
                            // An unlimited group with a zero sum shows the unlimited wording. A
                            // limited group shows its sum, including 0.
                            if ((isLimit == 0 && surplusNumber > 0) || isLimit == 1)
                            {
                                sb.AppendFormat("（{0}：数量{1},剩余{2}）",
                                    item.GoodsName.HandleSubstring(9),
                                    item.Number.ToString("0.##") + item.Unit,
                                    surplusNumber.ToString("0.##") + item.Unit);
                            }
                            else
                            {
                                sb.AppendFormat("（{0}：数量{1},剩余{2}）",
                                    item.GoodsName.HandleSubstring(9),
                                    item.Number.ToString("0.##") + item.Unit, "不限次");
                            }
                        }
                        else
                        {
                            // No count card found by either lookup, so only the name and the
                            // consumed quantity are shown.
                            sb.AppendFormat("（{0}：数量{1}）",
                                item.GoodsName.HandleSubstring(9),
                                item.Number.ToString("0.##") + item.Unit);
                        }
                    }
                    i++;
                    continue;
                }
                // Any goods type other than 3 or 4 falls through to the plain price-and-quantity
                // fragment.
                sb.AppendFormat("（{0}：单价{1},数量{2}）", item.GoodsName.HandleSubstring(9), item.DiscountPrice.ToString("0.##"),
                    item.Number.ToString("0.##"));
                i++;
            }
            // Fragments are concatenated with no surrounding text, so the template supplies any
            // prefix.
            return sb.ToString();
        }
        #endregion
    }
}
