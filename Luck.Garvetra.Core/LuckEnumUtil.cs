/*
 * Turns an enum type's items, read through EnumExtension.GetTypeItemList, into JSON or a
 * JavaScript switch function for pages. It translates descriptions with I18n.T in that method's
 * default language. Each public method passes LuckCache a key built from the type's full name,
 * plus the insertZero choice for the JSON forms. With the key it passes a factory that builds the
 * string through the matching NoCache method.
 */
using Luck.Common.Enum;
using Luck.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Core
{
    public class LuckEnumUtil
    {
        /// <summary>
        /// 输出键值对数组格式
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="insertZero"></param>
        /// <returns></returns>
        public static string EnumToJson<T>(bool insertZero = true)
        {
            string insertZeroString = insertZero ? "zero" : "def";
            // For example, EnumToJson<T>() with insertZero true uses "global:enums:data/" plus the
            // type's full name plus "_zero"; the cached text already holds the translated
            // descriptions.
            return LuckCache.CacheInstance.Get(string.Format("global:enums:data/{0}_{1}", typeof(T).FullName, insertZeroString), () =>
            {
                return EnumToJsonNoCache<T>(insertZero);
            });
        }
        /// <summary>
        /// 输出Dic格式
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="insertZero"></param>
        /// <returns></returns>
        public static string EnumDicToJson<T>(bool insertZero = true)
        {
            string insertZeroString = insertZero ? "zero" : "def";
            return LuckCache.CacheInstance.Get(string.Format("global:enums:dic/{0}_{1}", typeof(T).FullName, insertZeroString), () =>
            {
                return EnumDicToJsonNoCache<T>(insertZero);
            });
        }

        public static string EnumToJsFn<T>()
        {
            return LuckCache.CacheInstance.Get(string.Format("global:enums:jsfn/{0}", typeof(T).FullName), () =>
            {
                return EnumToJsFnNoCache<T>();
            });
        }

        public static string ConvertToDesc(System.Enum v)
        {
            return EnumExtension.GetDescription(v);
        }

        private static string EnumToJsonNoCache<T>(bool insertZero = true)
        {
            var tItem = EnumExtension.GetTypeItemList<T>();
            List<EnumItem> dic = new List<EnumItem>();

            if (insertZero)
            {
                // The placeholder uses value 0, so an enum that also has a 0 member appears twice
                // in this list.
                dic.Add(new EnumItem()
                {
                    Value = 0,
                    DescKey = I18n.T("请选择")
                });
            }

            for (int i = 0; i < tItem.Count; i++)
            {
                tItem[i].DescKey = I18n.T(tItem[i].DescKey);
                dic.Add(tItem[i]);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(dic);
        }

        private static string EnumDicToJsonNoCache<T>(bool insertZero = true)
        {
            var tItem = EnumExtension.GetTypeItemList<T>();
            Dictionary<long, string> dic = new Dictionary<long, string>();

            if (insertZero)
            {
                // Adds key 0 first; an enum member with value 0 replaces this entry below.
                dic.Add(0, I18n.T("请选择"));
            }

            foreach (var i in tItem)
            {
                dic[i.Value] = I18n.T(i.DescKey);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(dic);
        }

        private static string EnumToJsFnNoCache<T>()
        {
            var tItem = EnumExtension.GetTypeItemList<T>();
            StringBuilder s = new StringBuilder();
            foreach (var i in tItem)
            {
                // Descriptions stay untranslated here and are passed to a client-side I18n.T.
                // Values 1 "A" and 2 "B" give function(v){switch (v) {case 1: return
                // I18n.T('A');case 2: return I18n.T('B');}}, and any other value falls through
                // without a return.
                s.Append("case " + i.Value.ToString() + ": return I18n.T('" + i.DescKey + "');");
            }

            return "function(v){switch (v) {" + s.ToString() + "}}";
        }
    }

}
