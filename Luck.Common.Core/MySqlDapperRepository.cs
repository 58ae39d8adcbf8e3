/*
 * Runs SQL against MySQL with the connection string given at construction, opening and disposing a
 * new connection in each call. Table-based methods build SQL text from SqlDbTool format strings
 * and helpers; the where clause and column names are inserted as plain text. Raw-SQL methods take
 * finished statements, optionally with Dapper parameters. Writes use ADO.NET commands, and most
 * reads use Dapper. Error handling varies: list queries log the error and return an empty list,
 * the batch methods roll back, log and report failure, and the other methods let exceptions reach
 * the caller. Every command uses SqlDbTool.COMMAND_TIMEOUT.
 */
using Dapper;
using Luck.Common.Log4Net;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace Luck.Common.Core
{
    public class MySqlDapperRepository : IDapperRepository
    {
        string _connectionString;

        public MySqlDapperRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="table"></param>
        /// <param name="autoPrimaryKey"></param>
        /// <returns></returns>
        public int Add<T>(T model, string table, string autoPrimaryKey = "id")
        {
            // SqlDbTool builds the INSERT text from the model's values; autoPrimaryKey names a
            // column for the builder and defaults to "id".
            var sql = SqlDbTool.GetInsertSql(model, table, autoPrimaryKey, true);
            var i = 0;
			// use native ADO.NET
			using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                // The connection is always new here, so this check always opens it.
                if (conn.State == ConnectionState.Closed) conn.Open();
                var cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.CommandTimeout = SqlDbTool.COMMAND_TIMEOUT;
                i = cmd.ExecuteNonQuery();
            }
            return i;
        }

        public int Add<T>(List<T> models, string table, string autoPrimaryKey = "id")
        {
            // One statement per model, all run in one transaction by Execute. The result is the
            // summed affected-row count, or 0 if any statement fails and the whole batch is rolled
            // back.
            var sqlArray= SqlDbTool.GetInsertSqlArray(models, table);
            return this.Execute(sqlArray);
        }

        /// <summary>
        /// 删除[指定表]
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public int Delete<T>(string table, string where)
        {
            // The where text is placed into the DELETE format exactly as given.
            var sql = string.Format(SqlDbTool.DELETE_TABLE_WHERE, table, where);
            var i = 0;
			// use native ADO.NET transactional delete with CommandTimeout
			using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                if (conn.State == ConnectionState.Closed) conn.Open();
                // Even a single statement runs in a transaction. On failure it is rolled back and
                // the exception is rethrown, so the caller gets the exception, not the 0.
                MySqlTransaction tran = conn.BeginTransaction();
                try
                {
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn, tran))
                    {
                        cmd.CommandTimeout = SqlDbTool.COMMAND_TIMEOUT;
                        i = cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    i = 0;
                    tran.Rollback();
                    throw ex;
                }
            }

            return i;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sqlStr">delete sql</param>
        /// <returns></returns>
        public int Delete(string sqlStr)
        {
            var i = 0;
			// use native ADO.NET
			using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                if (conn.State == ConnectionState.Closed) conn.Open();
                // Runs the given statement as plain text with no transaction and returns the
                // affected-row count. Exceptions reach the caller.
                var cmd = new MySqlCommand(sqlStr, conn);
                cmd.CommandType = CommandType.Text;
                cmd.CommandTimeout = SqlDbTool.COMMAND_TIMEOUT;
                i = cmd.ExecuteNonQuery();
            }
            return i;
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        /// <param name="where"></param>
        /// <param name="attrs"></param>
        /// <returns></returns>
        public List<T> Get<T>(string table, string where, params string[] attrs)
        {
            // Null or a single "*" selects all columns; otherwise the names are joined with
            // commas, e.g. {"id","name"} gives "id,name".
            var fields = attrs == null ? "*" : (attrs.Length == 1 && attrs[0] == "*" ? "*" : string.Join(",", attrs));
            var sql = string.Format(SqlDbTool.Query_ITEM_TABLE_WHERE, fields, table, where);
            return Get<T>(sql);
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sqlStr">select sql</param>
        /// <returns></returns>
        public List<T> Get<T>(string sqlStr)
        {
            var models = new List<T>();
            using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                try
                {
                    // Errors are logged with the SQL text and swallowed, so a failed query and a
                    // query with no rows both return an empty list.
                    models = conn.Query<T>(sqlStr, null, null, true, SqlDbTool.COMMAND_TIMEOUT).ToList();
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("Get<T>\n" + sqlStr, ex);
                }
            }
            return models;
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sqlStr">select sql</param>
        /// <returns></returns>
        public List<T> Get<T>(string sqlStr, object param)
        {
            var models = new List<T>();
            using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                try
                {
                    // Same as the overload above, but Dapper binds param's members to the
                    // statement's parameters by name.
                    models = conn.Query<T>(sqlStr, param, null, true, SqlDbTool.COMMAND_TIMEOUT).ToList();
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("Get<T>\n" + sqlStr, ex);
                }
            }
            return models;
        }

        /// <summary>
        /// 分页查询（一般分页参数如下：int page, int rows）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table">表名（这里表名可以是多表连接的结果）</param>
        /// <param name="where">条件</param>
        /// <param name="attrs">指定列名</param>
        /// <returns></returns>

        public List<T> GetPaged<T>(int page, int rows, string table, string where, out int total, params string[] attrs)
        {
            // Here an empty attrs array also selects all columns.
            var fields = attrs == null || attrs.Length == 0 ? "*" : (attrs.Length == 1 && attrs[0] == "*" ? "*" : string.Join(",", attrs));
            // Pages are 1-based, and page 0 is treated like page 1. For example, page 3 with rows
            // 20 gives skip 40, so rows 41 to 60 are read. A null or empty where becomes " 1=1 "
            // so the condition stays valid.
            var skip = page == 0 ? 0 : (page - 1) * rows;
            var sql = string.Format(SqlDbTool.Query_ITEM_TABLE_WHERE_PAGED_MYSQL, fields, table, !string.IsNullOrEmpty(where) ? where : " 1=1 ", skip, rows);
            total = 0;

            // The paged format has to produce two result sets, the page rows and then a count,
            // because the overload below reads both in that order.
            return GetPaged<T>(sql, out total, null);
        }

        /// <summary>
        /// 分页查询([一般情况下用]注意存储过程中的List的输入输出参数个数一致)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sqlStr">查询列表SQL加上统计总条数的SQL例：select id,compname from test where id>@pid;
        ///  select count(1) from test where id>@pid; 这里要注意建议SQL中参数用小写，还有就是id和ID区分</param>
        /// <param name="total">out得到结果集中总条目数 int类型</param>
        /// <returns></returns>
        public List<T> GetPaged<T>(string sqlStr, out int total, object param = null)
        {
            var models = new List<T>();
            total = 0;
            using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                // Results are read in order: first every row mapped to T, then the count. An empty
                // second set gives a total of 0. Exceptions are not caught here.
                using (var reader = conn.QueryMultiple(sqlStr, param, null, SqlDbTool.COMMAND_TIMEOUT))
                {
                    models = reader.Read<T>().ToList();
                    total = reader.Read<int>().SingleOrDefault();
                }
            }
            return models;
        }

        /// <summary>
        /// 分页查询(带多个参数的存储过程) MSSQL 每次更新要注意@后面的参数名称跟页面的字段对应
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="paramters"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<T> GetPagedByProc<T>(string procName, DynamicParameters param, string output, out int total)
        {
            var models = new List<T>();
            total = 0;
            using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                // Runs procName as a stored procedure. The total comes from the output parameter
                // named by output, which param must already declare.
                using (SqlMapper.GridReader reader = conn.QueryMultiple(procName, param, null, SqlDbTool.COMMAND_TIMEOUT, CommandType.StoredProcedure))
                {
                    models = reader.Read<T>().ToList();
                    // The total is read after all rows have been consumed from the reader.
                    total = param.Get<int>(output);
                }
            }
            return models;
        }


        /// <summary>
        /// 获取第一个
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sqlStr">select sql</param>
        /// <returns></returns>
        public T Single<T>(string sqlStr)
        {
            T model;
            model = default(T);
            using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                // FirstOrDefault returns default(T) when no row matches (null for classes, 0 for
                // numbers) and ignores any extra rows. Unlike Get, exceptions reach the caller.
                model = conn.Query<T>(sqlStr, null, null, true, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();
            }
            return model;
        }

        /// <summary>
        /// 带参数的   获取第一个
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sqlStr">select sql</param>
        /// <returns></returns>
        public T Single<T>(string sqlStr, object param)
        {
            T model;
            model = default(T);
            using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                // Same as above, with Dapper binding param to the statement.
                model = conn.Query<T>(sqlStr, param, null, true, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();
            }
            return model;
        }

        /// <summary>
        /// 获取第一个
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        /// <param name="where"></param>
        /// <param name="attrs"></param>
        /// <returns></returns>
        public T Single<T>(string table, string where, params string[] attrs)
        {
            // Uses the same column rule as Get, then passes the built SELECT to the raw-SQL
            // Single.
            var fields = attrs == null ? "*" : (attrs.Length == 1 && attrs[0] == "*" ? "*" : string.Join(",", attrs));
            var sql = string.Format(SqlDbTool.Query_ITEM_TABLE_WHERE, fields, table, where);
            return Single<T>(sql);
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="table"></param>
        /// <param name="where"></param>
        /// <param name="attrs"></param>
        /// <returns></returns>
        public int Update<T>(T model, string table, string where, params string[] attrs)
        {
            // SqlDbTool builds the UPDATE from the model's values, the where text and attrs. The
            // result is the affected-row count.
            var sql = SqlDbTool.GetUpdateSql<T>(model, table, where, attrs);
            var i = 0;
			// use native ADO.NET
			using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                if (conn.State == ConnectionState.Closed) conn.Open();
                var cmd = new MySqlCommand(sql, conn);
                cmd.CommandType = CommandType.Text;
                cmd.CommandTimeout = SqlDbTool.COMMAND_TIMEOUT;
                i = cmd.ExecuteNonQuery();
            }
            return i;
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="sqlStr">update sql</param>
        /// <param name="param">DynamicParameters</param>
        /// <returns></returns>
        public int Update(string sqlStr, object param = null)
        {
            var i = 0;
            using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                // With no parameters the statement runs as a plain ADO.NET command. Otherwise
                // Dapper binds param. Both paths return the affected-row count.
                if (param == null)
                {
					// use native ADO.NET
					if (conn.State == ConnectionState.Closed) conn.Open();
                    var cmd = new MySqlCommand(sqlStr, conn);
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandTimeout = SqlDbTool.COMMAND_TIMEOUT;
                    i = cmd.ExecuteNonQuery();
                    // Returning inside the using block still disposes the connection.
                    return i;
                }
                else
                    i = conn.Execute(sqlStr, param, null, SqlDbTool.COMMAND_TIMEOUT);
            }
            return i;
        }
        /// <summary>
        /// 返回DataTable  ExecuteReader
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <returns></returns>
        public DataTable GetDT(string sqlStr)
        {
            DataTable dt = new DataTable();
			// use native ADO.NET
			using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                if (conn.State == ConnectionState.Closed) conn.Open();
                var cmd = new MySqlCommand(sqlStr, conn);
                cmd.CommandType = CommandType.Text;
                cmd.CommandTimeout = SqlDbTool.COMMAND_TIMEOUT;
                var adapter = new MySqlDataAdapter(cmd);
                // Fill loads the rows of the query into dt, which is returned even when no rows
                // match.
                adapter.Fill(dt);
            }
            return dt;
        }
        /// <summary>
        /// 事务执行sql语句集合
        /// </summary>
        /// <param name="sqlArray"></param>
        /// <returns></returns>
        public int Execute(List<string> sqlArray)
        {
            var i = 0;
            using (var conn = new MySqlConnection(_connectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // Statements run in list order on one connection and one transaction, and
                        // null or whitespace entries are skipped. The result sums the affected
                        // rows, e.g. two updates changing 3 and 2 rows return 5.
                        foreach (var sql in sqlArray)
                        {
                            if (!string.IsNullOrWhiteSpace(sql))
                            {
                                using (MySqlCommand cmd = new MySqlCommand(sql, conn, tran))
                                {
                                    cmd.CommandTimeout = SqlDbTool.COMMAND_TIMEOUT;
                                    i += cmd.ExecuteNonQuery();
                                }
                            }
                        }
                        tran.Commit();
                        return i;
                    }
                    catch (Exception ex)
                    {
                        // Any failure rolls back every statement in the batch and logs the error.
                        // The method then returns 0, the same value as a batch that changed
                        // nothing.
                        tran.Rollback();
                        LoggerHelper.Error("ExecuteList (native ADO.NET) failed", ex);
                        return 0;
                    }
                }
            }
        }

        public bool Contains(string table, string where)
        {
            // The CONTAIN format's result is read as an int. The method returns true only when it
            // is above 0, and no row gives 0, so false.
            var sql = string.Format(SqlDbTool.CONTAIN_TABLE_WHERE, table, where);
            var i = 0;
            using (MySqlConnection conn = new MySqlConnection(_connectionString))
            {
                i = conn.QuerySingleOrDefault<int>(sql, null, null, SqlDbTool.COMMAND_TIMEOUT);
            }
            return i > 0 ? true : false;
        }

        public bool ExecuteList(List<string> sqlArray)
        {
            // A null or empty list counts as success without opening a connection. Unlike Execute,
            // this method reports only success or failure, not row counts.
            if (sqlArray == null || sqlArray.Count == 0) return true;
            using (var conn = new MySqlConnection(_connectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (var sql in sqlArray)
                        {
                            if (!string.IsNullOrWhiteSpace(sql))
                            {
                                using (MySqlCommand cmd = new MySqlCommand(sql, conn, tran))
                                {
                                    cmd.CommandTimeout = SqlDbTool.COMMAND_TIMEOUT;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                        tran.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        tran.Rollback();
                        // On failure the whole batch is rolled back and logged, and false tells
                        // the caller nothing was applied.
                        LoggerHelper.Error("ExecuteList (native ADO.NET) failed", ex);
                        return false;
                    }
                }
            }
        }
    }
}
