/*
 * Logs a member in by card number or mobile, links the caller's OpenID to that card through a
 * WxMember row, and can activate and sync the member's card in the WeChat card package. MemLogin
 * finds the card, checks expiry, copies a remote avatar into object storage, replaces older OpenID
 * bindings and creates a new one. For stored-value logins it also activates the WeChat card
 * through the decrypt and activate APIs. Repository changes wait for _UnitOfWork.Commit, and after
 * a successful commit the points are pushed to the card package. ActivateMemCard is a shorter path
 * that binds a given card under AppType 0 and commits.
 */
using System;
using System.Linq;
using System.Text;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.DTO;
using Luck.Common.Pay;
using Luck.Garvetra.DTO.WeChat;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using System.Net;
using System.Drawing;
using System.IO;
using Luck.Common.Utility;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微掌柜会员
    /// </summary>
    public partial class WxMemberService : BusinessService
    {
        /// <summary>
        /// 微卡包会员登录
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="type">0密码登录 1免密码登录 目前只有一个地方免密码(切换会员)用到</param>
        /// <returns></returns>
        public ToResultJson MemLogin(MemLoginDto dto, int type = 0)
        {
            // rj is only filled on the activation-failure path and at the end; earlier failures
            // return new result objects.
            ToResultJson rj = new ToResultJson();
            Luck.Garvetra.Domain.Entities.MemCard memInfo = new MemCard();
            // Type 0 checks the password; any other value finds the card by card number or mobile
            // alone.
            if (type == 0)
            {
                // The plain password in dto.PassWord is overwritten with its MD5 hash so it can be
                // compared with the stored PassWord value.
                dto.PassWord = SecureHelper.MD5(dto.PassWord);
                // CardOrMobile may match either CardID or Mobile, within the current company and
                // ignoring deleted cards.
                memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && (p.CardID == dto.CardOrMobile || p.Mobile == dto.CardOrMobile) && p.PassWord == dto.PassWord && p.IsDelete == 0);
            }
            else
            {
                memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && (p.CardID == dto.CardOrMobile || p.Mobile == dto.CardOrMobile) && p.IsDelete == 0);
            }
            // A found entity with a blank Id is treated the same as no match.
            if (memInfo == null || string.IsNullOrWhiteSpace(memInfo.Id))
            {
                return new ToResultJson(0, "151801");
            }
            // A PassDate of 0 skips the expiry check; otherwise it is compared with today in the
            // same ToShortValue form.
            if (memInfo.PassDate != 0)
            {
                if (memInfo.PassDate < DateTime.Now.ToShortValue())
                {
                    return new ToResultJson(0, "300137", "会员已过期");
                }
            }
            // The avatar is fetched only when the dto supplies one and the card has none, so a
            // stored avatar is never replaced; a failing download throws out of the method before
            // any binding is made.
            if (!string.IsNullOrEmpty(dto.Avatar) && string.IsNullOrEmpty(memInfo.Avatar))
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(dto.Avatar);
                httpWebRequest.Method = "GET";
                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        Image avatar2 = Image.FromStream(stream);
                        // The downloaded image is turned into bytes and base64 and handed to
                        // object storage, and the returned URL becomes the card's avatar.
                        memInfo.Avatar = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl(2, _WorkContext.CompID, "temp.png", Convert.ToBase64String(CommonUtil.ImageToBytes(avatar2)));
                    }
                }
            }
            // WeChat logins use the authorizer's app id; AppType 2 takes it from the AliAppid
            // setting, with an empty default.
            string appId = _WorkContext.AuthorizerAppID;
            if (dto.AppType == 2) appId = Configs.AppSettingsValue("AliAppid", "");

            var wx_member_info = _Wx_memberRepository.Contains(p => p.AppID == appId && p.CompID == _WorkContext.CompID && p.OpenID == dto.OpenID && p.AppType == dto.AppType);
            // If this OpenID is already bound for this app, the member it was bound to is marked
            // unbound and that row is deleted, so the OpenID can move to memInfo.
            if (wx_member_info)
            {
                var wx_member = _Wx_memberRepository.Find(p => p.CompID == _WorkContext.CompID && p.OpenID == dto.OpenID && p.AppType == dto.AppType);
                var member = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == wx_member.MemID);
                member.IsBindWeChat = 0;
                _MemCardRepository.Update(member);
                _Wx_memberRepository.Delete(p => p.AppID == appId && p.CompID == _WorkContext.CompID && p.OpenID == dto.OpenID && p.AppType == dto.AppType);
            }
            //此openid存在，重新创建其他会员的此openid
            else
            {
                // The check covers rows with the same OpenID or the same member, under either the
                // plain appId or the CompID_appId form, but the delete below removes only rows
                // with the plain appId.
                if (_Wx_memberRepository.Contains(p => (p.AppID == appId || p.AppID == _WorkContext.CompID + "_" + appId) && p.CompID == _WorkContext.CompID && (p.OpenID == dto.OpenID || p.MemID == memInfo.Id) && p.AppType == dto.AppType))
                {
                    _Wx_memberRepository.Delete(p => p.AppID == appId && p.CompID == _WorkContext.CompID && (p.OpenID == dto.OpenID || p.MemID == memInfo.Id) && p.AppType == dto.AppType);
                }
            }
            // A new binding row is created in every case that gets this far, with an IdWorker id
            // and the current time as a long value.
            var wx_member_create = new WxMember
            {
                Id = IdWorker.Current.nextId(false, 0L),
                CreateTime = DateTime.Now.ToLongValue(),
                CompID = _WorkContext.CompID,
                AppID = appId,
                AppType = dto.AppType,
                MemID = memInfo.Id,
                OpenID = dto.OpenID,
                UnionID = dto.UnionID
            };
            _Wx_memberRepository.Create(wx_member_create);
            if (dto.LoginType == 1)//0会员 1储值卡会员
            {
                // The account must exist; without it the method returns before Commit is called.
                var account = _MemberAccountRepository.Single(p => p.MemID == memInfo.Id && p.CompID == _WorkContext.CompID, true);
                if (account == null)
                {
                    return new ToResultJson(0, "151802");
                }

                // Activation runs only when the company has a card package row; without one, code
                // stays empty and login continues.
                var wx_card_package_s = _wx_card_packageRepository.Find(p => p.CompID == _WorkContext.CompID);
                string code = string.Empty;
                if (wx_card_package_s != null)
                {
                    //微信激活会员卡参数拼接
                    StringBuilder jsonStr = new StringBuilder("{");
                    jsonStr.AppendFormat("\"membership_number\": \"{0}\",", dto.CardOrMobile);
                    jsonStr.AppendFormat("\"init_bonus_record\": \"{0}\",", "激活会员卡");
                    jsonStr.AppendFormat("\"init_bonus\": \"{0}\",", account.Point);
                    jsonStr.AppendFormat("\"init_balance\": \"{0}\",", account.Money);
                    jsonStr.AppendFormat("\"card_id\": \"{0}\"", wx_card_package_s.card_id);
                    jsonStr.Append("}");
                    string accesstoken = Luck.Weixin.Application.WxCommService.GetAuthorizerAccessToken(new CompService().GetCompInfoByCode(_WorkContext.CompCode), "");
                    string data = string.Empty;
                    // The client's encrypted card code is first exchanged for the real code
                    // through the decrypt endpoint, using the authorizer access token.
                    Weixin.Application.HttpHelper.Request("https://api.weixin.qq.com/card/code/decrypt?access_token=" + accesstoken, ref data, "POST", "{\"encrypt_code\":\"" + dto.EncryptCode + "\"}");
                    dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(data);
                    // If the decrypt reply is not "ok", activation is skipped without an error and
                    // login goes on.
                    if (jsonObj.errmsg == "ok")
                    {
                        code = jsonObj.code;
                        data = string.Empty;
                        // The hand-built JSON is parsed back into a dynamic object so the
                        // decrypted code can be added before it is serialized again.
                        dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr.ToString());
                        obj.code = code;
                        string jsonStrPoint = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
                        Weixin.Application.HttpHelper.Request("https://api.weixin.qq.com/card/membercard/activate?access_token=" + accesstoken, ref data, "POST", jsonStrPoint);
                        jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(data);
                        // On success the decrypted code is stored on the card; on failure the
                        // WeChat message is returned before Commit.
                        if (jsonObj.errmsg == "ok")
                        {
                            memInfo.WeChatCode = code;
                        }
                        else
                        {
                            rj.status = 0;
                            rj.msg ="激活会员卡包失败" + jsonObj.errmsg;
                            rj.code = "151803";
                            return rj;
                        }
                    }
                }
            }
            // All staged changes are committed together here, and status is 1 only if Commit
            // succeeds.
            memInfo.IsBindWeChat = 1;
            _MemCardRepository.Update(memInfo);
            rj.status = _UnitOfWork.Commit() ? 1 : 0;
            if (rj.status == 0)
            {
                rj.code = "009902";
                rj.msg = "登录失败，请刷新重试";
            }
            else
            {
                rj.msg = "登录成功";
                string levelIdentifying = string.Empty;
                // The level's LevelIdentifying becomes IdentifyCode in the result, or stays empty
                // when no matching level exists.
                var memberLevel = _MemberLevelRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.Id == memInfo.LevelID).FirstOrDefault();
                if (memberLevel != null)
                {
                    levelIdentifying = memberLevel.LevelIdentifying;
                }
                // The card id is read again straight from wx_card_package for the sync below,
                // whatever LoginType was used.
                string SQL_Read_Card_Package = string.Format("select card_id from wx_card_package where CompID={0}", _WorkContext.CompID);
                var cardId = _GarvetraDapperHelper.Instance.Single<string>(SQL_Read_Card_Package);
                if (!string.IsNullOrWhiteSpace(cardId))
                {
                    // A non-blank code from GetWeChatCode replaces WeChatCode on the in-memory
                    // entity and is sent in the update body.
                    string code = GetWeChatCode(_WorkContext.CompID, dto.OpenID, cardId);
                    if (!string.IsNullOrWhiteSpace(code))
                    {
                        LoggerHelper.Info(string.Format("绑定会员界面查询卡包卡号，卡包卡号：{0}", code));
                        memInfo.WeChatCode = code;
                        // Any exception during the points sync is logged and swallowed, so a
                        // committed login still returns success.
                        try
                        {
                            // The account is read again through the write helper to get its
                            // current Point value.
                            Luck.Garvetra.Domain.Entities.MemberAccount obj = _GarvetraDapperWriteHelper.Instance.Single<Luck.Garvetra.Domain.Entities.MemberAccount>("tbl_member_account", string.Format("CompID={0} and MemID='{1}'", _WorkContext.CompID, memInfo.Id), new[] { "*" });
                            if (obj != null)
                            {
                                var wxCardPackageSetting = new WxCardPackageSettingOutPut();
                                StringBuilder jsonStr = new StringBuilder();
                                jsonStr.Append("{");
                                jsonStr.AppendFormat("\"code\": \"{0}\",", memInfo.WeChatCode);
                                jsonStr.AppendFormat("\"card_id\": \"{0}\",", cardId);
                                if (wxCardPackageSetting.IsEditRemark == true)
                                {
                                    if (wxCardPackageSetting != null && wxCardPackageSetting.IsEnablePointChange == 0 && !string.IsNullOrWhiteSpace(wxCardPackageSetting.Remarks))
                                    {
                                        jsonStr.AppendFormat("\"record_bonus\": \"{0}\",", wxCardPackageSetting.Remarks);
                                    }
                                }
                                // Points are passed through CommonUtil.Precision with 2 places and
                                // then converted with Convert.ToInt32 before being sent as bonus.
                                jsonStr.AppendFormat("\"bonus\": \"{0}\",", Convert.ToInt32(CommonUtil.Precision(obj.Point, 2)));
                                // When IsEnablePointChange is 0, every notify flag is false;
                                // otherwise every flag is true.
                                if (wxCardPackageSetting != null && wxCardPackageSetting.IsEnablePointChange == 0)
                                {
                                    jsonStr.Append("\"notify_optional\":{\"is_notify_bonus\": false,\"is_notify_balance\": false,\"is_notify_custom_field1\":false},");
                                }
                                else
                                {
                                    jsonStr.Append("\"notify_optional\":{\"is_notify_bonus\": true,\"is_notify_balance\": true,\"is_notify_custom_field1\":true},");
                                }

                                // Each field ends with a comma, so the last character is cut and
                                // "}" added: "...\"is_notify_custom_field1\":true}," becomes
                                // "...\"is_notify_custom_field1\":true}}".
                                var jsonStrPoint = jsonStr.ToString().Substring(0, jsonStr.ToString().Length - 1) + "}";
                                LoggerHelper.Info("卡包积分更新 jsonStrPoint " + Newtonsoft.Json.JsonConvert.SerializeObject(jsonStrPoint));
                                var wxhost = Luck.Common.Utility.WebHelper.GetHostPort();
                                // The finished body is sent with the card's company id and the
                                // current host and port.
                                Luck.Weixin.Application.WxApiHelper.WxUpdateUser(memInfo.CompID, jsonStrPoint, wxhost);
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Info("微信卡包积分同步失败：\n" + ex.Message);
                        }
                    }
                }
                // The result returns the card's identity, its avatar (possibly the new storage
                // URL) and the level identifier.
                var result = new
                {
                    MemID = memInfo.Id,
                    CardID = memInfo.CardID,
                    CardName = memInfo.CardName,
                    Mobile = memInfo.Mobile,
                    Avatar = memInfo.Avatar,
                    IdentifyCode = levelIdentifying,
                };
                rj.data = result;
            }
            return rj;
        }
        /// <summary>
        /// 激活会员暂时只有当vip商品是绑定会员卡（非购买）开通的会员时会用到（兼容老数据）
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson ActivateMemCard(ActivateMemCardDto inputDto)
        {
            // The caller must pass a loaded card entity; it is marked bound and updated as given.
            inputDto.MemInfo.IsBindWeChat = 1;
            _MemCardRepository.Update(inputDto.MemInfo);

            // The binding always uses AppType 0 and has no UnionID, and existing bindings for this
            // OpenID are not checked or removed.
            WxMember wx_member = new WxMember
            {
                Id = IdWorker.Current.nextId(false, 0L),
                CreateTime = DateTime.Now.ToLongValue(),
                CompID = _WorkContext.CompID,
                AppID = inputDto.AppID,
                AppType = 0,
                MemID = inputDto.MemInfo.Id,
                OpenID = inputDto.OpenID
            };
            _Wx_memberRepository.Create(wx_member);
            // Success code "000000" is returned only when Commit succeeds; otherwise "009902".
            if (_UnitOfWork.Commit())
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

    }
}
