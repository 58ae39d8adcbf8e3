/*
 * Marks gift card write-off records as delivered, either one at a time when goods are picked up or
 * in bulk from imported rows that carry express details. TakeGiftCard checks that the record
 * belongs to the current company and is waiting for pickup. It updates and commits the record, and
 * only after a successful commit does it try to send an SMS, a legacy WeChat template message and
 * a category template message. ImportGiftCard validates every row and collects row-numbered
 * errors. It commits only when no row failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Dapper;
using Luck.Server.Application;
using Luck.Common.Log4Net;
using Newtonsoft.Json;
using Luck.Weixin.DTO;
using Luck.Weixin.Application;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 功能描述：礼品卡核销记录
    /// </summary>
    public partial class MarketingGiftcardService : ServiceBase
    {
        /// <summary>
        /// 确认已收货
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson TakeGiftCard(MarketingGiftCardLogDeliverDto dto)
        {
            // Starts as an error with code "009902", so a failed commit returns this code with an
            // error status; only a successful commit replaces the code with "000000".
            ToResultJson ret = new ToResultJson((int)ActionStatus.Error, "009902");
            // long.Parse throws FormatException or OverflowException on a non-numeric or
            // out-of-range Id, instead of returning an error result.
            long wologId = long.Parse(dto.Id);
            // Filtering on CompID as well as Id means a record of another company is reported as
            // missing, not changed.
            MarketingGiftCardWriteOffLog info = _MarketingGiftCardWriteOffLogRepository.Find(p => p.Id == wologId && p.CompID == _WorkContext.CompID);
            if (info == null)
            {
                return new ToResultJson((int)ActionStatus.Error, "009905", "礼品卡记录信息不存在");
            }
            // Only records in the WaitTake state may be delivered here; the import path below
            // requires WaitDeliver instead.
            if (info.GiftCardState != (int)EnumGiftCardState.WaitTake)
            {
                return new ToResultJson((int)ActionStatus.Error, "009904", "核销记录状态不是待提货");
            }
            info.GiftCardState = (int)EnumGiftCardState.Delivered;
            info.DeliveryTime = System.DateTime.Now.ToLongValue();
            info.DeliveryUid = _WorkContext.UID;
            _MarketingGiftCardWriteOffLogRepository.Update(info);
            // The commit result alone decides the returned status; none of the notifications below
            // can change it.
            int state = _UnitOfWork.Commit() ? (int)ActionStatus.OK : (int)ActionStatus.Error;
            ret.status = state;
            if (state == (int)ActionStatus.OK)
            {
                
                ret.code = "000000";
                //发送提货通知短信
                SMSMsgTemplateOutputDto tempMsgInfo = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("THTZ");
                SysConsumeConfig item = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
                // The SMS is sent only when the context allows SMS, the company config uses system
                // SMS, the "THTZ" template exists and is enabled, and the record has a consignee
                // mobile.
                if (_WorkContext.SmsState > 0 && item.IsSystemSMS == 1 && tempMsgInfo != null && tempMsgInfo.IsAble == 1 && !string.IsNullOrEmpty(info.ConsigneeMobile))
                {
                    var keyValuePairs = new Dictionary<string, string>();
                    // The only placeholder filled is the pickup time, formatted to the minute, for
                    // example "2024-03-05 14:30".
                    keyValuePairs.Add("提货时间", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));                  
                    new SmsSendHelper(_WorkContext).SendSysSMS("THTZ", keyValuePairs, info.ConsigneeMobile);
                }

                #region 发送微信通知
                if (!string.IsNullOrWhiteSpace(info.WriteOffMemID))
                {
                    var memInfo = new MemCardService(_WorkContext).GetByID(info.WriteOffMemID);
                    // A member whose card number is exactly "0000" gets no WeChat notification.
                    if (memInfo != null && memInfo.CardID != "0000")
                    {
                        // The account is read before the try block and is only used later for the
                        // balance and points in the category template message.
                        MemberAccount account = new MemberAccountService(_WorkContext).GetByMemID(memInfo.Id);
                        // Any exception in the WeChat part is logged and swallowed, because the
                        // delivery is already committed and the method should still report
                        // success.
                        try
                        {
                            WxMemberService svcWx = new WxMemberService(_WorkContext);

                            string opid = svcWx.GetOpenID(memInfo.Id, _WorkContext.AuthorizerAppID, 0);   //用户openid
                            // Both WeChat channels need an openid for the member and both app IDs
                            // in the context; if any of them is blank, nothing is sent.
                            if (!string.IsNullOrWhiteSpace(opid) && !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                            {
                                WxPushMsgTemplateService svcT = new WxPushMsgTemplateService(_WorkContext);
                                var msginfo = svcT.GetTemplateMsg(_WorkContext.CompID, "LPKTHTZ");

                                bool state2 = false;
                                if (!string.IsNullOrWhiteSpace(msginfo.Id) && msginfo.State == 1)
                                {
                                    state2 = true;
                                    // When AuthType is 1, the local template is replaced by the
                                    // third-party lookup, and the send then depends only on that
                                    // template being present and enabled.
                                    if (_WorkContext.AuthType == 1)
                                    {
                                        //通过第三方公众号推送
                                         msginfo = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("LPKTHTZ", _WorkContext.CompID);

                                        if (!string.IsNullOrWhiteSpace(msginfo.Id) && msginfo.State == 1)
                                        {
                                            state2 = true;
                                        }
                                        else
                                        {
                                            state2 = false;
                                        }
                                    }
                                }

                                if (state2)
                                {
                                    string strGoodsName = "";
                                    // Goods names of all detail rows are joined, each followed by
                                    // ";", for example "Tea;Cake;".
                                    if (_MarketingGiftCardWriteOffDetailRepository.Contains(p => p.CompID == _WorkContext.CompID && p.GiftCardWriteOffLogID == info.Id))
                                    {
                                        foreach (MarketingGiftCardWriteOffDetail detail in _MarketingGiftCardWriteOffDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardWriteOffLogID == info.Id))

                                        {
                                            strGoodsName += detail.GoodsName + ";";
                                        }

                                    }
                                    // A default ShopInfo is used when the record has no shop, so
                                    // the shop fields in the message stay at their defaults.
                                    ShopInfo shop = new ShopInfo();
                                    if (!string.IsNullOrWhiteSpace(info.ShopID))
                                    {
                                        shop = new ShopInfoService(_WorkContext).GetByID(info.ShopID);
                                    }
                                    dynamic model = new System.Dynamic.ExpandoObject();
                                    model.GoodsName = strGoodsName;
                                    model.ShopName = shop.ShopName;
                                    model.ShopAddress = shop.Address;
                                    model.ShopPhone = shop.LinkMobile;
                                    ErrorMessage ret2 = svcT.GetWaChartNew(model, "LPKTHTZ", memInfo, opid, msginfo.Token, msginfo.TempCode, null);

                                    Luck.Common.Log4Net.LoggerHelper.Info("礼品卡提货微信通知结果：\n" + JsonConvert.SerializeObject(ret2));
                                }

                                #region 发送新模板消息

                                // This block has its own try, so a failure in the category message
                                // is logged separately and does not skip anything else. It runs
                                // whether or not the legacy message above was sent.
                                try
                                {
                                    #region 类目模板消息发送

                                    WxPushMsgCategoryTemplate tempalte = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("LPKTHTZ");

                                    var isSend = false;
                                    // Rule for sending: with a local template, it must be enabled,
                                    // and with AuthType 1 the third-party template must also be
                                    // enabled. Without a local template, only AuthType 1 can send,
                                    // using the third-party template found below.
                                    if (tempalte != null)
                                    {
                                        if (!string.IsNullOrWhiteSpace(tempalte.id) && tempalte.state == (int)EnumWxMsgTemplateState.Able)
                                        {
                                            isSend = true;

                                            if (_WorkContext.AuthType == 1)
                                            {
                                                //通过第三方公众号推送
                                                var itemThr = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("LPKTHTZ", _WorkContext.CompID);

                                                if (itemThr != null&&!string.IsNullOrWhiteSpace(itemThr.id) && itemThr.state == (int)EnumWxMsgTemplateState.Able)
                                                {
                                                    isSend = true;
                                                }
                                                else
                                                {
                                                    isSend = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (_WorkContext.AuthType == 1)
                                        {
                                            //通过第三方公众号推送
                                            tempalte = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("LPKTHTZ", _WorkContext.CompID);

                                            if (tempalte != null && !string.IsNullOrWhiteSpace(tempalte.id) && tempalte.state == (int)EnumWxMsgTemplateState.Able)
                                            {
                                                isSend = true;
                                            }
                                            else
                                            {
                                                isSend = false;
                                            }
                                        }
                                    }

                                    if (isSend)
                                    {
                                        string sql = $@"SELECT * FROM tbl_member_level where Id = '{memInfo.LevelID}'";
                                        // When no level is found, the level name falls back to an
                                        // empty string below.
                                        var level = _GarvetraDapperHelper.Instance.Single<MemberLevel>(sql);

                                        // The gift card log is matched by company and gift card ID
                                        // only, so the first match supplies the card code; the
                                        // code falls back to empty when none exists.
                                        var giftcardLogInfo =  _MarketingGiftcardLogRepository.Find(p=>p.CompID== _WorkContext.CompID && p.GiftCardID== info.GiftCardID);

                                        var giftcarInfo = _MarketingGiftcardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == info.GiftCardID);

                                        SendCategoryTemplateDto model = new SendCategoryTemplateDto();
                                        model.CardName = memInfo.CardName;

                                        // Maps Female to "女" and Male to "男"; any other value
                                        // becomes "保密".
                                        model.Sex = memInfo.Sex == (int)EnumSex.Female ? "女" : (memInfo.Sex == (int)EnumSex.Male ? "男" : "保密");
                                        model.CardID = memInfo.CardID;

                                        // Keeps the last three characters of the card number, for
                                        // example "A12345" gives "345". A number of three
                                        // characters or fewer, such as "12", is used whole.
                                        model.EndCardID = memInfo.CardID.Length > 3 ? memInfo.CardID.Substring(memInfo.CardID.Length - 3) : memInfo.CardID;

                                        model.PlateNumber = memInfo.PlateNumber;
                                        model.LevelName = level == null ? "" : level.LevelName;
                                        model.Money = account.Money;
                                        model.Point = account.Point;

                                        model.ShopName = _WorkContext.ShopName;

                                        model.GiftCardCode = giftcardLogInfo==null?"": giftcardLogInfo.GiftCardCode;

                                        model.GiftCardName = giftcarInfo == null ? "" : giftcarInfo.GiftCardName; ;
                                        model.GiftCardWriteOffCode = info.GiftCardCode;
                                        model.CreateTime = System.DateTime.Now.ToLongValue();

                                        // Sends with the temp_code of whichever template object
                                        // ended up in tempalte, together with the openid and the
                                        // original app ID.
                                        var ret3 = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(model, opid, _WorkContext.OriginalAppID,
                                               "LPKTHTZ", tempalte.temp_code, "");

                                        // A failed send is only logged with its error code and
                                        // message; it does not affect the method result.
                                        if (!ret3.IsSuccess)
                                        {
                                            LoggerHelper.Redis($"模板消息LPKTHTZ发送失败token:{_WorkContext.OriginalAppID},code:{ret3.errcode},msg:{ret3.ChineseMessage}" + $"企业ID：{_WorkContext.CompID}");
                                        }
                                    }

                                    #endregion
                                }
                                catch (System.Exception ex2)
                                {
                                    LoggerHelper.Error($"类目消息模板LPKTHTZ发送失败：{ex2.Message}", ex2);
                                }
                                #endregion
                            }
                        }
                        catch (Exception ex)
                        {
                            Luck.Common.Log4Net.LoggerHelper.Error("礼品卡提货微信通知结果：\n" + ex.Message, ex);
                        }
                    }
                }
                #endregion
            }
            return ret;
        }

        /// <summary>
        /// 导入发货
        /// </summary>
        public bool ImportGiftCard(List<ImportGiftCardLogDeliverDto> list, ref Dictionary<string, string> dicErr)
        {
            // An empty or null list returns true without touching the database.
            var blresult = true;
            if (list != null && list.Count > 0)
            {
                List<MarketingGiftCardWriteOffLog> listWriteOffInfo = new List<MarketingGiftCardWriteOffLog>();
                // Error keys are row numbers that start at 2 and advance on every row.
                int line = 2;
                foreach (var item in list)
                {
                    // Every row whose ID occurs more than once is rejected. For example, ID "15"
                    // on rows 2 and 5 gives errors under keys "2" and "5".
                    if (list.Where(x => x.WriteOffLogID == item.WriteOffLogID).ToList().Count > 1)
                    {
                        // This row writes through the indexer, while the other errors use Add.
                        dicErr[line.ToString()] = string.Format("核销记录ID({0})有重复 ", item.WriteOffLogID);
                        line++;
                        blresult = false;
                        continue;
                    }
                    // The ID must parse as a long; a non-numeric value is reported as a row error.
                    long wologId;
                    if (!long.TryParse(item.WriteOffLogID, out wologId))
                    {
                        dicErr.Add(line.ToString(), string.Format("第 {0} 行 : 核销记录({1})不存在 ", line.ToString(), item.WriteOffLogID));
                        line++;
                        blresult = false;
                        continue;
                    }
                    // Like the single-record path, the lookup is restricted to the current
                    // company.
                    MarketingGiftCardWriteOffLog info = _MarketingGiftCardWriteOffLogRepository.Single(p => p.Id == wologId && p.CompID == _WorkContext.CompID, true);
                    if (info == null)
                    {
                        dicErr.Add(line.ToString(), string.Format("第 {0} 行 : 核销记录({1})不存在 ", line.ToString(), item.WriteOffLogID));
                        line++;
                        blresult = false;
                        continue;
                    }
                    // Only WaitDeliver records can be shipped by import. A record already
                    // delivered or waiting for pickup is reported as an error for its row.
                    if (info.GiftCardState != (int)EnumGiftCardState.WaitDeliver)
                    {
                        dicErr.Add(line.ToString(), string.Format("第 {0} 行 : 核销记录({1})状态不是待发货 ", line.ToString(), item.WriteOffLogID));
                        line++;
                        blresult = false;
                        continue;
                    }
                    // After the first failed row, later rows are still validated and reported but
                    // no longer updated. For example, with rows 2 to 4, a non-numeric ID on row 3
                    // leaves row 4 unchanged, and the method returns false.
                    if (blresult)
                    {
                        info.ExpressNo = item.ExpressNo;
                        info.ExpressName = item.ExpressName;
                        info.ExpressCode = item.ExpressCode;
                        // Shipping moves the record straight to Delivered and stamps the delivery
                        // time and user, just as a pickup does.
                        info.GiftCardState = (int)EnumGiftCardState.Delivered;
                        info.DeliveryTime = System.DateTime.Now.ToLongValue();
                        info.DeliveryUid = _WorkContext.UID;
                        _MarketingGiftCardWriteOffLogRepository.Update(info);
                        // Only records updated in this pass are collected for the SMS step after
                        // the commit.
                        listWriteOffInfo.Add(info);
                    }
                    line++;
                }
                // The commit happens only when every row passed, so a single bad row means no
                // updates from this import are committed.
                if (blresult)
                {
                    blresult = _UnitOfWork.Commit();
                    // SenSMS receives the collected records after the commit call. The log entry
                    // stores 1 when the commit succeeded and 0 otherwise.
                    SenSMS(listWriteOffInfo);
                    CreateLog(null, list, ActionsType.import, I18n.T("礼品卡发货", "zh_CN"), "礼品卡发货导入", Convert.ToByte(blresult ? 1 : 0));
                }
            }
            // Returns false on any row error or on a failed commit; the row errors are in dicErr,
            // keyed by row number.
            return blresult;
        }
    }
}
