/*
 * Redeems one gift-card write-off record for a member or a walk-in guest. It loads the log entry
 * and its card, then rejects codes that are already used or voided, outside the card's time
 * window, blocked by member level, refused for guests, or inside a section with State 1. It then
 * branches on card type: type 1 credits the member's balance and writes a money log, and type 2
 * records a delivery or in-store pickup and deducts the configured goods from the chosen shop's
 * stock. Every card type then increments the card's ActivationNum and reaches a single
 * _UnitOfWork.Commit. Only when that commit succeeds are the cache cleared and the shop SMS,
 * member SMS and WeChat pushes attempted, and their failures are mostly logged or swallowed so the
 * success reply stands.
 */
using EmitMapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.TuyaIoT;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 营销-礼品卡服务类
    /// </summary>
    public partial class MarketingGiftcardService : ServiceBase
    {
        /// <summary>
        /// 礼品卡兑换
        /// </summary>
        /// <param name="InputDto"></param>
        /// <returns></returns>
        public ToResultJson ExchangeGiftCard(MarketingGiftCardInfoInputDto InputDto)
        {
            // outputDto only carries the commit status; every early return builds its own
            // ToResultJson instead.
            ToResultJson outputDto = new ToResultJson();
            // The log row is matched by id and the current CompID, so a code belonging to another
            // company is reported as not found.
            MarketingGiftcardLog logInfo = _MarketingGiftcardLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == InputDto.GiftCardLogID, true);
            // A null result and a row with an empty Id are both treated as a missing code.
            if (logInfo == null || string.IsNullOrWhiteSpace(logInfo.Id))
            {//礼品卡不存在
                return new ToResultJson(0, "009905", "无效核销码");
            }
            // Only state 0 can be redeemed. This method later sets 1 for stored value, 6 for
            // in-store pickup and 2 for delivery, so any of those blocks a second redemption.
            if (logInfo.GiftCardState != 0)
            {//状态异常
                return new ToResultJson(0, "009905", "该核销码已被核销或已作废");
            }
            // The card must belong to the company, be undeleted and have GiftCardState 1;
            // otherwise the reply is the same "invalid code" message as for a missing log.
            MarketingGiftcard cardInfo = _MarketingGiftcardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.GiftCardState == 1 && p.Id == logInfo.GiftCardID, true);
            if (cardInfo == null || string.IsNullOrWhiteSpace(cardInfo.Id))
            {//礼品卡不存在
                return new ToResultJson(0, "009905", "无效核销码");
            }
            // StartTime and EndTime are compared directly with this long value, so they must use
            // the same ToLongValue encoding.
            var dateNow = System.DateTime.Now.ToLongValue();
            // Both bounds are inclusive: a card whose EndTime equals dateNow still passes.
            if (cardInfo.StartTime > dateNow)
            {//未到活动时间
                return new ToResultJson(0, "009905", "核销码未到活动时间");
            }
            if (cardInfo.EndTime < dateNow)
            {//已过期
                return new ToResultJson(0, "009905", "核销码已过期");
            }
            // mem and memInfo start as empty objects. For guests memInfo stays empty, which is why
            // the stored-value branch rejects guests before it reads memInfo.Money.
            MemCard mem = new MemCard();
            MemberAccount memInfo = new MemberAccount();
            // An empty MemID means a walk-in guest; GetGuest supplies the guest card, which later
            // checks recognise by CardID "0000".
            if (string.IsNullOrWhiteSpace(InputDto.MemID))
            {//散客
                mem = new MemCardService(_WorkContext).GetGuest();
            }
            else
            {
                LoggerHelper.Info("会员InputDto.MemID" + InputDto.MemID);
                //会员
                mem = new MemCardService(_WorkContext).GetByID(InputDto.MemID);
                if (mem == null)
                {
                    return new ToResultJson(0, "009905", "会员信息不存在");
                }
                memInfo = new Application.MemberAccountService(_WorkContext).GetByMemID(mem.Id);
                if (memInfo == null)
                {
                    return new ToResultJson(0, "009905", "会员账户信息不存在");
                }
                // ActivationLimit 1 limits redemption to the levels in MemLevelIDs; an IndexOf
                // below zero means the member's LevelID is not listed.
                if (cardInfo.ActivationLimit == 1 && cardInfo.MemLevelIDs.IndexOf(mem.LevelID) < 0)
                {
                    return new ToResultJson(0, "009905", "该会员等级不可核销");
                }
            }
            // This applies whichever path produced mem, so a member card with CardID "0000" is
            // blocked in the same way when IsSankeGet is 0.
            if (cardInfo.IsSankeGet == 0 && mem.CardID == "0000")
            {//散客
                return new ToResultJson(0, "009901", "散客不能核销");
            }
            // Sections are inclusive GiftNo ranges. If any section of this card with State 1
            // covers the log's GiftNo, redemption is refused. For example, a section from 100 to
            // 199 blocks GiftNo 150 but not 200.
            if (_MarketingGiftcardSectionRepository.Contains(x => x.CompID == _WorkContext.CompID && x.GiftCardID == cardInfo.Id && x.State == 1 && x.StartNum <= logInfo.GiftNo && logInfo.GiftNo <= x.EndNum))
            {
                return new ToResultJson(0, "009905", "核销码未启用");
            }
            // Type 1 credits the balance and type 2 handles goods. Any other type skips both
            // branches and goes straight to the activation count and commit.
            if (cardInfo.GiftCardType == 1)
            {//储值
                //默认当前门店
                InputDto.ShopIds = _WorkContext.MShopID;
                // Guests are refused here even when IsSankeGet allowed them above, because stored
                // value needs a member account.
                if (mem.CardID == "0000")
                {
                    return new ToResultJson(0, "009901", "散客不能核销储值卡");
                }
                //储值礼品卡，增加账户
                MoneyLog logM = new MoneyLog();
                logM.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();   //构建数据子健值                   
                logM.BillCode = string.Empty;
                logM.MemID = mem.Id;
                logM.ShopID = _WorkContext.MShopID;
                logM.CompID = _WorkContext.CompID;
                logM.CreateTime = System.DateTime.Now.ToLongValue();
                logM.ChangeType = (int)EnumMoneyLogType.储值礼品卡兑换增加余额;// 储值礼品卡兑换增加余额
                logM.ChangeInfo = "储值礼品卡兑换增加余额".T();
                // StartMoney and EndMoney capture the balance before and after the credit. With a
                // balance of 50 and an amount of 100, StartMoney is 50 and EndMoney is 150, which
                // matches memInfo.Money after the update below.
                logM.ChangeMoney = cardInfo.GiftCardAmount;
                logM.StartMoney = memInfo.Money;
                logM.EndMoney = memInfo.Money + cardInfo.GiftCardAmount;
                logM.Create(_WorkContext.User);
                //如果开通的是商家结算 每次消费都是实时到账
                var valueServiceLogs = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
                if (valueServiceLogs != null && valueServiceLogs.Any(p => p.ServiceName == "商家结算"))
                {
                    // && binds tighter than ||, so this takes the first "商家结算" record that is
                    // either for the current ShopID with IsPermanent 2 or 3, or has IsPermanent 0
                    // or 1 for any shop.
                    var settleService = valueServiceLogs.FirstOrDefault(p => p.ServiceName == "商家结算" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    // The service counts as active when IsPermanent is 1 or 2, or when PassDate is
                    // set and falls on today or later. For example, IsPermanent 0 with a PassDate
                    // of yesterday records nothing.
                    if (settleService != null && (settleService.IsPermanent == 1 || settleService.IsPermanent == 2 || settleService.PassDate > 0 && StringExtension.ToDateTimeByLong(settleService.PassDate).ToShortValue() >= System.DateTime.Now.ToShortValue()))
                    {
                        new BusinessService(_WorkContext).AddMemberBalanceChangesrecord(logM.ChangeMoney, logM.MemID, logM.ShopID, logM.ChangeType, logM.AccountType, logM.BillCode, logM.CreateTime, false);
                    }
                }
                // The money log, account update and log-state update are followed by one
                // _UnitOfWork.Commit further down, and the reply depends on that commit's result.
                _MoneyLogRepository.Create(logM);
                memInfo.Money += cardInfo.GiftCardAmount;
                _MemberAccountRepository.Update(memInfo);
                // State 1 marks the stored-value code as redeemed.
                logInfo.GiftCardState = 1;
                logInfo.Remark = "自动充值到余额账户";
                logInfo.WriteOffMemID = mem.Id;
                logInfo.WriteOffTime = System.DateTime.Now.ToLongValue();
                _MarketingGiftcardLogRepository.Update(logInfo);
                #region 写入智能规则提醒记录逻辑
                // The reminder gets the new balance. Any exception from it is only logged, so it
                // cannot stop the commit.
                try
                {
                    RuleRemindThresholdDto notifyData = new RuleRemindThresholdDto();
                    notifyData.Money = memInfo.Money;
                    new MarketingRemindService(_WorkContext).HandleRuleRemindRewardLog(mem, notifyData);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"礼品卡兑换智能规则提醒记录添加失败：{ex.Message}", ex);
                }
                #endregion
            }
            else if (cardInfo.GiftCardType == 2)
            {//实物
                // With no address the goods are collected in store and the state becomes 6. The
                // shop check runs only when both the card and the request name shops: the
                // request's ShopIds must occur in the card's ShopIds. For example, a card with
                // "s1,s2" accepts "s2" and rejects "s3".
                if (string.IsNullOrWhiteSpace(InputDto.ConsigneeAddress))
                {//未填写收货地址，到店领取
                    logInfo.GiftCardState = 6;
                    if (!string.IsNullOrWhiteSpace(cardInfo.ShopIds) && !string.IsNullOrWhiteSpace(InputDto.ShopIds) && !cardInfo.ShopIds.Contains(InputDto.ShopIds))
                    {
                        return new ToResultJson(0, "009901", "未在指定门店");
                    }
                }
                else
                {//已待确认兑换
                    // With an address, a missing shop falls back to the operator's shop and the
                    // state becomes 2, awaiting confirmation.
                    if (string.IsNullOrWhiteSpace(InputDto.ShopIds))
                    {
                        InputDto.ShopIds = _WorkContext.MShopID;
                    }
                    logInfo.GiftCardState = 2;
                }
                // Only the pickup path can arrive here with an empty ShopIds, when the request
                // gave none.
                if (string.IsNullOrWhiteSpace(InputDto.ShopIds))
                {
                    return new ToResultJson(0, "009901", "未选择门店");
                }
                // Stock is deducted only when the request names goods.
                if (!string.IsNullOrWhiteSpace(InputDto.GoodsIds))
                {
                    List<MarketingGiftCardInfoGoodsInfoDto> goodList=cardInfo.GoodsIds.ToList<MarketingGiftCardInfoGoodsInfoDto>();
                    List<string> goodsIds = InputDto.GoodsIds.SplitRemoveEmpty(",").ToList();
                    if (goodList!=null && goodList.Any())
                    {
                        // When the card lists goods, the requested ids are narrowed to those with
                        // GoodsType 1 on the card. When the card lists none, the requested ids are
                        // kept, and the loop then stops at the first one with "礼品卡未配置该商品".
                        goodsIds = goodList.Where(it => it.GoodsType == 1 && goodsIds.Contains(it.GoodsId)).Select(it => it.GoodsId).ToList();
                    }
                    if (goodsIds != null && goodsIds.Any())
                    {
                        string qty = string.Empty;
                        // Stock rows for every requested id are loaded in one query, limited to
                        // the chosen shop.
                        List<GoodsStock> goodsList = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == InputDto.ShopIds && goodsIds.Contains(p.GoodsID));
                        List<GoodsStockChangeLog> logsList = new List<GoodsStockChangeLog>();
                        // qty holds the first error message and the loop stops at the first
                        // failure. Goods handled before the failure have already been passed to
                        // Update, and their change logs are still created below, but the error
                        // return that follows comes before the commit.
                        foreach (string goodsId in goodsIds)
                        {
                            var singleGoods = goodList?.FirstOrDefault(it => it.GoodsId == goodsId);
                            if (singleGoods == null)
                            {
                                qty = "礼品卡未配置该商品";
                                break;
                            }
                            GoodsStock stockInfo = null;
                            if (goodsList != null && goodsList.Any())
                            {
                                stockInfo = goodsList.FirstOrDefault(p => p.GoodsID == singleGoods.GoodsId);
                            }
                            if (stockInfo == null)
                            {
                                qty = singleGoods.GoodsName + "在该店无库存";
                                break;
                            }
                            // For example, StockNum 5 and Quanity 2 give OldQty 5, ChangeQty 2 and
                            // NewQty 3. StockNum 1 with Quanity 2 stops with "库存不足".
                            if (stockInfo.StockNum < singleGoods.Quanity)
                            {
                                qty = singleGoods.GoodsName + "在该店库存不足";
                                break;
                            }
                            // BillCode ties each stock change log to the gift-card log id.
                            GoodsStockChangeLog model = new GoodsStockChangeLog()
                            {
                                Id = IdWorker.Current.nextId(),  //构建数据子健值                            
                                BillCode = logInfo.Id,
                                ActionType = (int)EnumActionType.领取兑换,//领取兑换
                                GoodsID = singleGoods.GoodsId,
                                GoodsCode = singleGoods.GoodsCode,
                                GoodsName = singleGoods.GoodsName,
                                BatchCode = "0",
                                ShopID = stockInfo.ShopID,
                                ChangeShopID = InputDto.ShopIds,
                                Remark = "礼品卡兑换出库".T(),
                                OldQty = stockInfo.StockNum,
                                ChangeQty = singleGoods.Quanity,
                                SpecsId = ""
                            };
                            model.NewQty = stockInfo.StockNum - singleGoods.Quanity;
                            stockInfo.StockNum = model.NewQty;
                            model.Create(_WorkContext.User);
                            logsList.Add(model);
                            _GoodsStockRepository.Update(stockInfo);
                        }
                        if (logsList != null && logsList.Any())
                        {
                            _GoodsStockChangeLogRepository.Create(logsList);
                        }
                        if (!string.IsNullOrWhiteSpace(qty))
                        {
                            return new ToResultJson(0, "009901", qty);
                        }
                    }
                }
                // Both pickup and delivery store these fields. GoodsIds keeps the raw request
                // string, not the filtered list.
                logInfo.WriteOffMemID = mem.Id;
                logInfo.WriteOffTime = System.DateTime.Now.ToLongValue();
                logInfo.ConsigneeName = InputDto.ConsigneeName;
                logInfo.ConsigneeMobile = InputDto.ConsigneeMobile;
                logInfo.ConsigneeAddress = InputDto.ConsigneeAddress;
                logInfo.Province = InputDto.Province;
                logInfo.City = InputDto.City;
                logInfo.Area = InputDto.Area;
                logInfo.ShopIds = InputDto.ShopIds;
                logInfo.GoodsIds = InputDto.GoodsIds;
                _MarketingGiftcardLogRepository.Update(logInfo);
            }
            // ActivationNum is raised for every card type that reaches this point, before the
            // single commit.
            cardInfo.ActivationNum += 1;
            _MarketingGiftcardRepository.Update(cardInfo);
            // status becomes 1 only when the commit succeeds; otherwise the method ends with the
            // generic 009902 reply.
            outputDto.status = _UnitOfWork.Commit() ? 1 : 0;
            if (outputDto.status == 1) 
            {
                // The cache is cleared only after a successful commit.
                RemoveCacheList();
                // resp is the data attached to the success reply.
                var resp = new {
                    GiftCardName = cardInfo.GiftCardName,
                    GiftCardAmount = cardInfo.GiftCardAmount,
                    GiftCardCode = logInfo.GiftCardCode,
                    WriteOffTime = logInfo.WriteOffTime,
                };

                // setSmsModel starts as an empty ShopInfo. The WeChat push below reads its
                // ShopName even when no shop was looked up.
                ShopInfo setSmsModel = new ShopInfo();
                // Stored-value cards always have ShopIds set by this point, and goods cards
                // required it. Other types keep whatever the request sent.
                if (!string.IsNullOrWhiteSpace(InputDto.ShopIds)) 
                {       //会员的兑换 是通知 会员的门店
                    setSmsModel = new ShopInfoService(_WorkContext).GetByID(InputDto.ShopIds);
                    if (setSmsModel != null)
                    {
                        // The shop SMS is sent only when the company's gift-card setting has
                        // IsSmsNotice 1. It goes to the shop's LinkMobile with template LPKSJTZ
                        // and the shop name.
                        var aa = new MarketingGiftcardSettingService(_WorkContext).GetModelByCompId(setSmsModel.CompID);//后台需要配置 商家才能有短信
                        if (aa != null && aa.IsSmsNotice == 1)
                        {
                            LoggerHelper.Info("兑换礼品卡商家通知：\n" + setSmsModel.LinkMobile);
                            IDictionary<string, string> dicKeyWord = new Dictionary<string, string>();
                            dicKeyWord.Add("门店名称", setSmsModel.ShopName);
                            new SmsSendHelper(_WorkContext).SendSysSMS("LPKSJTZ", dicKeyWord, setSmsModel.LinkMobile);
                        }
                    }
                }
                // Guests, recognised by CardID "0000", get no member SMS or WeChat messages.
                if (mem != null && mem.CardID != "0000")
                {
                    var tmp = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("LPKHXCGTZ");
                    var smsCofigModel = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
                    // The member SMS needs SmsState above 0, IsSystemSMS 1 in the consume config,
                    // the LPKHXCGTZ template enabled, and a mobile number.
                    if (_WorkContext.SmsState > 0 && smsCofigModel.IsSystemSMS == 1 && tmp != null && tmp.IsAble == 1 && !string.IsNullOrEmpty(mem.Mobile))
                    {//公司配置 启用自己短信 
                            #region 微信公众号推送
                        LoggerHelper.Info("兑换礼品卡LPKHXCGTZ：\n" + mem.Mobile);
                        IDictionary<string, string> dicKeyWord = new Dictionary<string, string>();                       
                        // WriteOffTime is the long value stored above, formatted back into a
                        // readable date for the template keyword.
                        dicKeyWord.Add("兑换时间", logInfo.WriteOffTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));

                        new SmsSendHelper(_WorkContext).SendSysSMS("LPKHXCGTZ", dicKeyWord, mem.Mobile);

                    }
                    LoggerHelper.Info("兑换礼品卡会员：\n" + mem.CardID);
                    // An empty catch closes this try, so no WeChat failure changes the success
                    // reply.
                    try
                    {
                        WxMemberService wxMemberAppService = new WxMemberService(_WorkContext);
                        //获取该会员openId
                        string touser = wxMemberAppService.GetOpenID(mem.Id, _WorkContext.AuthorizerAppID, 0);//获取会员openId
                        // Pushes need the member's openId and both the authorizer and original app
                        // ids.
                        if (!string.IsNullOrWhiteSpace(touser) && !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                        {
                            WxPushMsgTemplateService wxPushMsgTemplateService = new WxPushMsgTemplateService(_WorkContext);
                            WxPushMsgTemplateOutputDto weChart = wxPushMsgTemplateService.GetTemplateMsg(_WorkContext.CompID, "LPKHXTX");
                            bool tmpIsAble = false;
                            // The LPKHXTX template must have an Id and State 1 before any AuthType
                            // check.
                            if (!string.IsNullOrWhiteSpace(weChart.Id) && weChart.State == 1)
                            {
                                tmpIsAble = true;
                                // For AuthType 1 the template is loaded again through
                                // GALVATROWxPushMsgTemplateService. That one must also be enabled, or
                                // the push is skipped.
                                if (_WorkContext.AuthType == 1)
                                {
                                    weChart = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("LPKHXTX", _WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(weChart.Id) && weChart.State == 1)
                                    {
                                        tmpIsAble = true;
                                    }
                                    else
                                    {
                                        tmpIsAble = false;
                                    }
                                }
                            }

                            if (tmpIsAble)//模板是否可用 1开通 0 关闭
                            {
                                #region
                                //关键字列表
                                dynamic param = new System.Dynamic.ExpandoObject();
                                param.GiftCardName = cardInfo.GiftCardName;
                                param.ShopName = setSmsModel.ShopName;

                                // The template message gets the card name and shop name as
                                // keywords, and the result is only logged.
                                ErrorMessage msg = wxPushMsgTemplateService.GetWaChartNew(param, "LPKHXTX", mem, touser, weChart.Token, weChart.TempCode, null);
                                LoggerHelper.Info("兑换礼品卡微信通知结果：\n" + JsonConvert.SerializeObject(msg));
                                #endregion
                            }

                            // This inner try logs category-template errors, so they are not
                            // swallowed silently like the outer ones.
                            try
                            {
                                #region 类目消息模板发送
                                WxPushMsgCategoryTemplate wxPushMsgCategoryTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("LPKHXTZ");
                                bool CategoryTemplateIsAble = false;
                                // When the company has its own LPKHXTZ template and it is enabled,
                                // AuthType 1 also requires the FindWxPushMsgCategoryTemplateInfo
                                // lookup to be enabled. That second lookup only gates the send;
                                // the temp_code used still comes from the company template.
                                if (wxPushMsgCategoryTemplate != null)//公司有重写心跳模板
                                {
                                    if (!string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplate.id) && wxPushMsgCategoryTemplate.state == 1)
                                    {
                                        CategoryTemplateIsAble = true;
                                        if (_WorkContext.AuthType == 1)
                                        {
                                            WxPushMsgCategoryTemplate HYJJwxPushMsgCategoryTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("LPKHXTZ", _WorkContext.CompID);
                                            if (HYJJwxPushMsgCategoryTemplate != null && !string.IsNullOrWhiteSpace(HYJJwxPushMsgCategoryTemplate.id) && HYJJwxPushMsgCategoryTemplate.state == 1)
                                            {
                                                CategoryTemplateIsAble = true;
                                            }
                                            else
                                            {
                                                CategoryTemplateIsAble = false;
                                            }
                                        }
                                    }

                                }
                                else //公司无重写心跳模板,获取行业静态心跳模板
                                {
                                    // Without a company template, only AuthType 1 falls back to
                                    // FindWxPushMsgCategoryTemplateInfo, and that result becomes
                                    // the template that is sent.
                                    if (_WorkContext.AuthType == 1)
                                    {
                                        wxPushMsgCategoryTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("LPKHXTZ", _WorkContext.CompID);
                                        if (wxPushMsgCategoryTemplate != null && !string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplate.id) && wxPushMsgCategoryTemplate.state == 1)
                                        {
                                            CategoryTemplateIsAble = true;
                                        }
                                        else
                                        {
                                            CategoryTemplateIsAble = false;
                                        }
                                    }
                                }
                                if (CategoryTemplateIsAble)//模板是否可用 1开通 0 关闭
                                {
                                    #region
                                    //关键字列表
                                    var Model = _GarvetraDapperHelper.Instance.Single<MemberLevel>(string.Format("SELECT * FROM tbl_member_level where Id = '{0}' and CompID={1}", (mem.LevelID ?? "").Replace("\\", "\\\\").Replace("'", "''"), _WorkContext.CompID));
                                    SendCategoryTemplateDto sendCategoryTemplateDto = new SendCategoryTemplateDto();
                                    sendCategoryTemplateDto.CardName = mem.CardName;
                                    // Sex 0 maps to 女, 1 maps to 男, and any other value maps to
                                    // 保密.
                                    sendCategoryTemplateDto.Sex = mem.Sex == 0 ? "女" : (mem.Sex == 1 ? "男" : "保密");
                                    sendCategoryTemplateDto.CardID = mem.CardID;
                                    // EndCardID keeps the last three characters: "A12345" gives
                                    // "345". Card ids of three characters or fewer are used whole.
                                    sendCategoryTemplateDto.EndCardID = mem.CardID.Length > 3 ? mem.CardID.Substring(mem.CardID.Length - 3) : mem.CardID;
                                    sendCategoryTemplateDto.PlateNumber = mem.PlateNumber;
                                    sendCategoryTemplateDto.LevelName = Model == null ? "" : Model.LevelName;
                                    // Money and Point come from memInfo. For stored-value cards
                                    // this already includes the credited amount.
                                    sendCategoryTemplateDto.Money = memInfo.Money;
                                    sendCategoryTemplateDto.Point = memInfo.Point;
                                    sendCategoryTemplateDto.ShopName = _WorkContext.ShopName;
                                    sendCategoryTemplateDto.GiftCardCode = logInfo.GiftCardCode;
                                    sendCategoryTemplateDto.GiftCardName = cardInfo.GiftCardName;
                                    sendCategoryTemplateDto.GiftCardWriteOffCode = logInfo.GiftCardCode;
                                    sendCategoryTemplateDto.CreateTime = System.DateTime.Now.ToLongValue();

                                    ErrorMessage msg = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(sendCategoryTemplateDto, touser, _WorkContext.OriginalAppID, "LPKHXTZ", wxPushMsgCategoryTemplate.temp_code);
                                    // A failed send is logged through LoggerHelper.Redis with the
                                    // app id, error code, message and company id.
                                    if (!msg.IsSuccess)
                                    {
                                        LoggerHelper.Redis("模板消息LPKHXTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + msg.errcode.ToString() + ",msg:" + msg.ChineseMessage + "企业ID：" + _WorkContext.CompID);
                                    }
                                    #endregion
                                }
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                LoggerHelper.Error($"类目消息模板发送失败：{ex.Message}", ex);
                            }
                        }
                        #endregion
                    }
                    catch (Exception) { }
                }
                // Success returns code 000000 with resp, whatever the notifications did.
                return new ToResultJson(1, "000000", "兑换成功", resp);
            }
            // This is reached only when the commit fails.
            return new ToResultJson(0, "009902");
        }
    }
}
