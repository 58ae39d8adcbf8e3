/*
 * Redeems one gift-card write-off code for a member or a walk-in guest, inside one unit of work.
 * It first rejects the request if the code's state, the card's state and validity window, the
 * member's level, guest eligibility or a voided number range forbid it. A stored-value card adds
 * its amount to the member's balance. A goods card enforces kind, quantity, batch and interval
 * limits, deducts shop stock, and records per-goods write-off details. Either way the code's state
 * and the card's activation count are updated, committed together and audited against deep-copied
 * snapshots. Only after a successful commit are SMS and WeChat notifications attempted, and their
 * failures are only logged.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;


namespace Luck.Garvetra.Application
{
    public partial class MarketingGiftcardService : ServiceBase
    {

        /// <summary>
        /// 礼品卡兑换核销
        /// </summary>
        public ToResultJson ExchangeGiftCardWriteOff(ExchangeGiftCardWriteOffInputDto dto)
        {
            // curTime is the single timestamp used for the validity-window check and for every
            // write-off time and creation time written below. It is the current time as a long
            // unless the caller supplies one.
            var curTime = DateTime.Now.ToLongValue();


            // Any positive CreateTime from the caller replaces the current time, so a supplied
            // time decides whether the card is inside its StartTime–EndTime window.
            if (dto.CreateTime > 0)
            {
                curTime = dto.CreateTime;
            }
            // The code record is looked up only within the current company, so an Id from another
            // company reads as "not found".
            var logInfo = _MarketingGiftcardLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == dto.GiftCardLogID, true);
            // Per the messages below, code states 3, 1/2/6 and 4/5 mean voided, already written
            // off and not enabled. Any other state, including the not-collected state tested at
            // the end, may continue.
            if (logInfo == null || string.IsNullOrWhiteSpace(logInfo.Id))
            {
                return new ToResultJson(0, "140401"); //提示错误码：140401礼品卡核销码不存在
            }
            else if (logInfo.GiftCardState == 3)
            {
                return new ToResultJson(0, "140402", "该核销码已作废"); //提示错误码：140402该核销码已作废
            }
            else if (logInfo.GiftCardState == 1 || logInfo.GiftCardState == 2 || logInfo.GiftCardState == 6)
            {
                return new ToResultJson(0, "140402", "该核销码已被核销"); //提示错误码：140402该核销码已被核销
            }
            else if (logInfo.GiftCardState == 4 || logInfo.GiftCardState == 5)
            {
                return new ToResultJson(0, "140402", "该核销码未启用"); //提示错误码：140402该核销码未启用
            }
            // The parent card must belong to the same company and not be deleted. A deleted card
            // gives the same 140401 as a missing code.
            var cardInfo = _MarketingGiftcardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == (byte)DeleteType.No && p.Id == logInfo.GiftCardID, true);
            if (cardInfo == null || string.IsNullOrWhiteSpace(cardInfo.Id))
            {
                return new ToResultJson(0, "140401"); //提示错误码：140401礼品卡核销码不存在
            }
            else if (cardInfo.GiftCardState == 0)
            {
                return new ToResultJson(0, "140403"); //提示错误码：140403活动未开始
            }
            else if (cardInfo.GiftCardState == 2)
            {
                return new ToResultJson(0, "140404"); //提示错误码：140404活动已结束
            }
            else if (cardInfo.StartTime > curTime)
            {
                return new ToResultJson(0, "140405"); //提示错误码：140405活动尚未开始
            }
            else if (cardInfo.EndTime < curTime)
            {
                return new ToResultJson(0, "140406"); //提示错误码：140406活动已结束
            }

            //卡级校验
            MemCard memCard = new MemCard();
            // A blank account is the default, so the guest path still has a non-null
            // memberAccountEntity; its Money is read later by notifications.
            MemberAccount memberAccountEntity = new MemberAccount();
            // When a member Id is given, both the member card and its account must resolve, or the
            // request stops before anything is written.
            if (!string.IsNullOrWhiteSpace(dto.MemID))
            {
                memCard = new MemCardService(_WorkContext).GetByID(dto.MemID);
                if (memCard == null || string.IsNullOrWhiteSpace(memCard.Id))
                {
                    return new ToResultJson(0, "009905", "会员信息不存在"); //提示错误码：009905会员信息不存在
                }
                memberAccountEntity = new MemberAccountService(_WorkContext).GetByMemID(memCard.Id);
                if (memberAccountEntity == null || string.IsNullOrWhiteSpace(memberAccountEntity.Id))
                {
                    return new ToResultJson(0, "009905", "会员账户信息不存在"); //提示错误码：009905会员信息不存在
                }
                // The level restriction applies only when Source is 1 and the card has
                // ActivationLimit 1. MemLevelIDs is split on commas and matched exactly: with
                // "L1,L3", a member at level L2 is rejected.
                if (dto.Source == 1)
                {
                    // 会员
                    if (cardInfo.ActivationLimit == 1 && !cardInfo.MemLevelIDs.Split(',').ToList().Contains(memCard.LevelID))
                    {
                        return new ToResultJson(0, "140407"); //提示错误码：140407该会员等级无法领取该礼品卡
                    }
                }
            }
            else
            {
                // With no member Id the request runs against the guest card. The checks below
                // recognise that card by the card number "0000".
                memCard = new MemCardService(_WorkContext).GetGuest();
            }

            // Guests are allowed only when the card's IsSankeGet is non-zero. Stored-value cards
            // reject guests again below regardless of this flag.
            if (cardInfo.IsSankeGet == 0 && memCard.CardID == "0000")
            {
                return new ToResultJson(0, "140408"); //提示错误码：140408该礼品卡不支持散客领取
            }

            // Enabled sections void a range of code numbers, bounds inclusive. A section 100–200
            // rejects GiftNo 100, 150 and 200, but not 201.
            if (_MarketingGiftcardSectionRepository.Contains(x => x.CompID == _WorkContext.CompID && x.GiftCardID == cardInfo.Id && x.State == (byte)MarketingGiftcardSectionState.Enable && x.StartNum <= logInfo.GiftNo && logInfo.GiftNo <= x.EndNum))
            {
                return new ToResultJson(0, "140409"); //提示错误码：140409该礼品卡已被作废
            }

            // The snapshots are taken before any field is changed. They are the "before" side of
            // the audit log, and the source of the original code state used to decide whether to
            // count an activation.
            var logInfoOld = logInfo.DeepCopyByReflect();

            var cardInfoOld = cardInfo.DeepCopyByReflect();

            // These three lists start empty. They are filled only on the goods-card path under
            // specific settings, and later code reads them either way.
            var giftList = new List<MarketingGiftCardGift>(); //可兑换礼品

            var writeOffLogs = new List<MarketingGiftCardWriteOffLog>(); //核销兑换记录

            var writeOffDetails = new List<MarketingGiftCardWriteOffDetail>(); //核销兑换明细

            // Only stored-value and goods-exchange card types are handled. Any other type returns
            // 009901 before anything is updated.
            switch (cardInfo.GiftCardType)
            {
                case (byte)MarketingGiftCardType.StoredValueCard: //储值卡直接给到会员账户余额
                    // A stored-value amount has to land in a member account, so the guest card is
                    // refused here even if IsSankeGet allows guests.
                    if (memCard.CardID == "0000")
                    {
                        return new ToResultJson(0, "140408"); //提示错误码：140408该礼品卡不支持散客领取
                    }
                    var moneyLog = new MoneyLog();
                    moneyLog.Id = IdWorker.Current.nextId().ToString();
                    moneyLog.BillCode = string.Empty;
                    moneyLog.MemID = memCard.Id;
                    moneyLog.ShopID = _WorkContext.ShopID;
                    moneyLog.CompID = _WorkContext.CompID;
                    // CreateTime is set to the current time, then assigned again after Create(...)
                    // so the stored value is curTime, matching the write-off records.
                    moneyLog.CreateTime = DateTime.Now.ToLongValue();
                    moneyLog.ChangeType = (byte)ChangeType.GiftCardExchange;
                    moneyLog.ChangeInfo = I18n.T("储值礼品卡兑换增加余额");
                    moneyLog.ChangeMoney = cardInfo.GiftCardAmount;
                    moneyLog.StartMoney = memberAccountEntity.Money;
                    // The balance movement is derived from the account as loaded. For example,
                    // balance 50 and card amount 100 give StartMoney 50, ChangeMoney 100 and
                    // EndMoney 150.
                    moneyLog.EndMoney = memberAccountEntity.Money + cardInfo.GiftCardAmount;
                    moneyLog.Create(_WorkContext.User);
                    moneyLog.CreateTime = curTime;

                    #region 商家结算记录

                    // A merchant settlement record is added only when the company's platform
                    // service list has an active "商家结算" item.
                    List<WelrelixValueServiceLog> nvsLogs = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag); //获取平台服务记录列表
                    if (nvsLogs != null)
                    {
                        //找到计费项目
                        if (nvsLogs.Any(p => p.ServiceName == "商家结算"))
                        {
                            // By operator precedence, an item named "商家结算" matches either when it
                            // is bound to the current shop with the ClosedDiscount/ClosedMore
                            // kinds, or when it has the ClosedNo/ClosedYes kinds for any shop. The
                            // first match in list order is used.
                            var nvsItem = nvsLogs.FirstOrDefault(p => p.ServiceName == "商家结算" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == (byte)IsPermanentType.ClosedDiscount || p.IsPermanent == (byte)IsPermanentType.ClosedMore) || (p.IsPermanent == (byte)IsPermanentType.ClosedNo || p.IsPermanent == (byte)IsPermanentType.ClosedYes))); //获取商家结算相关收费项目 
                            if (nvsItem != null)
                            {
                                // The item counts as active if its kind is ClosedYes or
                                // ClosedDiscount, or if it has a PassDate that is today or later,
                                // compared by date. A PassDate of yesterday makes a ClosedNo item
                                // inactive.
                                if (nvsItem.IsPermanent == (byte)IsPermanentType.ClosedYes || nvsItem.IsPermanent == (byte)IsPermanentType.ClosedDiscount || (nvsItem.PassDate > 0 && nvsItem.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                                {
                                    new BusinessService(_WorkContext).AddMemberBalanceChangesrecord(moneyLog.ChangeMoney, moneyLog.MemID, moneyLog.ShopID, (byte)moneyLog.ChangeType, moneyLog.AccountType, moneyLog.BillCode, moneyLog.CreateTime, false);
                                }
                            }
                        }
                    }
                    #endregion
                    // The money log is built from the old balance before the account is changed,
                    // so StartMoney and EndMoney stay consistent with the increment below.
                    _MoneyLogRepository.Create(moneyLog);
                    memberAccountEntity.Money += cardInfo.GiftCardAmount;

                    _MemberAccountRepository.Update(memberAccountEntity);
                    #region 核销记录

                    // The stored-value write-off record is created already finished, because the
                    // amount was credited in this same call.
                    var storeWriteOffLog = new MarketingGiftCardWriteOffLog();
                    storeWriteOffLog.Id = IdWorker.Current.nextId().ToLong();
                    storeWriteOffLog.GiftCardID = cardInfo.Id;
                    storeWriteOffLog.GiftCardType = cardInfo.GiftCardType;
                    storeWriteOffLog.GiftCardAmount = cardInfo.GiftCardAmount;
                    storeWriteOffLog.GiftCardLogID = logInfo.Id;
                    storeWriteOffLog.GiftCardCode = logInfo.GiftCardCode;
                    storeWriteOffLog.GiftCardState = (byte)MarketingGiftCardWriteOffLogState.Finish; //核销完成
                    storeWriteOffLog.Remark = $"储值礼品卡兑换核销:{logInfo.GiftCardCode}";
                    storeWriteOffLog.WriteOffMemID = memCard.Id;
                    storeWriteOffLog.WriteOffTime = curTime;
                    storeWriteOffLog.CreateTime = curTime;
                    storeWriteOffLog.CreateUid = _WorkContext.UID;
                    storeWriteOffLog.ShopID = _WorkContext.ShopID;
                    storeWriteOffLog.CompID = _WorkContext.CompID;
                    _MarketingGiftCardWriteOffLogRepository.Create(storeWriteOffLog);
                    // A stored-value code is fully consumed in one exchange, so its state goes
                    // straight to finished, with the member and curTime as the write-off owner and
                    // time.
                    logInfo.GiftCardState = (byte)MarketingGiftCardLogState.Finish; //已核销
                    logInfo.Remark = "自动充值到余额账户";
                    logInfo.WriteOffMemID = memCard.Id;
                    logInfo.WriteOffTime = curTime;
                    _MarketingGiftcardLogRepository.Update(logInfo);

                    #endregion
                    #region 会员关怀通知记录会员余额变化通知

                    try
                    {
                        // The reminder rules receive the balance after the credit. A failure here
                        // is only logged, so it cannot stop the commit below.
                        new MarketingRemindService(_WorkContext).HandleRuleRemindRewardLog(memCard, new RuleRemindThresholdDto
                        {
                            Money = memberAccountEntity.Money
                        });
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error(string.Format("礼品卡兑换智能规则提醒记录添加失败：{0}", ex.Message), ex);
                    }

                    #endregion
                    break;
                case (byte)MarketingGiftCardType.GoodsExchangeCard: //实物礼品卡需要提交核销兑换礼品数据

                    #region 门店适用范围判断

                    // An empty ShopIds means every shop may redeem. Otherwise the request's ShopID
                    // must exactly match one comma-separated entry.
                    if (!string.IsNullOrWhiteSpace(cardInfo.ShopIds) && !cardInfo.ShopIds.Split(',').ToList().Contains(dto.ShopID))
                    {
                        return new ToResultJson(0, "140410"); //提示错误码：140410不在可核销此礼品门店内
                    }
                    #endregion

                    #region 适用门店指定商品时,提取礼品数限制

                    // Quantity limits and stock deduction run only when the card lists GoodsIds.
                    // Without them the flow goes straight to the write-off record, and giftList
                    // stays empty.
                    if (!string.IsNullOrWhiteSpace(cardInfo.GoodsIds))
                    {

                        #region 可兑换礼品

                        // A goods exchange needs at least one requested gift, and every requested
                        // quantity must be strictly positive. A zero or negative line rejects the
                        // whole request.
                        if (dto.GiftList == null || !dto.GiftList.Any())
                        {
                            return new ToResultJson(0, "140411"); //提示错误码：140411礼品不存在
                        }
                        if (dto.GiftList.Any(p => p.Quanity <= decimal.Zero))
                        {
                            return new ToResultJson(0, "140419"); //提示错误码：140419兑换数量至少为1不能小于等于0
                        }
                        // giftList holds the card's configured gifts and their allowed quantities.
                        // It is the reference for the first exchange of a code, before any
                        // per-code detail rows exist.
                        giftList = _MarketingGiftCardGiftRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == cardInfo.Id); //可选礼品
                        // Previous write-offs of this code are loaded only under the per-gift
                        // upper-limit extract type. For other types writeOffLogs and
                        // writeOffDetails stay empty, and the kind, batch and interval limits
                        // below are skipped.
                        if (cardInfo.ExtractType == (byte)MarketingGiftCardExtractType.ExtractUpperLimitPerGift) //提取上限:单件商品单业务员提取最高数
                        {
                            writeOffLogs = _MarketingGiftCardWriteOffLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == cardInfo.Id && p.GiftCardLogID == logInfo.Id); //核销兑换记录

                            if (writeOffLogs != null && writeOffLogs.Any())
                            {
                                var woffIds = writeOffLogs.Select(p => p.Id).ToList();

                                // The details of every earlier write-off of this code are
                                // gathered, so their goods Ids can be combined with the current
                                // request.
                                writeOffDetails = _MarketingGiftCardWriteOffDetailRepository.Get(p => p.CompID == _WorkContext.CompID && woffIds.Contains(p.GiftCardWriteOffLogID)); //核销兑换商品明细

                            }
                            #region 单次领取数限制

                            // GetQuanity caps how many gift lines one request may contain. With
                            // GetQuanity 2, a request naming three goods is rejected.
                            if (dto.GiftList.Count() > cardInfo.GetQuanity)
                            {
                                return new ToResultJson(0, "140414", string.Format("最多只可兑换{0}种类礼品", cardInfo.GetQuanity)); //提示错误码：140414最多只可兑换k件礼品
                            }
                            #region 累计领取数限制

                            if (writeOffDetails != null && writeOffDetails.Any())
                            {
                                var goodsIdList = writeOffDetails.Select(p => p.GoodsID).ToList();//已兑换商品列表
                                goodsIdList.AddRange(dto.GiftList.Select(p => p.GoodsID));//本次兑换商品列表
                                // Distinct goods across earlier and current exchanges must not
                                // exceed GetQuanity. With GetQuanity 2, earlier goods A,B plus a
                                // request for B,C gives A,B,C, which is 3 and is rejected.
                                if (goodsIdList.GroupBy(p => p).Count() > cardInfo.GetQuanity)
                                {
                                    return new ToResultJson(0, "140414", string.Format("最多只可兑换{0}种类礼品", cardInfo.GetQuanity)); //提示错误码：140414最多只可兑换k件礼品
                                }
                            }
                            #endregion

                            #endregion

                            #region 单次提取数限制

                            // OnceExtractGoodsNum limits the summed quantity of one request, and 0
                            // or less means no limit. With a limit of 5, quantities 3 and 3 total
                            // 6 and are rejected.
                            if (dto.GiftList.Sum(p => p.Quanity) > cardInfo.OnceExtractGoodsNum && cardInfo.OnceExtractGoodsNum > 0)
                            {
                                return new ToResultJson(0, "140415", string.Format("单次最多可兑换礼品数量{0}", cardInfo.OnceExtractGoodsNum)); //提示错误码：140415单次最多可兑换礼品数量k
                            }

                            #endregion

                            #region 核销
                            if (writeOffLogs != null && writeOffLogs.Any())
                            {
                                #region 单次批次提取上限

                                // ExtractBatchNum caps how many write-off records one code may
                                // have. With a cap of 3 and three existing records, a fourth
                                // exchange is refused. A cap of 0 disables the check.
                                if (cardInfo.ExtractBatchNum > 0 && writeOffLogs.Count() >= cardInfo.ExtractBatchNum)
                                {
                                    return new ToResultJson(0, "140412"); //提示错误码：140412该核销码已无法继续兑换
                                }
                                #endregion

                                #region 提取间隔指定天数限制

                                if (cardInfo.BatchExtractIntervalDays > 0)
                                {
                                    // The latest write-off's CreateTime plus the interval,
                                    // truncated to a date, is the first day another exchange is
                                    // allowed. For example, a last exchange on the 10th at 15:00
                                    // with 7 days gives the 17th: the 16th is refused and the 17th
                                    // passes.
                                    DateTime innerDaysTime = Convert.ToDateTime(writeOffLogs.OrderByDescending(p => p.CreateTime).FirstOrDefault().CreateTime.ToDateTimeStrByLong()); //取最后一次核销时间
                                    innerDaysTime = innerDaysTime.AddDays(cardInfo.BatchExtractIntervalDays);
                                    var innerDaysDate = innerDaysTime.Date;//内置天数到期时间
                                    var innerDaysDateValue = innerDaysDate.ToLongValue();//内置天数到期时间数字类型
                                    var nowDate = DateTime.Now;
                                    if (innerDaysDateValue > nowDate.Date.ToLongValue())//内置天数到期时间大于查询时间则不执行
                                    {
                                        return new ToResultJson(0, "140413", string.Format("请{0}后再次进行兑换核销", innerDaysDate.ToString("yyyy-MM-dd"))); //提示错误码：140413请m年n月j日后再次进行兑换核销
                                    }

                                }
                                #endregion
                            }
                            #endregion
                        }

                        #region 扣库存

                        // Stock is deducted only for gifts of the physical-goods type. Other gift
                        // types pass through to the write-off details without touching inventory.
                        if (dto.GiftList.Any(p => p.GoodsType == (byte)MarketingGiftGoodsType.Goods))
                        {
                            var goodsGifts = dto.GiftList.Where(p => p.GoodsType == (byte)MarketingGiftGoodsType.Goods).ToList();//实物礼品
                            var goodsIds = goodsGifts.Select(p => p.GoodsID).ToList();
                            var goodsInfoList = _GoodsInfoRepository.Get(m => m.CompID == _WorkContext.CompID && goodsIds.Contains(m.Id), null, false); //商品列表
                            var errorInfo = string.Empty; //错误信息
                            var gsList = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == dto.ShopID && goodsIds.Contains(p.GoodsID), null, false);
                            List<GoodsStockChangeLog> stockLogList = new List<GoodsStockChangeLog>();
                            // The company configuration decides whether stock may go negative. The
                            // stock check is also bypassed when the request carries an OutTradeNo.
                            var sysConfig = new SysArgumentService(this._WorkContext).GetCacheByCompID();
                            foreach (var item in goodsGifts)
                            {
                                var goodsinfo = goodsInfoList.FirstOrDefault(p => p.Id == item.GoodsID);
                                var goodsstock = default(GoodsStock);

                                if (gsList != null && gsList.Any())
                                {
                                    goodsstock = gsList.FirstOrDefault(p => p.GoodsID == goodsinfo.Id);
                                }

                                // isCreate records whether the stock row was made in this
                                // iteration, so it is created rather than updated.
                                bool isCreate = false;
                                //库存操作及日志记录 B_库存变动审计
                                if (sysConfig.IsAallowNegativeInventory == (byte)YesOrNo.No && (string.IsNullOrWhiteSpace(dto.OutTradeNo))) //不允许负库存销售
                                {
                                    if (goodsstock == null)
                                    {
                                        errorInfo = goodsinfo.GoodsName + "在该店无库存";
                                        break;
                                    }
                                    if (goodsstock.StockNum < item.Quanity)
                                    {
                                        errorInfo = goodsinfo.GoodsName + "在该店库存不足";
                                        break;
                                    }
                                }

                                // When negative stock is allowed or OutTradeNo is present, a shop
                                // with no stock row gets a new row at zero, priced from the goods'
                                // XPrice. The deduction below then takes it negative.
                                if (goodsstock == null) //店铺无库存,生成库存记录
                                {
                                    if (goodsinfo != null)
                                    {

                                        goodsstock = new GoodsStock() { CompID = _WorkContext.CompID }; //库存
                                        goodsstock.Id = IdWorker.Current.nextId().ToString();
                                        goodsstock.AveragePrice = goodsinfo.XPrice;
                                        goodsstock.GoodsCode = goodsinfo.GoodsCode;
                                        goodsstock.GoodsID = goodsinfo.Id;
                                        goodsstock.GoodsName = goodsinfo.GoodsName;
                                        goodsstock.ShopID = dto.ShopID;
                                        goodsstock.StockNum = 0;
                                        goodsstock.Create(_WorkContext.User);


                                        isCreate = true;
                                    }
                                    else
                                    {
                                        errorInfo = string.Format("商品[{0}]已删除", goodsinfo.GoodsName);
                                        break;
                                    }

                                }

                                GoodsStockChangeLog glog = new GoodsStockChangeLog();//实例化库存日志
                                glog.Id = IdWorker.Current.nextId().ToString();
                                // The change log uses the code record's Id as its bill code, so
                                // stock movements can be traced back to this write-off code.
                                glog.BillCode = logInfo.Id; //由于没有单号，暂用礼品卡核销码记录Id代替
                                glog.ActionType = (byte)ActionType_VipQuery.TuiKa; //库存变动审计[入库,出库]
                                glog.GoodsID = goodsinfo.Id;
                                glog.GoodsCode = goodsinfo.GoodsCode;
                                glog.GoodsName = goodsinfo.GoodsName;
                                glog.BatchCode = "0";
                                glog.ShopID = goodsstock.ShopID; //入库店铺ID保存)

                                glog.ChangeShopID = dto.ShopID; //变动仓库店铺
                                glog.Remark = I18n.T("礼品卡兑换出库");
                                glog.OldQty = goodsstock.StockNum; //旧库存量
                                glog.ChangeQty = item.Quanity; //变动量
                                glog.SpecsId = "";  //货品SKUID 
                                // For example, OldQty 5 and ChangeQty 2 give NewQty 3. The same
                                // value is written back to the stock row so both stay in step.
                                glog.NewQty = goodsstock.StockNum - item.Quanity;//新库存量
                                goodsstock.StockNum = glog.NewQty; //刷新库存

                                //新增库存操作者信息
                                glog.Create(_WorkContext.User);

                                stockLogList.Add(glog);

                                //更新门店库存
                                if (isCreate)
                                {
                                    _GoodsStockRepository.Create(goodsstock);
                                }
                                else
                                {
                                    _GoodsStockRepository.Update(goodsstock);
                                }
                            }
                            // Change logs for all processed items are queued in one batch after
                            // the loop, not one per item.
                            if (stockLogList != null && stockLogList.Any())
                                _GoodsStockChangeLogRepository.Create(stockLogList); //记录库存 

                            // A non-empty errorInfo means the loop stopped at the named item. The
                            // method returns here, before _UnitOfWork.Commit is reached.
                            if (!string.IsNullOrWhiteSpace(errorInfo))
                            {
                                return new ToResultJson(0, "140416", errorInfo); //提示错误码：140416{0}
                            }

                        }

                        #endregion

                        #endregion
                    }

                    #endregion

                    //核销兑换记录
                    var writeOffLog = new MarketingGiftCardWriteOffLog();
                    // The write-off record Id is generated first because the detail rows and the
                    // optional freight log below reference it.
                    writeOffLog.Id = IdWorker.Current.nextId().ToLong();
                    writeOffLog.GiftCardID = cardInfo.Id;
                    writeOffLog.GiftCardType = cardInfo.GiftCardType;
                    writeOffLog.GiftCardAmount = cardInfo.GiftCardAmount;
                    writeOffLog.GiftCardLogID = logInfo.Id;
                    writeOffLog.GiftCardCode = logInfo.GiftCardCode;
                    writeOffLog.LogisticsType = dto.LogisticsType;
                    writeOffLog.ConsigneeName = dto.ConsigneeName;
                    writeOffLog.ConsigneeMobile = dto.ConsigneeMobile;
                    writeOffLog.ShopID = dto.ShopID;
                    writeOffLog.GiftCardState = (byte)MarketingGiftCardWriteOffLogState.Finish; //核销完成
                    // The state defaults to finished and changes only for the two send modes.
                    // Pick-up waits for collection. Delivery waits for shipping and also copies
                    // the address and freight onto the record.
                    if (dto.LogisticsType == (byte)MarketingGiftCardWriteOffSendMode.PickUp)//自提
                    {
                        writeOffLog.GiftCardState = (byte)MarketingGiftCardWriteOffLogState.WaitPickUp;//待自提
                    }
                    else if (dto.LogisticsType == (byte)MarketingGiftCardWriteOffSendMode.Delivery)//物流
                    {
                        writeOffLog.GiftCardState = (byte)MarketingGiftCardWriteOffLogState.WaitSend;//待发货
                        writeOffLog.Province = dto.Province;
                        writeOffLog.City = dto.City;
                        writeOffLog.Area = dto.Area;
                        writeOffLog.AreaCode = dto.AreaCode;
                        writeOffLog.ConsigneeAddress = dto.ConsigneeAddress;
                        writeOffLog.Freight = dto.Freight;
                    }
                    writeOffLog.WriteOffMemID = memCard.Id;
                    writeOffLog.WriteOffTime = curTime;
                    writeOffLog.CreateUid = _WorkContext.UID;
                    writeOffLog.CreateTime = curTime;
                    writeOffLog.CompID = _WorkContext.CompID;
                    _MarketingGiftCardWriteOffLogRepository.Create(writeOffLog);
                    #region 核销兑换明细记录
                    //查出已核销记录
                    var logDetail = new List<MarketingGiftCardLogDetail>();

                    // nonLogDetail holds per-code allowance rows that are created only on a code's
                    // first goods exchange. Each starts with WriteOffQty 0 and is marked not
                    // written off.
                    var nonLogDetail = new List<MarketingGiftCardLogDetail>();//为核销的其他礼品
                    if (cardInfo.GiftCardType == (byte)MarketingGiftCardType.GoodsExchangeCard && dto.GiftList != null && dto.GiftList.Any()) //实物礼品卡
                    {
                        // Existing allowance rows show this code has been exchanged before.
                        // Remaining quantities are then checked against them rather than against
                        // the card's gift list.
                        logDetail = _MarketingGiftCardLogDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == cardInfo.Id && p.GiftCardLogID == logInfo.Id); //礼品卡核销明细
                        if (logDetail == null || !logDetail.Any())
                        {
                            // On a first exchange, one allowance row is seeded for every
                            // configured gift, including gifts not requested now, so later
                            // exchanges can draw from the remainder.
                            foreach (var gift in giftList)
                            {
                                MarketingGiftCardLogDetail mgcLog = new MarketingGiftCardLogDetail();
                                mgcLog.Id = IdWorker.Current.nextId().ToLong();
                                mgcLog.GiftCardID = cardInfo.Id;
                                mgcLog.GiftCardLogID = logInfo.Id;//设置为核销码业务单ID
                                mgcLog.GiftCardCode = logInfo.GiftCardCode;
                                mgcLog.GoodsID = gift.GoodsID;
                                mgcLog.GoodsName = gift.GoodsName;
                                mgcLog.GoodsCode = gift.GoodsCode;
                                mgcLog.GoodsType = gift.GoodsType;
                                mgcLog.Quanity = gift.Quanity;
                                mgcLog.WriteOffQty = 0;
                                mgcLog.IsWriteOff = (byte)YesOrNo.No;
                                mgcLog.CompID = _WorkContext.CompID;
                                nonLogDetail.Add(mgcLog);
                            }
                        }

                        var writeOffDeatail = new List<MarketingGiftCardWriteOffDetail>(); //核销兑换明细
                        foreach (var item in dto.GiftList)
                        {
                            if (logDetail != null && logDetail.Any())
                            {
                                var resginLogDetail = logDetail.FirstOrDefault(p => p.GoodsID == item.GoodsID);
                                if (resginLogDetail != null)
                                {
                                    // Only the unredeemed remainder can be taken. With an
                                    // allowance of 3 and 1 already written off, a request of 2
                                    // passes and a request of 3 returns 140417.
                                    if (item.Quanity <= (resginLogDetail.Quanity - resginLogDetail.WriteOffQty))
                                    {
                                        MarketingGiftCardWriteOffDetail details = new MarketingGiftCardWriteOffDetail();
                                        details.Id = IdWorker.Current.nextId().ToLong();
                                        details.GiftCardWriteOffLogID = writeOffLog.Id;
                                        details.GoodsID = item.GoodsID;
                                        details.GoodsName = item.GoodsName;
                                        details.GoodsCode = item.GoodsCode;
                                        details.GoodsType = item.GoodsType;
                                        details.Quanity = item.Quanity;
                                        details.CompID = writeOffLog.CompID;
                                        writeOffDeatail.Add(details);
                                        if (logDetail != null && logDetail.Any())
                                        {
                                            var currentLogDetail = logDetail.FirstOrDefault(p => p.GoodsID == item.GoodsID);
                                            if (currentLogDetail != null)
                                            {
                                                // The row is updated in place, so the completion
                                                // check below already sees this exchange's
                                                // quantities and marks.
                                                currentLogDetail.WriteOffQty += item.Quanity;
                                                currentLogDetail.IsWriteOff = (byte)YesOrNo.Yes;//是否核销
                                                _MarketingGiftCardLogDetailRepository.Update(currentLogDetail);
                                            }
                                        }

                                    }
                                    else
                                    {
                                        return new ToResultJson(0, "140417", string.Format("{0}兑换数量超出可兑换数量", item.GoodsName)); //提示错误码：140417{0}兑换数量超出可兑换数量
                                    }
                                }
                                else
                                {
                                    // Any requested goods without an allowance row for this code
                                    // stops the whole request with 140418. Rows added earlier in
                                    // this loop are never committed, because the method returns
                                    // before Commit.
                                    return new ToResultJson(0, "140418", string.Format("{0}不在可兑换礼品中", item.GoodsName)); //提示错误码：140418{0}不在可兑换礼品中
                                }
                            }
                            else
                            {
                                var gift = giftList.FirstOrDefault(p => p.GoodsID == item.GoodsID);
                                if (gift != null)
                                {
                                    // On a first exchange, the requested quantity is compared with
                                    // the gift's configured quantity, and the matching seeded row
                                    // records the amount taken.
                                    if (item.Quanity <= gift.Quanity)
                                    {
                                        MarketingGiftCardWriteOffDetail detail = new MarketingGiftCardWriteOffDetail();
                                        detail.Id = IdWorker.Current.nextId().ToLong();
                                        detail.GiftCardWriteOffLogID = writeOffLog.Id;
                                        detail.GoodsID = item.GoodsID;
                                        detail.GoodsName = item.GoodsName;
                                        detail.GoodsCode = item.GoodsCode;
                                        detail.GoodsType = item.GoodsType;
                                        detail.Quanity = item.Quanity;
                                        detail.CompID = writeOffLog.CompID;
                                        writeOffDeatail.Add(detail);
                                        var currentLogDetail = nonLogDetail.FirstOrDefault(p => p.GoodsID == item.GoodsID);
                                        if (currentLogDetail != null)
                                        {
                                            currentLogDetail.WriteOffQty += item.Quanity;
                                            currentLogDetail.IsWriteOff = (byte)YesOrNo.Yes;//是否核销
                                        }
                                    }
                                    else
                                    {
                                        return new ToResultJson(0, "140417", string.Format("{0}兑换数量超出可兑换数量", item.GoodsName)); //提示错误码：140417{0}兑换数量超出可兑换数量
                                    }
                                }
                                else
                                {
                                    return new ToResultJson(0, "140418", string.Format("{0}不在可兑换礼品中", item.GoodsName)); //提示错误码：140418{0}不在可兑换礼品中
                                }
                            }
                        }

                        // All detail rows for this exchange are queued together after every
                        // requested line has passed its check. Seeded allowance rows follow only
                        // on a first exchange.
                        _MarketingGiftCardWriteOffDetailRepository.Create(writeOffDeatail);
                        if (nonLogDetail != null && nonLogDetail.Any())
                        {
                            _MarketingGiftCardLogDetailRepository.Create(nonLogDetail);
                        }
                    }

                    #endregion
                    //更改核销码状态
                    logInfo.WriteOffMemID = memCard.Id;
                    logInfo.WriteOffTime = curTime;
                    // A finished write-off record, meaning neither pick-up nor delivery, makes the
                    // code finished at once. Pending pick-up or shipping leaves the code's final
                    // state to the extract rules below.
                    if (writeOffLog.GiftCardState == (byte)MarketingGiftCardWriteOffLogState.Finish)
                    {
                        logInfo.GiftCardState = (byte)MarketingGiftCardLogState.Finish; //已核销
                    }
                    else
                    {
                        if (cardInfo.ExtractType == (byte)MarketingGiftCardExtractType.ExtractUpperLimitPerGift)
                        {
                            // If this exchange is the last batch allowed, the code is finished.
                            // With ExtractBatchNum 3 and two earlier records, 2+1 equals 3. A cap
                            // of 0 never matches here.
                            if (writeOffLogs.Count() + 1 == cardInfo.ExtractBatchNum)
                            {
                                logInfo.GiftCardState = (byte)MarketingGiftCardLogState.Finish; //已核销
                            }
                            else
                            {

                                // Short of the batch cap, the code counts as fully redeemed only
                                // when the number of redeemed kinds equals GetQuanity and no
                                // redeemed kind has a remaining quantity. Otherwise it becomes
                                // partially collected.
                                var IsFullOrgized = false;
                                if (logDetail != null && logDetail.Any())
                                {
                                    // For example, with GetQuanity 2, goods A fully taken and
                                    // goods B taken 1 of 2, the kind count matches but B still has
                                    // a remainder, so the state is partial.
                                    if (logDetail.Where(p => p.IsWriteOff == (byte)YesOrNo.Yes).Count() == cardInfo.GetQuanity)//已兑换施种类数已达到
                                    {
                                        if (!logDetail.Any(p => p.IsWriteOff == (byte)YesOrNo.Yes && p.Quanity > p.WriteOffQty))//无未兑换完的礼品
                                        {
                                            IsFullOrgized = true;
                                        }
                                    }
                                }
                                else if (nonLogDetail != null && nonLogDetail.Any())
                                {
                                    if (nonLogDetail.Where(p => p.IsWriteOff == (byte)YesOrNo.Yes).Count() == cardInfo.GetQuanity)//已兑换施种类数已达到
                                    {
                                        if (!nonLogDetail.Any(p => p.IsWriteOff == (byte)YesOrNo.Yes && p.Quanity > p.WriteOffQty))//无未兑换完的礼品
                                        {
                                            IsFullOrgized = true;
                                        }
                                    }
                                }
                                if (IsFullOrgized)
                                {
                                    logInfo.GiftCardState = (byte)MarketingGiftCardLogState.Finish; //已核销
                                }
                                else
                                {
                                    logInfo.GiftCardState = (byte)MarketingGiftCardLogState.PartialCollection; //部分领取
                                }
                            }

                        }
                        else
                        {
                            logInfo.GiftCardState = (byte)MarketingGiftCardLogState.Finish; //已核销
                        }
                    }
                    //满足配送条件
                    if (dto.Freight > 0 && !string.IsNullOrWhiteSpace(dto.OutTradeNo))
                    {
                        var freightLog = new MarketingGiftCardWriteOffFreightLog();
                        freightLog.Id = IdWorker.Current.nextId().ToLong();
                        freightLog.GiftCardWriteOffLogID = writeOffLog.Id;
                        freightLog.PayMoney = dto.Freight;
                        freightLog.PaymentCode = dto.PaymentCode;
                        freightLog.OutTradeNo = dto.OutTradeNo;
                        freightLog.OrderType = dto.OrderType;
                        freightLog.CreateUid = writeOffLog.CreateUid;
                        freightLog.CreateTime = writeOffLog.CreateTime;
                        freightLog.CompID = writeOffLog.CompID;
                        _MarketingGiftCardWriteOffFreightLogRepository.Create(freightLog);
                    }

                    // The code's new state is saved once, after every branch above has decided it.
                    _MarketingGiftcardLogRepository.Update(logInfo);
                    break;
                default:
                    return new ToResultJson(0, "009901", "数据异常"); //提示错误码：009901数据异常                                   
            }
            // The activation count is based on the snapshot, because logInfo's state has already
            // been changed. Only a code that was never collected before adds one activation.
            if (logInfoOld.GiftCardState == (byte)MarketingGiftCardLogState.NotCollected)//未领取
            {
                cardInfo.ActivationNum += 1; //激活数
            }

            // The card is updated on every successful path, even when the activation count did not
            // change.
            _MarketingGiftcardRepository.Update(cardInfo);

            var ret = new ToResultJson();

            // All queued creates and updates are committed together here. The status is 1 on
            // success and 0 otherwise, and that status is also stored with the audit log.
            ret.status = _UnitOfWork.Commit() ? 1 : 0;
            // The audit entry pairs the deep-copied snapshots with the modified code and card, so
            // both the before and after states are recorded.
            CreateLog(new
            {
                MLogInfo = logInfoOld,
                MInfo = cardInfoOld
            }, new
            {
                MLogInfo = logInfo,
                MInfo = cardInfo
            }, ActionsType.Edit, I18n.T("礼品卡兑换核销"), "", (byte)ret.status);
            // Notifications are sent only after a successful commit. Each block has its own
            // try/catch, so a notification failure is logged and the success result is still
            // returned.
            if (ret.status == 1)
            {
                // extend carries the card name, amount, code and curTime for the result. The
                // result's extend property is set to the code again when it is built below.
                var extend = new { name = cardInfo.GiftCardName, amount = cardInfo.GiftCardAmount, writeOffCode = logInfo.GiftCardCode,createTime=curTime };
                try
                {
                    #region 通知商家
                    // The merchant SMS is sent only for requests from the WeChat applet, with a
                    // shop Id, when the company's gift-card setting has SMS notice switched on. It
                    // goes to the shop's contact mobile.
                    if (dto.Source == (byte)WxMemberSendSourceType.WxApplet) //来源小程序发送商家通知
                    {
                        var shopInfo = new ShopInfo();
                        if (!string.IsNullOrWhiteSpace(dto.ShopID))
                        {
                            shopInfo = new ShopInfoService(_WorkContext).GetByID(dto.ShopID);
                            if (shopInfo != null)
                            {
                                var settingEntity = new MarketingGiftcardSettingService(_WorkContext).GetModelByCompId(shopInfo.CompID);
                                if (settingEntity != null && settingEntity.IsSmsNotice == (byte)YesOrNo.Yes)
                                {
                                    LoggerHelper.Info("兑换礼品卡商家通知：\n" + shopInfo.LinkMobile);
                                    IDictionary<string, string> Roptions3 = new Dictionary<string, string>();
                                    Roptions3.Add("门店名称", shopInfo.ShopName);
                                    new SmsSendHelper(_WorkContext).SendSysSMS("LPKSJTZ", Roptions3, shopInfo.LinkMobile);

                                }

                            }
                        }
                    }
                    #endregion
                }
                catch (Exception exf)
                {
                    LoggerHelper.Error("兑换礼品卡商家通知异常：\n" + exf.Message, exf);
                }
                #region 发送短信手机通知
                try
                {
                    // The member SMS needs all of these: company SMS enabled, the consume config's
                    // system SMS flag, the template switched on, and a mobile number on the member
                    // card. The guest card can pass if it has a mobile.
                    SMSMsgTemplateOutputDto configDto = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("LPKHXCGTZ"); //礼品卡核销成功通知
                    var itemEntity = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
                    if (_WorkContext.SmsState > 0 && itemEntity.IsSystemSMS == (byte)IsOpenConsumeType.IsOpen && configDto != null && configDto.IsAble == (byte)IsOpenConsumeType.IsOpen && !string.IsNullOrEmpty(memCard.Mobile))
                    {
                        IDictionary<string, string> Roptions2 = new Dictionary<string, string>();
                        // WriteOffTime is the long timestamp set above; it is turned into a date
                        // string for the template's exchange-time field.
                        Roptions2.Add("兑换时间", logInfo.WriteOffTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                        new SmsSendHelper(_WorkContext).SendSysSMS("LPKHXCGTZ", Roptions2, memCard.Mobile);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("兑换礼品卡会员短信通知异常：\n" + ex.Message, ex);
                }
                #endregion
                #region 通知会员
                // WeChat pushes are sent to real members only. The guest card is skipped because
                // it has no member openId to target.
                if (memCard != null && memCard.CardID != "0000")
                {
                    try
                    {
                        WxMemberService wxMemberService = new WxMemberService(_WorkContext);
                        var openId = wxMemberService.GetOpenID(memCard.Id, _WorkContext.AuthorizerAppID, (int)CheckRangeType.Applet);//取openID
                        // A push needs the member's applet openId and both the authorizer and
                        // original app Ids. Without any of them, both push kinds below are
                        // skipped.
                        if (!string.IsNullOrWhiteSpace(openId) && !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                        {

                            #region 礼品卡核销成功自动通知
                            WxPushMsgTemplateService empower = new WxPushMsgTemplateService(_WorkContext);
                            WxPushMsgTemplateOutputDto wxMsg = empower.GetTemplateMsg(_WorkContext.CompID, "LPKHXTX"); //礼品卡核销成功通知
                            var can = false;
                            if (!string.IsNullOrWhiteSpace(wxMsg.Id))
                            {
                                if (wxMsg.State == (byte)IsOpenConsumeType.IsOpen)
                                {
                                    can = true;
                                    // Under Alliance authorisation the company template alone is
                                    // not enough. The alliance template must also exist and be
                                    // switched on, and its Token and TempCode replace the company
                                    // ones.
                                    if (_WorkContext.AuthType == (byte)AuthTypeServer.Alliance)
                                    {
                                        wxMsg = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("LPKHXTX", _WorkContext.CompID);
                                        if (!string.IsNullOrWhiteSpace(wxMsg.Id) && wxMsg.State == (byte)IsOpenConsumeType.IsOpen)
                                        {
                                            can = true;
                                        }
                                        else
                                        {
                                            can = false;
                                        }
                                    }
                                }
                            }
                            if (can)
                            {
                                dynamic msgdata = new System.Dynamic.ExpandoObject();
                                msgdata.GiftCardName = cardInfo.GiftCardName;
                                msgdata.ShopName = _WorkContext.ShopName;
                                // The template data carries the card name and the current shop
                                // name. The send result is only logged and does not change the
                                // method's result.
                                Luck.Weixin.DTO.ErrorMessage result = empower.GetWaChartNew(msgdata, "LPKHXTX", memCard, openId, wxMsg.Token, wxMsg.TempCode, null);
                                LoggerHelper.Info("兑换礼品卡微信通知结果：\n" + Newtonsoft.Json.JsonConvert.SerializeObject(result));
                            }
                            #endregion
                            #region 礼品卡兑换类目消息模板推送
                            try
                            {
                                var compEntity = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("LPKHXTZ");
                                bool can2 = false;
                                // The category template is enabled by the company's own template,
                                // plus the alliance copy under Alliance authorisation. If the
                                // company has none, the alliance copy alone can enable it under
                                // Alliance authorisation.
                                if (compEntity != null)
                                {
                                    if (!String.IsNullOrWhiteSpace(compEntity.id))
                                    {
                                        if( compEntity.state == (byte)IsOpenConsumeType.IsOpen)
                                        {
                                            can2 = true;
                                            if (_WorkContext.AuthType == (byte)AuthTypeServer.Alliance)
                                            {
                                                var compAllian = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("LPKHXTZ", _WorkContext.CompID);
                                                if (compAllian !=null && !string.IsNullOrWhiteSpace(compAllian.id) && compAllian.state == (byte)IsOpenConsumeType.IsOpen)
                                                {
                                                    can2 = true;
                                                }
                                                else
                                                {
                                                    can2 = false;
                                                }
                                            }
                                        }
                                        
                                    }
                                }
                                else
                                {
                                    if (_WorkContext.AuthType == (byte)AuthTypeServer.Alliance)
                                    {
                                        // compEntity is replaced by the alliance template here, so
                                        // its temp_code is what the send below uses.
                                        compEntity = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("LPKHXTZ", _WorkContext.CompID);
                                        if (compEntity != null && !string.IsNullOrWhiteSpace(compEntity.id) && compEntity.state == (byte)IsOpenConsumeType.IsOpen)
                                        {
                                            can2 = true;
                                        }
                                        else
                                        {
                                            can2 = false;
                                        }
                                    }
                                }
                                if (can2)
                                {
                                    // The member level is read only to show its name. A missing
                                    // level gives an empty name rather than an error.
                                    var memLevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("SELECT * FROM tbl_member_level where Id = @LevelID and CompID=@CompID", new { LevelID = memCard.LevelID, CompID = _WorkContext.CompID });
                                    SendCategoryTemplateDto extend2 = new SendCategoryTemplateDto();
                                    extend2.CardName = memCard.CardName;
                                    // Sex 0 is shown as female and 1 as male; any other value is
                                    // shown as not disclosed.
                                    extend2.Sex = memCard.Sex == 0 ? "女" : memCard.Sex == 1 ? "男" : "保密";
                                    extend2.CardID = memCard.CardID;
                                    // Only the last three characters of the card number are shown:
                                    // "A12345" becomes "345". Numbers of three characters or fewer
                                    // are shown in full.
                                    extend2.EndCardID = memCard.CardID.Length > 3 ? memCard.CardID.Substring(memCard.CardID.Length - 3) : memCard.CardID;
                                    extend2.PlateNumber = memCard.PlateNumber;
                                    extend2.LevelName = memLevel == null ? "" : memLevel.LevelName;
                                    // Money and Point come from the account as updated in memory,
                                    // so a stored-value exchange shows the new balance.
                                    extend2.Money = memberAccountEntity.Money;
                                    extend2.Point = memberAccountEntity.Point;
                                    extend2.ShopName = _WorkContext.ShopName;
                                    extend2.GiftCardCode = logInfo.GiftCardCode;
                                    extend2.GiftCardName = cardInfo.GiftCardName;
                                    extend2.GiftCardWriteOffCode = logInfo.GiftCardCode;
                                    extend2.CreateTime = curTime;
                                    var result = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(extend2, openId, _WorkContext.OriginalAppID, "LPKHXTZ", compEntity.temp_code);
                                    // A failed category push is logged with its error code and
                                    // message. It does not affect the returned success.
                                    if (!result.IsSuccess)
                                    {
                                       LoggerHelper.Redis("模板消息LPKHXTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + result.errcode.ToString() + ",msg:" + result.ChineseMessage+"企业ID："+_WorkContext.CompID.ToString());
                                    }
                                }
                            }
                            catch (Exception ex2)
                            {
                                LoggerHelper.Error(string.Format("类目消息模板发送失败：{0}", ex2.Message), ex2);
                            }
                            #endregion
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("兑换礼品卡微信通知结果异常：\n" + ex.Message, ex);
                    }

               #endregion
                }
                // The success code 000000 is returned with the card details, and the extend
                // property is set to the write-off code.
                ret = new ToResultJson(1, "000000", "兑换核销成功", extend) { extend = logInfo.GiftCardCode };
                return ret;
            }
            // Reached only when the commit failed: nothing was notified, and the audit log
            // recorded status 0.
            return new ToResultJson(0, "009902"); //兑换核销失败

        }



    }
}
