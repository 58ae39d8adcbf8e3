/*
 * Handles WeChat third-party platform authorization for companies: it looks up platform
 * configuration by request host, obtains and stores the platform's component access token and
 * pre-authorization code, keeps each authorized account's access token and its jsapi and card
 * tickets current, and builds the signed payloads that share and card calls need. Platform-level
 * values live in tbl_v8_wx_open_authorizer, keyed by InfoType and AppID, and per-company values
 * live in tbl_v8_wx_authorizer, keyed by InfoType and CompID; every write sets AddTime to the
 * expiry instant, now plus expires_in. GetAuthorizerAccessToken refreshes through SetAuthorizer
 * when the stored token is within five minutes of expiry, and the share and card builders refresh
 * tickets through Getjsapi_ticket within ten minutes. The file also stores company WeChat links,
 * jump and prepayment logs, and returns mini-program codes as base64 images.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// Every member is static, so the two helper fields below are shared by all callers in the
    /// process.
    /// </summary>
    public class WxCommService
    {
        /// <summary>
        /// Read-side helper used for every SELECT in this class.
        /// </summary>
        private static ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        /// <summary>
        /// Write-side helper used for inserts and column updates; it points at a different
        /// connection string from the read helper.
        /// </summary>
        private static ServerDapperHelper _ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);

        #region 公众号授权
        /// <summary>
        /// 获取微信平台配置
        /// </summary>
        /// <returns></returns>
        private static List<WxOpenConfig> GetWxOpenConfigCacheList()
        {
            // Only forwards to GetWxOpenConfigList, so each lookup below re-runs the full
            // configuration query.
            return GetWxOpenConfigList();
        }

        /// <summary>
        /// 查询微信平台配置列表
        /// </summary>
        /// <returns></returns>
        private static List<WxOpenConfig> GetWxOpenConfigList()
        {
            // Loads every platform configuration row; callers filter the list in memory by tag or
            // by URL.
            string sql = "select * from tbl_v8_wx_open_platform_config_official";
            return _ServerDapperHelper.Instance.Get<WxOpenConfig>(sql);
        }

        /// <summary>
        /// 获取信息
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static WxOpenConfig GetWxOpenConfig(string tag = "fendelix")
        {
            // With no tag given, the configuration tagged "fendelix" is returned. The result is
            // null if no row has that tag.
            return GetWxOpenConfigCacheList().Where(p => p.AgentTag == tag).FirstOrDefault();
        }

        /// <summary>
        /// 获取微信系统配置
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static WxOpenConfig GetWxOpenConfigByUrl(string url)
        {
            // Any URL containing localhost is swapped for one fixed host value before matching, so
            // local runs resolve to the configuration row that holds that host.
            if (url.Contains("localhost"))
            {
                url = "v8mp.example";

            }
            // A row matches when any one of its four URL columns equals the value exactly; the
            // first match wins, and null means no row matched.
            return GetWxOpenConfigCacheList().Where(p => p.PCUrl == url || p.MPUrl == url || p.APIUrl == url || p.POSUrl == url).FirstOrDefault();
        }

        /// <summary>
        /// 获取平台服务器的AccessToken
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="appSecret"></param>
        /// <param name="ticket"></param>
        /// <returns></returns>
        public static string GetComponentAccessToken(string appid, string appSecret, string ticket)
        {
            string ComponentAccessToken = string.Empty;

            //优先从数据库里获取
            WxOpenAuthorize model = GetInfo("component_access_token");
            // The stored row wins whenever its text is non-empty; its AddTime is not checked here,
            // and a fresh token is requested only when the row is missing or blank. GetInfo
            // resolves the row through the current request host, so the appid argument does not
            // choose which stored row is read.
            if (model != null)
            {
                ComponentAccessToken = model.AuthorizeInfo;
                //1、从数据库里获取不到
                if (string.IsNullOrEmpty(ComponentAccessToken))
                {
                    // A blank stored value is refreshed; ReInitComponentAccessToken then updates
                    // that same row rather than adding one.
                    ComponentAccessToken = ReInitComponentAccessToken(appid, appSecret, ticket);
                }
            }
            else
            {
                //2、数据库里不存在
                ComponentAccessToken = ReInitComponentAccessToken(appid, appSecret, ticket);
            }
            return ComponentAccessToken;
        }

        /// <summary>
        /// 获取平台服务器的AccessToken
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="appSecret"></param>
        /// <param name="ticket"></param>
        /// <returns></returns>
        public static string ReInitComponentAccessToken(string appid, string appSecret, string ticket)
        {
            string ComponentAccessToken = string.Empty;
            // Without a verify ticket no request is made, an empty string comes back and any
            // stored row is left unchanged.
            if (!string.IsNullOrEmpty(ticket))
            {
                //重新获取
                string queryAccessTokenUri = "https://api.weixin.qq.com/cgi-bin/component/api_component_token";
                var data = new
                {
                    component_appid = appid,
                    component_appsecret = appSecret,
                    component_verify_ticket = ticket
                };
                string postData = JsonConvert.SerializeObject(data);
                // Posts the platform appid, secret and verify ticket as JSON; when the status is
                // not OK, the body is empty or the reply has no component_access_token, the result
                // stays empty and nothing is stored.
                HttpWebResponse response = HttpWebResponseUtility.CreatePostHttpResponseByJson(queryAccessTokenUri, postData, null, null, Encoding.UTF8, null);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseData = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    if (!string.IsNullOrEmpty(responseData))
                    {
                        // An error reply deserializes with no component_access_token and falls
                        // through to the empty result.
                        var result = JsonConvert.DeserializeObject<ComponentAccessTokenDto>(responseData);
                        if (result != null && !string.IsNullOrEmpty(result.component_access_token))
                        {
                            ComponentAccessToken = result.component_access_token;
                            double minutes = double.Parse(result.expires_in) / 60; //转换成分

                            // Upsert by InfoType: an existing component_access_token row for the
                            // host's AppID gets the new value, otherwise a row is added. AddTime
                            // is the expiry instant, so expires_in "7200" stores now plus two
                            // hours; a non-numeric expires_in makes double.Parse throw.
                            WxOpenAuthorize authorize = GetInfo("component_access_token");
                            if (authorize != null)
                            {
                                authorize.AuthorizeInfo = ComponentAccessToken;
                                authorize.ExpirexIn = result.expires_in;
                                authorize.AddTime = DateTimeExtension.ToLongValue(DateTime.Now.AddSeconds(double.Parse(result.expires_in)));
                                WxOpenAuthorizeUpdate(authorize);
                            }
                            else
                            {
                                // The added row receives AppID and AppSecret inside
                                // WxOpenAuthorizeAdd, which resolves them from the current host.
                                WxOpenAuthorizeAdd(new WxOpenAuthorize()
                                {
                                    AuthorizeInfo = ComponentAccessToken,
                                    InfoType = "component_access_token",
                                    ExpirexIn = result.expires_in,
                                    AddTime = DateTimeExtension.ToLongValue(DateTime.Now.AddSeconds(double.Parse(result.expires_in)))
                                });
                            }
                        }
                    }
                }

            }
            // Callers get an empty string whenever any step failed, never an error message.
            return ComponentAccessToken;
        }


        /// <summary>
        /// 获取预授权码
        /// </summary>
        public static string Getpre_auth_code(string appid, string appSecret, string ticket)
        {
            string pre_auth_code = string.Empty;
            // Obtains a component token first, stored or freshly requested; if that comes back
            // empty the URL still carries an empty token parameter.
            string ComponentAccessToken = GetComponentAccessToken(appid, appSecret, ticket);
            string precodeUri = string.Format("https://api.weixin.qq.com/cgi-bin/component/api_create_preauthcode?component_access_token={0}", ComponentAccessToken);
            var data = new
            {
                component_appid = appid
            };
            string postData = JsonConvert.SerializeObject(data);
            // On success the code is stored under InfoType pre_auth_code with the same upsert and
            // expiry rule as the component token; the returned string is empty whenever the reply
            // lacks pre_auth_code.
            HttpWebResponse response = HttpWebResponseUtility.CreatePostHttpResponseByJson(precodeUri, postData, null, null, Encoding.UTF8, null);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var responseData = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                if (!string.IsNullOrEmpty(responseData))
                {
                    var result = JsonConvert.DeserializeObject<PreAuthCodeDto>(responseData);
                    if (result != null && !string.IsNullOrEmpty(result.pre_auth_code))
                    {
                        pre_auth_code = result.pre_auth_code;
                        //1、保存Pre_auth_code信息
                        WxOpenAuthorize authorize = GetInfo("pre_auth_code");
                        if (authorize != null)
                        {
                            authorize.AuthorizeInfo = pre_auth_code;
                            authorize.ExpirexIn = result.expires_in;
                            authorize.AddTime = DateTimeExtension.ToLongValue(DateTime.Now.AddSeconds(double.Parse(result.expires_in)));
                            WxOpenAuthorizeUpdate(authorize);
                        }
                        else
                        {
                            WxOpenAuthorizeAdd(new WxOpenAuthorize()
                            {
                                AuthorizeInfo = pre_auth_code,
                                InfoType = "pre_auth_code",
                                ExpirexIn = result.expires_in,
                                AddTime = DateTimeExtension.ToLongValue(DateTime.Now.AddSeconds(double.Parse(result.expires_in)))
                            });
                        }
                    }
                }
            }
            return pre_auth_code;
        }

        /// <summary>
        /// 获取授权公众号AccessToken
        /// </summary>
        /// <param name="compInfo"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetAuthorizerAccessToken(CompInfo compInfo, string url = "")
        {
            // For admin-authorized companies the value CompService returns for this ID is
            // converted to an int and the company with that ID replaces compInfo, so tokens are
            // then read under that company's CompID; Convert.ToInt32 throws if the value is not
            // numeric.
            string originalAppId = new CompService().GetMemjiujiuCompID(compInfo.ID);

            if (compInfo.AuthType == (int)MeltaraCompAuthType.AdminAuthorized)
            {
                compInfo = new CompService().GetCompInfoByID(Convert.ToInt32(originalAppId));
            }

            // With no URL the current request host is used; it selects the platform configuration
            // and the verify-ticket row below.
            if (string.IsNullOrEmpty(url))
            {
                url =  WebHelper.GetHostPort();
            }

            // Its AppID and AppSecret are used only when a refresh is needed.
            WxOpenConfig wxOpenConfig = GetWxOpenConfigByUrl(url);//平台号appid配置
            string aceessToken = string.Empty;

            // Only an existing authorizer_access_token row with a positive AddTime yields a token;
            // otherwise an empty string is returned without contacting WeChat.
            WxAuthorize authorizer = GetInfoByComp("authorizer_access_token", compInfo.ID);
            //获取授权accesstoken
            if (authorizer != null && authorizer.AddTime > 0)
            {
                // Both instants become TimeSpans from their tick counts, so subtracting them gives
                // the time left before expiry.
                TimeSpan AddTime = new TimeSpan(StringExtension.ToDateTimeByLong(authorizer.AddTime).Ticks);
                TimeSpan NowTime = new TimeSpan(DateTime.Now.Ticks);
                // divTime is stored expiry minus now. Example: expiry 10:00 and now 09:57 gives 3
                // minutes, so a refresh is attempted; now 09:50 gives 10 minutes and the stored
                // token is returned. An already expired token gives a negative value and is
                // refreshed too.
                TimeSpan divTime = AddTime.Subtract(NowTime);
                // When no configuration matches the URL the else branch runs, so the stored token
                // is returned even if it is near or past expiry.
                if (divTime.TotalMinutes <= 5 && wxOpenConfig != null)
                {
                    //重新获取accesstoken
                    WxOpenAuthorize AuthorizeInfo = GetInfo("component_verify_ticket", url);

                    if (AuthorizeInfo != null)
                    {
                        WxAuthorize authorization = GetInfoByComp("authorization", compInfo.ID); ;
                        // SetAuthorizer writes the new token into aceessToken through ref and
                        // updates the stored rows; if it cannot refresh, aceessToken keeps its
                        // empty value, or receives the raw reply text on an errcode response.
                        SetAuthorizer(wxOpenConfig.AppID, wxOpenConfig.AppSecret, AuthorizeInfo.AuthorizeInfo,
                            authorization, ref aceessToken, url);
                    }
                }
                else
                {
                    // Outside the five-minute window the stored token is returned with no request.
                    aceessToken = authorizer.AuthorizeInfo;
                }
            }

            // Empty when no stored token exists, the verify ticket is missing or the authorization
            // row is empty.
            return aceessToken;
        }

        /// <summary>
        /// 设置公众号授权信息
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="appSecret"></param>
        /// <param name="ticket"></param>
        /// <param name="AuthorizerInfo"></param>
        /// <param name="authorizer_access_token"></param>
        /// <param name="currurl"></param>
        public static void SetAuthorizer(string appid, string appSecret, string ticket, WxAuthorize AuthorizerInfo, ref string authorizer_access_token, string currurl)
        {
            // Does nothing unless the company's authorization row exists and holds JSON; the ref
            // value is then left as passed.
            if (AuthorizerInfo != null && !string.IsNullOrEmpty(AuthorizerInfo.AuthorizeInfo))
            {
                string ComponentAccessToken = GetComponentAccessToken(appid, appSecret, ticket);

                string authAccountUri = string.Format("https://api.weixin.qq.com/cgi-bin/component/api_authorizer_token?component_access_token={0}", ComponentAccessToken);

                // The stored authorization JSON supplies the authorizer appid and refresh token
                // for the refresh call.
                QueryAuthDto accountInfo = JsonConvert.DeserializeObject<QueryAuthDto>(AuthorizerInfo.AuthorizeInfo);

                var data = new
                {
                    component_appid = appid,
                    authorizer_appid = accountInfo.authorization_info.authorizer_appid,
                    authorizer_refresh_token = accountInfo.authorization_info.authorizer_refresh_token
                };
                // Posts the platform appid with the authorizer's appid and refresh token,
                // authenticated by the component token in the query string.
                HttpWebResponse response = HttpWebResponseUtility.CreatePostHttpResponseByJson(authAccountUri, JsonConvert.SerializeObject(data), null, null, Encoding.UTF8, null);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseData = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();

                    JObject jsonObject = (JObject)JsonConvert.DeserializeObject(responseData);

                    //授权成功
                    if (jsonObject != null && jsonObject.GetValue("errcode") == null)
                    {
                        // Rebuilds the authorization JSON with the new access token, refresh token
                        // and expires_in while keeping the stored appid and func_info, so the next
                        // refresh uses the newest refresh token.
                        QueryAuthDto result = new QueryAuthDto();
                        AuthorizationInfo authorization_info = new AuthorizationInfo();
                        authorization_info.authorizer_appid = accountInfo.authorization_info.authorizer_appid;
                        // These casts expect the three fields to be present whenever the reply has
                        // no errcode.
                        authorization_info.authorizer_access_token = ((JValue)jsonObject["authorizer_access_token"]).Value.ToString();
                        authorization_info.authorizer_refresh_token = ((JValue)jsonObject["authorizer_refresh_token"]).Value.ToString();
                        authorization_info.expires_in = ((JValue)jsonObject["expires_in"]).Value.ToString();
                        authorization_info.func_info = accountInfo.authorization_info.func_info;
                        result.authorization_info = authorization_info;
                        //设置最新accesstoken
                        authorizer_access_token = ((JValue)jsonObject["authorizer_access_token"]).Value.ToString();
                        AuthorizerInfo.AuthorizeInfo = JsonConvert.SerializeObject(result);
                        AuthorizerInfo.ExpirexIn = authorization_info.expires_in;
                        AuthorizerInfo.AddTime = DateTimeExtension.ToLongValue(DateTime.Now.AddSeconds(double.Parse(authorization_info.expires_in)));	//到期时间
                        // Updates the authorization row first, then mirrors the access token into
                        // the company's authorizer_access_token row.
                        UpdateAuthorizeInfo(AuthorizerInfo);

                        // This is the row GetAuthorizerAccessToken reads, so the next call returns
                        // the new token without another refresh; the row is only updated when it
                        // already exists, never inserted here.
                        WxAuthorize jssdk = GetInfoByComp("authorizer_access_token", AuthorizerInfo.CompID);
                        if (jssdk != null)
                        {
                            jssdk.AuthorizeInfo = authorization_info.authorizer_access_token;
                            jssdk.ExpirexIn = authorization_info.expires_in;
                            jssdk.AddTime = DateTimeExtension.ToLongValue(DateTime.Now.AddSeconds(double.Parse(authorization_info.expires_in)));	//到期时间
                            UpdateAuthorizeInfo(jssdk);
                        }
                    }
                    else
                    {
                        // On an errcode reply the whole response text is handed back through the
                        // ref value and no row is changed.
                        authorizer_access_token = responseData;
                    }

                }
            }
        }

        /// <summary>
        /// 获取公众号接口票据
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="compID"></param>
        /// <param name="type">类型，jsapi表示公众号ticket，wx_card表示卡券ticket</param>
        /// <returns></returns>
        public static string Getjsapi_ticket(string accessToken, int compID, string type)
        {
            // Maps the API type to the InfoType key used in tbl_v8_wx_authorizer: jsapi is stored
            // as jsapiticket and wx_card as wx_card; any other type leaves the key empty.
            string ticketType = string.Empty;

            if (type == "jsapi")
            {
                ticketType = "jsapiticket";
            }
            else if (type == "wx_card")
            {
                ticketType = "wx_card";
            }
            string jsapiticket = string.Empty;

            // The raw type, not the mapped key, goes into the query string.
            string postUrl = "https://api.weixin.qq.com/cgi-bin/ticket/getticket?access_token=" + accessToken + "&type=" + type;

            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(postUrl);
            httpRequest.Method = "GET";
            httpRequest.ContentType = "application/x-www-form-urlencoded";
            // A plain GET; the whole body is read before the reader is closed.
            HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
            StreamReader sr = new StreamReader(httpResponse.GetResponseStream(), Encoding.GetEncoding("utf-8"));
            string responseData = sr.ReadToEnd();
            sr.Close();
            //获取jsapiticket
            if (responseData.Contains("ticket"))
            {
                JSAPITicketDto result = JsonConvert.DeserializeObject<JSAPITicketDto>(responseData);

                if (result.errmsg == "ok")
                {
                    jsapiticket = result.ticket;

                    //更新到授权表
                    WxAuthorize authorizer = GetInfoByComp(ticketType, compID);

                    if (authorizer != null)
                    {
                        authorizer.AuthorizeInfo = jsapiticket;
                        authorizer.ExpirexIn = result.expires_in.ToString();
                        authorizer.AddTime = DateTimeExtension.ToLongValue(DateTime.Now.AddSeconds(double.Parse(result.expires_in.ToString())));
                        UpdateAuthorizeInfo(authorizer);
                    }
                    else
                    {
                        WxAuthorize authorizeInfo = new WxAuthorize
                        {
                            AuthorizeInfo = jsapiticket,
                            InfoType = ticketType,
                            ExpirexIn = result.expires_in.ToString(),
                            AddTime = DateTimeExtension.ToLongValue(DateTime.Now.AddSeconds(double.Parse(result.expires_in.ToString())))
                        };

                        // CompID is set on the new row so GetInfoByComp finds it on the next call.
                        authorizeInfo.CompID = compID;
                        AuthorizeInfoAdd(authorizeInfo);
                    }
                }
            }

            // Empty on any failure; GetShareModel and GetAddCardModel then sign with an empty
            // ticket.
            return jsapiticket;
        }

        /// <summary>
        /// Builds count characters, each drawn at random from the 62 letters and digits below; a
        /// count of 0 gives an empty string.
        /// </summary>
        public static string CreateNonceStr(int count)
        {
            Random rand = new Random();
            string str = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            string _re = "";
            for (int i = 0; i < count; i++)
            {
                _re = _re + str[rand.Next(str.Length)];
            }
            return _re;
        }


        /// <summary>
        /// Returns whole seconds as a string: the current UTC tick count minus a fixed tick offset,
        /// divided by 10,000,000 ticks per second, with integer division dropping the fraction.
        /// </summary>
        public static string CreateTimestamp(DateTime dt)
        {
            DateTime begTime = DateTime.Now;
            begTime = begTime.ToUniversalTime();
            return ((begTime.Ticks - 621355968000000000) / 10000000).ToString();
        }


        /// <summary>
        /// 给公众号分享用到的
        /// </summary>
        /// <param name="CompID"></param>
        /// <param name="compAppid"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static ShareModelDto GetShareModel(string appid, string appSecret, int CompID, string compAppid, string url)
        {
            // Builds the JS-SDK page config: the company's appid, a timestamp, a 16-character
            // nonce and a signature over them.
            ShareModelDto model = new ShareModelDto();
            model.appid = compAppid;
            model.timestamp = CreateTimestamp(DateTime.Now);
            model.nonceStr = CreateNonceStr(16);

            CompInfo compInfo = new CompService().GetCompInfoByID(CompID);
            // The company's authorizer token is fetched first because a ticket refresh needs it.
            string authorizer_access_token = GetAuthorizerAccessToken(compInfo);
            string jsapi_ticket = string.Empty;

            // jsapiticket is the key Getjsapi_ticket writes for type jsapi, so this is the row it
            // refreshes.
            WxAuthorize ticketMode = GetInfoByComp("jsapiticket", CompID);

            // With no stored row a new ticket is requested; with a positive AddTime the stored
            // ticket is reused unless it expires within ten minutes; a row with AddTime of zero or
            // less leaves the ticket empty, and the signature is then computed over an empty
            // ticket.
            if (ticketMode == null)
            {
                jsapi_ticket = Getjsapi_ticket(authorizer_access_token, CompID, "jsapi");
            }
            else if (ticketMode.AddTime > 0)
            {
                TimeSpan AddTime = new TimeSpan(StringExtension.ToDateTimeByLong(ticketMode.AddTime).Ticks);
                TimeSpan NowTime = new TimeSpan(DateTime.Now.Ticks);
                TimeSpan divTime = AddTime.Subtract(NowTime);
                if (divTime.TotalMinutes <= 10)
                {
                    jsapi_ticket = Getjsapi_ticket(authorizer_access_token, CompID, "jsapi");
                }
                else
                {
                    jsapi_ticket = ticketMode.AuthorizeInfo;
                }
            }

            // Fields are joined in this fixed order, jsapi_ticket, noncestr, timestamp, url, and
            // the SHA-1 hex is lower-cased; the url is used exactly as passed, so any change to it
            // changes the signature.
            string signature1 = "jsapi_ticket=" + jsapi_ticket + "&noncestr=" + model.nonceStr + "&timestamp=" + model.timestamp + "&url=" + url;
            string strSignarge1 = SecureHelper.Sha1(signature1).ToLower();
            model.signature = strSignarge1;
            return model;
        }

        /// <summary>
        /// 微信平台获取图片
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="appid"></param>
        /// <param name="appSecret"></param>
        /// <param name="CompID"></param>
        /// <returns></returns>
        public static string GetImageUrlByWeChat(string serverId, string appid, string appSecret, int CompID)
        {
            string imageUrl = string.Empty;
            CompInfo compInfo = new CompService().GetCompInfoByID(CompID);
            string authorizer_access_token = GetAuthorizerAccessToken(compInfo);
            // An empty authorizer token skips the download and returns an empty string.
            if (!string.IsNullOrEmpty(authorizer_access_token))
            {
                // Fetches the media by serverId with the company's token; the body is decoded as
                // an image, so a non-image reply makes Image.FromStream throw.
                HttpWebRequest objWebRequest = (HttpWebRequest)WebRequest.Create("http://file.api.weixin.qq.com/cgi-bin/media/get?access_token=" + authorizer_access_token + "&media_id=" + serverId);
                objWebRequest.Method = "GET";
                using (var response = objWebRequest.GetResponse())                //获取内容  
                {
                    try
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            // The image is turned back into bytes, base64-encoded and stored under
                            // folder type 2 and the company's ID with the name temp.png; the
                            // returned URL comes from the storage layer.
                            Image image = Image.FromStream(stream);
                            //保存到云存储

                            imageUrl = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl(2, CompID, "temp.png", Convert.ToBase64String(CommonUtil.ImageToBytes(image)));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            return imageUrl;
        }

        /// <summary>
        /// 获取微信信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns></returns>
        public static WxOpenAuthorize GetInfo(string type, string url = "")
        {
            // A blank URL falls back to the current request host; the host picks the configuration
            // whose AppID scopes the lookup, and no matching configuration returns null.
            if (string.IsNullOrWhiteSpace(url))
            {
                url = WebHelper.GetHostPort();
            }
            WxOpenConfig wxConfig = GetWxOpenConfigByUrl(url);
            if (wxConfig == null)
            {
                return null;
            }
            string sql = "SELECT * FROM tbl_v8_wx_open_authorizer where InfoType=@InfoType and AppID=@AppID";

            return _ServerDapperHelper.Instance.Single<WxOpenAuthorize>(sql, new
            {
                InfoType = type,
                AppID = wxConfig.AppID
            });
        }

        /// <summary>
        /// Same lookup as GetInfo but with the AppID given directly, so no request host is
        /// involved.
        /// </summary>
        public static WxOpenAuthorize GetWxOpenAuthorizeInfo(string type, string appId)
        {
            string sql = "SELECT * FROM tbl_v8_wx_open_authorizer where InfoType=@InfoType and AppID=@AppID";
            return _ServerDapperHelper.Instance.Single<WxOpenAuthorize>(sql, new
            {
                InfoType = type,
                AppID = appId
            });
        }


        /// <summary>
        /// 添加信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson WxOpenAuthorizeAdd(WxOpenAuthorize model)
        {
            ToResultJson result = new ToResultJson();
            // AppID and AppSecret always come from the configuration matching the current request
            // host, not from the model, so such a configuration must exist.
            WxOpenConfig wxConfig = GetWxOpenConfigByUrl(WebHelper.GetHostPort());
            model.AppID = wxConfig.AppID;
            model.AppSecret = wxConfig.AppSecret;
            int add = _ServerWriteDapperHelper.Instance.Add(model, "tbl_v8_wx_open_authorizer", "id");
            // status is 1 when Add returns a positive value and 0 otherwise; the other add and
            // update methods here follow the same convention.
            result.status = add > 0 ? 1 : 0;
            return result;
        }


        /// <summary>
        /// 更新信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson WxOpenAuthorizeUpdate(WxOpenAuthorize model)
        {
            ToResultJson result = new ToResultJson();
            // Only AuthorizeInfo, ExpirexIn and AddTime are written, for the row whose Id matches;
            // InfoType and AppID stay as stored.
            int add2 = _ServerWriteDapperHelper.Instance.Update(model, "tbl_v8_wx_open_authorizer", "Id=" + model.Id, new string[] { "AuthorizeInfo", "ExpirexIn", "AddTime" });
            result.status = add2 > 0 ? 1 : 0;
            return result;
        }

        /// <summary>
        /// 获取微信信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns></returns>
        public static WxAuthorize GetInfoByComp(string type, int compId)
        {
            // Per-company values are keyed by InfoType and CompID only, independent of the request
            // host.
            string sql = "SELECT * FROM tbl_v8_wx_authorizer where InfoType=@InfoType and CompID=@CompID";

            return _ServerDapperHelper.Instance.Single<WxAuthorize>(sql, new
            {
                InfoType = type,
                CompID = compId
            });
        }

        /// <summary>
        /// 添加信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson AuthorizeInfoAdd(WxAuthorize model)
        {
            ToResultJson result = new ToResultJson();

            int addId = _ServerWriteDapperHelper.Instance.Add(model, "tbl_v8_wx_authorizer", "id");
            result.status = addId > 0 ? 1 : 0;
            return result;
        }

        /// <summary>
        /// 更新信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson UpdateAuthorizeInfo(WxAuthorize model)
        {
            ToResultJson result = new ToResultJson();
            // As with the platform table, only the value, expires_in and expiry columns are
            // rewritten.
            int UpdateId = _ServerWriteDapperHelper.Instance.Update(model, "tbl_v8_wx_authorizer", "Id=" + model.Id, new string[] { "AuthorizeInfo", "ExpirexIn", "AddTime" });
            result.status = UpdateId > 0 ? 1 : 0;
            return result;
        }

        /// <summary>
        /// 查询对接商家信息
        /// </summary>
        /// <param name="originalAppID">原始AppId</param>
        /// <returns></returns>
        public static CompInfo GetCompInfo(string originalAppID)
        {
            // The LEFT JOIN keeps companies with no active WeChat row, but the outer filter
            // AuthType=0 drops them because their AuthType is null, so only companies with a
            // non-deleted WeChat record of AuthType 0 and this OriginalAppID match. The INNER JOIN
            // also requires a database-server row.
            string sql = @"SELECT * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,
a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,
a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,
a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,a.CompState as EmailState,a.AgentTag,
b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,
c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType,c.PrincipalName,c.Alias,c.AuthType
FROM tbl_complist a INNER JOIN  tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0) o where o.AuthType=0 AND o.OriginalAppID=@OriginalAppID";

            return _ServerDapperHelper.Instance.Single<CompInfo>(sql, new
            {
                OriginalAppID = originalAppID
            });
        }

        public static CompInfo GetCompInfoByAppID(string originalAppID)
        {
            // Same query as GetCompInfo except that it matches AuthorizerAppID; the parameter
            // keeps the name OriginalAppID.
            string sql = @"SELECT * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,
a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,
a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,
a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,a.CompState as EmailState,a.AgentTag,
b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,
c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType,c.PrincipalName,c.Alias,c.AuthType
FROM tbl_complist a INNER JOIN  tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0) o where o.AuthType=0 AND o.AuthorizerAppID=@OriginalAppID";

            return _ServerDapperHelper.Instance.Single<CompInfo>(sql, new
            {
                OriginalAppID = originalAppID
            });
        }
        /// <summary>
        /// 查询对接商家信息
        /// </summary>
        /// <param name="compId"></param>
        /// <returns></returns>
        public static CompInfo GetCompInfoByCompID(string compId)
        {
            string sql = "";
            // No AuthType filter here, so a company without a WeChat row is still returned, with
            // its WeChat columns null.
            sql = @"SELECT * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,
a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,
a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,
a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,a.CompState as EmailState,a.AgentTag,
b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,
c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType,c.PrincipalName,c.Alias,c.AuthType
FROM tbl_complist a INNER JOIN  tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0) o where o.Id=@compId ";

            return _ServerDapperHelper.Instance.Single<CompInfo>(sql, new
            {
                compId = compId
            });
        }

        public static CompInfo IsWeChatByOriginalAppID(string originalAppID, int compId)
        {
            string sql = "";
            // Looks for a company other than compId that already uses this OriginalAppID, with no
            // AuthType filter.
            sql = @"SELECT * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,
a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,
a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,
a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,a.CompState as EmailState,a.AgentTag,
b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,
c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType,c.PrincipalName,c.Alias,c.AuthType
FROM tbl_complist a INNER JOIN  tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0 ) o where o.OriginalAppID=@OriginalAppID and o.Id != @CompID";

            return _ServerDapperHelper.Instance.Single<CompInfo>(sql, new
            {
                OriginalAppID = originalAppID,
                CompId = compId
            });
        }

        /// <summary>
        /// 更新商家微信授权信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson UpdateCompInfoByWeChat(CompWxAuth model)
        {
            ToResultJson result = new ToResultJson();
            // Adds a new tbl_v8_comp_wx_info row rather than updating an existing one.
            int insert = _ServerWriteDapperHelper.Instance.Add(model, "tbl_v8_comp_wx_info", "id");
            result.status = insert > 0 ? 1 : 0;
            return result;
        }

        /// <summary>
        /// 删除授权信息
        /// </summary>
        /// <param name="compID"></param>
        /// <returns></returns>
        public static ToResultJson DeleteCompAuthorizeInfo(int compID)
        {
            ToResultJson result = new ToResultJson();
            // Opens its own write connection so both deletes share one transaction: the company's
            // WeChat info and all its per-company tokens and tickets are removed together or not
            // at all.
            using (MySql.Data.MySqlClient.MySqlConnection openConn = new MySql.Data.MySqlClient.MySqlConnection(DBConnectionStrings.WelrelixManageCenterConnStr))
            {
                openConn.Open();
                var transaction = openConn.BeginTransaction();
                string mySql = string.Empty;
                try
                {
                    mySql = "delete from tbl_v8_comp_wx_info where CompID=@CompID";
                    // The transaction is passed to each Execute so both statements run inside it.
                    Dapper.SqlMapper.Execute(openConn, mySql, new { CompID = compID }, transaction);

                    mySql = "delete from tbl_v8_wx_authorizer where CompID=@CompID";
                    Dapper.SqlMapper.Execute(openConn, mySql, new { CompID = compID }, transaction);

                    transaction.Commit();
                    // status is set to 1 only after the commit succeeds.
                    result.status = 1;
                }
                catch (Exception ex)
                {
                    // Rollback restores both tables, and status is not set to 1 on this path.
                    transaction.Rollback();

                    // The message names the statement that was running when the exception
                    // happened.
                    result.msg = String.Format("删除对接授权信息错误，SQl语句：{0}，异常信息：{1}", mySql, ex.Message);
                }
            }

            return result;
        }


        /// <summary>
        /// 添加微信跳转日志
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson AddWxTemplateJumpLog(WxTemplateJumpLog model)
        {
            ToResultJson result = new ToResultJson();

            // The Id is generated here as a 32-character hex GUID without hyphens.
            model.Id = Guid.NewGuid().ToString("N");
            model.CreateTime = DateTimeExtension.ToLongValue(DateTime.Now);
            // An empty key-column name is passed, unlike the other inserts, since the Id is
            // assigned above.
            var insert = _ServerWriteDapperHelper.Instance.Add(model, "tbl_v8_templatejump_Log", "");
            result.status = insert > 0 ? 1 : 0;

            return result;
        }

        /// <summary>
        /// 添加预支付日志
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson PrePaymentLog(WxPrePaymentLog model)
        {
            ToResultJson result = new ToResultJson();
            int insert = _ServerWriteDapperHelper.Instance.Add(model, "tbl_v8_wxmall_prepayment_log", "id");
            result.status = insert > 0 ? 1 : 0;
            return result;
        }

        /// <summary>
        /// 获取信息
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public static WxPrePaymentLogOutputDto GetPrePaymentLogInfo(WxPrePaymentLogFilterDto filterDto)
        {
            StringBuilder builder = new StringBuilder();
            // Starting with 1 = 1 lets each optional condition be appended with a leading AND.
            // Example: CompID 5 and BillCode A1 give where 1 = 1 AND CompID = 5 AND BillCode =
            // 'A1'.
            builder.Append(" 1 = 1");

            if (filterDto.CompID.HasValue)
            {
                // Numeric filters are formatted straight into the SQL; only BillCode is a string,
                // and it is escaped and quoted.
                builder.AppendFormat(" AND CompID = {0}", filterDto.CompID.Value);
            }

            if (filterDto.BillType.HasValue)
            {
                builder.AppendFormat(" AND BillType = {0}", filterDto.BillType.Value);
            }

            if (!String.IsNullOrEmpty(filterDto.BillCode))
            {
                builder.AppendFormat(" AND BillCode = '{0}'", MySql.Data.MySqlClient.MySqlHelper.EscapeString(filterDto.BillCode));
            }

            // The builder begins with a space, so the clause reads where 1 = 1 with the gap in
            // place.
            string sql = "SELECT * FROM  tbl_v8_wxmall_prepayment_log where" + builder.ToString();

            // With no filters every log row is read and the first returned; no ORDER BY is given,
            // and null comes back when nothing matches.
            return _ServerDapperHelper.Instance.Get<WxPrePaymentLogOutputDto>(sql).FirstOrDefault();
        }

        /// <summary>
        /// 添加卡券模型
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="compID"></param>
        /// <param name="compAppid"></param>
        /// <returns></returns>
        public static AddCardDto GetAddCardModel(string appid, string appSecret, int compID, string compAppid, string cardId, string openId,
            string timeStamp, string nonce_str, string couponCode)
        {
            // Builds the addCard payload: card_ext JSON carrying timestamp, nonce, code, openid
            // and a signature made with the company's wx_card ticket.
            AddCardDto model = new AddCardDto();
            model.cardId = cardId;

            CardDetailDto cardDetail = new CardDetailDto();
            cardDetail.timestamp = timeStamp;
            cardDetail.nonce_str = nonce_str;
            cardDetail.code = couponCode;

            // The authorizer token is fetched up front; it is needed only if the card ticket must
            // be refreshed.
            CompInfo compInfo = new CompService().GetCompInfoByID(compID);
            string authorizer_access_token = GetAuthorizerAccessToken(compInfo);
            string jsapi_ticket = string.Empty;

            // Same ticket rule as GetShareModel but for the wx_card key and ticket type: a missing
            // row requests one, expiry within ten minutes refreshes, and a non-positive AddTime
            // leaves the ticket empty.
            WxAuthorize ticketMode = GetInfoByComp("wx_card", compID);

            if (ticketMode == null)
            {
                jsapi_ticket = Getjsapi_ticket(authorizer_access_token, compID, "wx_card");
            }
            else if (ticketMode.AddTime > 0)
            {
                TimeSpan AddTime = new TimeSpan(StringExtension.ToDateTimeByLong(ticketMode.AddTime).Ticks);
                TimeSpan NowTime = new TimeSpan(DateTime.Now.Ticks);
                TimeSpan divTime = AddTime.Subtract(NowTime);
                if (divTime.TotalMinutes <= 10)
                {
                    //卡券使用wx_card类型的票据
                    jsapi_ticket = Getjsapi_ticket(authorizer_access_token, compID, "wx_card");
                }
                else
                {
                    jsapi_ticket = ticketMode.AuthorizeInfo;
                }
            }

            // The six values are sorted with ordinal comparison and concatenated with no
            // separators before hashing. Ordinal order compares character codes, so digits sort
            // before uppercase letters and uppercase before lowercase; an empty openId or
            // couponCode sorts first and adds nothing.
            List<string> sourceList = new List<string> { jsapi_ticket, cardDetail.timestamp, nonce_str, cardId, openId, couponCode }; //在集合中添加数据

            sourceList.Sort(string.CompareOrdinal); //排序 

            StringBuilder sorceStr = new StringBuilder();

            foreach (string s in sourceList)
            {
                sorceStr.Append(s);
            }

            // The lower-cased SHA-1 hex becomes the signature; the timestamp and nonce placed in
            // card_ext are the same values that were signed.
            string signature1 = SecureHelper.Sha1(sorceStr.ToString()).ToLower();
            cardDetail.signature = signature1;
            cardDetail.openid = openId;

            // card_ext is a JSON string serialized from cardDetail after signature and openid are
            // filled in.
            model.cardExt = JsonConvert.SerializeObject(cardDetail);

            return model;
        }

        #endregion




        /// <summary>
        /// 获取小程序token
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="secret"></param>
        /// <returns></returns>
        public static string GetMPToken(string appid, string secret)
        {
            string access_token = string.Empty;

            string queryAccessTokenUri = string.Format("https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid={0}&secret={1}", appid, secret);

            // A plain GET to the client_credential endpoint with the mini-program's own appid and
            // secret; no stored copy is read or written.
            HttpWebResponse response = HttpWebResponseUtility.CreateGetHttpResponse(queryAccessTokenUri, null, null, null);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var responseData = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                if (!string.IsNullOrEmpty(responseData))
                {
                    try
                    {
                        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(responseData);
                        // A reply containing errcode yields an empty string; an exception while
                        // parsing is logged and the method also returns empty.
                        if (jsonObject != null && jsonObject.GetValue("errcode") == null)
                        {
                            return jsonObject.GetValue("access_token").ToString();
                        }

                        return string.Empty;
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("获取小程序token失败", ex);
                    }
                }
            }

            return access_token;
        }

        /// <summary>
        /// 获取小程序码（base64）
        /// </summary>
        /// <returns></returns>
        public static ToResultJson GetWxaCodeUnlimit(CreateMpCodeInputDto inputDto, string tag, string url)
        {
            string appSecret = string.Empty;

            // The company's mini-program settings decide how the token is obtained; with no
            // settings, error code 990201 is returned with a not-opened message.
            MPCollectMoneyListInfoDto info = new AppletCommService().FindCollectMoneyListInfo(Convert.ToInt32(inputDto.CompID));

            if (info == null)
            {
                return new ToResultJson(0, "990201", "未开通微信小程序");

            }

            string mpToken = string.Empty;

            // Non-independent mini-programs use shared credentials: the agent account's appid and
            // secret when the company has an agent account with credentials, otherwise those
            // looked up by tag. A missing company record leaves the token empty. inputDto.AppID is
            // overwritten with whichever appid is used.
            if (info.IsIndependent == 0)
            {
                CompList compList = new CompService().FindCompInfoByID(Convert.ToInt32(inputDto.CompID));

                if (compList != null)
                {
                    if (!string.IsNullOrEmpty(compList.AgentAccount))
                    {
                        // The agent's credentials take precedence; the tag lookup runs only if the
                        // agent has none.
                        CollectMoneyAuthorizationInfoDto authorization = new CompService().GetAgentAppIdAndSecret(compList.AgentAccount);
                        if (authorization != null)
                        {
                            appSecret = authorization.AppSecret;
                            inputDto.AppID = authorization.AppID;
                            mpToken = GetMPToken(inputDto.AppID, appSecret);
                        }
                        else
                        {
                            CollectMoneyAuthorizationInfoDto authorization2 = new CompService().GetAppIdAndSecret(tag);

                            if (authorization2 != null)
                            {
                                appSecret = authorization2.AppSecret;
                                inputDto.AppID = authorization2.AppID;
                                mpToken = GetMPToken(inputDto.AppID, appSecret);
                            }
                        }

                    }
                    else
                    {
                        CollectMoneyAuthorizationInfoDto authorization3 = new CompService().GetAppIdAndSecret(tag);
                        if (authorization3 != null)
                        {
                            appSecret = authorization3.AppSecret;
                            inputDto.AppID = authorization3.AppID;
                            mpToken = GetMPToken(inputDto.AppID, appSecret);
                        }
                    }
                }

            }
            else if (info.IsIndependent == 1 && info.IsNeedAuthorize == 0)
            {
                inputDto.AppID = info.AppID;
                appSecret = info.AppSecret;
                mpToken = GetMPToken(inputDto.AppID, appSecret);
            }
            else if (info.IsIndependent == 1 && info.IsNeedAuthorize == 1 && info.IsAuthorize == 1 && info.AuditState == 5)
            {
                WxOpenConfig config = GetWxOpenConfigByUrl(url);
                //小程序授权 通过第三方平台获取token
                mpToken = new AppletCommService().GetAuthorizerAccessToken(info.ID, config);
            }

            // Every path that produced no token ends here with code 990201 and no message.
            if (string.IsNullOrEmpty(mpToken))
            {
                return new ToResultJson(0, "990201");
            }

            string postUrl = string.Format("https://api.weixin.qq.com/wxa/getwxacodeunlimit?access_token={0}", mpToken);

            int width = inputDto.width;

            // Width is clamped to 280..1280: 100 becomes 280, 2000 becomes 1280, 430 is kept.
            if (inputDto.width < 280)
            {
                width = 280;
            }
            if (inputDto.width > 1280)
            {
                width = 1280;
            }

            // The line colour is fixed to black with auto colour and transparency off; a blank
            // page or scene is sent as an empty string.
            string postData = JsonConvert.SerializeObject(new GetWxaCodeUnlimitInputDto()
            {
                auto_color = false,
                is_hyaline = false,
                line_color = new GetWxaCodeUnlimitLineColorDto() { r = 0, g = 0, b = 0 },
                width = width,
                page = string.IsNullOrWhiteSpace(inputDto.page) ? string.Empty : inputDto.page,
                scene = string.IsNullOrWhiteSpace(inputDto.scene) ? string.Empty : inputDto.scene
            });

            // The request is written by hand with a Content-Length equal to the UTF-8 byte count
            // of the JSON.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(postUrl);
            req.Method = "POST";
            req.ContentType = "application/json;charset=UTF-8";
            byte[] postBytes = Encoding.UTF8.GetBytes(postData);
            req.ContentLength = postBytes.Length;
            Stream requestStream = req.GetRequestStream();
            requestStream.Write(postBytes, 0, postBytes.Length);
            requestStream.Close();
            // GetResponse is called only after the body is fully written and the request stream
            // closed.
            HttpWebResponse codeResponse = (HttpWebResponse)req.GetResponse();
            Stream responseStream = codeResponse.GetResponseStream();
            MemoryStream mstream = new MemoryStream();
            //写入内存流
            byte[] buffer = new byte[1024];
            int bytesRead = 0;
            // Copies the reply into memory 1024 bytes at a time until Read returns 0, so image and
            // error bodies are captured whole.
            while ((bytesRead = responseStream.Read(buffer, 0, 1024)) > 0)
            {
                mstream.Write(buffer, 0, bytesRead);
            }

            // The stream is rewound before its contents are read for base64 encoding.
            mstream.Position = 0;
            byte[] imageBytes = mstream.ToArray();
            // The endpoint answers with JSON when it fails, so a JSON content type is returned as
            // an error whose message is the decoded body; any other type is treated as image
            // bytes.
            if (codeResponse.ContentType != null && codeResponse.ContentType.Contains("json"))
            {
                return new ToResultJson(0, "990201", Encoding.UTF8.GetString(imageBytes));
            }
            string base64ImageData = Convert.ToBase64String(imageBytes); //转换成base64码

            // Success carries status 1, code 000000 and the base64 image in data.
            return new ToResultJson(1, "000000") { data = base64ImageData };
        }
    }
}
