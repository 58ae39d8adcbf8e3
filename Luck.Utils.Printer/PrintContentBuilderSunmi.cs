/*
 * Builds printer command strings and calls a second cloud printer API over HTTPS. The Set* helpers
 * combine ESCPOSCommand alignment and font commands with text converted by
 * HexHelper.StringToHexString, and each resets to Font0 after large-font text. PushContent,
 * PushVoice and printerAdd each fill a parameter dictionary, sign it with SummiSign (MD5 of the
 * sorted non-empty parameters followed by the app key), post it, and turn the JSON reply into a
 * result; only PushContent logs the request, with its key removed. SunmiUrl holds endpoint
 * constants and configured credentials, and SummiResultJson with SummiSubResultObj gives the reply
 * shape.
 */
using Luck.Garvetra.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Luck.Server.Domain.Entities;
using Luck.Server.Application;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Newtonsoft.Json;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// 商米打印机API打印内容构建器
    /// </summary>
    public class SunmiPrinter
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

            if (!string.IsNullOrEmpty(value))
            {
                // The alignment command comes before the converted text, and no line feed follows.
                sb.Append(ESCPOSCommand.AlignLeft());
                sb.Append(HexHelper.StringToHexString(value));
            }
            return sb.ToString();
        }
        /// <summary>  
        /// 设置左大文字  
        /// </summary>  
        /// <param name="value">打印的字符</param>  
        /// <returns></returns>  
        public static string SetLeftLineTextByDoubleSize(string value)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(value))
            {
                // Font48 is set before the text and Font0 is restored right after it, so later
                // output is back at normal size.
                sb.Append(ESCPOSCommand.SetBigFont((int)ESCPOSCommand.PosOutFont.Font48));
                sb.Append(ESCPOSCommand.AlignLeft());
                sb.Append(HexHelper.StringToHexString(value));
                sb.Append(ESCPOSCommand.SetBigFont((int)ESCPOSCommand.PosOutFont.Font0));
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

                // The line feed from ESCPOSCommand.NextLine ends the line, unlike SetLeftLineText.
                sb.Append(ESCPOSCommand.AlignLeft());
                sb.Append(HexHelper.StringToHexString(value));
                sb.Append(ESCPOSCommand.NextLine());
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
                // Unlike SetCenterText in FeiePrinter, this version ends with a line feed.
                sb.Append(ESCPOSCommand.AlignCenter());
                sb.Append(HexHelper.StringToHexString(value));
                sb.Append(ESCPOSCommand.NextLine());
            }
            return sb.ToString();
        }


        /// <summary>  
        /// 设置右对齐  
        /// </summary>  
        /// <param name="value">打印的字符</param>  
        /// <returns></returns>  
        public static string SetRightText(string value)
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(value))
            {
                // Right alignment applies only to this text; the next helper sets its own
                // alignment.
                sb.Append(ESCPOSCommand.AlignRight());
                sb.Append(HexHelper.StringToHexString(value));
                sb.Append(ESCPOSCommand.NextLine());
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
                // The line feed is sent while Font48 is still active, and the reset to Font0 comes
                // after it.
                sb.Append(ESCPOSCommand.SetBigFont((int)ESCPOSCommand.PosOutFont.Font48));
                sb.Append(ESCPOSCommand.AlignLeft());
                sb.Append(HexHelper.StringToHexString(value));
                sb.Append(ESCPOSCommand.NextLine());
                sb.Append(ESCPOSCommand.SetBigFont((int)ESCPOSCommand.PosOutFont.Font0));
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
                sb.Append(ESCPOSCommand.SetBigFont((int)ESCPOSCommand.PosOutFont.Font48));
                sb.Append(ESCPOSCommand.AlignCenter());
                sb.Append(HexHelper.StringToHexString(value));
                sb.Append(ESCPOSCommand.NextLine());
                sb.Append(ESCPOSCommand.SetBigFont((int)ESCPOSCommand.PosOutFont.Font0));
            }
            return sb.ToString();
        }
        /// <summary>  
        /// 设置走纸剪切  
        /// </summary>  
        /// <returns></returns>  
        public static string SetCutText()
        {
            // Only the cut command is returned, with no text or feed before it.
            return ESCPOSCommand.Cut();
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
            // The line count goes straight to ESCPOSCommand.NextLine(lineNum) rather than
            // repeating a single feed.
            sb.Append(ESCPOSCommand.NextLine(lineNum));
            return sb.ToString();
        }
        #endregion
        /// <summary>
        /// 推送打印内容
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ToResultJson PushContent(PrinterPushData data)
        {
            // Every value is a string because the signature sorts and concatenates them, and each
            // parameter must be added before sign is computed at the end.
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("app_id", data.APPID);
            parameters.Add("msn", data.SN);//不要使用submsn，sunmieOs3.0.6b02以下版本会报错
            // The timestamp is part of the signed string, so it must be added before signing.
            parameters.Add("timestamp", DateTime.Now.DateTimeToUnixInt().ToString());
            // voice is left out when blank; Sign also skips empty values, so a blank voice would
            // stay outside the signature either way.
            if (!string.IsNullOrWhiteSpace(data.Voice))
            {
                parameters.Add("voice", data.Voice);
            }
            // A new GUID in "N" format (32 hex digits, no dashes) gives each push its own pushId.
            parameters.Add("pushId", Guid.NewGuid().ToString("N"));
            parameters.Add("voiceCnt", data.VoiceCnt.ToString());
            parameters.Add("orderCnt", data.Copies.ToString());//发送内容份数截前50份
            parameters.Add("orderType", "1");//1即·时打印，打印时内容字体大小默认正常，普通纸张不支持，2.非即时打印，打印时内容字体大小为1号大字体。
            // orderData is posted as built, without the percent-encoding FeiePrinter applies to
            // its content.
            parameters.Add("orderData", data.Content);
            // sign must be added last, since GetSignString covers every parameter already in the
            // dictionary and skips any key named sign.
            parameters.Add("sign", SummiSign.Sign(parameters, data.APPKEY));
            System.Net.HttpWebResponse res = HttpWebResponseUtility.CreatePostHttpResponse("https://openapi.sunmi.com/v1/printer/pushContent", parameters);
            // A non-200 reply returns at once with only msg set, and nothing is logged.
            if (res.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return new ToResultJson
                {
                    msg = "HttpState:" + res.StatusCode.ToString()
                };

            }

            System.IO.StreamReader mystreamreader = new System.IO.StreamReader(res.GetResponseStream(), Encoding.UTF8);
            var result = mystreamreader.ReadToEnd();
            var sunmiResultJson = JsonConvert.DeserializeObject<SummiResultJson>(result);
            ToResultJson rt = new ToResultJson();
            // Success needs code "10000" and a null data; when data is present, its sub_code and
            // sub_msg become the result and status keeps its default, e.g. code "10000" with
            // sub_code "E1" gives code "E1".
            if (sunmiResultJson.code == "10000")
            {
                if (sunmiResultJson.data == null)
                {
                    rt.status = (int)ResultResponseMeaage.Success;
                    rt.code = sunmiResultJson.code;
                    rt.msg = sunmiResultJson.msg;
                }
                else
                {
                    rt.code = sunmiResultJson.data.sub_code;
                    rt.msg = sunmiResultJson.data.sub_msg;
                }
            }
            else
            {
                rt.code = sunmiResultJson.code;
                rt.msg = sunmiResultJson.msg;
            }
            try
            {
                // As in FeiePrinter.PushContent, the log JSON leaves out APPKEY and the model gets
                // the key back afterwards; logging errors are caught so rt is still returned.
                var appKey = data.APPKEY;
                data.APPKEY = null;
                var pushDataJson = JsonConvert.SerializeObject(data);
                data.APPKEY = appKey;
                var email = new CloudPrintLog()
                {
                    Printer = "Sunmi",
                    SN = data.SN,
                    PrinterPushData = pushDataJson,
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
        /// <summary>
        /// 推送语音
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ToResultJson PushVoice(PrinterPushData data)
        {
            // Signs with the configured SunmiUrl.APPID and APPKEY rather than the credentials in
            // data; only SN and Voice are read from the model.
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("app_id", SunmiUrl.APPID);
            parameters.Add("msn", data.SN);
            parameters.Add("timestamp", DateTime.Now.DateTimeToUnixInt().ToString());
            parameters.Add("call_content", data.Voice);
            parameters.Add("cycle", "1");//播报次数，表示播报内容的次数，通常为大于0，但注意直接传数值
            parameters.Add("delay", "3");// 延迟时间，表示延迟多少时间播报，单位：s
            // Expiry is 30 seconds after a second read of DateTime.Now, e.g. a timestamp of 1000
            // gives about 1030.
            parameters.Add("expTimestamp", DateTime.Now.AddSeconds(30).DateTimeToUnixInt().ToString());
            parameters.Add("sign", SummiSign.Sign(parameters, SunmiUrl.APPKEY));
            System.Net.HttpWebResponse res = HttpWebResponseUtility.CreatePostHttpResponse("https://openapi.sunmi.com/v1/printer/pushVoice", parameters);
            if (res.StatusCode != System.Net.HttpStatusCode.OK)
            {

                return new ToResultJson
                {
                    msg = "HttpState:" + res.StatusCode.ToString()
                };

            }
            // The reply is mapped just as in PushContent, but this call writes no log entry.
            System.IO.StreamReader mystreamreader = new System.IO.StreamReader(res.GetResponseStream(), Encoding.UTF8);
            var result = mystreamreader.ReadToEnd();
            var sunmiResultJson = JsonConvert.DeserializeObject<SummiResultJson>(result);
            ToResultJson rt = new ToResultJson();
            if (sunmiResultJson.code == "10000")
            {
                if (sunmiResultJson.data == null)
                {
                    rt.status = (int)ResultResponseMeaage.Success;
                    rt.code = sunmiResultJson.code;
                    rt.msg = sunmiResultJson.msg;
                }
                else
                {
                    rt.code = sunmiResultJson.data.sub_code;
                    rt.msg = sunmiResultJson.data.sub_msg;
                }
            }
            else
            {
                rt.code = sunmiResultJson.code;
                rt.msg = sunmiResultJson.msg;
            }
            return rt;
        }
        #region 设备绑定关系，终端硬件调用接口,终端调用只需要传递app_id,shop_id,msn,timestamp,sign
        /// <summary>
        /// On a 200 reply the whole result is replaced by the deserialized body, so the starting
        /// code "0" and failure message survive only on the non-200 path.
        /// </summary>
        public static ResultData printerAdd(string msn)
        {

            //https://open.sunmi.com/apiDoc/82/83 接口参考文档
            ResultData rt = new ResultData() { code = "0", msg = "绑定失败" };
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("app_id", SunmiUrl.APPID);
            parameters.Add("msn", msn);
            parameters.Add("shop_id", ""); //将门店绑定需要进行实名验证，如方便的话可以传递shopId，否则需要自行实名
            parameters.Add("timestamp", DateTime.Now.DateTimeToUnixInt().ToString());
            // shop_id is empty, so GetSignString leaves it out of the signature even though it is
            // still posted.
            parameters.Add("sign", SummiSign.Sign(parameters, SunmiUrl.APPKEY));
            System.Net.HttpWebResponse res = HttpWebResponseUtility.CreatePostHttpResponse("https://openapi.sunmi.com/v1/printer/printerAdd", parameters);

            if (res.StatusCode != System.Net.HttpStatusCode.OK)
            {
                rt.code = res.StatusCode.ToString();
                rt.msg = "绑定失败";
                // code becomes the status name, e.g. "BadRequest".
                return rt;
            }
            System.IO.StreamReader mystreamreader = new System.IO.StreamReader(res.GetResponseStream(), Encoding.UTF8);
            var result = mystreamreader.ReadToEnd();
            // The default failure values are dropped here; code and msg are whatever the reply
            // JSON holds.
            rt = JsonConvert.DeserializeObject<ResultData>(result);
            return rt;
        }
        #endregion
    }
    /// <summary>
    /// 商米打印URL
    /// </summary>
    public class SunmiUrl
    {
        /// <summary>
        /// 域名
        /// </summary>
        public const string domain = "https://openapi.sunmi.com";
        /// <summary>
        /// 推送语音
        /// </summary>
        public const string PushVoiceURL = "https://openapi.sunmi.com/v1/printer/pushVoice";
        /// <summary>
        /// 推送打印内容
        /// </summary>
        public const string PushContentURL = "https://openapi.sunmi.com/v1/printer/pushContent";
        /// <summary>
        /// 设备绑定关系
        /// </summary>
        public const string printerAddURL = "https://openapi.sunmi.com/v1/printer/printerAdd";
        /// <summary>
        /// 解除绑定应用
        /// </summary>
        public const string printerUnBindURL = "https://openapi.sunmi.com/v1/printer/printerUnBind";

        /// <summary>
        /// 商米应用ID
        /// </summary>
        public static string APPID = Configs.AppSettingsValue("SunmiAppID", "");
        /// <summary>
        /// 商米应用Key
        /// </summary>
        public static string APPKEY = Configs.AppSettingsValue("SunmiAppKey", "");
    }
    /// <summary>
    /// 签名类
    /// </summary>
    public class SummiSign
    {
        /// <summary>
        /// Sorts keys with OrderBy's default string order, skips the sign key in any letter case as
        /// well as null or empty values, and joins the rest as key=value with '&amp;', unencoded;
        /// e.g. {timestamp=5, app_id=a, shop_id=""} gives "app_id=a&amp;timestamp=5".
        /// </summary>
        private static string GetSignString(IDictionary<string, string> parameters)
        {
            var dict = parameters.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);
            var list = new List<string>();
            foreach (var key in dict.Keys)
            {
                if (key.ToLower() == "sign" || string.IsNullOrEmpty(dict[key]))
                {
                    continue;
                }
                else
                {
                    list.Add($"{key}={dict[key]}");
                }
            }
            return string.Join("&", list.ToArray());
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="appKey"></param>
        /// <returns></returns>
        public static string Sign(IDictionary<string, string> parameters, string appKey)
        {
            // The app key goes straight after the joined string with no separator, and the MD5
            // comes back as 32 uppercase hex digits.
            return MD5ToUpper(GetSignString(parameters) + appKey);
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="appKey"></param>
        /// <returns></returns>
        public static bool Verify(IDictionary<string, string> parameters, string appKey)
        {
            var sign = "";
            // A missing sign fails at once; otherwise the signature is recomputed, sign itself
            // being skipped, and compared case-sensitively, so a lowercase sign never matches the
            // uppercase digest.
            if (!parameters.TryGetValue("sign", out sign))
            {
                return false;
            }
            var signStr = Sign(parameters, appKey);
            return sign == signStr;
        }
        private static string md5(string encryptStr)
        {

            return MD532ToLower(encryptStr);

        }
        /// <summary>
        /// 32位MD5 加密（大写）
        /// </summary>
        /// <param name="ConvertString"></param>
        /// <returns></returns>
        public static string MD5ToUpper(string ConvertString)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            //获取密文字节数组
            byte[] bytResult = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(ConvertString));
            // BitConverter gives uppercase pairs joined by '-', e.g. "0A-1B"; removing the dashes
            // leaves 32 characters.
            return System.BitConverter.ToString(bytResult).Replace("-", "");
        }
        /// <summary>
        /// 32位MD5 加密（小写）
        /// </summary>
        /// <param name="ConvertString"></param>
        /// <returns></returns>
        public static string MD532ToLower(string ConvertString)
        {

            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            //获取密文字节数组
            byte[] bytResult = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(ConvertString));
            //转换16进制文本
            System.Text.StringBuilder strResult = new System.Text.StringBuilder();
            // The "x2" format gives the same digits as MD5ToUpper, but in lowercase.
            foreach (byte itm in bytResult)
                strResult.Append(itm.ToString("x2"));//小写x
            return strResult.ToString();
        }
    }
    /// <summary>
    /// 商米返回结果
    /// </summary>
    public class SummiResultJson
    {
        public string code { get; set; }
        /// <summary>
        /// data is null on a plain success; when present, its sub_code and sub_msg replace the
        /// top-level code and msg in the push results.
        /// </summary>
        public SummiSubResultObj data { get; set; }
        public string msg { get; set; }

    }
    /// <summary>
    /// 商米返回的子结果
    /// </summary>
    public class SummiSubResultObj
    {
        public string sub_code { get; set; }
        public string sub_msg { get; set; }
    }
}
