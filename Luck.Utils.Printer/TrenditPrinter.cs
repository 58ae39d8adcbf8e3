/*
 * Builds tag-markup ticket text and talks to a cloud print service over signed JSON requests. The
 * Set*Text helpers wrap text in <LEFT>, <C>, <RIGHT> and <font#> tags and return fragments that
 * callers can concatenate into one content string. PushContent, printerAdd and printerDel each
 * serialize a body and sign it with a lowercase MD5 from TRSign over uid, app id, timestamp,
 * secret and body. Each then posts it, reads code and message from a TrenditResuleJson reply where
 * 0 means success, and logs the exchange through CloudPrintLogService without letting log errors
 * escape. PushContent signs with the app id and key on the model; printerAdd and printerDel use
 * TrenditUrl's configured values.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// Trendit云小票
    /// </summary>
    public class TrenditPrinter
    {
        #region 组装云外壳订单
        /// <summary>
        /// 左对齐文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetLeftLineText(string value)
        {
            StringBuilder content = new StringBuilder();
            // Null or empty text yields an empty string with no tags. No <BR> is added, so the
            // caller decides where the line ends.
            if (!String.IsNullOrEmpty(value))
            {
                content.Append("<LEFT>");
                content.Append(value);
                content.Append("</LEFT>");
            }
            return content.ToString();
        }

        /// <summary>
        /// 放大LEFT
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetLeftLineTextByDoubleSize(string value)
        {
            StringBuilder content = new StringBuilder();
            if (!String.IsNullOrEmpty(value))
            {
                // Wraps the text in bold, double height and double width inside <LEFT>, again with
                // no trailing <BR>.
                content.Append("<LEFT><font# bolder=1 height=2 width=2>");
                content.Append(value);
                content.Append("</font#></LEFT>");
            }
            return content.ToString();
        }

        /// <summary>
        /// 左对齐文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetLeftText(string value)
        {
            StringBuilder content = new StringBuilder();
            if (!String.IsNullOrEmpty(value))
            {
                content.Append("<LEFT>");
                content.Append(value);
                content.Append("</LEFT>");
                // Unlike SetLeftLineText, this closes the line: "Total" becomes
                // "<LEFT>Total</LEFT><BR>".
                content.Append("<BR>");
            }
            return content.ToString();
        }
        /// <summary>
        /// 居中文本
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string SetCenterText(string value)
        {
            StringBuilder content = new StringBuilder();
            if (!String.IsNullOrEmpty(value))
            {
                // <C> centres the text and the <BR> ends the line. Empty input adds nothing, not
                // even a blank line.
                content.Append("<C>");
                content.Append(value);
                content.Append("</C>");
                content.Append("<BR>");
            }
            return content.ToString();
        }

        /// <summary>
        /// 右对齐文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetRightText(string value)
        {
            StringBuilder content = new StringBuilder();
            if (!String.IsNullOrEmpty(value))
            {
                content.Append("<RIGHT>");
                content.Append(value);
                content.Append("</RIGHT>");
                content.Append("<BR>");
            }
            return content.ToString();
        }
        
        /// <summary>
        /// 左对齐2倍文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetLeftTextByDoubleSize(string value)
        {
            StringBuilder content = new StringBuilder();
            if (!String.IsNullOrEmpty(value))
            {
                // There is no alignment tag, and only the height doubles (width=1, bolder=0), so
                // the text is taller but not wider or bold.
                content.Append("<font# bolder=0 height=2 width=1>");
                content.Append(value);
                content.Append("</font#>");
                content.Append("<BR>");
            }
            return content.ToString();
        }

        /// <summary>
        /// 居中4倍文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetCenterTextByDoubleSize(string value)
        {
            StringBuilder content = new StringBuilder();
            if (!String.IsNullOrEmpty(value))
            {
                // Height and width both double, which gives the fourfold size; bolder=1 also makes
                // the text bold.
                content.Append("<C><font# bolder=1 height=2 width=2>");
                content.Append(value);
                content.Append("</font#></C>");
                content.Append("<BR>");
            }
            return content.ToString();
        }

        /// <summary>
        /// 触发切割
        /// </summary>
        /// <returns></returns>
        public static string SetCutText()
        {
            return "<CUT>";
        }
        /// <summary>
        /// 设置图片
        /// </summary>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        public static string SetLOGOIMG(string base64Str)
        {
            StringBuilder content = new StringBuilder();
            return content.ToString();
        }

        /// <summary>
        /// Defaults to one break; 3 gives "&lt;BR&gt;&lt;BR&gt;&lt;BR&gt;". A count of 0 or a
        /// negative count gives an empty string, whereas ESCPOSCmd.NextLine throws for negatives.
        /// </summary>
        public static string NextLine(int lineNum = 1)
        {
            StringBuilder content = new StringBuilder();
            for (int i = 0; i < lineNum; i++)
            {
                content.Append("<BR>");
            }
            return content.ToString();
        }
        #endregion

        #region 推送
        public static ToResultJson PushContent(PrinterPushData model)
        {
            // All values are strings, so VoiceCnt and Copies are sent as their decimal text.
            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
            paramsDic.Add("sn",model.SN);
            paramsDic.Add("voice", model.Voice);
            paramsDic.Add("voicePlayTimes", model.VoiceCnt.ToString());
            paramsDic.Add("content", model.Content);
            paramsDic.Add("copies", model.Copies.ToString());

            // This one serialized string is both the posted body and the last part of the
            // signature. It must not be rebuilt or reformatted between signing and sending, or the
            // signature no longer matches.
            string requestParams = JsonConvert.SerializeObject(paramsDic);
            Dictionary<string, string> header = new Dictionary<string, string>();
            // stime and a fresh hyphenless GUID are sent as headers and also go into the
            // signature.
            string stime = DateTime.Now.DateTimeToUnixInt().ToString();
            string uid = Guid.NewGuid().ToString("N");
            header.Add("appid", model.APPID);
            header.Add("uid", uid);
            header.Add("stime", stime);
            // The pieces are joined without separators in the order uid, appid, stime, key, body;
            // any change in that order changes the hash.
            header.Add("sign", TRSign.MD532ToLower(uid + model.APPID + stime + model.APPKEY + requestParams));
            HttpWebResponse resultResponse = HttpWebResponseUtility.CreatePostHttpResponseByJson("https://iot-device.trenditiot.com/openapi/print", requestParams, null, null, Encoding.UTF8, null, header);

            // A non-200 reply leaves o empty, so the HTTP status and description stand in for the
            // service result.
            string o = "";
            if (resultResponse.StatusCode == HttpStatusCode.OK)
            {
                o = new StreamReader(resultResponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            }
            TrenditResuleJson one = JsonConvert.DeserializeObject<TrenditResuleJson>(o)
                ?? new TrenditResuleJson() { code = (int)resultResponse.StatusCode, message = resultResponse.StatusDescription };
            ToResultJson result = new ToResultJson();
            // code 0 sets status 1 and code "000000" and passes data through. Otherwise status
            // keeps its default and code is the numeric text, e.g. an HTTP 502 fallback gives
            // "502".
            if (one.code == 0)
            {
                result.status = 1;
                result.code = "000000";
                result.msg = one.message;
                result.data = one.data;
            }
            else
            {
                result.code = one.code.ToString();
                result.msg = one.message;
            }
            //log
            try
            {
                // requestParams is already JSON, so serializing it again stores it as one quoted,
                // escaped string. ResultData holds the raw reply, which is empty when the status
                // was not OK.
                CloudPrintLog log = new CloudPrintLog()
                {
                    Printer = "Trendit",
                    SN = model.SN,
                    PrinterPushData = JsonConvert.SerializeObject(requestParams),
                    ResultData = o,
                    CreateTime = DateTime.Now.ToLongValue(),
                };
                // Any exception from building or saving the log is swallowed, so logging never
                // changes the returned result.
                new CloudPrintLogService().PrintLog(log);
            }
            catch
            {
            }

            return result;
        }
        #endregion

        #region AddPrinter
        /// <summary>
        /// msn carries the serial and key as "sn|key": "A1|K9" gives sn "A1" and key "K9", and text
        /// after a second '|' is ignored. Without a '|', both stay empty, but the request is still
        /// sent.
        /// </summary>
        public static ResultData printerAdd(string msn)
        {
            ResultData result = new ResultData()
            {
                code = "0",
                msg = "绑定失败"
            };
            Dictionary<string, string> mdic = new Dictionary<string, string>();
            string sn = "";
            string key = "";
            if (!string.IsNullOrWhiteSpace(msn) && msn.Contains("|"))
            {
                sn = msn.Split('|')[0];
                key = msn.Split('|')[1];
            }
            mdic.Add("sn", sn);
            mdic.Add("key", key);
            // The body is a one-element JSON array, such as [{"sn":"A1","key":"K9"}].
            List<object> vlist = new List<object>() { mdic };
            string body = JsonConvert.SerializeObject(vlist);//请求body
            Dictionary<string, string> header = new Dictionary<string, string>();
            string stime = DateTime.Now.DateTimeToUnixInt().ToString();
            string uid = Guid.NewGuid().ToString("N");
            header.Add("appid", TrenditUrl.APPID);
            header.Add("uid", uid);
            header.Add("stime", stime);
            // The request is signed with TrenditUrl.APPID and APPSECRECT, not with values from a
            // model.
            header.Add("sign", TRSign.MD532ToLower(uid + TrenditUrl.APPID + stime + TrenditUrl.APPSECRECT + body));
            HttpWebResponse addResponse = HttpWebResponseUtility.CreatePostHttpResponseByJson(TrenditUrl.domain + "/openapi/addPrinter", body, null, null, Encoding.UTF8, null, header);

            string addResponseStr = "";
            if (addResponse.StatusCode == HttpStatusCode.OK)
            {
                addResponseStr = new StreamReader(addResponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            }
            TrenditResuleJson addResult = JsonConvert.DeserializeObject<TrenditResuleJson>(addResponseStr)
                ?? new TrenditResuleJson() { code = (int)addResponse.StatusCode, message = addResponse.StatusDescription };
            // Success sets code "1". On failure, code stays "0" and msg becomes the service's
            // message, or the HTTP status description when the reply was not OK.
            if (addResult.code == 0)
            {
                result.code = "1";
                result.msg = "绑定成功";
            }
            else
            {
                result.msg = addResult.message;
            }
            //log
            try
            {
                CloudPrintLog log = new CloudPrintLog()
                {
                    Printer = "Trendit",
                    SN = msn,
                    PrinterPushData = JsonConvert.SerializeObject(body),
                    ResultData = addResponseStr,
                    CreateTime = DateTime.Now.ToLongValue(),
                };
                new CloudPrintLogService().PrintLog(log);
            }
            catch
            {
            }

            return result;
        }
        #endregion

        #region DelPrinter
        public static ResultData printerDel(string msn)
        {
            ResultData result = new ResultData()
            {
                code = "0",
                msg = "解绑失败"
            };
            string sn = "";
            string key = "";
            if (!string.IsNullOrWhiteSpace(msn) && msn.Contains("|"))
            {
                sn = msn.Split('|')[0];
                key = msn.Split('|')[1];
            }
            // msn is parsed as in printerAdd, and the body is a one-element JSON string array such
            // as ["A1"].
            List<string> vlist = new List<string>() { sn };
            string body = JsonConvert.SerializeObject(vlist);//请求body
            Dictionary<string, string> header = new Dictionary<string, string>();
            string stime = DateTime.Now.DateTimeToUnixInt().ToString();
            string uid = Guid.NewGuid().ToString("N");
            header.Add("appid", TrenditUrl.APPID);
            header.Add("uid", uid);
            header.Add("stime", stime);
            header.Add("sign", TRSign.MD532ToLower(uid + TrenditUrl.APPID + stime + TrenditUrl.APPSECRECT + body));
            HttpWebResponse delResponse = HttpWebResponseUtility.CreatePostHttpResponseByJson(TrenditUrl.domain + "/openapi/delPrinter", body, null, null, Encoding.UTF8, null, header);

            string delResponseStr = "";
            if (delResponse.StatusCode == HttpStatusCode.OK)
            {
                delResponseStr = new StreamReader(delResponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            }
            TrenditResuleJson delResult = JsonConvert.DeserializeObject<TrenditResuleJson>(delResponseStr)
                ?? new TrenditResuleJson() { code = (int)delResponse.StatusCode, message = delResponse.StatusDescription };
            // The result is mapped as in printerAdd: code "1" on success, otherwise code "0" with
            // the service's message.
            if (delResult.code == 0)
            {
                result.code = "1";
                result.msg = "解绑成功";
            }
            else
            {
                result.msg = delResult.message;
            }
            //log
            try
            {
                CloudPrintLog log = new CloudPrintLog()
                {
                    Printer = "Trendit",
                    SN = msn,
                    PrinterPushData = JsonConvert.SerializeObject(body),
                    ResultData = delResponseStr,
                    CreateTime = DateTime.Now.ToLongValue(),
                };
                new CloudPrintLogService().PrintLog(log);
            }
            catch
            {
            }

            return result;
        }
        #endregion
    }

    public class TrenditUrl
    {
        /// <summary>
        /// Read from app settings when TrenditUrl is first used. As public static fields rather
        /// than constants, they can also be reassigned at run time.
        /// </summary>
        public static string APPID = Configs.AppSettingsValue("TRAppID", "");
        public static string APPSECRECT = Configs.AppSettingsValue("TRAppSecret", "");
        /// <summary>
        /// printerAdd and printerDel build their URLs from domain plus a path.
        /// </summary>
        public const string domain = "https://iot-device.trenditiot.com";
        /// <summary>
        /// 添加打印机地址
        /// </summary>
        public const string AddPrinterURL = "https://iot-device.trenditiot.com/openapi/addPrinter";
        /// <summary>
        /// 内容推送打印
        /// </summary>
        public const string PushContentURL = "https://iot-device.trenditiot.com/openapi/print";
        /// <summary>
        /// 删除打印机URL
        /// </summary>
        public const string DelContentURL = "https://iot-device.trenditiot.com/openapi/delPrinter";
    }

    public class TRSign
    {
        /// <summary>
        /// The UTF-8 bytes are hashed and each byte is written as two lowercase hex digits, so the
        /// result is always 32 characters; byte 0x0A becomes "0a".
        /// </summary>
        public static string MD532ToLower(string ConvertString)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(
            System.Text.Encoding.UTF8.GetBytes(ConvertString));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Reply shape shared by all three calls: code 0 means success, message is copied into msg, and
    /// data is passed on untouched by PushContent.
    /// </summary>
    public class TrenditResuleJson
    {
        public int code { get; set; }
        public string message { get; set; }
        public object data { get; set; }
    }
}
