/*
 * Holds process-wide SqlSugar helpers for fixed databases, plus two per-Id maps of game (write)
 * and log (read) databases, all built once when the class is first touched. Field initializers run
 * first, so the static constructor can query the database list through _ServerWriteDapperHelper.
 * It then decrypts each row's connection info and registers one helper per Id in each map. The
 * ExecuteList overloads and MassExecuteList run a list of raw SQL strings inside one transaction
 * on a caller-supplied client or scope. They differ in whether a zero-row statement counts as
 * failure and in how errors are logged.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Server.Domain.Entities;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Luck.SqlSugarOrm.Core
{
    /// <summary>
    /// SqlSugar数据库工厂
    /// </summary>
    public class SqlSugarTools
    {
        /// <summary>
        /// 获取TodoOrder数据库的读client
        /// </summary>
        public static ServerSqlSugarHelper _TodoOrderDapperReadHelper = new ServerSqlSugarHelper(DatabaseType.MySql, ConfigurationManager.ConnectionStrings["TodoOrderReadConnStr"].ConnectionString);

        /// <summary>
        /// 获取TodoOrder数据库的写client
        /// </summary>
        public static ServerSqlSugarHelper _TodoOrderDapperWriteHelper = new ServerSqlSugarHelper(DatabaseType.MySql, ConfigurationManager.ConnectionStrings["TodoOrderWriteConnStr"].ConnectionString);

        /// <summary>
        /// 获取Server数据库的写client
        /// </summary>
        public static ServerSqlSugarHelper _ServerWriteDapperHelper = new ServerSqlSugarHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);

        /// <summary>
        /// 获取Server数据库的写client
        /// </summary>
        public static ServerSqlSugarHelper _ServerWriteSSDapperHelper = new ServerSqlSugarHelper(DatabaseType.MySql, DBConnectionStrings.LuckServerReadConnStr);

        /// <summary>
        /// 获取Payment数据库的写client
        /// </summary>
        public static ServerSqlSugarHelper _PayMentDapperWriteHelper = new ServerSqlSugarHelper(DatabaseType.MySql, DBConnectionStrings.LuckPaymentDbContextStr);

        /// <summary>
        /// 获取Payment数据库的读client
        /// </summary>
        public static ServerSqlSugarHelper _PayMentDapperReadHelper = new ServerSqlSugarHelper(DatabaseType.MySql, DBConnectionStrings.LuckPaymentReadDbContextStr);

        /// <summary>
        /// 获取Pvp公共库的写client
        /// </summary>
        public static ServerSqlSugarHelper _WelrelixCommonWriteHelper = new ServerSqlSugarHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixCommonWriteConnStr);

        /// <summary>
        /// 数据库类对象
        /// </summary>
        public static ConcurrentDictionary<int, ServerSqlSugarHelper> _DbWrites = new ConcurrentDictionary<int, ServerSqlSugarHelper>();
        /// <summary>
        /// 日志库对象
        /// </summary>
        public static ConcurrentDictionary<int, ServerSqlSugarHelper> _DbReads = new ConcurrentDictionary<int, ServerSqlSugarHelper>();

        /// <summary>
        /// Any exception escaping this constructor, such as a failed query or decryption, surfaces
        /// as TypeInitializationException on every later use of SqlSugarTools, including the fixed
        /// helpers above.
        /// </summary>
        static SqlSugarTools()
        {
            string servicDvId = string.Empty;
            try
            {
                servicDvId = Configs.AppSettingsValue("ServiceDbID", "");
            }
            catch (Exception)
            {
                // A failed read is only logged. servicDvId stays empty, so the query below is not
                // narrowed by Id.
                LoggerHelper.Error("配置文件缺少 ServiceDbID");
            }

            string select_dbserver_sql = "SELECT * FROM tbl_v8_database WHERE IsDelete=0 and IsCustomized=0";
            if (!string.IsNullOrWhiteSpace(servicDvId))
            {
                var dbIds = new List<int>();
                foreach (var idText in servicDvId.Split(','))
                {
                    int id;
                    // Parts are trimmed and non-numeric parts are dropped. For example, "3, 7,x"
                    // gives the ids 3 and 7 and the clause " and Id in (3,7)".
                    if (int.TryParse(idText.Trim(), out id))
                    {
                        dbIds.Add(id);
                    }
                }
                // Only parsed integers joined by commas reach the SQL text here.
                select_dbserver_sql += " and Id in (" + string.Join(",", dbIds) + ")";
            }

            //启动的时候查询_DbWrites，如果当前配置IsCustomized=1，则使用独立的配置
            var dbServers = _ServerWriteDapperHelper.Instance.Ado.SqlQuery<VipDbServer>(select_dbserver_sql);

            foreach (var item in dbServers)
            {
                //读取游戏数据库连接
                var writeConnStrGame = DBConnectionStrings.GetConnectionStringByMySQL(item.Id, SecureHelper.DecryptConnectionString(item.DbInfo));
                //读取日志数据库连接
                var writeConnStrLog = DBConnectionStrings.GetConnectionStringByMySQL(item.Id, SecureHelper.DecryptConnectionString(item.ReadLogDbInfo));

                var dbWrite = new ServerSqlSugarHelper(DatabaseType.MySql, writeConnStrGame);
                var dbRead = new ServerSqlSugarHelper(DatabaseType.MySql, writeConnStrLog);

                // TryAdd keeps the first helper for an Id and ignores a later row with the same Id
                // without error.
                _DbWrites.TryAdd(item.Id, dbWrite);
                _DbReads.TryAdd(item.Id, dbRead);
            }
        }

        /// <summary>
        /// Sql语句和参数键值对列表立即执行提交
        /// </summary>
        /// <param name="sqlArray">Sql List</param>        
        /// <returns>成功返回true,失败返回false</returns>
        public static bool ExecuteList(List<string> sqlArray, SqlSugarClient db)
        {
            // Starts true and is only ever cleared, so an empty list commits an empty transaction
            // and returns true.
            bool result = true;

            try
            {
                using (db.Ado.OpenAlways())
                {
                    db.BeginTran();
                    sqlArray.ForEach(d =>
                    {
                        // A statement affecting zero or fewer rows marks the batch as failed. The
                        // return only leaves the lambda, so the remaining statements still execute
                        // before the rollback. Example: with three statements where the second
                        // updates no row, the third still runs, then everything is rolled back and
                        // false is returned.
                        if (db.Ado.ExecuteCommand(d, Array.Empty<SugarParameter>()) <= 0)
                        {
                            result = false;
                            return;
                        }
                    });
                    if (result)
                    {
                        db.CommitTran();
                    }
                    else
                    {
                        db.RollbackTran();
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the transaction is rolled back and the exception is rethrown, so
                // callers see the exception rather than a false result.
                result = false;
                db.RollbackTran();
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Sql语句和参数键值对列表立即执行提交
        /// </summary>
        /// <param name="sqlArray">Sql List</param>        
        /// <returns>成功返回true,失败返回false</returns>
        public static bool ExecuteList(List<string> sqlArray, SqlSugarScope db)
        {
            //开启事务
            bool result = true;

            // Holds the statement most recently handed to ExecuteCommand. The log lines below
            // record the whole list as JSON instead.
            string crrSql = string.Empty;
            try
            {
                // The connection opened here belongs to a copy made by CopyNew. BeginTran,
                // ExecuteCommand and the commit or rollback are all called on db itself.
                using (db.CopyNew().Ado.OpenAlways())
                {
                    try
                    {
                        db.BeginTran();
                        sqlArray.ForEach(d =>
                        {
                            crrSql = d;
                            // Same zero-row rule as the SqlSugarClient overload: a statement
                            // reporting zero or fewer affected rows makes the batch roll back and
                            // return false, though later statements still run first.
                            if (db.Ado.ExecuteCommand(d, Array.Empty<SugarParameter>()) <= 0)
                            {
                                result = false;
                                return;
                            }
                        });
                        if (result)
                        {
                            db.CommitTran();
                        }
                        else
                        {
                            db.RollbackTran();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The inner handler rolls back and logs with the 1 marker. The rethrown
                        // exception is caught again by the outer handler, so one failure inside
                        // the transaction writes two error entries.
                        LoggerHelper.Error(string.Format("插入数据有误1：{0},添加SQl：{1} ", ex.Message, JsonConvert.SerializeObject(sqlArray)));
                        result = false;
                        db.RollbackTran();
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the outer handler catches failures from opening the connection, before any
                // transaction exists. It logs them with the 2 marker and does no rollback.
                LoggerHelper.Error(string.Format("插入数据有误2：{0},添加SQl：{1} ", ex.Message, JsonConvert.SerializeObject(sqlArray)));
                result = false;
                throw ex;
            }
           return result;
        }

        /// <summary>
        /// 批量Sql语句执行提交
        /// </summary>
        /// <param name="sqlArray">Sql List</param>        
        /// <returns>成功返回true,失败返回false</returns>
        public static bool MassExecuteList(List<string> sqlArray, SqlSugarScope db)
        {
            //开启事务
            bool result = true;
            try
            {
                using (db.Ado.OpenAlways())
                {
                    try
                    {
                        db.BeginTran();
                        sqlArray.ForEach(d =>
                        {
                            // The affected-row count is ignored, so statements matching no rows
                            // are accepted. Only an exception stops the loop and triggers the
                            // rollback.
                            db.Ado.ExecuteCommand(d, Array.Empty<SugarParameter>());
                        });
                        // Nothing assigns false to result before this check, so the commit branch
                        // is taken whenever every statement ran without throwing.
                        if (result)
                        {
                            db.CommitTran();
                        }
                        else
                        {
                            db.RollbackTran();
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error(string.Format("插入数据有误1：{0},添加SQl：{1} ", ex.Message, JsonConvert.SerializeObject(sqlArray)));
                        result = false;
                        db.RollbackTran();
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("插入数据有误2：{0},添加SQl：{1} ", ex.Message, JsonConvert.SerializeObject(sqlArray)));
                result = false;
                throw ex;
            }
          
            // Reached only after a commit, so a normal return is always true. Failures surface as
            // rethrown exceptions.
            return result;
        }
    }
}
