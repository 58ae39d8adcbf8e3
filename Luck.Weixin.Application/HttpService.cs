/*
 * Follows the same request-and-read pattern as HttpHelper.Request but sends no request body. The
 * answer is read as UTF-8 into the out string, and exceptions are logged and reported as false.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Luck.Common.Log4Net;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// 以给定方法请求一个地址并读回应答正文
    /// </summary>
    public static class HttpService
    {
        /// <summary>
        /// 应答为 200 时为 true，response 为应答正文；请求失败时为 false
        /// </summary>
        public static bool Request(string url, out string response, string method = "GET")
        {
            response = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                if (method == "POST")
                {
                    // A POST here writes no body, so the length is declared as zero before the
                    // request is sent.
                    request.ContentLength = 0;
                }
                using (HttpWebResponse answer = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
                {
                    response = reader.ReadToEnd();
                    // Error statuses throw from GetResponse and land in the catch, which leaves
                    // response empty.
                    return answer.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("HttpService.Request " + url, ex);
                return false;
            }
        }
    }
}
