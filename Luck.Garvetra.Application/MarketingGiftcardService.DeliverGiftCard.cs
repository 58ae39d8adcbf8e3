/*
 * Records the shipment of a gift card that was redeemed for a physical prize, and then notifies
 * the recipient. DeliverGiftCard checks the write-off record and the courier input, moves the
 * record from DaiFaHuo to DaiShouHuo, stores any extra parcels as MarketingGiftCardExpress rows,
 * and commits. Only after a successful commit does it send SMS and WeChat messages, and a failure
 * in sending never changes the returned status. GetExpressInfos reads those parcel rows back. When
 * none exist, it builds a single parcel from the write-off record itself, so callers always get
 * the same list shape.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Garvetra.Application
{
    public partial class MarketingGiftcardService : ServiceBase
    {
        //发货 
        public ToResultJson DeliverGiftCard(MarketingGiftCardLogDeliverDto dto)
        {
            // The default result is a failure, with status 0 and code "009902". This is what comes
            // back when Commit returns false.
            var result = new ToResultJson(0, "009902");
            // The Id is parsed with long.Parse, so text that is not a number throws here before
            // any lookup is made.
            long wologId = long.Parse(dto.Id);//核销记录id

            // The lookup is limited to the caller's company, so a record that belongs to another
            // CompID is reported as not existing.
            MarketingGiftCardWriteOffLog info = _MarketingGiftCardWriteOffLogRepository.Find(p => p.Id == wologId && p.CompID == _WorkContext.CompID);

            if (info == null)
            {
                return new ToResultJson(0, "009905", "礼品卡核销记录信息不存在");
            }

            // Only records still waiting for shipment are accepted. After a successful call the
            // state is DaiShouHuo, so calling a second time for the same record returns "009904"
            // and creates no duplicate parcels or notices.
            if (info.GiftCardState != (int)MarketingGiftCardState.DaiFaHuo)
            {
                return new ToResultJson(0, "009904", "核销记录状态不是待发货");
            }

            // Only the tracking number and the courier code are required here. ExpressName is
            // copied as it is given.
            if (string.IsNullOrEmpty(dto.ExpressNo))
            {
                return new ToResultJson(0, "009904", "快递单号不能为空");
            }
            if (string.IsNullOrEmpty(dto.ExpressCode))
            {
                return new ToResultJson(0, "009904", "快递公司不能为空");
            }
            #region 常规更新
            // The top-level courier fields are written even when Items are also supplied. The
            // category-template notice later reads these fields, not the items.
            info.ExpressNo = dto.ExpressNo;
            info.ExpressName = dto.ExpressName;
            info.ExpressCode = dto.ExpressCode;
            info.GiftCardState = (int)MarketingGiftCardState.DaiShouHuo;
            info.DeliveryTime = System.DateTime.Now.ToLongValue();
            info.DeliveryUid = _WorkContext.UID;
            _MarketingGiftCardWriteOffLogRepository.Update(info);

            // Each entry in Items becomes its own parcel row with a new IdWorker id. The row is
            // linked back by the write-off id stored as text, and GetExpressInfos matches on that
            // text.
            if (dto.Items != null && dto.Items.Any())
            {
                //更新到多物流详情表 
                var listExpress = new List<MarketingGiftCardExpress>();
                foreach (var item in dto.Items)
                {
                    listExpress.Add(new MarketingGiftCardExpress()
                    {
                        Id = IdWorker.Current.nextId(),
                        CreateTime = DateTime.Now.ToLongValue(),
                        CompID = _WorkContext.CompID,
                        CreateUid = _WorkContext.UID,
                        ExpressCode = item.ExpressCode,
                        ExpressName = item.ExpressName,
                        ExpressNo = item.ExpressNo,
                        GiftCardID = info.GiftCardID,
                        GiftCardWriteoffID = info.Id.ToString(),
                        ShopID = info.ShopID,  
                        WriteOffMemID = info.WriteOffMemID
                    });
                }

                _MarketingGiftCardExpressRepository.Create(listExpress);
            }

            #endregion
            // The record update and the parcel inserts are followed by one Commit. Its boolean
            // result alone decides status 1 or 0.
            result.status = _UnitOfWork.Commit() ? 1 : 0;

            if (result.status == 1)
            {
                result.code = "000000";
                // Each parcel gets its own notice; without parcels, the single courier and tracking
                // number given above stand as the one parcel.
                var parcels = dto.Items != null && dto.Items.Any() ? dto.Items.Select(p => new { p.ExpressName, p.ExpressNo }) : new[] { new { info.ExpressName, info.ExpressNo } };

                // "FHTX" is the SMS template for the shipping notice. A null or disabled template
                // means no SMS is sent.
                var tempObj = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("FHTX");//发货通知《==我的礼品卡 - 礼品卡发货提醒
                //消费设置-系统短信配置开关是否开启
                var consumeConfig = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);

                // An SMS is sent only if the company's SmsState is above Close, the system SMS
                // switch is open, the template is enabled and a consignee mobile exists.
                if (_WorkContext.SmsState > (int)SmsState.Close && consumeConfig.IsSystemSMS == (int)SMSMsgTempAble.Open
                    && tempObj != null && tempObj.IsAble == (int)SMSMsgTempAble.Open && !string.IsNullOrEmpty(info.ConsigneeMobile))
                {
                    // A new dictionary is built for each parcel. With three items, the same mobile
                    // therefore receives three messages, each with its own courier and number.
                    IDictionary<string, string> dicMsg = null;
                    foreach (var item in parcels)
                    {
                        dicMsg = new Dictionary<string, string>();
                        dicMsg.Add("收货人姓名", info.ConsigneeName);
                        dicMsg.Add("快递公司", item.ExpressName);
                        dicMsg.Add("快递单号", item.ExpressNo);

                        new SmsSendHelper(_WorkContext).SendSysSMS("FHTX", dicMsg, info.ConsigneeMobile);
                    }
                }
                // WeChat notices need a member tied to the write-off. A member whose CardID is
                // "0000" gets no WeChat notice.
                if (!string.IsNullOrWhiteSpace(info.WriteOffMemID))
                {
                    var memObj = new MemCardService(_WorkContext).GetByID(info.WriteOffMemID);
                    if (memObj != null && memObj.CardID != "0000")
                    {
                        // The account is looked up here only to fill Money and Point in the
                        // category-template message.
                        var account = new MemberAccountService(_WorkContext).GetByMemID(memObj.Id);
                        #region 通知
                        
                        // This outer try means that no WeChat error can reach the caller. Such an
                        // error is only logged, and the result stays as it was set after Commit.
                        try
                        {
                            var wxMemberService = new WxMemberService(_WorkContext);
                            var openId = wxMemberService.GetOpenID(memObj.Id, _WorkContext.AuthorizerAppID);

                            // Both WeChat paths below need the member's openId and both app IDs.
                            // If any one is blank, neither message is sent.
                            if (!string.IsNullOrWhiteSpace(openId) && !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                            {
                                var wxTempService = new WxPushMsgTemplateService(_WorkContext);
                                WxPushMsgTemplateOutputDto templateObj = wxTempService.GetTemplateMsg(_WorkContext.CompID, "LPKFHTZ");
                                var canSend = false;

                                // A template that is visible makes sending possible. For the ZSJY
                                // auth type, the template is replaced by the one from
                                // GALVATROWxPushMsgTemplateService, and that replacement must also
                                // be visible. Its Token and TempCode are then the ones used.
                                if (!string.IsNullOrWhiteSpace(templateObj.Id) && templateObj.State == (int)WxPushMsgTempState.Show)
                                {
                                    canSend = true;
                                    if (_WorkContext.AuthType == (int)WeixinAuthType.ZSJY)
                                    {
                                        templateObj = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("LPKFHTZ", _WorkContext.CompID);
                                        if (!string.IsNullOrWhiteSpace(templateObj.Id) && templateObj.State == (int)WxPushMsgTempState.Show)
                                        {
                                            canSend = true;
                                        }
                                        else
                                        {
                                            canSend = false;
                                        }
                                    }

                                }

                                if (canSend)
                                {
                                    foreach (var item in parcels)
                                    {
                                        // One template message is sent per parcel. DeliveryTime is
                                        // the time of sending, formatted as text, not the stored
                                        // DeliveryTime value.
                                        dynamic info2 = new ExpandoObject();
                                        info2.GiftCardId = info.Id;
                                        info2.DeliveryTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                                        info2.ExpressName = item.ExpressName;
                                        info2.ExpressNo = item.ExpressNo;
                                        // The name, mobile and address are joined into one field
                                        // with semicolons, for example "name;mobile;address".
                                        info2.ConsigneeName = info.ConsigneeName + ";" + info.ConsigneeMobile + ";" + info.ConsigneeAddress;

                                        Weixin.DTO.ErrorMessage msgresult = wxTempService.GetWaChartNew(info2, "LPKFHTZ", memObj, openId, templateObj.Token, templateObj.TempCode, null);
                                       LoggerHelper.Info("礼品卡发货微信通知结果：\n" + Newtonsoft.Json.JsonConvert.SerializeObject(msgresult));
                                    }
                                }
                                
                                // The category-template message runs no matter what canSend is.
                                // Its own try block keeps its failures apart from the
                                // template-message path.
                                try
                                {
                                    //模板消息
                                    var tempService = new WxPushMsgCategoryTemplateService(_WorkContext);

                                    //优先使用服务器类目消息通知
                                    var categoryTempObj = tempService.GetTemplateByTempKey("LPKFHTZ");
                                    var canSend1 = false;

                                    // If a category template is found, it must be visible. For
                                    // ZSJY, the company-specific lookup must also be visible. If
                                    // none is found, only ZSJY falls back to the company-specific
                                    // lookup, and that object's temp_code is used. Any other auth
                                    // type then sends nothing.
                                    if (categoryTempObj != null)
                                    {
                                        if (!string.IsNullOrWhiteSpace(categoryTempObj.id) && categoryTempObj.state == (int)WxPushMsgTempState.Show)
                                        {
                                            canSend1 = true;
                                            if (_WorkContext.AuthType == (int)WeixinAuthType.ZSJY)
                                            {
                                                var tempObj2 = tempService.FindWxPushMsgCategoryTemplateInfo("LPKFHTZ", _WorkContext.CompID);
                                                if (tempObj2!= null && !string.IsNullOrWhiteSpace(tempObj2.id) && tempObj2.state == (int)WxPushMsgTempState.Show)
                                                {
                                                    canSend1 = true;
                                                }
                                                else
                                                {
                                                    canSend1 = false;
                                                }
                                            }
                                        }

                                    }
                                    else if (_WorkContext.AuthType == ((int)WeixinAuthType.ZSJY))
                                    {
                                        categoryTempObj = tempService.FindWxPushMsgCategoryTemplateInfo("LPKFHTZ", _WorkContext.CompID);
                                        if (categoryTempObj != null && !string.IsNullOrWhiteSpace(categoryTempObj.id) && categoryTempObj.state == (int)WxPushMsgTempState.Show)
                                        {
                                            canSend1 = true;
                                        }
                                        else
                                        {
                                            canSend1 = false;
                                        }
                                    }

                                    if (canSend1)
                                    {
                                        // The member's level is read by LevelID, and a null
                                        // LevelID is searched as an empty string. If no level is
                                        // found, LevelName is empty.
                                        var levelObj = _GarvetraDapperHelper.Instance.Single<MemberLevel>(string.Format("SELECT * FROM tbl_member_level where Id = '{0}'", global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(memObj.LevelID ?? "")));
                                        // The gift-card code and name come from the first matching
                                        // log and gift card. Each one that is missing becomes an
                                        // empty string.
                                        var logObj = _MarketingGiftcardLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.GiftCardID == info.GiftCardID);
                                        var giftObj = _MarketingGiftcardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == info.GiftCardID);
                                        var sendParas = new SendCategoryTemplateDto() {
                                            CardName = memObj.CardName,
                                            Sex = memObj.Sex == 0 ? "女" : memObj.Sex == 1 ? "男" : "保密",
                                            CardID = memObj.CardID,
                                            EndCardID = memObj.CardID.Length > 3 ? memObj.CardID.Substring(memObj.CardID.Length - 3) : memObj.CardID,
                                            PlateNumber = memObj.PlateNumber,
                                            LevelName = levelObj == null ? "" : levelObj.LevelName,
                                            Money = account.Money,
                                            Point = account.Point,
                                            ShopName = _WorkContext.ShopName,
                                            GiftCardCode = logObj == null ? "" : logObj.GiftCardCode,
                                            GiftCardName = giftObj == null ? "" : giftObj.GiftCardName,
                                            GiftCardWriteOffCode = info.GiftCardCode,
                                            LogisticsCode = info.ExpressNo,
                                            LogisticsName = info.ExpressName,
                                            CreateTime = DateTime.Now.ToLongValue(),
                                        };
                                        // Unlike the template message, this one is sent once, with
                                        // the top-level courier fields, even when there are
                                        // several parcels.
                                        var sendresult = tempService.SendCategoryTemplate(sendParas, openId, _WorkContext.OriginalAppID, "LPKFHTZ", categoryTempObj.temp_code, "");

                                        // A failed send is written to the Redis log with the error
                                        // code and message, and nothing is thrown.
                                        if (!sendresult.IsSuccess)
                                        {
                                            LoggerHelper.Redis("模板消息" + "LPKFHTZ" + "发送失败token:" + _WorkContext.OriginalAppID + ",code:" + sendresult.errcode + ",msg:" + sendresult.ChineseMessage + "企业ID：" + _WorkContext.CompID);
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    LoggerHelper.Error(string.Format("类目消息模板{0}发送失败：{1}", "LPKFHTZ", ex.Message), ex);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Error("礼品卡发货微信通知结果：\n" + ex.Message, ex);
                        }

                        #endregion
                    }
                }

            }

            // The result shows only the outcome of the commit. Notice failures are only logged.
            return result;
        }

        public ToResultJson GetExpressInfos(string id)
        {
            // The parsed number is used to find the write-off record. The raw id text is compared
            // with GiftCardWriteoffID, so rows match only when the text equals the stored decimal
            // form.
            long Id = id.ToLong();//主键
            var logObj = _MarketingGiftCardWriteOffLogRepository.Find(p => p.Id == Id && p.CompID == _WorkContext.CompID);
            var logExpress = _MarketingGiftCardExpressRepository.Filter(it => it.CompID == _WorkContext.CompID && it.GiftCardWriteoffID == id).ToList();
            // With no parcel rows, the write-off record's own courier fields are returned as one
            // parcel, with Id set to the record's id. If the record is also missing, the list
            // stays empty.
            if (logExpress == null || !logExpress.Any())
            {
                logExpress = new List<MarketingGiftCardExpress>();
                if (logObj != null)
                {
                    logExpress.Add(new MarketingGiftCardExpress()
                    {
                        ExpressCode = logObj.ExpressCode,
                        ExpressName = logObj.ExpressName,
                        ExpressNo = logObj.ExpressNo,
                        GiftCardID = logObj.GiftCardID,
                        CompID = logObj.CompID,
                        CreateTime = logObj.CreateTime,
                        CreateUid = logObj.CreateUid,
                        GiftCardWriteoffID = logObj.Id.ToString(),
                        Id = logObj.Id.ToString(),
                        ShopID = logObj.ShopID,
                        WriteOffMemID = logObj.WriteOffMemID
                    });
                }
            }

            // The status is always 1, even when nothing is found. ConsigneeMobile goes in extend
            // and is null when the record does not exist.
            return new ToResultJson(1, "000000", "", logExpress) { data = logExpress, extend = new { ConsigneeMobile = logObj == null ? null : logObj.ConsigneeMobile } };
        }
    }
}
