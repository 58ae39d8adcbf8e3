namespace Luck.Common.Core
{
    public static class SqlDbToolExtension
    {
        /// <summary>SqlDbTool.GetInsertSql as an extension of the row it writes.</summary>
        public static string GetInsertSql<T>(this T model, string tablename, string autoPrimaryKey = "id", bool isIgnoreNull = true)
        {
            return SqlDbTool.GetInsertSql<T>(model, tablename, autoPrimaryKey, isIgnoreNull);
        }

        /// <summary>SqlDbTool.GetUpdateSql as an extension of the row it writes.</summary>
        public static string GetUpdateSql<T>(this T model, string tablename, string where, params string[] attrs)
        {
            return SqlDbTool.GetUpdateSql<T>(model, tablename, where, attrs);
        }
    }
}
