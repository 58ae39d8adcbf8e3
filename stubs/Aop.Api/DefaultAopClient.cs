// Stand-in for the Alipay SDK Aop.Api (not served): DefaultAopClient.Execute, the call the code makes.
//   POST SERVERURL (the gateway the code names, e.g. https://openapi.alipay.com/gateway.do)
//   Content-Type: application/x-www-form-urlencoded;charset=CHARSET, the form fields:
//     app_id, method (e.g. alipay.system.oauth.token), format, charset, sign_type, timestamp
//     ("yyyy-MM-dd HH:mm:ss"), version, the request's own fields (biz_content, or grant_type,
//     code, refresh_token), and sign = base64(SHA256withRSA(PRIVATEKEY, the other non-empty fields
//     sorted by name as k=v joined by &)), PRIVATEKEY being base64 PKCS#1 or PKCS#8.
//   answer {"alipay_system_oauth_token_response":{"code":"10000","msg":"Success","user_id":"..."},"sign":"..."}
//     or {"error_response":{"code":"40002","msg":"...","sub_code":"...","sub_msg":"..."}}: the node
//     named after the method ("." -> "_", + "_response"), else error_response, fills the response
//     (code, msg, sub_code, sub_msg and the method's fields); Body holds the whole answer. The
//     answer's sign is not checked.
// When the appSetting LocalStandInUrl is set (for example http://127.0.0.1:18080), scheme, host and
// port are replaced by it and the original host goes in the Host header; without it the call goes
// out through the process's default proxy (Web.config system.net/defaultProxy).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Aop.Api
{
    public interface IAopClient
    {
        T Execute<T>(IAopRequest<T> request) where T : AopResponse;
    }

    public class DefaultAopClient : IAopClient
    {
        private readonly string _serverUrl;
        private readonly string _appId;
        private readonly string _privateKey;
        private readonly string _format;
        private readonly string _version;
        private readonly string _signType;
        private readonly string _charset;

        public DefaultAopClient(string serverUrl, string appId, string privateKeyPem, string format, string version, string signType, string alipayPulicKey, string charset, bool keyFromFile)
        {
            _serverUrl = serverUrl;
            _appId = appId;
            _privateKey = keyFromFile ? File.ReadAllText(privateKeyPem) : privateKeyPem;
            _format = format;
            _version = version;
            _signType = signType;
            _charset = string.IsNullOrEmpty(charset) ? "UTF-8" : charset;
        }

        public T Execute<T>(IAopRequest<T> request) where T : AopResponse
        {
            var fields = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "app_id", _appId },
                { "method", request.GetApiName() },
                { "format", _format },
                { "charset", _charset },
                { "sign_type", _signType },
                { "timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "version", _version }
            };
            foreach (var field in request.GetParameters())
            {
                fields[field.Key] = field.Value;
            }
            var filled = fields.Where(f => !string.IsNullOrEmpty(f.Value)).ToList();
            var encoding = Encoding.GetEncoding(_charset);
            var sign = Sign(string.Join("&", filled.Select(f => f.Key + "=" + f.Value)), encoding);
            filled.Add(new KeyValuePair<string, string>("sign", sign));
            var form = string.Join("&", filled.Select(f => f.Key + "=" + HttpUtility(f.Value, encoding)));

            var body = Post(form, encoding);
            var json = JObject.Parse(body);
            var node = json[request.GetApiName().Replace('.', '_') + "_response"] ?? json["error_response"];
            var response = node == null ? Activator.CreateInstance<T>() : node.ToObject<T>();
            response.Body = body;
            return response;
        }

        private string Post(string form, Encoding encoding)
        {
            var url = new Uri(_serverUrl);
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
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded;charset=" + _charset;
            var bytes = encoding.GetBytes(form);
            request.ContentLength = bytes.Length;
            using (var s = request.GetRequestStream())
            {
                s.Write(bytes, 0, bytes.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }

        private static string HttpUtility(string value, Encoding encoding)
        {
            return System.Web.HttpUtility.UrlEncode(value, encoding);
        }

        /// <summary>SHA256withRSA (RSA2) or SHA1withRSA (RSA) over the text with the app's private key.</summary>
        private string Sign(string content, Encoding encoding)
        {
            var der = Convert.FromBase64String(string.Concat((_privateKey ?? "").Split('\n').Where(l => !l.StartsWith("-----")).Select(l => l.Trim())));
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
            var signer = SignerUtilities.GetSigner(_signType == "RSA" ? "SHA1withRSA" : "SHA256withRSA");
            signer.Init(true, key);
            var data = encoding.GetBytes(content);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }
    }

    public interface IAopRequest<T> where T : AopResponse
    {
        string GetApiName();
        IDictionary<string, string> GetParameters();
    }

    public abstract class AopResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("sub_code")]
        public string SubCode { get; set; }

        [JsonProperty("sub_msg")]
        public string SubMsg { get; set; }

        [JsonIgnore]
        public string Body { get; set; }
    }
}
