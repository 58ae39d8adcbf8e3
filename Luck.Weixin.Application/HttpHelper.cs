/*
 * Sends one HTTP request with HttpWebRequest, optionally writing a UTF-8 JSON body, and reads the
 * whole answer as UTF-8 text into the caller's string. Any exception is logged with the URL and
 * turned into a false result.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Luck.Common.Log4Net;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// 以给定方法请求一个地址（POST 时带上正文），应答正文写入 data
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 应答为 200 时为 true；请求失败时为 false，data 为空
        /// </summary>
        public static bool Request(string url, ref string data, string method = "GET", string body = null)
        {
            // Cleared first so that a caller sees an empty string whenever an exception ends the
            // request.
            data = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                if (body != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    request.ContentType = "application/json;charset=UTF-8";
                    request.ContentLength = bytes.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                using (HttpWebResponse answer = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
                {
                    data = reader.ReadToEnd();
                    // A 2xx status other than 200, such as 204, still fills data but returns
                    // false; error statuses make GetResponse throw, so they reach the catch
                    // instead.
                    return answer.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("HttpHelper.Request " + url, ex);
                return false;
            }
        }
    }
}
