/*
 * Handles member-card operations for a WeChat-facing member service: switching which member card a
 * WeChat user is bound to, checking how many members match a mobile or card, paging members by
 * mobile, resetting a password, listing member IDs by OpenID, checking a password, and checking
 * that a shop has a master operator. Every member-card query except the OpenID lookup is scoped to
 * _WorkContext.CompID. Repository changes are persisted by _UnitOfWork.Commit(), while
 * _GarvetraDapperWriteHelper issues its own updates and deletes. SwitchMemCard runs these steps in
 * order: resolve the target card, load the card being left, rework the wx_member binding,
 * optionally sync the WeChat card package, mark the target bound, commit, then register extra
 * WeChat data. Several string inputs spliced into SQL text pass through EscapeSql first.
 */
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Log4Net;
using Luck.Weixin.Application;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.IO;
using Luck.Common.Utility;
using Luck.Common.Extensions;
using Luck.Common.Couponsync;
using Luck.Server.Domain.Entities;
using Luck.Weixin.DTO;
using Luck.Garvetra.Application.WeChat;
using static Luck.Garvetra.Core.Constants;
using Luck.Server.Application;
using Newtonsoft.Json;
using Luck.Common.Redis;
namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微信绑定及会员解绑关系表，一个店铺同步的会员、店面、公共操作员ID都相同
    /// </summary>
    public partial class WxMemberService : BusinessService
    {
        #region 切换会员
        /// <summary>
        /// 切换会员
        /// </summary>
        public ToResultJson SwitchMemCard(BindMemCardDto inputDto, int isCard)
        {
            // Its status is set later from the result of the unit-of-work commit, and on failure
            // it carries the error code and message.
            ToResultJson resultJson = new ToResultJson();
            // Each branch below replaces this placeholder with the result of Find, which may be
            // null.
            var memInfo = new MemCard();
            if (inputDto.Type == "0")//卡号+密码
            {
                // Type "0" hashes the input with MD5 so it can be compared directly with the
                // stored hash at the password check below.
                inputDto.PassWord = SecureHelper.MD5(inputDto.PassWord);//md5加密密码
                memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && (p.CardID == inputDto.CardOrMobile || p.Mobile == inputDto.CardOrMobile) && p.IsDelete == 0);//手机号会员卡的密码登录
                // When isCard is 1, this card-only lookup overrides the card-or-mobile result
                // above. A mobile number passed with isCard 1 therefore finds nothing and ends in
                // the account error.
                if (isCard == 1)
                    memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && (p.CardID == inputDto.CardOrMobile) && p.IsDelete == 0);//手机号会员卡的密码登录
                // A null memInfo is not rejected here. It falls through to the null check below,
                // which returns the same code and message, so callers cannot tell a wrong password
                // from an unknown account.
                if (memInfo != null && memInfo.PassWord != inputDto.PassWord)
                    return new ToResultJson(0, "151801", "账号或密码错误");
            }
            else if (inputDto.Type == "2")//仅卡号
            {
                // Type "2" matches by card number only and does no password check.
                memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.CardID == inputDto.CardOrMobile && p.IsDelete == 0);
            }
            else
            {
                // Any other Type matches by card or mobile without a password. Find yields a
                // single record, so only one of several cards sharing a mobile is used.
                memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && (p.CardID == inputDto.CardOrMobile || p.Mobile == inputDto.CardOrMobile) && p.IsDelete == 0);
            }

            // Also rejects a record whose Id is blank, because that Id keys every binding and
            // update that follows.
            if (memInfo == null || string.IsNullOrWhiteSpace(memInfo.Id))
                return new ToResultJson(0, "151801", "账号或密码错误");



            // The authorizer AppID scopes every wx_member read, delete and insert below.
            string appId = _WorkContext.AuthorizerAppID;

            // Loads the card being switched away from, using inputDto.oldMemID. A missing or
            // deleted card stops the switch before any binding is touched.
            var sql = string.Format("select * from tbl_member_card where CompID={0} and IsDelete=0 and Id='{1}';",
                _WorkContext.CompID, EscapeSql(inputDto.oldMemID));
            var oldMemInfo = _GarvetraDapperWriteHelper.Instance.Single<MemCard>(sql);
            if (oldMemInfo == null)
                return new ToResultJson(0, "151815", "被切换会员信息不存在");

            // An empty AppType gives 0. Convert.ToInt32 throws a FormatException on non-numeric
            // text.
            int type = 0;
            if (!string.IsNullOrWhiteSpace(inputDto.AppType))
                type = Convert.ToInt32(inputDto.AppType);
            LoggerHelper.Info(string.Format("绑定会员界面查询绑定关系，企业ID：{0}，会员ID：{1},应用类型：{2},手机号：{3},APPId:{4}", _WorkContext.CompID, memInfo.Id, type, inputDto.CardOrMobile, appId));
            // If the target member already has a binding for this app, company and type, the code
            // deletes every row for that app that matches either the caller's OpenID or the target
            // MemID. This stops the rebinding below from leaving two rows for one member.
            if (_Wx_memberRepository.Contains(p => p.AppID == appId && p.CompID == _WorkContext.CompID && p.MemID == memInfo.Id && p.AppType == type))
            {
                //删除已有绑定关系
                _GarvetraDapperWriteHelper.Instance.Delete<WxMember>("Wx_member"
                    , $" AppID='{appId}' and CompID={_WorkContext.CompID} and (OpenID='{EscapeSql(inputDto.OpenID)}' or MemID='{memInfo.Id}') and AppType={type}");
            }
            // Looks for the binding of the card being left. If the delete above already removed
            // that row because it shared the OpenID, nothing is found and a fresh row is created.
            sql = $"select * from wx_member where CompID={_WorkContext.CompID} and MemID='{EscapeSql(inputDto.oldMemID)}' and AppType={type} and AppID='{appId}'";
            var oldWxMemInfo = _GarvetraDapperWriteHelper.Instance.Single<WxMember>(sql);
            if (oldWxMemInfo == null)//没有绑定关系
            {
                // No binding exists for the card being left, so a new row links the caller's
                // OpenID to the target member. Its UnionID is set to an empty string.
                var newWxInfo = new WxMember();
                newWxInfo.Id = IdWorker.Current.nextId();
                newWxInfo.CreateTime = DateTime.Now.ToLongValue();
                newWxInfo.CompID = _WorkContext.CompID;
                newWxInfo.AppID = appId;
                newWxInfo.AppType = type;
                newWxInfo.MemID = memInfo.Id;
                newWxInfo.OpenID = inputDto.OpenID;
                newWxInfo.UnionID = "";
                // This goes through the repository, so it is written when _UnitOfWork.Commit runs
                // further down.
                _Wx_memberRepository.Create(newWxInfo);
            }
            else
            {
                // An existing binding is repointed instead. First the card it pointed to is marked
                // as no longer bound to WeChat.
                var oldInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == oldWxMemInfo.MemID);
                oldInfo.IsBindWeChat = 0;
                // The column list is split on COMMA, so only the named columns are written. For
                // example, "WeChatCode,IsBindWeChat" below yields two columns.
                _GarvetraDapperWriteHelper.Instance.Update<MemCard>(oldInfo, "tbl_member_card", "Id='" + oldInfo.Id + "'", "IsBindWeChat".Split(COMMA));
                oldWxMemInfo.MemID = memInfo.Id;
                // Only MemID changes. The row keeps whatever OpenID it already stored rather than
                // taking inputDto.OpenID.
                _GarvetraDapperWriteHelper.Instance.Update<WxMember>(oldWxMemInfo, "Wx_member", "Id='" + oldWxMemInfo.Id + "'", "MemID".Split(COMMA));
            }

            // Logintype "1" triggers the WeChat card-package sync. Other values skip straight to
            // marking the member bound.
            if (inputDto.Logintype == "1")
            {
                //查询微信卡包相关参数信息WxId
                var wxIdSql = $"select card_id from wx_card_package where CompID={_WorkContext.CompID}";
                // A company without a card_id row returns a blank value, and the sync is skipped.
                string wxId = _GarvetraDapperHelper.Instance.Single<string>(wxIdSql);
                if (!string.IsNullOrWhiteSpace(wxId))
                {
                    // Gets the card-package code for this OpenID and card_id. A blank code skips
                    // the rest of the sync.
                    var weChatCardCode = this.GetWeChatCode(_WorkContext.CompID, inputDto.OpenID, wxId);
                    if (!string.IsNullOrWhiteSpace(weChatCardCode))
                    {
                        LoggerHelper.Info(string.Format("绑定会员界面查询卡包卡号，卡包卡号：{0}", weChatCardCode));
                        //获取会员卡包Wechatcode和不是当前会员的cspproid进行解除播报
                        List<MemCard> lst_m = _MemCardRepository.GetAll(true).Where(s => s.IsDelete == 0 && s.CompID == _WorkContext.CompID && s.WeChatCode == weChatCardCode && s.Id != memInfo.Id).ToList();
                        //删除itemlist中以前的memInfo绑定微信
                        if (!string.IsNullOrWhiteSpace(oldMemInfo.WeChatCode) && oldMemInfo.WeChatCode != weChatCardCode)
                        {
                            oldMemInfo.WeChatCode = string.Empty;
                            _GarvetraDapperWriteHelper.Instance.Update<MemCard>(oldMemInfo, "tbl_member_card", "Id='" + oldMemInfo.Id + "'", "WeChatCode".Split(COMMA));
                        }
                        // After this loop, the target is the only non-deleted card in the company
                        // holding weChatCardCode.
                        foreach (var item in lst_m)
                        {
                            item.WeChatCode = string.Empty;
                            _GarvetraDapperWriteHelper.Instance.Update<MemCard>(item, "tbl_member_card", "Id='" + item.Id + "'", "WeChatCode".Split(COMMA));
                        }
                        // Set in memory only. The final update of WeChatCode and IsBindWeChat
                        // persists it.
                        memInfo.WeChatCode = weChatCardCode;
                        //weChatCardCode不为空参数的有效
                        try
                        {
                            //处理将积分信息发送到微信卡包
                            //查询积分信息
                            MemberAccount memberONE = _GarvetraDapperWriteHelper.Instance.Single<MemberAccount>("tbl_member_account", $"CompID={_WorkContext.CompID} and MemID='{memInfo.Id}'", new string[] { "*" });
                            // Without an account row, no points are pushed to the card package.
                            if (memberONE != null)
                            {
                                // The remark and notify switches below read this freshly
                                // constructed settings object, not stored settings.
                                var memexpiry = new WxCardPackageSettingOutPut();

                                // The JSON is built by hand. Every field is appended with a
                                // trailing comma, and the last comma is trimmed before sending.
                                StringBuilder sb = new StringBuilder();
                                sb.Append("{");
                                sb.AppendFormat("\"code\": \"{0}\",", memInfo.WeChatCode);
                                sb.AppendFormat("\"card_id\": \"{0}\",", wxId);
                                //备注信息开关和备注信息
                                if ((memexpiry.IsEditRemark) && (memexpiry != null) && (memexpiry.IsEnablePointChange == 0) && (!string.IsNullOrWhiteSpace(memexpiry.Remarks)))
                                    sb.AppendFormat("\"record_bonus\": \"{0}\",", memexpiry.Remarks);
                                // The points balance is passed through CommonUtil.Precision with 2
                                // and then Convert.ToInt32, so the card package receives an
                                // integer bonus.
                                sb.AppendFormat("\"bonus\": \"{0}\",", (Convert.ToInt32(CommonUtil.Precision(memberONE.Point, 2))));
                                //微信通知开关
                                if ((memexpiry != null) && (memexpiry.IsEnablePointChange == 0))
                                    sb.Append("\"notify_optional\":{\"is_notify_bonus\": false,\"is_notify_balance\": false,\"is_notify_custom_field1\":false},");
                                else
                                    sb.Append("\"notify_optional\":{\"is_notify_bonus\": true,\"is_notify_balance\": true,\"is_notify_custom_field1\":true},");
                                // Drops the final character, which is the trailing comma after
                                // notify_optional, and closes the object. For example, "...true},"
                                // becomes "...true}}".
                                var jsonStrPoint = $"{sb.ToString().Substring(0, sb.ToString().Length - 1)}" + "}";
                                // The string is serialized again for the log, so its quotes appear
                                // escaped in the log entry.
                                LoggerHelper.Info("卡包积分更新 jsonStrPoint " + JsonConvert.SerializeObject(jsonStrPoint));
                                string hostPort = WebHelper.GetHostPort();
                                // Sends the update for the member's company, passing the current
                                // request's host and port.
                                WxApiHelper.WxUpdateUser(memInfo.CompID, jsonStrPoint, hostPort);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors in the point push are only logged. The binding still proceeds
                            // and is committed.
                            LoggerHelper.Info("微信卡包积分同步失败：\n" + ex.Message);
                        }
                    }
                }
            }
            // The target is marked bound whether or not the card-package sync ran.
            memInfo.IsBindWeChat = 1;
            //更新会员已绑定状态
            _GarvetraDapperWriteHelper.Instance.Update<MemCard>(memInfo, "tbl_member_card", "Id='" + memInfo.Id + "'", "WeChatCode,IsBindWeChat".Split(COMMA));
            // A failed commit yields status 0. The success branch runs only when the commit
            // succeeds.
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 0)
            {
                // The caller is told to refresh and retry, and no member data is returned.
                resultJson.code = "009902";
                resultJson.msg = "登录失败，请刷新重试";
            }
            else
            {
                // Extra WeChat registration steps run only when AuthType is 1.
                if (_WorkContext.AuthType == 1)
                {
                    // Clears the cached registration state for this company code and OpenID.
                    new WeChatMessageService().DeleteWxRegisterCache(_WorkContext.CompCode, inputDto.OpenID);
                    // Any exception here is swallowed, so a failure in this step never turns a
                    // successful login into an error.
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(inputDto.OpenID))
                        {
                            // The WeChat nickname and avatar are filled from the member card's
                            // name and avatar.
                            WxMemberElteVo wxM = new WxMemberElteVo();
                            wxM.Id = IdWorker.Current.nextId();
                            wxM.MemID = memInfo.Id;
                            wxM.UnionID = "";
                            wxM.OpenID = inputDto.OpenID;
                            wxM.NickName = memInfo.CardName;
                            wxM.HeadImgUrl = memInfo.Avatar;
                            wxM.CompID = _WorkContext.CompID;
                            wxM.CompCode = _WorkContext.CompCode;
                            wxM.CompName = _WorkContext.CompName;
                            new CompService().AddWxMemberElteVoInfo(wxM, true);
                        }
                    }
                    catch (Exception ex) { }
                }

                resultJson.msg = "登录成功";
                // Only these five card fields are returned to the client.
                var data = new
                {
                    MemID = memInfo.Id,
                    CardID = memInfo.CardID,
                    CardName = memInfo.CardName,
                    Mobile = memInfo.Mobile,
                    Avatar = memInfo.Avatar,
                };
                resultJson.data = data;
            }

            return resultJson;
        }
        /// <summary>
        /// 根据手机号校验是否存在多个会员
        /// </summary>
        /// <param name="mobile">手机鸿</param>
        /// <returns>true:多个会员,false只有一个会员</returns>
        public ToResultJson CheckMuchMemberByMobile(string mobile)
        {
            try
            {
                // Counts the company's non-deleted cards with exactly this mobile.
                string sql = string.Format("select COUNT(1) from tbl_member_card where Mobile='{0}' and IsDelete=0 and CompID={1}", EscapeSql(mobile), _WorkContext.CompID);
                int count = _GarvetraDapperHelper.Instance.Single<int>(sql);
                // Status is 1 in both branches, and the boolean data answers the question: more
                // than one card gives true, while zero or one gives false.
                if (count > 1)
                {
                    return new ToResultJson(1, "000000", "操作成功！",true);
                }
                else
                {
                    return new ToResultJson(1, "000000", "操作成功！", false);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("根据手机号校验是否存在多个会员失败：{0}", ex.Message), null);
                // Database errors give status 0, code 999999 and the exception message, with data
                // false.
                return new ToResultJson(0, "999999", ex.Message, false);
            }
        }
        /// <summary>
        /// 根据卡号或手机号校验是否存在多个会员
        /// </summary>
        /// <param name="cardIdOrMobile">手机号</param>
        /// <param name="type">1.手机号登录，2卡号登录，3卡密码登录</param>
        /// <returns>true:多个会员,false只有一个会员</returns>
        public CheckMuchMemberDto CheckMuchMemberByCardIdOrMobile(string cardIdOrMobile, string passWord, string type)
        {
            CheckMuchMemberDto dto = new CheckMuchMemberDto();
            try
            {
                // The password is hashed on every call, but only the card-plus-password query uses
                // it.
                passWord = SecureHelper.MD5(passWord);//卡号加手机号加密密码
                List<MemCard> memInfo = new List<MemCard>();
                // Type "1" matches by mobile, type "2" by card number, and any other type by card
                // number plus password hash.
                if (type == "1")
                    memInfo = _GarvetraDapperHelper.Instance.Get<MemCard>(string.Format("select * from tbl_member_card where Mobile='{0}' and IsDelete=0 and CompID={1}", EscapeSql(cardIdOrMobile), _WorkContext.CompID));
                else if (type == "2")
                    memInfo = _GarvetraDapperHelper.Instance.Get<MemCard>(string.Format("select * from tbl_member_card where CardID='{0}' and IsDelete=0 and CompID={1}", EscapeSql(cardIdOrMobile), _WorkContext.CompID));
                else
                {
                    memInfo = _GarvetraDapperHelper.Instance.Get<MemCard>(string.Format("select * from tbl_member_card where CardID='{0}' and IsDelete=0 and CompID={1} and PassWord='{2}'", EscapeSql(cardIdOrMobile), _WorkContext.CompID, EscapeSql(passWord)));

                    // When no card-plus-password row matches, the mobile-only query decides the
                    // result, and the password plays no part in it.
                    if (memInfo.Count <= 0)
                        memInfo = _GarvetraDapperHelper.Instance.Get<MemCard>(string.Format("select * from tbl_member_card where Mobile='{0}' and IsDelete=0 and CompID={1}", EscapeSql(cardIdOrMobile), _WorkContext.CompID));
                }
                // More than one match gives IsMuchMember true with an empty CardID. No match gives
                // false with an empty CardID. Exactly one match gives false with that card's
                // CardID.
                if (memInfo.Count > 1)
                {
                    dto.IsMuchMember = true;
                    dto.CardID = string.Empty;
                    return dto;
                }
                else if (memInfo.Count <= 0)
                {
                    dto.IsMuchMember = false;
                    dto.CardID = string.Empty;
                    return dto;
                }
                else
                {
                    dto.IsMuchMember = false;
                    dto.CardID = memInfo.FirstOrDefault().CardID;
                    return dto;
                }
            }
            catch (Exception ex)
            {
                // Errors return the same shape as no match, so callers see IsMuchMember false and
                // an empty CardID.
                LoggerHelper.Error(string.Format("根据手机号校验是否存在多个会员失败：{0}", ex.Message), null);
                dto.IsMuchMember = false;
                dto.CardID = string.Empty;
                return dto;
            }
        }
        /// <summary>
        /// 根据手机号分页获取会员列表
        /// </summary>
        public ToResultJson GetMemberByMobile(int page, int rows, string mobile, out int total)
        {
            try
            {
                // Newest cards come first, so page 1 holds the most recently created members.
                var dataSql = new StringBuilder(string.Format("select * from tbl_member_card where Mobile='{0}' and IsDelete=0 and CompID={1} order by CreateTime desc", EscapeSql(mobile), _WorkContext.CompID));

                // Page 0 is treated as page 1. For example, page 3 with rows 10 gives LIMIT 20,
                // 10.
                string limit = string.Format("  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
                // MySQL's SQL_CALC_FOUND_ROWS with FOUND_ROWS() returns the unpaged total in the
                // same batch. GetPaged reads it into total.
                string sql = string.Format(" select SQL_CALC_FOUND_ROWS * from ({0}) tbl {1}; SELECT FOUND_ROWS() as total;", dataSql.ToString(), limit);
                List<MemCard> model = _GarvetraDapperHelper.Instance.GetPaged<MemCard>(sql, out total);
                return new ToResultJson()
                {
                    status = 1,
                    code = "000000",
                    data = new
                    {
                        total = total,
                        rows = model
                    }
                };
            }
            catch (Exception ex)
            {
                // The out parameter must be assigned on every path, so a failure reports zero
                // rows.
                total = 0;
                LoggerHelper.Error(string.Format("根据手机号获取会员列表失败：{0}", ex.Message), null);
                return new ToResultJson()
                {
                    status = 0,
                    code = "999999",
                    data = new
                    {
                        total = total,
                        rows = new List<MemCard>()
                    }
                };
            }
        }

        /// <summary>
        /// 根绝会员ID重置密码
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson MemResetPwdByMemID(NewForgetPasswordDto dto)
        {
            try
            {
                ToResultJson resultJson = new ToResultJson();

                MemCard memInfo = new MemCard();
                // Despite the method name, the lookup is by CardID. A blank CardID leaves memInfo
                // null and returns code 210010.
                if (!string.IsNullOrWhiteSpace(dto.CardID))
                {
                    memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.CardID == dto.CardID && p.IsDelete == 0);
                }
                if (string.IsNullOrWhiteSpace(dto.CardID))
                {
                    memInfo = null;
                }
                if (memInfo == null)
                    return new ToResultJson(0, "210010");

                // Stores the MD5 hash of the new password. The repository update is persisted by
                // the commit that follows.
                memInfo.PassWord = SecureHelper.MD5(dto.PassWord);//卡号加手机号加密密码
                _MemCardRepository.Update(memInfo);

                resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
                if (resultJson.status != 1)
                {
                    resultJson.code = "009902";
                }
                // Builds a localized "change password" message with a success or failure suffix
                // that matches the commit result.
                resultJson.msg = String.Format("{0}{1}", I18n.T("修改密码"), resultJson.status == 1 ? I18n.T("成功") : I18n.T("失败"));

                // The action log is written whether the commit succeeded or not, with the status
                // as a byte.
                CreateLog(null, memInfo, ActionsType.ResetPwd, I18n.T("修改密码"), resultJson.msg, (byte)resultJson.status);
                if (resultJson.status == 1)
                {   
                    // The SMS goes out only when the template is enabled, the mobile is valid, and
                    // the system SMS switch is 1.
                    SMSMsgTemplateOutputDto smsTemplate = new SMSMsgTemplateService(this._WorkContext).GetTemplateMsg(SMSTemplateType.HYLLZZTZ.ToString());
                    var sysArgService = new SysArgumentService(this._WorkContext);
                    SysArgumentsDto sysArgs = sysArgService.GetCacheByCompID(false);
                    if (smsTemplate.IsAble == 1 && memInfo.Mobile.IsMobile() && sysArgs.IsSystemSMS == 1)
                    {
                        IDictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add(I18n.T("姓名") ?? "", memInfo.CardName);
                        // Sex 0 maps to 女士, and any other value maps to 先生.
                        dic.Add(I18n.T("性别") ?? "", memInfo.Sex == 0 ? "女士" : "先生");
                        dic.Add(I18n.T("卡号") ?? "", memInfo.CardID);
                        // Uses the last three characters of the card number. For example,
                        // "A100234" gives "234", and a card of three characters or fewer is used
                        // whole.
                        dic.Add(I18n.T("卡片尾号") ?? "", memInfo.CardID.Length > 3 ? memInfo.CardID.Substring(memInfo.CardID.Length - 3) : memInfo.CardID);
                        dic.Add(I18n.T("当前密码") ?? "", dto.PassWord);
                        dic.Add(I18n.T("当前时间") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        var shopInfo = new ShopInfoService(_WorkContext).GetByID(memInfo.ShopID);
                        dic.Add(I18n.T("店面") ?? "", shopInfo.ShopName);
                        new SmsSendHelper(this._WorkContext).SendSysSMS(SMSTemplateType.HYLLZZTZ.ToString(), dic, memInfo.Mobile);
                    }

                    //处理微信模板消息  
                    //如果应用AppID是ErpID或CspID，说明应用在独立授权平台上绑定的会员信息，否则就是授权平台绑定的会员信息
                    if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                    {
                        var service = new WxMemberService(this._WorkContext);
                        // Finds the member's OpenID under the authorizer app. A blank result means
                        // the member has no binding, and no message is sent.
                        string openId = service.GetOpenID(memInfo.Id, _WorkContext.AuthorizerAppID);
                        if (!string.IsNullOrWhiteSpace(openId))
                        {
                            WxPushMsgTemplateService pushService = new WxPushMsgTemplateService(this._WorkContext);
                            var wxPushMsgTemplateOutputDto = pushService.GetTemplateMsg(this._WorkContext.CompID, WxMsgTempType.HYMMXGTZ.ToString());
                            bool isExist = false;
                            // The template must exist and be in the Used state. For AuthType
                            // MicroMsgElteVo, the template is fetched again from another service,
                            // and that copy's state decides.
                            if (!string.IsNullOrWhiteSpace(wxPushMsgTemplateOutputDto.Id) && wxPushMsgTemplateOutputDto.State == Convert.ToInt32(MsgTempState.Used))
                            {
                                isExist = true;
                                if (_WorkContext.AuthType == (int)AuthType.MicroMsgElteVo)//酒酒才可以开启
                                {
                                    wxPushMsgTemplateOutputDto = new GALVATROWxPushMsgTemplateService(this._WorkContext.CompID).FindWxPushMsgTemplateInfo(WxMsgTempType.HYMMXGTZ.ToString(), this._WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(wxPushMsgTemplateOutputDto.Id) && wxPushMsgTemplateOutputDto.State == Convert.ToInt32(MsgTempState.Used))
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
                                // Send failures are only logged and do not change the already-set
                                // status or message.
                                ErrorMessage error = pushService.GetWaChartNew(memInfo, WxMsgTempType.HYMMXGTZ.ToString(), memInfo, openId, wxPushMsgTemplateOutputDto.Token, wxPushMsgTemplateOutputDto.TempCode, dto.PassWord);
                                if (!error.IsSuccess)
                                {
                                    LoggerHelper.Error("模板消息HYMMXGTZ发送失败token:" + wxPushMsgTemplateOutputDto.Token + ",code:" + error.errcode.ToString() + ",msg:" + error.ChineseMessage);
                                }
                            }
                        }
                    }
                }
                return resultJson;
            }
            catch (Exception ex)
            {
                // Any exception returns status 0, code 999999 and the exception message.
                LoggerHelper.Error(string.Format("根绝会员ID重置密码：{0}", ex.Message), null);
                return new ToResultJson(0, "999999", ex.Message);
            }
        }

        /// <summary>
        /// 根绝OpenID查询会员信息
        /// </summary>
        public List<string> GetMemIDByOpenID(string openId)
        {
            // The query has no CompID or AppID filter, so the list holds every MemID bound to this
            // OpenID.
            string sql = string.Format(" select MemID from wx_member where OpenID='{0}'", EscapeSql(openId));
            return _GarvetraDapperHelper.Instance.Get<string>(sql);
        }

        /// <summary>
        /// 账号登录验证密码
        /// </summary>
        /// <param name="cardIdOrMobile"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        public bool CheckPassWord(string cardIdOrMobile, string passWord)
        {
            // Hashes the input so it can be compared with the stored MD5 values.
            passWord = SecureHelper.MD5(passWord);//卡号加手机号

            List<MemCard> memInfo = new List<MemCard>();

            // Card number is tried first. Mobile is tried only when no card matches.
            memInfo = _GarvetraDapperHelper.Instance.Get<MemCard>(string.Format("select * from tbl_member_card where CardID='{0}' and IsDelete=0 and CompID={1}", EscapeSql(cardIdOrMobile), _WorkContext.CompID));

            if (memInfo.Count <= 0)
                memInfo = _GarvetraDapperHelper.Instance.Get<MemCard>(string.Format("select * from tbl_member_card where Mobile='{0}' and IsDelete=0 and CompID={1}", EscapeSql(cardIdOrMobile), _WorkContext.CompID));

            if (memInfo.Count > 0)
            {
                // True if any matched row has this hash. For example, if a mobile has two cards,
                // either card's password succeeds.
                if (memInfo.Any(s => s.PassWord == passWord))
                    return true;
                else
                    return false;
            }
            return false;
        }
        /// <summary>
        /// 校验门店是否可以增加会员
        /// </summary>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public ToResultJson VerifyShopCanAddMem(string shopid)
        {
            ToResultJson resultJson = new ToResultJson(1, "000000");
            Master masterone = null;
            //当前门店为总公司的情兄
            if (_WorkContext.MShopID == shopid)
                masterone = new MasterService(_WorkContext).GetSupperMaster();
            else//查询传入门店总公司的情况
                masterone = new MasterService(_WorkContext).GetShopSupperMaster(shopid);
            // A missing master, or one with a blank Id, gives status 0 and code 009902.
            if (masterone == null || string.IsNullOrWhiteSpace(masterone.Id))
                return new ToResultJson(0, "009902", "当前门店暂无操作员,不可操作");

            return resultJson;
        }

        private static string EscapeSql(string value)
        {
            // Null stays null. Other strings go through MySqlHelper.EscapeString, which escapes
            // special characters such as quotes so the value can sit inside single-quoted SQL
            // literals.
            return value == null ? null : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }
        #endregion
    }
}
