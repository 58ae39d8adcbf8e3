using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Luck.Common.Utility
{
    /// <summary>
    /// HttpWebRequest helpers for the outside APIs (WeChat, printers, Tuya, coupon sync...). The
    /// returned HttpWebResponse belongs to the caller; an error status throws WebException.
    /// </summary>
    public class HttpWebResponseUtility
    {
        private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

        public static HttpWebResponse CreateGetHttpResponse(string url, int? timeout = null, string userAgent = null, CookieCollection cookies = null, Dictionary<string, string> header = null)
        {
            HttpWebRequest request = CreateRequest(url, "GET", timeout, userAgent, cookies, header);
            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// Posts the parameters as a form, joined as key=value with &amp; in the dictionary's order.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, int? timeout = null, string userAgent = null, Encoding requestEncoding = null, CookieCollection cookies = null)
        {
            HttpWebRequest request = CreateRequest(url, "POST", timeout, userAgent, cookies, null);
            request.ContentType = "application/x-www-form-urlencoded";
            if (parameters != null && parameters.Count > 0)
            {
                var pairs = new List<string>();
                foreach (var item in parameters)
                {
                    pairs.Add(item.Key + "=" + item.Value);
                }
                Write(request, (requestEncoding ?? Encoding.UTF8).GetBytes(string.Join("&", pairs)));
            }
            return request.GetResponse() as HttpWebResponse;
        }

        public static HttpWebResponse CreatePostHttpResponseByJson(string url, string jsonstr, int? timeout = null, string userAgent = null, Encoding encoding = null, CookieCollection cookies = null, Dictionary<string, string> header = null)
        {
            encoding = encoding ?? Encoding.UTF8;
            HttpWebRequest request = CreateRequest(url, "POST", timeout, userAgent, cookies, header);
            request.ContentType = "application/json; charset=" + encoding.WebName;
            Write(request, encoding.GetBytes(jsonstr ?? string.Empty));
            return request.GetResponse() as HttpWebResponse;
        }

        private static HttpWebRequest CreateRequest(string url, string method, int? timeout, string userAgent, CookieCollection cookies, Dictionary<string, string> header)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.UserAgent = string.IsNullOrEmpty(userAgent) ? DefaultUserAgent : userAgent;
            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            if (header != null)
            {
                foreach (var item in header)
                {
                    request.Headers[item.Key] = item.Value;
                }
            }
            return request;
        }

        private static void Write(HttpWebRequest request, byte[] body)
        {
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
        }
    }
}
