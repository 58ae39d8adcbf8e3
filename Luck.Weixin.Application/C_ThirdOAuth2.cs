/*
 * Builds the WeChat OAuth2 URLs that a third-party platform uses on behalf of an official account,
 * and the Alipay web-authorization URL and token call. Callers first redirect the user to an
 * authorize URL, then exchange the returned code for a token, then ask for user info. JSON
 * responses are turned into WeChatToken or WeChatUser objects. The Alipay credentials are read
 * from app settings once and shared by both Alipay methods.
 */
using System;
using System.Linq;
using System.Web;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Weixin.DTO;
using Newtonsoft.Json;

namespace Luck.Weixin.Application
{
    public class ThirdOAuth2
    {
        /// <summary>
        /// WeChat endpoints. AccessTokenUrl and RefreshTokenUrl use the component variants, so they
        /// also need the platform's component_appid and component_access_token.
        /// </summary>
        private const string API_Authorize = "https://open.weixin.qq.com/connect/oauth2/authorize";
        private const string API_TOKEN = "https://api.weixin.qq.com/sns/oauth2/component/access_token";
        private const string API_RefreshToken = "https://api.weixin.qq.com/sns/oauth2/component/refresh_token";
        private const string API_USER = "https://api.weixin.qq.com/sns/userinfo";
        private const string API_INFO = "https://api.weixin.qq.com/cgi-bin/user/info";
        /// <summary>
        /// These are read once when the type is initialized, and an empty string is used when a
        /// setting is absent. Changing the config afterwards has no effect until the process
        /// restarts.
        /// </summary>
        private static readonly string web_ali_appid = Configs.AppSettingsValue("AliAppid","");
        private static readonly string web_ali_pkey = Configs.AppSettingsValue("AliPublicKey","");
        private static readonly string web_ali_prkey = Configs.AppSettingsValue("AliAppKeyPrivate","");
        /// <summary>
        /// The placeholders are filled in order by GetAlipayAuthorize: {0} the app id, {1} the
        /// redirect url, {2} the state. The scope is fixed to auth_base.
        /// </summary>
        private const string alipayAuthorize = "https://openauth.alipay.com/oauth2/publicAppAuthorize.htm?app_id={0}&scope=auth_base&redirect_uri={1}&state={2}";
        private const string GetAliWebAccessTokenUrl = "https://openapi.alipay.com/gateway.do";
        /// <summary>
        /// 第三方授权Url
        /// </summary>
        public static string AuthorizeUrl(string appId, string redirect_uri, string component_appid, string response_type = "code", string scope = "snsapi_userinfo", string state = "STATE")
        {
            // The values are inserted as given, so callers must pass redirect_uri already encoded.
            // For example, appId A and component C with the defaults give
            // ...authorize?appid=A&redirect_uri=R&response_type=code&scope=snsapi_userinfo&state=STATE&component_appid=C#wechat_redirect.
            return string.Format("{0}?appid={1}&redirect_uri={2}&response_type={3}&scope={4}&state={5}&component_appid={6}#wechat_redirect", API_Authorize, appId, redirect_uri, response_type, scope, state, component_appid);
        }
        /// <summary>
        /// access_token接口
        /// </summary>
        /// <param name="component_appid">第三方的appid</param>
        /// <param name="component_access_token">第三方access_token</param>
        public static string AccessTokenUrl(string appId, string code, string component_appid, string component_access_token)
        {
            // The code is the one WeChat appends to the redirect_uri after the user approves. The
            // result is meant to be parsed with ConvertToWeChatToken.
            return string.Format("{0}?appid={1}&code={2}&grant_type=authorization_code&component_appid={3}&component_access_token={4}", API_TOKEN, appId, code, component_appid, component_access_token);
        }
        /// <summary>
        /// 获取用户信息
        /// </summary>
        public static string GetUserInfoUrl(string accessToken, string openId)
        {
            // This uses the cgi-bin user/info endpoint without a lang parameter, unlike
            // UserInfoUrl, which calls sns/userinfo with lang=zh_CN.
            return string.Format("{0}?access_token={1}&openid={2}", API_INFO, accessToken, openId);
        }

        /// <summary>
        /// 网页授权获取用户信息
        /// </summary>
        public static string UserInfoUrl(string accessToken, string openId)
        {
            return string.Format("{0}?access_token={1}&openid={2}&lang=zh_CN", API_USER, accessToken, openId);
        }
        

