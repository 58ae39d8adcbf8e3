/*
 * Lets a member change their own profile fields, avatar and password. Each method loads the
 * member's card scoped to _WorkContext.CompID, changes it in memory, then calls
 * _MemCardRepository.Update and _UnitOfWork.Commit. The commit result becomes status 1 or 0 in a
 * ToResultJson, along with a code string. Most methods also write an operation log through
 * CreateLog. Only after a successful commit do they send notifications: an SMS through
 * SmsSendHelper, or a WeChat template message through WxPushMsgTemplateService once the member's
 * open id and an enabled template are found.
 */
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Luck.Server.Domain;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Luck.Common.Log4Net;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {
        /// <summary>
        /// 修改会员信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson UpdateMemInfo(UpdateMemInfoDto dto)
        {
            // The company's member config is loaded first because the mobile case reads
            // IsVerifyMobileForRegister from it. If no config exists, every change type stops
            // here, including those that never read it.
            var memConfig = _SysMemberConfigRepository.Single(p => p.CompID == _WorkContext.CompID, true);
            if (memConfig == null)
            {
                return new ToResultJson(0, "151808");
            }
            // The lookup requires the same company, the requested id and IsDelete == 0. A deleted
            // card, or a card of another company, gets the not-found code.
            var mem = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == dto.MemId && p.IsDelete == 0, true);
            if (mem == null)
            {
                return new ToResultJson(0, "151804");
            }
            // Only a card whose State is 0 may be edited. Any other state returns before a field
            // is touched.
            if (mem.State != 0)
            {
                return new ToResultJson(0, "100005");
            }
            // The snapshot must be taken before the switch changes any field. CreateLog later gets
            // this copy and the changed entity. If the copy were taken after the switch, both
            // sides of the log would match.
            var memInfo = mem.DeepCopyByReflect();
            // Holds the label of the changed field. It is passed as the last argument of the
            // template push, so the message names what changed.
            string content = "";
            // Each call changes exactly one field, chosen by ChangeType 1 to 4. Any other value
            // returns an error and saves nothing.
            switch (dto.ChangeType)
            {
                case 1://姓名

                    if (string.IsNullOrEmpty(dto.ChangeValue))
                    {
                        return new ToResultJson(0, "151806");
                    }
                    mem.CardName = dto.ChangeValue;
                    content = "会员姓名";
                    break;
                case 2://性别
                    if (string.IsNullOrEmpty(dto.ChangeValue))
                    {
                        return new ToResultJson(0, "151807");
                    }
                    // Convert.ToInt32 throws a FormatException on non-numeric text, e.g. "1" gives
                    // 1 but "m" throws. No range check is made, so any integer is stored.
                    mem.Sex = Convert.ToInt32(dto.ChangeValue);
                    content = "会员性别";
                    break;
                case 3://手机
                    // The mobile format is checked only when the company config flag is 1.
                    // Otherwise the value is written as given, even if it is empty.
                    if (memConfig.IsVerifyMobileForRegister == 1 && !dto.ChangeValue.IsMobile())
                    {
                        return new ToResultJson(0, "151809");
                    }
                    mem.Mobile = dto.ChangeValue;
                    // This flag comes from the cached system arguments, a different source from
                    // the config checked above. When it is 1, the new mobile takes part in the
                    // duplicate check. Otherwise a fixed placeholder string is passed in its
                    // place.
                    var mobile = new SysArgumentService(_WorkContext).GetCacheByCompID(false).IsVerifyMobileForRegister == 1 ? mem.Mobile : "/****/";
                    // Checks card number, mobile, plate, identity code and outer card id against
                    // other members, excluding this member's own id. Any status other than 1 is
                    // returned unchanged. The entity has been changed in memory, but Update and
                    // Commit are not reached.
                    var mem_exist = new MemCardService(_WorkContext).MemberInfoIsExist(mem.CardID, mobile, mem.PlateNumber, mem.IdentityCode, mem.OutCardID, mem.Id, true);
                    if (mem_exist.status != 1)
                    {
                        return mem_exist;
                    }
                    content = "手机号";
                    break;
                case 4://生日
                    if (string.IsNullOrEmpty(dto.ChangeValue))
                    {
                        return new ToResultJson(0, "151810");
                    }
                    // "1990-05-20" splits into ["1990","05","20"] and stores year 1990, month 5,
                    // day 20. Parts after the third are ignored. int.Parse throws on non-numeric
                    // parts, and the date itself is never validated against a calendar.
                    var arr = dto.ChangeValue.Split('-');
                    if (arr.Length < 3)
                    {
                        return new ToResultJson(0, "151811");
                    }
                    mem.BirthdayYear = int.Parse(arr[0]);
                    mem.BirthdayMonth = int.Parse(arr[1]);
                    mem.BirthdayDay = int.Parse(arr[2]);
                    content = "会员生日";
                    break;

                default:
                    return new ToResultJson(0, "151805");
            }
            // Commit's bool becomes flag 1 or 0. The flag is cast to byte for the log and drives
            // the branch below.
            _MemCardRepository.Update(mem);
            var flag = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether the commit succeeded or failed, with the flag recording
            // which.
            CreateLog(memInfo, mem, ActionsType.Edit, I18n.T("修改会员个人资料"), "修改会员个人资料", (byte)flag);
            if (flag == 1)
            {
                #region 发送模板消息提示 会员信息已变更,请点击查看详情 公众号
                // The push runs only when both app ids in the work context are non-blank.
                // Otherwise the change succeeds with no message.
                if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                {
                    WxMemberService wxMemberService = new WxMemberService(_WorkContext);
                    // A fresh WxMemberService is built on the same context to find the member's
                    // open id. An empty result skips the push without error.
                    var openId = wxMemberService.GetOpenID(mem.Id, _WorkContext.AuthorizerAppID, 0);
                    if (!string.IsNullOrEmpty(openId))
                    {
                        WxPushMsgTemplateService service = new WxPushMsgTemplateService(_WorkContext);
                        var templateMsg = service.GetTemplateMsg(_WorkContext.CompID, "HYXXBGTZ");
                        // isExist turns true only if the company template has an id and State 1.
                        // When AuthType is 1, a second template lookup must also pass, or the push
                        // is cancelled.
                        bool isExist = false;
                        if (!string.IsNullOrWhiteSpace(templateMsg.Id) && templateMsg.State == 1)
                        {
                            isExist = true;
                            if (_WorkContext.AuthType == 1)
                            {
                                // Replaces templateMsg, so for AuthType 1 the TempCode used in the
                                // send comes from this second record.
                                templateMsg = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYXXBGTZ", _WorkContext.CompID);
                                if (!string.IsNullOrWhiteSpace(templateMsg.Id) && templateMsg.State == 1)
                                {
                                    isExist = true;
                                }
                                else
                                {
                                    isExist = false;
                                }
                            }
                        }
                        if (isExist)
                        {
                            // Here the token argument is _WorkContext.OriginalAppID, while the
                            // password methods pass the template record's Token. The last argument
                            // is the changed-field label.
                            var code_result = service.GetWaChartNew(mem, "HYXXBGTZ", mem, openId, _WorkContext.OriginalAppID, templateMsg.TempCode, content);
                            // A failed send is only logged. The method still returns success,
                            // because the data change is already committed.
                            if (!code_result.IsSuccess)
                            {
                                LoggerHelper.Redis("接口模板消息HYXXBGTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + code_result.errcode + ",msg:" + code_result.ChineseMessage);
                            }
                        }
                    }
                }
                #endregion
                return new ToResultJson(1, "000000");
            }
            // Reached only when the commit failed.
            return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 修改会员头像
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson UpdateMemInfoByAvatar(UpdateMemInfoByAvatarDto dto)
        {
            // Same company and not-deleted filter as the profile update. No State check is made
            // before the avatar is replaced.
            var mem = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == dto.MemID, true);
            if (mem == null)
            {
                return new ToResultJson(0, "151812");
            }
            var memInfo = mem.DeepCopyByReflect();
            // The WeChat app config is picked by the current request's host and port, not by
            // company. It therefore depends on which address served the request.
            WxOpenConfig wxOpenConfig = WxCommService.GetWxOpenConfigByUrl(WebHelper.GetHostPort());
            // Uses the client's ServerId with the app id and secret to obtain an image URL. An
            // empty URL saves nothing, writes no log and returns 151813.
            string url = WxCommService.GetImageUrlByWeChat(dto.ServerId, wxOpenConfig.AppID, wxOpenConfig.AppSecret, _WorkContext.CompID);
            if (!string.IsNullOrEmpty(url))
            {
                mem.Avatar = url;
                _MemCardRepository.Update(mem);
                var flag = _UnitOfWork.Commit() ? 1 : 0;
                // Logs before and after images with the commit outcome, as in the profile update.
                CreateLog(memInfo, mem, ActionsType.Edit, I18n.T("更新会员头像"), "更新会员头像", (byte)flag);
                if (flag == 1)
                {
                    return new ToResultJson(1, "000000");
                }
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(0, "151813");
        }

        /// <summary>
        /// 会员重置密码
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson MemResetPwd(ForgetPasswordDto dto)
        {
            // Starts empty. Status, code and msg are filled in after the commit.
            var toResult = new ToResultJson();
            // The member is found by mobile within the company, not by id, and no old password is
            // checked. Matching the mobile is the only identity step here.
            var mem = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Mobile == dto.Mobile && p.IsDelete == 0);
            if (mem == null)
            {
                return new ToResultJson(0, "210010");
            }
            // Stores the MD5 of the new password. The other methods compare against this same MD5
            // form, so all of them must use the same hashing.
            mem.PassWord = dto.PassWord.MD5();
            _MemCardRepository.Update(mem);
            // On failure, code becomes 009902. On success, code keeps the default of the
            // parameterless constructor.
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResult.status != 1)
            {
                toResult.code = "009902";
            }
            // The message joins the localized action text with the localized success or failure
            // word, chosen by status.
            toResult.msg = $"{I18n.T("修改密码")}{(toResult.status == 1 ? I18n.T("成功") : I18n.T("失败"))}";
            // Passes null as the previous state, so this log entry has no before image.
            CreateLog(null, mem, ActionsType.Edit, I18n.T("修改密码"), toResult.msg, (byte)toResult.status);
            if (toResult.status == 1)
            {
                #region 发送会员修改密码短信通知
                // The SMS goes out only if this template is enabled, the stored mobile passes
                // IsMobile and the system SMS switch is 1. All three are checked together.
                var templateMsg = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYLLZZTZ");

                var sysArgument = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
                if (templateMsg.IsAble == 1 && mem.Mobile.IsMobile() && sysArgument.IsSystemSMS == 1)
                {
                    IDictionary<string, string> keyValues = new Dictionary<string, string>();
                    // The keys are localized labels, falling back to an empty string when
                    // translation returns null. Two null labels would then share the key "" and
                    // make Dictionary.Add throw ArgumentException.
                    keyValues.Add(I18n.T("姓名") ?? "", mem.CardName);
                    // Sex 0 selects the first honorific literal. Every other value, including
                    // unset or unexpected numbers, selects the second.
                    keyValues.Add(I18n.T("性别") ?? "", mem.Sex == 0 ? "女士" : "先生");
                    keyValues.Add(I18n.T("卡号") ?? "", mem.CardID);
                    // Keeps the last three characters: CardID "A123456" gives "456". An id of
                    // three or fewer characters, e.g. "12", is used whole.
                    keyValues.Add(I18n.T("卡片尾号") ?? "", mem.CardID.Length > 3 ? mem.CardID.Substring(mem.CardID.Length - 3) : mem.CardID);
                    // This value is the password as the user entered it, not the hash stored on
                    // the card.
                    keyValues.Add(I18n.T("当前密码") ?? "", dto.PassWord);
                    keyValues.Add(I18n.T("当前时间") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    // The shop is looked up by the card's ShopID, and its ShopName fills the store
                    // placeholder.
                    var shopInfo = new ShopInfoService(_WorkContext).GetByID(mem.ShopID);
                    keyValues.Add(I18n.T("店面") ?? "", shopInfo.ShopName);
                    new Luck.Garvetra.Application.SmsSendHelper(_WorkContext).SendSysSMS("HYLLZZTZ", keyValues, mem.Mobile);
                }
                #endregion

                #region 发送模板消息提示 会员密码变更通知 公众号
                // Same gating as the profile push: both app ids, an open id and an enabled
                // template. AuthType 1 needs a second enabled record.
                if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                {
                    WxMemberService wxMemberService = new WxMemberService(_WorkContext);
                    var openId = wxMemberService.GetOpenID(mem.Id, _WorkContext.AuthorizerAppID, 0);
                    if (!string.IsNullOrWhiteSpace(openId))
                    {
                        WxPushMsgTemplateService service = new WxPushMsgTemplateService(_WorkContext);
                        var wxTemplateMsg = service.GetTemplateMsg(_WorkContext.CompID, "HYMMXGTZ");
                        bool isExist = false;
                        if (!string.IsNullOrWhiteSpace(wxTemplateMsg.Id) && wxTemplateMsg.State == 1)
                        {
                            isExist = true;
                            if (_WorkContext.AuthType == 1)
                            {
                                wxTemplateMsg = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYMMXGTZ", _WorkContext.CompID);
                                if (!string.IsNullOrWhiteSpace(wxTemplateMsg.Id) && wxTemplateMsg.State == 1)
                                {
                                    isExist = true;
                                }
                                else
                                {
                                    isExist = false;
                                }
                            }
                        }
                        if (isExist)
                        {
                            // Token comes from the template record. The final argument is the new
                            // password as entered.
                            var code_result = service.GetWaChartNew(mem, "HYMMXGTZ", mem, openId, wxTemplateMsg.Token, wxTemplateMsg.TempCode, dto.PassWord);
                            if (!code_result.IsSuccess)
                            {
                                LoggerHelper.Redis("模板消息HYMMXGTZ发送失败token:" + wxTemplateMsg.Token + ",code:" + code_result.errcode + ",msg:" + code_result.ChineseMessage);
                            }
                        }
                    }

                }
                #endregion
            }
            // Notification outcomes never change the result. It reflects only the commit.
            return toResult;
        }

        /// <summary>
        /// Changes a password only after the old one is verified. The lookup filters by company and
        /// id only, not by IsDelete.
        /// </summary>
        public ToResultJson WxUpdatePassWord(string memId, string oldpwd, string newpwd)
        {
            //检查参数
            var mem = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            // A missing row and a row with a blank Id are both treated as not found.
            if (mem == null || string.IsNullOrWhiteSpace(mem.Id))
            {
                return new ToResultJson(0, "009905", "会员信息不存在,请退出重新登录");
            }
            // The MD5 of oldpwd must equal the stored hash exactly (ordinal string comparison). A
            // mismatch returns before anything is changed.
            if (!oldpwd.MD5().Equals(mem.PassWord))
            {
                return new ToResultJson(0, "009901", "原密码错误");
            }
            // Built with status 0 and an empty code. Both are overwritten from the commit result.
            ToResultJson toResult = new ToResultJson(0, "");
            mem.PassWord = newpwd.MD5();
            _MemCardRepository.Update(mem);
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResult.status != 1)
            {
                toResult.code = "009902";
            }
            toResult.msg = $"{I18n.T("修改密码")}{(toResult.status == 1 ? I18n.T("成功") : I18n.T("失败"))}";
            CreateLog(null, mem, ActionsType.Edit, I18n.T("修改密码"), toResult.msg, (byte)toResult.status);
            if (toResult.status == 1)
            {
                #region 发送会员修改密码短信通知
                // The catch rethrows with a bare throw, so an SMS error propagates to the caller.
                // The new password is already committed at that point, and the WeChat push below
                // is skipped.
                try
                {
                    var templateMsg = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYLLZZTZ");

                    var sysArgument = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
                    if (templateMsg.IsAble == 1 && mem.Mobile.IsMobile() && sysArgument.IsSystemSMS == 1)
                    {
                        IDictionary<string, string> keyValues = new Dictionary<string, string>();
                        keyValues.Add(I18n.T("姓名") ?? "", mem.CardName);
                        keyValues.Add(I18n.T("性别") ?? "", mem.Sex == 0 ? "女士" : "先生");
                        keyValues.Add(I18n.T("卡号") ?? "", mem.CardID);
                        keyValues.Add(I18n.T("卡片尾号") ?? "", mem.CardID.Length > 3 ? mem.CardID.Substring(mem.CardID.Length - 3) : mem.CardID);
                        keyValues.Add(I18n.T("当前密码") ?? "", newpwd);
                        keyValues.Add(I18n.T("当前时间") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var shopInfo = new ShopInfoService(_WorkContext).GetByID(mem.ShopID);
                        keyValues.Add(I18n.T("店面") ?? "", shopInfo.ShopName);
                        new Luck.Garvetra.Application.SmsSendHelper(_WorkContext).SendSysSMS("HYLLZZTZ", keyValues, mem.Mobile);
                    }
                }
                catch (Exception)
                {

                    // A bare throw keeps the original stack trace; the catch adds no handling.
                    throw;
                }

                #endregion
                #region 发送模板消息提示 会员密码变更通知 公众号
                // The same rethrow pattern applies: a push error escapes after the commit, and the
                // success result is never returned.
                try
                {
                    if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                    {
                        WxMemberService wxMemberService = new WxMemberService(_WorkContext);
                        var openId = wxMemberService.GetOpenID(mem.Id, _WorkContext.AuthorizerAppID, 0);
                        if (!string.IsNullOrWhiteSpace(openId))
                        {
                            WxPushMsgTemplateService service = new WxPushMsgTemplateService(_WorkContext);
                            var templateMsg = service.GetTemplateMsg(_WorkContext.CompID, "HYMMXGTZ");
                            bool isExist = false;
                            if (!string.IsNullOrWhiteSpace(templateMsg.Id) && templateMsg.State == 1)
                            {
                                isExist = true;
                                if (_WorkContext.AuthType == 1)
                                {
                                    templateMsg = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYMMXGTZ", _WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(templateMsg.Id) && templateMsg.State == 1)
                                    {
                                        isExist = true;
                                    }
                                    else
                                    {
                                        isExist = false;
                                    }
                                }
                            }
                            if (isExist)
                            {
                                // The final argument is newpwd as entered, matching the value
                                // placed in the SMS.
                                var code_result = service.GetWaChartNew(mem, "HYMMXGTZ", mem, openId, templateMsg.Token, templateMsg.TempCode, newpwd);
                                if (!code_result.IsSuccess)
                                {
                                    LoggerHelper.Redis("模板消息HYMMXGTZ发送失败token:" + templateMsg.Token + ",code:" + code_result.errcode + ",msg:" + code_result.ChineseMessage);
                                }
                            }
                        }

                    }
                }
                catch (Exception)
                {

                    throw;
                }
                #endregion
            }
            return toResult;
        }

        /// <summary>
        /// Sets a new password in one of three modes chosen by UpdateType. Mode 1 sets it without
        /// any check. Mode 2 requires the old password's MD5 to match. Mode 3 requires the given
        /// mobile to equal the stored one. Any other type returns an error with nothing changed.
        /// </summary>
        public ToResultJson MPUpdatePersonPassWord(MPUpdateMemPwdDto inputDto)
        {
            //检查参数
            var mem = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.MemID);
            if (mem == null || string.IsNullOrWhiteSpace(mem.Id))
            {
                return new ToResultJson(0, "009905", "会员信息不存在,请退出重新登录");
            }
            // Mode 1 only needs the member id to resolve within the company. No old password or
            // mobile is compared.
            if (inputDto.UpdateType == 1)
            {
                mem.PassWord = inputDto.NewPassWord.MD5();
                _MemCardRepository.Update(mem);
            }
            else if (inputDto.UpdateType == 2)
            {
                // Here the stored hash is on the left of Equals, the reverse of the order used in
                // WxUpdatePassWord. The comparison is still exact.
                if (!mem.PassWord.Equals(inputDto.OldPassWord.MD5()))
                {
                    return new ToResultJson(0, "009901", "原密码错误");
                }
                mem.PassWord = inputDto.NewPassWord.MD5();
                _MemCardRepository.Update(mem);
            }
            else if (inputDto.UpdateType == 3)
            {
                // Exact string match against the stored mobile. For example, a value with spaces
                // or a country prefix fails even if it names the same number.
                if (!mem.Mobile.Equals(inputDto.Mobile))
                {
                    return new ToResultJson(0, "009901", "手机号对应的会员信息不存在！");
                }
                mem.PassWord = inputDto.NewPassWord.MD5();
                _MemCardRepository.Update(mem);
            }
            else
            {
                // Covers every UpdateType other than 1, 2 and 3, including 0 when the field is
                // left unset.
                return new ToResultJson(0, "009901", "数据异常！");
            }

            ToResultJson toResult = new ToResultJson(0, "");
            // One commit serves whichever branch ran, since every branch that gets here has
            // already called Update.
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResult.status != 1)
            {
                toResult.code = "009902";
            }
            // The message is built as in the other password methods, but this method writes no
            // CreateLog entry.
            toResult.msg = $"{I18n.T("修改密码")}{(toResult.status == 1 ? I18n.T("成功") : I18n.T("失败"))}";
            if (toResult.status == 1)
            {
                #region 发送会员修改密码短信通知
                // Same SMS conditions and values as before, using inputDto.NewPassWord as the
                // current-password value.
                try
                {
                    var templateMsg = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYLLZZTZ");

                    var sysArgument = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
                    if (templateMsg.IsAble == 1 && mem.Mobile.IsMobile() && sysArgument.IsSystemSMS == 1)
                    {
                        IDictionary<string, string> keyValues = new Dictionary<string, string>();
                        keyValues.Add(I18n.T("姓名") ?? "", mem.CardName);
                        keyValues.Add(I18n.T("性别") ?? "", mem.Sex == 0 ? "女士" : "先生");
                        keyValues.Add(I18n.T("卡号") ?? "", mem.CardID);
                        keyValues.Add(I18n.T("卡片尾号") ?? "", mem.CardID.Length > 3 ? mem.CardID.Substring(mem.CardID.Length - 3) : mem.CardID);
                        keyValues.Add(I18n.T("当前密码") ?? "", inputDto.NewPassWord);
                        keyValues.Add(I18n.T("当前时间") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var shopInfo = new ShopInfoService(_WorkContext).GetByID(mem.ShopID);
                        keyValues.Add(I18n.T("店面") ?? "", shopInfo.ShopName);
                        new Luck.Garvetra.Application.SmsSendHelper(_WorkContext).SendSysSMS("HYLLZZTZ", keyValues, mem.Mobile);
                    }
                }
                catch (Exception)
                {

                    // Rethrows, so an SMS failure reaches the caller even though the password
                    // change is committed.
                    throw;
                }

                #endregion
                #region 发送模板消息提示 会员密码变更通知 公众号
                // Same WeChat push gating. Its exceptions also propagate after the commit.
                try
                {
                    if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                    {
                        WxMemberService wxMemberService = new WxMemberService(_WorkContext);
                        var openId = wxMemberService.GetOpenID(mem.Id, _WorkContext.AuthorizerAppID, 0);
                        if (!string.IsNullOrWhiteSpace(openId))
                        {
                            WxPushMsgTemplateService service = new WxPushMsgTemplateService(_WorkContext);
                            var templateMsg = service.GetTemplateMsg(_WorkContext.CompID, "HYMMXGTZ");
                            bool isExist = false;
                            if (!string.IsNullOrWhiteSpace(templateMsg.Id) && templateMsg.State == 1)
                            {
                                isExist = true;
                                if (_WorkContext.AuthType == 1)
                                {
                                    templateMsg = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYMMXGTZ", _WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(templateMsg.Id) && templateMsg.State == 1)
                                    {
                                        isExist = true;
                                    }
                                    else
                                    {
                                        isExist = false;
                                    }
                                }
                            }
                            if (isExist)
                            {
                                // The token comes from the selected template record, and the
                                // message carries the new password as entered.
                                var code_result = service.GetWaChartNew(mem, "HYMMXGTZ", mem, openId, templateMsg.Token, templateMsg.TempCode, inputDto.NewPassWord);
                                if (!code_result.IsSuccess)
                                {
                                    LoggerHelper.Redis("模板消息HYMMXGTZ发送失败token:" + templateMsg.Token + ",code:" + code_result.errcode + ",msg:" + code_result.ChineseMessage);
                                }
                            }
                        }

                    }
                }
                catch (Exception)
                {

                    throw;
                }
                #endregion
            }
            // Status 1 with a success message, or status 0 with code 009902 when the commit
            // failed.
            return toResult;
        }
    }
}
