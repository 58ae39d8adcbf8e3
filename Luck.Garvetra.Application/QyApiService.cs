/*
 * Wraps the WeChat Work third-party suite API, plus two web OAuth code exchanges (WeChat and
 * Alipay), behind one lazily created instance whose state is all static. Callback handlers decrypt
 * pushed messages: a suite_ticket is cached for ten minutes, and a create_auth push starts
 * background work that trades the temporary code for a permanent one saved through CompService.
 * Tokens form a chain: the suite token needs a cached suite_ticket, a corp token needs the suite
 * token plus the corp's stored permanent code, and the openid and external-contact calls need a
 * corp token. Suite and corp tokens are cached for 100 minutes, and all HTTP traffic goes through
 * two blocking helpers that return the raw response body.
 */
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Luck.Server.Domain.Entities;
using Tencent;
using Luck.Server.Application;
using Luck.Common.Extensions;
using Aop.Api.Response;
using Aop.Api;
using Aop.Api.Request;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 企业微信接口服务
    /// </summary>
    public class QyApiService
    {
        #region 常量定义
        //Setting参数值
        private static readonly string appid = Configs.AppSettingsValue("QyWechat_appid", "");
        private static readonly string appsecret = Configs.AppSettingsValue("QyWechat_appsecret", "");
        /// <summary>
        /// These settings are static readonly, so they are read once when the type initializes and
        /// a changed setting only takes effect after a restart.
        /// </summary>
        private static readonly string corpid = Configs.AppSettingsValue("QyWechat_corpid", "");
        private static readonly string corpsecret = Configs.AppSettingsValue("QyWechat_corpsecret", "");
        /// <summary>
        /// SuiteID is the receive id for decrypting suite callbacks and the suite_id sent when
        /// requesting the suite token.
        /// </summary>
        private static readonly string SuiteID = Configs.AppSettingsValue("QyWechat_SuiteID", "");
        private static readonly string Token = Configs.AppSettingsValue("QyWechat_Token", "");
        /// <summary>
        /// Token and EncodingAESKey are handed to WXBizMsgCrypt by both callback handlers.
        /// </summary>
        private static readonly string EncodingAESKey = Configs.AppSettingsValue("QyWechat_EncodingAESKey", "");
        /// <summary>
        /// 第三方应用key
        /// </summary>
        private static readonly string RedisKey_SuiteTicketResult = "SuiteTicketResult";
        /// <summary>
        /// 第三方凭证key
        /// </summary>
        private static readonly string RedisKey_SuiteToken = "qywechat_suite_access_token";
        /// <summary>
        /// 企业token
        /// </summary>
        private static readonly string RedisKey_CorpToken = "qywechat_get_corp_token";


        #endregion
        #region 自定义参数

        /// <summary>
        /// The suite-token endpoint takes its parameters in the POST body; the others get theirs by
        /// string.Format into the {0}/{1} placeholders.
        /// </summary>
        private static readonly string GetSuiteTokenUrl = "https://qyapi.weixin.qq.com/cgi-bin/service/get_suite_token";
        private static readonly string GetSuiteJscode2sessionUrl = "https://qyapi.weixin.qq.com/cgi-bin/service/miniprogram/jscode2session?suite_access_token={0}&js_code={1}&grant_type=authorization_code";
        private static readonly string GetPermanentCodeUrl = "https://qyapi.weixin.qq.com/cgi-bin/service/get_permanent_code?suite_access_token={0}";
        /// <summary>
        /// The permanent-code and corp-token endpoints are addressed with the suite access token;
        /// the openid and external-contact endpoints below take a corp access token.
        /// </summary>
        private static readonly string GetCorpTokenUrl = "https://qyapi.weixin.qq.com/cgi-bin/service/get_corp_token?suite_access_token={0}";
        private static readonly string GetOpenidByUserIdUrl = "https://qyapi.weixin.qq.com/cgi-bin/user/convert_to_openid?access_token={0}";
        private static readonly string GetExternalContactUrl = "https://qyapi.weixin.qq.com/cgi-bin/externalcontact/list?access_token={0}&userid={1}";
        private static readonly string GetExternalContactDetailUrl= "https://qyapi.weixin.qq.com/cgi-bin/externalcontact/get?access_token={0}&external_userid={1}";
        #endregion
        #region 单例模式
        /// <summary>
        /// Lock object that guards creation of the single instance in Instance().
        /// </summary>
        private static readonly object currlock = new object();
        private static QyApiService uniqueInstance;

        /// <summary>
        /// A private constructor makes Instance() the only way to obtain the service.
        /// </summary>
        private QyApiService() { }

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that both saw null from each creating one.
        /// </summary>
        public static QyApiService Instance()
        {
            if (uniqueInstance == null)
            {
                lock (currlock)
                {
                    if (uniqueInstance == null)
                    {
                        uniqueInstance = new QyApiService();
                    }
                }
            }
            return uniqueInstance;
        }
        #endregion


        #region 自定义私有方法
        /// <summary>
        /// get请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string HttpGetForApi(string url)
        {
            #region 请求URL
            //请求URL
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            //方法
            httpWebRequest.Method = "GET";
            //内容类型
            httpWebRequest.ContentType = "text/html;charset=utf-8";
            //获取输出数据流
            System.IO.Stream steam = ((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream();
            //编码
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
            // The body is decoded as UTF-8 whatever charset the response declares. GetResponse
            // throws a WebException for error status codes, so callers get an exception rather
            // than a body in that case.
            StreamReader encodingReader = new StreamReader(steam, encoding);
            string returnContent = encodingReader.ReadToEnd();
            encodingReader.Close();
            steam.Close();
            #endregion

            return returnContent;
        }


        /// <summary>
        /// post请求 返回字符串
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postDataStr"></param>
        /// <returns></returns>
        private string HttpPostForApi(string url, string postDataStr)
        {
            #region 请求URL
            //请求URL
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            //方法
            httpWebRequest.Method = "POST";
            //内容类型
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            //内容编码
            Encoding encoding = System.Text.Encoding.UTF8;
            // ContentLength is taken from the UTF-8 byte count, not the character count; a body
            // with one Chinese character adds three bytes for it.
            byte[] data = encoding.GetBytes(postDataStr);
            //长度
            httpWebRequest.ContentLength = data.Length;
            //获取输入数据流
            Stream stream = httpWebRequest.GetRequestStream();
            // The request stream has to be written and closed before GetResponse sends the request
            // and waits for the reply.
            stream.Write(data, 0, data.Length);
            stream.Close();
            //获取输出数据流
            System.IO.Stream steam = ((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream();
            // The reply is read with the same UTF-8 encoding used for the request body.
            StreamReader encodingReader = new StreamReader(steam, encoding);
            string returnContent = encodingReader.ReadToEnd();
            encodingReader.Close();
            steam.Close();
            #endregion

            return returnContent;
        }
        #endregion

        /// <summary>
        /// 推送suite_ticket 会调
        /// </summary>
        /// <param name="msg_signature"></param>
        /// <param name="timestamp"></param>
        /// <param name="nonce"></param>
        /// <param name="echostr"></param>
        /// <returns></returns>
        public string GetSuiteTicket(string msg_signature, string timestamp, string nonce, string echostr)
        {
            // URL verification uses corpid as the receive id; the decrypted echostr is returned so
            // the caller can echo it back.
            WXBizMsgCrypt wxcpt = new WXBizMsgCrypt(Token, EncodingAESKey, corpid);
            //获取企业微信解密后的参数值
            string sEchoStr = "";
            // A nonzero result is only logged; the method still returns whatever sEchoStr holds,
            // which starts empty.
            int result = wxcpt.VerifyURL(msg_signature, timestamp, nonce, echostr, ref sEchoStr);
            Luck.Common.Log4Net.LoggerHelper.Info($"ret:{result.ToString()};sEchoStr:{ sEchoStr}");
            return sEchoStr;
        }

        /// <summary>
        /// 授权服务器推送suite_ticket, 每10分钟推送
        /// 授权服务器推送临时授权码(授权成功时), 每20分钟推送
        /// 官方推荐用redis存储suite_ticket
        /// 推送suite_ticket和临时授权码
        /// 解析组件授权信息,获取企业信息
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="msg_signature"></param>
        /// <param name="timestamp"></param>
        /// <param name="nonce"></param>
        public void SetSuiteTicket(string xml, string msg_signature, string timestamp, string nonce)
        {
            // Pushed messages are decrypted with SuiteID as the receive id, whereas URL
            // verification above uses corpid.
            WXBizMsgCrypt wxcpt = new WXBizMsgCrypt(Token, EncodingAESKey, SuiteID);

            //解密获得原文
            string sMsg = string.Empty;
            // A nonzero decrypt result ends the method without logging or throwing.
            int result = wxcpt.DecryptMsg(msg_signature, timestamp, nonce, xml, ref sMsg);
            if (result == 0)
            {
                if (!string.IsNullOrWhiteSpace(sMsg))
                {
                    //XML解析
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(sMsg);
                    // The root element is taken as FirstChild, so the decrypted text is expected
                    // to begin with that element.
                    XmlNode rootNode = doc.FirstChild;


                    //获取SuiteID
                    string SuiteId = rootNode["SuiteId"].InnerText;
                    //InfoType
                    string InfoType = rootNode["InfoType"].InnerText;
                    // These elements must all be present, because InnerText is read straight from
                    // each indexer result.
                    string TimeStamp = rootNode["TimeStamp"].InnerText;
                    if (!string.IsNullOrWhiteSpace(SuiteId))
                    {
                        //suite_ticket 推送
                        if (InfoType == "suite_ticket")
                        {
                            //获取SuiteTicket成功后存入Redis
                            string SuiteTicketResult = rootNode["SuiteTicket"].InnerText;

                            LoggerHelper.Info("SuiteTicketResult:" + SuiteTicketResult);

                            // The ticket lives under a fixed key for ten minutes;
                            // GetSuite_Access_Token can only build a new suite token while this
                            // entry exists.
                            LuckCache.CacheInstance.StringSet(RedisKey_SuiteTicketResult, SuiteTicketResult, System.DateTime.Now.AddMinutes(10));

                        }

                        //授权码推送
                        if (InfoType == "create_auth")
                        {
                            string AuthCode = rootNode["AuthCode"].InnerText;

                            // The exchange runs on a delegate started with BeginInvoke, so the
                            // push handler returns without waiting on the HTTP calls.
                            Action<string> action = get_permanent_code;
                            //开启任务去获取企业微信永久授权码
                            action.BeginInvoke(AuthCode, ar =>
                            {
                                try
                                {
                                    // EndInvoke rethrows any exception raised inside
                                    // get_permanent_code, which lets the catch below log it.
                                    action.EndInvoke(ar);
                                }
                                catch (Exception ex)
                                {
                                    // A failure is only logged at Info level and is not retried.
                                    LoggerHelper.Info("get_permanent_code error:" + ex.ToString());
                                }
                            }, null);
                        }


                    }
                }
            }


        }


        /// <summary>
        /// 获取第三方应用凭证
        /// </summary>
        /// <returns></returns>
        private string GetSuite_Access_Token()
        {
            //获取成功后存入Redis
            string Suite_Access_Token = string.Empty;

            //先从缓存中获取
            if (LuckCache.CacheInstance.StringExist(RedisKey_SuiteToken))
            {
                // A cached suite token is used first; no ticket is needed in that case.
                Suite_Access_Token = LuckCache.CacheInstance.StringGet(RedisKey_SuiteToken);
            }

            //存入读取缓存的逻辑
            if (string.IsNullOrWhiteSpace(Suite_Access_Token))
            {
                // On a cache miss the token can only be requested with a cached suite_ticket. With
                // no ticket the method returns an empty string and makes no HTTP call.
                string SuiteTicketResult = string.Empty;

                //读取缓存，获取第二次回调的值
                if (LuckCache.CacheInstance.StringExist(RedisKey_SuiteTicketResult))
                {
                    SuiteTicketResult = LuckCache.CacheInstance.StringGet(RedisKey_SuiteTicketResult);
                }

                //为空了再请求服务器
                if (!string.IsNullOrWhiteSpace(SuiteTicketResult))
                {
                    // suite_secret is filled from the QyWechat_corpsecret setting, and the ticket
                    // from the cached push.
                    GetSuiteTokenRequestDto request = new GetSuiteTokenRequestDto()
                    {
                        suite_id = SuiteID,
                        suite_secret = corpsecret,
                        suite_ticket = SuiteTicketResult
                    };
                    //请求微信服务器地址
                    string result = HttpPostForApi(GetSuiteTokenUrl, request.ToJson());
                    // The raw response is logged before it is parsed.
                    LoggerHelper.Info("GetSuiteTokenUrlresult:" + result);
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        //解析返回结果
                        SuiteAccessTokenResult tokenResult = Newtonsoft.Json.JsonConvert.DeserializeObject<SuiteAccessTokenResult>(result);
                        // Only errcode 0 is accepted. Otherwise nothing is cached and an empty
                        // string is returned, so the next call asks the server again.
                        if (tokenResult != null && tokenResult.errcode == 0)
                        {
                            // The new token is cached for 100 minutes and reused by every later
                            // caller.
                            Suite_Access_Token = tokenResult.suite_access_token;

                            //再缓存
                            LuckCache.CacheInstance.StringSet(RedisKey_SuiteToken, Suite_Access_Token, System.DateTime.Now.AddMinutes(100));

                        }
                    }
                }

            }


            // An empty string means neither the cache nor the server produced a token.
            return Suite_Access_Token;

        }

        /// <summary>
        /// 换取永久授权码部分代码
        /// 保存企业永久授权码接口
        /// </summary>
        /// <param name="authCode"></param>
        /// <returns></returns>
        private void get_permanent_code(string authCode)
        {
            //先请出三方token
            string SuiteToken = this.GetSuite_Access_Token();

            //弄成请求参数
            auth_codeRequest request = new auth_codeRequest()
            {
                auth_code = authCode

            };
            // The suite token goes into the query string and the temporary auth code into the JSON
            // body.
            string url = string.Format(GetPermanentCodeUrl,SuiteToken);
            //请求
            string resultJson = HttpPostForApi(url, request.ToJson());
            //请求成功
            if (!string.IsNullOrWhiteSpace(resultJson))
            {
                GetPreanentAuthCodeResult modelresult = Newtonsoft.Json.JsonConvert.DeserializeObject<GetPreanentAuthCodeResult>(resultJson);
                // With errcode 0, the permanent code and the authorizing corp id go to
                // CompService.OptionQyAuthCode; GetCorpToken later looks the code up by corpid
                // through GetQyAuthCode.
                if (modelresult.errcode == 0)
                {
                    Luck.Server.Application.CompService comservice = new Server.Application.CompService();
                    comservice.OptionQyAuthCode(

                        new Server.Domain.Entities.QyAuthCode()
                        {
                            AuthCode = modelresult.permanent_code,
                            Corpid = modelresult.auth_corp_info.corpid
                        }
                        );

                }
            }
            
        }


        /// <summary>
        /// 换取登录凭证
        /// </summary>
        /// <param name="js_code"></param>
        /// <returns></returns>
        public ToResultJson Code2Session(string js_code)
        {
            ToResultJson tojson = new ToResultJson();
            // status starts at 0 and stays 0 only when the server returned an empty body.
            tojson.status = 0;

            //先请求第三方token
            string SuiteToken = this.GetSuite_Access_Token();

            // The suite token is inserted as returned, so an empty token still yields a request.
            string url = string.Format(GetSuiteJscode2sessionUrl,SuiteToken, js_code);
            string resultJson = HttpGetForApi(url);
            Luck.Common.Log4Net.LoggerHelper.Info("GetSuiteJscode2sessionUrl:" + resultJson);
            string comCode = string.Empty;
            if (!string.IsNullOrWhiteSpace(resultJson))
            {
                Jscode2sessionResult result=Newtonsoft.Json.JsonConvert.DeserializeObject<Jscode2sessionResult>(resultJson);
               
                // status becomes 1 for any non-empty body, error replies included, so callers must
                // look at data.result to know whether the login worked.
                tojson.status = 1;
                if (result!=null && !string.IsNullOrWhiteSpace(result.corpid))
                {
                    Luck.Server.Application.CompService comservice = new Server.Application.CompService();
                    // The corp id is mapped to a company code; comCode stays empty when the reply
                    // carries no corpid.
                    comCode = comservice.FindCompCodeByCropidForWechat(result.corpid);
                }


                // data is an anonymous object holding both the parsed session result and comCode.
                tojson.data = new { result, comCode };

            }

            return tojson;
            
        }


        /// <summary>
        /// 获取企业凭证
        /// </summary>
        /// <returns></returns>
        public string GetCorpToken(string corpid)
        {
            //获取成功后存入Redis
            string access_token = string.Empty;

            //缓存key
            string RedisKey = RedisKey_CorpToken;

            // The cache key is the fixed prefix followed directly by corpid, so each corp keeps
            // its own token; corpid "ww01" gives "qywechat_get_corp_tokenww01".
            RedisKey += corpid;
            //先从缓存中获取
            if (LuckCache.CacheInstance.StringExist(RedisKey))
            {
                access_token = LuckCache.CacheInstance.StringGet(RedisKey);
            }
            //存入读取缓存的逻辑
            if (!string.IsNullOrWhiteSpace(access_token))
            {
                // A cache hit returns at once, without needing the suite token.
                return access_token;
            }
            else
            {
                //先从缓存中获取第三方凭证
                string SuiteToken = this.GetSuite_Access_Token();

                //从数据库获取该企业的授权码
                string authCode = string.Empty;

                // When no permanent code is stored for the corp (get_permanent_code normally saves
                // it), an empty token is returned and no request is sent.
                QyAuthCode qyAuthCode = new CompService().GetQyAuthCode(corpid);
                if (qyAuthCode !=null)
                {
                    authCode = qyAuthCode.AuthCode;
                }
                if (string.IsNullOrWhiteSpace(authCode))
                {
                    access_token = "";
                    return access_token;
                }

                // The suite token addresses the request, and the corp id plus its permanent code
                // go in the body.
                string geturl = string.Format(GetCorpTokenUrl, SuiteToken);

                AuthPermanentInfoDto request = new AuthPermanentInfoDto()
                {
                    auth_corpid = corpid,
                    permanent_code = authCode
                };

                //请求企业凭证
                string result = HttpPostForApi(geturl, request.ToJson());
                if (!string.IsNullOrWhiteSpace(result))
                {
                    // The parsed access_token is cached for 100 minutes under the per-corp key and
                    // returned.
                    AccessTokenResult tokenResult = Newtonsoft.Json.JsonConvert.DeserializeObject<AccessTokenResult>(result);
                    access_token = tokenResult.access_token;


                    //再缓存
                    LuckCache.CacheInstance.StringSet(RedisKey, access_token, System.DateTime.Now.AddMinutes(100));
                }
                
            }

            return access_token;

        }


        /// <summary>
        /// 获取openid
        /// </summary>
        /// <returns></returns>
        public string GetOpenid(string corpid,string userid)
        {
            //绑定过的会保存数据,直接取
            StaffQyUser staffQyUser = new CompService().FindBindForWechat(new Jscode2sessionResult() { corpid = corpid, userid = userid });
            // Staff rows that already hold an openid are answered from the database without any
            // HTTP call.
            if (staffQyUser != null && !string.IsNullOrWhiteSpace(staffQyUser.openid))
            {
                return staffQyUser.openid;
            }

            //如果未绑定,需要去企业微信服务器请求
            string token = this.GetCorpToken(corpid);
            // The corp token from GetCorpToken is inserted even when it is empty; the userid
            // travels in the JSON body.
            string url = string.Format(GetOpenidByUserIdUrl ,token);
            useridinfo useridinfo = new useridinfo()
            {
                userid = userid
            };
            string resultjson = this.HttpPostForApi(url, useridinfo.ToJson());
            LoggerHelper.Info("GetOpenidByUserIdUrl:" + resultjson);
            if (!string.IsNullOrWhiteSpace(resultjson))
            {
                var openidinfo= Newtonsoft.Json.JsonConvert.DeserializeObject<OpenidInfo>(resultjson);
                // The openid field of the reply is returned as parsed.
                return openidinfo.openid;
            }
            // An empty string is returned only when the server sent an empty body.
            return "";
        }


        /// <summary>
        /// 配置了客户联系功能的成员有多少客户的
        /// </summary>
        /// <param name="corpid"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public List<ExternalDetailResult> GetExternalContact(string corpid, string userid)
        {
            //获取企业Token
            string token = this.GetCorpToken(corpid);
            // null means no corp token could be obtained. An empty list means the lookup ran and
            // produced no details.
            if (string.IsNullOrWhiteSpace(token))
            {
                return null;
            }

            List<ExternalDetailResult> req = new List<ExternalDetailResult>();

            //请求批量企业客户接口
            string url = string.Format(GetExternalContactUrl, token, userid);

            string getresult = HttpGetForApi(url);

            if (!string.IsNullOrWhiteSpace(getresult))
            {
                var list =Newtonsoft.Json.JsonConvert.DeserializeObject<GetExternalResult>(getresult);
                // Detail lookups run only when errcode is 0 and the id list has at least one
                // entry.
                if (list.errcode ==0 && list.external_userid!=null && list.external_userid.Any())
                {
                    foreach (var item in list.external_userid)
                    {
                        string detailurl = string.Format(GetExternalContactDetailUrl, token, item);
                        // One GET per external user, made one after another, so 50 contacts cost
                        // 51 requests in total, counting the list call.
                        string detailresult = HttpGetForApi(detailurl);
                        if (!string.IsNullOrWhiteSpace(detailresult))
                        {
                            var detail= Newtonsoft.Json.JsonConvert.DeserializeObject<ExternalDetailResult>(detailresult);
                            // Each non-empty detail reply is added as parsed, in the order of the
                            // id list.
                            req.Add(detail);
                        }

                    }
                }
                
            }

            return req;


        }

        #region  网页授权服务端会话


        /// <summary>
        ///  获取微信openid
        ///  获取支付宝userid
        /// </summary>
        /// <returns></returns>
        public string GetWxWebAccessToken(string code)
        {
            string resultStr = string.Empty;
            // The separate SelfRecharge WeChat app settings are used, not the suite credentials,
            // to exchange the code from the web OAuth redirect.
            string geturl = string.Format(GetWebAccessTokenUrl, web_wx_appid,web_wx_secret,code);
            // All parameters are in the query string, so the POST body is empty.
            string result = HttpPostForApi(geturl, "");
            if (!string.IsNullOrWhiteSpace(result))
            {
                WebAccessToken modelresult=Newtonsoft.Json.JsonConvert.DeserializeObject<WebAccessToken>(result);

                if (modelresult!=null)
                {
                    // Only openid is kept from the reply. The result is empty when the server sent
                    // nothing.
                    resultStr = modelresult.openid;
                }
            }
            return resultStr;
        }

        public string GetAliWebAccessToken(string code)
        {
            LoggerHelper.Info("网页支付授权支付宝code：" + code);
            LoggerHelper.Info("网页支付授权支付宝web_ali_pkey：" + web_ali_pkey);
            // A client is built on every call with JSON format, version 1.0, RSA2 signing and GBK
            // charset. The private-key argument comes from SelfRechargeAliPriveteKey and the
            // Alipay public-key argument from SelfRechargeAliPublicKey; the final false passes
            // both keys as content rather than file paths.
            IAopClient client =
                                    new DefaultAopClient(
                                    GetAliWebAccessTokenUrl,
                                    web_ali_appid,
                                    web_ali_prkey,
                                    "json",
                                    "1.0",
                                    "RSA2",
                                    web_ali_pkey,
                                    "GBK", false);



            AlipaySystemOauthTokenRequest request = new AlipaySystemOauthTokenRequest();
            request.GrantType = "authorization_code";
            request.Code = code;
            request.RefreshToken = "";
            // Execute performs the authorization_code exchange; Code and SubMsg are logged before
            // UserId is returned as given.
            AlipaySystemOauthTokenResponse response = client.Execute(request);
            LoggerHelper.Info("网页支付授权支付宝response：" + response.Code + " " + response.SubMsg);
            return response.UserId;
        }

        /// <summary>
        /// Static readonly fields are set when the type initializes, before the methods above can
        /// run, so declaring them at the end of the class is fine.
        /// </summary>
        static readonly string web_wx_appid = Configs.AppSettingsValue("SelfRechargeWxAppid", "");
        static readonly string web_wx_secret = Configs.AppSettingsValue("SelfRechargeWxSecret", "");
        static readonly string web_ali_appid = Configs.AppSettingsValue("SelfRechargeAliAppid", "");
        static readonly string web_ali_signtype = Configs.AppSettingsValue("SelfRechargeAliSignType", "");
        static readonly string web_ali_apkey = Configs.AppSettingsValue("SelfRechargeAliAppPublicKey", "");
        static readonly string web_ali_pkey = Configs.AppSettingsValue("SelfRechargeAliPublicKey", "");
        static readonly string web_ali_prkey = Configs.AppSettingsValue("SelfRechargeAliPriveteKey", "");

        static readonly string GetWebAccessTokenUrl = "https://api.weixin.qq.com/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code";

        static readonly string GetAliWebAccessTokenUrl = "https://openapi.alipay.com/gateway.do";

        #endregion
    }



}
