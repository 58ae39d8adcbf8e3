// Stand-in for Omu.ValueInjecter (not served): the default injection behind InjectFrom.
using System.Collections.Generic;
using System.Reflection;

namespace Omu.ValueInjecter.Injections
{
    /// <summary>
    /// Loops over the source's properties and copies each one whose name and type match a
    /// writable property of the target. Indexers are skipped; where a property hides one of a
    /// base class (same name), the most derived one is used.
    /// </summary>
    public class LoopInjection
    {
        public void Map(object source, object target)
        {
            var targetProps = Props(target.GetType());
            foreach (var sp in Props(source.GetType()).Values)
            {
                PropertyInfo tp;
                if (!sp.CanRead || !targetProps.TryGetValue(sp.Name, out tp) || tp.GetSetMethod() == null || tp.PropertyType != sp.PropertyType)
                {
                    continue;
                }
                tp.SetValue(target, sp.GetValue(source, null), null);
            }
        }

        private static Dictionary<string, PropertyInfo> Props(System.Type type)
        {
            var props = new Dictionary<string, PropertyInfo>();
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo seen;
                if (p.GetIndexParameters().Length > 0 || (props.TryGetValue(p.Name, out seen) && seen.DeclaringType.IsSubclassOf(p.DeclaringType)))
                {
                    continue;
                }
                props[p.Name] = p;
            }
            return props;
        }
    }
}
