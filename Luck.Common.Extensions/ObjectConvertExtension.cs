using System;

namespace Luck.Common.Extensions
{
    /// <summary>
    /// A value as text or as a number: the default text when there is no value, the number an enum
    /// member or a numeric value stands for.
    /// </summary>
    public static class ObjectConvertExtension
    {
        public static string ToStrOrDefault(this object obj, string defaultValue = "")
        {
            return obj == null ? defaultValue : obj.ToString();
        }

        public static int ObjToInt(this object obj)
        {
            return Convert.ToInt32(obj);
        }
    }
}
