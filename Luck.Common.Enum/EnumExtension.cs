/*
 * Reads the description keys attached to enum members and looks them up by numeric value. Each
 * public method builds a value-to-item map via reflection on every call, using only members that
 * carry the DescriptionAttribute declared in this namespace. The methods then return that map's
 * items, the key for one exact value, or the matching flag values and keys for a combined value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Luck.Common.Enum
{
    /// <summary>
    /// 枚举扩展
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        /// 获取枚举字典
        /// </summary>
        /// <param name="t">枚举类型</param>
        /// <returns>值到枚举实体的字典</returns>
        private static Dictionary<long, EnumItem> GetEnumMap(Type t)
        {
            Dictionary<long, EnumItem> map = new Dictionary<long, EnumItem>();
            // For an enum type, the public static fields are its members, so each member is
            // visited once and its value is widened to long.
            foreach (FieldInfo info in t.GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                long value = Convert.ToInt64(info.GetValue(null));
                DescriptionAttribute[] des = (DescriptionAttribute[])info.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (des.Length >= 1)
                {
                    // Members without the attribute are left out; if two described members share a
                    // value, the later field replaces the earlier one.
                    map[value] = new EnumItem { Value = value, DescKey = des[0].DescKey };
                }
            }
            return map;
        }
        /// <summary>
        /// 获取对应类型实体集合
        /// </summary>
        /// <typeparam name="EnumType">枚举类型  如People</typeparam>
        /// <returns>枚举实体集合</returns>
        public static List<EnumItem> GetTypeItemList<EnumType>()
        {
            return GetEnumMap(typeof(EnumType)).Values.ToList();
        }
        /// <summary>
        /// 获取枚举描述
        /// </summary>
        /// <param name="v">枚举对象</param>
        /// <returns>描述键</returns>
        public static string GetDescription(this System.Enum v)
        {
            EnumItem temp;
            // Only an exact value match is found, so a combined flag value such as 5 with members
            // 1 and 4 has no entry and yields an empty string.
            if (GetEnumMap(v.GetType()).TryGetValue(Convert.ToInt64(v), out temp))
            {
                return temp.DescKey;
            }
            return string.Empty;

        }
        /// <summary>
        /// 获取组合的枚举项值
        /// </summary>
        /// <param name="values">当前枚举项</param>
        /// <returns>枚举项值列表</returns>
        public static List<long> GetValues(this System.Enum values)
        {
            Type t = values.GetType();
            long value = Convert.ToInt64(values);
            Dictionary<long, EnumItem> dict = GetEnumMap(t);
            List<long> list = new List<long>();
            foreach (KeyValuePair<long, EnumItem> pair in dict)
            {
                long flagVal = pair.Key;
                // A member matches when all its bits are set in the value: members 1, 2 and 4 with
                // value 5 give 1 and 4. A zero-valued member always matches.
                if ((flagVal & (value)) == flagVal)
                {
                    list.Add(flagVal);
                }
            }
            return list;
        }
        /// <summary>
        /// 获取组合枚举项描述列表
        /// </summary>
        /// <param name="v">当前枚举项</param>
        /// <returns>逗号分隔的描述</returns>
        public static string GetDescriptions(this System.Enum v)
        {
            Dictionary<long, EnumItem> dict = GetEnumMap(v.GetType());
            long lv = Convert.ToInt64(v);
            StringBuilder sb = new StringBuilder();
            // Uses the same bit test as GetValues; the first key is appended bare and later keys
            // get a leading comma.
            foreach (var item in dict.Where(i => (i.Key & lv) == i.Key))
            {
                if (sb.Length == 0)
                {
                    sb.Append(item.Value.DescKey);
                    continue;
                }
                sb.AppendFormat(",{0}", item.Value.DescKey);
            }
            return sb.ToString();
        }
    }
}
