/*
 * Looks up a gift card redemption by its code and, if it can be used now, returns the card's
 * details with its goods. Both overloads follow the same path. First they find the log row for the
 * code, then check its state and load the parent card. Next they check the card's time window and
 * reject numbers that fall in an active section, before building a MarketingGiftCardInfoDto. The
 * second overload also accepts state 7 and, when the sales setting asks for it, matches a card
 * number to the code. Every query is scoped to _WorkContext.CompID.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Linq;
using System.Collections.Generic;
using Luck.Garvetra.Domain;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Common.Core;

namespace Luck.Garvetra.Application
{
    public partial class MarketingGiftcardService : ServiceBase
    {
        /// <summary>
        /// Of these repositories, the two lookups below read only the gift card, gift card log and
        /// section repositories.
        /// </summary>
        private readonly IMarketingGiftcardRepository _MarketingGiftcardRepository;
        private readonly IMarketingGiftcardLogRepository _MarketingGiftcardLogRepository;
        private readonly IMoneyLogRepository _MoneyLogRepository;
        private readonly IMemberAccountRepository _MemberAccountRepository;
        protected readonly IMemCardRepository _MemCardRepository;
        private readonly ISMSMsgTemplateRepository _SMSMsgTemplateRepository;
        private readonly ISysConsumeConfigRepository _SysConsumeConfigRepository;
        private readonly IMarketingGiftcardSectionRepository _MarketingGiftcardSectionRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsStockRepository _GoodsStockRepository;
        private readonly IShopInfoRepository _ShopInfoRepository;
        private readonly IGoodsStockChangeLogRepository _GoodsStockChangeLogRepository;
        private readonly IMarketingGiftCardGiftRepository _MarketingGiftCardGiftRepository;

        private readonly IMarketingGiftCardLogDetailRepository _MarketingGiftCardLogDetailRepository;
        private readonly IMarketingGiftCardWriteOffLogRepository _MarketingGiftCardWriteOffLogRepository;
        private readonly IMarketingGiftCardWriteOffDetailRepository _MarketingGiftCardWriteOffDetailRepository;
        private readonly IMarketingGiftCardWriteOffFreightLogRepository _MarketingGiftCardWriteOffFreightLogRepository;
        private readonly IMarketingGiftCardExpressRepository _MarketingGiftCardExpressRepository;

        private GarvetraDapperHelper _GarvetraDapperHelper;
        private GarvetraDapperHelper _WriteGarvetraDapperHelper;

        /// <summary>
        /// 根据防伪码查询卡信息
        /// </summary>
        public ToResultJson FindGiftCardInfo(string GiftCardCode)
        {
            // Input is uppercased before the exact match, so a lowercase code finds the row only
            // if the stored code is uppercase.
            GiftCardCode = GiftCardCode.ToUpper();
            var logInfo = _MarketingGiftcardLogRepository
             .Single(p => p.CompID == _WorkContext.CompID && p.GiftCardCode == GiftCardCode, true);
            // A row with a blank Id is treated like no row at all.
            if (logInfo == null || string.IsNullOrWhiteSpace(logInfo.Id))
            {
                return new ToResultJson(0, "009905", "无效核销码");
            }
            // This overload accepts only state 0, while the two-argument overload also lets state
            // 7 through.
            if (logInfo.GiftCardState != 0)
            {
                return new ToResultJson(0, "009905", "该核销码已被核销或已作废");
            }

            // The parent card must belong to the same company, be undeleted and have GiftCardState
            // 1, or the code is reported as invalid.
            var cardInfo = _MarketingGiftcardRepository
            .Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.GiftCardState == 1 && p.Id == logInfo.GiftCardID, true);
            if (cardInfo == null || string.IsNullOrWhiteSpace(cardInfo.Id))
            {
                return new ToResultJson(0, "009905", "无效核销码");
            }

            // Both limits are inclusive: the card passes when StartTime <= now <= EndTime, with
            // all three in the same long form from ToLongValue.
            long date = DateTime.Now.ToLongValue();
            if (cardInfo.StartTime > date)
            {
                return new ToResultJson(0, "009905", "核销码未到活动时间");
            }

            if (cardInfo.EndTime < date)
            {
                return new ToResultJson(0, "009905", "核销码已过期");
            }
            // All active sections of this card are loaded and then scanned in memory for one that
            // covers this log's number.
            var cardSecInfo = _MarketingGiftcardSectionRepository
                .Get(x => x.CompID == _WorkContext.CompID
                && x.GiftCardID == cardInfo.Id && x.State == 1, null, true);
            if (cardSecInfo != null && cardSecInfo.Count > 0)
            {
                foreach (var item in cardSecInfo)
                {
                    // Both ends of the range count: with StartNum 100 and EndNum 200, GiftNo 100,
                    // 150 or 200 is rejected, while 201 passes.
                    if (item.StartNum <= logInfo.GiftNo && logInfo.GiftNo <= item.EndNum)
                    {
                        return new ToResultJson(0, "009905", "核销码未启用");
                    }
                }
            }

            // The card-level fields come from the card, while GiftCardLogID and GiftCardCode come
            // from the log row.
            MarketingGiftCardInfoDto model = new MarketingGiftCardInfoDto();
            model.GiftCardID = cardInfo.Id;
            model.GiftCardLogID = logInfo.Id;
            model.GiftCardName = cardInfo.GiftCardName;
            model.GiftCardType = cardInfo.GiftCardType;
            model.GiftCardAmount = cardInfo.GiftCardAmount;
            model.GiftCardRemark = cardInfo.GiftCardRemark;
            model.GiftCardCode = logInfo.GiftCardCode;
            model.Images = cardInfo.Images;
            model.ShopIds = cardInfo.ShopIds;
            model.GoodsIds = cardInfo.GoodsIds;
            model.GetQuanity = cardInfo.GetQuanity;
            model.IsSankeGet = cardInfo.IsSankeGet;
            model.DeliveryMethod = cardInfo.DeliveryMethod;
            List<MarketingGiftCardInfoGoodsInfosDto> list = new List<MarketingGiftCardInfoGoodsInfosDto>();
            if (!string.IsNullOrWhiteSpace(cardInfo.GoodsIds))
            {
                // GoodsIds is parsed into entries that carry a GoodsId and a Quanity. Each goods
                // item is then fetched one at a time, so the number of lookups grows with the
                // list.
                var goodList = cardInfo.GoodsIds.ToList<MarketingGiftCardInfoGoodsInfoDto>();
                if (goodList != null && goodList.Any())
                {
                    foreach (var goodids in goodList)
                    {
                        var goodInfo = new GoodsInfoService(_WorkContext).GetByID(goodids.GoodsId, false);
                        // Goods that cannot be found are skipped without an error, so GoodsInfos
                        // can be shorter than the GoodsIds list.
                        if (goodInfo != null)
                        {
                            list.Add(new MarketingGiftCardInfoGoodsInfosDto()
                            {
                                GoodsId = goodInfo.Id,
                                GoodsName = goodInfo.GoodsName,
                                Quanity = goodids.Quanity,
                                GoodsImage = goodInfo.Images,
                                GoodsDesc = goodInfo.Remark,
                                GoodsPrice = goodInfo.Price
                            });
                        }
                    }
                }
            }
            model.GoodsInfos = list;
            // The image domain is read from app settings and falls back to an empty string when
            // the setting is absent.
            model.ImageDomain = Configs.AppSettingsValue("ImageDomain", "");
            return new ToResultJson()
            {
                status = 1,
                code = "000000",
                data = model
            };
        }

        /// <summary>
        /// Same lookup as the one-argument overload, with two changes: a log in state 7 also counts
        /// as usable, and in online sale mode 1 the caller's card number must match the code.
        /// </summary>
        public ToResultJson FindGiftCardInfo(string GiftCardCode, string GiftNo)
        {
            GiftCardCode = GiftCardCode.ToUpper();
            var logInfo = _MarketingGiftcardLogRepository
             .Single(p => p.CompID == _WorkContext.CompID && p.GiftCardCode == GiftCardCode, true);
            if (logInfo == null || string.IsNullOrWhiteSpace(logInfo.Id))
            {
                return new ToResultJson(0, "009905", "无效核销码");
            }
            // Only states 0 and 7 get past this point; any other state is rejected.
            if (logInfo.GiftCardState != 0 && logInfo.GiftCardState != 7)
            {
                return new ToResultJson(0, "009905", "该核销码已被核销或已作废");
            }

            //查询线上礼品卡销售设置
            var setModel = new MarketingGiftcardSettingService(_WorkContext).GetOneModel();
            // The card number check runs only when OnlineSaleModel is 1; in any other mode GiftNo
            // is ignored.
            if (setModel.OnlineSaleModel == 1)
            {
                // When the log has no GiftNoNew, it is filled from the numeric GiftNo and the
                // caller's GiftNo is overwritten with it. The match below then always passes: with
                // a stored GiftNo of 42, any passed value becomes "42".
                if (string.IsNullOrWhiteSpace(logInfo.GiftNoNew))
                {
                    logInfo.GiftNoNew = logInfo.GiftNo.ToString();
                    GiftNo = logInfo.GiftNoNew;
                }
                // An empty card number is rejected only when GiftNoNew was already set, because
                // the branch above replaces GiftNo otherwise.
                if (string.IsNullOrWhiteSpace(GiftNo))
                {
                    return new ToResultJson(0, "009901", "卡号不能为空");
                }
                // The match is an exact, case-sensitive string comparison against GiftNoNew.
                if (logInfo.GiftNoNew != GiftNo)
                {
                    return new ToResultJson(0, "009901", "卡号和核销码不对应");
                }
            }
            

            var cardInfo = _MarketingGiftcardRepository
            .Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.GiftCardState == 1 && p.Id == logInfo.GiftCardID, true);
            if (cardInfo == null || string.IsNullOrWhiteSpace(cardInfo.Id))
            {
                return new ToResultJson(0, "009905", "无效核销码");
            }

            long date = DateTime.Now.ToLongValue();
            if (cardInfo.StartTime > date)
            {
                return new ToResultJson(0, "009905", "核销码未到活动时间");
            }

            if (cardInfo.EndTime < date)
            {
                return new ToResultJson(0, "009905", "核销码已过期");
            }
            // Unlike the first overload, the range test here is part of the query and only checks
            // whether a match exists. The bounds are still inclusive and only sections in State 1
            // count.
            var cardSecInfo = _MarketingGiftcardSectionRepository
                .Contains(x => x.CompID == _WorkContext.CompID
                && x.GiftCardID == cardInfo.Id && x.State == 1
                && x.StartNum <= logInfo.GiftNo && logInfo.GiftNo <= x.EndNum);
            // A covering section returns code 140409 with no message text.
            if (cardSecInfo)
            {
                return new ToResultJson(0, "140409");
            }

            // From here on, the DTO and goods list are built exactly as in the one-argument
            // overload, including skipping goods that cannot be found.
            MarketingGiftCardInfoDto model = new MarketingGiftCardInfoDto();
            model.GiftCardID = cardInfo.Id;
            model.GiftCardLogID = logInfo.Id;
            model.GiftCardName = cardInfo.GiftCardName;
            model.GiftCardType = cardInfo.GiftCardType;
            model.GiftCardAmount = cardInfo.GiftCardAmount;
            model.GiftCardRemark = cardInfo.GiftCardRemark;
            model.GiftCardCode = logInfo.GiftCardCode;
            model.Images = cardInfo.Images;
            model.ShopIds = cardInfo.ShopIds;
            model.GoodsIds = cardInfo.GoodsIds;
            model.GetQuanity = cardInfo.GetQuanity;
            model.IsSankeGet = cardInfo.IsSankeGet;
            model.DeliveryMethod = cardInfo.DeliveryMethod;
            List<MarketingGiftCardInfoGoodsInfosDto> list = new List<MarketingGiftCardInfoGoodsInfosDto>();
            if (!string.IsNullOrWhiteSpace(cardInfo.GoodsIds))
            {
                var goodList = cardInfo.GoodsIds.ToList<MarketingGiftCardInfoGoodsInfoDto>();
                if (goodList != null && goodList.Any())
                {
                    foreach (var goodids in goodList)
                    {
                        var goodInfo = new GoodsInfoService(_WorkContext).GetByID(goodids.GoodsId, false);
                        if (goodInfo != null)
                        {
                            list.Add(new MarketingGiftCardInfoGoodsInfosDto()
                            {
                                GoodsId = goodInfo.Id,
                                GoodsName = goodInfo.GoodsName,
                                Quanity = goodids.Quanity,
                                GoodsImage = goodInfo.Images,
                                GoodsDesc = goodInfo.Remark,
                                GoodsPrice = goodInfo.Price
                            });
                        }
                    }
                }
            }
            model.GoodsInfos = list;
            model.ImageDomain = Configs.AppSettingsValue("ImageDomain", "");
            return new ToResultJson()
            {
                status = 1,
                code = "000000",
                data = model
            };
        }
    }
}
