/*
 * Turns WeChat platform pushes for third-party authorized accounts into passive replies and side
 * effects. GetReceiveMsgAndReply decrypts the push and resolves the tenant from the account's
 * original ID. It then fills the shared work context and routes on message type and event name.
 * GetSendMsg and RepalyScan choose a text or news reply from keyword rules, stored coordinates or
 * scan arguments, and Send_Msg writes that object as reply XML by reflection. BindReceive fills
 * inbound message objects from child elements that share their property names. ActivateMemCard and
 * WxActivateAfterMemCard activate a member card, create or rebind the member and sync points to
 * the card; DeleteWxRegisterCache clears the per-openid registration keys they read. Tenant-scoped
 * services are constructed with the context, so each entry point fills it before creating any of
 * them.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using SysArgument = Luck.Garvetra.DTO.SysArgumentsDto;

namespace Luck.Garvetra.Application.WeChat
{
    /// <summary>
    /// 微信消息服务
    /// </summary>
    public class WeChatMessageService
    {
        /// <summary>
        /// One context instance is shared by every call on this service object, so each entry point
        /// refills it from the tenant record before any tenant-scoped service is created.
        /// </summary>
        ChainWorkContext _WorkContext = new ChainWorkContext();

        /// <summary>
        /// Passed as the HTTP verb to HttpService.Request when the subscribe handler pulls the
        /// follower's profile from the user-info endpoint. That request is its only use in this
        /// class.
        /// </summary>
        private const string httpMethod = "POST";

        /// <summary>
        /// Despite its name, this is the user-info endpoint. Slot 0 takes the authorizer access
        /// token and slot 1 the follower's openid. The subscribe handler uses it to pull the
        /// nickname, region and avatar.
        /// </summary>
        private const string urlForSettingIndustry = "https://api.weixin.qq.com/cgi-bin/user/info?access_token={0}&openid={1}&lang=zh_CN";

        #region 消息处理

        /// <summary>
        /// 根据消息对象生成微信需要的格式，并返回
        /// </summary>
        /// <param name="t">实体类</param>
        /// <returns></returns>
        public string Send_Msg<T>(T t, string ms, ref string msg)
        {
            // A null reply object yields an empty string. Callers that test the result with
            // IsNullOrEmpty then keep whatever reply they had already staged.
            if (null == t)
            {
                return "";
            }
            // The whole reply is one root element named xml. Every branch below appends child
            // elements in order, and the root is closed only at the end.
            StringBuilder str = new StringBuilder();
            str.Append("<xml>");
            // Non-news replies are written from the object's properties in reflection order, each
            // element named after its property.
            if (ms != "news")
            {
                // Properties come from the runtime type, so members a derived reply type adds are
                // written as well. Each one becomes its own child element, named after the
                // property.
                foreach (PropertyInfo p in t.GetType().GetProperties())
                {
                    // Only CreateTime is written as a bare value, as a number. Every other field
                    // is wrapped in CDATA, so its text needs no escaping.
                    if (p.Name == "CreateTime")
                    {
                        // The value is written through ToString, so CreateTime must already hold
                        // Unix seconds as text. These are either copied from the push or produced
                        // by DateTimeToUnixInt.
                        str.Append(string.Format("<{0}>{1}</{0}>", p.Name, p.GetValue(t, null).ToString()));
                    }
                    else
                    {
                        str.Append(string.Format("<{0}><![CDATA[{1}]]></{0}>", p.Name, p.GetValue(t, null).ToString()));
                    }
                }
            }
            else
            {
                // The news branch depends on property positions. Index 0 is the article count,
                // index 1 is the article list, and indexes 2 to 5 are the four header fields.
                // Reordering the properties of the news type changes the output.
                List<ResponseNews> list = JsonConvert.DeserializeObject<List<ResponseNews>>(t.GetType().GetProperties()[1].GetValue(t, null).JSONSerialize());
                // The header fields at positions 2 to 5 are written without CDATA. The non-news
                // branch, by contrast, wraps every value except CreateTime.
                for (int i = 2; i < 6; i++)
                {
                    str.Append(string.Format("<{0}>{1}</{0}>", t.GetType().GetProperties()[i].Name, t.GetType().GetProperties()[i].GetValue(t, null).ToString()));
                }
                // The article count comes from the object itself, not from the list length.
                // GetSendMsg sets it from Articles.Count just before returning, so the two stay
                // equal.
                str.Append("<ArticleCount>" + t.GetType().GetProperties()[0].GetValue(t, null)?.ToString() + "</ArticleCount>");
                // Articles is a container element. The ArticleCount above must agree with the
                // number of item elements written inside it.
                str.Append("<Articles>");
                // Each ResponseNews becomes one item element, in list order. The order in which
                // GetSendMsg or RepalyScan added articles is therefore the order they are shown
                // in.
                foreach (ResponseNews rn in list)
                {
                    str.Append("<item>");
                    // Article fields are not wrapped in CDATA. This is why URLs are built with
                    // "&amp;" instead of a bare "&" elsewhere in this class.
                    str.Append(string.Format("<{0}>{1}</{0}>", "Title", rn.Title));
                    str.Append(string.Format("<{0}>{1}</{0}>", "Description", rn.Description));
                    str.Append(string.Format("<{0}>{1}</{0}>", "PicUrl", rn.PicUrl));
                    str.Append(string.Format("<{0}>{1}</{0}>", "Url", rn.Url));
                    str.Append("</item>");
                }
                // The container is closed even when the list is empty. A zero-article news reply
                // still has an ArticleCount of 0 and an empty Articles element.
                str.Append("</Articles>");
            }
            // The root is closed after either branch, so both the text-like branch and the news
            // branch give a complete document.
            str.Append("</xml>");
            // The caller decides what to do with the string. It either becomes result and is
            // returned to the platform, or it is kept in responseXml for the GZ follow case.
            return str.ToString();
        }

        /// <summary>
        /// 处理消息事件
        /// </summary>
        /// <param name="postStr"></param>
        /// <returns></returns>
        public string GetReceiveMsgAndReply(string postStr)
        {
            // result is the only value returned. Most branches assign it only when a non-empty
            // reply was built, so an unmatched message or a failed branch returns the empty
            // string.
            string result = string.Empty;
            // Passed by reference to every Send_Msg call. The subscribe branch also assigns the
            // built follow reply to it when isType is 1.
            string responseXml = string.Empty;
            // 1 means the follow reply built for a "qrscene_GZ" scene is kept in responseXml and
            // not returned. In that case the caller receives an empty result.
            int isType = 0;  //回复消息类型，0：text，1：news
            // Kept outside the try block so the final catch can name the tenant in its log line.
            string compCode = "";

            // This try covers parsing, decryption, the tenant lookup and the dispatch. An
            // exception not caught inside a branch ends processing here, and the method returns
            // whatever result held at that point.
            try
            {
                #region 消息解析
                // An empty or null body skips all work and returns the empty string, without any
                // logging.
                if (!string.IsNullOrEmpty(postStr))
                {
                    // One XmlDocument is reused for both the encrypted envelope and the decrypted
                    // message.
                    var doc2 = new XmlDocument();
                    // With no resolver, external entities and DTDs in the pushed XML are not
                    // fetched while the document loads.
                    doc2.XmlResolver = null;
                    // Malformed XML throws here before any tenant is known. The final catch then
                    // logs it with an empty company code.
                    doc2.LoadXml(postStr);
                    XmlElement rootElement = doc2.DocumentElement;
                    string appid_or_suiteid = string.Empty;
                    string text = string.Empty;
                    // Only the Encrypt element of the outer envelope is read. The decrypted text
                    // is a full message document and replaces the envelope in the same
                    // XmlDocument, so every later lookup reads the inner message.
                    text = CryptographyDto.AES_decrypt(rootElement.SelectSingleNode("Encrypt").InnerText, Configs.AppSettingsValue("ThirdWeChatKey",""), ref appid_or_suiteid);
                    // If the decrypted text is not well-formed XML, this load throws. The outer
                    // catch logs the error with an empty company code.
                    doc2.LoadXml(text);
                    // From here on rootElement is the decrypted message. Every SelectSingleNode
                    // below reads names such as MsgType, Event and FromUserName from it.
                    rootElement = doc2.DocumentElement;
                    // ToUserName is the account's original ID. It selects the tenant below and is
                    // stored as OriginalAppID on follow and unfollow records.
                    string ToUserName = rootElement.SelectSingleNode("ToUserName").InnerText;
                    string appID = string.Empty;

                    // At most one of the test branches below appends to this builder. They require
                    // different MsgType or Content values, so a single push never produces two
                    // documents in it.
                    StringBuilder text2 = new StringBuilder();
                    if (ToUserName == "gh_3c884a361561")
                    {
                        //通过接收消息中的ToUserName===gh_3c884a361561，判断是否是公众平台的”全网发布“检测账号
                        //当公众平台账号发表事件消息时
                        if (rootElement.SelectSingleNode("MsgType").InnerText == "event" && rootElement.SelectSingleNode("Event").InnerText == "LOCATION")
                        {

                            // The reply swaps the user names. The sender becomes ToUserName, the
                            // account becomes FromUserName, and the push's own CreateTime is
                            // reused unchanged.
                            text2.AppendLine("<xml>");
                            text2.AppendLine("<ToUserName><![CDATA[" + rootElement.SelectSingleNode("FromUserName").InnerText + "]]></ToUserName>");
                            text2.AppendLine("<FromUserName><![CDATA[" + rootElement.SelectSingleNode("ToUserName").InnerText + "]]></FromUserName>");
                            text2.AppendLine("<CreateTime>" + rootElement.SelectSingleNode("CreateTime").InnerText + "</CreateTime>");
                            text2.AppendLine("<MsgType><![CDATA[text]]></MsgType>");
                            // The fixed content is the value the platform's release check expects
                            // to receive back for a LOCATION event.
                            text2.AppendLine("<Content><![CDATA[LOCATIONfrom_callback]]></Content>");
                            text2.AppendLine("</xml>");
                            // This reply is only staged. Processing continues, and the tenant
                            // lookup below returns it when no tenant matches this account.
                            result = text2.ToString();
                        }

                        // Only an exact match of the whole content triggers this echo. The same
                        // user-name swap and CreateTime reuse apply as in the LOCATION reply.
                        if (rootElement.SelectSingleNode("MsgType").InnerText == "text" && rootElement.SelectSingleNode("Content").InnerText == "TESTCOMPONENT_MSG_TYPE_TEXT")
                        {

                            //若为文本消息  则直接返回TESTCOMPONENT_MSG_TYPE_TEXT_callback
                            text2.AppendLine("<xml>");
                            text2.AppendLine("<ToUserName><![CDATA[" + rootElement.SelectSingleNode("FromUserName").InnerText + "]]></ToUserName>");
                            text2.AppendLine("<FromUserName><![CDATA[" + rootElement.SelectSingleNode("ToUserName").InnerText + "]]></FromUserName>");
                            text2.AppendLine("<CreateTime>" + rootElement.SelectSingleNode("CreateTime").InnerText + "</CreateTime>");
                            text2.AppendLine("<MsgType><![CDATA[text]]></MsgType>");
                            text2.AppendLine("<Content><![CDATA[TESTCOMPONENT_MSG_TYPE_TEXT_callback]]></Content>");
                            text2.AppendLine("</xml>");
                            // This reply is staged in the same way as the LOCATION reply. Later
                            // code can still overwrite it, for example when a tenant matches and
                            // the text case builds its own reply.
                            result = text2.ToString();
                        }

                        // The marker may appear anywhere in the content. Only the exact prefix
                        // "QUERY_AUTH_CODE:" is stripped below, so other text around it stays in
                        // the code.
                        if (rootElement.SelectSingleNode("MsgType").InnerText == "text" && rootElement.SelectSingleNode("Content").InnerText.IndexOf("QUERY_AUTH_CODE") > -1)
                        {
                            // The content carries an authorization code after the
                            // "QUERY_AUTH_CODE:" prefix. Removing the prefix leaves only the code.
                            string QUERY_AUTH_CODE = rootElement.SelectSingleNode("Content").InnerText.Replace("QUERY_AUTH_CODE:", "");

                            string authorizer_access_token = string.Empty;
                            string component_access_token = string.Empty;

                            // The stored ticket record's AuthorizeInfo is passed into the token
                            // request. If no record exists, an empty value is passed.
                            WxOpenAuthorize wxOpenAuthorize = WxCommService.GetInfo("component_verify_ticket");
                            if (wxOpenAuthorize != null)
                            {
                                component_access_token = wxOpenAuthorize.AuthorizeInfo;
                            }

                            // The third-party app configuration is chosen by the host and port of
                            // the current request. If no configuration matches, reading AppID
                            // throws and the outer catch ends processing.
                            WxOpenConfig weChatConfig = WxCommService.GetWxOpenConfigByUrl(WebHelper.GetHostPort());
                            // Despite the variable's name, it holds the token returned by
                            // GetComponentAccessToken. That token is what the api_query_auth URL
                            // below is built with.
                            authorizer_access_token = WxCommService.GetComponentAccessToken(weChatConfig.AppID, weChatConfig.AppSecret, component_access_token);

                            // The query is skipped when either the token or the code is empty.
                            // Nothing is replied in that case.
                            if (!string.IsNullOrEmpty(authorizer_access_token) && !string.IsNullOrEmpty(QUERY_AUTH_CODE))
                            {
                                //文本消息使用api发送微信
                                string url_Text = string.Format("https://api.weixin.qq.com/cgi-bin/component/api_query_auth?component_access_token={0}", authorizer_access_token);
                                // The component app ID comes from the ThirdWeChatAppID setting,
                                // and the authorization code from the stripped message content.
                                var json_api_query_auth = JsonConvert.SerializeObject(new { component_appid = Configs.AppSettingsValue("ThirdWeChatAppID", ""), authorization_code = QUERY_AUTH_CODE });
                                // A non-200 status drops the query without a log line, and no echo
                                // is sent.
                                var http_json_api_query_auth = HttpWebResponseUtility.CreatePostHttpResponseByJson(url_Text, json_api_query_auth);
                                if (http_json_api_query_auth.StatusCode == HttpStatusCode.OK)
                                {
                                    // The response body is read as UTF-8 text before it is parsed
                                    // as the query result.
                                    string resultJson_query_auth = new StreamReader(http_json_api_query_auth.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                                    if (!string.IsNullOrEmpty(resultJson_query_auth))
                                    {
                                        // A body that is not valid JSON throws here, and the outer
                                        // catch logs it.
                                        QueryAuthDto queryauthInfo = JsonConvert.DeserializeObject<QueryAuthDto>(resultJson_query_auth);
                                        if (queryauthInfo.authorization_info != null)
                                        {
                                            if (!string.IsNullOrEmpty(queryauthInfo.authorization_info.authorizer_appid))
                                            {
                                                // The echo goes out through the customer-service
                                                // send API using the authorizer token from the query
                                                // result. It is not returned as a passive reply.
                                                string url_Text2 = string.Format("https://api.weixin.qq.com/cgi-bin/message/custom/send?access_token={0}", queryauthInfo.authorization_info.authorizer_access_token);
                                                // The content sent back is the code with "_from_api"
                                                // appended. For example, a code "abc" is sent as
                                                // "abc_from_api". The receiver is the openid from
                                                // FromUserName.
                                                string json = string.Empty;
                                                json += "{";
                                                json += "\"touser\":\"" + rootElement.SelectSingleNode("FromUserName").InnerText + "\",";
                                                json += "\"msgtype\":\"text\",";
                                                json += "\"text\":";
                                                json += "{";
                                                json += "\"content\":\"" + QUERY_AUTH_CODE + "_from_api\"";
                                                json += "}";
                                                json += "}";
                                                // This is a separate HTTP POST to the
                                                // customer-service send endpoint. Its outcome does
                                                // not change result.
                                                var httpresponse_json = HttpWebResponseUtility.CreatePostHttpResponseByJson(url_Text2, json);
                                                if (httpresponse_json.StatusCode == HttpStatusCode.OK)
                                                {
                                                    string resultJson = new StreamReader(httpresponse_json.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                                                    if (!string.IsNullOrEmpty(resultJson))
                                                    {
                                                        WxJsonResultDto txtResult = JsonConvert.DeserializeObject<WxJsonResultDto>(resultJson);
                                                        // Only a non-"ok" errmsg is logged. A missing
                                                        // response body or a non-200 status leaves no trace.
                                                        if (txtResult.errmsg != "ok")
                                                        {
                                                            LoggerHelper.Info("query_auth_code error:" + txtResult.errmsg);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // An account with no tenant record ends processing here. Any reply staged
                    // above is returned unchanged.
                    CompInfo weChatCompany = WxCommService.GetCompInfo(ToUserName);
                    if (weChatCompany == null)
                    {
                        // For an unknown account this returns the test-account reply if one was
                        // staged, otherwise the empty string. No message-type handling runs.
                        return result;
                    }
                    // The tenant is loaded a second time by code. Agent tag and authorizer fields
                    // come from this copy; the rest comes from the account lookup.
                    CompInfo ci = new CompService().GetCompInfoByCode(weChatCompany.CompCode);
                    // When the lookup by code returns null, none of the context fields are set,
                    // but the dispatch below still runs. Services built afterwards see the context
                    // as it stood before this call.
                    if (ci != null)
                    {
                        // The context's CompID is the ID from the account lookup. Tenant-scoped
                        // services and the fallback links in GetSendMsg read it from the context.
                        _WorkContext.CompID = weChatCompany.ID;
                        _WorkContext.CompCode = weChatCompany.CompCode;
                        // Set only after the tenant is found, so errors logged before this point
                        // show an empty code.
                        compCode = weChatCompany.CompCode;
                        _WorkContext.CompName = weChatCompany.CompName;
                        _WorkContext.State = weChatCompany.State;
                        _WorkContext.ExpiryAt = weChatCompany.ExpiryAt;
                        _WorkContext.CustomSkin = weChatCompany.CustomSkin;
                        _WorkContext.VersionType = weChatCompany.VersionType;
                        _WorkContext.DBServerID = weChatCompany.DBServerID;
                        _WorkContext.DbState = weChatCompany.DbState;
                        // All four connection strings are decrypted from the tenant record. Later
                        // services in this call read them from the context.
                        _WorkContext.ConnectString = DBConnectionStrings.GetConnectionStringByMySQL(weChatCompany.DBServerID, SecureHelper.DecryptConnectionString(weChatCompany.DbInfo));
                        _WorkContext.ReadConnectString = DBConnectionStrings.GetConnectionStringByMySQL(weChatCompany.DBServerID, SecureHelper.DecryptConnectionString(weChatCompany.ReadDbInfo));
                        _WorkContext.LogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(weChatCompany.DBServerID, SecureHelper.DecryptConnectionString(weChatCompany.LogDbInfo));
                        _WorkContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(weChatCompany.DBServerID, SecureHelper.DecryptConnectionString(weChatCompany.ReadLogDbInfo));
                        // SMS settings, customer-service name and agent account are copied from
                        // the account-lookup record. The agent account decides the AuthType 1
                        // override below.
                        _WorkContext.SmsState = weChatCompany.SmsState;
                        _WorkContext.SmsEvent = weChatCompany.SmsEvent;
                        _WorkContext.SmsAd = weChatCompany.SmsAd;
                        _WorkContext.KefuName = weChatCompany.KefuName;
                        _WorkContext.AgentAccount = weChatCompany.AgentAccount;
                        _WorkContext.AgentTag = ci.AgentTag;
                        // WeChatDomain comes from configuration, not from the tenant. The mini
                        // program handlers strip its scheme to get a bare domain.
                        _WorkContext.WeChatDomain = Configs.AppSettingsValue("WeChatDomain", "");
                        // These authorizer fields come from the code lookup. An AuthType 1 tenant
                        // has them replaced or cleared in the block that follows.
                        _WorkContext.AuthorizerAppID = ci.AuthorizerAppID;
                        _WorkContext.OriginalAppID = ci.OriginalAppID;
                        _WorkContext.QRCode = ci.QRCode;
                        _WorkContext.NickName = ci.NickName;
                        _WorkContext.ServiceType = ci.ServiceType;
                        _WorkContext.VerifyType = ci.VerifyType;
                        _WorkContext.AuthType = ci.AuthType;

                        // AuthType 1 means the authorizer details come from a linked company's
                        // authorization record, not from the tenant. If the tenant has an agent
                        // account with a non-zero linked company ID, the agent's company takes
                        // precedence.
                        if (ci.AuthType == 1)
                        {
                            // GetMemjiujiuCompID gives the linked company's ID as a string. It is
                            // used unless a linked agent overrides it.
                            string compID = new CompService().GetMemjiujiuCompID(_WorkContext.CompID);
                            if (!string.IsNullOrEmpty(_WorkContext.AgentAccount))
                            {
                                Agent agent = new CompService().GetAgentByAccount(_WorkContext.AgentAccount);
                                if (agent != null && agent.MemjiujiuCompID != 0)
                                {
                                    int agentCompID = agent.MemjiujiuCompID;
                                    compID = agentCompID.ToString();
                                }
                            }

                            // Convert.ToInt32 throws on a non-numeric ID. The outer catch then
                            // logs the error and the push gets an empty reply.
                            CompWxAuth compAuth = new CompService().GetCompWxAuthInfo(Convert.ToInt32(compID));
                            // A record with an Id of 0 or less counts as missing, the same as
                            // null, and leads to the clearing branch.
                            if (compAuth != null && compAuth.Id > 0)
                            {
                                // A stored app ID may carry a prefix before an underscore. Only
                                // the text after the first underscore is kept, so "x_abc" becomes
                                // "abc".
                                if (compAuth.AuthorizerAppID.IndexOf("_") == -1)
                                {
                                    _WorkContext.AuthorizerAppID = compAuth.AuthorizerAppID;
                                }
                                else
                                {
                                    // Substring starts after the first underscore only. "a_b_c"
                                    // becomes "b_c", so later underscores are kept.
                                    _WorkContext.AuthorizerAppID = compAuth.AuthorizerAppID.Substring(compAuth.AuthorizerAppID.IndexOf("_") + 1);
                                }
                                // The original ID, QR code, nickname and service and verify types
                                // all come from the linked company's authorization record.
                                _WorkContext.OriginalAppID = compAuth.OriginalAppID;
                                _WorkContext.QRCode = compAuth.QRCode;
                                _WorkContext.NickName = compAuth.NickName;
                                _WorkContext.ServiceType = compAuth.ServiceType;
                                _WorkContext.VerifyType = compAuth.VerifyType;
                            }
                            else
                            {
                                // With no authorization record, the authorizer fields are cleared.
                                // Code that requires a non-empty AuthorizerAppID or OriginalAppID,
                                // such as the queue notice, then skips its work.
                                _WorkContext.AuthorizerAppID = string.Empty;
                                _WorkContext.OriginalAppID = string.Empty;
                                _WorkContext.QRCode = string.Empty;
                                _WorkContext.NickName = string.Empty;
                                _WorkContext.ServiceType = string.Empty;
                                _WorkContext.VerifyType = string.Empty;
                            }
                        }

                        // Tenant-side writes in this request run as the "admin" staff account. If
                        // no such account exists, UID, shop and User are left unset.
                        Luck.Garvetra.Domain.Entities.Master master = new MasterService(_WorkContext).GetByAccount("admin");
                        // Without an admin account, the UID, role, shops and User stay as they
                        // were before this call, and processing still continues.
                        if (master != null)
                        {
                            // The admin's ID, role and shop are set on the context, so tenant
                            // writes in this request are made as that staff account.
                            _WorkContext.UID = master.Id;
                            _WorkContext.RoleID = master.RoleId;
                            _WorkContext.ShopID = master.ShopID;
                            // GetCacheMShopByCompID must return an object here; a null result
                            // throws and is logged by the outer catch.
                            _WorkContext.MShopID = (new ShopInfoService(_WorkContext).GetCacheMShopByCompID()).Id;
                            // The admin becomes the acting online user with a fresh session GUID.
                            // Format "N" writes 32 hex digits with no dashes. CompID comes from
                            // the code lookup.
                            Luck.Common.Core.OnlineUser olu = new Luck.Common.Core.OnlineUser
                            {
                                UID = master.Id,
                                CompID = ci.ID,
                                GuidSession = Guid.NewGuid().ToString("N"),
                                CreateTime = DateTime.Now
                            };
                            _WorkContext.User = olu;
                        }
                    }

                    #endregion

                    // Before this point MsgType was read only on the test account, so this read
                    // covers every tenant.
                    string msgType = rootElement.SelectSingleNode("MsgType").InnerText;
                    // The message type is logged for every push from a known account, before
                    // dispatch.
                    LoggerHelper.Info("事件类型：\n" + msgType);

                    // A message type with no case below falls out of the switch and returns result
                    // as it was.
                    switch (msgType)
                    {
                        #region 收到普通消息
                        #region 文本消息
                        case "text":
                            //如果是文本消息，接收微信平台POST数据（XML字符串）
                            try
                            {
                                // BindReceive fills every property of Receive_Text from the child
                                // element of the same name. A push that lacks one of those
                                // elements throws, and the catch below logs it.
                                Receive_Text model_Text = new Receive_Text();
                                model_Text = BindReceive<Receive_Text>(model_Text, rootElement);//Post文本消息赋值
                                // Keyword lookup uses the text content itself. If no keyword
                                // matches, GetSendMsg hands the message to customer service.
                                Send_Msg sendMsg = GetSendMsg(weChatCompany.ID, model_Text.MsgType, model_Text.Content, model_Text.FromUserName);
                                // The returned object is either a keyword reply or the
                                // customer-service transfer, so it is passed on to Send_Msg either
                                // way.
                                if (sendMsg != null)
                                {
                                    //事件推送 内容反转
                                    sendMsg.ToUserName = model_Text.FromUserName;
                                    sendMsg.FromUserName = model_Text.ToUserName;
                                    // The reply object's own MsgType picks the Send_Msg branch.
                                    // "news" writes articles, and every other value writes flat
                                    // fields.
                                    string Textstr = Send_Msg(sendMsg, sendMsg.MsgType, ref responseXml);

                                    if (!string.IsNullOrEmpty(Textstr))
                                    {
                                        // A non-empty reply replaces any staged test-account
                                        // reply.
                                        result = Textstr;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                //事后记日志
                                LoggerHelper.Error("发送被动响应消息MsgType.text 异常：" + ex.Message.ToString(), null);
                            }

                            break;
                        #endregion
                        #region 图片消息
                        case "image":
                            //如果是图片消息，接收微信平台POST数据（XML字符串）
                            try
                            {
                                // Receive_Image needs each of its properties as a child element of
                                // the push. A missing element throws, and the catch below logs it.
                                Receive_Image model_Image = new Receive_Image();
                                model_Image = BindReceive<Receive_Image>(model_Image, rootElement);//Post文本消息赋值
                                // Image messages pass PicUrl as content, but GetSendMsg ignores
                                // the content for images and searches around coordinates 0,0.
                                Send_Msg sendMsg = GetSendMsg(weChatCompany.ID, model_Image.MsgType, model_Image.PicUrl, model_Image.FromUserName);
                                if (sendMsg != null)
                                {
                                    //事件推送 内容反转
                                    sendMsg.ToUserName = model_Image.FromUserName;
                                    sendMsg.FromUserName = model_Image.ToUserName;
                                    // A location-based news reply or the coordinate text is
                                    // written here. The coordinates in that text are 0, because
                                    // image pushes carry none.
                                    string Imagestr = Send_Msg(sendMsg, sendMsg.MsgType, ref responseXml);

                                    if (!string.IsNullOrEmpty(Imagestr))
                                    {
                                        result = Imagestr;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                //事后记日志
                                LoggerHelper.Error("发送被动响应消息MsgType.image 异常" + ex.Message, null);
                            }
                            break;
                        #endregion
                        #region 地理位置消息
                        case "location":
                            //如果是位置消息，接收微信平台POST数据（XML字符串）
                            try
                            {
                                // Each Receive_Location property must exist as a child element.
                                // Location_X and Location_Y are read as strings and only parsed
                                // inside GetSendMsg.
                                Receive_Location model_Location = new Receive_Location();
                                model_Location = BindReceive<Receive_Location>(model_Location, rootElement);//Post文本消息赋值
                                // The key is "Y|X" and GetSendMsg reads part 0 as longitude. This
                                // relies on Location_Y holding the longitude and Location_X the
                                // latitude.
                                string key = model_Location.Location_Y + "|" + model_Location.Location_X;
                                // For example, Location_X "30.28" and Location_Y "120.15" give the
                                // key "120.15|30.28". GetSendMsg splits it on "|".
                                Send_Msg sendMsg = GetSendMsg(weChatCompany.ID, model_Location.MsgType, key, model_Location.FromUserName);
                                if (sendMsg != null)
                                {
                                    //事件推送 内容反转
                                    sendMsg.ToUserName = model_Location.FromUserName;
                                    sendMsg.FromUserName = model_Location.ToUserName;
                                    string Locationstr = Send_Msg(sendMsg, sendMsg.MsgType, ref responseXml);

                                    if (!string.IsNullOrEmpty(Locationstr))
                                    {
                                        result = Locationstr;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                //事后记日志
                                LoggerHelper.Error("发送被动响应消息MsgType.location 异常" + ex.Message, null);
                            }
                            break;
                            #endregion
                            #endregion
                            #region 推送消息
                            #region 事件消息
                            #region 菜单事件消息

                        // Only event pushes read Event and EventKey. The inner switch compares the
                        // event name with the exact case used by the platform, such as "VIEW" and
                        // "subscribe".
                        case "event":
                            string eventType = rootElement.SelectSingleNode("Event").InnerText;
                            string eventKey = string.Empty;

                            // These three events are handled without an EventKey, so the lookup is
                            // skipped for them. For other events a missing EventKey becomes an
                            // empty string, so the IndexOf checks below never see null.
                            if ((eventType != "user_get_card") && (eventType != "submit_membercard_user_info") && (eventType != "MASSSENDJOBFINISH"))
                            {
                                // SelectSingleNode is run twice so that a missing EventKey element
                                // yields "" and no exception.
                                eventKey = rootElement.SelectSingleNode("EventKey") != null ? rootElement.SelectSingleNode("EventKey").InnerText : "";
                            }

                            // Events with no case below, such as LOCATION reports from ordinary
                            // tenants, leave result unchanged.
                            switch (eventType)
                            {
                                #region 点击菜单自定义界面

                                case "VIEW":

                                    // The VIEW push is bound so its user names and event key can
                                    // be echoed back in the reply.
                                    Receive_Event_View model_View = new Receive_Event_View();
                                    model_View = BindReceive<Receive_Event_View>(model_View, rootElement);//Post文本消息赋值
                                    // VIEW gets a reply shaped like the VIEW push, not a text or
                                    // news reply. Send_Msg writes each Send_View property in CDATA
                                    // except CreateTime.
                                    Send_View sView = new Send_View();
                                    sView.ToUserName = model_View.FromUserName;
                                    sView.FromUserName = model_View.ToUserName; ;
                                    // Unlike the other cases, this reply takes its CreateTime from
                                    // the current clock, not from the incoming message.
                                    sView.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                                    sView.MsgType = model_View.MsgType;
                                    sView.Event = model_View.Event;
                                    // The event key of a VIEW push is the menu link. It is copied
                                    // unchanged except for the openid suffix below.
                                    sView.EventKey = model_View.EventKey;
                                    // Only for ServiceType "0" is the follower's openid appended
                                    // to the menu key, as a query parameter.
                                    if (weChatCompany.ServiceType == "0")
                                    {
                                        sView.EventKey += "&openid=" + model_View.FromUserName;
                                    }
                                    // This reply does not go through GetSendMsg, so no keyword
                                    // rule or news material applies to VIEW events.
                                    string strView = Send_Msg(sView, sView.MsgType, ref responseXml);
                                    if (!string.IsNullOrEmpty(strView))
                                    {
                                        result = strView;
                                    }
                                    break;
                                #endregion
                                #region 关注/取消关注事件
                                case "subscribe":

                                    #region 关注事件

                                    try
                                    {
                                        // Receive_Event needs each of its properties in the push.
                                        // A missing element throws, and the catch below skips both
                                        // the fan record and the reply.
                                        Receive_Event model_Event = new Receive_Event();
                                        model_Event = BindReceive<Receive_Event>(model_Event, rootElement);//Post文本消息赋值

                                        Send_Msg sendMsg = null;
                                        // Checks are ordered: a key containing "WxShopID" wins
                                        // over the scene prefixes. A key with none of the markers
                                        // gets the plain follow reply.
                                        if (eventKey.IndexOf("WxShopID") >= 0)
                                        {
                                            // The event key is passed as wxargs. For
                                            // "qrscene_{"WxCompID":"12","WxShopID":"3"}",
                                            // RepalyScan reads the JSON after the first underscore
                                            // and gets company 12 and shop 3.
                                            sendMsg = GetSendMsg(weChatCompany.ID, model_Event.MsgType, "subscribe", model_Event.FromUserName, eventKey);
                                        }
                                        else if (eventKey.IndexOf("qrscene_SCAN") >= 0)
                                        {
                                            // The whole event key, such as "qrscene_SCAN,...", is
                                            // passed as content. GetSendMsg splits it on commas
                                            // and compares the first part.
                                            sendMsg = GetSendMsg(weChatCompany.ID, model_Event.MsgType, eventKey, model_Event.FromUserName);
                                        }
                                        else if (eventKey.IndexOf("qrscene_GZ") >= 0)
                                        {
                                            // GetSendMsg skips keyword matching only when the
                                            // first comma part is exactly "GZ" or "qrscene_GZ".
                                            // Any other key that merely contains the marker goes
                                            // through the keyword rules.
                                            sendMsg = GetSendMsg(weChatCompany.ID, model_Event.MsgType, eventKey, model_Event.FromUserName);
                                            // The second comma part must parse as an integer. A
                                            // key without it throws, and the catch skips the whole
                                            // follow handling, including the fan record.
                                            int ewmType = Convert.ToInt32(eventKey.Split(',')[1]);
                                            // Setting isType here sends this follow reply into
                                            // responseXml instead of result below.
                                            isType = 1;
                                        }
                                        else
                                        {
                                            // The literal "subscribe" sends GetSendMsg into
                                            // RepalyScan with no arguments, which gives the
                                            // IsAttention follow rules or the default welcome
                                            // text.
                                            sendMsg = GetSendMsg(weChatCompany.ID, model_Event.MsgType, "subscribe", model_Event.FromUserName);
                                        }
    
                                        if (sendMsg != null)
                                        {
                                            //事件推送 内容反转
                                            sendMsg.ToUserName = model_Event.FromUserName;
                                            sendMsg.FromUserName = model_Event.ToUserName;

                                            //自动拉取会员头像信息
                                            var accessToken = WxCommService.GetAuthorizerAccessToken(weChatCompany);
                                            if (!string.IsNullOrEmpty(accessToken))
                                            { 
                                                string responsestr1;
                                                // The user-info URL is filled with the token and the
                                                // follower's openid. HttpService.Request reports
                                                // success as a bool and returns the body through the
                                                // out parameter.
                                                bool ismarking = HttpService.Request(string.Format(urlForSettingIndustry, accessToken, model_Event.FromUserName), out responsestr1, httpMethod);
                                                if (ismarking)
                                                {
                                                    // The body is deserialized whether it holds a
                                                    // profile or an error object. An error body leaves
                                                    // nickname empty, and the check below then skips the
                                                    // fan write.
                                                    WeChatAttentionDto Attention = JsonConvert.DeserializeObject<WeChatAttentionDto>(responsestr1);
                                                    // An empty nickname is taken as a failed or empty
                                                    // profile, and no fan record is written.
                                                    if (!string.IsNullOrEmpty(Attention.nickname))
                                                    {
                                                        WxUserFansSubscribeDto model = new WxUserFansSubscribeDto();
                                                        // The fan is keyed by the account's original ID
                                                        // taken from the message, not by the context's app
                                                        // ID.
                                                        model.OriginalAppID = ToUserName;
                                                        model.NickName = Attention.nickname;//会员昵称
                                                        model.Province = Attention.province;//省份
                                                        model.City = Attention.city;//城市
                                                        model.OpenID = Attention.openid;//openid
                                                        model.PhotoUri = Attention.headimgurl;//头像链接
                                                        // isAttention is set to 1 to mark the fan as
                                                        // currently following. The unsubscribe handler calls
                                                        // UnSubscribe with the same original ID and openid
                                                        // pair.
                                                        model.isAttention = 1;
                                                        model.Sex = (int)Attention.sex;
                                                        // The fan write runs before Send_Msg inside the same
                                                        // try. A failure here therefore also drops the
                                                        // follow reply.
                                                        new WxUserFansService(_WorkContext).Subscribe(model);
                                                    }
                                                }
                                                else
                                                { 
                                                    // Only a failed HTTP request is logged, and it goes
                                                    // to the Redis log, not the error log.
                                                    LoggerHelper.Redis("会员关注 请求失败");
                                                }
                                            }
                                            // For a "qrscene_GZ" scene the reply is built but only
                                            // kept in responseXml, so the caller gets no passive
                                            // reply.
                                            string Subscribestr = Send_Msg(sendMsg, sendMsg.MsgType, ref responseXml);
                                            if (isType == 1)
                                            {
                                                responseXml = Subscribestr;
                                            }
                                            else
                                            {
                                                // A non-GZ follow reply replaces any staged reply
                                                // and is returned to the platform.
                                                result = Subscribestr;
                                            }


                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The catch covers the key parsing, the profile pull, the
                                        // fan write and the reply building. After any failure,
                                        // result stays as it was before this event.
                                        LoggerHelper.Error("会员关注 异常：" + ex.Message, null);
                                    }

                                    #endregion
                                    break;

                                case "unsubscribe":
                                    try
                                    {
                                        // The unfollow push is bound only to read FromUserName,
                                        // the follower's openid. A missing element throws and is
                                        // logged below.
                                        Receive_Event msg = new Receive_Event();
                                        msg = BindReceive<Receive_Event>(msg, rootElement);//Post文本消息赋值
                                        WxUserFansUnSubscribeDto model = new WxUserFansUnSubscribeDto();
                                        // Unfollow keys on the same pair as follow: original ID
                                        // and openid.
                                        model.OriginalAppID = ToUserName;
                                        model.OpenID = msg.FromUserName;//openid
                                        // Unfollow never builds a reply, so result stays as set
                                        // before this event.
                                        new WxUserFansService(_WorkContext).UnSubscribe(model);
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerHelper.Error("取消关注，会员解除绑定 异常" + ex.Message, null);
                                    }
                                    break;

                                //扫描二维码事件
                                case "SCAN":
                                    #region 扫码事件

                                    try
                                    {
                                        // The scan push is bound after its raw element is logged,
                                        // so a binding failure still leaves the raw push in the
                                        // log.
                                        Receive_Event_Scan model_Event_Scan = new Receive_Event_Scan();

                                        // Json.NET serializes the XmlElement as JSON, which puts
                                        // the push's content in the info log.
                                        LoggerHelper.Info("公众号扫码事件rootElement：" + JsonConvert.SerializeObject(rootElement));
                                        model_Event_Scan = BindReceive<Receive_Event_Scan>(model_Event_Scan, rootElement);//Post文本消息赋值
                                        LoggerHelper.Info("公众号扫码事件model_Event_Scanz：" + JsonConvert.SerializeObject(model_Event_Scan));
                                        Send_Msg sendMsgScan = null;
                                        // The checks are ordered. A key containing "WxShopID" wins
                                        // over "chowline", and any other key gets the
                                        // already-followed handling.
                                        if (eventKey.IndexOf("WxShopID") >= 0)
                                        {
                                            // "SCAN," together with the event key as extra
                                            // arguments sends GetSendMsg into the shop-scan reply
                                            // of RepalyScan.
                                            sendMsgScan = GetSendMsg(weChatCompany.ID, model_Event_Scan.MsgType, "SCAN,", model_Event_Scan.FromUserName, eventKey);
                                            LoggerHelper.Info("公众号扫码事件sendMsgScan：" + JsonConvert.SerializeObject(sendMsgScan));
                                        }
                                        else if (eventKey.IndexOf("chowline") >= 0)
                                        {
                                            // A "chowline" key carries the queue order ID after
                                            // the marker, so "chowline123" becomes "123".
                                            string orderId = eventKey.Replace("chowline", "");
                                            // The order detail is loaded outside the inner try. A
                                            // failure here goes to the outer scan catch and is
                                            // logged there.
                                            ChowlineOrderDetailDto chowlineOrder = new ChowlineOrderService(_WorkContext).WxGetChowlineOrderDetail(orderId);
                                            // Errors in the queue-notice block are swallowed, so a
                                            // failed notice never blocks the scan reply below.
                                            // With this branch sendMsgScan stays null, so no
                                            // passive reply is returned for queue scans.
                                            try
                                            {
                                                // The openid is the scanning user. Both queue
                                                // notices below are addressed to it.
                                                string openId = model_Event_Scan.FromUserName;
                                                LoggerHelper.Info("扫码事件openId：" + openId);
                                                // A notice needs an openid and both the authorizer
                                                // and original app IDs. AuthType 1 without an
                                                // authorization record clears the app IDs and so
                                                // disables it.
                                                if (!string.IsNullOrWhiteSpace(openId) && !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                                                {
                                                    // The same template service is used again below to
                                                    // send the PDTX notice.
                                                    WxPushMsgTemplateService wxpushServce = new WxPushMsgTemplateService(_WorkContext);
                                                    WxPushMsgTemplateOutputDto pushTemplate = wxpushServce.GetTemplateMsg(_WorkContext.CompID, "PDTX");
                                                    bool isPDTX = false;
                                                    // The tenant's "PDTX" template must exist and be
                                                    // enabled. For AuthType 1 the linked company's
                                                    // template must be enabled as well, and its token
                                                    // and code are used for sending.
                                                    if (!string.IsNullOrWhiteSpace(pushTemplate.Id) && pushTemplate.State == 1)
                                                    {
                                                        isPDTX = true;
                                                        if (_WorkContext.AuthType == 1)
                                                        {
                                                            // For AuthType 1 the template object is replaced by
                                                            // the linked company's, and its State decides isPDTX
                                                            // again.
                                                            pushTemplate = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("PDTX", _WorkContext.CompID);
                                                            if (!string.IsNullOrWhiteSpace(pushTemplate.Id) && pushTemplate.State == 1)
                                                            {
                                                                isPDTX = true;
                                                            }
                                                            else
                                                            {
                                                                isPDTX = false;
                                                            }
                                                        }
                                                    }

                                                    if (isPDTX)
                                                    {
                                                        // Fields are added to an ExpandoObject at run time.
                                                        // The member names set here are what GetWaChartNew
                                                        // receives as template data.
                                                        dynamic template_data = new ExpandoObject();
                                                        template_data.OrderId = chowlineOrder.OrderId;
                                                        template_data.ShopName = chowlineOrder.ShopName;
                                                        template_data.ChowlineNo = chowlineOrder.ChowlineNo;
                                                        // Quantity and wait time are sent as text with
                                                        // units. Quanity 3 and WaitTime 15 give "3桌" and
                                                        // "15分钟".
                                                        template_data.WaitCount = chowlineOrder.Quanity + "桌";
                                                        template_data.WaitTime = chowlineOrder.WaitTime + "分钟";
                                                        // Order of checks: cancelled (Status 1), then dined
                                                        // (EatTime > 0), then passed (OutTime > 0),
                                                        // otherwise still queuing.
                                                        template_data.Status = chowlineOrder.Status == 1 ? "已取消" : (chowlineOrder.EatTime > 0 ? "已就餐" : (chowlineOrder.OutTime > 0 ? "已过号" : "排队中"));
                                                        // The send result is only logged. A failed template
                                                        // send does not stop the category notice that
                                                        // follows.
                                                        ErrorMessage error = wxpushServce.GetWaChartNew(template_data, "PDTX", null, openId, pushTemplate.Token, pushTemplate.TempCode, null);
                                                        LoggerHelper.Info("PDTX通知结果：\n" + JsonConvert.SerializeObject(error));
                                                    }

                                                    try
                                                    {
                                                        // The category-template notice is sent on its own,
                                                        // independent of the template notice above, so both
                                                        // may go out for one scan.
                                                        Luck.Garvetra.Domain.Entities.WxPushMsgCategoryTemplate pushTemp = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("PDTX");
                                                        // choised stays false unless one of the checks below
                                                        // finds an enabled template. Without one, no
                                                        // category notice is sent.
                                                        bool choised = false;
                                                        if (pushTemp != null)
                                                        { 
                                                            if (!string.IsNullOrWhiteSpace(pushTemp.id) && pushTemp.state == 1)
                                                            {
                                                                choised = true;
                                                                if (_WorkContext.AuthType == 1)
                                                                {
                                                                    // For AuthType 1 both the tenant's and the linked
                                                                    // template must be enabled. pushTemp stays the
                                                                    // tenant's, so its temp_code is the code sent.
                                                                    Luck.Garvetra.Domain.Entities.WxPushMsgCategoryTemplate pushTemplateParent = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("PDTX", _WorkContext.CompID);
                                                                    if (pushTemplateParent != null && !string.IsNullOrWhiteSpace(pushTemplateParent.id) && pushTemplateParent.state == 1)
                                                                    {
                                                                        choised = true;
                                                                    }
                                                                    else
                                                                    {
                                                                        choised = false;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (_WorkContext.AuthType == 1)
                                                        {
                                                            // With no tenant template, an AuthType 1 tenant
                                                            // falls back to the linked template, and that
                                                            // template's temp_code is used.
                                                            pushTemp = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("PDTX", _WorkContext.CompID);
                                                            if (pushTemp != null && !string.IsNullOrWhiteSpace(pushTemp.id) && pushTemp.state == 1)
                                                            {
                                                                choised = true;
                                                            }
                                                            else
                                                            {
                                                                choised = false;
                                                            }
                                                        }

                                                        if (choised)
                                                        {
                                                            SendCategoryTemplateDto sendMarkInfo = new SendCategoryTemplateDto();
                                                            // WaitTime is cast to long for this notice, while
                                                            // the template notice above received it as text with
                                                            // a unit.
                                                            sendMarkInfo.WaitingTime = (long)chowlineOrder.WaitTime;
                                                            sendMarkInfo.LineupCode = chowlineOrder.ChowlineNo;
                                                            // The waiting count is sent as plain text without a
                                                            // unit, unlike the "桌" suffix in the template
                                                            // notice.
                                                            sendMarkInfo.WaitingNumber = chowlineOrder.Quanity.ToString();
                                                            sendMarkInfo.NumberRetrievalTime = DateTime.Now.ToLongValue();
                                                            // ShopName is never filled by the setup in this
                                                            // class, so it carries whatever the context already
                                                            // held.
                                                            sendMarkInfo.ShopName = _WorkContext.ShopName;

                                                            // The account is passed as OriginalAppID. The
                                                            // failure log labels that same value as the token.
                                                            ErrorMessage message = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(sendMarkInfo, openId, _WorkContext.OriginalAppID, "PDTX", pushTemp.temp_code, "");
                                                            if (!message.IsSuccess)
                                                            {
                                                                LoggerHelper.Redis("模板消息PDTX发送失败token:" + _WorkContext.OriginalAppID + ",code:" + message.errcode + ",msg:" + message.ChineseMessage + "企业ID：" + _WorkContext.CompID);
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        LoggerHelper.Error(string.Format("类目消息模板PDTX发送失败：{0}", ex.Message), ex);
                                                    }
                                                }
                                            }
                                            catch (Exception) { }
                                        }
                                        else
                                        {
                                            // Any other scan passes "SCAN,<key>". Without wxargs,
                                            // RepalyScan answers with the already-followed text.
                                            sendMsgScan = GetSendMsg(weChatCompany.ID, model_Event_Scan.MsgType, "SCAN," + model_Event_Scan.EventKey, model_Event_Scan.FromUserName);
                                        }

                                        if (sendMsgScan != null)
                                        {
                                            // The reply is addressed back to the scanner and sent
                                            // from the account, the same swap used for every
                                            // passive reply.
                                            sendMsgScan.ToUserName = model_Event_Scan.FromUserName;
                                            sendMsgScan.FromUserName = model_Event_Scan.ToUserName;
                                            string strSend = Send_Msg(sendMsgScan, sendMsgScan.MsgType, ref responseXml);

                                            if (!string.IsNullOrEmpty(strSend))
                                            {
                                                LoggerHelper.Info("公众号扫码事件strSend：" + strSend);
                                                // Only scans that produced a non-empty reply
                                                // overwrite result. Queue scans therefore keep any
                                                // staged reply.
                                                result = strSend;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Unlike most handlers here, this catch passes the
                                        // exception object to the logger as well as its message.
                                        LoggerHelper.Error("扫码事件 异常" + ex.Message, ex);
                                    }

                                    #endregion

                                    break;
                                #endregion
                                #region 自定义菜单事件
                                case "CLICK":
                                    try
                                    {
                                        // The click push is bound to read its EventKey, the menu
                                        // key configured for the button.
                                        Receive_Event_Click model_Click = new Receive_Event_Click();
                                        model_Click = BindReceive<Receive_Event_Click>(model_Click, rootElement);//Post文本消息赋值
                                        // The menu key becomes the content. A key equal to
                                        // "subscribe", or one whose first comma part is SCAN or
                                        // GZ, is handled by those branches of GetSendMsg, not by
                                        // keyword rules.
                                        Send_Msg sendMsgClick = GetSendMsg(weChatCompany.ID, model_Click.MsgType, model_Click.EventKey, model_Click.FromUserName);
                                        if (sendMsgClick != null)
                                        {
                                            //事件推送 内容反转
                                            sendMsgClick.ToUserName = model_Click.FromUserName;
                                            sendMsgClick.FromUserName = model_Click.ToUserName;
                                            // A click reply goes through the same Send_Msg path as
                                            // text replies, including the news layout for media
                                            // rules.
                                            string strClick = Send_Msg(sendMsgClick, sendMsgClick.MsgType, ref responseXml);
                                            if (!string.IsNullOrEmpty(strClick))
                                            {
                                                result = strClick;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        //事后记日志
                                        LoggerHelper.Error("发送被动响应消息Event.click 异常" + ex.Message, null);
                                    }

                                    break;
                                #endregion

                                #region 群发消息接口变更通知
                                case "MASSSENDJOBFINISH":
                                    try
                                    {
                                        // MsgID identifies the mass-send job. It is passed as the
                                        // key of the state update below.
                                        string MsgID = rootElement.SelectSingleNode("MsgID").InnerText;
                                        // Only the exact status text "send success" counts as
                                        // success (1). Every other status is stored as 0.
                                        int sendType = rootElement.SelectSingleNode("Status").InnerText == "send success" ? 1 : 0;
                                        // Missing or non-numeric counts throw. The catch below
                                        // logs and skips the update.
                                        int successNum = Convert.ToInt32(rootElement.SelectSingleNode("SentCount").InnerText);
                                        int loseNum = Convert.ToInt32(rootElement.SelectSingleNode("ErrorCount").InnerText);

                                        // The update carries the platform's sent and error counts
                                        // along with the state. For example, SentCount 98 and
                                        // ErrorCount 2 are stored as 98 and 2.
                                        WxGroupSendMsgUpdateStateInputDto o = new WxGroupSendMsgUpdateStateInputDto
                                        {
                                            MsgID = MsgID,
                                            SuccessNumber = successNum,
                                            LoseNumber = loseNum,
                                            State = sendType
                                        };
                                        WxGroupSendMsgService wxGroupSendMsgService = new WxGroupSendMsgService(_WorkContext);
                                        // No reply is built for this event. result stays as it
                                        // was.
                                        wxGroupSendMsgService.UpdateStateByMsgID(o);

                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerHelper.Error("群发消息 异常" + ex.Message, null);
                                    }
                                    break;
                                #endregion
                                #region 微信卡劵
                                case "user_get_card"://卡劵领取事件推送
                                    try
                                    {
                                        // These elements are read directly, not through
                                        // BindReceive. A missing CardId, IsGiveByFriend or
                                        // UserCardCode throws and is logged below.
                                        string sToUserName = rootElement.SelectSingleNode("ToUserName").InnerText;
                                        string sOpenID = rootElement.SelectSingleNode("FromUserName").InnerText;
                                        string sCardId = rootElement.SelectSingleNode("CardId").InnerText;
                                        string sIsGiveByFriend = rootElement.SelectSingleNode("IsGiveByFriend").InnerText;
                                        string sFriendOpenID = string.Empty;
                                        // The friend's openid is read only for gifted cards, but
                                        // neither it nor the account name is stored. Only openid,
                                        // card code and card ID reach the use log.
                                        if (sIsGiveByFriend == "1")
                                        {
                                            sFriendOpenID = rootElement.SelectSingleNode("FriendUserName").InnerText;
                                        }
                                        string sUserCardCode = rootElement.SelectSingleNode("UserCardCode").InnerText;

                                        WxCardTicketUseLogService useLogService = new WxCardTicketUseLogService(_WorkContext);
                                        // The use log receives the openid, the user's card code
                                        // and the card ID, in that order.
                                        useLogService.CreateOrUpdate(sOpenID, sUserCardCode, sCardId);
                                    }
                                    catch (Exception ex)
                                    {
                                        //事后记日志
                                        LoggerHelper.Error("卡劵领取事件 异常" + ex.Message, null);
                                    }
                                    break;

                                case "submit_membercard_user_info"://用户在提交资料后，微信会推送本事件给公众号，开发者可获取到用户card_id和code等信息。

                                    try
                                    {
                                        // The three identifiers read here form both the cache key
                                        // below and the arguments to ActivateMemCard.
                                        string sOpenID = rootElement.SelectSingleNode("FromUserName").InnerText;
                                        string sCardId = rootElement.SelectSingleNode("CardId").InnerText;
                                        string sUserCardCode = rootElement.SelectSingleNode("UserCardCode").InnerText;
                                        LoggerHelper.Info("会员卡激活事件进入：\n" + rootElement.ToString());
                                        // The push can arrive more than once. The key built from
                                        // company ID, openid, card ID and card code blocks repeat
                                        // activations for 3 minutes. The key is set before
                                        // activation, so a failed activation is not retried within
                                        // that window.
                                        if (!LuckCache.CacheInstance.StringExist(weChatCompany.ID + sOpenID + sCardId + sUserCardCode))
                                        {
                                            // The key expires 3 minutes from now. Another push
                                            // with the same company, openid, card and code inside
                                            // that window is ignored.
                                            LuckCache.CacheInstance.StringSet(weChatCompany.ID + sOpenID + sCardId + sUserCardCode, sUserCardCode, DateTime.Now.AddMinutes(3));
                                            // ActivateMemCard may throw, for example when no
                                            // default level is set. That lands in the catch below
                                            // while the 3-minute key stays in place.
                                            ToResultJson result1 = ActivateMemCard(weChatCompany, sOpenID, sCardId, sUserCardCode);
                                            LoggerHelper.Info("会员卡激活事件结束：\n" + JsonConvert.SerializeObject(result1));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerHelper.Error("会员卡激活事件 异常" + ex.Message, ex);
                                    }
                                    break;
                                #endregion
                                #region 小程序通知
                                case "weapp_audit_success"://小程序审核通过
                                    try
                                    {
                                        string domain = _WorkContext.WeChatDomain.Replace("http://", "").Replace("https://", "");
                                        LoggerHelper.Info("小程序审核通过操作-- " + domain + "---" + ToUserName);

                                        // On success the reason argument is an empty string. The
                                        // failure case passes the Reason element instead.
                                        new AppletCommService().SmallProgramRelease(ToUserName, domain, "weapp_audit_success", "");

                                    }
                                    catch (Exception ex)
                                    {
                                        //事后记日志
                                        LoggerHelper.Error("审核通过操作失败 异常" + ex.Message, ex);
                                    }
                                    break;
                                case "weapp_audit_fail"://小程序审核不通过

                                    try
                                    {
                                        string domain = _WorkContext.WeChatDomain.Replace("http://", "").Replace("https://", "");
                                        LoggerHelper.Info("小程序审核不通过操作-- " + domain + "---" + ToUserName);
                                        // A failure push without a Reason element throws here, and
                                        // the release call is skipped.
                                        string auditReason = rootElement.SelectSingleNode("Reason").InnerText;
                                        new AppletCommService().SmallProgramRelease(ToUserName, domain, "weapp_audit_fail", auditReason);
                                    }
                                    catch (Exception ex)
                                    {
                                        //事后记日志
                                        LoggerHelper.Error("审核审核不通过操作失败 异常" + ex.Message, ex);
                                    }

                                    break;
                                #endregion
                                #region 消息通知
                                //模版消息发送通知
                                case "TEMPLATESENDJOBFINISH":
                                    // These elements are read unconditionally. A missing MsgID or
                                    // Status throws before "SUCCESS" is set, and the outer catch
                                    // logs it.
                                    string fromUserName = rootElement.SelectSingleNode("FromUserName").InnerText;
                                    string toUserName = rootElement.SelectSingleNode("ToUserName").InnerText;
                                    string templateMsgID = rootElement.SelectSingleNode("MsgID").InnerText;
                                    string sStatus = rootElement.SelectSingleNode("Status").InnerText;

                                    // Any status other than the exact text "success" is logged as
                                    // an error, together with the tenant code and message ID.
                                    if (sStatus != "success")
                                    {
                                        LoggerHelper.Error("微信模板消息发送失败 " + compCode + "：\n" + sStatus+ "\n " + templateMsgID, null);
                                    }

                                    // This event sets the fixed reply "SUCCESS" whatever the
                                    // status; a failed status is logged.
                                    result = "SUCCESS";
                                    break;
                                    #endregion
                                    #endregion
                                    #endregion
                                    #endregion
                            }
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // The log includes the tenant code only once the tenant was resolved. Earlier
                // failures log an empty code.
                LoggerHelper.Error("微信接口异常 " + compCode + "：\n" + ex.Message, ex);
            }

            // This returns the reply built by the branch that ran, a staged test reply, "SUCCESS"
            // for template reports, or the empty string.
            return result;
        }


        /// <summary>
        /// 根据postStr生成品实类对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        public T BindReceive<T>(T t, XmlElement element)
        {
            // Every public property of the runtime type must have a child element with the same
            // name, except "Xml". A missing element makes InnerText throw NullReferenceException.
            foreach (PropertyInfo p in t.GetType().GetProperties())
            {
                if (p.Name != "Xml")
                {
                    // Values are trimmed and set as strings, so every bound property must be of
                    // type string, or SetValue throws.
                    p.SetValue(t, element.SelectSingleNode(p.Name).InnerText.Trim(), null);
                }
                else
                {
                    // A property named "Xml" receives the whole element's outer XML instead of a
                    // child value.
                    p.SetValue(t, element.OuterXml, null);
                }
            }
            // The same instance that was passed in is returned after being filled.
            return t;
        }

        #endregion

        /// <summary>
        /// Unix时间戳转换为DateTime
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public DateTime UnixIntToDateTime(string timeStamp)
        {
            // The epoch is taken as local midnight through the legacy TimeZone API, so the result
            // carries the server's UTC offset of today, not of the timestamp's date.
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); // 当地时区
            // Appending seven zeros turns seconds into 100-nanosecond ticks. "1" becomes 10000000
            // ticks, one second. A non-numeric string throws FormatException.
            long lTime = long.Parse(timeStamp + "0000000");
            // The ticks become a TimeSpan from the local epoch. For example, "86400" gives one day
            // after it.
            TimeSpan toNow = new TimeSpan(lTime); // 你也可以将lTime设置为固定值
            return dateTimeStart.Add(toNow);
        }

        /// <summary>
        /// DateTime时间格式转换为Unix时间戳格式
        /// </summary>
        /// <param name="time"> DateTime时间格式</param>
        /// <returns>Unix时间戳格式</returns>
        public int DateTimeToUnixInt(DateTime time)
        {
            // Uses the same local epoch as UnixIntToDateTime, so converting there and back returns
            // the same time up to whole seconds.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // The int cast drops fractional seconds. Every CreateTime set in this class comes from
            // passing DateTime.Now here.
            return (int)(time - startTime).TotalSeconds;
        }


        #region 分析Receive事件信息
        /// <summary>
        /// 分析Receive事件信息
        /// </summary>
        /// <param name="OpenID"></param>
        /// <param name="Content"></param>
        /// <returns></returns>
        private Send_Msg GetSendMsg(int CompID, string msgType, string Content, string OpenID, string wxargs = null)
        {
            // Both reply candidates are created up front. flag decides at the end which one is
            // returned, and the other is discarded.
            Send_Text model = new Send_Text();
            Send_News modelImage = new Send_News();
            // Link styles below use ServiceType and VerifyType from this fresh lookup, not from
            // the context. AuthType 1 overrides in the context therefore do not change them.
            CompInfo compInfo = new CompService().GetCompInfoByID(CompID);
            // flag is compared with ReplyMsgType.Image at the end. The shown code only assigns -1,
            // 0 or 1.
            var flag = -1;  //判断消息类型是文本消息还是图文消息   默认为-1 文本消息，1为图文消息
            List<WxAutoReply> autoReplyInfoList = new List<WxAutoReply>();
            // The message type picks the strategy. Text uses keyword rules, image, video and
            // location use the coordinate search, and event uses scan handling or keyword rules.
            switch (msgType)
            {
                case "text":
                    // A rule matches when it is in equal mode with the same keyword, or in contain
                    // mode with the keyword inside the content. An empty keyword in contain mode
                    // matches any text.
                    autoReplyInfoList = new WxAutoReplyService(_WorkContext).GetAll().Where(p => (p.MatchModel == (int)AutoReplyMatchModelType.equal && p.KeyWords == Content) || (p.MatchModel == (int)AutoReplyMatchModelType.contain && Content.Contains(p.KeyWords))).ToList();
                    // With no matching rule, a bare transfer_customer_service message is returned.
                    // The caller fills in both user names.
                    if (autoReplyInfoList == null || !autoReplyInfoList.Any())
                    {
                        // The MsgType transfer_customer_service asks the platform to pass the
                        // message on to customer service instead of showing a reply.
                        Send_Base m = new Send_Base();
                        m.MsgType = "transfer_customer_service";
                        m.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                        return m;
                    }
                    else
                    {
                        // When several rules match, the newest wins. Ties on CreateTime go to the
                        // higher MatchModel.
                        WxAutoReply autoReplyInfo = autoReplyInfoList.OrderByDescending(p => p.CreateTime).ThenByDescending(p => p.MatchModel).FirstOrDefault();
                        // The details of the chosen rule are selected by AutoReplyID from GetAll.
                        List<WxAutoReplyDetail> replyDetailInfoList = new WxAutoReplyDetailService(_WorkContext).GetAll().Where(p => p.AutoReplyID == autoReplyInfo.Id).ToList();
                        if (replyDetailInfoList == null || !replyDetailInfoList.Any())
                        {
                            // A matching rule with no details leaves the text object empty. Its
                            // MsgType stays unset, and Send_Msg then throws on the null value,
                            // which the caller logs.
                            break;
                        }
                        else
                        {
                            List<WxAutoReplyDetail> randomList = new List<WxAutoReplyDetail>();
                            // Random rules with more than one detail reply with one detail chosen
                            // at random. Otherwise all details are used.
                            if (autoReplyInfo.ReplyType == (int)AutoReplyType.Randow)
                            {
                                int maxCount = replyDetailInfoList.Count();
                                if (maxCount > 1)
                                {
                                    try
                                    {
                                        // Random.Next(0, maxCount) returns 0 to maxCount-1. With 3
                                        // details the chosen index is 0, 1 or 2.
                                        int randowID = (new Random()).Next(0, maxCount);
                                        randomList.Add(replyDetailInfoList[randowID]);
                                    }
                                    catch
                                    {
                                        // If the random pick fails, the first detail is used so
                                        // that a reply is still produced.
                                        randomList.Add(replyDetailInfoList[0]);
                                    }
                                }
                                else
                                {
                                    // A random rule with a single detail uses that detail as is.
                                    randomList = replyDetailInfoList;
                                }
                            }
                            else
                            {
                                randomList = replyDetailInfoList;
                            }
                            // Only the first detail's type decides between news and text. A media
                            // reply shows just the first material.
                            if (randomList[0].DetailType == (int)AutoReplyDetailType.Media)
                            {
                                WxAutoReplyDetail rD = randomList[0];
                                flag = 1;
                                modelImage.MsgType = "news";
                                modelImage.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                                modelImage.Articles = new List<ResponseNews>();
                                // For media details, Content holds a material ID, not display
                                // text.
                                WxReplyMaterial wxReplyMaterial = new WxReplyMaterialService(_WorkContext).FindWxReplyMaterialInfoByID(rD.Content);
                                // When the material is missing, flag stays 1 with an empty article
                                // list, so a news reply with zero articles is returned.
                                if (wxReplyMaterial == null)
                                {
                                    break;
                                }
                                else
                                {
                                    ResponseNews ms = new ResponseNews();
                                    ms.Title = wxReplyMaterial.Title;
                                    ms.Description = wxReplyMaterial.Synopsis;
                                    ms.PicUrl = Configs.AppSettingsValue("ImageDomain", "") + wxReplyMaterial.CoverImage;
                                    if (!string.IsNullOrEmpty(wxReplyMaterial.JumpAddress))
                                    {
                                        // Only links on the configured WeChat domain can get the
                                        // openid appended. When that setting is empty,
                                        // Contains("") is true, so every link counts as on the
                                        // domain.
                                        if (wxReplyMaterial.JumpAddress.Contains(Configs.AppSettingsValue("WeChatDomain", "")))
                                        {
                                            // Service type "0", and type "2" with verify type
                                            // "-1", get the openid appended to links on the own
                                            // domain. The same condition selects the
                                            // subscription-number authorize route below.
                                            if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                                            {
                                                // The "&" in stored links is escaped because article
                                                // URLs are written into the XML without CDATA.
                                                ms.Url = wxReplyMaterial.JumpAddress.Replace("&", "&amp;") + "&amp;openid=" + OpenID;
                                            }
                                            else
                                            {
                                                // Links on the own domain for other service types
                                                // are only escaped and get no openid.
                                                ms.Url = wxReplyMaterial.JumpAddress.Replace("&", "&amp;");
                                            }
                                        }
                                        else
                                        {
                                            // External links are escaped only. For example,
                                            // "a?x=1&y=2" becomes "a?x=1&amp;y=2".
                                            ms.Url = wxReplyMaterial.JumpAddress.Replace("&", "&amp;");
                                        }
                                    }
                                    else if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                                    {
                                        ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + _WorkContext.CompID + "&amp;type=MemCard&amp;action=MPReplyMaterial&amp;rmId=" + wxReplyMaterial.Id + "&amp;openid=" + OpenID;
                                    }
                                    else
                                    {
                                        ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID + "&amp;type=MemCard&amp;action=MPReplyMaterial&amp;rmId=" + wxReplyMaterial.Id;
                                    }
                                    // A media rule always yields at most one article here, even
                                    // when the rule has several media details.
                                    modelImage.Articles.Add(ms);
                                    // This leaves the case with flag set to news. The text fields
                                    // below are never touched on this path.
                                    break;
                                }
                            }
                            else
                            {
                                // Text replies keep only text-type details, joined with a blank
                                // line. For example, "A" and "B" become "A\n\nB".
                                randomList = randomList.Where(p => p.DetailType == (int)AutoReplyDetailType.Text).ToList();
                                string message = "";
                                // Details are joined in list order. The first is added as is, and
                                // each later one follows a blank line.
                                for (int i = 0; i < randomList.Count(); i++)
                                {
                                    if (i == 0)
                                    {
                                        message += randomList[i].Content;
                                    }
                                    else
                                    {
                                        message = message + "\n\n" + randomList[i].Content;
                                    }
                                }
                                // If no text detail remains after filtering, Content is the empty
                                // string but the reply type is still text.
                                flag = 0;
                                model.Content = message.ToString();
                            }
                            // Only the text path reaches here, because both media exits leave the
                            // case with break first.
                            model.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                            model.MsgType = "text";
                            break;
                        }
                    }
                // Image and video also run the location search, centred on 0,0.
                case "image":
                case "video":
                case "location":
                    {
                        #region 地理位置 查询指定范围匹配

                        try
                        {
                            // For image and video the coordinates stay 0, so the search window is
                            // -5 to 5 on both axes.
                            decimal longitude = default(decimal);
                            decimal latitude = default(decimal);
                            if (msgType == "location")
                            {
                                // Subtracting 0.00M gives the value two decimal places of scale
                                // without changing it. A content string without "|" throws here,
                                // and the catch logs it and returns the empty text object.
                                longitude = Convert.ToDecimal(Content.Split('|')[0]) - 0.00M;
                                // For example, "120|30" gives longitude 120.00 and latitude 30.00.
                                // A non-numeric part throws, and the catch below logs the content.
                                latitude = Convert.ToDecimal(Content.Split('|')[1]) - 0.00M;
                            }
                            // The match window is plus or minus 5 degrees on both axes. For
                            // example, a longitude of 120 accepts entries from 115 to 125. Among
                            // the matches, the one with the largest longitude is used, not the
                            // nearest.
                            List<WxReplyMsg> wxReplyMsgList = new WxReplyMsgService(_WorkContext).GetCacheList().Where(p => p.CompID == CompID
                                                                                                                        && !string.IsNullOrEmpty(p.longitude)
                                                                                                                        && !string.IsNullOrEmpty(p.latitude)
                                                                                                                        && Convert.ToDecimal(p.longitude) >= longitude - 5
                                                                                                                        && Convert.ToDecimal(p.longitude) <= longitude + 5
                                                                                                                        && Convert.ToDecimal(p.latitude) >= latitude - 5
                                                                                                                        && Convert.ToDecimal(p.latitude) <= latitude + 5).ToList().OrderByDescending(r => Convert.ToDecimal(r.longitude)).ToList();
                            // The text fallback echoes the coordinates back to the user.
                            if (wxReplyMsgList.Count > 0)
                            {
                                // The first entry after the descending sort is the one with the
                                // largest longitude inside the window.
                                WxReplyMsg wxReplyMsg = wxReplyMsgList.FirstOrDefault();
                                flag = 1;
                                modelImage.MsgType = "news";
                                modelImage.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                                modelImage.Articles = new List<ResponseNews>();
                                // The entry's SId is the key for the article shown in the news
                                // reply.
                                WxArticleDto wxArticleInfo = new WxArticleService(_WorkContext).GetWxArticleInfo(wxReplyMsg.SId);
                                // When the article is missing, flag stays 1 with no articles,
                                // giving an empty news reply.
                                if (wxArticleInfo != null)
                                {
                                    ResponseNews ms = new ResponseNews();
                                    ms.Title = wxArticleInfo.Title;
                                    ms.Description = wxArticleInfo.Synopsis;
                                    // The article's UrlImage is prefixed with the ImageDomain
                                    // setting, the same way material covers are.
                                    ms.PicUrl = Configs.AppSettingsValue("ImageDomain", "") + wxArticleInfo.UrlImage;
                                    if (!string.IsNullOrEmpty(wxReplyMsg.JumpAddress))
                                    {
                                        if (wxReplyMsg.JumpAddress.Contains(Configs.AppSettingsValue("WeChatDomain", "")))
                                        {
                                            if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                                            {
                                                ms.Url = wxReplyMsg.JumpAddress.Replace("&", "&amp;") + "&amp;openid=" + OpenID;
                                            }
                                            else
                                            {
                                                ms.Url = wxReplyMsg.JumpAddress.Replace("&", "&amp;");
                                            }
                                        }
                                        else
                                        {
                                            ms.Url = wxReplyMsg.JumpAddress.Replace("&", "&amp;");
                                        }
                                    }
                                    else if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                                    {
                                        // The subscription route carries the article ID, its
                                        // category ID and the openid. The other route, used for
                                        // remaining service types, omits the openid.
                                        ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + _WorkContext.CompID + "&amp;type=MemCard&amp;action=ArticleDetails&amp;Id=" + wxArticleInfo.Id + "&amp;ArticleID=" + wxArticleInfo.ArticleCategoryId + "&amp;openid=" + OpenID;
                                    }
                                    else
                                    {
                                        ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID + "&amp;type=MemCard&amp;action=ArticleDetails&amp;Id=" + wxArticleInfo.Id + "&amp;ArticleID=" + wxArticleInfo.ArticleCategoryId;
                                    }
                                    // At most one article is added, because only the first
                                    // matching entry is used.
                                    modelImage.Articles.Add(ms);
                                }
                            }
                            else
                            {
                                flag = 0;
                                // The fallback text echoes the parsed values. "120|30" gives
                                // "经度:120.00" and "纬度:30.00", because the subtraction of 0.00M
                                // keeps two decimal places.
                                model.Content = string.Format("地理位置：\n经度:{0}\n纬度:{1}", longitude, latitude); ;
                                model.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                                model.MsgType = "text";
                            }
                        }
                        catch (Exception ex)
                        {
                            // After an error the return depends on how far the code got. Before
                            // flag is set to 1, the untouched text object is returned.
                            LoggerHelper.Error(string.Format("地图错误 {0} :{1}", CompID, Content), ex);
                        }
                        break;

                        #endregion
                    }
                case "event":
                    {
                        // Events start as text (flag 0). A branch that sets nothing returns an
                        // empty text object.
                        flag = 0;
                        // Only the exact content "subscribe" reaches the follow handling. The
                        // subscribe branch passes that literal whenever the key is not a
                        // qrscene_SCAN or qrscene_GZ scene.
                        if (Content == "subscribe")
                        {
                            #region 关注公众号
                            // The news object is replaced so that RepalyScan fills a fresh one
                            // through its ref parameter.
                            modelImage = new Send_News();
                            //关注公众账号回复关键词
                            RepalyScan(0, wxargs, compInfo, OpenID, ref model, ref flag, ref modelImage);
                            #endregion
                        }
                        else if (Content.Split(',')[0] == "scancode_push" || Content.Split(',')[0] == "scancode_waitmsg")
                        {

                        }
                        else if (Content.Split(',')[0] == "SCAN" || Content.Split(',')[0] == "qrscene_SCAN")
                        {
                            // SCAN and qrscene_SCAN keys share this handling. Type 1 selects the
                            // "already followed" text when no shop arguments match.
                            modelImage = new Send_News();
                            //扫描二维码公众账号回复关键词
                            RepalyScan(1, wxargs, compInfo, OpenID, ref model, ref flag, ref modelImage);
                        }
                        else if (Content.Split(',')[0] != "GZ" && Content.Split(',')[0] != "qrscene_GZ")
                        {
                            // Click keys and any other event content are matched against the same
                            // keyword rules that text messages use.
                            autoReplyInfoList = new WxAutoReplyService(_WorkContext).GetAll().Where(p => (p.MatchModel == (int)AutoReplyMatchModelType.equal && p.KeyWords == Content) || (p.MatchModel == (int)AutoReplyMatchModelType.contain && Content.Contains(p.KeyWords))).ToList();
                            // Unlike the text path, finding no rule or no details leaves the empty
                            // text object. There is no hand-off to customer service.
                            if (autoReplyInfoList != null && autoReplyInfoList.Any())
                            {
                                WxAutoReply autoReplyInfo = autoReplyInfoList.OrderByDescending(p => p.CreateTime).ThenByDescending(p => p.MatchModel).FirstOrDefault();
                                List<WxAutoReplyDetail> replyDetailInfoList = new WxAutoReplyDetailService(_WorkContext).GetAll().Where(p => p.AutoReplyID == autoReplyInfo.Id).ToList();
                                if (replyDetailInfoList != null && replyDetailInfoList.Any())
                                {
                                    List<WxAutoReplyDetail> randomList = new List<WxAutoReplyDetail>();
                                    if (autoReplyInfo.ReplyType == (int)AutoReplyType.Randow)
                                    {
                                        int maxCount = replyDetailInfoList.Count();
                                        if (maxCount > 1)
                                        {
                                            try
                                            {
                                                int randowID = (new Random()).Next(0, maxCount);
                                                randomList.Add(replyDetailInfoList[randowID]);
                                            }
                                            catch
                                            {
                                                randomList.Add(replyDetailInfoList[0]);
                                            }
                                        }
                                        else
                                        {
                                            randomList = replyDetailInfoList;
                                        }
                                    }
                                    else
                                    {
                                        randomList = replyDetailInfoList;
                                    }
                                    if (randomList[0].DetailType == (int)AutoReplyDetailType.Media)
                                    {
                                        WxAutoReplyDetail rD = randomList[0];
                                        flag = 1;
                                        modelImage.MsgType = "news";
                                        modelImage.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                                        modelImage.Articles = new List<ResponseNews>();
                                        // As in the text path, the media detail's Content is a
                                        // material ID. A missing material leaves the news reply
                                        // with no articles.
                                        WxReplyMaterial wxReplyMaterial = new WxReplyMaterialService(_WorkContext).FindWxReplyMaterialInfoByID(rD.Content);
                                        if (wxReplyMaterial != null)
                                        {
                                            ResponseNews ms = new ResponseNews();
                                            ms.Title = wxReplyMaterial.Title;
                                            ms.Description = wxReplyMaterial.Synopsis;
                                            ms.PicUrl = Configs.AppSettingsValue("ImageDomain", "") + wxReplyMaterial.CoverImage;
                                            if (!string.IsNullOrEmpty(wxReplyMaterial.JumpAddress))
                                            {
                                                if (wxReplyMaterial.JumpAddress.Contains(Configs.AppSettingsValue("WeChatDomain", "")))
                                                {
                                                    if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                                                    {
                                                        ms.Url = wxReplyMaterial.JumpAddress.Replace("&", "&amp;") + "&amp;openid=" + OpenID;
                                                    }
                                                    else
                                                    {
                                                        ms.Url = wxReplyMaterial.JumpAddress.Replace("&", "&amp;");
                                                    }
                                                }
                                                else
                                                {
                                                    ms.Url = wxReplyMaterial.JumpAddress.Replace("&", "&amp;");
                                                }
                                            }
                                            else if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                                            {
                                                ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + _WorkContext.CompID + "&amp;type=MemCard&amp;action=MPReplyMaterial&amp;rmId=" + wxReplyMaterial.Id + "&amp;openid=" + OpenID;
                                            }
                                            else
                                            {
                                                // Unlike the text-message path, this link also
                                                // carries the tenant's authorizer app ID.
                                                ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID + "&amp;WeChatAppID="+ compInfo.AuthorizerAppID +"&amp;type=MemCard&amp;action=MPReplyMaterial&amp;rmId=" + wxReplyMaterial.Id;
                                            }
                                            modelImage.Articles.Add(ms);
                                        }
                                    }
                                    else
                                    {
                                        // Only text details are joined, with a blank line between
                                        // them. If none remain, the content is empty.
                                        randomList = randomList.Where(p => p.DetailType == (int)AutoReplyDetailType.Text).ToList();
                                        string message = "";
                                        for (int i = 0; i < randomList.Count(); i++)
                                        {
                                            if (i == 0)
                                            {
                                                message += randomList[i].Content;
                                            }
                                            else
                                            {
                                                message = message + "\n\n" + randomList[i].Content;
                                            }
                                        }
                                        flag = 0;
                                        model.Content = message.ToString();
                                        model.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                                        model.MsgType = "text";
                                    }
                                }
                            }
                        }
                    }
                    break;

                // Any other message type returns the empty text object, because flag stays -1.
                default:
                    break;
            }

            // ArticleCount is set from the list right before returning, so Send_Msg's count
            // matches the items it writes.
            if (flag == (int)ReplyMsgType.Image)
            {
                // ArticleCount is stored as text, because Send_Msg writes it through ToString.
                modelImage.ArticleCount = modelImage.Articles.Count().ToString();
                return modelImage;
            }
            else
            {
                // Both flag -1 and flag 0 return the text object, which may have no content or
                // type when no branch filled it.
                return model;
            }
        }

        /// <summary>
        /// 堂食扫码 回复
        /// </summary>
        private void RepalyScan(int type, string wxargs, CompInfo compInfo, string OpenID, ref Send_Text model, ref int flag, ref Send_News modelImage)
        {
            string compId = string.Empty;
            string shopId = string.Empty;
            // Without wxargs, compId and shopId stay empty, so only the third case below can
            // apply.
            if (!string.IsNullOrEmpty(wxargs))
            {
                // Malformed JSON after the underscore throws. The caller's catch then skips the
                // reply.
                Dictionary<string, string> Dictionary = (Dictionary<string, string>)JsonConvert.DeserializeObject(wxargs.Substring(wxargs.IndexOf("_") + 1), typeof(Dictionary<string, string>));
                // A missing key leaves the variable null, which the IsNullOrEmpty checks below
                // treat as empty. When wxargs has no underscore, IndexOf gives -1 and Substring(0)
                // keeps the whole string.
                Dictionary.TryGetValue("WxCompID", out compId);
                Dictionary.TryGetValue("WxShopID", out shopId);
            }

            //从表wxCompany根据AppId查询出compId
            string WxCompID = !string.IsNullOrEmpty(compId) ? new CompService().GetMemjiujiuCompID(Convert.ToInt32(compId)) : "";
            // Three cases. If the tenant equals the company linked to WxCompID, the member-entry
            // material is used. If the tenant is WxCompID itself, a fixed member-centre card is
            // sent. Otherwise the follow rules apply for type 0, and a fixed text for type 1.
            if (compInfo.ID.ToString() == WxCompID && !string.IsNullOrEmpty(compId) && !string.IsNullOrEmpty(shopId))
            {
                //关注 新建会员
                WxReplyMaterial wxReplyMaterial = new WxReplyMaterialService(_WorkContext).FindWxReplyMaterialInfoByID(WxCompID);
                if (wxReplyMaterial != null)
                {
                    flag = 1;
                    modelImage.MsgType = "news";
                    modelImage.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                    modelImage.Articles = new List<ResponseNews>();
                    ResponseNews ms = new ResponseNews();
                    ms.Title = wxReplyMaterial.Title;
                    ms.Description = wxReplyMaterial.Synopsis;
                    ms.PicUrl = Configs.AppSettingsValue("ImageDomain", "") + wxReplyMaterial.CoverImage;
                    if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                    {
                        // These links carry the compId and shopId from the scan arguments, not the
                        // tenant's own ID. The subscription route also carries the openid.
                        ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + compId + "&amp;type=MemCard&amp;action=Index&amp;openid=" + OpenID + "&amp;wxshopId=" + shopId;
                    }
                    else
                    {
                        ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + compId + "&amp;type=MemCard&amp;action=Index&amp;&amp;wxshopId=" + shopId;
                    }
                    modelImage.Articles.Add(ms);
                }
                else
                {
                    // When no member-entry material exists, a follow gets the welcome text and a
                    // scan gets the already-followed text.
                    flag = 0;
                    model.Content = type == 0 ? "欢迎您的到来！" : "已关注此公众号";
                    model.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                    model.MsgType = "text";
                }
            }
            else if (compInfo.ID.ToString() == compId && !string.IsNullOrEmpty(compId) && !string.IsNullOrEmpty(shopId))
            {
                //关注  引导扫码
                flag = 1;
                modelImage.MsgType = "news";
                modelImage.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                modelImage.Articles = new List<ResponseNews>();
                ResponseNews ms = new ResponseNews();
                ms.Title = "尊贵的会员你好";
                ms.Description = "点击进入你的专属会员中心~";
                // The card's image is a fixed path under ImageDomain, and its title and
                // description are fixed texts.
                ms.PicUrl = Configs.AppSettingsValue("ImageDomain", "") + "/mp/member/get.png";
                if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                {
                    ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + compId + "&amp;type=MemCard&amp;action=Index&amp;openid=" + OpenID + "&amp;wxshopId=" + shopId;
                }
                else
                {
                    ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + compId + "&amp;type=MemCard&amp;action=Index&amp;&amp;wxshopId=" + shopId;
                }
                modelImage.Articles.Add(ms);
            }
            else
            {
                // Outside shop scans, follow replies come from rules flagged IsAttention. Scans
                // just say the user already follows.
                if (type == 0)
                {
                    // Only rules flagged IsAttention are considered, and no keyword is matched
                    // against the content.
                    List<WxAutoReply> autoReplyInfoList = new WxAutoReplyService(_WorkContext).GetAll().Where(p => p.IsAttention == (int)AutoReplyAttentionType.Yes).ToList();
                    if (autoReplyInfoList == null || !autoReplyInfoList.Any())
                    {
                        flag = 0;
                        model.Content = "欢迎您的到来！";
                        model.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                        model.MsgType = "text";
                    }
                    else
                    {
                        // As with keyword rules, the newest follow rule wins, and ties on
                        // CreateTime go to the higher MatchModel.
                        WxAutoReply autoReplyInfo = autoReplyInfoList.OrderByDescending(p => p.CreateTime).ThenByDescending(p => p.MatchModel).FirstOrDefault();
                        List<WxAutoReplyDetail> replyDetailInfoList = new WxAutoReplyDetailService(_WorkContext).GetAll().Where(p => p.AutoReplyID == autoReplyInfo.Id).ToList();
                        if (replyDetailInfoList != null && replyDetailInfoList.Any())
                        {
                            List<WxAutoReplyDetail> randomList = new List<WxAutoReplyDetail>();
                            if (autoReplyInfo.ReplyType == (int)AutoReplyType.Randow)
                            {
                                int maxCount = replyDetailInfoList.Count();
                                if (maxCount > 1)
                                {
                                    try
                                    {
                                        int randowID = (new Random()).Next(0, maxCount);
                                        randomList.Add(replyDetailInfoList[randowID]);
                                    }
                                    catch
                                    {
                                        randomList.Add(replyDetailInfoList[0]);
                                    }
                                }
                                else
                                {
                                    randomList = replyDetailInfoList;
                                }
                            }
                            else
                            {
                                randomList = replyDetailInfoList;
                            }
                            List<WxAutoReplyDetail> replyDetailList = new List<WxAutoReplyDetail>();
                            // MatchModel values below "whole" reply with one detail. "whole" and
                            // above reply with every detail.
                            if (autoReplyInfo.MatchModel < (int)AutoReplyMatchModelType.whole)
                            {
                                // Only the first detail is kept. With a random rule that is the
                                // randomly chosen one.
                                replyDetailList.Add(randomList[0]);
                            }
                            else
                            {
                                replyDetailList = randomList;
                            }
                            if (randomList[0].DetailType == (int)AutoReplyDetailType.Media)
                            {
                                if (replyDetailList[0].DetailType == (int)AutoReplyDetailType.Media)
                                {
                                    flag = 1;
                                    modelImage.MsgType = "news";
                                    modelImage.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                                    modelImage.Articles = new List<ResponseNews>();
                                    // Each chosen detail's material adds one or more articles.
                                    // Missing materials are skipped, so the list can end up empty.
                                    foreach (var item in replyDetailList)
                                    {
                                        WxReplyMaterial wxReplyMaterial = new WxReplyMaterialService(_WorkContext).FindWxReplyMaterialInfoByID(item.Content);
                                        if (wxReplyMaterial != null)
                                        {
                                            List<WxReplyMaterial> wxMaterialList = new List<WxReplyMaterial>();
                                            wxMaterialList.Add(wxReplyMaterial);
                                            // A main article pulls in its secondary articles, so
                                            // one material can add several news items.
                                            if (wxReplyMaterial.ArticleType == (int)ArticleType.MainArticle)
                                            {
                                                // Secondary articles are loaded by the main
                                                // article's ID and follow it in the list.
                                                List<WxReplyMaterial> wxSecondaryMaterial = new WxReplyMaterialService(_WorkContext).FindWxReplyMaterialInfoByPID(wxReplyMaterial.Id);
                                                wxMaterialList.AddRange(wxSecondaryMaterial);
                                            }
                                            foreach (var materialItem in wxMaterialList)
                                            {
                                                ResponseNews ms = new ResponseNews();
                                                ms.Title = materialItem.Title;
                                                ms.Description = materialItem.Synopsis;
                                                ms.PicUrl = Configs.AppSettingsValue("ImageDomain", "") + materialItem.CoverImage;
                                                if (!string.IsNullOrEmpty(materialItem.JumpAddress))
                                                {
                                                    if (materialItem.JumpAddress.Contains(Configs.AppSettingsValue("WeChatDomain", "")))
                                                    {
                                                        if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                                                        {
                                                            ms.Url = materialItem.JumpAddress.Replace("&", "&amp;") + "&amp;openid=" + OpenID;
                                                        }
                                                        else
                                                        {
                                                            ms.Url = materialItem.JumpAddress.Replace("&", "&amp;");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ms.Url = materialItem.JumpAddress.Replace("&", "&amp;");
                                                    }
                                                }
                                                else if (compInfo.ServiceType == "0" || (compInfo.ServiceType == "2" && compInfo.VerifyType == "-1"))
                                                {
                                                    // These fallback links identify the tenant by
                                                    // authorizer app ID instead of company ID.
                                                    ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatAppID=" + compInfo.AuthorizerAppID + "&amp;type=MemCard&amp;action=MPReplyMaterial&amp;rmId=" + materialItem.Id + "&amp;openid=" + OpenID;
                                                }
                                                else
                                                {
                                                    ms.Url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatAppID=" + compInfo.AuthorizerAppID + "&amp;type=MemCard&amp;action=MPReplyMaterial&amp;rmId=" + materialItem.Id;
                                                }
                                                // Articles accumulate across all details and their
                                                // secondary materials. ArticleCount is set from the
                                                // final list in GetSendMsg.
                                                modelImage.Articles.Add(ms);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Text follow replies join every text detail, not just the first,
                                // whatever the MatchModel is.
                                randomList = randomList.Where(p => p.DetailType == (int)AutoReplyDetailType.Text).ToList();
                                string message = "";
                                for (int i = 0; i < randomList.Count(); i++)
                                {
                                    if (i == 0)
                                    {
                                        message += randomList[i].Content;
                                    }
                                    else
                                    {
                                        message = message + "\n\n" + randomList[i].Content;
                                    }
                                }
                                flag = 0;
                                model.Content = message.ToString();
                                model.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                                model.MsgType = "text";
                            }
                        }
                    }
                }
                else
                {
                    // A scan without matching shop arguments always gets this fixed text, and no
                    // rule lookup runs.
                    flag = 0;
                    model.Content = "已关注此公众号";
                    model.CreateTime = DateTimeToUnixInt(DateTime.Now).ToString();
                    model.MsgType = "text";
                }
            }
        }
        #endregion

        #region 注册会员
        /// <summary>
        /// 用户领取会员卡，激活会员
        /// </summary>
        private ToResultJson ActivateMemCard(CompInfo compInfo, string openID, string cardId, string userCardCode)
        {
            // The result starts as status 0 with an empty message. Each branch below overwrites it
            // or returns early.
            ToResultJson toResult = new ToResultJson(0, "");
            WxCardUserInfoDto userinfo = null;
            // The profile is filled through the ref parameter. Its error code decides below
            // whether member data can be saved.
            ErrorMessage result = WxApiHelper.GetUserinfo(compInfo.ID, cardId, userCardCode, ref userinfo);
            string mobile = string.Empty;
            // Profile data is pulled before activation so the form mobile can be sent with the
            // activation. If the pull fails, activation still runs with an empty mobile, and the
            // method then reports the pull error.
            if (result.errcode == 0)//激活会员卡前要先拉取会员信息保存起来
            {
                // Find returns null when the form has no mobile field, and reading .value then
                // throws.
                mobile = userinfo.user_info.common_field_list.Find(x => x.name == "USER_FORM_INFO_FLAG_MOBILE").value;
            }
            ErrorMessage resultActivate = WxApiHelper.WxActivateMemCard(compInfo.ID, cardId, userCardCode, mobile, 0, 0);//卡券开发者自行处理会员资料开关
            // An activation failure takes precedence: its errmsg is returned even if the profile
            // pull also failed.
            if (resultActivate.errcode == 0)
            {
                if (result.errcode == 0)
                {
                    // The nickname is cleaned only to serve as a fallback name when the form has
                    // no name field.
                    string Name = userinfo.nickname.ToString();
                    // Keeps only CJK ideographs in the given range, ASCII letters and digits. For
                    // example, "A·b 1!" becomes "Ab1".
                    string regex = "[^一-龥a-zA-Z0-9]";

                    Name = Regex.Replace(Name, regex, "", RegexOptions.IgnoreCase);

                    byte Sex = 0;
                    // Sex defaults from the profile ("MALE" gives 1, anything else 0). A sex field
                    // on the form overrides it, and only "男" counts as 1.
                    if (userinfo.sex.ToString() == "MALE")
                    {
                        Sex = 1;
                    }
                    else
                    {
                        Sex = 0;
                    }
                    string Name2 = string.Empty;
                    string Sex2 = string.Empty;
                    string Mobile = string.Empty;
                    string Birthday = string.Empty;
                    string Location = string.Empty;
                    string Email = string.Empty;
                    string Idcard = string.Empty;
                    string Industry = string.Empty;
                    string Income = string.Empty;
                    string Habit = string.Empty;
                    // Each known form key fills one variable. Unknown keys are ignored, and a
                    // repeated key keeps its last value.
                    foreach (var item in userinfo.user_info.common_field_list)
                    {
                        switch (item.name)
                        {
                            case "USER_FORM_INFO_FLAG_NAME":
                                Name2 = item.value;
                                break;
                            case "USER_FORM_INFO_FLAG_SEX":
                                Sex2 = item.value;
                                break;
                            case "USER_FORM_INFO_FLAG_MOBILE":
                                Mobile = item.value;
                                break;
                            case "USER_FORM_INFO_FLAG_BIRTHDAY":
                                Birthday = item.value;
                                break;
                            case "USER_FORM_INFO_FLAG_LOCATION":
                                Location = item.value;
                                break;
                            case "USER_FORM_INFO_FLAG_EMAIL":
                                Email = item.value;
                                break;
                            case "USER_FORM_INFO_FLAG_IDCARD":
                                Idcard = item.value;
                                break;
                            case "USER_FORM_INFO_FLAG_INDUSTRY":
                                Industry = item.value;
                                break;
                            case "USER_FORM_INFO_FLAG_INCOME":
                                Income = item.value;
                                break;
                            case "USER_FORM_INFO_FLAG_HABIT":
                                Habit = item.value;
                                break;
                        }
                    }
                    // The form name wins. The cleaned nickname is used only when the form name is
                    // empty.
                    if (string.IsNullOrEmpty(Name2))
                    {
                        Name2 = Name;
                    }
                    if (!string.IsNullOrEmpty(Sex2))
                    {
                        if (Sex2 == "男")
                        {
                            Sex = 1;
                        }
                        else
                        {
                            Sex = 0;
                        }
                    }
                    Luck.Garvetra.Domain.Entities.MemCard memCard = null;
                    // An existing member is found first by the openid binding under this
                    // authorizer app ID, then by mobile. Only when both fail is a new member
                    // created.
                    WeChatMemCardDto wxMemInfo = new WxMemberService(_WorkContext).FindWxMemCardInfo(openID, _WorkContext.AuthorizerAppID);
                    if (wxMemInfo != null)
                    {
                        memCard = new MemCardService(_WorkContext).GetByID(wxMemInfo.Id);
                    }
                    SysArgumentService sysv = new SysArgumentService(_WorkContext);
                    SysArgument sa = sysv.GetCacheByCompID(false);
                    if (memCard == null)
                        memCard = new MemCardService(_WorkContext).GetByNewTimeMobile(Mobile);
                    if (memCard == null)
                    {
                        // The default level is read from a per-user cache key set elsewhere, and
                        // it is resolved even when that key is empty. The four cache keys read
                        // here are the ones DeleteWxRegisterCache clears.
                        var levelID = LuckCache.CacheInstance.StringGet(string.Format("OnlineDefaultMemLevelID:{0}:{1}", _WorkContext.CompCode, openID));
                        // The level is resolved from the cached ID. A null cache value is passed
                        // straight to GetWxRegDefaultLevel.
                        WxMemRegDefaultLevelDto levelModel = new MemberLevelService(_WorkContext).GetWxRegDefaultLevel(levelID);
                        if (levelModel == null)
                        {
                            // The exception leaves this method. The submit_membercard_user_info
                            // handler logs it, and its 3-minute key stays set.
                            throw new Exception("未设置默认等级");
                        }
                        var model = new MemCardInputDto();
                        // In this path the card number is the card code. In WxActivateAfterMemCard
                        // it is the mobile number.
                        model.CardID = userCardCode;
                        model.CardName = Name2;
                        model.WeChatCode = userCardCode;
                        model.Mobile = Mobile;
                        // Sex is 1 or 0 after the profile and form rules above. No other value is
                        // set.
                        model.Sex = Sex;
                        model.LevelID = levelModel.Id;
                        // A value parsed as 7 May 1990 yields year 1990, month 5 and day 7, with
                        // BirthdayType 1.
                        if (!string.IsNullOrEmpty(Birthday))
                        {
                            // The birthday is normalised through yyyy-MM-dd so the split always
                            // gives year, month and day. Text that DateTime cannot parse throws.
                            Birthday = Convert.ToDateTime(Birthday).ToString("yyyy-MM-dd");
                            string[] arr = Birthday.Split('-');
                            model.BirthdayYear = int.Parse(arr[0]);
                            model.BirthdayMonth = int.Parse(arr[1]);
                            model.BirthdayDay = int.Parse(arr[2]);
                            model.BirthdayType = 1;
                        }
                        model.IdentityCode = Idcard;
                        model.Address = Location;
                        // The registration source is marked as WeChat, so the member counts as
                        // created through this activation.
                        model.RegSource = (int)MemberFrom.WeChat;
                        // A level TimeCardQty of 0 means no expiry (0). Otherwise the card expires
                        // that many days from now.
                        model.PassDate = levelModel.TimeCardQty == 0 ? 0 : DateTime.Now.AddDays(levelModel.TimeCardQty).ToShortValue();
                        model.CreateTime = DateTime.Now.ToLongValue();
                        // The member is bound to the authorizer app ID and the openid, the same
                        // pair used to find existing members.
                        model.AppID = _WorkContext.AuthorizerAppID;
                        model.OpenID = openID;
                        model.AppType = (int)AppletsType.System;
                        // The card money is taken from the level's SaleMoney.
                        model.CardMoney = levelModel.SaleMoney;
                        // The main shop is the starting value, and the steps below may replace it.
                        model.ShopID = _WorkContext.MShopID;

                        // The shop is set in this order, with later steps overriding earlier ones:
                        // scanned shop or card-package shop or main shop, then the referrer's
                        // shop, then the registering staff member's shop.
                        var wxRegisterKeyRedis_ScanCodeMemShopId = LuckCache.CacheInstance.StringGet(string.Format("ScanCodeMemShopID:{0}:{1}", _WorkContext.CompCode, openID));
                        if (!string.IsNullOrEmpty(wxRegisterKeyRedis_ScanCodeMemShopId))
                        {
                            model.ShopID = wxRegisterKeyRedis_ScanCodeMemShopId;
                        }
                        else 
                        {
                            string wxCardPackageShopId = new WxCardService(_WorkContext).GetModelByRedis().MemShop;//微信会员卡自定义跳转门店
                            // An empty card-package shop falls back to the main shop again.
                            model.ShopID = string.IsNullOrWhiteSpace(wxCardPackageShopId) ? _WorkContext.MShopID : wxCardPackageShopId;
                        }
                        var RefererRedisKey_MemId = LuckCache.CacheInstance.StringGet(string.Format("RefererMemID:{0}:{1}", _WorkContext.CompCode, openID));
                        if (!string.IsNullOrEmpty(RefererRedisKey_MemId))
                        {
                            var memCardEntity = new MemCardService(_WorkContext).GetByID(RefererRedisKey_MemId);
                            if (memCardEntity != null)
                            {
                                // The raw cache value is stored as Referer once it resolves to a
                                // member, and that member's shop replaces the one chosen above.
                                model.Referer = RefererRedisKey_MemId;
                                model.ShopID = memCardEntity.ShopID;
                            }
                        }

                        #region 通过redis缓存判断是否可通过会员感知模式员工进行注册 兼容会员拒绝授权
                        // A cached staff ID makes the member count as registered by that staff
                        // member. The context user switches to them for the save, including
                        // deleted staff accounts.
                        string wxRegisterKeyRedis_MasterId = LuckCache.CacheInstance.StringGet(string.Format("WxRegisterToMasterID:{0}:{1}", _WorkContext.CompCode, openID));
                        if (!string.IsNullOrEmpty(wxRegisterKeyRedis_MasterId))
                        {
                            // The staff lookup includes deleted accounts, so a staff ID cached
                            // earlier still attributes the member.
                            var masterEntity = new MasterService(_WorkContext).GetContailDeleteByID(wxRegisterKeyRedis_MasterId);
                            if (masterEntity != null)
                            {
                                _WorkContext.UID = masterEntity.Id;
                                _WorkContext.RoleID = masterEntity.RoleId;
                                _WorkContext.ShopID = masterEntity.ShopID;
                                Luck.Common.Core.OnlineUser olu = new Luck.Common.Core.OnlineUser
                                {
                                    UID = masterEntity.Id,
                                    CompID = compInfo.ID,
                                    GuidSession = Guid.NewGuid().ToString("N"),
                                    CreateTime = DateTime.Now
                                };
                                _WorkContext.User = olu;

                                // Both the shop and the creating user switch to the staff member,
                                // overriding the referrer's shop.
                                model.ShopID = _WorkContext.ShopID;
                                model.CreateUid = _WorkContext.UID;
                            }
                        }
                        #endregion


                        MemCardService memCardService = new MemCardService(_WorkContext);
                        // SaveMemCardInfo reports success as status 1. Any other status is
                        // returned to the caller unchanged through the final return.
                        toResult = memCardService.SaveMemCardInfo(model);

                        if (toResult.status == 1)
                        {
                            // Registration cache entries are cleared only after a successful save,
                            // so a failed attempt keeps the scan shop, referrer and level for a
                            // retry.
                            new WeChatMessageService().DeleteWxRegisterCache(_WorkContext.CompCode, openID);
                        }
                    }
                    else
                    {

                        // Existing members are rebound to the new card code and form mobile. The
                        // form mobile may be empty and overwrites the stored one.
                        memCard.WeChatCode = userCardCode;
                        memCard.Mobile = Mobile;
                        var model = new Luck.Garvetra.DTO.WeChat.ActivateMemCardDto()
                        {
                            MemInfo = memCard,
                            AppID = _WorkContext.AuthorizerAppID,
                            OpenID = openID
                        };
                        // The rebind uses the same authorizer app ID and openid pair that the
                        // lookup above used.
                        new WxMemberService(_WorkContext).ActivateMemCard(model);
                        // The rebind is treated as successful without checking a result.
                        toResult = new ToResultJson(1, "000000");

                    }
                    // When the member cannot be reloaded after success, status stays 1 and no
                    // point sync is attempted.
                    if (toResult.status == 1)
                    {
                        //更新会员积分
                        wxMemInfo = new WxMemberService(_WorkContext).FindWxMemCardInfo(openID, _WorkContext.AuthorizerAppID);
                        if (wxMemInfo != null)
                        {
                            memCard = new MemCardService(_WorkContext).GetByID(wxMemInfo.Id);
                            if (memCard != null)
                            {
                                Luck.Garvetra.Domain.Entities.MemberAccount memAccount = new MemberAccountService(_WorkContext).GetByMemID(memCard.Id);
                                MemberLevelDto mlInfo = new MemberLevelService(_WorkContext).GetByID(memCard.LevelID);
                                StringBuilder json = new StringBuilder();
                                json.Append("{");
                                // The card is identified by the user's card code and the card ID
                                // received from the push.
                                json.AppendFormat("\"code\": \"{0}\",", userCardCode);
                                json.AppendFormat("\"card_id\": \"{0}\",", cardId);
                                // bonus and add_bonus both carry the whole current balance,
                                // truncated to int. This assumes the card starts from zero.
                                json.AppendFormat("\"bonus\": {0},", Convert.ToInt32(memAccount.Point));
                                json.AppendFormat("\"add_bonus\": {0},", Convert.ToInt32(memAccount.Point));
                                // record_bonus is the fixed text shown with the point change.
                                json.AppendFormat("\"record_bonus\": \"{0}\",", "同步线下积分");
                                // Without card package settings, no custom field values are
                                // written, and the level name is not shown.
                                var cInfo = new WxCardPackageService(_WorkContext).GetWeChatCardInfo();
                                if (cInfo != null)
                                {
                                    string custom_field1 = cInfo.custom_field1;
                                    string custom_field2 = cInfo.custom_field2;
                                    // A custom field configured as "4" shows the level name. If
                                    // both fields are "4", both key pairs are written and the
                                    // later pair wins on parsing.
                                    if (custom_field1 == "4")
                                    {
                                        json.AppendFormat("\"custom_field_value1\": \"{0}\",", mlInfo.LevelName);
                                        json.AppendFormat("\"custom_field_value2\": \"\",", mlInfo.LevelName);
                                    }
                                    if (custom_field2 == "4")
                                    {
                                        json.AppendFormat("\"custom_field_value1\": \"\",");
                                        json.AppendFormat("\"custom_field_value2\": \"{0}\",", mlInfo.LevelName);
                                    }
                                }

                                // The notify options always request bonus and balance
                                // notifications and turn off the custom field 1 notification.
                                json.Append("\"notify_optional\": {");
                                json.Append("\"is_notify_bonus\": true,");
                                json.Append("\"is_notify_balance\": true,");
                                json.Append("\"is_notify_custom_field1\": false");
                                json.Append("}");
                                json.Append("}");

                                // The update request is sent with the tenant ID, the JSON body and
                                // the current request's host and port.
                                result = WxApiHelper.WxUpdateUser(compInfo.ID, json.ToString(), WebHelper.GetHostPort());
                                if (result.errcode == 0)
                                {
                                    toResult.status = 1;
                                    // Success is reported only after the platform accepted the
                                    // point sync.
                                    toResult.msg = "成功激活会员";
                                    return toResult;
                                }
                                else
                                {
                                    toResult.status = 0;
                                    toResult.msg = result.errmsg;
                                    return toResult;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The card is already activated on the platform here, but no member was saved
                    // because the profile pull failed.
                    toResult.status = 0;
                    toResult.msg = result.errmsg;
                    return toResult;
                }
            }
            else
            {
                // Activation failed, so no member data was read or saved, and the platform's
                // errmsg is returned.
                toResult.status = 0;
                toResult.msg = resultActivate.errmsg;
            }
            // Also reached when the save failed, which returns SaveMemCardInfo's result, or when
            // the member cannot be reloaded after success.
            return toResult;
        }

        /// <summary>
        /// 代理开卡商户
        /// </summary>
        /// <param name="encrypt_code"></param>
        public ToResultJson WxActivateAfterMemCard(CompInfo compInfo, string cardId, string encrypt_code, string openid, string unionid, string activate_ticket)
        {
            // The result starts as status 0. Every path below sets a status and message before
            // returning.
            ToResultJson toResult = new ToResultJson(0, "");
            // If the tenant cannot be loaded by code, the context is left as it was, and later
            // lookups use whatever tenant it already held.
            CompInfo ci = new CompService().GetCompInfoByCode(compInfo.CompCode);
            if (ci != null)
            {
                // Context fields come from the passed compInfo. Only the agent tag and authorizer
                // fields come from the reloaded copy, as in the message handler.
                _WorkContext.CompID = compInfo.ID;
                _WorkContext.CompCode = compInfo.CompCode;
                _WorkContext.CompName = compInfo.CompName;
                _WorkContext.State = compInfo.State;
                _WorkContext.ExpiryAt = compInfo.ExpiryAt;
                _WorkContext.CustomSkin = compInfo.CustomSkin;
                _WorkContext.VersionType = compInfo.VersionType;
                _WorkContext.DBServerID = compInfo.DBServerID;
                _WorkContext.DbState = compInfo.DbState;
                _WorkContext.ConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.DbInfo));
                _WorkContext.ReadConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.ReadDbInfo));
                _WorkContext.LogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.LogDbInfo));
                _WorkContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.ReadLogDbInfo));
                _WorkContext.SmsState = compInfo.SmsState;
                _WorkContext.SmsEvent = compInfo.SmsEvent;
                _WorkContext.SmsAd = compInfo.SmsAd;
                _WorkContext.KefuName = compInfo.KefuName;
                _WorkContext.AgentAccount = compInfo.AgentAccount;
                _WorkContext.AgentTag = ci.AgentTag;
                _WorkContext.WeChatDomain = Configs.AppSettingsValue("WeChatDomain", "");
                _WorkContext.AuthorizerAppID = ci.AuthorizerAppID;
                _WorkContext.OriginalAppID = ci.OriginalAppID;
                _WorkContext.QRCode = ci.QRCode;
                _WorkContext.NickName = ci.NickName;
                _WorkContext.ServiceType = ci.ServiceType;
                _WorkContext.VerifyType = ci.VerifyType;
                _WorkContext.AuthType = ci.AuthType;
                // The AuthType 1 resolution is the same as in GetReceiveMsgAndReply: an agent
                // company overrides the linked company, and a missing authorization clears the
                // fields.
                if (ci.AuthType == 1)
                {
                    string compID = new CompService().GetMemjiujiuCompID(_WorkContext.CompID);
                    if (!string.IsNullOrEmpty(_WorkContext.AgentAccount))
                    {
                        Agent agent = new CompService().GetAgentByAccount(_WorkContext.AgentAccount);
                        if (agent != null && agent.MemjiujiuCompID != 0)
                        {
                            int agentCompID = agent.MemjiujiuCompID;
                            compID = agentCompID.ToString();
                        }
                    }

                    CompWxAuth compAuth = new CompService().GetCompWxAuthInfo(Convert.ToInt32(compID));
                    if (compAuth != null && compAuth.Id > 0)
                    {
                        if (compAuth.AuthorizerAppID.IndexOf("_") == -1)
                        {
                            _WorkContext.AuthorizerAppID = compAuth.AuthorizerAppID;
                        }
                        else
                        {
                            _WorkContext.AuthorizerAppID = compAuth.AuthorizerAppID.Substring(compAuth.AuthorizerAppID.IndexOf("_") + 1);
                        }
                        _WorkContext.OriginalAppID = compAuth.OriginalAppID;
                        _WorkContext.QRCode = compAuth.QRCode;
                        _WorkContext.NickName = compAuth.NickName;
                        _WorkContext.ServiceType = compAuth.ServiceType;
                        _WorkContext.VerifyType = compAuth.VerifyType;
                    }
                    else
                    {
                        _WorkContext.AuthorizerAppID = string.Empty;
                        _WorkContext.OriginalAppID = string.Empty;
                        _WorkContext.QRCode = string.Empty;
                        _WorkContext.NickName = string.Empty;
                        _WorkContext.ServiceType = string.Empty;
                        _WorkContext.VerifyType = string.Empty;
                    }
                }

                // As in the message handler, the admin account becomes the acting user. Without
                // it, the context keeps its earlier user.
                Luck.Garvetra.Domain.Entities.Master master = new MasterService(_WorkContext).GetByAccount("admin");
                if (master != null)
                {
                    _WorkContext.UID = master.Id;
                    _WorkContext.RoleID = master.RoleId;
                    _WorkContext.ShopID = master.ShopID;
                    _WorkContext.MShopID = (new ShopInfoService(_WorkContext).GetCacheMShopByCompID()).Id;
                    Luck.Common.Core.OnlineUser olu = new Luck.Common.Core.OnlineUser
                    {
                        UID = master.Id,
                        CompID = ci.ID,
                        GuidSession = Guid.NewGuid().ToString("N"),
                        CreateTime = DateTime.Now
                    };
                    _WorkContext.User = olu;
                }
            }
            ErrorMessage result = null;
            string userCardCode = "";
            // Every later call needs the plain card code, so a failed decrypt ends here.
            result = WxApiHelper.CodeDecrypt(encrypt_code, compInfo.ID, ref userCardCode);
            if (result.errcode == 0)
            {
                object tempinfo = null;
                // The activation ticket data arrives as an untyped object and is read dynamically
                // below.
                ErrorMessage result2 = WxApiHelper.GetActivatetempinfo(compInfo.ID, activate_ticket, ref tempinfo);
                string mobile = string.Empty;
                // A failed ticket lookup is not treated as an error. Activation proceeds with an
                // empty mobile.
                if (result2.errcode == 0)
                {
                    // Only the mobile is taken from the ticket data. The rest of the profile is
                    // pulled after activation.
                    foreach (var fields in ((dynamic)tempinfo).common_field_list)
                    {
                        // The field name is cast to string so that the comparison is a string
                        // comparison on the dynamic value.
                        if ((string)fields.name == "USER_FORM_INFO_FLAG_MOBILE")
                        {
                            mobile = fields.value;
                            break;
                        }
                    }
                }
                // The platform activation uses the decrypted code and the ticket's mobile. Its
                // failure ends the method with the platform's errmsg.
                result = WxApiHelper.WxActivateMemCard(compInfo.ID, cardId, userCardCode, mobile, 0, 0);//卡券开发者自行处理会员资料开关
                if (result.errcode == 0)
                {
                    WxCardUserInfoDto userinfo = null;
                    // Here the profile is pulled after activation. In ActivateMemCard it is pulled
                    // before.
                    result2 = WxApiHelper.GetUserinfo(compInfo.ID, cardId, userCardCode, ref userinfo);
                    if (result2.errcode == 0)//激活会员卡前要先拉取会员信息保存起来
                    {
                        // As in ActivateMemCard, the cleaned nickname is a fallback name, the form
                        // fields are read by key, and a form sex of "男" gives 1.
                        string Name = userinfo.nickname.ToString();
                        string regex = "[^一-龥a-zA-Z0-9]";

                        Name = Regex.Replace(Name, regex, "", RegexOptions.IgnoreCase);

                        byte Sex = 0;
                        if (userinfo.sex.ToString() == "MALE")
                        {
                            Sex = 1;
                        }
                        else
                        {
                            Sex = 0;
                        }
                        string Name2 = string.Empty;
                        string Sex2 = string.Empty;
                        string Mobile = string.Empty;
                        string Birthday = string.Empty;
                        string Location = string.Empty;
                        string Email = string.Empty;
                        string Idcard = string.Empty;
                        string Industry = string.Empty;
                        string Income = string.Empty;
                        string Habit = string.Empty;
                        foreach (var item in userinfo.user_info.common_field_list)
                        {
                            switch (item.name)
                            {
                                case "USER_FORM_INFO_FLAG_NAME":
                                    Name2 = item.value;
                                    break;
                                case "USER_FORM_INFO_FLAG_SEX":
                                    Sex2 = item.value;
                                    break;
                                case "USER_FORM_INFO_FLAG_MOBILE":
                                    Mobile = item.value;
                                    break;
                                case "USER_FORM_INFO_FLAG_BIRTHDAY":
                                    Birthday = item.value;
                                    break;
                                case "USER_FORM_INFO_FLAG_LOCATION":
                                    Location = item.value;
                                    break;
                                case "USER_FORM_INFO_FLAG_EMAIL":
                                    Email = item.value;
                                    break;
                                case "USER_FORM_INFO_FLAG_IDCARD":
                                    Idcard = item.value;
                                    break;
                                case "USER_FORM_INFO_FLAG_INDUSTRY":
                                    Industry = item.value;
                                    break;
                                case "USER_FORM_INFO_FLAG_INCOME":
                                    Income = item.value;
                                    break;
                                case "USER_FORM_INFO_FLAG_HABIT":
                                    Habit = item.value;
                                    break;
                            }
                        }
                        if (string.IsNullOrEmpty(Name2))
                        {
                            Name2 = Name;
                        }
                        if (!string.IsNullOrEmpty(Sex2))
                        {
                            if (Sex2 == "男")
                            {
                                Sex = 1;
                            }
                            else
                            {
                                Sex = 0;
                            }
                        }
                        Luck.Garvetra.Domain.Entities.MemCard memCard = null;
                        // Existing members are found by the openid binding under the authorizer
                        // app ID, then by mobile.
                        WeChatMemCardDto wxMemInfo = new WxMemberService(_WorkContext).FindWxMemCardInfo(openid, _WorkContext.AuthorizerAppID);
                        if (wxMemInfo != null)
                        {
                            memCard = new MemCardService(_WorkContext).GetByID(wxMemInfo.Id);
                        }
                        SysArgumentService sysv = new SysArgumentService(_WorkContext);
                        SysArgument sa = sysv.GetCacheByCompID(false);
                        if (memCard == null)
                            memCard = new MemCardService(_WorkContext).GetByNewTimeMobile(Mobile);
                        if (memCard == null)
                        {
                            var levelID = LuckCache.CacheInstance.StringGet(string.Format("OnlineDefaultMemLevelID:{0}:{1}", _WorkContext.CompCode, openid));
                            WxMemRegDefaultLevelDto levelModel = new MemberLevelService(_WorkContext).GetWxRegDefaultLevel(levelID);
                            // Unlike ActivateMemCard, a missing default level returns status 0
                            // with a message instead of throwing.
                            if (levelModel == null)
                            {
                                toResult.status = 0;
                                toResult.msg = "未设置默认等级";
                                return toResult;
                            }
                            var model = new MemCardInputDto();
                            // In this path the card number is the mobile. When the form gives no
                            // mobile, the card number is empty.
                            model.CardID = Mobile;
                            model.CardName = Name2;
                            model.WeChatCode = userCardCode;
                            model.Mobile = Mobile;
                            model.Sex = Sex;
                            model.LevelID = levelModel.Id;

                            if (!string.IsNullOrEmpty(Birthday))
                            {
                                Birthday = Convert.ToDateTime(Birthday).ToString("yyyy-MM-dd");
                                string[] arr = Birthday.Split('-');
                                model.BirthdayYear = int.Parse(arr[0]);
                                model.BirthdayMonth = int.Parse(arr[1]);
                                model.BirthdayDay = int.Parse(arr[2]);
                                model.BirthdayType = 1;
                            }
                            model.IdentityCode = Idcard;
                            model.Address = Location;
                            model.RegSource = (int)MemberFrom.WeChat;
                            model.PassDate = levelModel.TimeCardQty == 0 ? 0 : DateTime.Now.AddDays(levelModel.TimeCardQty).ToShortValue();
                            model.CreateTime = DateTime.Now.ToLongValue();
                            model.AppID = _WorkContext.AuthorizerAppID;
                            model.OpenID = openid;
                            // Only this path stores the UnionID passed in by the caller.
                            model.UnionID = unionid;
                            model.AppType = (int)AppletsType.System;
                            model.CardMoney = levelModel.SaleMoney;//开卡金额

                            var wxRegisterKeyRedis_ScanCodeMemShopId = LuckCache.CacheInstance.StringGet(string.Format("ScanCodeMemShopID:{0}:{1}", _WorkContext.CompCode, openid));
                            
                            // For one hard-coded tenant code, the card number, scanned shop,
                            // openid and tenant are logged before the shop is chosen.
                            if (_WorkContext.CompCode == "bbt2021") {

                                LoggerHelper.Info("门店扫码注册：" + string.Format("卡号={0}，门店={1}，openid={2}，企业={3}", model.CardID, wxRegisterKeyRedis_ScanCodeMemShopId, openid, _WorkContext.CompCode));

                            
                            }


                            if (!string.IsNullOrEmpty(wxRegisterKeyRedis_ScanCodeMemShopId))
                            {
                                model.ShopID = wxRegisterKeyRedis_ScanCodeMemShopId;
                            }
                            else 
                            {
                                string wxCardPackageShopId = new WxCardService(_WorkContext).GetModelByRedis().MemShop;//微信会员卡自定义跳转门店
                                // A card-package shop is used only if it has a supervising staff
                                // account. Otherwise the main shop is used.
                                if (!string.IsNullOrWhiteSpace(wxCardPackageShopId))
                                {
                                    // The shop's supervising staff account decides whether the
                                    // card-package shop may be used.
                                    Luck.Garvetra.Domain.Entities.Master masterEntity = new MasterService(_WorkContext).GetShopSupperMaster(wxCardPackageShopId);
                                     if (masterEntity != null && !string.IsNullOrWhiteSpace(masterEntity.Id))
                                    {
                                        model.ShopID = wxCardPackageShopId;
                                    }
                                    else
                                    {
                                        model.ShopID = _WorkContext.MShopID;
                                    }
                                }
                                else 
                                {
                                    model.ShopID = _WorkContext.MShopID;
                                }
                            }
                            var RefererRedisKey_MemId = LuckCache.CacheInstance.StringGet(string.Format("RefererMemID:{0}:{1}", _WorkContext.CompCode, openid));
                            if (!string.IsNullOrEmpty(RefererRedisKey_MemId))
                            {
                                var memCardEntity = new MemCardService(_WorkContext).GetByID(RefererRedisKey_MemId);
                                if (memCardEntity != null)
                                {
                                    // The referrer is stored as the loaded member's ID, not as the
                                    // raw cache value as in ActivateMemCard.
                                    model.Referer = memCardEntity.Id;
                                    model.ShopID = memCardEntity.ShopID;
                                }
                            }

                            #region 通过redis缓存判断是否可通过会员感知模式员工进行注册 兼容会员拒绝授权
                            string wxRegisterKeyRedis_MasterId = LuckCache.CacheInstance.StringGet(string.Format("WxRegisterToMasterID:{0}:{1}", _WorkContext.CompCode, openid));
                            if (!string.IsNullOrEmpty(wxRegisterKeyRedis_MasterId))
                            {
                                var masterEntity = new MasterService(_WorkContext).GetContailDeleteByID(wxRegisterKeyRedis_MasterId);
                                if (masterEntity != null)
                                {
                                    _WorkContext.UID = masterEntity.Id;
                                    _WorkContext.RoleID = masterEntity.RoleId;
                                    _WorkContext.ShopID = masterEntity.ShopID;
                                    Luck.Common.Core.OnlineUser olu = new Luck.Common.Core.OnlineUser
                                    {
                                        UID = masterEntity.Id,
                                        CompID = ci.ID,
                                        GuidSession = Guid.NewGuid().ToString("N"),
                                        CreateTime = DateTime.Now
                                    };
                                    _WorkContext.User = olu;
                                    model.ShopID = _WorkContext.ShopID;
                                    model.CreateUid = _WorkContext.UID;
                                }
                            }
                            #endregion

                            MemCardService memCardService = new MemCardService(_WorkContext);
                            // The save result decides the branch below. Status 1 goes on to the
                            // point sync, and anything else returns a fixed failure message.
                            toResult = memCardService.SaveMemCardInfo(model);
                        }
                        else
                        {
                            memCard.WeChatCode = userCardCode;
                            memCard.Mobile = Mobile;
                            var model = new Luck.Garvetra.DTO.WeChat.ActivateMemCardDto()
                            {
                                MemInfo = memCard,
                                AppID = _WorkContext.AuthorizerAppID,
                                OpenID = openid
                            };
                            // As in ActivateMemCard, the rebind result is not checked.
                            new WxMemberService(_WorkContext).ActivateMemCard(model);
                            toResult = new ToResultJson(1, "000000");
                        }
                        if (toResult.status == 1)
                        {
                            // Errors during the point sync are caught and reported with a prefixed
                            // message, whereas ActivateMemCard lets them propagate.
                            try
                            {
                                
                                //更新会员积分
                                wxMemInfo = new WxMemberService(_WorkContext).FindWxMemCardInfo(openid, _WorkContext.AuthorizerAppID);
                                if (wxMemInfo != null)
                                {
                                    memCard = new MemCardService(_WorkContext).GetByID(wxMemInfo.Id);
                                    if (memCard != null)
                                    {
                                        Luck.Garvetra.Domain.Entities.MemberAccount memAccount = new MemberAccountService(_WorkContext).GetByMemID(memCard.Id);
                                        MemberLevelDto mlInfo = new MemberLevelService(_WorkContext).GetByID(memCard.LevelID);
                                        StringBuilder json = new StringBuilder();
                                        json.Append("{");
                                        json.AppendFormat("\"code\": \"{0}\",", userCardCode);
                                        json.AppendFormat("\"card_id\": \"{0}\",", cardId);
                                        // As in ActivateMemCard, the whole current point balance
                                        // is sent as both bonus and add_bonus.
                                        json.AppendFormat("\"bonus\": {0},", Convert.ToInt32(memAccount.Point));
                                        json.AppendFormat("\"add_bonus\": {0},", Convert.ToInt32(memAccount.Point));
                                        json.AppendFormat("\"record_bonus\": \"{0}\",", "同步线下积分");
                                        var cInfo = new WxCardPackageService(_WorkContext).GetWeChatCardInfo();
                                        if (cInfo != null)
                                        {
                                            string custom_field1 = cInfo.custom_field1;
                                            string custom_field2 = cInfo.custom_field2;
                                            if (custom_field1 == "4")
                                            {
                                                json.AppendFormat("\"custom_field_value1\": \"{0}\",", mlInfo.LevelName);
                                                json.AppendFormat("\"custom_field_value2\": \"\",", mlInfo.LevelName);
                                            }
                                            if (custom_field2 == "4")
                                            {
                                                json.AppendFormat("\"custom_field_value1\": \"\",");
                                                json.AppendFormat("\"custom_field_value2\": \"{0}\",", mlInfo.LevelName);
                                            }
                                        }

                                        json.Append("\"notify_optional\": {");
                                        json.Append("\"is_notify_bonus\": true,");
                                        json.Append("\"is_notify_balance\": true,");
                                        json.Append("\"is_notify_custom_field1\": false");
                                        json.Append("}");
                                        json.Append("}");

                                        // The sync result decides the final status. A platform
                                        // error returns its errmsg with status 0.
                                        result = WxApiHelper.WxUpdateUser(compInfo.ID, json.ToString(), WebHelper.GetHostPort());
                                        if (result.errcode == 0)
                                        {
                                            toResult.status = 1;
                                            toResult.msg = "成功激活会员";
                                            return toResult;
                                        }
                                        else
                                        {
                                            toResult.status = 0;
                                            toResult.msg = result.errmsg;
                                            return toResult;
                                        }
                                    }
                                }

                                // Reached when the member cannot be reloaded after a successful
                                // save. The result keeps the save's status.
                                return toResult;

                            }
                            catch (Exception ex)
                            {
                                toResult.status = 0;
                                toResult.msg = "同步会员信息至卡包失败:" + ex.Message;
                                // The exception message is appended to the fixed prefix, so the
                                // caller sees the cause.
                                return toResult;
                            }
                        }
                        else
                        {
                            // A failed save returns this fixed message, and the message from
                            // SaveMemCardInfo is dropped.
                            toResult.status = 0;
                            toResult.msg = "激活会员失败";
                            return toResult;
                        }
                    }
                    else
                    {
                        // The card is already activated on the platform here, but the profile pull
                        // failed, so no member record is written.
                        toResult.status = 0;
                        toResult.msg = result2.errmsg;
                        return toResult;
                    }
                }
                else
                {
                    // Activation failed after the code was decrypted, and the platform's errmsg is
                    // returned.
                    toResult.status = 0;
                    toResult.msg = result.errmsg;
                    return toResult;
                }
            }
            else
            {
                // A failed decrypt stops before any platform activation, and its errmsg is
                // returned.
                toResult.status = 0;
                toResult.msg = result.errmsg;
                return toResult;
            }
        }

        /// <summary>删除微信注册缓存
        /// 
        /// </summary>
        /// <param name="compcode"></param>
        /// <param name="openId"></param>
        public void DeleteWxRegisterCache(string compcode, string openId)
        {
            // Each of the four keys is checked and deleted on its own. The first cache error stops
            // the rest and is logged, not rethrown.
            try
            {
                // Keys take the form "Prefix:compcode:openid". Tenant "c1" and openid "o1" give
                // "RefererMemID:c1:o1".
                if (LuckCache.CacheInstance.StringExist(string.Format("RefererMemID:{0}:{1}", compcode, openId)))
                {
                    LuckCache.CacheInstance.StringDelete(string.Format("RefererMemID:{0}:{1}", compcode, openId));
                }
                // The scan shop key is the one both activation paths read first when choosing the
                // member's shop.
                if (LuckCache.CacheInstance.StringExist(string.Format("ScanCodeMemShopID:{0}:{1}", compcode, openId)))
                {
                    LuckCache.CacheInstance.StringDelete(string.Format("ScanCodeMemShopID:{0}:{1}", compcode, openId));
                }
                // The default level key is read before a new member is created. Once it is
                // removed, the next registration resolves the level from an empty key.
                if (LuckCache.CacheInstance.StringExist(string.Format("OnlineDefaultMemLevelID:{0}:{1}", compcode, openId)))
                {
                    LuckCache.CacheInstance.StringDelete(string.Format("OnlineDefaultMemLevelID:{0}:{1}", compcode, openId));
                }
                // The staff key attributes a registration to a staff member. Removing it ends that
                // attribution for this openid.
                if (LuckCache.CacheInstance.StringExist(string.Format("WxRegisterToMasterID:{0}:{1}", compcode, openId)))
                {
                    LuckCache.CacheInstance.StringDelete(string.Format("WxRegisterToMasterID:{0}:{1}", compcode, openId));
                }
            }
            catch (Exception ex)
            {
                // The error is logged with its exception and swallowed, so the caller's result is
                // not affected.
                LoggerHelper.Error("删除用于注册会员的缓存异常" + ex.Message, ex);
            }
        }
        #endregion
    }
}
