/*
 * Holds the general-purpose endpoints of this controller: clearing a cached key, exchanging a
 * mini-program login code through the WeChat jscode2session API, returning a configured image
 * domain, and sending and checking SMS verification codes. The anonymous endpoints read their
 * parameters straight from the request properties, and the password-recovery sender builds its own
 * ChainWorkContext from the company record. CompSendVCode instead uses the logged-in context. Both
 * senders run the same chain before sending: company lookup, expiry checks, mobile match, agent
 * tag and signature, company type, and an active "admin" master. CheckValidationCode then reads a
 * cache entry keyed by mobile number and marks it used.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using ValidationCodeModel = Luck.Garvetra.Application.ValidationCodeModel;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Http;
using Luck.Common.Extensions;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 系统通用接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region 通用接口

        /// <summary>
        /// 前端清除redis
        /// </summary>
        /// <returns>操作结果</returns>
        [HttpPost]
        [Filters.Anonymous]
        public ToResultJson RemoveRedis()
        {
            // The parameters are cast directly to a string dictionary. Because the endpoint is
            // anonymous, it neither reads nor needs the ApiWorkContext property.
            var parameters = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            string key = string.Empty;

            // A missing key and an empty key both return 990006, so the caller cannot tell the two
            // cases apart.
            if (!parameters.TryGetValue("key", out key))
            {
                return new ToResultJson(0, "990006");
            }

            if (string.IsNullOrEmpty(key))
            {
                return new ToResultJson(0, "990006");
            }

            var BraneTiaAPI= new RemoveRedisService();

            // The outcome of the removal is not inspected. Once a non-empty key is given, the
            // response is always 1 with code 000000.
            BraneTiaAPI.RemoveRedisByKey(key);

            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 换取用户信息【小程序】
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Filters.Anonymous]
        public ToResultJson jscode2session([FromBody] string param_style)
        {
            var parameters = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];

            string Code = string.Empty;
            // Code and APPID only have to be present. An empty value passes through to the WeChat
            // request unchanged.
            if (!parameters.TryGetValue("Code", out Code))
            {
                return new ToResultJson(0, "990040");
            }

            string APPID = string.Empty;
            if (!parameters.TryGetValue("APPID", out APPID))
            {
                return new ToResultJson(0, "990044");
            }

            string result = "";
            string appsecret = "";
            string dbinfo = "";

            // The app secret is looked up per APPID, so each mini-program's code is exchanged with
            // its own secret.
            appsecret = new CompService().GetPlatformAppSecret(APPID);

            // Performs a GET against the jscode2session endpoint with appid, secret, js_code and
            // grant_type=authorization_code in the query string.
            var httpWResp = HttpWebResponseUtility.CreateGetHttpResponse($"https://api.weixin.qq.com/sns/jscode2session?appid={APPID}&secret={appsecret}&js_code={Code}&grant_type=authorization_code", null, null, null);

            // The body is read as UTF-8 text and returned as-is in data. Even when WeChat's body
            // reports an error, this action still answers with status 1 and code 000000, so the
            // caller must parse the text itself.
            result = new StreamReader(httpWResp.GetResponseStream(), System.Text.Encoding.UTF8).ReadToEnd();

            //换取用户Openid
            return new ToResultJson(1, "000000", "操作成功", result);

        }

        /// <summary>
        /// 连接测试【内部接口】
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Filters.Anonymous]
        public ToResultJson ApiTest()
        {
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 获取域名
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Filters.Anonymous]
        public ToResultJson GetImageDomain()
        {
            // The image domain comes from the ImageDomain app setting and is an empty string when
            // that setting is absent.
            return new ToResultJson(1, "000000", "", Configs.AppSettingsValue("ImageDomain", ""));
        }

        /// <summary>
        /// 找回密码发送验证码
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Filters.Anonymous]
        public ToResultJson RetrievePasswordSendCode([FromBody] string param_style)
        {
            // The whole sending flow sits inside this try. Any exception thrown by a lookup,
            // decryption or the send is logged, and the call returns 009901.
            try
            {
                var parameters = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
                string Mobile = string.Empty;
                if (!parameters.TryGetValue("Mobile", out Mobile))
                {
                    return new ToResultJson(0, "990006");
                }

                if (string.IsNullOrEmpty(Mobile))
                {
                    return new ToResultJson(0, "990006");
                }

                if (!string.IsNullOrEmpty(Mobile) && !Mobile.IsMobile())
                {
                    return new ToResultJson(0, "990007");
                }

                string CompCode = string.Empty;
                // A missing CompCode and an empty CompCode both return 100013.
                if (!parameters.TryGetValue("CompCode", out CompCode))
                {
                    return new ToResultJson(0, "100013");
                }

                if (string.IsNullOrEmpty(CompCode))
                {
                    return new ToResultJson(0, "100013");
                }

                //0：验证手机下发 1：验证手机添加
                string SendCodeType = string.Empty;
                // An absent or whitespace SendCodeType is treated as "0", which runs the stricter
                // recovery checks further down.
                parameters.TryGetValue("SendCodeType", out SendCodeType);
                if (string.IsNullOrWhiteSpace(SendCodeType))
                {
                    SendCodeType = "0";
                }

                // The company is loaded by its code. Every later check and the hand-built context
                // depend on this record, so a null result stops the flow with 100001.
                CompInfo comp_info = new CompService().RefreshCompInfoByCode(CompCode);

                if (comp_info == null)
                {
                    return new ToResultJson(0, "100001");
                }

                // For recovery, the mobile must equal the company's LinkMobile exactly. If
                // LinkMobile is different, type "0" returns 100018, while type "1" skips this
                // check.
                if (comp_info.LinkMobile != Mobile && SendCodeType == "0")
                {
                    return new ToResultJson(0, "100018");
                }

                //添加企业时，不同登录手机可以添加
                if (SendCodeType == "1" && new CompService().IsExistCompLinkMobile(comp_info.ID, Mobile) > 0)
                {
                    return new ToResultJson(0, "100029");
                }

                // AgentTags is a pipe-separated setting. A value of "luck|jjk" gives the two
                // allowed tags "luck" and "jjk".
                List<string> Agents = Configs.AppSettingsValue("AgentTags", "").Split('|').ToList();
                string AgentTag = string.Empty;
                // An absent AgentTag falls back to "luck" without being checked against the list.
                // A tag that is supplied must appear in the list, or the call returns 990036.
                if (!parameters.TryGetValue("AgentTag", out AgentTag))
                {
                    AgentTag = "luck";
                }
                else
                {
                    if (!Agents.Contains(AgentTag))
                    {
                        return new ToResultJson(0, "990036");
                    }
                }

                string AgentAccount = string.Empty;
                parameters.TryGetValue("AgentAccount", out AgentAccount);
                string Sign = string.Empty;
                // The agent's own SmsSign is used only when an AgentAccount is given and the tag
                // is "luck". If the agent is not found or has a blank SmsSign, the default
                // signature is used instead.
                if (!string.IsNullOrEmpty(AgentAccount) && AgentTag == "luck")
                {
                    Luck.Server.Domain.Entities.Agent agent_info = new CompService().GetAgentByAccount(AgentAccount);
                    if (agent_info != null && !string.IsNullOrWhiteSpace(agent_info.SmsSign))
                    {
                        Sign = agent_info.SmsSign;
                    }
                    else
                    {
                        Sign = "示例签名一";
                    }
                }
                else
                {
                    // In every other case the signature is chosen by tag. Any tag not listed here
                    // gets the same signature as "luck".
                    switch (AgentTag)
                    {
                        case "luck":
                            {
                                Sign = "示例签名一";
                                break;
                            }
                        case "welrelix":
                            {
                                Sign = "示例签名二";
                                break;
                            }
                        case "jjk":
                            {
                                Sign = "示例签名三";
                                break;
                            }
                        case "ruijie":
                            {
                                Sign = "示例签名四";
                                break;
                            }
                        default:
                            {
                                Sign = "示例签名一";
                                break;
                            }
                    }
                }

                // Only companies with CompType 0 that are not marked as test (IsTest other than 1)
                // may receive codes. All others get 100020.
                if (comp_info.CompType != 0 || comp_info.IsTest == 1)
                {
                    return new ToResultJson(0, "100020");
                }


                //抽离加载企业的载体信息
                ChainWorkContext WorkContext = new ChainWorkContext();
                // The endpoint is anonymous, so no work context is supplied. This context is
                // filled from the company record so that the shop, master and SMS services below
                // can reach that company's databases.
                WorkContext.IsHttpAjax = WebHelper.IsAjax();
                WorkContext.IP = WebHelper.GetIP();
                WorkContext.Url = WebHelper.GetUrl();
                WorkContext.UrlReferrer = WebHelper.GetUrlReferrer();
                WorkContext.CompID = comp_info.ID;
                WorkContext.CompCode = comp_info.CompCode;
                WorkContext.CompName = comp_info.CompName;
                WorkContext.State = comp_info.State;
                WorkContext.SystemType = comp_info.SystemType;
                WorkContext.ExpiryAt = comp_info.ExpiryAt;
                WorkContext.CustomSkin = comp_info.CustomSkin;
                WorkContext.VersionType = comp_info.VersionType;
                WorkContext.CompUserNum = comp_info.UserNum;
                WorkContext.DBServerID = comp_info.DBServerID;

                // For SystemType 3, each of the four connection strings is decrypted from the
                // company's own stored database info.
                if (comp_info.SystemType == 3)
                {
                    WorkContext.ConnectString = DBConnectionStrings.GetConnectionStringByMySQL(comp_info.DBServerID, SecureHelper.DecryptConnectionString(comp_info.DbInfo));
                    WorkContext.ReadConnectString = DBConnectionStrings.GetConnectionStringByMySQL(comp_info.DBServerID, SecureHelper.DecryptConnectionString(comp_info.ReadDbInfo));
                    WorkContext.LogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(comp_info.DBServerID, SecureHelper.DecryptConnectionString(comp_info.LogDbInfo));
                    WorkContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(comp_info.DBServerID, SecureHelper.DecryptConnectionString(comp_info.ReadLogDbInfo));
                }
                else
                {
                    // For other system types, the strings come from the database server record.
                    // The main and read connections share DBInfoOutside, and both log connections
                    // share UserLogDBInfoOutSide. If no server record is found, the connection
                    // strings are left unset.
                    var dbserve = new DbServerService().GetBraneTiaDBServer(comp_info.DBServerID);
                    if (dbserve != null)
                    {
                        WorkContext.ConnectString = DBConnectionStrings.GetConnectionStringBySQL(comp_info.DBServerID, SecureHelper.DecryptConnectionString(dbserve.DBInfoOutside));
                        WorkContext.ReadConnectString = DBConnectionStrings.GetConnectionStringBySQL(comp_info.DBServerID, SecureHelper.DecryptConnectionString(dbserve.DBInfoOutside));
                        WorkContext.LogConnectString = DBConnectionStrings.GetConnectionStringBySQL(comp_info.DBServerID, SecureHelper.DecryptConnectionString(dbserve.UserLogDBInfoOutSide));
                        WorkContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringBySQL(comp_info.DBServerID, SecureHelper.DecryptConnectionString(dbserve.UserLogDBInfoOutSide));
                    }
                }

                // The SMS state, event settings and sending account are copied here, after the
                // connection setup, so the send step below can read them from the context.
                WorkContext.SmsState = comp_info.SmsState;
                WorkContext.SmsEvent = comp_info.SmsEvent;
                WorkContext.SmsAd = Configs.AppSettingsValue("SMSSendCodeAccount", "");

                //账号找回
                if (SendCodeType == "0")
                {
                    //优先取代理商的小程序腾讯ID
                    var wxopenconfig = Luck.Weixin.Application.WxCommService.GetWxOpenConfig(comp_info.AgentTag);
                    // Expiry is checked only for recovery (type "0"). A SystemType 3 company with
                    // no open-platform config for its agent tag is rejected with 009905. Other
                    // system types go on to the company-level expiry check.
                    if (wxopenconfig != null || comp_info.SystemType != 3)
                    {
                        //判断是否是企业的连锁版（门店版）
                        if (wxopenconfig != null && comp_info.SystemType == 3 && wxopenconfig.StoreManagement == 1)
                        {
                            //初始化shopinfo信息
                            ShopInfoService shopservice = new ShopInfoService(WorkContext);
                            Luck.Garvetra.Domain.Entities.ShopInfo shopinfo = null;
                            // In store-management mode, the status and expiry of the company's
                            // cached main shop are checked instead of the company's own.
                            shopinfo = shopservice.GetCacheMShopByCompID();
                            //判断企到期
                            if (shopinfo.State == 2)
                            {
                                return new ToResultJson(0, "100026");
                            }
                            //判断门店到期，ExpirationTime为0表示永久
                            else if (shopinfo.ExpirationTime < DateTime.Now.ToLongValue() && shopinfo.ExpirationTime != 0)
                            {
                                return new ToResultJson(0, "100010");
                            }
                        }
                        //判断是否是企业的主版
                        else
                        {
                            //停用的企业不判断到期
                            if (comp_info.State != 2)
                            {
                                //判断企业是否到期
                                if (comp_info.ExpiryAt.ToDateTimeByLong().Date < DateTime.Now.Date)
                                {
                                    // Only the date parts are compared. An expiry of yesterday
                                    // returns 100010, while an expiry of today still passes.
                                    return new ToResultJson(0, "100010");
                                }
                            }
                        }
                    }
                    else
                    {
                        return new ToResultJson(0, "009905", "企业未进行第三方平台配置");
                    }
                }

                // Both branches require an account named "admin" with a non-empty Id and State of
                // 1 or lower. The branches differ in which service reads the account and which one
                // sends the SMS.
                if (comp_info.SystemType == 3)
                {
                    MasterService mserivce = new MasterService(WorkContext);
                    Luck.Garvetra.Domain.Entities.Master masterinfo = mserivce.GetByAccount("admin");
                    if (masterinfo == null || string.IsNullOrEmpty(masterinfo.Id))
                    {
                        return new ToResultJson(0, "100004");
                    }
                    if (masterinfo.State > 1)
                    {
                        return new ToResultJson(0, "100005");
                    }
                    // ShopID, ShopName and User are put on the hand-built context before the send,
                    // so the SMS helper runs with the admin's identity and shop.
                    WorkContext.ShopID = masterinfo.ShopID;
                    //获取门店信息
                    ShopInfoService shopservice = new ShopInfoService(WorkContext);
                    Luck.Garvetra.Domain.Entities.ShopInfo shopinfo = shopservice.GetByID(masterinfo.ShopID);
                    WorkContext.ShopName = shopinfo == null ? "" : shopinfo.ShopName;

                    WorkContext.User = new OnlineUser()
                    {
                        UID = masterinfo.Id,
                    };

                    // VerifyHelper generates a four-character code, which is placed in the message
                    // text. The result of the send is returned unchanged as this action's
                    // response.
                    string validationCode = VerifyHelper.CreateValidateCode(4);
                    string format_sms = string.Format("您本次操作的验证码为：" + validationCode);

                    return new Luck.Garvetra.Application.SmsSendHelper(WorkContext).SendSmsValidationCode(Mobile, format_sms, Sign);
                }
                else
                {
                    DbServerService db_serve = new DbServerService();
                    // Non-3 companies read the admin account and shop through DbServerService,
                    // passing in the context built above.
                    Luck.Garvetra.Domain.Entities.Master_BraneTia masterinfo = db_serve.GetByBraneTiaAccount("admin", WorkContext);
                    if (masterinfo == null || string.IsNullOrEmpty(masterinfo.Id))
                    {
                        return new ToResultJson(0, "100004");
                    }
                    if (masterinfo.State > 1)
                    {
                        return new ToResultJson(0, "100005");
                    }
                    WorkContext.ShopID = masterinfo.ShopID;
                    //获取门店信息
                    DTO.ShopInfo_BraneTia shopinfo = db_serve.GetByBraneTiaID(masterinfo.ShopID, WorkContext);
                    WorkContext.ShopName = shopinfo == null ? "" : shopinfo.ShopName;

                    WorkContext.User = new OnlineUser()
                    {
                        UID = masterinfo.Id,
                    };

                    string validationCode = VerifyHelper.CreateValidateCode(4);
                    string format_sms = string.Format("您本次操作的验证码为：" + validationCode);

                    return db_serve.SendSmsValidationCode(Mobile, format_sms, Sign);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The caller gets 009901 with no detail.
                LoggerHelper.Error("发送短信验证码失败RetrievePasswordSendCode：" + ex.Message);
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 账号管理修改企业系统验证码接口
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CompSendVCode([FromBody] string param_style)
        {
            // This endpoint requires a logged-in work context. The company checked below is the
            // caller's own, taken from the context's CompCode rather than from a parameter.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Unlike the anonymous endpoints, the parameters here are deserialized from the
            // property's string form.
            var parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            #region IsInitialization
            string IsInitialization = string.Empty;
            // IsInitialization defaults to "0". Only "1" runs the initialization check, and a
            // status 0 result from that check is returned before any other validation.
            parameters.TryGetValue("IsInitialization", out IsInitialization);
            if (string.IsNullOrWhiteSpace(IsInitialization))
            {
                IsInitialization = "0";
            }
            if (IsInitialization == "1")
            {

                ToResultJson toResultJson = new InitializationService(_WorkContext).IsInitializationData();
                if (toResultJson.status == 0)
                {
                    return toResultJson;
                }
            }
            #endregion
            string Mobile = string.Empty;
            if (!parameters.TryGetValue("Mobile", out Mobile))
            {
                return new ToResultJson(0, "990006");
            }

            if (string.IsNullOrEmpty(Mobile))
            {
                return new ToResultJson(0, "990006");
            }

            if (!string.IsNullOrEmpty(Mobile) && !Mobile.IsMobile())
            {
                return new ToResultJson(0, "990007");
            }

            //企业信息
            CompInfo comp_info = new CompService().RefreshCompInfoByCode(_WorkContext.CompCode);

            // The order differs from the recovery flow: the open-platform and expiry checks run
            // before the mobile match, so an expired company gets 100010 even when the mobile is
            // wrong.
            if (comp_info == null)
            {
                return new ToResultJson(0, "100001");
            }

            //优先取代理商的小程序腾讯ID
            var wxopenconfig = Luck.Weixin.Application.WxCommService.GetWxOpenConfig(comp_info.AgentTag);
            ShopInfoService shopservice = new ShopInfoService(_WorkContext);
            Luck.Garvetra.Domain.Entities.ShopInfo shopinfo = null;
            // This is the same gate as in the recovery flow, but here it applies on every call
            // because there is no SendCodeType.
            if (wxopenconfig != null || comp_info.SystemType != 3)
            {
                //是否为企业的连锁模式（即企业的门店版，系统的连锁管理页间菜单控制）
                if (wxopenconfig != null && comp_info.SystemType == 3 && wxopenconfig.StoreManagement == 1)
                {
                    // The shop info is only loaded in store-management mode. In the other branch
                    // it stays null and is not used.
                    shopinfo = shopservice.GetCacheMShopByCompID();
                    //判断企到期
                    if (shopinfo.State == 2)
                    {
                        return new ToResultJson(0, "100026");
                    }
                    //判断门店到期，ExpirationTime为0表示永久
                    else if (shopinfo.ExpirationTime < DateTime.Now.ToLongValue() && shopinfo.ExpirationTime != 0)
                    {
                        return new ToResultJson(0, "100010");
                    }
                }
                //判断是否是企业的主版
                else
                {
                    //停用的企业不判断到期
                    if (comp_info.State != 2)
                    {
                        //判断企业是否到期
                        if (comp_info.ExpiryAt.ToDateTimeByLong().Date < DateTime.Now.Date)
                        {
                            return new ToResultJson(0, "100010");
                        }
                    }
                }
            }
            else
            {
                return new ToResultJson(0, "009905", "企业未进行第三方平台配置");
            }

            //企业联系人手机号
            if (comp_info.LinkMobile != Mobile)
            {
                // The mobile must equal the company's LinkMobile. No other number can receive the
                // code.
                return new ToResultJson(0, "100018");
            }

            // The agent tag is taken from the company record, not from the request, and has no
            // "luck" fallback. The tag must still be listed in AgentTags, or the call returns
            // 990036.
            List<string> Agents = Configs.AppSettingsValue("AgentTags", "").Split('|').ToList();
            string AgentTag = comp_info.AgentTag;
            if (!Agents.Contains(AgentTag))
            {
                return new ToResultJson(0, "990036");
            }
            string AgentAccount = comp_info.AgentAccount;
            string Sign = string.Empty;
            if (!string.IsNullOrEmpty(AgentAccount) && AgentTag == "luck")
            {
                Luck.Server.Domain.Entities.Agent agent_info = new CompService().GetAgentByAccount(AgentAccount);
                if (agent_info != null && !string.IsNullOrWhiteSpace(agent_info.SmsSign))
                {
                    Sign = agent_info.SmsSign;
                }
                else
                {
                    Sign = "示例签名一";
                }
            }
            else
            {
                switch (AgentTag)
                {
                    case "luck":
                        {
                            Sign = "示例签名一";
                            break;
                        }
                    case "welrelix":
                        {
                            Sign = "示例签名二";
                            break;
                        }
                    case "jjk":
                        {
                            Sign = "示例签名三";
                            break;
                        }
                    case "ruijie":
                        {
                            Sign = "示例签名四";
                            break;
                        }
                    default:
                        {
                            Sign = "示例签名一";
                            break;
                        }
                }
            }

            // This is the same CompType and IsTest restriction as in the recovery flow, checked
            // here after the signature has already been chosen.
            if (comp_info.CompType != 0 || comp_info.IsTest == 1)
            {
                return new ToResultJson(0, "100020");
            }

            // Unlike the recovery flow, this path leaves ShopID, ShopName and User on the existing
            // logged-in context unchanged before sending.
            if (comp_info.SystemType == 3)
            {
                MasterService svr_master = new MasterService(_WorkContext);
                Luck.Garvetra.Domain.Entities.Master masterinfo = svr_master.GetByAccount("admin");
                if (masterinfo == null || string.IsNullOrEmpty(masterinfo.Id))
                {
                    return new ToResultJson(0, "100004");
                }
                if (masterinfo.State > 1)
                {
                    return new ToResultJson(0, "100005");
                }

                // A four-character code is sent in the message, and the sender's result is
                // returned as the response.
                string validationCode = VerifyHelper.CreateValidateCode(4);
                string format_sms = string.Format("您本次操作的验证码为：" + validationCode);
                return new Luck.Garvetra.Application.SmsSendHelper(_WorkContext).SendSmsValidationCode(Mobile, format_sms, Sign);
            }
            else
            {
                // Non-3 companies read the admin account and send the SMS through DbServerService,
                // using the logged-in context.
                DbServerService svr_db = new DbServerService();
                Luck.Garvetra.Domain.Entities.Master_BraneTia masterinfo = svr_db.GetByBraneTiaAccount("admin", _WorkContext);
                if (masterinfo == null || string.IsNullOrEmpty(masterinfo.Id))
                {
                    return new ToResultJson(0, "100004");
                }
                if (masterinfo.State > 1)
                {
                    return new ToResultJson(0, "100005");
                }

                string validationCode = VerifyHelper.CreateValidateCode(4);
                string format_sms = string.Format("您本次操作的验证码为：" + validationCode);
                return svr_db.SendSmsValidationCode(Mobile, format_sms, Sign);
            }
        }

        /// <summary>
        /// 检验验证码是否正确
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Filters.Anonymous]
        public ToResultJson CheckValidationCode([FromBody] string param_style)
        {
            // This is an anonymous check, so the parameters are cast directly and no work context
            // is read.
            var parameters = (Dictionary<string, string>)Request.Properties["ApiActionParameters"];
            string Mobile = string.Empty;

            // A missing Mobile and an empty Mobile both return 990006. A present but malformed
            // number returns 990007.
            if (!parameters.TryGetValue("Mobile", out Mobile) || string.IsNullOrEmpty(Mobile))
            {
                return new ToResultJson(0, "990006");
            }

            if (!string.IsNullOrEmpty(Mobile) && !Mobile.IsMobile())
            {
                return new ToResultJson(0, "990007");
            }

            string code = string.Empty;

            // A missing Code and an empty Code both return 990018.
            if (!parameters.TryGetValue("Code", out code) || string.IsNullOrEmpty(code))
            {
                return new ToResultJson(0, "990018");
            }

            // The cache key is "validationcode:" followed by the mobile number, so each number has
            // at most one pending code at a time.
            ValidationCodeModel model = LuckCache.CacheInstance.Get<ValidationCodeModel>(string.Format("validationcode:{0}", Mobile));

            // The code is compared before expiry and use, so a wrong code returns 990019 even when
            // the stored entry is expired or already used.
            if (model == null || code != model.Code)
            {
                return new ToResultJson(0, "990019");
            }

            if (model != null)
            {
                // The code expires once the current ToLongValue exceeds PreSendTime by more than
                // 500. With PreSendTime 1000, a check at 1500 passes and a check at 1501 returns
                // 990020.
                if (DateTime.Now.ToLongValue() - model.PreSendTime > 500)
                {
                    return new ToResultJson(0, "990020", "验证码已过期，请重新获取");
                }
                // State 1 marks a code that has already passed this check, so the same code cannot
                // succeed twice.
                if (model.State == 1)
                {
                    return new ToResultJson(0, "990020", "验证码已使用，请重新获取");
                }
                // The entry is marked used and written back under the same key. A second check
                // with the same mobile and code then returns 990020 with the "already used"
                // message.
                model.State = 1;
                LuckCache.CacheInstance.Add<ValidationCodeModel>(string.Format("validationcode:{0}", Mobile), model);
            }

            return new ToResultJson(1, "000000", "验证成功");
        }


        #endregion

    }
}
