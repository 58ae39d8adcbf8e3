/*
 * Builds signed JSON requests to a payment gateway and turns its replies into result objects.
 * Request types take their shared terminal fields from LuckCommonParameter and their reply fields
 * from LuckCommonParameterResult. Each LuckPayUtility method derives a token from key and
 * terminal_time, hashes a fixed list of fields into key_sign, serializes the whole model and posts
 * it through HttpWebResponseUtility.CreatePostHttpResponseByJson to the configured base address
 * plus an action path. A 200 reply is read as UTF-8 and deserialized into the matching result
 * type; other outcomes give null or, in Close, a failure result. key_sign is written onto the
 * caller's model, so every signed call changes the object passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Newtonsoft.Json;

namespace Luck.Common.Pay
{

    /// <summary>
    /// Static helpers that build HttpWebRequest objects for a GET, a form POST and a JSON POST,
    /// plus the MD5 hex routine that LuckPayUtility uses for its tokens and signatures. Each
    /// request method returns the live HttpWebResponse, and the caller owns and must dispose it.
    /// </summary>
    public class HttpWebResponseUtility
    {
        /// <summary>
        /// Sent as the User-Agent header whenever the caller passes a null or empty userAgent.
        /// </summary>
        private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

        /// <summary>
        /// Sends a GET and returns the response. A null or empty url throws ArgumentNullException.
        /// HttpWebRequest.GetResponse throws WebException for error statuses such as 404, so those
        /// never come back as a response object. Unlike the POST helpers, this one sets no
        /// certificate callback and keeps the default protocol version.
        /// </summary>
        public static HttpWebResponse CreateGetHttpResponse(string url, int? timeout, string userAgent, CookieCollection cookies)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            // The default is set first and then replaced only when a non-empty userAgent is given.
            request.UserAgent = DefaultUserAgent;
            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            // A null timeout keeps HttpWebRequest's own default of 100 seconds.
            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                // A fresh container per request, so the given cookies go only to this call, and
                // any cookies the server sets land in this container rather than in a shared one.
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// Posts parameters as an application/x-www-form-urlencoded body. Both url and
        /// requestEncoding are required and throw ArgumentNullException when missing; the
        /// dictionary may be null.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, int? timeout, string userAgent, Encoding requestEncoding, CookieCollection cookies)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (requestEncoding == null)
            {
                throw new ArgumentNullException("requestEncoding");
            }
            HttpWebRequest request = null;
            //如果是发送HTTPS请求  
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // This assigns the process-wide ServicePointManager callback, so it applies to
                // every later HTTPS request in the application, not only to this one.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                // HTTP/1.0 is forced only for HTTPS addresses; plain HTTP requests keep the
                // default version.
                request.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            else
            {
                request.UserAgent = DefaultUserAgent;
            }

            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            //如果需要POST数据  
            if (!(parameters == null || parameters.Count == 0))
            {
                StringBuilder buffer = new StringBuilder();
                // i marks the first pair so that only later pairs get a leading '&'. For example,
                // {a:"1", b:"2"} becomes "a=1&b=2", in the dictionary's enumeration order, with
                // keys and values inserted as they are.
                int i = 0;
                foreach (string key in parameters.Keys)
                {
                    if (i > 0)
                    {
                        buffer.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        buffer.AppendFormat("{0}={1}", key, parameters[key]);
                    }
                    i++;
                }
                // requestEncoding alone decides the bytes; the content type set above names no
                // charset.
                byte[] data = requestEncoding.GetBytes(buffer.ToString());
                // Disposing the stream completes the body before GetResponse is called.
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// JSON POST used by every LuckPayUtility call. jsonstr is sent exactly as given, with no
        /// check that it is valid JSON, and the HTTPS handling matches CreatePostHttpResponse.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponseByJson(string url, string jsonstr, int? timeout, string userAgent, Encoding requestEncoding, CookieCollection cookies)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (requestEncoding == null)
            {
                throw new ArgumentNullException("requestEncoding");
            }
            HttpWebRequest request = null;
            //如果是发送HTTPS请求  
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                request.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            request.Method = "POST";
            // The charset comes from the encoding's WebName, so Encoding.UTF8 gives
            // "application/json; charset=utf-8".
            request.ContentType = "application/json; charset=" + requestEncoding.WebName;

            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            else
            {
                request.UserAgent = DefaultUserAgent;
            }

            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            string paraUrlCoded = jsonstr;
            byte[] payload = requestEncoding.GetBytes(paraUrlCoded);
            // ContentLength is the byte count, not the character count: {"a":"中"} is 9 characters
            // but 11 UTF-8 bytes. It has to be set before GetRequestStream, because HttpWebRequest
            // rejects the change once the stream is open.
            request.ContentLength = payload.Length;
            // 把数据写入请求流。        
            Stream writer = request.GetRequestStream();
            writer.Write(payload, 0, payload.Length);
            // Closing the stream finishes the body; the response is requested only after that.
            writer.Close();
            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// Certificate check for the HTTPS paths: it accepts the server only when no SSL policy
        /// error is reported, so a name mismatch or an untrusted chain fails the request.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input with MD5 and returns 32 uppercase hex characters.
        /// BitConverter yields text like "0A-1B-..." and removing the dashes gives "0A1B...". A
        /// null input throws in Encoding.GetBytes. Callers that need lowercase call ToLower
        /// themselves, as the signature code below does.
        /// </summary>
        public static string MD532(string ConvertString)
        {
            MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
            return BitConverter.ToString(md5CSP.ComputeHash(Encoding.UTF8.GetBytes(ConvertString))).Replace("-", "");
        }
    }


    /// <summary>
    /// 公共请求
    /// </summary>
    public class LuckCommonParameter
    {
        /// <summary>
        /// 支付类型
        /// </summary>
        public string pay_type { get; set; }
        /// <summary>
        /// 渠道类型
        /// </summary>
        public string channel_type { get; set; }
        /// <summary>
        /// 商户编号
        /// </summary>
        public string merchant_no { get; set; }
        /// <summary>
        /// 终端号
        /// </summary>
        public string terminal_id { get; set; }
        /// <summary>
        /// 终端流水
        /// </summary>
        public string terminal_trace { get; set; }
        /// <summary>
        /// 终端交易时间
        /// </summary>
        public string terminal_time { get; set; }
        /// <summary>
        /// 签名串
        /// </summary>
        public string key_sign { get; set; }

        /// <summary>
        /// 获取token签名需要的key值
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// 服务平台机构编号
        /// </summary>
        public string orgNo { get; set; }
    }

    /// <summary>
    /// 公共请求返回
    /// </summary>
    public class LuckCommonParameterResult
    {
        /// <summary>
        /// 通讯状态 0:接口调用成功 02:接口调用失败
        /// </summary>
        public string return_code { get; set; }
        /// <summary>
        /// 返回码描述
        /// </summary>
        public string return_msg { get; set; }
        /// <summary>
        /// 结果码 0:成功  1:失败  2:异常  3:处理中
        /// </summary>
        public string result_code { get; set; }
        /// <summary>
        /// 商户编号
        /// </summary>
        public string merchant_no { get; set; }
        /// <summary>
        /// 终端号
        /// </summary>
        public string terminal_id { get; set; }

        /// <summary>
        /// 终端流水
        /// </summary>
        public string terminal_trace { get; set; }
        /// <summary>
        /// 终端交易时间
        /// </summary>
        public string terminal_time { get; set; }

        /// <summary>
        /// 支付类型
        /// </summary>
        public string pay_type { get; set; }
    }

    /// <summary>
    /// 条码支付
    /// </summary>
    public class LuckBarcodePay : LuckCommonParameter
    {
        /// <summary>
        /// 授权码
        /// </summary>
        public string auth_no { get; set; }

        /// <summary>
        /// 支付金额，以分为单位
        /// </summary>
        public string total_fee { get; set; }

        /// <summary>
        /// 商品描述
        /// </summary>
        public string order_body { get; set; }

        /// <summary>
        /// 分期数,为 1，3，6，12 其中一个或者不送
        /// </summary>
        public string fenqi_num { get; set; }

        /// <summary>
        /// 商户附加数据
        /// </summary>
        public string attach { get; set; }

        /// <summary>
        /// 源系统门店编号
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 商圈ID  为0或者为空的时候 拉卡拉返回订单所属商户自身对账单二维码（0、空或者该ATN下确实没有商圈ID时，需要传入常量：0602030400） 
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 商圈编号
        /// </summary>
        public string CompCode { get; set; }

        /// <summary>
        /// 应用ID
        /// </summary>
        public string app_id { get; set; }

        /// <summary>
        /// 订单信息
        /// </summary>
        public string extraInfo { get; set; }
    }
    /// <summary>
    /// 京东支付订单信息
    /// </summary>
    public class JDPayExtraInfo
    {
        /// <summary>
        /// 支付扩展参数SN号
        /// </summary>
        public string sn { get; set; }
        /// <summary>
        /// 拉卡拉分配给京东商家的版本号
        /// </summary>
        public string version { get; set; }
    }
    /// <summary>
    /// Reply to BarcodePay and ComboBarcodePay. Json.NET fills the fields by name from the
    /// gateway's JSON, and any field missing from the reply stays null.
    /// </summary>
    public class LuckBarcodePayResult : LuckCommonParameterResult
    {

        /// <summary>
        /// 订单总金额
        /// </summary>
        public string total_fee { get; set; }
        /// <summary>
        /// --------------------------本方出码 start--------------------------
        /// </summary>
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 交易系统唯一订单号
        /// </summary>
        public string orderNo { get; set; }
        /// <summary>
        /// --------------------------本方出码 end--------------------------
        /// </summary>

        /// <summary>
        /// 支付宝和微信是bizno，是支付宝交易订单号，是微信支付订单号
        /// 海科是客户识别标志，现设置为交易的16位序列号
        /// 汇宜是卡号
        /// 随行付是微信openid
        /// 锦绣前程宝是支付者message
        /// 新大陆是订单日期
        /// </summary>
        public string user_id { get; set; }
        /// <summary>
        /// 商户附加数据
        /// </summary>
        public string attach { get; set; }
    }

    /// <summary>
    /// LuckJSPay 的摘要说明
    /// </summary>
    public class LuckJsPay : LuckCommonParameter
    {
        /// <summary>
        /// 授权码，
        /// 微信公众账户：使用微信授权接口获取（https://api.weixin.qq.com/sns/oauth2/access_token?appid={appid}&secret={secret}&code={code}&grant_type=authorization_code）
        /// 公众号请求授权URL格式：http://pay.lcsw.cn/Admin/OAuth.aspx （code=今付通-授权码&app_id=微信appid&redirect_uri=回调地址&response_type=code&scope=snsapi_base&state=STATE#wechat_redirect）
        /// 支付宝号授权码：使用支付宝授权接口中获取
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 微信用户唯一标识
        /// 支付宝的值请传0
        /// </summary>
        public string open_id { get; set; }
        /// <summary>
        /// 支付金额，以分为单位
        /// </summary>
        public string total_fee { get; set; }

        /// <summary>
        /// 商品描述
        /// </summary>
        public string order_body { get; set; }

        /// <summary>
        /// 商户附加数据
        /// </summary>
        public string attach { get; set; }

        /// <summary>
        /// 异步通知地址
        /// </summary>
        public string notify_url { get; set; }

        /// <summary>
        /// 应用表示（如：微信公众账户
        /// 实体门店需要区分的情况应用ID，渠道为微信的时候就是传的公众ID，渠道为支付宝的时候就是传2088号）
        /// </summary>
        public string app_id { get; set; }

        /// <summary>
        /// 店铺编号 
        /// 实体门店需要区分的情况 商户查询时返回
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 店铺名称
        /// 实体门店需要区分的情况 商户查询时返回
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 商圈ID(赠送的二维码) 实体门店需要区分的情况 商户查询时返回//为0或者为空的时候 拉卡拉返回订单所属商户自身对账单二维码
        /// （0、空或者该ATN下确实没有商圈ID时，需要传入常量(0602030400)，才会返回总部对账关注二维码信息） 
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 商圈编号
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 点餐订单微信下单类型（01表示扫一扫，02表示到店自提，03快递配送，无此参数或非微信渠道返回图片，有此参数并且为微信渠道返回图片路径）
        /// </summary>
        public string food_order_type { get; set; }
    }

    /// <summary>
    /// Reply to JsPay and MiniPay, carrying appId, timeStamp, nonceStr, package_str, signType and
    /// paySign as the gateway returns them. IsEntryPay is an int, so it reads as 0 when the reply
    /// leaves it out.
    /// </summary>
    public class LuckJsPayResult : LuckCommonParameterResult
    {
        /// <summary>
        /// --------------------------本方出码 start--------------------------
        /// </summary>
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 订单总金额
        /// </summary>
        public string total_fee { get; set; }
        /// <summary>
        /// appid
        /// 微信：微信分配的公众账号ID
        /// 支付宝：合作伙伴身份标识2088开头
        /// </summary>
        public string appId { get; set; }
        /// <summary>
        /// 时间戳
        /// </summary>
        public string timeStamp { get; set; }
        /// <summary>
        /// 随机字符串
        /// </summary>
        public string nonceStr { get; set; }
        /// <summary>
        /// 预支付交易会话标识，是由拉卡拉统一下单接口回来
        /// </summary>
        public string package_str { get; set; }
        /// <summary>
        /// 签名算法
        /// </summary>
        public string signType { get; set; }
        /// <summary>
        /// 正式签名
        /// </summary>
        public string paySign { get; set; }


        /// <summary>
        /// 交易系统唯一订单号
        /// </summary>
        public string ali_trade_no { get; set; }
        /// <summary>
        /// 商户附加数据
        /// </summary>
        public string attach { get; set; }


        /// <summary>
        /// 是否需要跳转路径(食堂会场参数) 1是 0否
        /// </summary>
        public int IsEntryPay { get; set; }

        /// <summary>
        /// 跳转路径(食堂会场参数) 食堂会场需要进行跳转跳转路径需要进行编码 encodeURIComponent
        /// </summary>
        public string EntryPayPath { get; set; }



        /// <summary>
        /// --------------------------本方出码 end--------------------------
        /// </summary>
    }

    /// <summary>
    /// 订单取消
    /// </summary>
    public class LuckOrderCancel : LuckCommonParameter
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }
    }

    /// <summary>
    /// 订单取消返回
    /// </summary>
    public class LuckOrderCancelResult : LuckCommonParameterResult
    {

    }



    /// <summary>
    /// 订单关闭
    /// </summary>
    public class LuckOrderClose : LuckCommonParameter
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }
    }

    /// <summary>
    /// 订单关闭返回
    /// </summary>
    public class LuckOrderCloseResult : LuckCommonParameterResult
    {

    }


    /// <summary>
    /// 订单查询
    /// </summary>
    public class LuckOrderQuery : LuckCommonParameter
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }
    }

    /// <summary>
    /// 订单查询返回
    /// </summary>
    public class LuckOrderQueryResult : LuckCommonParameterResult
    {
        /// <summary>
        /// W
        /// 0（支付成功）
        /// 1（未支付）
        /// 2（已使用）
        /// S
        /// 0 已成功   1 已取消   2 已消费   3 已撤销   4 已失效   5 投诉中   6 已退款
        /// </summary>
        public string trade_state { get; set; }
        /// <summary>
        /// 订单总金额
        /// </summary>
        public string total_fee { get; set; }
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 交易系统唯一订单号
        /// </summary>
        public string orderNo { get; set; }
        /// <summary>
        /// 支付宝和微信是bizno，是支付宝交易订单号，是微信支付订单号
        /// 海科是客户识别标志，现设置为交易的16位序列号
        /// 汇宜是卡号
        /// 随行付是微信openid
        /// 锦绣前程宝是支付者message
        /// 新大陆是订单日期
        /// </summary>
        public string user_id { get; set; }

        /// <summary>
        /// 商户附加数据
        /// </summary>
        public string attach { get; set; }

        /// <summary>
        /// 商家优惠券号
        /// </summary>
        public string channel_trade_no { get; set; }
    }

    /// <summary>
    /// 预下单
    /// </summary>
    public class LuckPrePay : LuckCommonParameter
    {
        /// <summary>
        /// 支付金额，以分为单位
        /// </summary>
        public string total_fee { get; set; }

        /// <summary>
        /// 商品描述
        /// </summary>
        public string order_body { get; set; }

        /// <summary>
        /// 商户附加数据
        /// </summary>
        public string attach { get; set; }
    }

    /// <summary>
    /// Reply to PrePay; besides the order numbers it carries qr_code, the text to render as a
    /// payment code.
    /// </summary>
    public class LuckPrePayResult : LuckCommonParameterResult
    {
        /// <summary>
        /// 订单总金额
        /// </summary>
        public string total_fee { get; set; }
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 交易系统唯一订单号
        /// </summary>
        public string orderNo { get; set; }
        /// <summary>
        /// 海科是客户识别标志，现设置为交易的16位序列号
        /// </summary>
        public string user_id { get; set; }
        /// <summary>
        /// 商户附加数据
        /// </summary>
        public string attach { get; set; }
        /// <summary>
        /// 支付二维码生成的URL，把这个URL信息生成二维码展现到终端屏幕上最终提供客户支付使用
        /// </summary>
        public string qr_code { get; set; }
    }



    /// <summary>
    /// 退款
    /// </summary>
    public class LuckRefund : LuckCommonParameter
    {
        /// <summary>
        /// 退款金额，以分为单位
        /// </summary>
        public string refund_fee { get; set; }
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }
    }

    /// <summary>
    /// 退款返回
    /// </summary>
    public class LuckRefundResult : LuckCommonParameterResult
    {
        /// <summary>
        /// 退款金额，以分为单位
        /// </summary>
        public string refund_fee { get; set; }
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 交易系统唯一订单号
        /// </summary>
        public string orderNo { get; set; }
    }



    /// <summary>
    /// Adds no fields, so the PubSigQry signature and body consist only of the common parameters.
    /// </summary>
    public class LuckPubSigQry : LuckCommonParameter
    {

    }


    /// <summary>
    /// Reply to PubSigQry. It does not inherit LuckCommonParameterResult, so it has no result_code
    /// or terminal_trace, and callers judge success from return_code.
    /// </summary>
    public class LuckPubSigQryResult
    {
        public string return_code { get; set; }

        public string return_msg { get; set; }

        public string merchant_no { get; set; }
        public string terminal_id { get; set; }

        public string appId { get; set; }

        public string appIdKey { get; set; }

        /// <summary>
        /// Json.NET matches property names case-insensitively when deserializing, so an
        /// "operation_type" key in the reply still fills this property.
        /// </summary>
        public string Operation_type { get; set; }

        public string pay_type { get; set; }
    }

    /// <summary>
    /// Gateway client. Every method except RestaurantOrderDataUpload runs the same steps in the
    /// same order: token, signature, serialize, post, read. key_sign has to be assigned before
    /// SerializeObject, because serialization captures the model's values at that moment.
    /// </summary>
    public class LuckPayUtility
    {
        /// <summary>
        /// Read once when the class is first used, so a later change to the setting is not seen
        /// while the process runs. Each call appends "/api/Pay/&lt;action&gt;", so a base value of
        /// X sends a query to X/api/Pay/Query.
        /// </summary>
        private static string payurl = Configs.AppSettingsValue("LuckPaymentUrl", "");
        /// <summary>
        /// 条码支付
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckBarcodePayResult BarcodePay(LuckBarcodePay model)
        {

            // Two-step token: the uppercase MD5 hex of key, 32 characters, is joined with
            // terminal_time and hashed again. With terminal_time "123", the second hash runs over
            // a 35-character string. The token itself is not sent; it only goes into the
            // signature.
            string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key)) + model.terminal_time);

            // The signature covers only these fields, in this fixed order, with the token last.
            // The MD5 of the whole string is lowercased, while the token inside it stays
            // uppercase. order_body, attach and the shop fields are sent but not signed. A null
            // field formats as empty text, for example "auth_no=&total_fee=...".
            model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&auth_no={6}&total_fee={7}&access_token={8}", model.pay_type, model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, model.auth_no, model.total_fee, access_token)).ToLower();
            string jsonstring = JsonConvert.SerializeObject(model);
            // The call uses the default timeout and user agent and sends no cookies. A status of
            // 400 or above makes GetResponse throw WebException, and that exception reaches the
            // caller.
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/BarcodePay", payurl), jsonstring, null, null, Encoding.UTF8, null);
            // Disposing resp also closes its response stream once the body has been read.
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                // The body is decoded as UTF-8 whatever charset the server declares.
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return JsonConvert.DeserializeObject<LuckBarcodePayResult>(json);
            }
            // Reached only for a non-200 status that did not throw, such as 202 or 204, so callers
            // must handle a null result.
            return null;
        }

        /// <summary>
        /// 组合支付的条码支付
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckBarcodePayResult ComboBarcodePay(LuckBarcodePay model)
        {
            // Same token as in BarcodePay; only the parentheses are grouped differently, and the
            // hashed text is the same.
            string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key) + model.terminal_time));

            // Unlike BarcodePay, the pay_type slot in the signed string is always empty
            // ("pay_type=&channel_type=..."), while the serialized body still carries
            // model.pay_type.
            model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&auth_no={6}&total_fee={7}&access_token={8}", "", model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, model.auth_no, model.total_fee, access_token)).ToLower();
            string jsonstring = JsonConvert.SerializeObject(model);
            // Same request shape as BarcodePay, posted to the ComboBarcodePay action instead.
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/ComboBarcodePay", payurl), jsonstring, null, null, Encoding.UTF8, null);
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return JsonConvert.DeserializeObject<LuckBarcodePayResult>(json);
            }
            return null;
        }

        /// <summary>
        /// 预下单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckPrePayResult PrePay(LuckPrePay model)
        {
            // Token built the same way: the uppercase MD5 of key is joined with terminal_time and
            // hashed again.
            string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key)) + model.terminal_time);

            // Signs the six common fields plus total_fee; there is no auth_no or out_trade_no in
            // this string, and order_body and attach travel unsigned.
            model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&total_fee={6}&access_token={7}", model.pay_type, model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, model.total_fee, access_token)).ToLower();
            string jsonstring = JsonConvert.SerializeObject(model);
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/PrePay", payurl), jsonstring, null, null, Encoding.UTF8, null);
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                // A 200 reply is deserialized into LuckPrePayResult, including qr_code when the
                // gateway returns one.
                return JsonConvert.DeserializeObject<LuckPrePayResult>(json);
            }
            return null;
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckRefundResult Refund(LuckRefund model)
        {
            // Same two-step token as the other signed calls.
            string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key)) + model.terminal_time);

            // Refund signs refund_fee and then out_trade_no after the common fields. Swapping the
            // two changes the hash, so the order has to stay as it is.
            model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&refund_fee={6}&out_trade_no={7}&access_token={8}", model.pay_type, model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, model.refund_fee, model.out_trade_no, access_token)).ToLower();
            string jsonstring = JsonConvert.SerializeObject(model);
            // Posted to the RefundOrder action, not to one named Refund.
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/RefundOrder", payurl), jsonstring, null, null, Encoding.UTF8, null);
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return JsonConvert.DeserializeObject<LuckRefundResult>(json);
            }
            return null;
        }


        /// <summary>
        /// 订单查询
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckOrderQueryResult Query(LuckOrderQuery model)
        {

            // Token from key and terminal_time, as above.
            string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key)) + model.terminal_time);

            // Query, Cancel and Close use the same signed field list, ending in out_trade_no
            // before the token; only the action path differs.
            model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&out_trade_no={6}&access_token={7}", model.pay_type, model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, model.out_trade_no, access_token)).ToLower();
            string jsonstring = JsonConvert.SerializeObject(model);
            // Sent to the Query action; the result's trade_state is a string code, passed on as
            // received.
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/Query", payurl), jsonstring, null, null, Encoding.UTF8, null);
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return JsonConvert.DeserializeObject<LuckOrderQueryResult>(json);
            }
            return null;
        }

        /// <summary>
        /// 订单取消
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckOrderCancelResult Cancel(LuckOrderCancel model)
        {

            // Same token as Query.
            string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key)) + model.terminal_time);

            // Identical to the Query signature string, so the same model fields produce the same
            // key_sign.
            model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&out_trade_no={6}&access_token={7}", model.pay_type, model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, model.out_trade_no, access_token)).ToLower();
            string jsonstring = JsonConvert.SerializeObject(model);
            // Only the path separates this from Query; the result type adds no fields to the
            // common reply.
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/Cancel", payurl), jsonstring, null, null, Encoding.UTF8, null);
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return JsonConvert.DeserializeObject<LuckOrderCancelResult>(json);
            }
            return null;
        }

        /// <summary>
        /// 查询支付渠道商户号 终端号 appId公众ID
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckPubSigQryResult PubSigQry(LuckPubSigQry model)
        {

            // Token from key and terminal_time.
            string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key)) + model.terminal_time);

            // Signs just the six common fields and the token, because LuckPubSigQry adds nothing
            // to sign.
            model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&access_token={6}", model.pay_type, model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, access_token)).ToLower();
            string jsonstring = JsonConvert.SerializeObject(model);
            // Also called from JsPay and MiniPay, so a failure here can stop those calls before
            // they send their own request.
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/PubSigQry", payurl), jsonstring, null, null, Encoding.UTF8, null);
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return JsonConvert.DeserializeObject<LuckPubSigQryResult>(json);
            }
            return null;
        }


        /// <summary>
        /// JSAPI支付(或小程序支付)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckJsPayResult JsPay(LuckJsPay model)
        {
            // For channel type "02", a PubSigQry round trip runs first on a new request object
            // copied from model. That lookup's key_sign lands on the copy, not on model, which is
            // signed separately below. An exception from the lookup ends JsPay before the payment
            // request is sent.
            if (model.channel_type == "02")
            {
                LuckPubSigQryResult pubSigQryData = PubSigQry(new LuckPubSigQry()
                {
                    channel_type = model.channel_type,
                    key = model.key,
                    merchant_no = model.merchant_no,
                    pay_type = model.pay_type,
                    terminal_id = model.terminal_id,
                    terminal_time = model.terminal_time,
                    terminal_trace = model.terminal_trace,
                    orgNo = model.orgNo
                });
            }
            // Token taken from model's own key and terminal_time, the same values given to the
            // lookup above.
            string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key)) + model.terminal_time);

            // The JsPay signature adds code and open_id before total_fee. MiniPay leaves both out,
            // so the two calls give different key_sign values for the same model.
            model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&code={6}&open_id={7}&total_fee={8}&access_token={9}", model.pay_type, model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, model.code, model.open_id, model.total_fee, access_token)).ToLower();
            string jsonstring = JsonConvert.SerializeObject(model);
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/JsPay", payurl), jsonstring, null, null, Encoding.UTF8, null);
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return JsonConvert.DeserializeObject<LuckJsPayResult>(json);
            }
            return null;
        }

        /// <summary>
        /// Mini支付(或小程序支付)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckJsPayResult MiniPay(LuckJsPay model)
        {
            // Same channel "02" lookup as in JsPay, again on a copy, so model keeps its own
            // key_sign.
            if (model.channel_type == "02")
            {
                LuckPubSigQryResult pubSigQryData = PubSigQry(new LuckPubSigQry()
                {
                    channel_type = model.channel_type,
                    key = model.key,
                    merchant_no = model.merchant_no,
                    pay_type = model.pay_type,
                    terminal_id = model.terminal_id,
                    terminal_time = model.terminal_time,
                    terminal_trace = model.terminal_trace,
                    orgNo = model.orgNo
                });
            }
            // Token built like the other calls.
            string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key)) + model.terminal_time);

            // Signed like PrePay: the common fields plus total_fee. code and open_id are still
            // sent in the body but are not signed.
            model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&total_fee={6}&access_token={7}", model.pay_type, model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, model.total_fee, access_token)).ToLower();
            string jsonstring = JsonConvert.SerializeObject(model);
            // Posted to the MiniPay action; the reply uses the same LuckJsPayResult shape as
            // JsPay.
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/MiniPay", payurl), jsonstring, null, null, Encoding.UTF8, null);
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return JsonConvert.DeserializeObject<LuckJsPayResult>(json);
            }
            return null;
        }

        /// <summary>
        /// 点餐订单数据上报
        /// </summary>
        /// <param name="orderfoodInfo"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static LuckOrderQueryResult RestaurantOrderDataUpload(LuckOrderFoodSourceData orderfoodInfo, string url = "pay.lcsw.cn")
        {
            // Null properties are left out of the JSON. Int fields such as total_amount,
            // discount_amount and each dish's price have no null state and are always sent, as 0
            // when unset.
            JsonSerializerSettings jsonSetting = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            // No token or key_sign here: the body is only the serialized order data.
            string jsonstring = JsonConvert.SerializeObject(orderfoodInfo, Formatting.None, jsonSetting);
            // The endpoint is built from payurl, like every other call in this class.
            HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/RestaurantOrderDataUpload", payurl), jsonstring, null, null, Encoding.UTF8, null);
            using (resp)
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                // The reply is read with the order-query result shape; fields the reply lacks stay
                // null.
                return JsonConvert.DeserializeObject<LuckOrderQueryResult>(json);
            }
            return null;
        }

        /// <summary>
        /// 订单关闭
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckOrderCloseResult Close(LuckOrderClose model)
        {
            // Unlike the other calls, Close never returns null and does not let exceptions out. A
            // WebException from an error status, or a serialization failure, both end in the catch
            // below.
            try
            {
                // Token built the same way as in the methods above.
                string access_token = HttpWebResponseUtility.MD532((HttpWebResponseUtility.MD532(model.key)) + model.terminal_time);

                // Same signed fields as Query and Cancel, ending with out_trade_no before the
                // token.
                model.key_sign = HttpWebResponseUtility.MD532(string.Format("pay_type={0}&channel_type={1}&merchant_no={2}&terminal_id={3}&terminal_trace={4}&terminal_time={5}&out_trade_no={6}&access_token={7}", model.pay_type, model.channel_type, model.merchant_no, model.terminal_id, model.terminal_trace, model.terminal_time, model.out_trade_no, access_token)).ToLower();
                string jsonstring = JsonConvert.SerializeObject(model);
                HttpWebResponse resp = HttpWebResponseUtility.CreatePostHttpResponseByJson(string.Format("{0}/api/Pay/Close", payurl), jsonstring, null, null, Encoding.UTF8, null);
                using (resp)
                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    string json = new StreamReader(resp.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    return JsonConvert.DeserializeObject<LuckOrderCloseResult>(json);
                }
                // A non-200 status that did not throw gives a built failure result with
                // return_code "02", the code the result type lists for a failed call.
                return new LuckOrderCloseResult() { return_code = "02", return_msg = "接口请求失败" };
            }
            catch (Exception ex)
            {
                // The log entry copies only these fields, leaving out key and key_sign. The
                // anonymous object takes its JSON names from the member names, such as
                // "out_trade_no".
                string logData = JsonConvert.SerializeObject(new
                {
                    model.pay_type,
                    model.channel_type,
                    model.merchant_no,
                    model.terminal_id,
                    model.terminal_trace,
                    model.terminal_time,
                    model.orgNo,
                    model.out_trade_no
                });
                LoggerHelper.Error(string.Format("Cancel--订单关闭交易异常:{0}", logData), ex);
                // The exception message is appended to return_msg, so the caller sees the cause
                // without reading the log.
                return new LuckOrderCloseResult() { return_code = "02", return_msg = "订单关闭交易异常:" + ex.Message };
            }
        }
    }
}
