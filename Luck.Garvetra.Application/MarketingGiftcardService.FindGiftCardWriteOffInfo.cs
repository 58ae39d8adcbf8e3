/*
 * Looks up a gift card redemption record and its parent gift card for the current company, checks
 * them, and returns a DTO that describes the card, its gift lines and its past write-offs. Type 2
 * (scan) finds the record by code and runs every check: record state, card number when the setting
 * issues number and code together, card state, activity window, disabled number sections, member
 * status and level, guest access, and the wait between batch extractions. Type 1, and any other
 * value, finds the record by Id and skips those checks. Both paths then fill the same DTO, and
 * only type 1 adds the write-off history.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class MarketingGiftcardService : ServiceBase
    {
        #region 营销 礼品卡 订单核销
        /// <summary>
        /// 查询礼品卡核销码信息
        /// </summary>
        /// <param name="gclId">礼品卡核销码兑换流水ID/礼品卡核销码</param>
        /// <param name="type">1主动兑换核销  2被动扫码核销</param>
        /// <param name="giftNo">礼品卡生成的卡号，被动扫码核销时需要</param>
        /// <param name="memId">要兑换的会员ID，被动扫码核销时需要</param>
        public ToResultJson FindGiftCardWriteOffInfo(string gclId, int type, string giftNo = "", string memId = "")
        {
            // Both branches below either set this record or return, because everything after them
            // reads gclinfo.
            MarketingGiftcardLog gclinfo = null;
            if (type == 2)
            {
                // For scanning, gclId is matched against GiftCardCode, not Id, so the same
                // parameter carries a code here and a record Id in the else branch.
                gclinfo = _MarketingGiftcardLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.GiftCardCode == gclId, true);
                // A record with a blank Id is treated the same as no record.
                if (gclinfo == null || string.IsNullOrWhiteSpace(gclinfo.Id))
                {
                    return new ToResultJson(0, "140401", "无效核销码");
                }
                if (gclinfo.GiftCardState == 3)   //3：已作废 
                {
                    return new ToResultJson(0, "140402", "该核销码已作废");
                }
                // Only records whose state is not 1 through 6 (for example 0) get past these three
                // checks and reach the card checks.
                if (gclinfo.GiftCardState == 1 || gclinfo.GiftCardState == 2 || gclinfo.GiftCardState == 6)   //1：已生成核销码2：已转增核销码6：已导出核销码
                {
                    return new ToResultJson(0, "140402", "该核销码已被核销");
                }
                if (gclinfo.GiftCardState == 4 || gclinfo.GiftCardState == 5)  //4:已分销  5已配送
                {
                    return new ToResultJson(0, "140402", "该核销码未启用");
                }
                // The settings are loaded on each call, and the card-number match runs only when
                // OnlineSaleModel is 1.
                if (new MarketingGiftcardSettingService(_WorkContext).GetOneModel().OnlineSaleModel == 1)  //1：卡号核销码一起发放时
                {
                    // When the record has no GiftNoNew, the numeric GiftNo is used instead and
                    // also copied into giftNo, so both checks below pass; for example, GiftNo 1005
                    // gives "1005" on both sides. The entity changes only in memory, and this
                    // method does not save it.
                    if (string.IsNullOrWhiteSpace(gclinfo.GiftNoNew))
                    {
                        gclinfo.GiftNoNew = gclinfo.GiftNo.ToString();
                        giftNo = gclinfo.GiftNoNew;
                    }
                    // An empty giftNo gets here only when GiftNoNew was already set and the caller
                    // sent no card number.
                    if (string.IsNullOrWhiteSpace(giftNo))
                    {
                        return new ToResultJson(0, "009904", "卡号不能为空");
                    }
                    // The C# string != operator compares ordinally, so letter case and leading
                    // zeros must match exactly.
                    if (gclinfo.GiftNoNew != giftNo)
                    {
                        return new ToResultJson(0, "009904", "卡号和核销码不对应");
                    }
                }
            }
            else
            {
                // Here gclId is the record Id, and the record's state is not checked on this path.
                gclinfo = _MarketingGiftcardLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == gclId, true);
                if (gclinfo == null || string.IsNullOrWhiteSpace(gclinfo.Id))
                {
                    return new ToResultJson(0, "009905", "礼品卡核销码信息不存在");
                }
            }

            // The parent card must be in the same company and not deleted (IsDelete 0); a missing
            // card returns the same 140401 as an unknown code.
            MarketingGiftcard gcinfo = _MarketingGiftcardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == gclinfo.GiftCardID, true);
            if (gcinfo == null || string.IsNullOrWhiteSpace(gcinfo.Id))
            {
                return new ToResultJson(0, "140401", "无效核销码");
            }

            if (type == 2)
            {
                // These states belong to the card activity itself, not to the redemption record
                // checked above.
                if (gcinfo.GiftCardState == 0)   //0已结束
                {
                    return new ToResultJson(0, "140403");
                }
                else if (gcinfo.GiftCardState == 2)   //2已停用
                {
                    return new ToResultJson(0, "140404");
                }

                // StartTime and EndTime are compared with the ToLongValue encoding of now, so they
                // must be stored the same way. Equal values pass, so both ends of the window are
                // inclusive.
                long dates = DateTime.Now.ToLongValue();
                if (gcinfo.StartTime > dates)
                {
                    return new ToResultJson(0, "009905", "核销码未到活动时间");
                }
                else if (gcinfo.EndTime < dates)
                {
                    return new ToResultJson(0, "009905", "核销码已过期");
                }
                // Rejects the code when GiftNo lies inside any State 1 section of this card, with
                // both bounds inclusive; for example, a section from 100 to 199 blocks GiftNo 100
                // and GiftNo 199.
                if (_MarketingGiftcardSectionRepository.Contains(x => x.CompID == _WorkContext.CompID && x.GiftCardID == gcinfo.Id && x.State == 1 && x.StartNum <= gclinfo.GiftNo && gclinfo.GiftNo <= x.EndNum))
                {
                    return new ToResultJson(0, "140409");
                }

                // These start as empty objects so later code never reads null; they are replaced
                // only when memId is given.
                MemCard memcard = new MemCard();
                MemberAccount mainaccount = new MemberAccount();
                if (!string.IsNullOrWhiteSpace(memId))
                {
                    // The member must exist and have State 0; otherwise one of the errors below is
                    // returned.
                    memcard = new MemCardService(_WorkContext).GetByID(memId);
                    if (memcard == null || string.IsNullOrWhiteSpace(memcard.Id))
                    {
                        return new ToResultJson(0, "009905", "会员信息不存在");
                    }
                    else if (memcard.State != 0)
                    {
                        return new ToResultJson(0, "100005");
                    }

                    // Type 1 cards, whose history text below is an amount of stored value, also
                    // need the member to have an account.
                    if (gcinfo.GiftCardType == 1)
                    {
                        mainaccount = new MemberAccountService(_WorkContext).GetByMemID(memcard.Id);
                        if (mainaccount == null || string.IsNullOrWhiteSpace(mainaccount.Id))
                        {
                            return new ToResultJson(0, "009905", "会员账户信息不存在");
                        }
                    }

                    // With ActivationLimit 1, the member's LevelID must equal one whole entry of
                    // the comma-separated MemLevelIDs; "A,B" admits level "B" but not "A,B".
                    if (gcinfo.ActivationLimit == 1 && !gcinfo.MemLevelIDs.Split(',').ToList().Contains(memcard.LevelID))
                    {
                        return new ToResultJson(0, "140407");
                    }
                }
                else
                {
                    // With no memId, the guest card from GetGuest is used, so the check below then
                    // applies to it.
                    memcard = new MemCardService(_WorkContext).GetGuest();
                }
                // When IsSankeGet is 0, any card whose CardID is "0000" is refused.
                if (gcinfo.IsSankeGet == 0 && memcard.CardID == "0000")
                {
                    return new ToResultJson(0, "140408");
                }

                // The wait check runs only when earlier write-offs exist for this record and
                // BatchExtractIntervalDays is above 0.
                List<MarketingGiftCardWriteOffLog> logList = _MarketingGiftCardWriteOffLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == gcinfo.Id && p.GiftCardLogID == gclinfo.Id);
                if (logList != null && logList.Any() && gcinfo.BatchExtractIntervalDays > 0)
                {
                    // The latest CreateTime plus the interval, cut to its date, is the first
                    // allowed day. For example, last use on day 10 at 18:00 with an interval of 3
                    // gives day 13, so the check refuses on day 12 and allows on day 13.
                    DateTime nextime = Convert.ToDateTime(logList.OrderByDescending(p => p.CreateTime).FirstOrDefault().CreateTime.ToDateTimeStrByLong());
                    nextime = nextime.AddDays(gcinfo.BatchExtractIntervalDays);
                    DateTime nextdate = nextime.Date;
                    long nextDateLong = nextdate.ToLongValue();
                    if (nextDateLong > DateTime.Now.Date.ToLongValue())
                    {
                        return new ToResultJson(0, "140413", string.Format("请{0}后再次进行兑换核销", nextdate.ToString("yyyy-MM-dd")));
                    }
                }
            }

            // From here both types fill the same DTO from the card and the record.
            GiftCardWriteOffInfoOutDto data = new GiftCardWriteOffInfoOutDto();
            data.GiftCardID = gcinfo.Id;
            data.GiftCardLogID = gclinfo.Id;
            data.GiftCardState = gcinfo.GiftCardState;
            data.GiftCardType = gcinfo.GiftCardType;
            data.GiftCardCode = gclinfo.GiftCardCode;
            data.GiftCardName = gcinfo.GiftCardName;
            data.GiftCardAmount = gcinfo.GiftCardAmount;
            data.GetQuanity = gcinfo.GetQuanity;
            data.IsSankeGet = gcinfo.IsSankeGet;
            data.DeliveryMethod = gcinfo.DeliveryMethod;
            data.ExtractType = gcinfo.ExtractType;

            data.ExtractBatchNum = gcinfo.ExtractBatchNum;
            data.OnceExtractGoodsNum = gcinfo.OnceExtractGoodsNum;
            data.BatchExtractIntervalDays = gcinfo.BatchExtractIntervalDays;
            data.Images = gcinfo.Images;
            data.GiftCardRemark = gcinfo.GiftCardRemark;
            data.GiftList = new List<GiftCardWriteOffGiftInfoOutDto>();
            data.GiftLogList = new List<GiftCardWriteOffLogDetailOutDto>();
            data.ActivationNum = gcinfo.ActivationNum;
            // Defaults to 1 and is recomputed only when ExtractType is 1.
            data.LeftoverExtractBatchNum = 1;
            if (gcinfo.ExtractType == 1)
            {
                if (gcinfo.ExtractBatchNum > 0)
                {
                    // Repeats the write-off query from the type 2 branch, because that list exists
                    // only inside it.
                    var logs = _MarketingGiftCardWriteOffLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.GiftCardID == gcinfo.Id && p.GiftCardLogID == gclinfo.Id);
                    if (logs != null && logs.Any())
                    {
                        // Remaining batches are ExtractBatchNum minus the write-offs for this
                        // record; for example, 5 batches with 2 logs leaves 3.
                        data.LeftoverExtractBatchNum = gcinfo.ExtractBatchNum - logs.Count();
                    }
                    else
                    {
                        data.LeftoverExtractBatchNum = gcinfo.ExtractBatchNum;
                    }
                }
                else
                {
                    // When ExtractBatchNum is 0 or less, it is copied as it is.
                    data.LeftoverExtractBatchNum = gcinfo.ExtractBatchNum;
                }

            }
            // Gift lines are built only for type 2 cards whose GoodsIds is not blank. The record's
            // own detail rows come first, because they carry quantities already written off;
            // otherwise the card's gift list is used.
            if (gcinfo.GiftCardType == 2 && !string.IsNullOrWhiteSpace(gcinfo.GoodsIds))
            {
                if (_MarketingGiftCardLogDetailRepository.Contains(p => p.CompID == _WorkContext.CompID && p.GiftCardID == gcinfo.Id && p.GiftCardLogID == gclinfo.Id))
                {
                    List<MarketingGiftCardLogDetail> lddetaillist = _MarketingGiftCardLogDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == gcinfo.Id && p.GiftCardLogID == gclinfo.Id);
                    var gids = lddetaillist.Select(p => p.GoodsID).ToList();
                    // Goods info and stock are loaded once for all lines and then matched in
                    // memory. Stock covers only GoodsType 1 items at the current shop
                    // (_WorkContext.ShopID).
                    var goodsinfo = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && gids.Contains(p.Id));
                    List<string> goodids = lddetaillist.Where(p => p.GoodsType == 1).Select(p => p.GoodsID).ToList();
                    var goodsstock = _GoodsStockRepository.Get(m => m.CompID == _WorkContext.CompID && m.ShopID == _WorkContext.ShopID && goodids.Contains(m.GoodsID));
                    foreach (MarketingGiftCardLogDetail detail in lddetaillist)
                    {
                        GiftCardWriteOffGiftInfoOutDto subdata = new GiftCardWriteOffGiftInfoOutDto();
                        subdata.GoodsID = detail.GoodsID;
                        // Spaces are removed from the name only in this branch; the gift-list
                        // branch keeps the name as stored.
                        subdata.GoodsName = detail.GoodsName.Replace(" ", "");
                        subdata.GoodsCode = detail.GoodsCode;
                        subdata.GoodsType = detail.GoodsType;
                        subdata.Quanity = detail.Quanity;
                        subdata.WriteOffQty = detail.WriteOffQty;
                        subdata.IsWriteOff = detail.IsWriteOff;
                        subdata.Stock = 0;
                        // Stock is the sum of all stock rows for the goods at this shop. Lines
                        // with no row, including goods not of type 1, keep 0.
                        if (goodsstock.Any(p => p.GoodsID == detail.GoodsID))
                        {
                            subdata.Stock = goodsstock.Where(p => p.GoodsID == detail.GoodsID).Select(it => it.StockNum).DefaultIfEmpty(decimal.Zero).Sum();
                        }
                        // Image and description stay unset when no goods record matches.
                        if (goodsinfo.Any(p => p.Id == detail.GoodsID))
                        {
                            GoodsInfo goods = goodsinfo.FirstOrDefault(p => p.Id == detail.GoodsID);
                            subdata.GoodsImage = goods.Images;
                            subdata.GoodsDesc = goods.Remark;
                        }
                        data.GiftList.Add(subdata);
                    }
                }
                else
                {
                    // Used when this record has no detail rows yet, so WriteOffQty and IsWriteOff
                    // are set to 0 below.
                    var giftlist = _MarketingGiftCardGiftRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == gcinfo.Id);
                    if (giftlist != null && giftlist.Any())
                    {
                        var gids = giftlist.Select(p => p.GoodsID).ToList();
                        var goodsinfo = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && gids.Contains(p.Id));
                        List<string> goodids = giftlist.Where(p => p.GoodsType == 1).Select(p => p.GoodsID).ToList();
                        var goodsstock = _GoodsStockRepository.Get(m => m.CompID == _WorkContext.CompID && m.ShopID == _WorkContext.ShopID && goodids.Contains(m.GoodsID));
                        foreach (MarketingGiftCardGift detail in giftlist)
                        {
                            GiftCardWriteOffGiftInfoOutDto subdata = new GiftCardWriteOffGiftInfoOutDto();
                            subdata.GoodsID = detail.GoodsID;
                            subdata.GoodsName = detail.GoodsName;
                            subdata.GoodsCode = detail.GoodsCode;
                            subdata.GoodsType = detail.GoodsType;
                            subdata.Quanity = detail.Quanity;
                            subdata.WriteOffQty = 0;
                            subdata.IsWriteOff = 0;
                            subdata.Stock = 0;
                            if (goodsstock.Any(p => p.GoodsID == detail.GoodsID))
                            {
                                subdata.Stock = goodsstock.Where(p => p.GoodsID == detail.GoodsID).Select(it => it.StockNum).DefaultIfEmpty(decimal.Zero).Sum();
                            }
                            if (goodsinfo.Any(p => p.Id == detail.GoodsID))
                            {
                                GoodsInfo goods = goodsinfo.FirstOrDefault(p => p.Id == detail.GoodsID);
                                subdata.GoodsImage = goods.Images;
                                subdata.GoodsDesc = goods.Remark;
                            }
                            data.GiftList.Add(subdata);
                        }
                    }
                }
            }
            // The write-off history is built only for type 1.
            if (type == 1)
            {
                List<MarketingGiftCardWriteOffLog> logList = _MarketingGiftCardWriteOffLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == gcinfo.Id && p.GiftCardLogID == gclinfo.Id);
                if (logList != null && logList.Any())
                {
                    // Detail rows are loaded only for GiftCardType 2 logs; type 1 logs show an
                    // amount instead.
                    List<long> logIds = logList.Where(p => p.GiftCardType == 2).Select(p => p.Id).ToList();
                    var detailList = _MarketingGiftCardWriteOffDetailRepository.Get(p=>p.CompID==_WorkContext.CompID && logIds.Contains(p.GiftCardWriteOffLogID));
                    List<string> shopIds = logList.Select(p => p.ShopID).ToList();
                    var shopList = _ShopInfoRepository.Get(p => p.CompID == _WorkContext.CompID && shopIds.Contains(p.Id));
                    foreach (MarketingGiftCardWriteOffLog log in logList)
                    {
                        GiftCardWriteOffLogDetailOutDto subdata = new GiftCardWriteOffLogDetailOutDto();
                        subdata.WriteOffTime = log.WriteOffTime;
                        subdata.GiftCardType = log.GiftCardType;
                        subdata.LogisticsType = log.LogisticsType;
                        subdata.ExpressCode = string.IsNullOrWhiteSpace(log.ExpressCode) ? "" : log.ExpressCode;
                        subdata.ExpressName = string.IsNullOrWhiteSpace(log.ExpressName) ? "" : log.ExpressName;
                        subdata.ExpressNo = string.IsNullOrWhiteSpace(log.ExpressNo) ? "" : log.ExpressNo;
                        subdata.WriteOffContent = "";
                        subdata.ShopName = "";
                        // The shop name stays blank when the log's shop is not found.
                        if (shopList.Any(p=>p.Id==log.ShopID))
                        {
                            subdata.ShopName = shopList.FirstOrDefault(p => p.Id == log.ShopID).ShopName;
                        }
                        if (subdata.GiftCardType == 1)
                        {
                            // A stored-value entry shows the amount followed by the fixed suffix;
                            // for example, amount 100 gives "100元储值".
                            subdata.WriteOffContent = log.GiftCardAmount.ToString() + "元储值";
                        }
                        else if (detailList != null && detailList.Any())
                        {
                            var detaillist = detailList.Where(p => p.GiftCardWriteOffLogID == log.Id);
                            if (detaillist != null && detaillist.Any())
                            {
                                foreach (MarketingGiftCardWriteOffDetail subdetail in detaillist)
                                {
                                    // Each detail adds name, "X", quantity passed through
                                    // CommonUtil.Precision with 2, and ";"; for example, two
                                    // details give "TeaX2;CupX1;".
                                    subdata.WriteOffContent += subdetail.GoodsName + "X" + CommonUtil.Precision(subdetail.Quanity, 2).ToString() + ";";
                                }
                            }
                        }
                        data.GiftLogList.Add(subdata);
                    }
                }
            }

            // Passes the DTO and the ImageDomain app setting to ReplaceImgList. The instance is
            // not kept, so any change to data comes from its constructor.
            new ReplaceImgList<GiftCardWriteOffInfoOutDto, string>(data, Core.Configs.AppSettingsValue("ImageDomain"));
            // Success is state 1 with code "000000" and the DTO as data.
            return new ToResultJson(1, "000000", "", data);
        }
        #endregion
    }
}
