/*
 * Consumption requests run one at a time per member. For a real member card, the code spins on a
 * cache set-if-absent key built from the company code and member id. It runs the requested action
 * while it holds that key, then deletes the key. Missing cards, and cards whose CardID is "0000",
 * skip the lock and run under the guest card's Id. ConsumeMethod sends each action string to an
 * order service, and some cases first turn the dynamic input into a typed DTO. Count-card ids
 * gathered during goods consumption are returned in extend; on failure their cache entries are
 * released before the exception is rethrown.
 */
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Log4Net;

namespace Luck.Garvetra.Application
{
    public class MemberConsumeLimitService : ServiceBase
    {
        public MemberConsumeLimitService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
        }
        /// <summary>
        /// 会员消费限制
        /// </summary>
        /// <param name="memId"></param>
        /// <param name="dto"></param>
        /// <param name="actionStr"></param>
        /// <returns></returns>
        public ToResultJson MemberConsumeLimit(string memId, dynamic dto, string actionStr)
        {
            // This list is filled by reference inside ConsumeMethod. It is declared outside the
            // try so the catch block can release every entry recorded before a failure.
            List<string> cardUserIds = new List<string>();
            // This is true only between taking the member key and deleting it after a normal
            // return from ConsumeMethod.
            bool keyTaken = false;
            try
            {
                ToResultJson result = new ToResultJson();

                MemCard memCard = null;
                if (!string.IsNullOrWhiteSpace(memId))
                {
                    memCard = new MemCardService(_WorkContext).GetByID(memId);
                    // A card with CardID "0000" is treated the same as a missing card and goes
                    // down the guest path.
                    if (memCard == null || memCard.CardID == "0000")
                    {
                        memCard = null;
                    }
                }
                if (memCard == null)
                {
                    // The guest path takes no member key, so guest consumptions are not serialized
                    // against each other.
                    var defaultMemCard = new MemCardService(_WorkContext).GetGuest();//默认会员卡
                    result = ConsumeMethod(dto, actionStr, defaultMemCard.Id, ref cardUserIds);
                }
                else
                {
                    // This marks when waiting started, and it is reset after each forced deletion
                    // of the key.
                    DateTime start = DateTime.Now;
                    var isFilter = true;
                    while (isFilter)
                    {
                        // StringNX returns true only when this call set the key. If it returns
                        // false, the loop retries at once with no delay.
                        var b = LuckCache.CacheInstance.StringNX($"MemberConsumeLimit:{_WorkContext.CompCode}:{memId}", memId);
                        if (b)
                        {
                            keyTaken = true;
                            result = ConsumeMethod(dto, actionStr, memCard.Id, ref cardUserIds);
                            // This deletion is not in a finally block. If ConsumeMethod throws,
                            // keyTaken stays true and the catch block deletes the key instead.
                            LuckCache.CacheInstance.DeleteStringNX($"MemberConsumeLimit:{_WorkContext.CompCode}:{memId}");
                            keyTaken = false;
                        }
                        else
                        {
                            // After 10 seconds of waiting, the key is deleted whoever holds it.
                            // For example, if a key has been held since t=0, a waiter at t=10.2
                            // deletes it and may take it on the next pass. The timer then
                            // restarts, so another forced deletion needs another 10 seconds.
                            if (DateTime.Now.Subtract(start).TotalSeconds >= 10)
                            {
                                LuckCache.CacheInstance.DeleteStringNX($"MemberConsumeLimit:{_WorkContext.CompCode}:{memId}");
                                start = DateTime.Now;
                            }
                        }
                        // The loop ends only after this call has taken the key and run the action.
                        isFilter = !b;
                    }
                }
                // The outer result is always code 1 with "000000". The action's own result,
                // whatever its outcome, is nested in data.
                return new ToResultJson(1, "000000")
                {
                    data = result,
                    extend = cardUserIds
                };
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"会员消费限制错误{_WorkContext.CompCode} {actionStr}", ex);
                if (cardUserIds.Any())
                {
                    foreach (var cardUserId in cardUserIds)
                    {
                        //会员卡使用释放
                        LuckCache.CacheInstance.StringDeleteNE($"MemberCountCardID:{_WorkContext.CompCode}:{cardUserId}");
                    }
                }
                // The member key is deleted only when this call took it and still holds it.
                if (keyTaken)
                {
                    LuckCache.CacheInstance.DeleteStringNX($"MemberConsumeLimit:{_WorkContext.CompCode}:{memId}");
                }
                // A bare throw rethrows the original exception with its stack trace.
                throw;
            }
        }
        /// <summary>
        /// 消费方法
        /// </summary>
        /// <param name="inputDto"></param>
        /// <param name="actionStr"></param>
        /// <returns></returns>
        ToResultJson ConsumeMethod(dynamic inputDto, string actionStr, string memId, ref List<string> countCardUseIds)
        {
            // An actionStr that matches no case returns this empty ToResultJson.
            var resultJson = new ToResultJson();
            switch (actionStr)
            {
                case "QuickConsume"://快捷消费
                    resultJson = new OrderLogService(_WorkContext).SaveQuickConsumeOrder(inputDto);
                    break;
                case "GoodsConsume"://商品消费
                    // Only this case and the restaurant case pass countCardUseIds, so they are the
                    // only sources of extend and of the catch-block releases.
                    resultJson = new OrderLogService(_WorkContext).SaveGoodsConsumeOrder(inputDto, ref countCardUseIds);
                    break;
                case "FixedConsume"://定次消费
                    resultJson = new OrderLogService(_WorkContext).SaveFixedConsumeOrder(inputDto);
                    break;
                case "OilsConsume"://充值消费
                    resultJson = new OilsOrderService(_WorkContext).SaveOilsConsumeOrder(inputDto);
                    break;
                case "OilsPayByPublic"://充值消费-公众号支付
                    // Here inputDto must hold JSON text. It is deserialized and then reserialized,
                    // so the service gets both the typed object and its JSON string.
                    var dtoString = JsonConvert.DeserializeObject<SelfOilsOrderDto>(inputDto);
                    var dtoStr = JsonConvert.SerializeObject(dtoString);
                    // memId here is the card entity Id chosen by the caller, which is the guest
                    // card's Id on the guest path.
                    resultJson = new OrderBusinessService(_WorkContext).OilsConsumeByJsPay(memId, dtoString, dtoStr);

                    break;
                case "RestaurantGoodsConsume"://餐厅商品消费
                    resultJson = new OrderLogService(_WorkContext).SaveRestaurantGoodsConsume(inputDto, ref countCardUseIds);
                    break;
                case "NewVenueConsume"://球厅消费
                    resultJson = new OrderLogService(_WorkContext).NewSaveVenueConsumeOrder(inputDto);
                    break;
                case "OpenInverseVenueConsume"://计时倒计时消费
                    resultJson = new OrderLogService(_WorkContext).OpenInverseVenueConsumeOrder(inputDto);
                    break;
                case "MpSelfPay"://公众号-自助付款
                    resultJson = new OrderLogService(_WorkContext).MPIndependentPayOrder(inputDto);
                    break;
                case "MpSelfPayByPublic"://公众号-自助付款
                    var dtoString2 = JsonConvert.DeserializeObject<MPIndependentPayPublicOrderDto>(inputDto);
                    var dtoStr2 = JsonConvert.SerializeObject(dtoString2);
                    resultJson = new OrderBusinessService(_WorkContext).SelfPayByJsPay(memId, dtoString2, dtoStr2);
                    break;

                case "OnlinePayTempOrder"://线上支付
                    var dtoO = JsonConvert.DeserializeObject<OnlinePayTempOrderDto>(inputDto);
                    var dtoStrO= JsonConvert.SerializeObject(dtoO);
                    resultJson = new OrderTempService(_WorkContext).OnlinePayCheckOrderTemp(dtoO, dtoStrO);

                    break;
                case "OnlinePrePayByBarcodePay"://线上扫码预支付
                    var dtoOP = JsonConvert.DeserializeObject<OnlinePayTempOrderDto>(inputDto);
                    // Unlike the other JSON cases, only the typed DTO is passed on, with no
                    // reserialized text.
                    resultJson = new OrderBusinessService(_WorkContext).OnlinePrePayByBarcodePay(dtoOP);

                    break;
            }
            return resultJson;
        }
    }
}
