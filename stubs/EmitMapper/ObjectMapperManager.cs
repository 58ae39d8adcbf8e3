// Stand-in for EmitMapper (not served): ObjectMapperManager.DefaultInstance.GetMapper<TFrom, TTo>().Map(from),
// the one call the code makes. The mapper is built by reflection instead of emitted IL: it copies
// each public field or readable property of TFrom onto the public field or writable property of
// TTo with the same name, where the value fits the target type (a nullable and its underlying type
// are converted both ways; a null never overwrites a non-nullable value type).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EmitMapper
{
    public class ObjectMapperManager
    {
        private static readonly ObjectMapperManager _default = new ObjectMapperManager();
        private readonly ConcurrentDictionary<Tuple<Type, Type>, object> _mappers = new ConcurrentDictionary<Tuple<Type, Type>, object>();

        public static ObjectMapperManager DefaultInstance
        {
            get { return _default; }
        }

        public ObjectsMapper<TFrom, TTo> GetMapper<TFrom, TTo>()
        {
            return (ObjectsMapper<TFrom, TTo>)_mappers.GetOrAdd(Tuple.Create(typeof(TFrom), typeof(TTo)), k => new ObjectsMapper<TFrom, TTo>());
        }
    }

    public class ObjectsMapper<TFrom, TTo>
    {
        private readonly List<Action<object, object>> _copies = new List<Action<object, object>>();

        internal ObjectsMapper()
        {
            var flags = BindingFlags.Public | BindingFlags.Instance;
            var targets = typeof(TTo).GetMembers(flags).Where(m => (m is FieldInfo && !((FieldInfo)m).IsInitOnly) || (m is PropertyInfo && ((PropertyInfo)m).GetSetMethod() != null && ((PropertyInfo)m).GetIndexParameters().Length == 0))
                .GroupBy(m => m.Name).ToDictionary(g => g.Key, g => g.First());
            foreach (var sm in typeof(TFrom).GetMembers(flags).Where(m => m is FieldInfo || (m is PropertyInfo && ((PropertyInfo)m).CanRead && ((PropertyInfo)m).GetIndexParameters().Length == 0)).GroupBy(m => m.Name).Select(g => g.First()))
            {
                MemberInfo tm;
                if (!targets.TryGetValue(sm.Name, out tm))
                {
                    continue;
                }
                var sourceType = MemberType(sm);
                var targetType = MemberType(tm);
                var sourceBase = Nullable.GetUnderlyingType(sourceType) ?? sourceType;
                var targetBase = Nullable.GetUnderlyingType(targetType) ?? targetType;
                if (!targetType.IsAssignableFrom(sourceType) && sourceBase != targetBase)
                {
                    continue;
                }
                var source = sm;
                var target = tm;
                _copies.Add((from, to) =>
                {
                    var value = source is FieldInfo ? ((FieldInfo)source).GetValue(from) : ((PropertyInfo)source).GetValue(from, null);
                    if (value == null && targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null)
                    {
                        return;
                    }
                    if (target is FieldInfo)
                    {
                        ((FieldInfo)target).SetValue(to, value);
                    }
                    else
                    {
                        ((PropertyInfo)target).SetValue(to, value, null);
                    }
                });
            }
        }

        private static Type MemberType(MemberInfo m)
        {
            return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
        }

        /// <summary>
        /// Returns a new TTo filled from from; a null from gives the default of TTo.
        /// </summary>
        public TTo Map(TFrom from)
        {
            if (from == null)
            {
                return default(TTo);
            }
            object to = Activator.CreateInstance(typeof(TTo));
            foreach (var copy in _copies)
            {
                copy(from, to);
            }
            return (TTo)to;
        }
    }
}
