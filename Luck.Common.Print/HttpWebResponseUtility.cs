/*
 * Sends GET, form POST and JSON POST requests with HttpWebRequest and returns the raw
 * HttpWebResponse, which the caller must read and dispose. Each request gets a default User-Agent,
 * replaced by a non-empty one when given, plus an optional timeout in milliseconds and an optional
 * cookie collection. For HTTPS URLs the POST methods install CheckValidationResult as the
 * certificate callback and send HTTP/1.0. GetResponse throws WebException for failed connections
 * and error status codes, so callers need to handle it. MD532 gives the uppercase MD5 hex of a
 * UTF-8 string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Luck.Common.Print
{
    public class HttpWebResponseUtility
    {
        #region Constant
        /// <summary>
        /// Default User-Agent.
        /// </summary>
        private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
        #endregion

        #region Method

        #region Create Get Http Response
        /// <summary>
        /// Creates a GET HttpWebResponse from the specified url.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="timeout">Timeout (millisecond).</param>
        /// <param name="userAgent">User-Agent.</param>
        /// <param name="cookies">Cookies.</param>
        /// <exception cref="ArgumentNullException">url参数为空异常.</exception>
        /// <returns>HttpWebResponse.</returns>
        public static HttpWebResponse CreateGetHttpResponse(string url, int? timeout, string userAgent, CookieCollection cookies)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            // WebRequest.Create picks the request type by URL scheme. For a non-HTTP scheme such
            // as ftp, the as-cast yields null and the next line throws.
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            request.UserAgent = DefaultUserAgent;
            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            if (timeout.HasValue)
            {
                // When timeout is null, HttpWebRequest keeps its own default timeout.
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                // A new container is created per request, so no cookies carry over between calls.
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            return request.GetResponse() as HttpWebResponse;
        }
        #endregion

        #region Create Post Http Response
        /// <summary>
        /// Posts the form parameters as UTF-8 with the default timeout and User-Agent.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters)
        {
            return CreatePostHttpResponse(url, parameters, null, null, Encoding.UTF8, null);
        }

        /// <summary>
        /// Creates a POST HttpWebResponse from the specified url.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="timeout">Timeout  (millisecond).</param>
        /// <param name="userAgent">User-Agent.</param>
        /// <param name="requestEncoding">Request encoding.</param>
        /// <param name="cookies">Cookies.</param>
        /// <exception cref="ArgumentNullException">url参数为空异常,requestEncoding参数为空异常.</exception>
        /// <returns>HttpWebResponse.</returns>
        public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, int? timeout, string userAgent, Encoding requestEncoding, CookieCollection cookies)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (requestEncoding == null)
            {
                throw new ArgumentNullException("requestEncoding");
            }
            HttpWebRequest request = null;
            //如果是发送HTTPS请求
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // ServicePointManager is static, so this assignment replaces the certificate
                // callback for every request in the process, not just this one.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                // HTTPS requests are sent as HTTP/1.0, while plain HTTP requests keep the default
                // protocol version.
                request.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            else
            {
                request.UserAgent = DefaultUserAgent;
            }

            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            //如果需要POST数据
            if (!(parameters == null || parameters.Count == 0))
            {
                // Keys and values are written as given, without URL escaping, so callers must pass
                // already-encoded values. {a:1, b:x} becomes a=1&b=x, following the dictionary's
                // enumeration order; the counter only keeps the first pair from getting a leading
                // &.
                StringBuilder buffer = new StringBuilder();
                int i = 0;
                foreach (string key in parameters.Keys)
                {
                    if (i > 0)
                    {
                        buffer.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        buffer.AppendFormat("{0}={1}", key, parameters[key]);
                    }
                    i++;
                }
                // With null or empty parameters this whole block is skipped, and the POST goes out
                // without writing to the request stream.
                byte[] data = requestEncoding.GetBytes(buffer.ToString());
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// Creates a POST HttpWebResponse from the specified url.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="jsonstr">JSON body.</param>
        /// <param name="timeout">Timeout  (millisecond).</param>
        /// <param name="userAgent">User-Agent.</param>
        /// <param name="requestEncoding">Request encoding.</param>
        /// <param name="cookies">Cookies.</param>
        /// <exception cref="ArgumentNullException">url参数为空异常,requestEncoding参数为空异常.</exception>
        /// <returns>HttpWebResponse.</returns>
        public static HttpWebResponse CreatePostHttpResponseByJson(string url, string jsonstr, int? timeout, string userAgent, Encoding requestEncoding, CookieCollection cookies)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (requestEncoding == null)
            {
                throw new ArgumentNullException("requestEncoding");
            }
            HttpWebRequest request = null;
            //如果是发送HTTPS请求
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                request.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            request.Method = "POST";
            // The content type header is fixed; only the body bytes follow requestEncoding.
            request.ContentType = "application/json; charset=GBK";
            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            else
            {
                request.UserAgent = DefaultUserAgent;
            }

            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            //如果需要POST数据

            var data = jsonstr;

            // A null jsonstr throws here. Unlike the form POST, an empty string still writes a
            // zero-length body.
            byte[] byteArray = requestEncoding.GetBytes(data); //转化
            // ContentLength is set from the encoded byte count, which can differ from
            // jsonstr.Length for non-ASCII text.
            request.ContentLength = byteArray.Length;

            Stream dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length); //写入参数
            // Closing the request stream finishes the body before GetResponse is called.
            dataStream.Close();

            return request.GetResponse() as HttpWebResponse;
        }
        #endregion

        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // A certificate is accepted only when there are no SSL policy errors.
            return errors == SslPolicyErrors.None;
        }

        //MD5 32位 大写
        public static string MD532(string ConvertString)
        {
            // Returns 32 uppercase hex characters. BitConverter.ToString produces dash-separated
            // pairs such as AB-CD, and removing the dashes joins them. The result is the same as
            // SignHelper.MD5ToUpper.
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            string t2 = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(ConvertString)));
            t2 = t2.Replace("-", "");
            return t2;
        }
    }

    #endregion
}
