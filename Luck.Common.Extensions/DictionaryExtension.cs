using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luck.Common.Extensions
{
    /// <summary>
    /// The request parameters travel as a dictionary of texts (WebApiTokenAttribute); these turn
    /// them into DTOs and back.
    /// </summary>
    public static class DictionaryExtension
    {
        public static void AddOrReplace<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            dic[key] = value;
        }

        /// <summary>
        /// Fills a T from the texts by property name (any case). A text holding JSON (an array or
        /// an object) fills a nested property; a value that does not fit its property is skipped.
        /// </summary>
        public static T ConvertToEntity<T>(this IDictionary<string, string> dic)
        {
            JObject obj = new JObject();
            foreach (KeyValuePair<string, string> item in dic ?? new Dictionary<string, string>())
            {
                obj[item.Key] = ToToken(item.Value);
            }
            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                Error = (sender, args) => args.ErrorContext.Handled = true
            });
            return obj.ToObject<T>(serializer);
        }

        /// <summary>The public properties of the object by name, their values as text (null stays null); null gives an empty dictionary.</summary>
        public static Dictionary<string, string> ConvertToDic(this object obj)
        {
            if (obj == null)
            {
                return new Dictionary<string, string>();
            }
            return obj.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(obj, null)?.ToString());
        }

        private static JToken ToToken(string value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            string trimmed = value.Trim();
            if (trimmed.StartsWith("{") || trimmed.StartsWith("["))
            {
                try
                {
                    return JToken.Parse(trimmed);
                }
                catch (JsonReaderException)
                {
                    // not JSON after all: kept as text below
                }
            }
            return new JValue(value);
        }
    }
}
