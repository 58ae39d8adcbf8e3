using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

using Luck.Common.Extensions;
using System.Drawing.Imaging;
using System.Drawing;

namespace Luck.Common.Extensions
{
    /// <summary>
    ///     <para>对象扩展</para>
    /// </summary>
    public static class ObjectExtension
    {
        public static string JSONSerialize(this object obj)
        {
            return obj.ToJson();
        }
        /// <summary>
        ///     <para>把对象序列化为byte数组</para>
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns>byte数组</returns>
        public static byte[] BinarySerialize(this object obj)
        {
            var formatter = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                formatter.Serialize(ms, obj);
                ms.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>The number of an enum value.</summary>
        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }

        public static T ToType<T>(this object obj, T defaultValue)
        {
            // DBNull is treated like null so database values fall back to the default.
            if (obj == null || obj == DBNull.Value) return defaultValue;

            Type type = typeof(T);

            try
            {
                // Convert.ChangeType cannot target Nullable<T>, so that case lands in the catch
                // and retries with the underlying type.
                return (T)Convert.ChangeType(obj, type);
            }
            catch
            {
                //如果转换失败并且type为可空类型则尝试转化为其基类型
                if (obj.GetType() != type && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    Type baseType = type.GetGenericArguments()[0];

                    try
                    {
                        // Boxing the underlying value lets the cast to the nullable T succeed.
                        return (T)Convert.ChangeType(obj, baseType);

                    }
                    catch
                    {
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }

        public static T ToType<T>(this object obj)
        {
            return obj.ToType(default(T));
        }

        public static T DeepCopyByReflect<T>(this T obj, ConditionalWeakTable<object, object> copies = null)
        {
            //如果是字符串或值类型则直接返回
            if (obj is string || obj == null || obj.GetType().IsValueType) return obj;

            // An object met again in the graph (a shared or cyclic reference) takes the copy
            // already made of it, so a cycle ends.
            object retval;
            copies = copies ?? new ConditionalWeakTable<object, object>();
            if (copies.TryGetValue(obj, out retval)) return (T)retval;

            if (obj is Array)
            {
                // An array has no parameterless constructor: it is cloned and each element copied.
                var array = (Array)(obj as Array).Clone();
                copies.Add(obj, array);
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(DeepCopyByReflect(array.GetValue(i), copies), i);
                return (T)(object)array;
            }

            // Requires a public parameterless constructor; otherwise this throws before any field
            // is copied.
            retval = Activator.CreateInstance(obj.GetType());
            copies.Add(obj, retval);

            // Each class of the hierarchy gives its own fields, as the private ones of a base class
            // (the backing fields of Id, CompID, CreateTime...) are not listed for a derived type.
            for (var type = obj.GetType(); type != null; type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.DeclaredOnly |
                                                          BindingFlags.Public | BindingFlags.NonPublic))
            {
                // A field whose value cannot be copied keeps the original's value, not the default.
                try
                {
                    // Only instance fields are copied: static ones belong to the type, not the object.
                    field.SetValue(retval, DeepCopyByReflect(field.GetValue(obj), copies));
                }
                catch
                {
                    field.SetValue(retval, field.GetValue(obj));
                }
            }

            return (T)retval;
        }
        /// <summary>
        /// C#按字节截取字符串
        /// </summary>
        /// <param name="RawString">原始字符串</param>
        /// <param name="Length">截取长度 一个汉字2字节 一个英文或数字1字节</param>
        /// <returns></returns>
        public static string SubStringByByte(this String RawString, int Length,string fill= "...")
        {
            // Length counts GBK bytes (code page 936): 2 per Chinese character, 1 per letter.
            if (Encoding.GetEncoding(936).GetBytes(RawString.ToCharArray()).Length <= Length)
            {
                return RawString;
            }
            else
            {
                // Cutting at a byte count can split a double-byte character, leaving a replacement
                // character before the fill text.
                return Encoding.GetEncoding(936).GetString(Encoding.GetEncoding(936).GetBytes(RawString.ToCharArray()), 0, Length)+ fill;
            }
        }

        /// <summary>
        /// 按字符集编码统计字符串的长度
        /// 做用：使用indexOf或match来进制匹配关键字时，如果字符中有汉字，因长度不一致导致匹配位置不一致
        /// 而处理的
        /// </summary>
        /// <param name="str"></param>
        /// <param name="totalWidth"></param>
        /// <param name="paddingChar"></param>
        /// <returns></returns>
        public static string PadLeftChar(this string str,int totalWidth,char paddingChar)
        {
            var len = Encoding.GetEncoding(936).GetBytes(str.ToCharArray()).Length;
            if (totalWidth > len)
            {
                // The pad count is reduced by the extra bytes of wide characters, so the byte
                // width reaches totalWidth: "中a" is 3 bytes, so width 5 adds 2 pads.
                var newTotalWidth = str.Length + (totalWidth - len);
                return str.PadLeft(newTotalWidth, paddingChar);
            }
            else
            {
                return str;
            }
        }

        public static string PadRightChar(this string str, int totalWidth, char paddingChar)
        {
            var len = Encoding.GetEncoding(936).GetBytes(str.ToCharArray()).Length;
            if (totalWidth > len)
            {
                var newTotalWidth = str.Length + (totalWidth - len);
                return str.PadRight(newTotalWidth, paddingChar);
            }
            else
            {
                return str;
            }
        }

        public static string ToHexString(this string s)
        {
            return Encoding.UTF8.GetBytes(s).ToHexString();
        }

        public static byte[] ToBytes(this string s, Encoding encoding)
        {
            return encoding.GetBytes(s);
        }

        public static string ToUTF8(this string s)
        {
            Byte[] bytes = Encoding.Default.GetBytes(s);
            return Encoding.UTF8.GetString(Encoding.Convert(Encoding.Default, Encoding.UTF8, bytes));
        }

        public static string ToHexString(this byte[] valueArr)
        {
            string returnStr = string.Empty;
            for (int i = 0; i < valueArr.Length; i++)
            {
                // Lowercase two-digit hex per byte, e.g. 10 becomes "0a".
                returnStr += valueArr[i].ToString("x2");
            }
            return returnStr;
        }

        public static string ToUTF8(this byte[] valueArr)
        {
            return Encoding.UTF8.GetString(valueArr);
        }


        public static string ToF2(this decimal num)
        {
            return num.ToString("f2");
        }

        public static int DateTimeToUnixInt(this DateTime time)
        {
            // The epoch is shifted to local time, so the stamp is relative to local midnight of
            // 1970-01-01; the int cast overflows after 2038.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return (int)(time - startTime).TotalSeconds;
        }



        //图片转码
        public static  string BitmapToBase64(this Bitmap bmp)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, ImageFormat.Jpeg);
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception ex)
            {
                // On failure the exception text is returned in place of Base64, so callers cannot
                // tell the two apart by type.
                return ex?.ToString() ?? "";
            }
        }

        //base64转Image 去掉了格式["data:image/png;base64,", ""]
        public static  Bitmap Base64ToImage(this string base64Str)
        {
            try
            {
                //将base64字符串转为字节数组
                var arr = Convert.FromBase64String(base64Str);
                MemoryStream ms = new MemoryStream(arr);
                // GDI+ needs the stream open for the bitmap's lifetime, so a copy that does not
                // depend on the stream is returned before it is closed.
                Bitmap bmp;
                using (Bitmap src = new Bitmap(ms))
                {
                    bmp = new Bitmap(src);
                }
                ms.Close();
                return bmp;
            }
            catch
            {
                // Invalid Base64 or image data gives null. A data-URI prefix must be removed
                // first.
                return null;
            }
        }

    }
}
