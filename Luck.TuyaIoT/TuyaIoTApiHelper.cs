/*
 * Signs and sends requests to the IoT cloud open API and wraps each reply in a
 * TuyaIoTResponseParam. Every request carries the headers from BuildHeaderBase: client id, sign
 * method, millisecond timestamp and language. It also carries an uppercase HMAC-SHA256 sign keyed
 * by AppSecret. Device calls first get an access token from GetToyaIoTAccessToken, which reads it
 * from a shared cache entry or fetches it through GetToken. On a token error code they force a new
 * token and retry once. HttpGet and HttpPost turn failures into "{}", and every public call fills
 * resultjson and a Chinese message from GetTuyaIoTErrmsgByCode.
 */
namespace Luck.TuyaIoT
{
    using Luck.Common.Utility;
    using Luck.Garvetra.Core;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// 涂鸦接口
    /// </summary>
    public class TuyaIoTApiHelper
    {
        /// <summary>
        /// 基础连接
        /// </summary>
        private const string BaseURL = "https://openapi.tuyacn.com";

        /// <summary>
        /// App标识
        /// </summary>
        public string AppID = "YOUR_APP_ID";

        /// <summary>
        /// App密码相关
        /// </summary>
        public string AppSecret = "YOUR_APP_SECRET";

        /// <summary>
        /// 根据秘钥加密
        /// </summary>
        /// <param name="message"></param>
        /// <param name="secret"></param>
        /// <returns></returns>
        public static string HmacEncrypt(string message, string secret)
        {
            // A null secret is treated as an empty key; a null message is not handled here, and
            // GetBytes throws on it.
            secret = secret ?? "";
            var encoding = new UTF8Encoding();
            byte[] keyByte = encoding.GetBytes(secret);
            byte[] messageBytes = encoding.GetBytes(message);
            using (var hmacsha256 = new HMACSHA256(keyByte))
            {
                // The 32-byte hash is written as 64 hex characters below.
                byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
                var sb = new StringBuilder();
                for (int i = 0; i < hashmessage.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, and the whole string is
                    // uppercased at the end; e.g. byte 0xAB becomes "ab" and then "AB".
                    sb.Append(hashmessage[i].ToString("x2"));
                }
                return sb.ToString().ToUpper();
            }
        }

        /// <summary>
        /// 根据当前时间的Unix时间戳
        /// </summary>
        /// <param name="bflag"></param>
        /// <returns></returns>
        public static string GetTimeStamp(bool bflag)
        {
            // UtcNow is used so the count lines up with the epoch, which the overload builds
            // without any time zone.
            return GetTimeStamp(DateTime.UtcNow, bflag);
        }

        /// <summary>
        /// 根据UTC时间 24小时制 如2020-07-07 9:37:00 获取Unix时间戳
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="bflag"></param>
        /// <returns></returns>
        public static string GetTimeStamp(DateTime dt, bool bflag)
        {
            // The epoch has unspecified kind, so dt is subtracted as-is; passing a local time
            // shifts the result by the local UTC offset.
            TimeSpan ts = dt - new DateTime(1970, 01, 01, 0, 0, 0, 0);
            string ret = string.Empty;
            // True gives whole seconds and false gives milliseconds; e.g. 90 seconds past the
            // epoch yields "90" or "90000". Convert.ToInt64 rounds to the nearest integer, with
            // ties to even, rather than truncating.
            if (bflag)
            {
                ret = Convert.ToInt64(ts.TotalSeconds).ToString();
            }
            else
            {
                ret = Convert.ToInt64(ts.TotalMilliseconds).ToString();
            }
            return ret;
        }

        /// <summary>
        /// 生成公用参数
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> BuildHeaderBase()
        {
            // The timestamp t is in milliseconds and is read back by both sign builders, so the
            // signed t and the sent t always agree. A new dictionary is built on each call, so
            // callers can add keys without affecting other requests.
            return new Dictionary<string, string>
            {
                { "client_id", this.AppID },
                { "sign_method", "HMAC-SHA256" },
                { "t", GetTimeStamp(false) },
                { "lang", "zh" },
            };
        }

        /// <summary>
        /// 生成TOKEN参数
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> BuildTokenHeader()
        {
            Dictionary<string, string> headers = BuildHeaderBase();
            // Token requests sign only client_id followed by t, with no separator; e.g. id "abc"
            // and t "1600000000000" sign "abc1600000000000".
            var str_to_sign = string.Format("{0}{1}", headers["client_id"], headers["t"]);
            // The sign is computed after t is fixed; changing headers["t"] afterwards would make
            // the sign stale.
            headers.Add("sign", HmacEncrypt(str_to_sign, AppSecret));
            return headers;
        }

