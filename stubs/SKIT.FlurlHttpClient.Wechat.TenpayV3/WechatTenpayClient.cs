// Stand-in for SKIT.FlurlHttpClient.Wechat.TenpayV3 (not served): the WeChat Pay v3 client with the
// merchant-coupon (busifavor) calls the code makes, over the v3 REST API at
// https://api.mch.weixin.qq.com (JSON in and out):
//   POST  /v3/marketing/favor/media/image-upload   multipart: meta {"filename","sha256"} + file  -> {"media_url"}
//   POST  /v3/marketing/busifavor/stocks           the stock (see Models)                      -> {"stock_id","create_time"}
//   POST  /v3/marketing/busifavor/callbacks        {"mchid","notify_url"}                      -> {...}
//   PATCH /v3/marketing/busifavor/stocks/{stock_id} {"out_request_no","goods_name","display_pattern_info"} -> 204
//   POST  /v3/marketing/busifavor/coupons/deactivate {"coupon_code","stock_id","out_request_no"} -> {...}
//   GET   /v3/marketing/busifavor/users/{openid}/coupons/{coupon_code}/appids/{appid}       -> the coupon
//   POST  /v3/marketing/busifavor/coupons/use      {"coupon_code","stock_id","appid","use_time","use_request_no","openid"}
//                                                  -> {"stock_id","openid","wechatpay_use_time"}
// Each request carries Authorization: WECHATPAY2-SHA256-RSA2048 mchid="..",nonce_str="..",
// signature="..",timestamp="..",serial_no=".." where signature = base64(SHA256withRSA(merchant
// private key (PEM, PKCS#8 or PKCS#1), "METHOD\nPATH\nTIMESTAMP\nNONCE\nBODY\n")). A refusal is any
// non-2xx answer, its body {"code":"..","message":".."} giving ErrorCode and ErrorMessage. The
// answer's own signature (platform certificates) is not checked.
// When the appSetting LocalStandInUrl is set (for example http://127.0.0.1:18080), scheme, host and
// port are replaced by it and the original host goes in the Host header; without it the call goes
// out through the process's default proxy (Web.config system.net/defaultProxy).
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using SKIT.FlurlHttpClient.Wechat.TenpayV3.Models;
using SKIT.FlurlHttpClient.Wechat.TenpayV3.Settings;

namespace SKIT.FlurlHttpClient.Wechat.TenpayV3
{
    public class WechatTenpayClientOptions
    {
        public string MerchantId { get; set; }
        /// <summary>
        /// This stub never reads the v3 secret. The library uses it to decrypt the AES-GCM
        /// encrypted parts of WeChat Pay callbacks and answers.
        /// </summary>
        public string MerchantV3Secret { get; set; }
        public string MerchantCertSerialNumber { get; set; }
        public string MerchantCertPrivateKey { get; set; }
        public CertificateManager CertificateManager { get; set; }
    }

    public abstract class WechatTenpayRequest
    {
    }

    public abstract class WechatTenpayResponse
    {
        [JsonIgnore]
        public int RawStatus { get; internal set; }

        [JsonProperty("code")]
        public string ErrorCode { get; set; }

        [JsonProperty("message")]
        public string ErrorMessage { get; set; }

        public bool IsSuccessful()
        {
            return RawStatus >= 200 && RawStatus < 300 && string.IsNullOrEmpty(ErrorCode);
        }
    }

    public class WechatTenpayClient
    {
        /// <summary>
        /// This stub fixes the host. The library takes it from an endpoint option, which these
        /// options lack, so the host can only be redirected through the LocalStandInUrl setting.
        /// </summary>
        private const string BaseUrl = "https://api.mch.weixin.qq.com";
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy-MM-dd'T'HH:mm:sszzz"
        };

        private readonly WechatTenpayClientOptions _options;

        public WechatTenpayClient(WechatTenpayClientOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// This stub names the file image.jpg when it starts with the bytes FF D8, and image.png
        /// for anything else, with the matching content type. The library's request instead lets
        /// the caller set the file name and content type, so a GIF or BMP is sent labelled as PNG
        /// here.
        /// </summary>
        public Task<UploadMarketingMediaImageResponse> ExecuteUploadMarketingMediaImageAsync(UploadMarketingMediaImageRequest request)
        {
            var jpeg = request.FileBytes.Length > 1 && request.FileBytes[0] == 0xFF && request.FileBytes[1] == 0xD8;
            var fileName = jpeg ? "image.jpg" : "image.png";
            string sha256;
            using (var sha = SHA256.Create())
            {
                sha256 = string.Concat(sha.ComputeHash(request.FileBytes).Select(b => b.ToString("x2")));
            }
            var meta = JsonConvert.SerializeObject(new { filename = fileName, sha256 = sha256 });
            var boundary = "--------" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            var head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"meta\"\r\nContent-Type: application/json\r\n\r\n" + meta + "\r\n"
                + "--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\nContent-Type: " + (jpeg ? "image/jpeg" : "image/png") + "\r\n\r\n");
            var tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            body.Write(head, 0, head.Length);
            body.Write(request.FileBytes, 0, request.FileBytes.Length);
            body.Write(tail, 0, tail.Length);
            return Send<UploadMarketingMediaImageResponse>("POST", "/v3/marketing/favor/media/image-upload", meta, body.ToArray(), "multipart/form-data; boundary=" + boundary);
        }

