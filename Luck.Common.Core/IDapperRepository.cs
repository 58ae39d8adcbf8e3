/*
 * Declares which database engine a connection targets and the contract for a repository that runs
 * SQL through Dapper, taking table names and where clauses as strings.
 */
using Dapper;
using System.Collections.Generic;

namespace Luck.Common.Core
{
    /// <summary>
    /// Several names share one value, so MySQL, MySql, MYSQL, Mysql and Garvetra compare equal, as
    /// do MSSQL and SqlServer; ToString on such a value may give any of the names that share it.
    /// </summary>
    public enum DatabaseType
    {
        MySQL = 1,
        MSSQL = 2,
        MySql = MySQL,
        MYSQL = MySQL,
        SqlServer = MSSQL,
        Garvetra = MySQL,
        Mysql = MySQL
    }
    public interface IDapperRepository
    {
        int Add<T>(T model, string table, string autoPrimaryKey = "id");
        int Add<T>(List<T> models, string table, string autoPrimaryKey = "id");
        int Delete<T>(string table, string @where);
        int Delete(string sqlStr);
        int Update<T>(T model, string table, string @where, params string[] attrs);
        int Update(string sqlStr, object param = null);
        T Single<T>(string table, string @where, params string[] attrs);
        T Single<T>(string sqlStr);
        T Single<T>(string sqlStr, object param);
        List<T> Get<T>(string table, string @where, params string[] attrs);
        List<T> Get<T>(string sqlStr);
        List<T> Get<T>(string sqlStr, object param);
        /// <summary>
        /// Paged reads return one page and set total through the out parameter.
        /// </summary>
        List<T> GetPaged<T>(int page, int rows, string table, string @where, out int total, params string[] attrs);
        List<T> GetPaged<T>(string sqlStr, out int total, object param = null);
        List<T> GetPagedByProc<T>(string procName, DynamicParameters param, string output, out int total);
        System.Data.DataTable GetDT(string sqlStr);
        int Execute(List<string> sqlArray);
        bool Contains(string table, string @where);
        bool ExecuteList(List<string> sqlArray);
    }
}
