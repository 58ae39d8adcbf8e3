using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Puts the image domain before the stored image paths of a reply: every string property whose
    /// name holds "Img" or "Image", on the model and on the items of its lists. A value may hold
    /// several paths separated by commas; a path that already starts with http is kept.
    /// </summary>
    public class ReplaceImgList<T, TDomain>
    {
        public ReplaceImgList(T model, TDomain domain)
        {
            string prefix = domain == null ? string.Empty : domain.ToString();
            if (model != null && !string.IsNullOrEmpty(prefix))
            {
                Replace(model, prefix);
            }
        }

        private static void Replace(object model, string prefix)
        {
            foreach (PropertyInfo property in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                if (property.PropertyType == typeof(string))
                {
                    if (property.CanWrite && (property.Name.IndexOf("Img", StringComparison.OrdinalIgnoreCase) >= 0 || property.Name.IndexOf("Image", StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        var value = (string)property.GetValue(model);
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            property.SetValue(model, string.Join(",", value.Split(',').Select(p => string.IsNullOrWhiteSpace(p) || p.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? p : prefix + p)));
                        }
                    }
                }
                else if (typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    if (property.GetValue(model) is IEnumerable items)
                    {
                        foreach (var item in items)
                        {
                            if (item != null && !(item is string) && item.GetType().IsClass)
                            {
                                Replace(item, prefix);
                            }
                        }
                    }
                }
            }
        }
    }
}
