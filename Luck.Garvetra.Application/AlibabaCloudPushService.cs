using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Aliyun mobile push of the cashier app's notices: one Push call of the Aliyun OpenAPI (RPC
    /// style, HMAC-SHA1 signed with the AccessKey pair of the settings AliyunPushAccessKeyId and
    /// AliyunPushAccessKeySecret) to the app's account alias. AliyunPushUrl names the endpoint.
    /// </summary>
    public class AlibabaCloudPushService
    {
        /// <summary>
        /// Sends the message to the Android devices bound to the account; the print content, the
        /// company and the user go along as extra parameters. result tells whether Aliyun accepted
        /// the push; the text returned is its error message (empty when accepted).
        /// </summary>
        public string ExecutePush(string appKey, string title, string packageName, string account, string pushType, string body, object printContent, string compId, string userId, out bool result)
        {
            result = false;
            var accessKeyId = Configs.AppSettingsValue("AliyunPushAccessKeyId", "");
            var accessKeySecret = Configs.AppSettingsValue("AliyunPushAccessKeySecret", "");
            if (string.IsNullOrWhiteSpace(accessKeyId) || string.IsNullOrWhiteSpace(accessKeySecret))
            {
                return "未配置阿里云推送AccessKey";
            }
            var extParameters = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "printcontent", printContent }, { "compId", compId }, { "userId", userId }, { "packageName", packageName }
            });
            var parameters = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "Action", "Push" }, { "Version", "2016-08-01" }, { "Format", "JSON" }, { "RegionId", "cn-hangzhou" },
                { "AccessKeyId", accessKeyId }, { "SignatureMethod", "HMAC-SHA1" }, { "SignatureVersion", "1.0" },
                { "SignatureNonce", Guid.NewGuid().ToString("N") },
                { "Timestamp", DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) },
                { "AppKey", appKey ?? "" }, { "PushType", pushType }, { "DeviceType", "ANDROID" }, { "Target", "ACCOUNT" },
                { "TargetValue", account }, { "Title", title ?? "" }, { "Body", body ?? "" }, { "AndroidExtParameters", extParameters }
            };
            var query = string.Join("&", parameters.Select(p => PercentEncode(p.Key) + "=" + PercentEncode(p.Value)));
            var stringToSign = "GET&" + PercentEncode("/") + "&" + PercentEncode(query);
            string signature;
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(accessKeySecret + "&")))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            }
            var url = Configs.AppSettingsValue("AliyunPushUrl", "http://cloudpush.aliyuncs.com/").TrimEnd('/') + "/?" + query + "&Signature=" + PercentEncode(signature);
            string response;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    response = client.DownloadString(url);
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    return ex.Message;
                }
                using (var reader = new System.IO.StreamReader(ex.Response.GetResponseStream()))
                {
                    response = reader.ReadToEnd();
                }
            }
            JObject reply;
            try
            {
                reply = JObject.Parse(response);
            }
            catch (JsonException)
            {
                return response;
            }
            if (!string.IsNullOrEmpty((string)reply["MessageId"]))
            {
                result = true;
                return "";
            }
            return (string)reply["Message"] ?? response;
        }

        /// <summary>The URL encoding the signature is computed over: UTF-8, unreserved characters kept, a space as %20.</summary>
        private static string PercentEncode(string value)
        {
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                var c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append('%').Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }
    }
}
