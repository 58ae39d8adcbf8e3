using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Luck.Common.Utility
{
    /// <summary>
    /// Reflection helpers over the public instance properties of an object.
    /// </summary>
    public static class ObjectHelper
    {
        /// <summary>
        /// A table named after T, with one column per public property (nullable types as their
        /// underlying type, null as DBNull) and one row per item, ready for SqlBulkCopy.
        /// </summary>
        public static DataTable CreateDataTable<T>(List<T> list)
        {
            var table = new DataTable(typeof(T).Name);
            var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var p in props)
            {
                table.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            }
            foreach (var item in list)
            {
                var row = table.NewRow();
                foreach (var p in props)
                {
                    row[p.Name] = p.GetValue(item, null) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// The property names and their values as text (null stays null), sorted by name in
        /// ordinal (ASCII) order, as signature strings need them.
        /// </summary>
        public static SortedDictionary<string, string> GetPropertiesAsc(object model)
        {
            var result = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (var p in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var value = p.GetValue(model, null);
                result[p.Name] = value == null ? null : value.ToString();
            }
            return result;
        }
    }
}
