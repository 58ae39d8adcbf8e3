/*
 * Sends a coupon-verification record as JSON to a configured URL, signed with an MD5 of the body,
 * a millisecond timestamp and an access key that travel in the headers, and parses the reply. A
 * reply status other than OK gives null.
 */
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Luck.Common.Couponsync
{
    /// <summary>
    /// 同步券核销
    /// </summary>
    public class LuckCouponsync
    {
        /// <summary>
        /// Read once, when the class is first used, and shared by every call.
        /// </summary>
        private static string syncurl = Configs.AppSettingsValue("LuckCouponsyncUrl", "");
        private static string syncak = Configs.AppSettingsValue("LuckCouponsyncAK", "");
        /// <summary>
        /// 同步券回调-核销返回券码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LuckCouponsyncResult LuckCounponSync(LuckCouponsyncResponse model)
        {
            long timestamp = timeGen();
            var senddata = JsonConvert.SerializeObject(model);
            
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("ak", syncak);
            headers.Add("timestamp", timestamp.ToString());

            // The signature input is the body, then the timestamp, then the key; for example body
            // B, timestamp 123 and key k give "B123k". The timestamp must match the one in the
            // header.
            string signstr = string.Format("{0}{1}{2}", senddata, timestamp.ToString(), headers["ak"]);
            headers.Add("sign", SecureHelper.MD532(signstr));
            HttpWebResponse response = HttpWebResponseUtility.CreatePostHttpResponseByJson(syncurl, senddata, null, null, Encoding.UTF8, null, headers);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                var resValue = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                
                var jobject = JsonConvert.DeserializeObject<LuckCouponsyncResult>(resValue);

                return jobject;
            }
            return null;
        }

        private static long timeGen()
        {
            // Milliseconds since the Unix epoch in UTC, with the fraction cut off by the cast.
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
