using System;
using System.Web;

namespace Luck.Common.Utility
{
    /// <summary>
    /// Reads the current HTTP request and writes response cookies. Outside a request
    /// (HttpContext.Current is null) the readers give an empty string or false and SetCookie does
    /// nothing.
    /// </summary>
    public static class WebHelper
    {
        private static HttpRequest Request
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Request; }
        }

        /// <summary>The caller's IP: the first address of X-Forwarded-For (behind nginx), else the peer address.</summary>
        public static string GetIP()
        {
            HttpRequest request = Request;
            if (request == null)
            {
                return string.Empty;
            }
            string forwarded = request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrWhiteSpace(forwarded))
            {
                return forwarded.Split(',')[0].Trim();
            }
            return request.UserHostAddress ?? string.Empty;
        }

        /// <summary>The host the request was sent to, with ":port" unless the port is the scheme's default.</summary>
        public static string GetHostPort()
        {
            HttpRequest request = Request;
            if (request == null)
            {
                return string.Empty;
            }
            Uri url = request.Url;
            return url.IsDefaultPort ? url.Host : url.Host + ":" + url.Port;
        }

        /// <summary>True when the request was sent by XMLHttpRequest.</summary>
        public static bool IsAjax()
        {
            HttpRequest request = Request;
            return request != null && string.Equals(request.Headers["X-Requested-With"], "XMLHttpRequest", StringComparison.OrdinalIgnoreCase);
        }

        public static string GetUrlReferrer()
        {
            HttpRequest request = Request;
            return request == null || request.UrlReferrer == null ? string.Empty : request.UrlReferrer.ToString();
        }

        public static string GetUrl()
        {
            HttpRequest request = Request;
            return request == null ? string.Empty : request.Url.ToString();
        }

        public static string GetCookie(string name)
        {
            HttpRequest request = Request;
            HttpCookie cookie = request == null ? null : request.Cookies[name];
            return cookie == null || cookie.Value == null ? string.Empty : cookie.Value;
        }

        /// <summary>One value of a multi-value cookie (name=a=1&amp;b=2).</summary>
        public static string GetCookie(string name, string key)
        {
            HttpRequest request = Request;
            HttpCookie cookie = request == null ? null : request.Cookies[name];
            return cookie == null || cookie.Values[key] == null ? string.Empty : cookie.Values[key];
        }

        /// <summary>Sets a session cookie on the response.</summary>
        public static void SetCookie(string name, string value)
        {
            if (HttpContext.Current == null)
            {
                return;
            }
            HttpContext.Current.Response.Cookies.Remove(name);
            HttpContext.Current.Response.AppendCookie(new HttpCookie(name, value));
        }

        /// <summary>UTF-8 URL encoding; a space becomes "+" when spaceAsPlus, else "%20".</summary>
        public static string UrlEncode(string text, bool spaceAsPlus = true)
        {
            string encoded = HttpUtility.UrlEncode(text ?? string.Empty);
            return spaceAsPlus ? encoded : encoded.Replace("+", "%20");
        }

        public static string UrlDecode(string text)
        {
            return HttpUtility.UrlDecode(text ?? string.Empty);
        }
    }
}