        /// <summary>
        /// Unlike the library, whose execute methods also take an optional cancellation token,
        /// these calls cannot be cancelled.
        /// </summary>
        public Task<CreateMarketingBusifavorStockResponse> ExecuteCreateMarketingBusifavorStockAsync(CreateMarketingBusifavorStockRequest request)
        {
            return SendJson<CreateMarketingBusifavorStockResponse>("POST", "/v3/marketing/busifavor/stocks", request);
        }

        public Task<UpdateMarketingBusifavorCallbackResponse> ExecuteUpdateMarketingBusifavorCallbackAsync(UpdateMarketingBusifavorCallbackRequest request)
        {
            return SendJson<UpdateMarketingBusifavorCallbackResponse>("POST", "/v3/marketing/busifavor/callbacks", request);
        }

        public Task<UpdateMarketingBusifavorStockResponse> ExecuteUpdateMarketingBusifavorStockAsync(UpdateMarketingBusifavorStockRequest request)
        {
            return SendJson<UpdateMarketingBusifavorStockResponse>("PATCH", "/v3/marketing/busifavor/stocks/" + Uri.EscapeDataString(request.StockId), request);
        }

        public Task<DeactivateMarketingBusifavorCouponResponse> ExecuteDeactivateMarketingBusifavorCouponAsync(DeactivateMarketingBusifavorCouponRequest request)
        {
            return SendJson<DeactivateMarketingBusifavorCouponResponse>("POST", "/v3/marketing/busifavor/coupons/deactivate", request);
        }

        public Task<GetMarketingBusifavorUserCouponByCouponCodeResponse> ExecuteGetMarketingBusifavorUserCouponByCouponCodeAsync(GetMarketingBusifavorUserCouponByCouponCodeRequest request)
        {
            var path = "/v3/marketing/busifavor/users/" + Uri.EscapeDataString(request.OpenId) + "/coupons/" + Uri.EscapeDataString(request.CouponCode) + "/appids/" + Uri.EscapeDataString(request.AppId);
            return Send<GetMarketingBusifavorUserCouponByCouponCodeResponse>("GET", path, "", null, null);
        }

        public Task<SetMarketingBusifavorCouponUsedResponse> ExecuteSetMarketingBusifavorCouponUsedAsync(SetMarketingBusifavorCouponUsedRequest request)
        {
            return SendJson<SetMarketingBusifavorCouponUsedResponse>("POST", "/v3/marketing/busifavor/coupons/use", request);
        }

        private Task<T> SendJson<T>(string method, string path, WechatTenpayRequest request) where T : WechatTenpayResponse, new()
        {
            var json = JsonConvert.SerializeObject(request, JsonSettings);
            return Send<T>(method, path, json, Encoding.UTF8.GetBytes(json), "application/json");
        }

        private async Task<T> Send<T>(string method, string path, string signedBody, byte[] body, string contentType) where T : WechatTenpayResponse, new()
        {
            var timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
            var nonce = Guid.NewGuid().ToString("N");
            var signature = Sign(method + "\n" + path + "\n" + timestamp + "\n" + nonce + "\n" + signedBody + "\n");

            var url = new Uri(BaseUrl + path);
            var target = url;
            var local = ConfigurationManager.AppSettings["LocalStandInUrl"];
            if (!string.IsNullOrEmpty(local))
            {
                var baseUri = new Uri(local);
                target = new UriBuilder(url) { Scheme = baseUri.Scheme, Host = baseUri.Host, Port = baseUri.Port }.Uri;
            }
            var request = (HttpWebRequest)WebRequest.Create(target);
            if (target != url)
            {
                request.Host = url.Host;
            }
            request.Method = method;
            request.Accept = "application/json";
            request.UserAgent = "SKIT.FlurlHttpClient.Wechat.TenpayV3 stand-in";
            request.Headers["Authorization"] = string.Format("WECHATPAY2-SHA256-RSA2048 mchid=\"{0}\",nonce_str=\"{1}\",signature=\"{2}\",timestamp=\"{3}\",serial_no=\"{4}\"",
                _options.MerchantId, nonce, signature, timestamp, _options.MerchantCertSerialNumber);
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (var s = await request.GetRequestStreamAsync().ConfigureAwait(false))
                {
                    s.Write(body, 0, body.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false);
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                var text = reader.ReadToEnd();
                var result = string.IsNullOrWhiteSpace(text) ? new T() : JsonConvert.DeserializeObject<T>(text, JsonSettings) ?? new T();
                result.RawStatus = (int)response.StatusCode;
                return result;
            }
        }

        private string Sign(string message)
        {
            var pem = _options.MerchantCertPrivateKey ?? "";
            var der = Convert.FromBase64String(string.Concat(pem.Split('\n').Where(l => !l.StartsWith("-----")).Select(l => l.Trim())));
            var sequence = (Asn1Sequence)Asn1Object.FromByteArray(der);
            AsymmetricKeyParameter key;
            if (sequence.Count == 9)
            {
                var rsa = RsaPrivateKeyStructure.GetInstance(sequence);
                key = new RsaPrivateCrtKeyParameters(rsa.Modulus, rsa.PublicExponent, rsa.PrivateExponent, rsa.Prime1, rsa.Prime2, rsa.Exponent1, rsa.Exponent2, rsa.Coefficient);
            }
            else
            {
                key = PrivateKeyFactory.CreateKey(PrivateKeyInfo.GetInstance(sequence));
            }
            var signer = SignerUtilities.GetSigner("SHA256withRSA");
            signer.Init(true, key);
            var data = Encoding.UTF8.GetBytes(message);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }
    }
}
