/*
 * Json.NET contract resolver that builds a property contract for each public property of a type.
 * Any property whose type name contains "System.DateTime" gets a converter that writes dates as
 * "yyyy-MM-dd HH:mm:ss".
 */
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using Newtonsoft.Json;
using System.Linq;

namespace Luck.Garvetra.API.Filters
{
    public class NullToEmptyStringResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            return type.GetProperties().Select(p =>
            {
                var jp = base.CreateProperty(p, memberSerialization);
                // Matching on the type name also catches Nullable<DateTime>, whose name contains
                // the same text.
                if (jp.PropertyType.ToString().Contains("System.DateTime"))
                {
                    jp.Converter = new Newtonsoft.Json.Converters.IsoDateTimeConverter()
                    {
                        DateTimeFormat = "yyyy-MM-dd HH:mm:ss"
                    };
                }

                return jp;
            }).ToList();
        }
    }

    public class NullToEmptyStringValueProvider : IValueProvider
    {
        private PropertyInfo _MemberInfo;
        public NullToEmptyStringValueProvider(PropertyInfo memberInfo)
        {
            _MemberInfo = memberInfo;
        }

        public object GetValue(object target)
        {
            var result = _MemberInfo.GetValue(target);
            // Only string-typed properties are changed: a null there reads as "", while null
            // values of other types pass through.
            if (_MemberInfo.PropertyType == typeof(string) && result == null) result = "";
            return result;
        }

        public void SetValue(object target, object value)
        {
            _MemberInfo.SetValue(target, value);
        }
    }
}
