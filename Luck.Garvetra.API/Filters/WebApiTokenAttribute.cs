/*
 * Works as a Web API action filter that checks each request before its action runs. Three route
 * groups (enterprise WeChat authorization, self-recharge, single sign-on) only get their JSON body
 * parsed into a dictionary. Every other request first passes the emergency-mode switch, then goes
 * one of two ways: full authentication, or a lighter body decode for actions marked
 * AnonymousAttribute. Full authentication reads a JWT from the luck_api_token header, loads the
 * company by its code, fills a ChainWorkContext with company, database, WeChat and user data, and
 * checks the user's cached online session. Both ways store the parsed body under
 * "ApiActionParameters" in Request.Properties and run a cache-based duplicate-order check and a
 * repeat throttle. OnActionExecuted later releases the duplicate-order key unless a RequestId was
 * stored with it.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Luck.Garvetra.API.Filters
{
    /// <summary>
    /// API的Token验证
    /// </summary>
    public class WebApiTokenAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// One CompService is created with the attribute and used by every call on this instance:
        /// the company lookup in OnActionExecuting, and the agent and WeChat lookups in
        /// BuildWorkContext and LoginAuthorization.
        /// </summary>
        public CompService _CompService = new CompService();

        /// <summary>
        /// webapi对监控项固定加密-非des加密
        /// </summary>
        public bool ApiIsDES = Configs.AppSettingsValue("ApiIsDES", "") == "1";

        /// <summary>
        /// 订单验证

        /// 【请求地址】之前或者之后（action）的额外处理
        /// </summary>
        /// <param name="actionContext"></param>
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            // The client IP is part of the throttle key built further down, so the same body sent
            // to the same URL from two addresses is throttled separately.
            var IP = WebHelper.GetIP();
            // The path is lower-cased once here and every route test below compares against
            // lower-case text, so "/API/SelfRecharge/x" still matches "selfrecharge/".
            var requestUrl = actionContext.Request.RequestUri.AbsolutePath.ToLower();

            // These three route groups return before the emergency-mode, token and throttle
            // checks, so they stay reachable even while emergency mode "2" rejects everything
            // else.
            if (requestUrl.Contains("openforqywechat"))//对企微授权跳转特殊处理
            {
                // For the setsuite_ticket call the body is not read and no "ApiActionParameters"
                // entry is added; an action behind it has to read the content itself.
                if (!requestUrl.Contains("setsuite_ticket"))
                {
                    // Uses the one-argument overload: the body becomes a flat string dictionary
                    // with no decryption.
                    var requestParams = GetRequestParams(actionContext);
                    actionContext.Request.Properties.Add("ApiActionParameters", requestParams);
                }

                base.OnActionExecuting(actionContext);
                return;
            }

            if (requestUrl.Contains("selfrecharge/"))//对自助充值AES加密和url编码url，路由/API/not-login-in-api/selfrecharge
            {
                // Same treatment as the WeChat route; the one-argument GetRequestParams also logs
                // the raw body when the path contains "selfrecharge/".
                var requestParams = GetRequestParams(actionContext);
                actionContext.Request.Properties.Add("ApiActionParameters", requestParams);

                base.OnActionExecuting(actionContext);
                return;
            }

            //对接设备专用接口不一样的加密 singlesignon/
            if (requestUrl.Contains("singlesignon/"))
            {
                var requestParams = GetRequestParams(actionContext);
                actionContext.Request.Properties.Add("ApiActionParameters", requestParams);

                base.OnActionExecuting(actionContext);
                return;
            }

            // Emergency mode "1" blocks only the listed actions, and "2" blocks every action
            // except the enterprise WeChat authorization lookup; any other value leaves requests
            // through.
            var emergencyMode = Configs.AppSettingsValue("IsOpenEmergencyMode", "");//是否开启应急模式
            var emergencyModeAction = Configs.AppSettingsValue("EmergencyModeAction", "");//应急模式下限制的接口
            if (emergencyMode == "1" && !string.IsNullOrWhiteSpace(emergencyModeAction))
            {
                // The list is lower-cased, split on commas with no trimming, and matched against
                // the last path segment. Example: setting "getorder,paybill" and path
                // "/api/pay/paybill" give segment "paybill", which is listed, so the request fails
                // with 009900; a setting of "getorder, paybill" stores " paybill" and that path
                // passes.
                string[] strs = emergencyModeAction.ToLower().Split(',');
                var ss = requestUrl.Split('/').Last();
                if (strs.Contains(ss))
                {
                    throw new CustomValidException("系统负载过高,请稍后重试", "009900");
                }
            }
            else if (emergencyMode == "2" && !(requestUrl.Split('/').Last()).Contains("newgetauthorizebycompcode"))  //企微授权企业号不能限制
            {
                // The maintenance text can be set through SysIsWeihuMsg; a blank setting falls
                // back to the built-in message.
                var sysIsWeihuMsg = Configs.AppSettingsValue("SysIsWeihuMsg", "");
                throw new CustomValidException(string.IsNullOrWhiteSpace(sysIsWeihuMsg) ? "系统维护中" : sysIsWeihuMsg, "009900");
            }

            // OPTIONS requests skip every check below and never reach base.OnActionExecuting, and
            // nothing is added to Request.Properties for them.
            if (actionContext.Request.Method != HttpMethod.Options)
            {
                // Actions without AnonymousAttribute take the full token path; marked actions take
                // the else branch, which has no token, company or session check.
                if (!actionContext.ActionDescriptor.GetCustomAttributes<AnonymousAttribute>().Any())////标记允许匿名访问则不需要验证，会带着企业号、sql标记,不允许匿名访问则需要验证Token
                {
                    // Order matters here. The token is verified first because BuildWorkContext
                    // reads Source, SessionId and UserId from JwtToken, and the token's company
                    // code picks the company record.
                    ChainWorkContext WorkContext = new ChainWorkContext();//构建全局工作对象
                    WorkContext.JwtToken = this.TokenVerification(actionContext);//进行Token验证
                    var info = _CompService.GetCompInfoByCode(WorkContext.JwtToken.CompCode);//根据企业号得到信息
                    if (info != null)
                    {
                        // When no company matches the code, the context keeps only the token and
                        // none of the company, database or user fields.
                        BuildWorkContext(info, ref WorkContext);//构建工作上下文
                    }
                    // Stored before the body is validated, so the context is already in the
                    // request even when the body check below throws.
                    actionContext.Request.Properties.Add("ApiWorkContext", WorkContext);//将对象放到Header的Properties

                    // The body is decrypted with the company's interface key when ApiIsDES is on
                    // and normalized to compact JSON, then kept as a string rather than a
                    // dictionary.
                    var requestParams = GetRequestParamsString(actionContext, info.InterfaceKey);//请求参数是否是Json格式并且可转为Dictionary

                    try
                    {
                        // The parse result is discarded; this only turns a body that is not valid
                        // JSON into error 009901.
                        JsonConvert.DeserializeObject(requestParams);
                    }

                    catch (JsonReaderException)
                    {
                        throw new CustomValidException("提交的数据格式不正确", "009901");
                    }
                    // Actions on this path read a JSON string under "ApiActionParameters", while
                    // on the anonymous path and the three early routes the same key holds a
                    // Dictionary<string, string>.
                    actionContext.Request.Properties.Add("ApiActionParameters", requestParams);//将对象放到Header的Properties

                    //-----------------------------
                    //如果是订单类型接口，将获取token放进去
                    if (actionContext.ActionDescriptor.GetCustomAttributes<OrderCheckAttribute>().Any())
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(requestParams);
                        // RequestId is read from the top level of the body; a missing or blank one
                        // becomes an empty string, which is then stored as the cache value.
                        string RequestId = data.Value<string>("RequestId");
                        RequestId = string.IsNullOrWhiteSpace(RequestId) ? "" : RequestId;

                        // The duplicate key is the MD5 of the normalized body string. Two
                        // submissions that differ only in whitespace or in how nested JSON is
                        // quoted get the same key, and any changed value gives a new one.
                        string token = SecureHelper.MD532(requestParams);
                        string tokenvalue = token; //存在计算出的hash值

                        // StringNX returning false means the key already exists: an identical body
                        // is still being handled or, when it carried a RequestId, was accepted
                        // earlier.
                        if (!LuckCache.CacheInstance.StringNX(tokenvalue, RequestId))
                        {
                            LoggerHelper.Error("用户重复提交数据:" + token + "\r\n" + JsonConvert.SerializeObject(requestParams), null);
                            throw new CustomValidException("用户重复提交数据", "990103");
                        }

                        // "token" lets OnActionExecuted find and remove this key, and a stored
                        // "RequestId" makes it keep the key instead.
                        actionContext.Request.Properties.Add("token", token);
                        if (!string.IsNullOrWhiteSpace(RequestId))
                        {
                            actionContext.Request.Properties.Add("RequestId", RequestId);
                        }

                    }

                    //如果是限流类型接口，将获取ApiActionParameters检查
                    if (actionContext.ActionDescriptor.GetCustomAttributes<LimitCheckAttribute>().Any() == false)
                    {
                        // Minimum gap in milliseconds between identical requests, 500 when
                        // LimitCheckTime is absent; a non-numeric setting makes int.Parse throw.
                        int CheckTime = int.Parse(Configs.AppSettingsValue("LimitCheckTime", "500"));
                        // The key covers the serialized parameters, the lower-case path and the
                        // client IP, so the throttle applies per body, per route and per address;
                        // it runs for every action without LimitCheckAttribute.
                        string limitcheckToken = SecureHelper.Sha2(JsonConvert.SerializeObject(requestParams)
                                                                    + requestUrl
                                                                    + IP);
                        // The stored time has whole-second precision, so elapsed time counts from
                        // the start of the stored second. Example: a request at 10:00:00.900
                        // stores "10:00:00", and a repeat at 10:00:01.300 measures 1300 ms.
                        string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        string requestJsonData = LuckCache.CacheInstance.StringGet(limitcheckToken);
                        if (!string.IsNullOrWhiteSpace(requestJsonData))
                        {
                            DateTime result = DateTime.Parse(requestJsonData);
                            TimeSpan timeSpan = DateTime.Now - result;
                            // With the 500 ms default, an identical request 200 ms after the
                            // stored time is rejected with 990103. One arriving 800 ms after
                            // deletes the old entry and stores the new time.
                            if (timeSpan.TotalMilliseconds < CheckTime)
                            {
                                LoggerHelper.Error("您操作太快了请稍作休息一会儿:" + limitcheckToken
                                                                           + "\r\n请求URL:" + requestUrl
                                                                           + "\r\n请求IP:" + IP
                                                                           + "\r\n请求企业号:" + WorkContext.CompCode
                                                                           + "\r\n请求参数:" + JsonConvert.SerializeObject(requestParams), null);

                                // A rejected request does not refresh the stored time, so the
                                // window keeps counting from the last accepted request.
                                throw new CustomValidException("您操作太快了请稍作休息一会儿", "990103");
                            }
                            else
                            {
                                // Clearing requestJsonData makes the store step below run, so the
                                // old entry is replaced by the current time.
                                requestJsonData = string.Empty;
                                LuckCache.CacheInstance.StringDelete(limitcheckToken);
                            }
                        }

                        // Entries expire after one minute, so after a longer pause there is
                        // nothing to compare and the request is accepted.
                        if (string.IsNullOrWhiteSpace(requestJsonData))
                            LuckCache.CacheInstance.StringSet(limitcheckToken, time, DateTime.Now.AddMinutes(1));
                    }

                    // Runs last, after the duplicate and throttle checks. It enforces company
                    // status, database status, the account and the cached online session.
                    LoginAuthorization(WorkContext);//登录授权
                }
                else
                {
                    // Anonymous actions have no company yet, so the body is decoded with this
                    // fixed key argument (used only when ApiIsDES is on) and kept as a dictionary.
                    var requestParams = GetRequestParams(actionContext, "YOUR_INTERFACE_KEY");//请求参数是否是Json格式
                    actionContext.Request.Properties.Add("ApiActionParameters", requestParams);//将对象放到Header的Properties

                    //如果是订单类型接口，将获取token放进去
                    if (actionContext.ActionDescriptor.GetCustomAttributes<OrderCheckAttribute>().Any())
                    {
                        // Here the hash is taken over the serialized dictionary and the stored
                        // value is the current time. No RequestId is recorded, so OnActionExecuted
                        // removes this key again after the action.
                        string token = SecureHelper.MD532(JsonConvert.SerializeObject(requestParams));
                        if (!LuckCache.CacheInstance.StringNX(token, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")))
                        {
                            LoggerHelper.Error("用户重复提交数据:" + token + "\r\n" + JsonConvert.SerializeObject(requestParams), null);
                            throw new CustomValidException("用户重复提交数据", "990103");
                        }

                        actionContext.Request.Properties.Add("token", token);
                    }

                    //如果是限流类型接口，将获取ApiActionParameters检查
                    if (actionContext.ActionDescriptor.GetCustomAttributes<LimitCheckAttribute>().Any() == false)
                    {
                        // Same throttle as the token path, except the log entry carries no company
                        // code because no work context exists here.
                        int CheckTime = int.Parse(Configs.AppSettingsValue("LimitCheckTime", "500"));
                        string limitcheckToken = SecureHelper.Sha2(JsonConvert.SerializeObject(requestParams)
                                                                    + requestUrl
                                                                    + IP);
                        string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        string requestJsonData = LuckCache.CacheInstance.StringGet(limitcheckToken);
                        if (!string.IsNullOrWhiteSpace(requestJsonData))
                        {
                            DateTime result = DateTime.Parse(requestJsonData);
                            TimeSpan timeSpan = DateTime.Now - result;
                            if (timeSpan.TotalMilliseconds < CheckTime)
                            {
                                LoggerHelper.Error("您操作太快了请稍作休息一会儿:" + limitcheckToken
                                                                           + "\r\n请求URL:" + requestUrl
                                                                           + "\r\n请求IP:" + IP
                                                                           + "\r\n请求参数:" + JsonConvert.SerializeObject(requestParams), null);

                                throw new CustomValidException("您操作太快了请稍作休息一会儿", "990103");
                            }
                            else
                            {
                                requestJsonData = string.Empty;
                                LuckCache.CacheInstance.StringDelete(limitcheckToken);
                            }
                        }

                        if (string.IsNullOrWhiteSpace(requestJsonData))
                            LuckCache.CacheInstance.StringSet(limitcheckToken, time, DateTime.Now.AddMinutes(1));
                    }
                }
                // Reached from both branches, and only after every check in them passed.
                base.OnActionExecuting(actionContext);
            }
        }

        /// <summary>
        /// Action-level permission check. It compares the first ModuleAuthorizationAttribute's
        /// Authorizations with the comma-separated RolePermissions that BuildWorkContext fills in;
        /// actions without the attribute always pass. Example: "a,,b" splits to ["a","b"] because
        /// empty entries are dropped, so Authorizations {"b","c"} pass and {"c"} throws 100014 with
        /// the serialized token in the message. Virtual, so a subclass can replace the rule.
        /// </summary>
        protected virtual void AuthorizeCore(ChainWorkContext WorkContext, HttpActionContext actionContext)
        {
            Collection<ModuleAuthorizationAttribute> attributeList = actionContext.ActionDescriptor.GetCustomAttributes<ModuleAuthorizationAttribute>();
            if (attributeList.Any() == true)
            {
                string[] userPer = WorkContext.RolePermissions.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (attributeList[0].Authorizations.Intersect(userPer).Count() <= 0)
                {
                    throw new CustomValidException("用户非法跨权限访问：" + JsonConvert.SerializeObject(WorkContext.JwtToken), "100014");

                }
            }
        }

        /// <summary>
        /// 【请求地址】执行后（only when succeeded）的额外处理
        /// </summary>
        /// <param name="actionExecutedContext"></param>
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            try
            {
                // Only requests that set a duplicate-order key carry "token"; removing the key
                // here lets the same body be sent again once this action has run.
                if (actionExecutedContext.Request.Properties.Any(p => p.Key == "token"))
                {
                    string token = actionExecutedContext.Request.Properties["token"].ToString();
                    // When a RequestId was stored the key is kept, so the same body stays rejected
                    // for as long as the cache holds it.
                    if (!actionExecutedContext.Request.Properties.Any(p => p.Key == "RequestId"))
                        LuckCache.CacheInstance.DeleteStringNX(token);
                }
            }
            catch (Exception ex)
            {
                // A failed delete is only logged and the response is unaffected; the key then
                // stays in the cache.
                LoggerHelper.Error("订单校验删除token失败:" + ex.Message, ex);
            }
            base.OnActionExecuted(actionExecutedContext);
        }
        //---------------------------------------------------------------
        #region 验证相关

        /// <summary>
        /// 获取头部项的值
        /// </summary>
        /// <param name="actionContext"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetHeaderValues(HttpActionContext actionContext, string key)
        {
            IEnumerable<string> list;
            // TryGetValues leaves list null when the header is missing, and then null is returned;
            // when the header has several values only the first is used.
            actionContext.Request.Headers.TryGetValues(key, out list);

            if (list != null && list.Any() == true)
            {
                return list.FirstOrDefault();
            }

            return null;
        }

        private string GetApiToken(HttpActionContext actionContext)
        {
            // The JWT is read from the custom header "luck_api_token", not from the Authorization
            // header.
            return this.GetHeaderValues(actionContext, "luck_api_token");
        }

        /// <summary>
        /// Token验证
        /// </summary>
        /// <param name="actionContext"></param>
        /// <returns></returns>
        JWTToken TokenVerification(HttpActionContext actionContext)
        {
            //如果请求Header里面有Token则进行Token验证
            var apiToken = this.GetApiToken(actionContext);

            // A missing or empty header throws 100008, and a header that JWTHelper cannot turn
            // into a JWTToken throws 100009. The method only returns a decoded token, never null.
            if (!string.IsNullOrEmpty(apiToken))
            {
                var JwtToken = JWTHelper.Get<JWTToken>(apiToken, "");
                if (JwtToken != null)
                    return JwtToken;
                else
                    throw new CustomValidException("Token失效，不是有效的令牌，请重新登录!", "100009");
            }
            //如果没有Token等于查询的时候可以为空
            else
            {
                throw new CustomValidException("Token过期或已失效，请重新登录!", "100008");
            }
        }

        /// <summary>
        /// 构建工作上下文
        /// </summary>
        /// <param name="actionContext"></param>
        void BuildWorkContext(CompInfo entity, ref ChainWorkContext WorkContext)
        {
            //-------------------------------------
            //企业信息
            //-------------------------------------
            //
            WorkContext.IP = WebHelper.GetIP();
            //企业信息
            WorkContext.CompID = entity.ID;
            WorkContext.CompCode = entity.CompCode;
            WorkContext.CompName = entity.CompName;
            WorkContext.State = entity.State;
            WorkContext.SystemType = entity.SystemType;
            WorkContext.ExpiryAt = entity.ExpiryAt;
            WorkContext.CustomSkin = entity.CustomSkin;
            WorkContext.VersionType = entity.VersionType;
            WorkContext.DBServerID = entity.DBServerID;
            WorkContext.DbState = entity.DbState;
            //连接字符串
            WorkContext.ConnectString = DBConnectionStrings.GetConnectionStringByMySQL(entity.DBServerID, SecureHelper.DecryptConnectionString(entity.DbInfo));
            WorkContext.ReadConnectString = DBConnectionStrings.GetConnectionStringByMySQL(entity.DBServerID, SecureHelper.DecryptConnectionString(entity.ReadDbInfo));
            WorkContext.LogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(entity.DBServerID, SecureHelper.DecryptConnectionString(entity.LogDbInfo));
            WorkContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(entity.DBServerID, SecureHelper.DecryptConnectionString(entity.ReadLogDbInfo));

            WorkContext.SmsState = entity.SmsState;
            WorkContext.SmsEvent = entity.SmsEvent;
            WorkContext.SmsAd = entity.SmsAd;
            // CompState is taken from the record's EmailState cast to byte, and LoginAuthorization
            // tests this value against CompStateEnum.Disabled and Maintain.
            WorkContext.CompState = (byte)entity.EmailState;
            WorkContext.KefuName = entity.KefuName;

            // 代理账户和标识
            WorkContext.AgentAccount = entity.AgentAccount;
            WorkContext.AgentTag = entity.AgentTag;
            WorkContext.CompSysType = entity.CompSysType;

            // 公众号授权信息
            WorkContext.AuthorizerAppID = entity.AuthorizerAppID;
            WorkContext.OriginalAppID = entity.OriginalAppID;
            WorkContext.QRCode = entity.QRCode;
            WorkContext.NickName = entity.NickName;
            WorkContext.ServiceType = entity.ServiceType;
            WorkContext.VerifyType = entity.VerifyType;
            WorkContext.AuthType = entity.AuthType;
            WorkContext.IsTest = entity.IsTest;
            WorkContext.CompType = entity.CompType;
            // For AuthType 1, the WeChat account fields copied above are replaced by the
            // authorization stored under another company ID. That ID is the company's mapped ID,
            // or the agent's MemjiujiuCompID when the agent has a nonzero one.
            if (entity.AuthType == 1)
            {
                var memjiujiuCompID = _CompService.GetMemjiujiuCompID(WorkContext.CompID);
                if (!string.IsNullOrEmpty(WorkContext.AgentAccount))
                {
                    Agent Agentinfo = _CompService.GetAgentByAccount(WorkContext.AgentAccount);
                    if (Agentinfo != null && Agentinfo.MemjiujiuCompID != 0)
                    {
                        memjiujiuCompID = Agentinfo.MemjiujiuCompID.ToString();
                    }
                }
                // Convert.ToInt32 gives 0 for a null string and throws on text that is not a
                // number.
                var compWxAuth = _CompService.GetCompWxAuthInfo(Convert.ToInt32(memjiujiuCompID));

                // When no authorization is found (null or Id 0), all six fields are cleared rather
                // than left at the company's own values.
                if (compWxAuth != null && compWxAuth.Id > 0)
                {
                    //公众号AppID带前缀时需切割
                    if (compWxAuth.AuthorizerAppID.IndexOf("_") == -1)
                    {
                        WorkContext.AuthorizerAppID = compWxAuth.AuthorizerAppID;
                    }
                    else
                    {
                        // Everything after the first underscore is kept: "abc_wx123" becomes
                        // "wx123" and "a_b_c" becomes "b_c".
                        WorkContext.AuthorizerAppID = compWxAuth.AuthorizerAppID.Substring(compWxAuth.AuthorizerAppID.IndexOf("_") + 1);
                    }

                    WorkContext.OriginalAppID = compWxAuth.OriginalAppID;
                    WorkContext.QRCode = compWxAuth.QRCode;
                    WorkContext.NickName = compWxAuth.NickName;
                    WorkContext.ServiceType = compWxAuth.ServiceType;
                    WorkContext.VerifyType = compWxAuth.VerifyType;
                }
                else
                {
                    WorkContext.AuthorizerAppID = string.Empty;
                    WorkContext.OriginalAppID = string.Empty;
                    WorkContext.QRCode = string.Empty;
                    WorkContext.NickName = string.Empty;
                    WorkContext.ServiceType = string.Empty;
                    WorkContext.VerifyType = string.Empty;
                }
            }

            WorkContext.WeChatDomain = Configs.AppSettingsValue("WeChatDomain", "");
            WorkContext.HostPortUrl = WebHelper.GetHostPort();
            //-------------------------------------
            //登录信息
            //-------------------------------------
            WorkContext.Source = WorkContext.JwtToken.Source;

            // Maps login source to client type. ShopClient and ApiOnline both count as WeChat
            // mobile, and every source not listed, including QyWeixinClient and BossAssistClient,
            // becomes ApiOrPOS.
            switch (WorkContext.JwtToken.Source)
            {
                case LoginSource.ShopDesk:
                    {
                        WorkContext.ClientType = ClientTypeEnum.ShopDesk;
                        break;
                    }
                case LoginSource.ShopClient:
                case LoginSource.ApiOnline:
                    {
                        WorkContext.ClientType = ClientTypeEnum.MobieWeiXin;
                        break;
                    }
                case LoginSource.AppClient:
                    {
                        WorkContext.ClientType = ClientTypeEnum.MobieApp;
                        break;
                    }
                default:
                    {
                        WorkContext.ClientType = ClientTypeEnum.ApiOrPOS;
                        break;
                    }
            }
            // This session ID is what LoginAuthorization compares with the cached session's
            // GuidSession.
            WorkContext.SID = WorkContext.JwtToken.SessionId;
            WorkContext.UID = WorkContext.JwtToken.UserId;

            // A user is only resolved when the token carries a user ID and the company has a
            // positive ID; otherwise User stays unset and no session error is raised here.
            if (WorkContext.UID.Length > 0 && WorkContext.CompID > 0)
            {
                // The agent's LoginModel selects the cache key branch. When the agent's own value
                // is 0 and it has a CreateAgent, the creating agent's value is used instead, so
                // agent 0 with creator 2 gives 2.
                var isSingleLoginDapi = 0;
                if (!string.IsNullOrWhiteSpace(WorkContext.AgentAccount))
                {
                    Agent Agentinfo = _CompService.GetAgentByAccount(WorkContext.AgentAccount);
                    if (Agentinfo != null)
                    {
                        isSingleLoginDapi = Agentinfo.LoginModel;
                        if (!string.IsNullOrWhiteSpace(Agentinfo.CreateAgent) && isSingleLoginDapi == 0)
                        {
                            Agent Agentinfo2 = _CompService.GetAgentByAccount(Agentinfo.CreateAgent);
                            if (Agentinfo2 != null)
                            {
                                isSingleLoginDapi = Agentinfo2.LoginModel;
                            }
                        }
                    }
                }

                if (isSingleLoginDapi > 0)
                {
                    if (WorkContext.Source == LoginSource.ShopDesk)
                    {
                        // Online sessions live in the "onlineusers" cache under
                        // "{CompID}_{UID}_{suffix}"; for company 12 and user "u7" on the shop desk
                        // the key is "12_u7_1". Each suffix must match the one LoginAuthorization
                        // checks for the same source.
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, 1));

                    }
                    else if (WorkContext.Source == LoginSource.QyWeixinClient)
                    {
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "qywechat"));

                    }
                    else if (WorkContext.Source == LoginSource.BossAssistClient)
                    {
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "BossAssistant"));

                    }
                    else if (WorkContext.Source == LoginSource.AppClient)
                    {
                        // Only with a positive LoginModel do AppClient users get their own "App"
                        // key.
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "App"));

                    }
                    else if (WorkContext.Source == LoginSource.ShopClient || WorkContext.Source == LoginSource.ApiOnline)
                    {
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "api"));

                    }
                    else
                    {
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "api"));
                    }
                }
                else
                {
                    if (WorkContext.Source == LoginSource.ShopDesk)
                    {
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, 1));

                    }
                    else if (WorkContext.Source == LoginSource.QyWeixinClient)
                    {
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "qywechat"));

                    }
                    else if (WorkContext.Source == LoginSource.BossAssistClient)
                    {
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "BossAssistant"));

                    }
                    else
                    {
                        // In this branch AppClient has no case of its own and falls here, sharing
                        // the "api" key with ShopClient, ApiOnline and the other sources.
                        WorkContext.User = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "api"));
                    }
                }

                // A missing session entry throws 100017 before the account is looked up.
                if (WorkContext.User != null)
                {
                    //更新帐号信息
                    Master user = new MasterService(WorkContext).GetContailDeleteByID(WorkContext.UID);
                    // A missing account and an account with IsDelete 1 are both treated as an
                    // expired login.
                    if (user == null || (user != null && user.IsDelete == 1))
                    {
                        throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                    }
                    WorkContext.UserCode = user.UserAccount;
                    WorkContext.UserName = user.UserName;
                    WorkContext.RoleID = user.RoleId;
                    WorkContext.ShopID = user.ShopID;
                    // ShopName is null when GetByID returns null.
                    WorkContext.ShopName = new ShopInfoService(WorkContext).GetByID()?.ShopName;
                    WorkContext.MShopID = new ShopInfoService(WorkContext).GetCacheMShopByCompID().Id;
                    // The permissions are joined with commas here, and AuthorizeCore splits them
                    // on commas again.
                    WorkContext.RolePermissions = new MasterRoleService(WorkContext).GetRolePermissionsByClient().ListToString(",");
                }
                else
                {
                    throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                }
            }
        }

        /// <summary>
        /// 得到请求参数content string
        /// </summary>
        /// <param name="actionContext"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetRequestParams(HttpActionContext actionContext, string interfaceKey)
        {
            // An empty body gives an empty dictionary. Deserialization here has no try/catch, so a
            // malformed body throws the Json.NET exception directly rather than a
            // CustomValidException.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string requestData = "";
            using (Stream stream = actionContext.Request.Content.ReadAsStreamAsync().Result)
            {
                if (stream != null && stream.Length > 0)
                {
                    // The content stream is rewound so the body is read from its start even if it
                    // was read earlier.
                    stream.Position = 0; using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        requestData = reader.ReadToEnd().ToString();
                    }
                }
            }

            if (!string.IsNullOrEmpty(requestData))
            {
                Dictionary<string, string> req = JsonConvert.DeserializeObject<Dictionary<string, string>>(requestData);
                // Upload actions keep every value as sent; all other actions have each value
                // decrypted when ApiIsDES is on.
                if (actionContext.ActionDescriptor.GetCustomAttributes<CustomUploadAttribute>().Any() == false)//如果是上传，则保持原样
                {
                    //监控项输出的值没加密,上传保存加密的话，输出也要反加密对应
                    foreach (KeyValuePair<string, string> item in req)
                    {
                        // A compcode key, in any letter case, is copied without decryption, and
                        // null values stay null instead of going to Decrypt.
                        if (item.Key.ToLower() == "compcode")
                        {
                            dic.Add(item.Key, item.Value);
                        }
                        else if (item.Value == null)
                        {
                            dic.Add(item.Key, null);
                        }
                        else
                        {
                            dic.Add(item.Key, ApiIsDES ? SecureHelper.Decrypt(item.Value.ToString(), interfaceKey) : item.Value);
                        }
                    }

                }
                else
                {
                    dic = req;
                }

            }
            return dic;
        }

        /// <summary>
        /// get/post请求所有参数(包含URL和JsonData的)
        /// </summary>
        /// <param name="actionContext"></param>
        /// <returns></returns>
        private string GetRequestParamsString(HttpActionContext actionContext, string interfaceKey)
        {
            string requestData = "";
            using (Stream stream = actionContext.Request.Content.ReadAsStreamAsync().Result)
            {
                if (stream != null && stream.Length > 0)
                {
                    stream.Position = 0; using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        requestData = reader.ReadToEnd().ToString();
                    }
                }
            }

            if (!string.IsNullOrEmpty(requestData))
            {
                if (actionContext.ActionDescriptor.GetCustomAttributes<CustomUploadAttribute>().Any() == false)//如果是上传，则保持原样
                {
                    // The whole body is decrypted as one string here, unlike the two-argument
                    // GetRequestParams, which decrypts value by value.
                    if (ApiIsDES)
                    {
                        requestData = SecureHelper.Decrypt(requestData, interfaceKey);
                    }
                    //解密结果"{\r\n          \"ProviderID\": 31\r\n          ,\"IssueID\": \"10619\"\r\n          ,\"HistroyID\": \"1339523\"\r\n      }",
                    // A body or a value sent as the text of a JSON object or array is read as that
                    // JSON, and every other string keeps its escapes (a quote, a line break); only a
                    // body that is no JSON has its backslashes and the quotes around braces dropped.
                    JToken json = ReadJsonText(requestData);
                    // Formatting.None writes compact JSON, so a body { "a" : "{\"b\":1}" } becomes
                    // {"a":{"b":1}}. The Replace chain runs only when ReadJsonText returns null.
                    requestData = json != null ? json.ToString(Formatting.None) : requestData.Replace(@"\", "").Replace("\"{", "{").Replace("\"[", "[").Replace("}\"", "}").Replace("]\"", "]");

                }
            }

            return requestData;
        }

        /// <summary>
        /// The JSON a request's text holds, null when it holds none. A string in it, or the whole
        /// text, that holds the text of a JSON object or array (as a body or a value may be sent)
        /// is read as that JSON, at any depth; every other string keeps its value.
        /// </summary>
        private static JToken ReadJsonText(string text)
        {
            JToken json;
            try
            {
                // DateParseHandling.None keeps date-like strings as the exact text sent, and
                // FloatParseHandling.Decimal keeps numbers such as 0.1 exact, so writing the JSON
                // back does not change them. Any JsonException, such as bad syntax, gives null.
                json = JsonConvert.DeserializeObject<JToken>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal });
            }
            catch (JsonException)
            {
                return null;
            }
            // Descendants are copied to a list first, so replacing tokens inside the loop does not
            // change what is being enumerated. When the whole text is a single value, such as a
            // JSON string or number, that value is checked on its own.
            var values = json is JContainer container ? container.Descendants().ToList() : new List<JToken> { json };
            foreach (var value in values.OfType<JValue>().Where(v => v.Type == JTokenType.String))
            {
                // Only strings starting with { or [ are tried. The recursive call parses and
                // unwraps deeper levels too, so a value holding {"x":"[1]"} ends as an object
                // whose x is the array [1]. A string such as "{abc" fails to parse and is kept.
                var inner = ((string)value).StartsWith("{") || ((string)value).StartsWith("[") ? ReadJsonText((string)value) : null;
                if (inner == null)
                {
                    continue;
                }
                // A string with no parent is the whole document, for example a body that is a JSON
                // string whose content is {"b":1}, so the parsed inner JSON becomes the result.
                if (value.Parent == null)
                {
                    return inner;
                }
                // A nested string is swapped in place for its parsed token, so the returned tree
                // holds objects and arrays where strings were.
                value.Replace(inner);
            }
            return json;
        }

        private Dictionary<string, string> GetRequestParams(HttpActionContext actionContext)
        {
            // One-argument overload: no decryption and no upload exception, and an empty body
            // gives an empty dictionary.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string requestData = "";
            using (Stream stream = actionContext.Request.Content.ReadAsStreamAsync().Result)
            {
                if (stream != null && stream.Length > 0)
                {
                    stream.Position = 0; using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        requestData = reader.ReadToEnd().ToString();
                    }
                }
            }

            if (!string.IsNullOrEmpty(requestData))
            {
                if (actionContext.Request.RequestUri.AbsolutePath.ToLower().Contains("selfrecharge/"))
                {
                    LoggerHelper.Info("requestData:" + requestData);
                }
                try
                {
                    dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(requestData);
                }
                catch (Exception)
                {
                    // A body that cannot become Dictionary<string, string> is reported as
                    // CustomValidException 999999, with the raw body in the inner exception
                    // message.
                    throw new CustomValidException("999999", new Exception(requestData + "序列化Dictionary<string, string>错误"), "999999");
                }
            }

            return dic;
        }

        /// <summary>
        /// 登录授权
        /// </summary>
        /// <param name="WorkContext"></param>
        void LoginAuthorization(ChainWorkContext WorkContext)
        {
            // Company status is checked first, then the database state, which must be exactly 0;
            // both apply before any session check.
            if (WorkContext.CompState == (int)CompStateEnum.Disabled || WorkContext.CompState == (int)CompStateEnum.Maintain) //账号停用中或账号维护中
            {
                throw new CustomValidException("100008", new Exception("尊敬的用户：您好！您的企业代码正在维护中！暂时请不要登录,请谅解!"), "999999");
            }
            if (WorkContext.DbState != 0) //数据库停用中
            {
                throw new CustomValidException("尊敬的用户：您好！您的企业所在数据库当前停用中！暂时请不要登录,请谅解!", "000004");
            }

            // Repeats the account check from BuildWorkContext, so a deleted or missing account
            // throws 100017 here as well.
            if (WorkContext.User != null)
            {
                //更新帐号信息
                Master user = new MasterService(WorkContext).GetContailDeleteByID(WorkContext.UID);
                if (user == null || (user != null && user.IsDelete == 1))
                {
                    throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                }
            }

            // The online-session check runs only for companies with IsTest 0 and CompType 0; other
            // companies pass with just the company, database and account checks.
            if ((WorkContext.IsTest == 0) && (WorkContext.CompType == 0))
            {
                var isSingleLoginDapi = 0;
                // Same LoginModel lookup as BuildWorkContext, with the same fallback to the
                // creating agent, so both methods choose the same cache key for a source.
                Agent Agentinfo = _CompService.GetAgentByAccount(WorkContext.AgentAccount);
                if (Agentinfo != null)
                {
                    isSingleLoginDapi = Agentinfo.LoginModel;
                    if (!string.IsNullOrWhiteSpace(Agentinfo.CreateAgent) && isSingleLoginDapi == 0)
                    {
                        Agent Agentinfo2 = _CompService.GetAgentByAccount(Agentinfo.CreateAgent);
                        if (Agentinfo2 != null)
                        {
                            isSingleLoginDapi = Agentinfo2.LoginModel;
                        }
                    }
                }

                // With a positive LoginModel, ShopDesk is checked only for age, and enterprise
                // WeChat and BossAssistant only for a matching session GUID (a mismatch gives
                // 100016). App and api users are checked for both, and a GUID mismatch gives
                // 100015 with the IP.
                if (isSingleLoginDapi > 0)
                {
                    if (WorkContext.Source == LoginSource.ShopDesk)
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, 1)))
                        {
                            var SID1 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, 1));
                            // Sessions last one day from CreateTime: one created at 09:00 fails
                            // with 100016 from 09:00 the next day onward.
                            if (SID1.CreateTime.AddDays(1) < DateTime.Now)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                    else if (WorkContext.Source == LoginSource.QyWeixinClient)
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "qywechat")))
                        {
                            var SID6 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "qywechat"));
                            if (SID6.GuidSession != WorkContext.SID)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                    else if (WorkContext.Source == LoginSource.BossAssistClient)
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "BossAssistant")))
                        {
                            var SID7 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "BossAssistant"));
                            if (SID7.GuidSession != WorkContext.SID)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                    else if (WorkContext.Source == LoginSource.AppClient)
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "App")))
                        {
                            var SID3 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "App"));
                            if (SID3.GuidSession != WorkContext.SID)
                            {
                                // 100015 means the token's session ID no longer matches the cached
                                // GuidSession; the message says the account logged in elsewhere.
                                throw new CustomValidException(string.Format("帐号在别的地方登录，您被强迫下线！登录IP：{0}", WorkContext.IP), "100015");
                            }
                            if (SID3.CreateTime.AddDays(1) < DateTime.Now)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                    else if (WorkContext.Source == LoginSource.ApiOnline || WorkContext.Source == LoginSource.ShopClient)
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "api")))
                        {
                            var SID4 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "api"));
                            if (SID4.GuidSession != WorkContext.SID)
                            {
                                throw new CustomValidException(string.Format("帐号在别的地方登录，您被强迫下线！登录IP：{0}", WorkContext.IP), "100015");
                            }
                            if (SID4.CreateTime.AddDays(1) < DateTime.Now)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                    else
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "api")))
                        {
                            var SID5 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "api"));
                            if (SID5.GuidSession != WorkContext.SID)
                            {
                                throw new CustomValidException(string.Format("帐号在别的地方登录，您被强迫下线！登录IP：{0}", WorkContext.IP), "100015");
                            }
                            if (SID5.CreateTime.AddDays(1) < DateTime.Now)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                }
                else
                {
                    // Without a positive LoginModel, ShopDesk also needs a matching GUID.
                    // AppClient has no branch of its own and is checked under the "api" key in the
                    // last branch.
                    if (WorkContext.Source == LoginSource.ShopDesk)
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, 1)))
                        {
                            var SID1 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, 1));
                            if (SID1.GuidSession != WorkContext.SID)
                            {
                                throw new CustomValidException(string.Format("帐号在别的地方登录，您被强迫下线！登录IP：{0}", WorkContext.IP), "100015");
                            }
                            if (SID1.CreateTime.AddDays(1) < DateTime.Now)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                    else if (WorkContext.Source == LoginSource.QyWeixinClient)
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "qywechat")))
                        {
                            var SID6 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "qywechat"));
                            if (SID6.GuidSession != WorkContext.SID)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                    else if (WorkContext.Source == LoginSource.BossAssistClient)
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "BossAssistant")))
                        {
                            var SID7 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "BossAssistant"));
                            if (SID7.GuidSession != WorkContext.SID)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                    else
                    {
                        if (LuckCache.CacheInstance.Exist<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "api")))
                        {
                            var SID2 = LuckCache.CacheInstance.Get<OnlineUser>("onlineusers", string.Format("{0}_{1}_{2}", WorkContext.CompID, WorkContext.UID, "api"));
                            if (SID2.GuidSession != WorkContext.SID)
                            {
                                throw new CustomValidException(string.Format("帐号在别的地方登录，您被强迫下线！登录IP：{0}", WorkContext.IP), "100015");
                            }
                            if (SID2.CreateTime.AddDays(1) < DateTime.Now)
                            {
                                throw new CustomValidException("您的登录信息已过期，请重新登录!", "100016");
                            }
                        }
                        else
                        {
                            throw new CustomValidException("您的登录信息已失效，请重新登录!", "100017");
                        }
                    }
                }
            }
        }

        #endregion 验证相关

    }
}
