namespace Luck.Common.Core
{
    public static class SqlDbToolExtension
    {
        /// <summary>SqlDbTool.GetUpdateSql as an extension of the row it writes.</summary>
        public static string GetUpdateSql<T>(this T model, string tablename, string where, params string[] attrs)
        {
            return SqlDbTool.GetUpdateSql<T>(model, tablename, where, attrs);
        }
    }
}
