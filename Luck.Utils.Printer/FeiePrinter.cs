/*
 * Builds tag-marked print text for a cloud receipt printer and posts it over HTTP. The Set*
 * helpers wrap a string in tags such as <B>, <C> or <CB> and may add <BR> breaks; each returns an
 * empty string for null or empty input, so callers can concatenate results without checks.
 * PushContent signs the account id, key and a timestamp with FESign, posts the escaped content
 * with any voice text, maps the JSON reply onto ToResultJson and then logs the request with its
 * key removed. printerAdd binds a printer given as "SN|KEY" using the FeieUrl credentials. In both
 * methods, errors while logging are caught and do not change the returned result.
 */
using Luck.Garvetra.Core;

using System;
using System.Collections.Generic;
using System.Text;

using Luck.Server.Domain.Entities;
using Luck.Server.Application;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Newtonsoft.Json;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// 飞蛾打印机API打印内容构建器
    /// </summary>
    public class FeiePrinter
    {
        #region  SetMethod 辅助参数设置方法  
        /// <summary>  
        /// 设置左文字  
        /// </summary>  
        /// <param name="value">打印的字符</param>  
        /// <returns></returns>  
        public static string SetLeftLineText(string value)
        {
            StringBuilder sb = new StringBuilder();

            // Returns the value unchanged, with no tag and no line break.
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append($"{value}");
            }
            return sb.ToString();
        }
        /// <summary>  
        /// 设置大字体；  
        /// </summary>  
        /// <param name="value">打印的字符</param>  
        /// <returns></returns>  
        public static string SetLeftLineTextByDoubleSize(string value)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(value))
            {
                // Text goes inside <B>…</B> with no <BR> after it, so the next appended piece
                // continues on the same line, unlike SetLeftTextByDoubleSize.
                sb.Append("<B>");
                sb.Append($"{value}");
                sb.Append("</B>");
            }
            return sb.ToString();
        }
        /// <summary>  
        /// 设置左文字并换行  
        /// </summary>  
        /// <param name="value">打印的字符</param>  
        /// <returns></returns>  
        public static string SetLeftText(string value)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(value))
            {

                sb.Append($"{value}");
                // One <BR> from NextLine ends the line, so the next piece starts on a new one.
                sb.Append(FeiePrinter.NextLine());
            }
            return sb.ToString();
        }
        /// <summary>  
        /// 设置居中  
        /// </summary>  
        /// <param name="value">打印的字符</param>  
        /// <returns></returns>  
        public static string SetCenterText(string value)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(value))
            {
                // Text goes inside a <C>…</C> pair with no <BR> after it.
                sb.Append("<C>");
                sb.Append($"{value}");
                sb.Append("</C>");
            }
            return sb.ToString();
        }


        /// <summary>  
        /// 设置文字并换行  
        /// </summary>  
        /// <param name="value">打印的字符</param>  
        /// <returns></returns>  
        public static string SetRightText(string value)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(value))
            {
                // Output is the text followed by one <BR>, the same string SetLeftText returns for
                // the same input.
                sb.Append($"{value}");
                sb.Append(FeiePrinter.NextLine());
            }
            return sb.ToString();
        }

        /// <summary>  
        /// 设置左大字体  
        /// </summary>  
        /// <param name="value">打印的字符</param>  
        /// <returns></returns>  
        public static string SetLeftTextByDoubleSize(string value)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(value))
            {
                // The </B> closes before the break, e.g. "Total" becomes "<B>Total</B><BR>".
                sb.Append("<B>");
                sb.Append($"{value}");
                sb.Append("</B>");
                sb.Append(FeiePrinter.NextLine());
            }
            return sb.ToString();
        }
        /// <summary>  
        /// 设置中间大文字置中  
        /// </summary>  
        /// <param name="value">打印的字符</param>  
        /// <returns></returns>  
        public static string SetCenterTextByDoubleSize(string value)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(value))
            {
                // Uses one <CB>…</CB> pair, not nested <C> and <B> tags, and adds no <BR>.
                sb.Append("<CB>");
                sb.Append($"{value}");
                sb.Append("</CB>");
            }
            return sb.ToString();
        }
        /// <summary>  
        /// 设置LOGO图片（暂不输出内容）  
        /// </summary>  
        /// <param name="base64Str">图片Base64字符串</param>  
        /// <returns></returns>  
        public static string SetLOGOIMG(string base64Str)
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }
        /// <summary>  
        /// 空行  
        /// </summary>  
        /// <returns></returns>  
        public static string NextLine(int lineNum = 1)
        {
            StringBuilder sb = new StringBuilder();
            // Appends one <BR> for each requested line, e.g. NextLine(3) gives "<BR><BR><BR>"; a
            // count of zero or less gives an empty string.
            for (var i = 0; i < lineNum; i++)
            {
                sb.Append("<BR>");
            }
            return sb.ToString();
        }
        #endregion  

        /// <summary>
        /// 推送打印内容
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson PushContent(PrinterPushData model)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // The single timestamp string feeds both the signature and the stime field; reading
            // the clock twice could make the two differ by a second.
            var timestamp = DateTime.Now.DateTimeToUnixInt().ToString();
            // The signature input is APPID, APPKEY and the timestamp joined with no separator,
            // hashed by FESign.Sign.
            var sign = FESign.Sign(model.APPID + model.APPKEY + timestamp);
            parameters.Add("user", model.APPID);
            parameters.Add("stime", timestamp);
            parameters.Add("sig", sign);
            // apiname picks the operation, because PushContentURL and AddPrinterURL hold the same
            // address.
            parameters.Add("apiname", "Open_printMsg");
            if (string.IsNullOrWhiteSpace(model.Voice))
            {
                // Whitespace-only voice text is cleared so that it is not appended; this also
                // writes back to the caller's model.
                model.Voice = "";
            }
            // Content and voice are joined first and then percent-encoded as one string with
            // Uri.EscapeDataString.
            string Content = Uri.EscapeDataString(model.Content + model.Voice);
            parameters.Add("sn", model.SN);
            // Copies is sent as the times field.
            parameters.Add("times", model.Copies.ToString());
            parameters.Add("content", Content);

            System.Net.HttpWebResponse res = HttpWebResponseUtility.CreatePostHttpResponse(FeieUrl.PushContentURL, parameters);
            // A non-200 reply returns at once with only msg set, e.g. "HttpState:NotFound"; status
            // and code keep their defaults and nothing is logged.
            if (res.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return new ToResultJson
                {
                    msg = "HttpState:" + res.StatusCode.ToString()
                };

            }

            System.IO.StreamReader mystreamreader = new System.IO.StreamReader(res.GetResponseStream(), Encoding.UTF8);
            var result = mystreamreader.ReadToEnd();
            var sunmiResultJson = JsonConvert.DeserializeObject<FeieResuleJson>(result);
            ToResultJson rt = new ToResultJson();
            // ret 0 sets status to Success and code to the fixed "000000"; any other ret is copied
            // into code as text and status keeps its default.
            if (sunmiResultJson.ret == 0)
            {
                rt.status = (int)ResultResponseMeaage.Success;
                rt.code = "000000";
                rt.msg = sunmiResultJson.msg;
                rt.data = sunmiResultJson.data;
            }
            else
            {
                rt.code = sunmiResultJson.ret.ToString();
                rt.msg = sunmiResultJson.msg;
            }
            try
            {
                // APPKEY is cleared only while the model is serialized for the log and is put back
                // right after, so the stored JSON leaves out the key while the caller's object
                // keeps it.
                var appKey = model.APPKEY;
                model.APPKEY = null;
                var pushDataJson = JsonConvert.SerializeObject(model);
                model.APPKEY = appKey;
                var email = new CloudPrintLog()
                {
                    Printer = "Feie",
                    SN = model.SN,
                    PrinterPushData = pushDataJson,
                    ResultData = result,
                    CreateTime = DateTime.Now.ToLongValue()
                };
                // Logging runs after rt is complete, and the empty catch means a logging failure
                // still returns the same rt.
                var cloudPrintLogService = new CloudPrintLogService();
                cloudPrintLogService.PrintLog(email);
            }
            catch
            {

            }
            return rt;
        }
        /// <summary>
        /// 推送打印内容，同时推送语音
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson PushVoice(PrinterPushData model)
        {
            // PushContent already appends Voice to the printed content, so this method only
            // forwards the model.
            return PushContent(model);
        }
        /// <summary>
        /// 批量添加打印机
        /// </summary>
        /// <param name="msn"></param>
        /// <returns></returns>
        public static ResultData printerAdd(string msn)
        {

            ResultData rt = new ResultData();
            // Starts at "0"; a non-200 reply replaces it with the status name, and only the reply
            // check below can set "1".
            rt.code = "0";
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            var timestamp = DateTime.Now.DateTimeToUnixInt().ToString();
            // Signs with the configured FeieUrl.USER and UKEY rather than per-printer credentials,
            // using the same concatenation as PushContent.
            var sign = FESign.Sign(FeieUrl.USER + FeieUrl.UKEY + timestamp);
            string SN = "";
            string SKEY = "";
            // msn must look like "SN|KEY", e.g. "123|abc" gives SN "123" and SKEY "abc"; without a
            // '|' both stay empty, and anything after a second '|' is dropped.
            if (!string.IsNullOrWhiteSpace(msn) && msn.Contains("|"))
            {
                SN = msn.Split('|')[0];
                SKEY = msn.Split('|')[1];
            }
            // Builds one entry with two empty trailing fields, e.g. "123 # abc #  # ".
            string printerContent = SN + " # " + SKEY + " # " + "" + " # " + "";
            parameters.Add("user", FeieUrl.USER);
            parameters.Add("stime", timestamp);
            parameters.Add("sig", sign);
            parameters.Add("apiname", "Open_printerAddlist");
            parameters.Add("printerContent", printerContent);

            System.Net.HttpWebResponse res = HttpWebResponseUtility.CreatePostHttpResponse(FeieUrl.AddPrinterURL, parameters);

            if (res.StatusCode != System.Net.HttpStatusCode.OK)
            {
                // No body is read on this path, so the log stores the signed parameters with a
                // fixed failure text instead of a reply.
                rt.code = res.StatusCode.ToString();
                rt.msg = "绑定失败";
                try
                {
                    var email = new CloudPrintLog()
                    {
                        Printer = "Feie",
                        SN = SN,
                        PrinterPushData = JsonConvert.SerializeObject(parameters),
                        ResultData = "绑定失败",
                        CreateTime = DateTime.Now.ToLongValue()
                    };
                    var cloudPrintLogService = new CloudPrintLogService();
                    cloudPrintLogService.PrintLog(email);
                }
                catch
                {

                }
                return rt;
            }
            System.IO.StreamReader mystreamreader = new System.IO.StreamReader(res.GetResponseStream(), Encoding.UTF8);
            var result = mystreamreader.ReadToEnd();
            // A 200 reply binds the printer when its data lists it as ok; the raw reply is returned
            // in data.
            rt.data = result;
            var reply = Newtonsoft.Json.Linq.JObject.Parse(result);
            // A missing data or ok, or an ok that is not an array, leaves code at "0" even when
            // ret is 0.
            if ((int?)reply["ret"] == 0 && reply["data"]?["ok"] is Newtonsoft.Json.Linq.JArray ok && ok.Count > 0) rt.code = "1";

            try
            {
                // The raw reply is logged whether or not the binding succeeded.
                var email = new CloudPrintLog()
                {
                    Printer = "Feie",
                    SN = SN,
                    PrinterPushData = JsonConvert.SerializeObject(parameters),
                    ResultData = result,
                    CreateTime = DateTime.Now.ToLongValue()
                };
                var cloudPrintLogService = new CloudPrintLogService();
                cloudPrintLogService.PrintLog(email);
            }
            catch
            {

            }
            return rt;
        }
    }
}
