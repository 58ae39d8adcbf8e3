/*
 * Pushes a voice message to a cloud speaker. PushVoice posts the device id, token, version, a
 * trace number and the message text as form fields to HK504Url.PushVoiceURL. It then turns the
 * HK504ResultJson reply into a ToResultJson.
 */
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// 水牛语音云播报 HK504云播报
    /// </summary>
    public class HK504CloudSpeaker
    {
        #region PushVoice
        public static ToResultJson PushVoice(PrinterPushData data)
        {
            IDictionary<string, string> dir = new Dictionary<string, string>();
            dir.Add("id", data.SN);
            dir.Add("token", HK504Url.Token);
            dir.Add("version", "3");
            // A new hyphenless GUID on every call gives each push its own 32-character trace_no.
            dir.Add("trace_no", Guid.NewGuid().ToString("N"));
            dir.Add("message", data.Voice);

            HttpWebResponse res = HttpWebResponseUtility.CreatePostHttpResponse(HK504Url.PushVoiceURL, dir, 600000, null, Encoding.UTF8, null);
            // A non-OK status returns at once, with status left at its default and msg such as
            // "HttpState:NotFound"; the body is not read.
            if (res.StatusCode != HttpStatusCode.OK)
            {
                return new ToResultJson() { msg = "HttpState:" + res.StatusCode };
            }
            string responseText = new StreamReader(res.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            HK504ResultJson jsonData = JsonConvert.DeserializeObject<HK504ResultJson>(responseText);
            ToResultJson result = new ToResultJson();
            // errcode 0 counts as success (status 1) and anything else as status 0. code and msg
            // copy errcode and errmsg either way, e.g. errcode 5 gives code "5".
            if (jsonData.errcode == 0)
            {
                result.status = 1;
                result.code = jsonData.errcode.ToString();
                result.msg = jsonData.errmsg;
            }
            else
            {
                result.status = 0;
                result.code = jsonData.errcode.ToString();
                result.msg = jsonData.errmsg;
            }
            return result;
        }
        #endregion
    }

    public class HK504Url
    {
        /// <summary>
        /// Token
        /// </summary>
        public const string Token = "YOUR_HK504_TOKEN";
        /// <summary>
        /// HK打印机手机推送语音
        /// </summary>
        public const string PushVoiceURL = "https://speaker.17laimai.cn/notify.php"; 
    }

    public class HK504ResultJson
    {
        public int errcode { get; set; }
        public string errmsg { get; set; }
    }
}
