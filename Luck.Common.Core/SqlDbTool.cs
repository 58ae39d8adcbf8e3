/*
 * Builds SQL text by reading a type's public properties through reflection and putting their
 * values into the format templates below. GetInsertSql and GetInsertSqlForMSSQL turn each property
 * into a quoted column and a literal through GetValue. GetValue picks the literal form from the
 * property type and escapes text through EscapeText: the MySQL paths double backslashes and the
 * MSSQL path leaves them as they are. GetUpdateSql formats its own set clause for the properties
 * it is asked for, and GetInsertSqlArray groups rows into multi-row MySQL inserts. The templates
 * are public static fields that are read at call time, and nothing here runs the SQL.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Luck.Common.Core
{
    /// <summary>
    /// sql构造工具类
    /// </summary>
    public class SqlDbTool
    {
        /// <summary>
        /// 插入语句格式化 insert into a (column1,column2,...) values(value1,value2,...)
        /// </summary>
        public static string INSERT_TABLE_ITEM_VALUE = @"insert into {0} ({1}) values ({2})";

        /// <summary>
        /// 删除语句格式化 delete a where 1=1
        /// </summary>
        public static string DELETE_TABLE_WHERE = @"delete from {0} where {1}";
        /// <summary>
        /// 修改语句格式化  update a set column1=value1,column2=value2 ...
        /// </summary>
        public static string UPDATE_TABLE_EDITITEM = @"update {0} set {1}";

        /// <summary>
        ///  修改语句格式化  update a set column1=value1,column2=value2 ...  where 1=1
        /// </summary>
        public static string UPDATE_TABLE_EDITITEM_WHERE = @"update {0} set {1} where {2}";

        public static string Query_ITEM_TABLE_WHERE = @"select {0} from {1} where {2}";

        /// <summary>
        /// {3} is the row offset and {4} the page size. The text holds two statements, so the
        /// caller gets the page rows first and then the total count for the same where clause.
        /// </summary>
        public static string Query_ITEM_TABLE_WHERE_PAGED = @"select {0} from {1} where {2} OFFSET {3} ROW FETCH NEXT {4} ROWS ONLY ;select count(1) from {1} where {2};";

        /// <summary>
        /// Uses the same slot order as the MSSQL paging template, but with MySQL's LIMIT
        /// offset,count. FOUND_ROWS returns the total the SQL_CALC_FOUND_ROWS select would have
        /// matched without the limit, as a second result set named total.
        /// </summary>
        public static string Query_ITEM_TABLE_WHERE_PAGED_MYSQL = @"select SQL_CALC_FOUND_ROWS {0} from {1} where {2} limit {3},{4} ;SELECT FOUND_ROWS() as total;";
        /// <summary>
        /// batch insert
        /// </summary>
        public static string INSERT_TABLE_BATCH_ITEM_VALUE_MYSQL = @"insert into {0} ({1}) values {2};";

        public static int COMMAND_TIMEOUT = 300;

        public static string CONTAIN_TABLE_WHERE = @"select count(1) from {0} where {1}";

        /// <summary>
        /// 构建插入sql
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model">对象实体</param>
        /// <param name="tablename">数据表</param>
        /// <param name="autoPrimaryKey">主键(多个主键用,连接)</param>
        /// <param name="isIgnoreNull">忽略空或null字段</param>
        /// <returns></returns>
        public static string GetInsertSql<T>(T model, string tablename, string autoPrimaryKey = "id", bool isIgnoreNull = true)
        {
            // Every public property except the one whose name equals autoPrimaryKey, ignoring
            // case, becomes a backtick-quoted column mapped to its literal.
            var item = typeof(T)
                .GetProperties()
                .Where(s => !s.Name.Equals(autoPrimaryKey, System.StringComparison.InvariantCultureIgnoreCase))
                .Select(s => new { key = "`" + s.Name + "`", value = GetValue<T>(s, model) })
                .ToDictionary(s => s.key, s => s.value);
            // GetValue renders both null and empty strings as '', so this filter drops both, while
            // numbers always stay. Example: Id=1, Name="O'Brien", Note=null, Age=3 into user gives
            // insert into user (`Name`,`Age`) values ('O''Brien',3).
            if (isIgnoreNull)
            {
                item = item
                    .Where(s => s.Value != "''")
                    .ToDictionary(s => s.Key, s => s.Value);
            }
            else
                item = item
                    .ToDictionary(s => s.Key, s => s.Value);
            var cloumns = string.Join(",", item.Keys);
            var value = string.Join(",", item.Values);

            return string.Format(INSERT_TABLE_ITEM_VALUE, tablename, cloumns, value);
        }

        /// <summary>
        /// 构建插入sql (针对MSSQL)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model">对象实体</param>
        /// <param name="tablename">数据表</param>
        /// <param name="autoPrimaryKey">主键(多个主键用,连接)</param>
        /// <returns></returns>
        public static string GetInsertSqlForMSSQL<T>(T model, string tablename, string autoPrimaryKey = "id")
        {
            // Works like GetInsertSql, but columns are bracket-quoted, backslashes are kept as
            // they are, and empty or null values are always dropped.
            var item = typeof(T)
                .GetProperties()
                .Where(s => !s.Name.Equals(autoPrimaryKey, System.StringComparison.InvariantCultureIgnoreCase))
                .Select(s => new { key = string.Format("[{0}]",s.Name), value = GetValue<T>(s, model, false) })
                .ToDictionary(s => s.key, s => s.value);

            item = item
                .Where(s => s.Value != "''")
                .ToDictionary(s => s.Key, s => s.Value);
            var cloumns = string.Join(",", item.Keys);
            var value = string.Join(",", item.Values);

            return string.Format(INSERT_TABLE_ITEM_VALUE, tablename, cloumns, value);
        }
        /// <summary>
        /// 获取insert sql的values值,根据属性配置格式化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        static string GetValue<T>(System.Reflection.PropertyInfo info, T model, bool escapeBackslash = true)
        {
            // The literal form comes from the declared property type, not the runtime value.
            // Strings and nullables are quoted, DateTime uses the sortable yyyy-MM-ddTHH:mm:ss
            // form with no zone, and other types are written bare.
            var type = info.PropertyType;
            string value = string.Empty;
            if (type == typeof(string))
            {
                // For a null string EscapeText returns null, which string.Format renders as empty,
                // so the result is ''.
                value = string.Format("'{0}'", EscapeText(info.GetValue(model, null), escapeBackslash));
                return value;
            }
            else if (type == typeof(System.DateTime))
            {
                value = string.Format("'{0}'", ((System.DateTime)info.GetValue(model, null)).ToString("s"));
                return value;
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Nullable<>))
            {
                // 是Nullable类型
                if (type.GetGenericArguments()[0] == typeof(System.DateTime))
                {
                    //**********系统字段允许为null start
                    if (info.GetValue(model, null) == null)
                    {
                        // '' marks an absent date, and the insert builders that filter out '' then
                        // leave the column out entirely.
                        value = "''";
                    }
                    else
                    {
                        value = string.Format("'{0}'", ((System.DateTime)info.GetValue(model, null)).ToString("s"));
                    }
                    //**********系统字段允许为null end
                }
                else
                {
                    // Any other nullable is quoted through ToString, so an int? of 5 becomes '5'
                    // and a null one becomes ''.
                    value = string.Format("'{0}'", EscapeText(info.GetValue(model, null), escapeBackslash));
                }
                return value;
            }
            var raw = info.GetValue(model, null);
            // Bools become 1 or 0. Everything else uses the invariant culture, so 1.5m is written
            // 1.5 whatever the thread culture is.
            if (raw == null)
                value = "''";
            else if (raw is bool)
                value = (bool)raw ? "1" : "0";
            else
                value = System.Convert.ToString(raw, System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>
        /// 转义字符串中的反斜杠和单引号
        /// </summary>
        /// <param name="value"></param>
        /// <param name="escapeBackslash">MySQL's literals take a backslash as an escape; SQL Server's take it as it is</param>
        /// <returns></returns>
        static string EscapeText(object value, bool escapeBackslash = true)
        {
            // Single quotes are always doubled. The text a\b'c becomes a\\b''c with
            // escapeBackslash and a\b''c without it.
            return value == null ? null : value.ToString().Replace("\\", escapeBackslash ? "\\\\" : "\\").Replace("'", "''");
        }

        public static string GetUpdateSql<T>(T model, string tablename, string where, params string[] attrs)
        {
            // Only properties whose names appear in attrs, matched case-sensitively, are set, in
            // the order GetProperties yields them. Column names are not quoted, and if no name
            // matches, the set clause is empty.
            var attrs1 = typeof(T)
                .GetProperties()
                .Where(s => attrs.Contains(s.Name))
                .Select(s =>
                {
                    if (s.PropertyType == typeof(string))
                    {
                        // Uses the default escapeBackslash, so backslashes are doubled as for
                        // MySQL.
                        return string.Format("{0}='{1}'", s.Name, EscapeText(s.GetValue(model, null)));
                    }
                    else if (s.PropertyType == typeof(System.DateTime))
                    {
                        return string.Format("{0}='{1}'", s.Name, ((System.DateTime)s.GetValue(model, null)).ToString("s"));
                    }
                    else if (s.PropertyType.IsGenericType && s.PropertyType.GetGenericTypeDefinition() == typeof(System.Nullable<>))
                    {
                        // 是Nullable类型
                        if (s.PropertyType.GetGenericArguments()[0] == typeof(System.DateTime))
                        {
                            var dt = s.GetValue(model, null);
                            // A null date becomes an unquoted SQL null here, unlike the insert
                            // path, which writes ''.
                            if (dt == null)
                                return string.Format("{0}=null", s.Name);
                            return string.Format("{0}='{1}'", s.Name, ((System.DateTime)dt).ToString("s"));
                        }
                        else
                        {
                            // A null value of any other nullable is written as bare null, and a
                            // present value is written unquoted.
                            return string.Format("{0}={1}", s.Name, s.GetValue(model, null) ?? "null");
                        }
                    }
                    // Other types go through string.Format with the current culture rather than
                    // the invariant one GetValue uses, so bools are written as True or False.
                    return string.Format("{0}={1}", s.Name, s.GetValue(model, null));
                }).ToArray();
            var column = string.Join(",", attrs1);

            return string.Format(UPDATE_TABLE_EDITITEM_WHERE, tablename, column, where);
        }

        /// <summary>
        /// MYSQL 提升插入性能的方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="tablename"></param>
        /// <param name="bacthSize"></param>
        /// <returns></returns>
        public static List<string> GetInsertSqlArray<T>(List<T> list, string tablename, int bacthSize = 10000)
        {
            // Every public property, including any key, becomes a column in every batch. Names are
            // not quoted, and null or empty values are kept as ''.
            var propertyInfos = typeof(T).GetProperties();
            var insertSqlArray = new List<string>();
            if (list.Count > 0)
            {
                var keyList = propertyInfos.Select(s => s.Name).ToList();
                var valueList = new List<string>();
                var keys = string.Join(",", keyList);
                var i = 0;
                foreach (var item in list)
                {
                    // Each row becomes one parenthesised value tuple, in the same property order
                    // as the keys.
                    var list1 = propertyInfos.Select(s => GetValue<T>(s, item)).ToList();
                    valueList.Add(string.Format("({0})", string.Join(",", list1)));

                    i++;
                    // A full batch is flushed and the buffer restarted, so 25000 rows with a size
                    // of 10000 give statements of 10000, 10000 and 5000 rows. A size of zero or
                    // less never matches, so all rows go into one statement.
                    if (i == bacthSize)
                    {
                        insertSqlArray.Add(string.Format(INSERT_TABLE_BATCH_ITEM_VALUE_MYSQL, tablename, keys, string.Join(",", valueList)));
                        i = 0;
                        valueList = new List<string>();
                    }
                }
                // Flushes the remaining rows, and an empty input list returns an empty list.
                if (i > 0)
                {
                    insertSqlArray.Add(string.Format(INSERT_TABLE_BATCH_ITEM_VALUE_MYSQL, tablename, keys, string.Join(",", valueList)));
                }
            }
            return insertSqlArray;
        }
    }
}
