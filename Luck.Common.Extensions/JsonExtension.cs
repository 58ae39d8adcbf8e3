/*
 * Wraps Newtonsoft.Json as extension methods: strings are parsed into an untyped value, a typed
 * object, a list, a DataTable or a JObject, and objects are serialized back to JSON text. A null
 * string gives null or default(T), except in ToJObject, which gives an empty object. Both
 * serializers format DateTime values through an IsoDateTimeConverter, by default as "yyyy-MM-dd
 * HH:mm:ss".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;

namespace Luck.Common.Extensions
{
    public static class JsonExtension
    {
        public static Object ToJson(this String Json)
        {
            return Json == null ? null : JsonConvert.DeserializeObject(Json);
        }
        public static String ToJson(this Object obj)
        {
            // This pattern has no offset and no fraction of a second, so sub-second precision and
            // time-zone information are lost in the output.
            var timeConverter = new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" };
            return JsonConvert.SerializeObject(obj, timeConverter);
        }

        public static String ToJson(this Object obj, string datetimeformats)
        {
            var timeConverter = new IsoDateTimeConverter { DateTimeFormat = datetimeformats };
            return JsonConvert.SerializeObject(obj, timeConverter);
        }

        public static T ToObject<T>(this String Json)
        {
            // default(T) is null for reference types and zero for numbers, so ToObject<int>(null)
            // returns 0.
            return Json == null ? default(T) : JsonConvert.DeserializeObject<T>(Json);
        }
        public static List<T> ToList<T>(this String Json)
        {
            return Json == null ? null : JsonConvert.DeserializeObject<List<T>>(Json);
        }
        public static DataTable ToTable(this String Json)
        {
            return Json == null ? null : JsonConvert.DeserializeObject<DataTable>(Json);
        }
        public static JObject ToJObject(this String Json)
        {
            // A null input yields an empty object; "&nbsp;" is stripped before parsing, so the
            // text is changed before parsing.
            return Json == null ? JObject.Parse("{}") : JObject.Parse(Json.Replace("&nbsp;", ""));
        }
    }
}
