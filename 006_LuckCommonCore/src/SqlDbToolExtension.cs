namespace Luck.Common.Core
{
    /// <summary>
    /// The SqlDbTool builders in the form the services call them, on the entity itself.
    /// </summary>
    public static class SqlDbToolExtension
    {
        public static string GetInsertSql<T>(this T model, string tablename, string autoPrimaryKey = "id", bool isIgnoreNull = true)
        {
            return SqlDbTool.GetInsertSql(model, tablename, autoPrimaryKey, isIgnoreNull);
        }

        public static string GetUpdateSql<T>(this T model, string tablename, string where, params string[] attrs)
        {
            return SqlDbTool.GetUpdateSql(model, tablename, where, attrs);
        }
    }
}