        /// <summary>
        /// 刷新获取TOKEN
        /// </summary>
        public static string RefreshTokenUrl(string appId, string refreshToken, string component_appid, string component_access_token)
        {
            // refreshToken is the second parameter, but it is written last in the query.
            return string.Format("{0}?appid={1}&grant_type=refresh_token&component_appid={2}&component_access_token={3}&refresh_token={4}", API_RefreshToken, appId, component_appid, component_access_token,refreshToken);
        }
        /// <summary>
        /// JSON字符串转换为微信Token类对象
        /// </summary>
        public static WeChatToken ConvertToWeChatToken(string jsonStr)
        {
            WeChatToken t = null;
            try
            {
                // Any response containing "errcode", even inside a value, is treated as an error
                // and gives null without being parsed. A null jsonStr throws here, and the catch
                // below returns null for it.
                if (!jsonStr.Contains("errcode"))
                {
                    t = JsonConvert.DeserializeObject<WeChatToken>(jsonStr);
                }
            }
            catch (Exception err)
            {
                // Failures are logged and swallowed, so callers must check for null rather than
                // catch exceptions.
                LoggerHelper.Error("转换微信Token", err);
                t = null;
            }
            return t;
        }
        /// <summary>
        /// JSON字符串转换为微信用户类对象
        /// </summary>
        public static WeChatUser ConvertToWeChatUser(string jsonStr)
        {
            WeChatUser t = null;
            try
            {
                // The same errcode check as for tokens, so a WeChat error reply gives null instead
                // of an empty user.
                if (!jsonStr.Contains("errcode"))
                {
                    t = JsonConvert.DeserializeObject<WeChatUser>(jsonStr);
                }
            }
            catch (Exception err)
            {
                LoggerHelper.Error("转换微信User", err);
                t = null;
            }
            return t;
        }

        /// <summary>
        /// 获取支付宝网页授权 跳转链接
        /// </summary>
        public static string GetAlipayAuthorize(string url,string state)
        {
            return string.Format(alipayAuthorize, web_ali_appid, url, state);
        }
        /// <summary>
        /// 通过code获取access_token 当成openid
        /// </summary>
        public static string GetAliWebAccessToken(string code)
        {
            try
            {
                // The client signs with RSA2 using the configured private key and checks responses
                // with the Alipay public key. It requests JSON in GBK at API version 1.0.
                Aop.Api.IAopClient client = new Aop.Api.DefaultAopClient(GetAliWebAccessTokenUrl, web_ali_appid, web_ali_prkey, "json", "1.0", "RSA2", web_ali_pkey, "GBK", false);
                Aop.Api.Request.AlipaySystemOauthTokenRequest request = new Aop.Api.Request.AlipaySystemOauthTokenRequest();
                request.GrantType = "authorization_code";
                request.Code = code;
                request.RefreshToken = "";
                // Execute performs the network call. A failed call or a bad signature ends up in
                // the catch below.
                Aop.Api.Response.AlipaySystemOauthTokenResponse response = client.Execute(request);
                LoggerHelper.Info("网页支付授权支付宝response：" + new { response.Code, response.Msg, response.SubCode, response.SubMsg, response.UserId }.ToJson());
                // Only the Alipay UserId is returned, and the access token in the response is
                // dropped. An error response with no user id returns whatever UserId holds.
                return response.UserId;
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("GetAliWebAccessToken网页支付授权支付宝接口报错：" + ex.ToString());
                // Any exception is logged and gives null, so null means the code could not be
                // exchanged.
                return null;
            }
          
        }




    }

    /// <summary>
    /// 微信Token类
    /// </summary>
    public class WeChatToken
    {

        /// <summary>
        /// The property names match the JSON keys WeChat returns, so JsonConvert fills them without
        /// attributes.
        /// </summary>
        public string access_token
        {
            get;
            set;
        }
        /// <summary>
        /// 7200 （2小时）
        /// </summary>
        public long expires_in
        {
            get;
            set;
        }

        /// <summary>
        /// 刷新Token 可以通过刷新Token重新获取新的Token
        /// </summary>
        public string refresh_token
        {
            get;
            set;
        }
        public string openid
        {
            get;
            set;
        }
        public string scope
        {
            get;
            set;
        }
    }
}
