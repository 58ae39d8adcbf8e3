/*
 * Lists the members of an enum type that carry Luck.Common.Enum.DescriptionAttribute, turning each
 * into an EnumItem that pairs its numeric value, widened to long, with the attribute's DescKey.
 * GetTypeItemList builds a fresh map by reflection on every call and returns its values; members
 * without the attribute are left out.
 */
using Luck.Common.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Luck.Common.Utility
{
    public static class EnumExtension
    {
        private static Dictionary<long, EnumItem> createEnumMap(Type t)
        {
            Dictionary<long, EnumItem> map = new Dictionary<long, EnumItem>();
            // On an enum type the public static fields are its members, so each loop pass handles
            // one named value.
            var vals = t.GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (var i in vals)
            {
                var val = Convert.ToInt64(i.GetValue(null));
                var dess = (DescriptionAttribute[])i.GetCustomAttributes(typeof(Luck.Common.Enum.DescriptionAttribute), false);
                if (dess.Length > 0)
                {
                    // Members sharing one numeric value collapse to a single entry keyed by that
                    // value, so only one DescKey survives for it.
                    map[val] = new EnumItem { Value = val, DescKey = dess[0].DescKey };
                }
            }
            return map;
        }

        public static List<EnumItem> GetTypeItemList<EnumType>()
        {
            return createEnumMap(typeof(EnumType)).Values.ToList();
        }
    }

    public class EnumItem
    {
        public long Value { get; internal set; }
        public string DescKey { get; internal set; }
    }

    public class EnumItemDesc : EnumItem
    {
        public string MenuJsFn { get; internal set; }
        public string MethodJsFn { get; internal set; }
        public string Icon { get; set; }

        public string RowIcon { get; set; }
        public string RowDescKey { get; set; }
    }
}