        /// <summary>
        /// 生成其他需要AccessToken参数
        /// </summary>
        /// <param name="access_token"></param>
        /// <returns></returns>
        public Dictionary<string, string> BuildAccessTokenHeader(string access_token)
        {
            Dictionary<string, string> headers = BuildHeaderBase();
            // The token is stored before signing so the sign reads exactly the value that is sent,
            // including an empty string when no token could be obtained.
            headers.Add("access_token", access_token);
            // The signed string is client_id, then access_token, then t, concatenated without
            // separators.
            var str_to_sign = string.Format("{0}{1}{2}", headers["client_id"], headers["access_token"], headers["t"]);
            headers.Add("sign", HmacEncrypt(str_to_sign, AppSecret));
            return headers;
        }

        /// <summary>
        /// Get接口
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="header"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public string HttpGet(string requestUrl, Dictionary<string, string> header, Encoding encoding)
        {
            string responseText = "";
            try
            {
                // Only a 200 status has its body read; any other status leaves responseText empty
                // and ends as "{}".
                var httpResponse = HttpWebResponseUtility.CreateGetHttpResponse(requestUrl,header:header);
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    // The caller's encoding decodes the body; every call in this class passes
                    // UTF-8.
                    using (var reader = new StreamReader(httpResponse.GetResponseStream(), encoding))
                    {
                        responseText = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                // On any failure, or a non-200 status, an empty JSON object is returned so callers
                // can deserialize it and see success as false.
                responseText = "";
            }
            // Empty bodies also become "{}", so callers always get JSON text and never an empty
            // string.
            if (string.IsNullOrEmpty(responseText))
            {
                responseText = "{}";
            }

            return responseText;
        }

        /// <summary>
        /// Post接口
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="header"></param>
        /// <param name="jsonBody"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public string HttpPost(string requestUrl, Dictionary<string, string> header, string jsonBody,Encoding encoding)
        {
            string responseText = "";
            try
            {
                // The body and encoding are passed to the utility, and the same encoding then
                // decodes the reply.
                var httpResponse = HttpWebResponseUtility.CreatePostHttpResponseByJson(requestUrl, jsonBody, header: header, encoding: encoding);
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    using (var reader = new StreamReader(httpResponse.GetResponseStream(), encoding))
                    {
                        responseText = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                // Same error handling as HttpGet: an empty JSON object comes back
                // instead of a response body.
                responseText = "";
            }
            if (string.IsNullOrEmpty(responseText))
            {
                responseText = "{}";
            }
            return responseText;

        }

        /// <summary>
        /// 获取Token
        /// </summary>
        /// <returns></returns>
        public TuyaIoTResponseParam GetToken()
        {
            // The token endpoint is called without an access token, so the header comes from
            // BuildTokenHeader.
            string requestUrl = string.Format("{0}/v1.0/token?grant_type=1", BaseURL);
            Dictionary<string, string> header = BuildTokenHeader();
            //反序列化相应结果
            TuyaIoTResponseParam result = JsonConvert.DeserializeObject<TuyaIoTResponseParam>(HttpGet(requestUrl, header, Encoding.UTF8));
            // resultjson keeps the result object as JSON text, which GetToyaIoTAccessToken caches
            // and later reads access_token from. After a "{}" reply, result is null, resultjson
            // becomes "null", code stays 0 and msg_zh stays empty.
            result.resultjson= JsonConvert.SerializeObject(result.result);
            result.msg_zh = GetTuyaIoTErrmsgByCode(result.code.ToString());
            return result;
        }

        /// <summary>
        /// 刷新Token
        /// </summary>
        /// <returns></returns>
        public TuyaIoTResponseParam RefreshToken(string refresh_token)
        {
            // The refresh token is placed in the path without escaping, and the request is signed
            // like GetToken, without an access token.
            string requestUrl = string.Format("{0}/v1.0/token/{1}", BaseURL, refresh_token);
            Dictionary<string, string> header = BuildTokenHeader();
            //反序列化相应结果
            TuyaIoTResponseParam result = JsonConvert.DeserializeObject<TuyaIoTResponseParam>(HttpGet(requestUrl, header, Encoding.UTF8));
            result.resultjson = JsonConvert.SerializeObject(result.result);
            result.msg_zh = GetTuyaIoTErrmsgByCode(result.code.ToString());
            return result;
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <param name="device_id"></param>
        /// <returns></returns>
        public TuyaIoTResponseParam FindDeviceInfo(string device_id)
        {
            string requestUrl = string.Format("{0}/v1.0/devices/{1}", BaseURL, device_id);
            // The cached token is tried first; if none can be obtained this is an empty string and
            // the request is still sent.
            var access_token = GetToyaIoTAccessToken(false);
            Dictionary<string, string> header = BuildAccessTokenHeader(access_token);
            //反序列化相应结果
            TuyaIoTResponseParam result = JsonConvert.DeserializeObject<TuyaIoTResponseParam>(HttpGet(requestUrl, header, Encoding.UTF8));
            if (!result.success)
            {
                // Codes 1010, 1011 and 1012 are the token errors listed in GetTuyaIoTErrmsgByCode.
                // Only these force a token refresh and a single retry, and the retry's result
                // replaces the first even if it also fails.
                if (result.code==1010||result.code == 1011||result.code == 1012)
                {
                    access_token = GetToyaIoTAccessToken(true);
                    header = BuildAccessTokenHeader(access_token);
                    result = JsonConvert.DeserializeObject<TuyaIoTResponseParam>(HttpGet(requestUrl, header, Encoding.UTF8));
                }
            }
            // These fields are derived after any retry, so they describe the final response.
            result.resultjson = JsonConvert.SerializeObject(result.result);
            result.msg_zh = GetTuyaIoTErrmsgByCode(result.code.ToString());
            return result;
        }

        /// <summary>
        /// 获取设备状态
        /// </summary>
        /// <param name="device_id"></param>
        /// <returns></returns>
        public TuyaIoTResponseParam FindDeviceStatus(string device_id)
        {
            // Same token-then-retry flow as FindDeviceInfo; only the path differs.
            string requestUrl = string.Format("{0}/v1.0/devices/{1}/status", BaseURL, device_id);
            var access_token = GetToyaIoTAccessToken(false);
            Dictionary<string, string> header = BuildAccessTokenHeader(access_token);
            //反序列化相应结果
            TuyaIoTResponseParam result = JsonConvert.DeserializeObject<TuyaIoTResponseParam>(HttpGet(requestUrl, header, Encoding.UTF8));
            if (!result.success)
            {
                if (result.code == 1010 || result.code == 1011 || result.code == 1012)
                {
                    access_token = GetToyaIoTAccessToken(true);
                    header = BuildAccessTokenHeader(access_token);
                    result = JsonConvert.DeserializeObject<TuyaIoTResponseParam>(HttpGet(requestUrl, header, Encoding.UTF8));
                }
            }
            result.resultjson = JsonConvert.SerializeObject(result.result);
            result.msg_zh = GetTuyaIoTErrmsgByCode(result.code.ToString());
            return result;
        }

        /// <summary>
        /// 下达指令
        /// </summary>
        /// <param name="device_id"></param>
        /// <param name="commands"></param>
        /// <returns></returns>
        public TuyaIoTResponseParam PostDeviceCommands(string device_id, List<TuyaDeviceCommand> commands)
        {
            // POST version of the same flow, with the command list sent as the JSON body.
            string requestUrl = string.Format("{0}/v1.0/devices/{1}/commands", BaseURL, device_id);
            var access_token = GetToyaIoTAccessToken(false);
            Dictionary<string, string> header = BuildAccessTokenHeader(access_token);
            // The body is serialized as {"commands": [...]}, each entry holding the code and value
            // of a TuyaDeviceCommand.
            var requestInfo = new
            {
                commands = commands 
            };
            //反序列化相应结果
            TuyaIoTResponseParam result = JsonConvert.DeserializeObject<TuyaIoTResponseParam>(HttpPost(requestUrl, header, JsonConvert.SerializeObject(requestInfo), Encoding.UTF8));
            if (!result.success)
            {
                if (result.code == 1010 || result.code == 1011 || result.code == 1012)
                {
                    access_token = GetToyaIoTAccessToken(true);
                    header = BuildAccessTokenHeader(access_token);
                    // The body is serialized again for the retry, so both attempts send the same
                    // JSON; only the headers change, with a new token and timestamp.
                    result = JsonConvert.DeserializeObject<TuyaIoTResponseParam>(HttpPost(requestUrl, header, JsonConvert.SerializeObject(requestInfo), Encoding.UTF8));
                }
            }
            result.resultjson = JsonConvert.SerializeObject(result.result);
            result.msg_zh = GetTuyaIoTErrmsgByCode(result.code.ToString());
            return result;
        }

        /// <summary>
        /// 获取TOKEN
        /// </summary>
        /// <returns></returns>
        public string GetToyaIoTAccessToken(bool flag = false)
        {
            // One fixed key is shared by every instance and every AppID, so all helpers in the
            // process read and replace the same cached token.
            string cachekey = "global:TuyaIoTToken:tuya";
            var TuyaIoTToken = LuckCache.CacheInstance.StringGet(cachekey);
            // When flag is true the cache is skipped and a token is always fetched; the device
            // calls pass true after a token error.
            if (string.IsNullOrWhiteSpace(TuyaIoTToken) || flag)
            {
                // A new helper is created here with this instance's AppID and AppSecret, so the
                // token is signed with the configured credentials.
                TuyaIoTApiHelper TuyaIoTApi = new TuyaIoTApiHelper { AppID = this.AppID, AppSecret = this.AppSecret };
                var result_getToken = TuyaIoTApi.GetToken();
                if (result_getToken.success)
                {
                    TuyaIoTToken = result_getToken.resultjson;
                    // The whole result JSON is cached for 7200 seconds from local time; the expire
                    // value inside it is not read here.
                    LuckCache.CacheInstance.StringSet(cachekey, result_getToken.resultjson, DateTime.Now.AddSeconds(7200));
                }
                else
                {
                    // A failed fetch returns an empty token and leaves any existing cache entry as
                    // it was.
                    return "";
                }
                
            }
            // Deserializing the text "null" gives null, which the check below turns into an empty
            // token.
            TuyaIoTTokenInfo TuyaIoTTokenInfo = JsonConvert.DeserializeObject<TuyaIoTTokenInfo>(TuyaIoTToken);
            if (TuyaIoTTokenInfo == null || string.IsNullOrWhiteSpace(TuyaIoTTokenInfo.access_token))
            {
                return "";
            }
            return TuyaIoTTokenInfo.access_token;

        }

        /// <summary>
        /// 涂鸦接口错误代码解释
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetTuyaIoTErrmsgByCode(string code)
        {
            string resultMSG = "";
            // The code arrives as the string form of the int code, so the default 0 from a "{}"
            // reply maps to an empty message rather than the generic one.
            if (string.IsNullOrWhiteSpace(code)||code=="0")
            {
                return resultMSG;
            }
            switch (code)
            {
                case "500":
                    resultMSG = "系统错误，请联系管理员";
                    break;
                case "1000":
                    resultMSG = "数据不存在";
                    break;
                case "1001":
                    resultMSG = "非法密钥";
                    break;
                case "1002":
                    resultMSG = @"访问令牌为空";
                    break;
                case "1003":
                    resultMSG = "无效的 Grant 类型";
                    break;
                case "1004":
                    resultMSG = "无效的签名";
                    break;
                case "1005":
                    resultMSG = "无效的 Appkey";
                    break;
                case "1006":
                    resultMSG = "不支持的 Content 类型";
                    break;
                case "1007":
                    resultMSG = "不支持 Appkey，请使用云端 Key";
                    break;
                // 1010 through 1012 are the codes the device calls treat as token errors and
                // retry.
                case "1010":
                    resultMSG = "Token 已过期";
                    break;
                case "1011":
                    resultMSG = "无效的 Token";
                    break;
                case "1012":
                    resultMSG = "无效的 Token 状态";
                    break;
                case "1013":
                    resultMSG = "无效的请求时间";
                    break;
                case "1100":
                    resultMSG = "参数为空";
                    break;
                case "1101":
                    resultMSG =  "无效的参数范围";
                    break;
                case "1102":
                    resultMSG = "参数为 Null";
                    break;
                case "1103":
                    resultMSG = "指令下发失败";
                    break;
                case "1104":
                    resultMSG = "类型错误";
                    break;
                case "1105":
                    resultMSG = "缺少 Header";
                    break;
                case "1106":
                    resultMSG =  "权限受限\t";
                    break;
                case "1107":
                    resultMSG = "无效的代码";
                    break;

                case "2001":
                    resultMSG = "设备已离线";
                    break;
                case "2002":
                    resultMSG = "用户账号下无设备";
                    break;
                case "2003":
                    resultMSG = "不支持的指令";
                    break;
                case "2004":
                    resultMSG = "不支持的锁类型";
                    break;
                case "2005":
                    resultMSG = "产品不存在";
                    break;
                case "2006":
                    resultMSG = "用户不存在";
                    break;
                case "2007":
                    resultMSG = "设备 Token 过期";
                    break;
                case "2008":
                    resultMSG = "不支持的指令或值";
                    break;
                case "2009":
                    resultMSG = "不支持此类设备";
                    break;
                case "2010":
                    resultMSG =  "设备不存在";
                    break;
                case "2012":
                    resultMSG = "不支持的应用";
                    break;
                case "2013":
                    resultMSG =  "添加定时任务失败";
                    break;
                case "2014":
                    resultMSG = "设备无定时任务";
                    break;
                case "2015":
                    resultMSG = "不支持的分类";
                    break;
                // Any nonzero code not listed, such as 2011, gets the generic call-failure
                // message.
                default:
                    resultMSG = "调用接口发生错误";
                    break;

            }
            return resultMSG;
        }

    }
}
