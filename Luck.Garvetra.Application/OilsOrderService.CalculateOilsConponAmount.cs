/*
 * Checks whether the coupons in a consumption bill request may be used, then works out how much
 * each coupon takes off and writes the results back into the same input DTO.
 * CalculateOilsConponAmount resolves the member first. When detail lines are present it checks the
 * order totals against those lines. It then loads the coupon send logs and coupon definitions for
 * _WorkContext.CompID and runs them through a chain of rules, and the first rule that fails
 * returns a Faild ToResultJson with its code. Amounts are split across detail lines when there are
 * any, and across the order-level remainder when there are none. Along the way goodsConpon,
 * goodsCanDeductMoneyDic and dicConponDiscountMoney carry per-goods and per-coupon amounts from
 * one stage to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;
using Luck.Common.Utility;
using Luck.Garvetra.Data;
using Luck.Weixin.Application;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using Luck.Common.Core;
using Luck.Server.Domain.Entities;
using Luck.Utils.Printer;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Garvetra.Domain;
using Luck.Common.Pay;
using Luck.TuyaIoT;
using Luck.Garvetra.SMS;
using Luck.Common.Couponsync;
using Luck.Server.Application;
namespace Luck.Garvetra.Application
{
    public partial class OilsOrderService : BusinessService
    {

        public ToResultJson CalculateOilsConponAmount(CalculateOilsConsumeBillDto inputDto)
        {
            // With no MemID, the card record whose CardID is "0000" in the current company is
            // used. Otherwise the card is looked up by Id, and in both cases deleted cards are
            // excluded.
            MemCard member = null;
            if (string.IsNullOrEmpty(inputDto.Order.MemID))
            {
                member =
                    _MemCardRepository.Single(p =>
                        p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID,
                        false);
            }
            else
            {
                member =
                    _MemCardRepository.Single(p =>
                        p.Id == inputDto.Order.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID,
                        false);
            }

            if (member == null)
            {
                return new ToResultJson(ReturnValue.Faild, "300001");
            }

            // The "0000" card skips both the State check and the PassDate check below. Any other
            // card with State 1 is rejected with the same 300031 code that an expired PassDate
            // gets.
            if (member.CardID != "0000" && member.State == 1)
            {
                return new ToResultJson(ReturnValue.Faild, "300031");
            }

            // The resolved Id is written back so that the send-log queries further down filter by
            // it, including when it came from the "0000" lookup.
            inputDto.Order.MemID = member.Id;
            var currentTime = DateTime.Now.ToLongValue();
            // currentDate is compared with PassDate and with each send log's StartTime and
            // EndTime, so all of them must share the ToShortValue format.
            var currentDate = DateTime.Now.ToShortValue();

            if (member.CardID != "0000")
            {
                // A PassDate of 0 is never treated as expired.
                if (member.PassDate != 0 && member.PassDate < currentDate)
                {
                    return new ToResultJson(ReturnValue.Faild, "300031");
                }
            }

            // A null or empty Conpons list fails with 300102, so every later step can assume at
            // least one coupon.
            if (!(inputDto.Conpons?.Any() ?? false))
            {
                return new ToResultJson(ReturnValue.Faild, "300102");
            }

            if (inputDto.Details != null && inputDto.Details.Any())
            {
                // The "0000" card may not buy goods of type 储值卡.
                if (member.CardID == "0000" && inputDto.Details.Any(p => p.GoodsType == (int)EnumString.EnumGoodsType.储值卡))
                {
                    return new ToResultJson(ReturnValue.Faild, "300205");
                }

                // The order's three reduction fields must add up exactly to the detail
                // DiscountAmount total. For example, 5 + 0.5 + 2 has to match details whose
                // DiscountAmount values sum to 7.5.
                if (inputDto.Order.ActivityAmount + inputDto.Order.ZeroAmount + inputDto.Order.SingleAmount != inputDto.Details.Sum(p => p.DiscountAmount))
                {
                    return new ToResultJson(ReturnValue.Faild, "300202");
                }

                // Clients with APIVersionNumber above 200 must send a DiscountMoney equal to the
                // exact detail TotalMoney sum. Older clients are compared against that sum passed
                // through Precision(MoneyPrecision), unless MoneyPrecision is 7, in which case the
                // comparison is exact.
                if (inputDto.APIVersionNumber > 200)
                {
                    if (inputDto.Order.DiscountMoney != inputDto.Details.Sum(p => p.TotalMoney))
                    {
                        return new ToResultJson(ReturnValue.Faild, "300204");
                    }
                }
                else
                {
                    if (SysArguments.MoneyPrecision != 7)
                    {
                        if (inputDto.Order.DiscountMoney != inputDto.Details.Sum(p => p.TotalMoney).Precision(SysArguments.MoneyPrecision))
                        {
                            return new ToResultJson(ReturnValue.Faild, "300204");
                        }
                    }
                    else
                    {
                        if (inputDto.Order.DiscountMoney != inputDto.Details.Sum(p => p.TotalMoney))
                        {
                            return new ToResultJson(ReturnValue.Faild, "300204");
                        }
                    }
                }

                // A bill made up only of 储值卡 goods is rejected, because coupons are applied only
                // to lines of other goods types.
                if (inputDto.Details.Where(p => p.GoodsType == (int)EnumString.EnumGoodsType.储值卡).Count() == inputDto.Details.Count)
                {
                    return new ToResultJson(ReturnValue.Faild, "300210");
                }
            }
            // When IsAllowUseManyOilConpon is 0, at most one coupon may be sent.
            if (SysArguments.IsAllowUseManyOilConpon == 0 && inputDto.Conpons.Count > 1)
            {
                return new ToResultJson(ReturnValue.Faild, "300139");
            }
            var useConponSendIds = inputDto.Conpons.Select(p => p.ConponSendId).ToList();
            // A send log qualifies if it belongs to this member or has MemID "0", is in neither
            // the 冻结 nor the 核销 state, and has not been transferred.
            var conponSendLogs = _ConponSendLogRepository.Get(p =>
                   p.CompID == _WorkContext.CompID && (p.MemID == inputDto.Order.MemID||p.MemID=="0") &&
                   useConponSendIds.Contains(p.Id) && p.State != (int)EnumString.EnumConponSendLogState.冻结 &&
                   p.State != (int)EnumString.EnumConponSendLogState.核销 && p.IsTransferred == 0
               ).ToList();

            // Every requested ConponSendId must match exactly one qualifying log. A duplicated id
            // in the request also fails here, because Contains returns each log only once, so the
            // counts differ.
            if (conponSendLogs.Count != inputDto.Conpons.Count)
            {
                return new ToResultJson(ReturnValue.Faild, "300140","部分优惠券已作废");
            }

            // At most one 电子折扣券 send log is allowed, and 142 forbids mixing it with 储值卡 send logs.
            if (conponSendLogs.Where(p => p.Category == (int)EnumString.EnumConponCategory.电子折扣券).Count() > 1)
            {
                return new ToResultJson(ReturnValue.Faild, "300138");
            }

            if (conponSendLogs.Any(p => p.Category == (int)EnumString.EnumConponCategory.电子折扣券) &&
                conponSendLogs.Any(p => p.Category == (int)EnumString.EnumConponCategory.储值卡))
            {
                return new ToResultJson(ReturnValue.Faild, "300136");
            }

            // Each log must satisfy StartTime <= currentDate <= EndTime. The message lists every
            // failing ConponCode, joined with the full-width comma.
            if (conponSendLogs.Any(p => p.StartTime > currentDate || p.EndTime < currentDate))
            {
                return new ToResultJson(ReturnValue.Faild, "300141",
                    $"电子优惠券号[{conponSendLogs.Where(p => p.StartTime > currentDate || p.EndTime < currentDate).Select(p => p.ConponCode).ToList().ListToString("，")}]不在有效期内");
            }

            var conponIds = conponSendLogs.Select(p => p.ConponID).ToList();
            var conpons = _ConponInfoRepository.Get(p => p.CompID == _WorkContext.CompID && conponIds.Contains(p.Id)).ToList();

            if (conpons.Any(p => p.IsDelete == (int)EnumString.EnumIsDeleted.已删除))
            {
                return new ToResultJson(ReturnValue.Faild, "300146",
                    $"电子优惠券[{conpons.Where(p => p.IsDelete == (int)EnumString.EnumIsDeleted.已删除).Select(p => p.Title).ToList().ListToString("，")}]可用状态异常");
            }

            // Every coupon definition must be of category 储值卡. Otherwise all the offending titles
            // are reported under 300144.
            if (conpons.Any(p => p.Category != (int)EnumString.EnumConponCategory.储值卡))
            {
                return new ToResultJson(ReturnValue.Faild, "300144",
                    $"电子优惠券[{conpons.Where(p => p.Category != (int)EnumString.EnumConponCategory.储值卡).Select(p => p.Title).ToList().ListToString("，")}]类型不支持消费");
            }

            // This is the order-level amount left after the activity, zero and single reductions.
            // For example, 200 - 5 - 0.5 - 2 = 192.5. It is used for the threshold test here and
            // as the running balance in the branch without details.
            var discountMoney = inputDto.Order.DiscountMoney - inputDto.Order.ActivityAmount - inputDto.Order.ZeroAmount - inputDto.Order.SingleAmount;
            if (conpons.Any(p =>
                    p.LimitGoodsWay == (int)EnumString.EnumLimitGoodsWay.全部商品 &&
                    p.UseType == (int)EnumString.EnumUseType.部分消费 &&
                    p.WithUseAmount > discountMoney))
            {
                return new ToResultJson(ReturnValue.Faild, "300143",
                    $"电子优惠券[{conpons.Where(p => p.LimitGoodsWay == (int)EnumString.EnumLimitGoodsWay.全部商品 && p.UseType == (int)EnumString.EnumUseType.部分消费 && p.WithUseAmount > discountMoney).Select(p => p.Title).ToList().ListToString("，")}]不满足使用门槛");

            }

            // Without detail lines, only coupons limited to 全部商品 can be applied.
            if (inputDto.Details == null || !inputDto.Details.Any())
            {
                if (conpons.Any(p => p.LimitGoodsWay != (int)EnumString.EnumLimitGoodsWay.全部商品))
                {
                    return new ToResultJson(ReturnValue.Faild, "300142",
                    $"电子优惠券[{conpons.Where(p => p.LimitGoodsWay != (int)EnumString.EnumLimitGoodsWay.全部商品).Select(p => p.Title).ToList().ListToString("，")}]仅在商品消费时使用");
                }
            }

            // && binds tighter than ||, so each shop mode is tested with its own LimitShop check.
            // Both tests use a substring Contains on the LimitShop string.
            if (conpons.Any(p =>
                    p.LimitShopWay == (int)EnumString.EnumLimitShopWay.指定门店使用 &&
                    !p.LimitShop.Contains(_WorkContext.ShopID) ||
                    p.LimitShopWay == (int)EnumString.EnumLimitShopWay.指定门店不能使用 &&
                    (p.LimitShop ?? string.Empty).Contains(_WorkContext.ShopID)))
            {
                return new ToResultJson(ReturnValue.Faild, "300142",
                    $"电子优惠券[{conpons.Where(p => p.LimitShopWay == (int)EnumString.EnumLimitShopWay.指定门店使用 && !p.LimitShop.Contains(_WorkContext.ShopID) || p.LimitShopWay == (int)EnumString.EnumLimitShopWay.指定门店不能使用 && (p.LimitShop ?? string.Empty).Contains(_WorkContext.ShopID)).Select(p => p.Title).ToList().ListToString("，")}]当前门店不能使用");
            }

            // ConponService.CheckLimitDateTime decides whether each date-limited coupon is usable
            // now. The titles of the ones that fail are gathered into one message, which ends with
            // a comma.
            if (conpons.Any(p => p.LimitDateTimeWay == (int)EnumString.EnumLimitDateTimeWay.指定日期))
            {
                var cps = conpons
                    .Where(p => p.LimitDateTimeWay == (int)EnumString.EnumLimitDateTimeWay.指定日期).ToList();
                var ConponService = new ConponService(_WorkContext);
                var checkLog = "";
                foreach (var cp in cps)
                {
                    if (!ConponService.CheckLimitDateTime(cp.LimitDateTimeWay, cp.LimitDateTime))
                    {
                        checkLog += cp.Title + ",";
                    }
                }

                if (!string.IsNullOrWhiteSpace(checkLog))
                {
                    return new ToResultJson(ReturnValue.Faild, "300142",
                        $"电子优惠券[{checkLog}]今日不能使用");
                }
            }

            // Maps a GoodsID to the Ids of the 储值卡 coupons that apply to it. It is filled in the
            // loop below and later copied into each line's ConponIds for the allocation step.
            var goodsConpon = new Dictionary<string, List<string>>();
            foreach (var conpon in conpons)
            {
                // The usage limit applies only to members other than "0000" and only when
                // IsLimitUse is 可用.
                if (conpon.IsLimitUse == (int)EnumString.EnumIsLimitUse.可用 && member.CardID != "0000")
                {
                    // The window starts LimitUseDays - 1 days back, so a value of 7 covers today
                    // and the six days before it. The result is scaled by 1000000 to compare with
                    // CreateTime.
                    var starttime = DateTime.Now.AddDays(1 - conpon.LimitUseDays).ToShortValue() * 1000000;
                    // The limit fails when past uses exceed LimitUseCount minus the copies of this
                    // coupon in the request. With LimitUseCount 3 and two copies requested, one
                    // past use passes (1 > 1 is false) and two fail.
                    if (_ConponUseLogRepository.GetAll()
                            .Where(p => p.CompID == _WorkContext.CompID && p.CreateTime >= starttime &&
                                        p.ConponID == conpon.Id && p.MemID == member.Id)
                            .Count() > conpon.LimitUseCount -
                        conponSendLogs.Where(p => p.ConponID == conpon.Id).Count())
                    {
                        return new ToResultJson(ReturnValue.Faild, "300145",
                            $"电子优惠券[{conpon.Title}]超出限用张数");
                    }
                }

                if (inputDto.Details != null && inputDto.Details.Any())
                {
                    var goodsIds = inputDto.Details.Select(p => p.GoodsID).ToList();
                    // 指定商品 needs at least one bill goods in LimitGoods, and 指定商品不允许使用 rejects the
                    // bill if any goods is in LimitGoods.
                    if (conpon.LimitGoodsWay == (int)EnumString.EnumLimitGoodsWay.指定商品 &&
                        !goodsIds.IntersectWith(conpon.LimitGoods.SplitToList()).Any())
                    {
                        return new ToResultJson(ReturnValue.Faild, "300143",
                            $"电子优惠券[{conpon.Title}]不满足使用条件");
                    }

                    if (conpon.LimitGoodsWay == (int)EnumString.EnumLimitGoodsWay.指定商品不允许使用 &&
                        goodsIds.IntersectWith(conpon.LimitGoods.SplitToList()).Any())
                    {
                        return new ToResultJson(ReturnValue.Faild, "300143",
                            $"电子优惠券[{conpon.Title}]不满足使用条件");
                    }

                    // Collects the non-储值卡 lines this coupon applies to, each with its net amount
                    // (TotalMoney - DiscountAmount), so a 部分消费 coupon can be checked against
                    // WithUseAmount.
                    var calculateOrderDetailConponDataDto = new List<CalculateOrderDetailConponDataDto>();

                    foreach (var p in inputDto.Details.Where(p => p.GoodsType != (int)EnumString.EnumGoodsType.储值卡))
                    {
                        if (conpon.LimitGoodsWay == (int)EnumString.EnumLimitGoodsWay.全部商品 ||
                            (conpon.LimitGoodsWay == (int)EnumString.EnumLimitGoodsWay.指定商品 &&
                             conpon.LimitGoods.Split(',').Contains(p.GoodsID)) || (conpon.LimitGoodsWay ==
                                                                                   (int)EnumString.EnumLimitGoodsWay
                                                                                       .指定商品不允许使用 &&
                                                                                   !conpon.LimitGoods.Split(',')
                                                                                       .Contains(p.GoodsID)))
                        {
                            calculateOrderDetailConponDataDto.Add(new CalculateOrderDetailConponDataDto()
                            {
                                GoodsID = p.GoodsID,
                                GoodsCode = p.GoodsCode,
                                GoodsName = p.GoodsName,
                                GoodsType = p.GoodsType,
                                DiscountMoney = p.TotalMoney - p.DiscountAmount
                            });
                            if (conpon.Category == (int)EnumString.EnumConponCategory.储值卡)
                            {
                                // The key is GoodsID alone, so two lines with the same goods share
                                // one list of coupon Ids.
                                if (!goodsConpon.Keys.Contains(p.GoodsID))
                                {
                                    goodsConpon.Add(p.GoodsID, new List<string>() { conpon.Id });
                                }
                                else
                                {
                                    goodsConpon[p.GoodsID].Add(conpon.Id);
                                }
                            }
                        }
                    }

                    if (conpon.UseType == (int)EnumString.EnumUseType.部分消费 &&
                        calculateOrderDetailConponDataDto.Sum(p => p.DiscountMoney) < conpon.WithUseAmount)
                    {
                        return new ToResultJson(ReturnValue.Faild, "300143",
                            $"电子优惠券[{conpon.Title}]不满足使用门槛");
                    }
                }
            }

            // Starts every requested coupon at zero. The amounts are added up by the allocation
            // below and copied onto the coupons at the end.
            var dicConponDiscountMoney =
                inputDto.Conpons.ToDictionary(p => p.ConponSendId, p => decimal.Zero);

            if (inputDto.Details != null && inputDto.Details.Any())
            {
                //商品可抵扣金额
                var goodsCanDeductMoneyDic = inputDto.Details.Where(p =>
                        !(p.GoodsType == (int)EnumString.EnumGoodsType.储值卡))
                    .ToDictionary(p => $"{p.GID + "|" + p.GoodsID}", p => p.TotalMoney - p.DiscountAmount);
                // Built after goodsConpon is complete, so each line's ConponIds lists every 储值卡
                // coupon that applies to its goods.
                var calculateOrderDetailConponDataDto = inputDto.Details.Where(p =>
                        p.GoodsType != (int)EnumString.EnumGoodsType.储值卡).Select(p =>
                        new CalculateOrderDetailConponDataDto()
                        {
                            GID = p.GID,
                            GoodsID = p.GoodsID,
                            GoodsCode = p.GoodsCode,
                            GoodsName = p.GoodsName,
                            GoodsType = p.GoodsType,
                            DiscountMoney = p.TotalMoney - p.DiscountAmount,
                            ConponIds = goodsConpon.Keys.Contains(p.GoodsID) ? goodsConpon[p.GoodsID] : new List<string>()
                        })
                    .ToList();
                if (conpons.Any(p => p.Category == (int)EnumString.EnumConponCategory.电子折扣券))
                {
                    // Single expects exactly one 电子折扣券 definition among the loaded coupons.
                    var discountConpon = conpons.Single(p => p.Category == (int)EnumString.EnumConponCategory.电子折扣券);
                    foreach (var item in goodsCanDeductMoneyDic.Keys.ToList())
                    {
                        string[] ids = item.Split('|');
                        if (discountConpon.LimitGoodsWay == (int)EnumString.EnumLimitGoodsWay.全部商品 ||
                            (discountConpon.LimitGoodsWay == (int)EnumString.EnumLimitGoodsWay.指定商品 &&
                             discountConpon.LimitGoods.Split(',').Contains(ids[1])) || (discountConpon.LimitGoodsWay ==
                                                                                        (int)EnumString.EnumLimitGoodsWay
                                                                                            .指定商品不允许使用 &&
                                                                                        !discountConpon.LimitGoods
                                                                                            .Split(',')
                                                                                            .Contains(ids[1])))
                        {
                            //计算每一张电子折扣券的优惠金额
                            foreach (var conponSendLog in
                                     conponSendLogs.Where(o => o.ConponID == discountConpon.Id))
                            {
                                // Each matching send log multiplies the line's open amount by its
                                // Quota, and the reduction is credited to that log. For example,
                                // 100 with a Quota of 0.8 becomes 80, and the log is credited 20.
                                var discountAmount = goodsCanDeductMoneyDic[item];
                                //计算商品可抵扣金额
                                goodsCanDeductMoneyDic[item] = (goodsCanDeductMoneyDic[item] * conponSendLog.Quota)
                                    .Precision(0);
                                //计算电子折扣券减免金额
                                dicConponDiscountMoney[conponSendLog.Id] +=
                                    discountAmount - goodsCanDeductMoneyDic[item];
                            }
                        }
                    }
                }

                if (conpons.Any(p => p.Category == (int)EnumString.EnumConponCategory.储值卡))
                {
                    // Loads each line's open amount from goodsCanDeductMoneyDic, which already
                    // reflects any discount coupon, and clamps negative values to 0.
                    calculateOrderDetailConponDataDto.ForEach(p =>
                    {
                        if (goodsCanDeductMoneyDic[p.GID + "|" + p.GoodsID] < 0)
                        {
                            p.DiscountMoney = 0;
                        }
                        else
                        {
                            p.DiscountMoney = goodsCanDeductMoneyDic[p.GID + "|" + p.GoodsID];
                        }
                    });
                    // Caches the ConponInfo found for each ConponID so later send logs of the same
                    // coupon reuse it instead of searching conpons again.
                    var dicDeductionCardLogAmount = new Dictionary<string, ConponInfo>();
                    //计算储值卡抵扣
                    var deductionConponIds = conpons.Where(p => p.Category == (int)EnumString.EnumConponCategory.储值卡)
                        .Select(p => p.Id).ToList();
                    // Send logs are used in order of earliest EndTime, so coupons that expire
                    // sooner are drawn down first.
                    foreach (var sendLog in conponSendLogs.Where(p => deductionConponIds.Contains(p.ConponID)).OrderBy(p => p.EndTime))
                    {
                        var couponAmount = calculateOrderDetailConponDataDto
                            .Where(p => p.ConponIds.Contains(sendLog.ConponID)).Sum(p => p.DiscountMoney);
                        // Skips the log when every line it applies to has already been fully
                        // deducted.
                        if (couponAmount <= 0)
                        {
                            continue;
                        }

                        ConponInfo conponInfo;
                        if (dicDeductionCardLogAmount.Keys.Contains(sendLog.ConponID))
                        {
                            conponInfo = dicDeductionCardLogAmount[sendLog.ConponID];
                        }
                        else
                        {
                            conponInfo = conpons.FirstOrDefault(p => p.Id == sendLog.ConponID);
                        }

                        // When the balance exceeds what the eligible lines still owe, the log
                        // takes all of it. Each eligible line drops to 0, and the balance (kept on
                        // the in-memory sendLog) shrinks by that total.
                        if (sendLog.Quota > couponAmount)
                        {
                            sendLog.Quota = sendLog.Quota - couponAmount;
                            calculateOrderDetailConponDataDto.ForEach(p =>
                            {
                                if (p.ConponIds.Contains(sendLog.ConponID))
                                {
                                    dicConponDiscountMoney[sendLog.Id] += p.DiscountMoney;
                                    p.DiscountMoney = 0;
                                    goodsCanDeductMoneyDic[p.GID + "|" + p.GoodsID] = p.DiscountMoney;
                                }
                            });
                        }
                        else
                        {
                            // Otherwise the balance is spread in rounds. Each round takes Quota
                            // divided by the number of eligible lines still above 0, passed
                            // through MulOneHundred and DivOneHundred. A line smaller than its
                            // share gives up its whole amount.
                            do
                            {
                                // Example: a Quota of 90 over lines of 50, 20 and 40 gives a share
                                // of 30. The lines become 20, 0 and 10 and the Quota becomes 10.
                                // The next share is 10 / 2 = 5, so the lines end at 15, 0 and 5
                                // with the Quota at 0.
                                var pjz = (sendLog.Quota / calculateOrderDetailConponDataDto.Where(p =>
                                    p.ConponIds.Contains(sendLog.ConponID) && p.DiscountMoney > 0).Count()).MulOneHundred()
                                    .DivOneHundred();
                                calculateOrderDetailConponDataDto.ForEach(p =>
                                {
                                    if (p.ConponIds.Contains(sendLog.ConponID) && p.DiscountMoney > 0 && sendLog.Quota > 0)
                                    {
                                        // A share larger than the remaining Quota, or a share of
                                        // 0, is replaced by the Quota, so the final line takes
                                        // exactly what is left.
                                        if (pjz > sendLog.Quota || pjz == 0)
                                        {
                                            pjz = sendLog.Quota;
                                        }

                                        if (p.DiscountMoney < pjz)
                                        {
                                            sendLog.Quota = sendLog.Quota - p.DiscountMoney;
                                            dicConponDiscountMoney[sendLog.Id] += p.DiscountMoney;
                                            p.DiscountMoney = 0;
                                            goodsCanDeductMoneyDic[p.GID + "|" + p.GoodsID] = p.DiscountMoney;
                                        }
                                        else
                                        {
                                            dicConponDiscountMoney[sendLog.Id] += pjz;
                                            p.DiscountMoney -= pjz;
                                            goodsCanDeductMoneyDic[p.GID + "|" + p.GoodsID] = p.DiscountMoney;
                                            sendLog.Quota -= pjz;
                                        }
                                    }
                                });
                            } while (sendLog.Quota > 0);
                        }

                        if (dicDeductionCardLogAmount.Keys.Contains(sendLog.ConponID))
                        {
                            dicDeductionCardLogAmount[sendLog.ConponID] = conponInfo;
                        }
                        else
                        {
                            dicDeductionCardLogAmount.Add(sendLog.ConponID, conponInfo);
                        }
                    }
                }

                // A line's CouponAmount is its net amount minus what is still open. For example,
                // TotalMoney 100 and DiscountAmount 10 with 30 still open gives 60.
                inputDto.Details.ForEach(p =>
                {
                    if (p.GoodsType != (int)EnumString.EnumGoodsType.储值卡)
                    {
                        if (goodsCanDeductMoneyDic.Keys.Contains(p.GID + "|" + p.GoodsID))
                        {
                            p.CouponAmount = p.TotalMoney - p.DiscountAmount -
                                             goodsCanDeductMoneyDic[p.GID + "|" + p.GoodsID];
                        }
                    }
                });
            }
            else
            {
                // Without detail lines, the coupons are applied in request order against the
                // single order-level balance in discountMoney.
                var dicDeductionCardLogAmount = new Dictionary<string, ConponInfo>();
                foreach (var item in inputDto.Conpons)
                {
                    // Each send log is read again from the repository with the member, company and
                    // transfer filters. The frozen, used and date checks are not repeated here.
                    var sendLog =
                        (_ConponSendLogRepository.Single(p =>
                            p.Id == item.ConponSendId && (p.MemID == inputDto.Order.MemID || p.MemID == "0") &&
                            p.CompID == _WorkContext.CompID && p.IsTransferred == 0, false));

                    ConponInfo conponInfo;
                    if (dicDeductionCardLogAmount.Keys.Contains(sendLog.ConponID))
                    {
                        conponInfo = dicDeductionCardLogAmount[sendLog.ConponID];
                    }
                    else
                    {
                        conponInfo = conpons.FirstOrDefault(p => p.Id == sendLog.ConponID);
                    }

                    if (conponInfo.Category == (int)EnumString.EnumConponCategory.电子折扣券)
                    {
                        var oldDiscountMoney = discountMoney;
                        // A discount coupon scales the balance by its Quota, and the difference is
                        // credited to it. For example, 192.5 with a Quota of 0.8 gives 154 and a
                        // credit of 38.5.
                        discountMoney = (discountMoney * sendLog.Quota).Precision(0);
                        dicConponDiscountMoney[item.ConponSendId] += oldDiscountMoney - discountMoney;
                    }

                    if (conponInfo.Category == (int)EnumString.EnumConponCategory.储值卡)
                    {
                        // A 储值卡 coupon takes the smaller of its Quota and the remaining balance.
                        // With a balance of 192.5, a Quota of 100 takes 100 and leaves 92.5, and a
                        // next Quota of 150 then takes 92.5.
                        if (sendLog.Quota > discountMoney)
                        {
                            dicConponDiscountMoney[item.ConponSendId] += discountMoney;
                            discountMoney = 0;
                        }
                        else
                        {
                            dicConponDiscountMoney[item.ConponSendId] += sendLog.Quota;
                            discountMoney -= sendLog.Quota;
                        }
                    }

                    if (dicDeductionCardLogAmount.Keys.Contains(sendLog.ConponID))
                    {
                        dicDeductionCardLogAmount[sendLog.ConponID] = conponInfo;
                    }
                    else
                    {
                        dicDeductionCardLogAmount.Add(sendLog.ConponID, conponInfo);
                    }
                }
            }

            // Copies each coupon's total from dicConponDiscountMoney onto the matching request
            // coupon.
            inputDto.Conpons.ForEach(p =>
            {
                if (dicConponDiscountMoney.Keys.Contains(p.ConponSendId))
                {
                    p.CouponAmount = dicConponDiscountMoney[p.ConponSendId];
                }
            });

            // The order's CouponAmount is the sum over all coupons.
            inputDto.Order.CouponAmount = inputDto.Conpons.Sum(p => p.CouponAmount);

            // Success returns code "000000" with the modified input DTO as data.
            return new ToResultJson(1, "000000") { data = inputDto };
        }

    }
}
