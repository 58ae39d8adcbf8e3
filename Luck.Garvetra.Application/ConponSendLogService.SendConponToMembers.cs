/*
 * Issues one coupon to a set of member cards and then notifies the holders by SMS and WeChat. It
 * first checks the notification prerequisites, then loads the coupon and fills the placeholders in
 * the message text. It hands the matched cards to CommonSendConpon, which fills the SMS
 * dictionary, the ticket list and the voucher number by reference, and then commits the unit of
 * work. On success, SMS goes out in one batch and WeChat messages go out per ticket. On commit
 * failure, the issued count is added back onto a Redis list keyed by company code and coupon ID.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Threading;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 优惠券接收记录
    /// </summary>
    public partial class ConponSendLogService : ServiceBase
    {
        /// <summary>
        /// 优惠券群发  券，促销等
        /// </summary>
        /// <param name="ids">会员卡ID组/1,2,3,</param>
        /// <param name="content">文案</param>
        /// <param name="volumeId">优惠券ID</param>
        /// <param name="WxNotice">是否微信通知：0关闭1启用</param>
        /// <param name="ShortNotice">是否短信通知：0关闭1启用</param>
        public ToResultJson SendConpon(string ids, string content, string volumeId,int WxNotice,int ShortNotice)
        {
            // retJson carries the commit status, but most exits build a fresh ToResultJson instead
            // of returning this one.
            ToResultJson retJson = new ToResultJson();
            WxPushMsgTemplateService wxPushMsgTemplateService = new WxPushMsgTemplateService(_WorkContext);
            // The ids "1,2,3," lose the trailing comma and split into three ids. allId.Length is
            // the count used for the SMS quota check, and an empty ids string still yields one
            // empty element.
            string[] allId = ids.TrimEnd(',').Split(',');
            if (ShortNotice == 1) //短信通知
            {
                // Every SMS check below returns before any coupon is issued, so a rejected request
                // changes nothing.
                if (_WorkContext.SmsState == 0)
                {
                    return new ToResultJson(0, "009902", "未开通短信功能");
                }
                else
                {
                    // The YHQQFTZ template only blocks sending when it exists and is disabled; a
                    // missing template lets SMS proceed.
                    var smsTemplateMsg = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("YHQQFTZ");
                    if (smsTemplateMsg != null) //模版存在，才验证是否开启
                    {
                        if (smsTemplateMsg.IsAble == 0)
                        {
                            return new ToResultJson(0, "009902", "未启用群发优惠券短信通知");
                        }
                    }
                }
               
                if (String.IsNullOrEmpty(_WorkContext.SmsEvent))
                {
                    // An empty SmsEvent is rejected with 140204.
                    return new ToResultJson(0, "140204");
                }

                // The shop's MessageNumber must cover one message per requested id; with 5 ids and
                // a MessageNumber of 3 the call returns 140203.
                List<Luck.Garvetra.Domain.Entities.ShopInfo> shopInfo =_ShopRepository.Get(p => p.CompID == _WorkContext.CompID && p.Id == _WorkContext.ShopID);
                if(shopInfo!=null&&shopInfo[0].MessageNumber< allId.Length)
                {
                    return new ToResultJson(0, "140203");
                }
            }

            if (WxNotice == 1) //微信通知
            {
                // WeChat notification needs an authorised AuthorizerAppID and an existing HYYHQZS
                // template, otherwise 140206 or 140205 is returned.
                if (string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID))
                {
                    return new ToResultJson(0, "140206"); //请先授权微信公众号或小程序
                }

                if (wxPushMsgTemplateService.GetTemplateMsg(_WorkContext.CompID, "HYYHQZS") == null)
                {
                    return new ToResultJson(0, "140205"); //请先添加默认模板消息
                }
            }
                 
            
            // All helper services share the same _WorkContext, so they act for the same company
            // and shop.
            ConponService culSra = new ConponService(_WorkContext);
            ShopInfoService shopService = new ShopInfoService(_WorkContext);
            MemCardService memCardCul = new MemCardService(_WorkContext);
            WxCardTicketService wxCardTicketService = new WxCardTicketService(_WorkContext);
            WxMemberService wxMemberService = new WxMemberService(_WorkContext);
            SmsSendHelper smsHelper = new SmsSendHelper(_WorkContext);

            ConponInfo volumeInfo = culSra.GetByID(volumeId);
            // A missing coupon, or one with IsDelete other than 0, falls through to 140001 at the
            // end.
            if (volumeInfo != null && volumeInfo.IsDelete == 0)
            {
              
                // ValidDateText stays empty for any ValidType other than 1 to 4, so [有效期] would
                // then be replaced by an empty string.
                string ValidDateText ="";
                if (volumeInfo.ValidType == 1)
                {
                    ValidDateText = "永久有效";
                }
                else if (volumeInfo.ValidType == 2)
                {
                    // The first eight characters of the stored value get dashes after positions 4
                    // and 6, so yyyyMMdd becomes yyyy-MM-dd. The second Insert uses index 7
                    // because the first dash already shifted the text by one.
                    string start = volumeInfo.ValidStartTime.ToString().Substring(0, 8).Insert(4, "-").Insert(7, "-");
                    string end = volumeInfo.ValidEndTime.ToString().Substring(0, 8).Insert(4, "-").Insert(7, "-");
                    ValidDateText= start + "至" +  end;
                }
                else if (volumeInfo.ValidType == 3)
                {
                    // For ValidType 3 the range starts today and ends ValidDays days later.
                    string start = DateTime.Now.ToString("yyyy-MM-dd");
                    string end = DateTime.Now.AddDays(volumeInfo.ValidDays).ToString("yyyy-MM-dd");
                    ValidDateText = start + "至" + end;
                }
                else if (volumeInfo.ValidType == 4)
                {
                    // For ValidType 4 the range starts tomorrow; with ValidDays 7 it runs from one
                    // day to eight days after now.
                    string start = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                    string end = DateTime.Now.AddDays(volumeInfo.ValidDays+1).ToString("yyyy-MM-dd");
                    ValidDateText = start + "至" + end;
                }
                // Each placeholder is replaced everywhere it occurs in content.
                content = content.Contains("[有效期]") ? content.Replace("[有效期]", ValidDateText) : content;
                content = content.Contains("[公司]") ? content.Replace("[公司]",_WorkContext.ShopName) : content;
                // The shop phone lookup runs only when [店面电话] is present in the text.
                content = content.Contains("[店面电话]") ? content.Replace("[店面电话]", shopService.GetByID(_WorkContext.ShopID).LinkMobile) : content;
                content = content.Contains("[券名]") ? content.Replace("[券名]", volumeInfo.Title) : content;
                content = content.Contains("[最低消费]") ? content.Replace("[最低消费]", volumeInfo.WithUseAmount.ToString("#0.00")) : content;

                //发送优惠券
                Dictionary<string, string> dicSmsInfo = new Dictionary<string, string>();
                // lisSendClassId records the coupon and quantity issued here, so the Redis counter
                // can be restored if the commit fails.
                List<object> lisSendClassId = new List<object>();

                // lisTicketCard is filled by CommonSendConpon and drives the per-member WeChat
                // messages later.
                List<object> lisTicketCard = new List<object>();
                

                // Cards from another company, deleted cards and unknown ids are dropped silently,
                // so memCards can hold fewer entries than allId.
                List<MemCard> memCards = _MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && allId.Contains(p.Id) && p.IsDelete == 0);
              

                if (memCards != null && memCards.Any())
                {
                    // voucherno comes back through ref; a non-empty value makes the method return
                    // 140202 before anything is committed.
                    string voucherno = "";

                    DateTime dtNow = DateTime.Now;
                    string strPhyCardID = "";
                    CommonSendConpon(volumeInfo, 1, memCards, strPhyCardID, dtNow, 0, ref content, ref dicSmsInfo, ref lisTicketCard, ref voucherno);
                    if (!string.IsNullOrWhiteSpace(voucherno))
                    {
                        return new ToResultJson(0, "140202");
                    }
                    //锁定布券数量
                    dynamic obj = new ExpandoObject();
                    obj.ConponID = volumeInfo.Id;
                    obj.Qty = memCards.Count();
                    lisSendClassId.Add(obj);
                    
                }

                // The commit runs even when no card matched, and in that case the success path
                // sends no notifications.
                retJson.status = _UnitOfWork.Commit() ? 1 : 0;

                //发送日志记录  
                CreateLog(null, volumeInfo, ActionsType.Add, I18n.T("优惠券发送"), "", (byte)retJson.status);

                if (retJson.status == 1)
                {
                    string errorMessage = "";
                    if (ShortNotice == 1) //短信通知
                    {
                        // This second SMS check returns after the commit, so the issued coupons
                        // stay in place even though the caller gets 009902.
                        if (_WorkContext.SmsState == 0)
                        {
                            return new ToResultJson(0, "009902", "未开通短信功能");
                        }
                        else
                        {
                            // SendEventSMS sends the whole dicSmsInfo batch in one call.
                            if (!smsHelper.SendEventSMS(dicSmsInfo, out errorMessage))
                            {
                                retJson.status = 0;
                            }
                        }
                    }

                    //发送微信通知
                    if (WxNotice ==1 && !string.IsNullOrWhiteSpace( _WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                    {
                        if (lisTicketCard != null && lisTicketCard.Count > 0)
                        {
                            WxPushMsgTemplateOutputDto dtoTemplate = wxPushMsgTemplateService.GetTemplateMsg(_WorkContext.CompID, "HYYHQZS");
                            bool hasSendTempMsg = false;

                            // The standard template is enabled only when it has an Id and State is
                            // 1. The group-account lookup for AuthType 1 is reached only after
                            // that first check passes, and it then decides on its own.
                            if (!string.IsNullOrWhiteSpace(dtoTemplate.Id) && dtoTemplate.State == 1)
                            {
                                hasSendTempMsg = true ;

                                //解决集团权限账号问题
                                if(_WorkContext.AuthType==1)
                                {
                                    // For AuthType 1, dtoTemplate is replaced, so the group
                                    // record's Token and TempCode are the ones used when sending.
                                    dtoTemplate = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYYHQZS", _WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(dtoTemplate.Id) && dtoTemplate.State == 1)
                                    {
                                        hasSendTempMsg = true;
                                    }
                                    else
                                    {
                                        hasSendTempMsg = false;
                                    }
                                }
                            }

                            // The category template is tried on its own, so a member can receive
                            // the standard message, the category message, both or neither.
                            bool hasSendTempMsgCate = false;
                            string cate_temp_code = string.Empty;
                            try
                            {
                                //模板类目查询
                                WxPushMsgCategoryTemplate wxPushMsgCategoryTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("HYYHQDZTZ");
                                if (wxPushMsgCategoryTemplate != null)
                                {
                                    // When the store-level category template is enabled, its
                                    // temp_code is used. For AuthType 1 the group record must also
                                    // be enabled, but its temp_code is not used.
                                    if (!string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplate.id) && wxPushMsgCategoryTemplate.state == 1)
                                    {
                                        hasSendTempMsgCate = true;
                                        cate_temp_code = wxPushMsgCategoryTemplate.temp_code;

                                        //解决集团权限账号问题
                                        if (_WorkContext.AuthType == 1)
                                        {
                                            WxPushMsgCategoryTemplate wxPushMsgCategoryTemplateJT = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                            if (wxPushMsgCategoryTemplateJT != null && !string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplateJT.id) && wxPushMsgCategoryTemplateJT.state == 1)
                                            {
                                                hasSendTempMsgCate = true;
                                            }
                                            else
                                            {
                                                hasSendTempMsgCate = false;
                                            }
                                        }
                                    }
                                }
                                else if (_WorkContext.AuthType == 1)//解决集团权限账号问题
                                {
                                    // When no store-level category template exists, AuthType 1
                                    // falls back to the group record, which then supplies
                                    // temp_code.
                                    wxPushMsgCategoryTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                    if (wxPushMsgCategoryTemplate != null && !string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplate.id) && wxPushMsgCategoryTemplate.state == 1)
                                    {
                                        cate_temp_code = wxPushMsgCategoryTemplate.temp_code;
                                        hasSendTempMsgCate = true;
                                    }
                                    else
                                    {
                                        hasSendTempMsgCate = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed lookup is logged and keeps whatever flags were set
                                // before the exception, so the standard message can still be sent.
                                LoggerHelper.Error("查询类目消息模板失败:" + ex.Message, ex);
                            }

                            if (hasSendTempMsg || hasSendTempMsgCate)
                            {
                                foreach (dynamic item in lisTicketCard)
                                {
                                    // The standard template result is not checked, and errors it
                                    // reports are not logged here.
                                    if (hasSendTempMsg)
                                    {
                                        dynamic msg = new ExpandoObject();
                                        msg.title = volumeInfo.Title;
                                        msg.code = item.Code;
                                        msg.card_id = item.CardId;
                                        ErrorMessage errorMessage1 = wxPushMsgTemplateService.GetWaChartNew(msg, "HYYHQZS", item.Member, item.OpenId, dtoTemplate.Token, dtoTemplate.TempCode, null);

                                    }

                                    // The try sits inside the loop, so a failure for one member is
                                    // logged and the loop moves on to the next.
                                    try
                                    {
                                        //模板类目消息发送
                                        if (hasSendTempMsgCate && (!string.IsNullOrWhiteSpace(item.OpenId)))
                                        {
                                            // The card is matched by CardID against the ticket's
                                            // CardId, not by record Id.
                                            MemCard memCardModel = memCards.Where(s => s.CardID == item.CardId)?.FirstOrDefault()  ;
                                            // The level is read with a parameterised query; a
                                            // missing level gives an empty LevelName.
                                            MemberLevel memberLevelModel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("SELECT * FROM tbl_member_level where Id = @Id", new { Id = memCardModel.LevelID });

                                            SendCategoryTemplateDto dtoMemberLevel = new SendCategoryTemplateDto()
                                            {
                                                CardName = memCardModel.CardName,
                                                Sex = memCardModel.Sex == 0 ? "女" : memCardModel.Sex == 1 ? "男" : "保密",
                                                CardID = memCardModel.CardID,
                                                EndCardID = memCardModel.CardID.Length > 3 ? memCardModel.CardID.Substring(memCardModel.CardID.Length - 3) : memCardModel.CardID,
                                                PlateNumber = memCardModel.PlateNumber,
                                                LevelName = memberLevelModel == null ? "" : memberLevelModel.LevelName,
                                                CreateTime = DateTime.Now.ToLongValue(),
                                                ShopName = _WorkContext.ShopName,
                                                ConponName= item.Title,
                                                ConponCode = item.Code,
                                                ConponContent = item.Content,
                                                BecomeDueTime= item.BecomeDueTime

                                            };

                                            ErrorMessage errorMessage1 = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(dtoMemberLevel, item.OpenId, _WorkContext.OriginalAppID, "HYYHQDZTZ", cate_temp_code);

                                            if (!errorMessage1.IsSuccess)
                                            {
                                                // Failures reported by the send call are logged with
                                                // the error code, the coupon code and the company
                                                // ID, and do not stop the loop.
                                                LoggerHelper.Redis("模板消息HYYHQDZTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + errorMessage1.errcode.ToString() + ",msg:" + errorMessage1.ChineseMessage+",优惠券券号："+ dtoMemberLevel.ConponCode +"企业ID："+ _WorkContext.CompID);
                                            }

                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerHelper.Error("模板消息HYYHQDZTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + ex.Message, ex);
                                    }
                                }
                            }
                        }
                    }

                    // The success code is returned once the commit succeeded.
                    return new ToResultJson(1, "000000");
                }
                else
                {
                    //优惠券部分发送失败，扣除发送数量
                    try
                    {
                        // The per-coupon Redis list holds the remaining quantity; this block adds
                        // back the quantity that was issued but not committed.
                        if (lisSendClassId != null && lisSendClassId.Any())
                        {
                            foreach (dynamic item in lisSendClassId)
                            {
                                // An empty pop means no value is in the list right now, so the
                                // loop sleeps one second and retries, blocking the request until a
                                // value appears.
                                string recID = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                                while (string.IsNullOrWhiteSpace(recID))
                                {
                                    Thread.Sleep(1000);
                                    recID = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                                };

                                int conponQty = 0;
                                int hasSendCount = 0;

                                // An unparsable popped value counts as 0. For example, a popped
                                // "40" plus a Qty of 5 pushes 45 back onto the right end of the
                                // list.
                                int.TryParse(recID, out conponQty);
                                int.TryParse(item.Qty.ToString(), out hasSendCount);
                                var sumQty = conponQty + hasSendCount;

                                LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID), sumQty);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A Redis error here is logged and the method still returns the failure
                        // result below.
                        LoggerHelper.Error("发送优惠券--提交失败 加回优惠券组:" + ex.Message, ex);
                    }
                    // The commit failed, so the caller gets 009902 whatever happened in the
                    // restore step.
                    return new ToResultJson(0, "009902");
                }
            }
            else
            {
                // Returned when the coupon is missing or marked deleted, before any card is read.
                return new ToResultJson(0, "140001");
            }
        }
    }
}
