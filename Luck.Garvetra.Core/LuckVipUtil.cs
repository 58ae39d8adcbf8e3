/*
 * Reads and writes the member-site cookies: single-value cookies for code, sid and referer, and
 * one multi-value cookie named luckvip that holds uid, mid and other subkeys. Setters build a
 * fresh cookie on the response so the browser replaces its copy, and the multi-value setter
 * carries over the existing subkeys.
 */
using System;
using System.Collections.Generic;
using Luck.Common.Utility;
using Newtonsoft.Json;
using System.Web;
namespace Luck.Garvetra.Core
{
    public class LuckVipUtil
    {
        public static string GetCodeCookie()
        {
            return WebHelper.GetCookie("luck_vip_code");
        }
        public static void SetCodeCookie(string code)
        {
            // Any outgoing copy is removed only when the browser sent the cookie. A fresh cookie
            // that expires 15 days from now is then appended.
            HttpCookie liCookie = HttpContext.Current.Request.Cookies["luck_vip_code"];
            if (liCookie != null)
            {
                HttpContext.Current.Response.Cookies.Remove("luck_vip_code");
            }

            liCookie = new HttpCookie("luck_vip_code");
            liCookie.Value = code;
            liCookie.Expires = DateTime.Now.AddDays(15);
            HttpContext.Current.Response.AppendCookie(liCookie);
        }
        public static string GetSidCookie()
        {
            return WebHelper.GetCookie("luck_vip_sid");
        }
        public static void SetSidCookie(string sid)
        {
            HttpCookie liCookie = HttpContext.Current.Request.Cookies["luck_vip_sid"];
            if (liCookie != null)
            {
                HttpContext.Current.Response.Cookies.Remove("luck_vip_sid");
            }

            liCookie = new HttpCookie("luck_vip_sid");
            liCookie.Value = sid;
            liCookie.Expires = DateTime.Now.AddDays(15);
            HttpContext.Current.Response.AppendCookie(liCookie);
        }
        public static string GetUidCookie()
        {
            return GetLuckVipCookie("uid");
        }
        public static void DeleteUidCookie()
        {
            // Expiring luckvip deletes the whole multi-value cookie, so mid and every other subkey
            // go with uid.
            HttpCookie liCookie = HttpContext.Current.Request.Cookies["luckvip"];
            if (liCookie == null)
            {
                liCookie = new HttpCookie("luckvip");
            }
            int days = TypeHelper.StringToInt(liCookie.Values["expires"]);
            liCookie.Expires = DateTime.Now.AddDays(-1);
            HttpContext.Current.Response.AppendCookie(liCookie);
        }
        public static void SetUidCookie(string uid)
        {
            SetLuckVipCookie("uid", uid);
        }
        public static string GetMidCookie()
        {
            return GetLuckVipCookie("mid");
        }
        public static void SetMidCookie(string mid)
        {
            SetLuckVipCookie("mid", mid);
        }
        public static string GetLuckVipCookie(string key)
        {
            return WebHelper.GetCookie("luckvip", key);
        }
        public static void SetLuckVipCookie(string key, string value)
        {
            HttpCookie oldCookie = HttpContext.Current.Request.Cookies["luckvip"];
            HttpCookie newCookie = new HttpCookie("luckvip");
            bool isSet = false;
            if (oldCookie != null)
            {
                // Every subkey and value of the incoming cookie is copied. For the target key the
                // new value replaces each old one, and when a key has several values only the last
                // write stays.
                foreach (string ki in oldCookie.Values)
                {
                    foreach (string kv in oldCookie.Values.GetValues(ki))
                    {
                        if (key == ki)
                        {
                            newCookie[ki] = value;
                            isSet = true;
                        }
                        else
                        {
                            newCookie[ki] = kv;
                        }
                    }
                }
                HttpContext.Current.Response.Cookies.Remove("luckvip");
            }
            // A key not yet in the cookie is added here, so the first call creates luckvip with
            // just that subkey.
            if (!isSet)
            {
                newCookie[key] = value;
            }
            // Lifetime comes from an expires subkey counted in days. For example, expires=30 gives
            // 30 days from now, while a value that parses to 0 or less falls back to 15.
            int days = TypeHelper.StringToInt(newCookie.Values["expires"]);
            if (days > 0)
            {
                newCookie.Expires = DateTime.Now.AddDays(days);
            }
            else
            {
                newCookie.Expires = DateTime.Now.AddDays(15);
            }
            HttpContext.Current.Response.AppendCookie(newCookie);
        }
        public static string GetRefererCookie()
        {
            // The stored URL is decoded before use, and an empty result becomes the site root.
            string url = WebHelper.UrlDecode(WebHelper.GetCookie("referer"));
            if (url.Length == 0)
            {
                url = "/";
            }
            return url;
        }
        public static void SetRefererCookie(string url)
        {
            WebHelper.SetCookie("referer", WebHelper.UrlEncode(url, false));
        }

    }
}
