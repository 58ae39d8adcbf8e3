using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Luck.Common.Utility
{
    /// <summary>
    /// Sends GET, form POST and JSON POST requests and hands back the response, also when the
    /// server answers with an error status (callers read StatusCode).
    /// </summary>
    public class HttpWebResponseUtility
    {
        private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

        public static HttpWebResponse CreateGetHttpResponse(string url, int? timeout = null, string userAgent = null, CookieCollection cookies = null, IDictionary<string, string> header = null)
        {
            HttpWebRequest request = CreateRequest(url, "GET", timeout, userAgent, cookies, header);
            return GetResponse(request);
        }

        /// <summary>
        /// Posts the parameters as a form, joined as key=value&amp;... in the dictionary's order
        /// (values are sent as given; callers escape what needs it).
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, int? timeout = null, string userAgent = null, Encoding encoding = null, CookieCollection cookies = null)
        {
            HttpWebRequest request = CreateRequest(url, "POST", timeout, userAgent, cookies, null);
            request.ContentType = "application/x-www-form-urlencoded";
            StringBuilder buffer = new StringBuilder();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> item in parameters)
                {
                    if (buffer.Length > 0)
                    {
                        buffer.Append('&');
                    }
                    buffer.AppendFormat("{0}={1}", item.Key, item.Value);
                }
            }
            return Send(request, (encoding ?? Encoding.UTF8).GetBytes(buffer.ToString()));
        }

        /// <summary>
        /// Posts the JSON text as the body, with the extra request headers given.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponseByJson(string url, string jsonstr, int? timeout = null, string userAgent = null, Encoding encoding = null, CookieCollection cookies = null, IDictionary<string, string> header = null)
        {
            HttpWebRequest request = CreateRequest(url, "POST", timeout, userAgent, cookies, header);
            request.ContentType = "application/json;charset=UTF-8";
            return Send(request, (encoding ?? Encoding.UTF8).GetBytes(jsonstr ?? ""));
        }

        private static HttpWebRequest CreateRequest(string url, string method, int? timeout, string userAgent, CookieCollection cookies, IDictionary<string, string> header)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // As the other request helpers of this code base do: the certificate is not checked.
                ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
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
                foreach (KeyValuePair<string, string> item in header)
                {
                    request.Headers[item.Key] = item.Value;
                }
            }
            return request;
        }

        private static HttpWebResponse Send(HttpWebRequest request, byte[] body)
        {
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return GetResponse(request);
        }

        private static HttpWebResponse GetResponse(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return true;
        }
    }
}
