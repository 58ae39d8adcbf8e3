/*
 * Sends WeChat category template messages to a member: a points-change notice (key HYJFBDTZ) and
 * coupon-arrival notices (key HYYHQDZTZ). Both senders follow the same path. They resolve the
 * member's openid under the authorizer app and decide whether the template is switched on. They
 * then build a SendCategoryTemplateDto from the member card and level and hand it to
 * WxPushMsgCategoryTemplateService with the original app ID. Send failures and exceptions are
 * logged and swallowed. EscapeSqlValue prepares values that are spliced into the quoted SQL
 * strings, and JudgeIsAnnual is a separate predicate over service logs.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using LuckCore = Luck.Common.Core;
using GarvetraDomain = Luck.Garvetra.Domain;
using ServerDto = Luck.Server.DTO;
using ServerApplication = Luck.Server.Application;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 此类是提供后台管理系统业务层,和单个表的curd操作无关联关系
    /// </summary>
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// 发送分类模板消息---会员积分变动通知
        /// </summary>
        /// <param name="pointLog"></param>
        /// <returns></returns> 
        public int SendWxCategoryTemplateInfo(GarvetraDomain.Entities.PointLog pointLog)
        {
            // Any exception outside the inner send block is logged here, so this method never
            // throws to its caller.
            try
            {
                // Both IDs are required because AuthorizerAppID is used to look up the openid and
                // OriginalAppID is passed to the send call. If either is blank, nothing is sent.
                if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                {
                    var wxMemberService = new WxMemberService(_WorkContext);
                    // The card's MemID identifies the member. A blank openid means the member
                    // cannot be reached, so the method skips straight to returning 1.
                    string openId = wxMemberService.GetOpenID(pointLog.MemID, _WorkContext.AuthorizerAppID);
                    if (!string.IsNullOrWhiteSpace(openId))
                    {
                        var IsSend = false;
                        var tempKey = string.Empty;
                        // This looks up the template record for the key. A record counts as
                        // enabled only if it has a non-blank id and state equals 1.
                        var cmodel = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("HYJFBDTZ");
                        if (cmodel != null)
                        {
                            if (!string.IsNullOrWhiteSpace(cmodel.id) && cmodel.state == 1) //模板开启状态
                            {
                                IsSend = true;
                                tempKey = cmodel.temp_code;
                                // When AuthType is 1, the company-specific setting for the same
                                // key must also be enabled. A missing or disabled company setting
                                // cancels a send that the template record allowed.
                                if (_WorkContext.AuthType == 1)
                                {
                                    //指定商户企业模板消息开启状态判断
                                    var sendset = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYJFBDTZ", _WorkContext.CompID);
                                    if (sendset != null && !string.IsNullOrWhiteSpace(sendset.id) && sendset.state == 1) //指定商户企业模板消息开启状态
                                    {
                                        IsSend = true;
                                    }
                                    else
                                    {
                                        IsSend = false;
                                    }
                                }
                            }
                            else
                            {
                                IsSend = false;
                            }
                        }
                        else if (_WorkContext.AuthType == 1)
                        {
                            // With no template record and AuthType 1, the company setting alone
                            // decides. Its temp_code becomes the template code. For any other
                            // AuthType, a missing template record means no message is sent.
                            cmodel = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYJFBDTZ", _WorkContext.CompID);
                            //指定商户企业模板消息开启状态判断
                            if (cmodel != null && !string.IsNullOrWhiteSpace(cmodel.id) && cmodel.state == 1)
                            {
                                tempKey = cmodel.temp_code;
                                IsSend = true;
                            }
                            else
                            {
                                IsSend = false;
                            }
                        }

                        if (IsSend)
                        {
                            // Failures while building or sending the message are caught here with
                            // the same log text as the outer catch, so they never reach the outer
                            // handler.
                            try
                            {
                                if (IsSend && !string.IsNullOrWhiteSpace(openId))
                                {
                                    // The card is read by its Id within the current CompID. If it
                                    // is not found, nothing is sent and nothing is logged.
                                    var mcmodel = _GarvetraDapperHelper.Instance.Single<GarvetraDomain.Entities.MemCard>(string.Format("SELECT * FROM tbl_member_card where Id = '{0}' and CompID={1}", EscapeSqlValue(pointLog.MemID), _WorkContext.CompID));
                                    if (mcmodel != null)
                                    {
                                        // A missing level is allowed; the LevelName field is then
                                        // sent as an empty string.
                                        var level = _GarvetraDapperHelper.Instance.Single<GarvetraDomain.Entities.MemberLevel>(string.Format("SELECT * FROM tbl_member_level where Id = '{0}' and CompID={1}", EscapeSqlValue(mcmodel.LevelID), _WorkContext.CompID));
                                        var sctmodel = new SendCategoryTemplateDto();
                                        sctmodel.CardName = mcmodel.CardName;
                                        // Sex 0 maps to 女, 1 maps to 男, and any other value maps
                                        // to 保密.
                                        sctmodel.Sex = mcmodel.Sex == 0 ? "女" : (mcmodel.Sex == 1 ? "男" : "保密");
                                        sctmodel.CardID = mcmodel.CardID;
                                        // This keeps the last three characters of the card number.
                                        // For example, "12345678" becomes "678", while "12" or
                                        // "123" are sent unchanged.
                                        sctmodel.EndCardID = mcmodel.CardID.Length > 3 ? mcmodel.CardID.Substring(mcmodel.CardID.Length - 3) : mcmodel.CardID;
                                        sctmodel.PlateNumber = mcmodel.PlateNumber;
                                        sctmodel.LevelName = level == null ? "" : level.LevelName;
                                        // The message time is the local clock at send time,
                                        // converted with ToLongValue.
                                        sctmodel.CreateTime = DateTime.Now.ToLongValue();
                                        sctmodel.ShopName = _WorkContext.ShopName;
                                        // EndPoint is sent as the resulting balance, ChangeInfo as
                                        // the change type, and ChangePoint as the amount changed.
                                        sctmodel.Point = pointLog.EndPoint;
                                        sctmodel.ChangType = pointLog.ChangeInfo;
                                        sctmodel.ChangeNum = pointLog.ChangePoint;
                                        var message = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(sctmodel, openId, _WorkContext.OriginalAppID, "HYJFBDTZ", tempKey);
                                        // An unsuccessful result is recorded through
                                        // LoggerHelper.Redis with the error code, the Chinese
                                        // message and the company ID. It does not raise an
                                        // exception.
                                        if (!message.IsSuccess)
                                        {
                                            //记录发送消息日志
                                            LoggerHelper.Redis("模板消息HYJFBDTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + message.errcode + ",msg:" + message.ChineseMessage + "企业ID：" + _WorkContext.CompID);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                //记录发送消息日志
                                LoggerHelper.Error("模板消息HYJFBDTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + ex.Message, ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //记录发送消息日志
                LoggerHelper.Error("模板消息HYJFBDTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + ex.Message, ex);
            }
            // The method returns 1 whether the message was sent, skipped or failed, so callers
            // cannot learn the outcome from the return value.
            return 1;
        }

        /// <summary>
        /// 发送分类模板消息（优惠券到账通知） 
        /// </summary>
        /// <param name="sendLogs">优惠券列表</param>
        /// <param name="memCard">会员卡</param>
        /// <returns></returns>
        public int SendWxCategoryTemplateForConpon(List<dynamic> sendLogs, MemCard memCard)
        {
            // Exceptions are logged here and swallowed, including errors from reading the dynamic
            // entries. An exception on one entry stops the remaining entries from being sent.
            try
            {
                if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                {
                    var wxMemberService = new WxMemberService(_WorkContext);
                    // The openid lookup uses memCard.Id and only decides whether to continue. Each
                    // message's recipient comes from the entry's own OpenId.
                    string openId = wxMemberService.GetOpenID(memCard.Id, _WorkContext.AuthorizerAppID);
                    if (!string.IsNullOrWhiteSpace(openId))
                    {
                        // The enablement rules match the points notice. Here the template code is
                        // read later from cmodel.temp_code, which is the company setting when the
                        // fallback branch supplied it.
                        var cmodel = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("HYYHQDZTZ");
                        var IsSend = false;
                        if (cmodel != null)
                        {
                            if (!string.IsNullOrWhiteSpace(cmodel.id) && cmodel.state == 1) //模板开启状态
                            {
                                IsSend = true;
                                if (_WorkContext.AuthType == 1)
                                {
                                    //指定商户企业模板消息开启状态判断
                                    var sendset = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                    if (sendset != null && !string.IsNullOrWhiteSpace(sendset.id) && sendset.state == 1) //指定商户企业模板消息开启状态
                                    {
                                        IsSend = true;
                                    }
                                    else
                                    {
                                        IsSend = false;
                                    }
                                }
                            }
                            else
                            {
                                IsSend = false;
                            }
                        }
                        else if (_WorkContext.AuthType == 1)
                        {
                            // With no template record and AuthType 1, the company setting both
                            // enables sending and supplies the temp_code used at the send call.
                            cmodel = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                            //指定商户企业模板消息开启状态判断
                            if (cmodel != null && !string.IsNullOrWhiteSpace(cmodel.id) && cmodel.state == 1)
                            {
                                IsSend = true;
                            }
                            else
                            {
                                IsSend = false;
                            }
                        }

                        if (IsSend)
                        {
                            // Each entry in sendLogs produces one message. An empty list sends
                            // nothing and still returns 1.
                            foreach (dynamic send in sendLogs)
                            {
                                // The level is looked up again for every entry, by LevelID only,
                                // without a CompID condition.
                                var level = _GarvetraDapperHelper.Instance.Single<GarvetraDomain.Entities.MemberLevel>(string.Format("SELECT * FROM tbl_member_level where Id = '{0}'", EscapeSqlValue(memCard.LevelID)));
                                var sctmodel = new SendCategoryTemplateDto();
                                sctmodel.CardName = memCard.CardName;
                                sctmodel.Sex = memCard.Sex == 0 ? "女" : (memCard.Sex == 1 ? "男" : "保密");
                                sctmodel.CardID = memCard.CardID;
                                sctmodel.EndCardID = memCard.CardID.Length > 3 ? memCard.CardID.Substring(memCard.CardID.Length - 3) : memCard.CardID;
                                sctmodel.PlateNumber = memCard.PlateNumber;
                                sctmodel.LevelName = level == null ? "" : level.LevelName;
                                sctmodel.CreateTime = DateTime.Now.ToLongValue();
                                sctmodel.ShopName = _WorkContext.ShopName;
                                // Title, Code, Content and BecomeDueTime are bound at runtime from
                                // the dynamic entry. A missing member throws and is handled by the
                                // outer catch.
                                sctmodel.ConponName = send.Title;
                                sctmodel.ConponCode = send.Code;
                                sctmodel.ConponContent = send.Content;
                                sctmodel.BecomeDueTime = send.BecomeDueTime;
                                //调用发送模板数据
                                Luck.Weixin.DTO.ErrorMessage msg = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(sctmodel, send.OpenId, _WorkContext.OriginalAppID, "HYYHQDZTZ", cmodel.temp_code);
                                // A failed send is logged with the coupon code so that the
                                // individual coupon can be identified. The loop then continues
                                // with the next entry.
                                if (!msg.IsSuccess)
                                {
                                    //记录发送消息日志
                                    LoggerHelper.Redis("模板消息HYYHQDZTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + msg.errcode + ",msg:" + msg.ChineseMessage + ",优惠券券号：" + sctmodel.ConponCode + "企业ID：" + _WorkContext.CompID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //记录发送消息日志
                LoggerHelper.Error("模板消息HYJFBDTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + ex.Message, ex);
            }
            // The method always returns 1 when it finishes, whatever happened to the individual
            // sends.
            return 1;
        }

        /// <summary>
        /// 判断是否年会员，连续消费
        /// </summary>
        /// <param name="p">Nake日志</param>
        /// <returns>返回是否符合条件</returns>
        private bool JudgeIsAnnual(ServerDto.WelrelixValueServiceLog p)
        {
            // The result is true only for logs whose ServiceName is "商家结算". Among those,
            // IsPermanent 0 or 1 qualifies from any shop, while IsPermanent 2 or 3 qualifies only
            // when ShopID equals the current shop. For example, IsPermanent 2 from another shop
            // gives false.
            return p.ServiceName == "商家结算" && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || p.IsPermanent == 0 || p.IsPermanent == 1);
        }

        /// <summary>
        /// Null becomes an empty string. Otherwise the ToString result is escaped by
        /// MySqlHelper.EscapeString so it can sit inside the single quotes of the SQL format
        /// strings. The ?? covers a ToString that returns null.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value == null ? string.Empty : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value.ToString() ?? string.Empty);
        }
    }
}
