/*
 * Two member-card operations share one pattern. Each loads the member by Id, changes entities,
 * registers the updates with repositories, then commits through _UnitOfWork and turns the commit
 * result into status 1 or 0, with code 009902 on failure. UpdatePwd stores an MD5 hash of the new
 * password. PointAdjust changes the member account's points, runs the level upgrade check and
 * writes a PointLog row. Only after a successful commit do they send system SMS and Weixin
 * template messages; PointAdjust also refreshes the card package and may send a level-change SMS.
 * Several of these follow-up steps catch and log their own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Drawing;
using System.Linq.Expressions;

using Luck.Common.Extensions;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Weixin.DTO;

using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// 修改会员密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson UpdatePwd(MemCardUpdatePwdInputDto model)
        {
            // Starts as a success result; status and code are overwritten from the commit outcome
            // below, and each early return builds its own failure result instead.
            ToResultJson ret = new ToResultJson(1, "000000");
            var memEntity = GetByID(model.Id);
            // A missing member returns code 210010 before anything is changed or committed.
            if (memEntity == null)
            {
                return new ToResultJson(0, "210010", "会员信息不存在".T());
            }
            // The old password is checked only when Check is 1; any other value replaces the
            // password without it. The check compares the stored PassWord with the MD5 of OldPwd,
            // so PassWord must already hold a hash.
            if (model.Check == 1)
            {
                if (memEntity.PassWord != SecureHelper.MD5(model.OldPwd))
                {
                    return new ToResultJson(0, "210009", "会员原密码输入错误".T());
                }
            }
            // Only the hash is stored, matching the form the Check branch above compares against.
            memEntity.PassWord = SecureHelper.MD5(model.NewPwd);

            // Update only registers the change; nothing is persisted until Commit, whose boolean
            // result becomes status 1 or 0.
            _MemCardRepository.Update(memEntity);

            ret.status = _UnitOfWork.Commit() == true ? 1 : 0; ;
            if (ret.status != 1)
            {
                ret.code = "009902";
            }
            // The message is built after the status is known, so it reports either success or
            // failure and is also passed to the operation log.
            ret.msg = string.Format("{0}{1}", "会员修改密码".T(), ret.status == 1 ? "成功".T() : "失败".T());
            //操作日志
            CreateLog(null, memEntity, ActionsType.Edit, "修改密码".T(), ret.msg, (byte)ret.status);
            // Notifications run only after a successful commit. The whole block sits in a try, so
            // a failed lookup or send is logged and the committed result is still returned
            // unchanged.
            if (ret.status == 1)
            {
                #region 系统短信
                try
                {
                    //发送系统短信
                    SMSMsgTemplateService sMSMsgTemplateService = new SMSMsgTemplateService(this._WorkContext);
                    SMSMsgTemplateOutputDto sMSMsgTemplate = sMSMsgTemplateService.GetTemplateMsg("HYLLZZTZ");
                    SysArgumentsDto sysArgumentsEntity = new SysArgumentService(_WorkContext).GetCacheByCompID();
                    
                    // All three must hold: the template is enabled, the member's mobile passes
                    // IsMobile, and system SMS is switched on in the company arguments.
                    if (sMSMsgTemplate.IsAble == 1 && memEntity.Mobile.IsMobile() && sysArgumentsEntity.IsSystemSMS == 1) //有短信内容且手机号不为空且系统短信开启才发送
                    {
                        IDictionary<string, string> dict = new Dictionary<string, string>();
                        dict.Add("姓名".T(), memEntity.CardName);
                        // Sex 0 gets one form of address; every other value, including unset ones,
                        // gets the other.
                        dict.Add("性别".T(), memEntity.Sex == 0 ? "女士" : "先生");
                        dict.Add("卡号".T(), memEntity.CardID);
                        // Card tail keeps the last three characters: "88001234" gives "234", while
                        // a card ID of three or fewer characters such as "12" is used whole.
                        dict.Add("卡片尾号".T(), memEntity.CardID.Length > 3 ? memEntity.CardID.Substring(memEntity.CardID.Length - 3) : memEntity.CardID);
                        dict.Add("当前密码".T(), model.NewPwd);
                        dict.Add("当前时间".T(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        // The shop name comes from the member's own ShopID, not from the shop in
                        // the current work context.
                        Domain.Entities.ShopInfo shopInfo = new ShopInfoService(this._WorkContext).GetByID(memEntity.ShopID);
                        dict.Add("店面".T(), shopInfo.ShopName);

                        new SmsSendHelper(_WorkContext).SendSysSMS("HYLLZZTZ", dict, memEntity.Mobile);
                    }
                    #endregion
                    // Weixin messages need both an authorizer app id and an original app id in the
                    // context; otherwise this branch is skipped.
                    if (!string.IsNullOrWhiteSpace(base._WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(base._WorkContext.OriginalAppID))
                    {
                        WxMemberService wxMemberService = new WxMemberService(_WorkContext);
                        // An empty openId means the member has no Weixin binding for this app, and
                        // no template message is sent.
                        string openId = wxMemberService.GetOpenID(memEntity.Id, base._WorkContext.AuthorizerAppID);
                        if (!string.IsNullOrWhiteSpace(openId))
                        {
                            //模板消息模型转换(旧)->(新)
                            WxPushMsgTemplateService wxPushMsgTemplateService = new WxPushMsgTemplateService(this._WorkContext);
                            WxPushMsgTemplateOutputDto wxPush = wxPushMsgTemplateService.GetTemplateMsg(this._WorkContext.CompID, "HYMMXGTZ");
                            
                            bool canSendMsgTemplate = false;
                            // The company template must have an Id and State 1. When AuthType is
                            // 1, wxPush is replaced by the result of FindWxPushMsgTemplateInfo,
                            // which must pass the same test. Its Token and TempCode are the ones
                            // used in the send below.
                            if (!string.IsNullOrWhiteSpace(wxPush.Id) && wxPush.State == 1)
                            {
                                canSendMsgTemplate = true;
                                if(this._WorkContext.AuthType == 1)
                                {
                                    wxPush = new GALVATROWxPushMsgTemplateService(this._WorkContext.CompID).FindWxPushMsgTemplateInfo("HYMMXGTZ", this._WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(wxPush.Id) && wxPush.State == 1)
                                    {
                                        canSendMsgTemplate = true;
                                    }
                                    else
                                    {
                                        canSendMsgTemplate = false;
                                    }
                                }
                            }

                            //模板消息
                            if (canSendMsgTemplate)
                            {
                                // memEntity is passed both as the data object and as the member,
                                // and the new password is the extra argument.
                                ErrorMessage result = wxPushMsgTemplateService.GetWaChartNew(memEntity, "HYMMXGTZ", memEntity, openId, wxPush.Token, wxPush.TempCode, model.NewPwd);
                                if (!result.IsSuccess)
                                {
                                    // A failed send is only logged and does not change ret.
                                    LoggerHelper.Redis("模板消息HYMMXGTZ发送失败,code:" + result.errcode + ",msg:" +result.ChineseMessage);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                   LoggerHelper.Error(ex.Message, ex);
                }


            }
            return ret;
        }


        /// <summary>
        /// 积分调整
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson PointAdjust(MemCardPointAdjustInputDto model)
        {
            ToResultJson ret = new ToResultJson(1, "000000");

            //    /积分增加 0 积分扣除 1 积分清零 2
            string TypeName = "";

            // Same not-found rule as UpdatePwd: code 210010 and no changes.
            var memEntity = GetByID(model.Id);
            if (memEntity == null)
            {
                return new ToResultJson(0, "210010", "会员信息不存在".T());
            }
            MemberAccountService memberAccountService = new MemberAccountService(base._WorkContext);
            Domain.Entities.MemberAccount account = memberAccountService.GetByMemID(memEntity.Id);

            // The balance before the adjustment is kept for the point log and its ChangeInfo text.
            var startPoint = account.Point;
            //调整积分
            decimal point = model.Point;

            decimal endPoint = 0;
            // Add raises both Point and TotalPoint. Deduction lowers only Point. Zero clears Point
            // and sets point to the amount removed. An Index outside these cases changes nothing:
            // endPoint stays 0 and TypeName stays empty.
            switch ((PointAdjustEnum)model.Index)
            {
                case PointAdjustEnum.Add: //积分增加
                    account.Point += point;
                    account.TotalPoint += point;
                    endPoint = account.Point;
                    TypeName = "增加积分".T();
                    break;
                case PointAdjustEnum.Deduction://积分扣除
                    // A deduction equal to the balance is allowed. With a balance of 20, deducting
                    // 30 returns 210011; with 100, deducting 30 leaves 70.
                    if (account.Point < point)
                    {
                        return new ToResultJson(0, "210011", "扣除失败,会员积分不足！".T());
                    }
                    account.Point += point * -1;
                    endPoint = account.Point;
                    TypeName = "扣除积分".T();
                    break;
                case PointAdjustEnum.Zero:  //积分清零
                    // point is reassigned to the old balance so the log records what was cleared:
                    // a balance of 100 gives point 100 and endPoint 0.
                    point = account.Point;
                    account.Point = 0;
                    endPoint = account.Point;
                    TypeName = "清零积分".T();
                    break;
            }

            //会员升级
            var memberLevelEntity = _MemberLevelRepository.Single(p => p.CompID == this._WorkContext.CompID && p.Id == memEntity.LevelID, true);
            // The level is read before MemberUpgrade runs, so it holds the member's pre-upgrade
            // level; the check at the end compares it to detect a level change. A missing level
            // returns 300101 before any repository update or commit.
            if (memberLevelEntity == null)
            {
                return new ToResultJson(0, "300101");
            }

            BusinessService businessService = new BusinessService(_WorkContext);
            // MemberUpgrade receives the adjusted account and may change memEntity. Both are
            // registered for update only after it runs, so its changes are included in the same
            // commit.
            businessService.MemberUpgrade(memEntity, account, "", "", true);
            _MemberAccountRepository.Update(account);
            _MemCardRepository.Update(memEntity);

            Domain.Entities.PointLog pointLog = new Domain.Entities.PointLog();

            DateTime dateTime = DateTime.Now;
            // The log Id comes from IdWorker, and the bill code is derived from that Id, so the Id
            // must be set first.
            pointLog.Id = IdWorker.Current.nextId();
            pointLog.BillCode = SingleNumGenerator.AutoGenerateBillCode(pointLog.Id, BillTypeEnum.PointTransfer);//单号生成
            pointLog.MemID = memEntity.Id;
            pointLog.StartPoint = startPoint;
            pointLog.ChangePoint = point;
            pointLog.PointType = (byte)PointLogTypeEnum.PointAdjust;
            // Index above 0 covers Deduction and Zero, which are logged as consumption with a
            // negative change. Deducting 30 from 100 logs StartPoint 100, ChangePoint -30 and
            // EndPoint 70.
            if (model.Index > 0)
            {
                pointLog.ChangePoint = point * -1;
                pointLog.PointType = (byte)PointLogTypeEnum.PointConsume;
            }
            pointLog.EndPoint = endPoint;
            // The text uses the unsigned point, so a 30-point deduction reads 30 here while
            // ChangePoint is -30. {6} puts TypeName right after the opening label.
            pointLog.ChangeInfo = string.Format("操作员变动会员积分".T() + "-{6}，" + "会员卡号".T() + "：{0}，" + "姓名：".T() + "{1}，" + "变动前积分：".T() + "{2}，" + "变动积分：".T() + "{3}，" + "变动后积分：".T() + "{4}，" + "备注：".T() + "{5}", memEntity.CardID, memEntity.CardName, startPoint, point, endPoint, model.Remark, TypeName);
            pointLog.CreateTime = dateTime.ToLongValue();
            pointLog.CompID = base._WorkContext.CompID;
            pointLog.ShopID = base._WorkContext.ShopID;
            pointLog.CreateUid = _WorkContext.User.UID;

            // The log row is only registered here; it is written by the same Commit as the account
            // and card updates.
            _PointLogRepository.Create(pointLog);

            // Only Add triggers the rule-remind handling, using the post-change Point and
            // TotalPoint. It runs before Commit, and its failures are logged without stopping the
            // adjustment.
            if (model.Index == 0)
            {
                try
                {
                    MarketingRemindService marketingRemindService = new MarketingRemindService(_WorkContext);
                    marketingRemindService.HandleRuleRemindRewardLog(memEntity, new RuleRemindThresholdDto() { Point = account.Point, TotalPoint = account.TotalPoint });
                }
                catch (Exception exception)
                {
                    LoggerHelper.Error($"积分变动智能规则提醒记录添加失败：{exception.Message}", exception);
                }
            }

            // A failed commit returns 009902 with a message naming the adjustment type; no
            // notification, card package or upgrade step runs.
            ret.status = _UnitOfWork.Commit() == true ? 1 : 0; ;
            if (ret.status != 1)
            {
                ret.code = "009902";
                ret.msg = string.Format("积分变动".T() + "{0}" + "发生错误".T(), TypeName);
            }
            else
            {
                ret.code = "000000";
                ret.msg = string.Format("积分变动".T() + "-{0}," + "会员积分变动订单号：".T() + "{1}，" + "备注：".T() + "{2}", TypeName, pointLog.BillCode, model.Remark);
                // Clients with APIVersionNumber above 0 get a print reference made of the log Id
                // and the point-adjust sale type. Older clients get a ticket message built from
                // the log, member, account and Index.
                if (model.APIVersionNumber > 0)
                {
                    ret.data = new PrintTicketOrder<string, int>(pointLog.Id, (int)PossessTicketSaleTypeEnum.积分调整);
                }
                else
                {
                    ret.data = CreatePointAdjustTicketMsg(pointLog, memEntity, account, model.Index);
                }
                //发送短信(新)
                SysArgumentsDto sysArgumentsEntity = new SysArgumentService(_WorkContext).GetCacheByCompID();
                SMSMsgTemplateOutputDto sMSMsgTemplate = new SMSMsgTemplateOutputDto();
                // SMS needs a valid mobile and system SMS switched on. Each branch below also
                // checks that its own template is enabled.
                if (memEntity.Mobile.IsMobile() && sysArgumentsEntity.IsSystemSMS == 1) //有短信内容且手机号不为空且系统短信开启才发送
                {
                    IDictionary<string, string> dict = new Dictionary<string, string>();
                    // Clearing uses a separate template that carries only the card tail. Every
                    // other Index uses the change template, which includes the balance and the
                    // amount.
                    if (model.Index == (int)PointAdjustEnum.Zero)
                    {
                        //积分清零
                        SMSMsgTemplateService sMSMsgTemplateService = new SMSMsgTemplateService(this._WorkContext);
                        sMSMsgTemplate = sMSMsgTemplateService.GetTemplateMsg("HYJFRLTZ");
                        if (sMSMsgTemplate.IsAble == 1)
                        {   //会员卡号
                            dict.Add("卡片尾号".T(), memEntity.CardID.Length > 3 ? memEntity.CardID.Substring(memEntity.CardID.Length - 3) : memEntity.CardID);
                            new SmsSendHelper(_WorkContext).SendSysSMS("HYJFRLTZ", dict, memEntity.Mobile);
                        }

                    }
                    else
                    {
                        //会员积分变动通知HYJFBDTZ
                        SMSMsgTemplateService sMSMsgTemplateService = new SMSMsgTemplateService(this._WorkContext);
                        sMSMsgTemplate = sMSMsgTemplateService.GetTemplateMsg("HYJFBDTZ"); //积分变动
                        if (sMSMsgTemplate.IsAble == 1)
                        {   
                            dict.Add("卡号", memEntity.CardID);
                            dict.Add("当前时间", pointLog.CreateTime.ToString().ToDate());
                            dict.Add("会员账户积分", account.Point.RemoveZero());
                            dict.Add("姓名", memEntity.CardName);
                            dict.Add("卡片尾号".T(), memEntity.CardID.Length > 3 ? memEntity.CardID.Substring(memEntity.CardID.Length - 3) : memEntity.CardID);

                            // Only Deduction is labelled as a decrease; Add, and any other Index
                            // reaching this branch, is labelled as an increase.
                            if (model.Index == (int)PointAdjustEnum.Deduction)
                            {
                                dict.Add("积分变动类型".T(), "扣减");
                            }
                            else
                            {
                                dict.Add("积分变动类型".T(), "增加");
                            }
                            // "0.##" drops trailing zeros: 12.50 becomes "12.5" and 30 becomes
                            // "30". model.Point is used, which is always the unsigned requested
                            // amount.
                            dict.Add("变动积分数量".T(), model.Point.ToString("0.##"));
                            new SmsSendHelper(_WorkContext).SendSysSMS("HYJFBDTZ", dict, memEntity.Mobile);
                        }

                    }
                }
                if (!string.IsNullOrWhiteSpace(base._WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(base._WorkContext.OriginalAppID))
                {
                    WxMemberService wxMemberService = new WxMemberService(_WorkContext);
                    string openId = wxMemberService.GetOpenID(memEntity.Id, base._WorkContext.AuthorizerAppID);
                    if (!string.IsNullOrWhiteSpace(openId))
                    {
                        //模板消息模型转换(旧)->(新)
                        WxPushMsgTemplateService wxPushMsgTemplateService = new WxPushMsgTemplateService(this._WorkContext);
                        WxPushMsgTemplateOutputDto wxPush = wxPushMsgTemplateService.GetTemplateMsg(this._WorkContext.CompID, "HYJFBDTZ");//会员积分变动通知

                        bool canSendMsgTemplate = false;
                        // Same rule as in UpdatePwd: a valid company template is needed, and when
                        // AuthType is 1 the template from FindWxPushMsgTemplateInfo must also be
                        // valid and replaces it.
                        if (!string.IsNullOrWhiteSpace(wxPush.Id) && wxPush.State == 1)
                        {
                            canSendMsgTemplate = true;
                            
                            if (this._WorkContext.AuthType == 1)
                            {
                                wxPush = new GALVATROWxPushMsgTemplateService(this._WorkContext.CompID).FindWxPushMsgTemplateInfo("HYJFBDTZ", this._WorkContext.CompID);
                                if(!string.IsNullOrWhiteSpace(wxPush.Id) && wxPush.State == 1)
                                {
                                    canSendMsgTemplate = true;
                                }
                                else
                                {
                                    canSendMsgTemplate = false;
                                }
                            }
                        }

                        //模板消息类目
                        bool canSendMsgCategory = false;
                        // The category template is a second channel. If the company's template is
                        // valid, its temp_code is used; with AuthType 1 the template from
                        // FindWxPushMsgCategoryTemplateInfo must also be valid, but tempCode stays
                        // from the first. If there is none and AuthType is 1, that lookup alone
                        // decides, and its temp_code is used. A lookup exception is logged and
                        // leaves the flag false.
                        string tempCode = string.Empty;
                        try
                        {
                            WxPushMsgCategoryTemplateService wxPushMsgCategoryTemplateService = new WxPushMsgCategoryTemplateService(this._WorkContext);
                            Domain.Entities.WxPushMsgCategoryTemplate wxPushMsgCategoryTemplate = wxPushMsgCategoryTemplateService.GetTemplateByTempKey("HYJFBDTZ");
                            if (wxPushMsgCategoryTemplate != null)
                            {
                                //授权方模板信息非空
                                if (!string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplate.id) && wxPushMsgCategoryTemplate.state == 1)
                                {
                                    canSendMsgCategory = true;
                                    tempCode = wxPushMsgCategoryTemplate.temp_code;

                                    if(this._WorkContext.AuthType == 1)
                                    {
                                        wxPushMsgCategoryTemplate = wxPushMsgCategoryTemplateService.FindWxPushMsgCategoryTemplateInfo("HYJFBDTZ", this._WorkContext.CompID);
                                        if(wxPushMsgCategoryTemplate != null && !string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplate.id) && wxPushMsgCategoryTemplate.state == 1)
                                        {
                                            canSendMsgCategory = true;
                                        }
                                        else
                                        {
                                            canSendMsgCategory = false;
                                        }
                                    }
                                }
                            }
                            else if (this._WorkContext.AuthType == 1)
                            {
                                wxPushMsgCategoryTemplate = wxPushMsgCategoryTemplateService.FindWxPushMsgCategoryTemplateInfo("HYJFBDTZ", this._WorkContext.CompID);
                                if (wxPushMsgCategoryTemplate!=null && !string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplate.id) && wxPushMsgCategoryTemplate.state == 1)
                                {
                                    //授权方模板信息为空，获取总公司授权的模板信息
                                    tempCode = wxPushMsgCategoryTemplate.temp_code;
                                    canSendMsgCategory = true;
                                }
                                else
                                {
                                    canSendMsgCategory = false;
                                }
                                
                            }
                        }
                        catch (System.Exception exception)
                        {
                            Luck.Common.Log4Net.LoggerHelper.Error("查询类目消息模板失败:" + exception.Message, exception);
                        }

                        // The two channels are independent: either one, or both, may send for the
                        // same change.
                        if (canSendMsgTemplate || canSendMsgCategory)
                        {
                            //模板消息
                            if (canSendMsgTemplate)
                            {
                                MemCardShopInputDto memCardShopDto = new MemCardShopInputDto();
                                memCardShopDto.Id = memEntity.Id;
                                memCardShopDto.CardID = memEntity.CardID;
                                memCardShopDto.ShopName = _WorkContext.ShopName;
                                // The point log itself is passed as the message data, with the
                                // token and template code from the chosen wxPush.
                                ErrorMessage result = wxPushMsgTemplateService.GetWaChartNew(pointLog, "HYJFBDTZ", memEntity, openId, wxPush.Token, wxPush.TempCode, null);
                                if (!result.IsSuccess)
                                {
                                    LoggerHelper.Redis("模板消息HYJFBDTZ发送失败,code:" + result.errcode + ",msg:" + result.ChineseMessage);
                                }
                            }

                            try
                            {
                                //模板消息类目
                                if (canSendMsgCategory && !string.IsNullOrWhiteSpace(openId))
                                {
                                    // The level is loaded only to show its name; a missing level
                                    // leaves LevelName empty.
                                    Domain.Entities.MemberLevel memberLevel= _GarvetraDapperHelper.Instance.Single<Domain.Entities.MemberLevel>($"SELECT * FROM tbl_member_level where Id = '{EscapeSqlValue(memEntity.LevelID)}'");
                                    SendCategoryTemplateDto sendCategoryTemplateDto = new SendCategoryTemplateDto();
                                    sendCategoryTemplateDto.CardName = memEntity.CardName;
                                    // Sex 0 and 1 map to female and male; any other value shows as
                                    // undisclosed.
                                    sendCategoryTemplateDto.Sex = memEntity.Sex == 0 ? "女" : (memEntity.Sex == 1 ? "男" : "保密");
                                    sendCategoryTemplateDto.CardID = memEntity.CardID;
                                    sendCategoryTemplateDto.EndCardID = memEntity.CardID.Length > 3 ? memEntity.CardID.Substring(memEntity.CardID.Length - 3) : memEntity.CardID;
                                    sendCategoryTemplateDto.PlateNumber = memEntity.PlateNumber;
                                    sendCategoryTemplateDto.LevelName = memberLevel==null?"":memberLevel.LevelName;
                                    sendCategoryTemplateDto.CreateTime = DateTime.Now.ToLongValue();
                                    sendCategoryTemplateDto.ShopName = this._WorkContext.ShopName;
                                    // Point is the balance after the change, and ChangeNum is the
                                    // signed change, such as -30 for a 30-point deduction.
                                    sendCategoryTemplateDto.Point = pointLog.EndPoint;
                                    sendCategoryTemplateDto.ChangType = pointLog.ChangeInfo;
                                    sendCategoryTemplateDto.ChangeNum = pointLog.ChangePoint;

                                    ErrorMessage result2 = new WxPushMsgCategoryTemplateService(this._WorkContext).SendCategoryTemplate(sendCategoryTemplateDto, openId, _WorkContext.OriginalAppID, "HYJFBDTZ", tempCode, "");
                                    if (!result2.IsSuccess)
                                    {
                                        LoggerHelper.Redis("模板消息HYJFBDTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + result2.errcode + ",msg:" + result2.ChineseMessage+ "企业ID："+ _WorkContext.CompID);
                                    }
                                }
                            }
                            catch (System.Exception exception)
                            {
                                LoggerHelper.Error("模板消息HYJFBDTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + exception.Message,exception);
                            }
                        }
                    }
                }

                //卡包积分和付费会员权益时间更新
                try
                {
                    // This runs after the commit, so the query can find the log row just created
                    // by its BillCode. Any failure here is logged and does not change ret.
                    Domain.Entities.MemberLevel memberLevel = _GarvetraDapperHelper.Instance.Single<Domain.Entities.MemberLevel>("tbl_member_level", $" Id='{EscapeSqlValue(memEntity.LevelID)}'", new string[] { "*" });
                    if (memberLevel != null)
                    {
                        // Add logs as PointAdjust and is matched by bill code and member only.
                        // Deduction and Zero also filter on PointType PointConsume.
                        if (pointLog.PointType == (byte)PointLogTypeEnum.PointAdjust)
                        {
                            string strPointLog= $"CompID={base._WorkContext.CompID} and BillCode='{EscapeSqlValue(pointLog.BillCode)}' and MemID='{EscapeSqlValue(memEntity.Id)}'";
                            // The card package is updated only when a matching log row exists;
                            // Contains is checked before Get.
                            if (_GarvetraDapperHelper.Instance.Contains("tbl_member_point_log", strPointLog))
                            {
                                List<Domain.Entities.PointLog> pointLogList = _GarvetraDapperHelper.Instance.Get<Domain.Entities.PointLog>("tbl_member_point_log", strPointLog, new string[] { "*" });
                                WxCardPackageService wxCardPackageService = new WxCardPackageService(_WorkContext);
                                wxCardPackageService.UpdateCardPointInfo(memEntity, pointLogList, memberLevel, account);
                            }
                        }
                        else
                        {
                            string strPointLog = $"CompID={base._WorkContext.CompID} and BillCode='{EscapeSqlValue(pointLog.BillCode)}' and PointType={(byte)PointLogTypeEnum.PointConsume} and MemID='{EscapeSqlValue(memEntity.Id)}'";
                            if (_GarvetraDapperHelper.Instance.Contains("tbl_member_point_log", strPointLog))
                            {
                                List<Domain.Entities.PointLog> pointLogList = _GarvetraDapperHelper.Instance.Get<Domain.Entities.PointLog>("tbl_member_point_log", strPointLog, new string[] { "*" });
                                WxCardPackageService wxCardPackageService = new WxCardPackageService(_WorkContext);
                                wxCardPackageService.UpdateCardPointInfo(memEntity, pointLogList, memberLevel, account);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"卡包更新失败：{ex.Message}", ex);
                }

                //会员升级短信
                if (memEntity.LevelID != memberLevelEntity.Id) //等级变动
                {
                    Domain.Entities.OrderLog orderLog = new Domain.Entities.OrderLog();
                    orderLog.ShopID = pointLog.ShopID;
                    orderLog.CreateTime = pointLog.CreateTime;
                    businessService.SMSSend(orderLog, memEntity, memberLevelEntity, "HYSJJTZ"); //会员升级
                }
            }
            // The operation log is written for both outcomes, with the final message and status.
            CreateLog(null, pointLog, ActionsType.Edit, "积分变动".T() + TypeName, ret.msg, (byte)ret.status);
            return ret;
        }

        /// <summary>
        /// Null becomes an empty string, and MySqlHelper.EscapeString escapes characters such as
        /// quotes and backslashes. The result is only meant to be placed inside the single-quoted
        /// literals of the filters above.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value ?? string.Empty);
        }
    }
}
