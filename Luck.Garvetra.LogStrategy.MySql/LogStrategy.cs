/*
 * Stores user log entries in MySQL and reads them back a page at a time. WriteLog and WriteFlowLog
 * each hand the model to a new thread. That thread's worker checks the argument and its connection
 * string, then inserts one row through Dapper into tbl_user_log or tbl_user_flowlog. Worker
 * failures go to LoggerHelper with the model as JSON minus its connection string, built by
 * SerializeForLog, so callers never see them. GetPaged builds a WHERE clause from the filter
 * model, fills a shared paged-query template and runs it against the filter's own connection
 * string.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Luck.Garvetra.LogStrategy.MySql
{
    /// <summary>
    /// 日志策略
    /// 保存到MySql数据库
    /// </summary>
    public class LogStrategy : ILogStrategy
    {
        /// <summary>
        /// 写入日志(使用线程写入)
        /// </summary>
        /// <param name="model"></param>
        public void WriteLog(LuckLogModel model)
        {
            // The caller returns as soon as the thread starts, so the row may not exist yet. This
            // catch only sees failures to create or start the thread, not failures of the insert
            // itself.
            try
            {
                Thread thread = new Thread(WriteLogByThread);
                thread.Start(model);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("系统日志写入失败：" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 以线程的方式记录用户日志
        /// </summary>
        /// <param name="argument">参数必须为LuckLogModel类型</param>
        private void WriteLogByThread(object argument)
        {
            try
            {
                // Throwing here routes the case to the catch below, so a missing argument is
                // logged instead of escaping the worker thread.
                if (argument == null)
                {
                    throw new Exception("在策略 LogStrategy 中检查日志库地址时，argument参数为空");
                }
                //获取对象
                LuckLogModel model = argument as LuckLogModel;
                if (string.IsNullOrEmpty(model.ConnectionString))
                {
                    throw new Exception("在策略 LogStrategy 中检查日志库地址时，发现日志数据库连接字符串为空");
                }
                // Dapper binds each @name to the same-named property of the model, so the model's
                // properties must match these parameter names.
                var sql = @"INSERT INTO tbl_user_log (Id, Area, ActionType, OldValue, NewValue, IpAddress, CreateTime, CompID, ShopID, ShopName, UserID, UserAccount, UserName, Remark,Status) VALUES (@Id, @Area, @ActionType, @OldValue, @NewValue, @IpAddress, @CreateTime, @CompID, @ShopID, @ShopName, @UserID, @UserAccount, @UserName, @Remark,@Status);";
                using (var conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MySql, model.ConnectionString))
                {
                    // The insert runs under SqlDbTool.COMMAND_TIMEOUT, and the connection is
                    // disposed when the using block ends, whether the insert succeeds or throws.
                    conn.Execute(sql, model, commandTimeout: SqlDbTool.COMMAND_TIMEOUT);
                }
            }
            catch (Exception ex)
            {
                // The argument, without its connection string, is serialized into the error log
                // so a lost entry can be rebuilt from it.
                LoggerHelper.Error("系统日志写入失败：" + SerializeForLog(argument), ex);
            }
        }

        /// <summary>
        /// 获取分页列表
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">行数</param>
        /// <param name="beginTime">时间戳 起始时间</param>
        /// <param name="endTime">时间戳 结束时间</param>
        /// <param name="userLog">查询条件</param>
        /// <param name="total">记录总数</param>
        /// <returns></returns>
        public List<LuckLogModel> GetPaged(int page, int rows, long beginTime, long endTime, LuckLogModel userLog, out int total)
        {
            StringBuilder sbCondition = new StringBuilder();
            DynamicParameters parameters = new DynamicParameters();
            // Every query is limited to the filter's company and to rows with Status 1. Each later
            // condition is appended with AND only when its filter value is set.
            sbCondition.AppendFormat("CompID = {0}", userLog.CompID);
            sbCondition.Append(" AND "); sbCondition.Append("Status = 1");
            // Times are compared as plain numbers. beginTime is inclusive and endTime exclusive,
            // and a value of zero or less leaves that side open: beginTime 0 with endTime 500
            // yields only CreateTime < 500.
            if (beginTime > 0)
            {
                sbCondition.Append(" AND "); sbCondition.AppendFormat("CreateTime >= {0}", beginTime);
            }
            if (endTime > 0)
            {
                sbCondition.Append(" AND "); sbCondition.AppendFormat("CreateTime < {0}", endTime);
            }
            if (!string.IsNullOrEmpty(userLog.UserId))
            {
                sbCondition.Append(" AND "); sbCondition.Append("UserId = @UserId");
                parameters.Add("UserId", userLog.UserId);
            }
            if (!string.IsNullOrEmpty(userLog.ShopID))
            {
                sbCondition.Append(" AND "); sbCondition.Append("ShopID = @ShopID");
                parameters.Add("ShopID", userLog.ShopID);
            }
            // Area and IpAddress match anywhere in the column: an Area of "abc" is bound as
            // "%abc%".
            if (!string.IsNullOrEmpty(userLog.Area))
            {
                sbCondition.Append(" AND "); sbCondition.Append("Area like @Area");
                parameters.Add("Area", "%" + userLog.Area + "%");
            }
            if (!string.IsNullOrEmpty(userLog.IpAddress))
            {
                sbCondition.Append(" AND "); sbCondition.Append("IpAddress like @IpAddress");
                parameters.Add("IpAddress", "%" + userLog.IpAddress + "%");
            }
            // An ActionType of zero or less applies no action filter.
            if (userLog.ActionType > 0)
            {
                sbCondition.Append(" AND "); sbCondition.AppendFormat("ActionType = {0}", userLog.ActionType);
            }
            // The template is filled with the column list, table name, condition plus newest-first
            // ordering, row offset and row count, in that order. OldValue and NewValue are
            // selected as empty strings, so listed entries never carry those values.
            total = 0;
            // Turns the one-based page into a row offset: page 3 with rows 20 gives 40, while page
            // 0 and page 1 both give 0.
            var startIndex = page == 0 ? 0 : (page - 1) * rows;
            //组装SQL语句
            string sql = string.Format(SqlDbTool.Query_ITEM_TABLE_WHERE_PAGED_MYSQL,
                "Id, Area, ActionType, '' AS OldValue, '' AS NewValue,  IpAddress, CreateTime, CompID, ShopID, ShopName, UserID, UserAccount, UserName, Remark,Status",
                "tbl_user_log",
                sbCondition.ToString() + " order by CreateTime desc",
                startIndex,
                rows);
            // total is filled by the repository along with the page.
            return new MySqlDapperRepository(userLog.ConnectionString).GetPaged<LuckLogModel>(sql, out total, parameters);
        }

        /// <summary>
        /// 写入用户操作流水日志
        /// </summary>
        /// <param name="model"></param>
        public void WriteFlowLog(LuckLogModel model)
        {
            // Same fire-and-forget pattern as WriteLog, aimed at the flow log table.
            try
            {
                Thread thread = new Thread(WriteFlowLogByThread);
                thread.Start(model);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("用户操作流水日志写入失败：" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 以线程的方式记录用户操作流水日志
        /// </summary>
        /// <param name="argument">参数必须为LuckLogModel类型</param>
        private void WriteFlowLogByThread(object argument)
        {
            try
            {
                if (argument == null)
                {
                    throw new Exception("在策略 LogStrategy 中检查日志库地址时，argument参数为空");
                }
                //获取对象
                LuckLogModel model = argument as LuckLogModel;
                if (string.IsNullOrEmpty(model.ConnectionString))
                {
                    throw new Exception("在策略 LogStrategy 中检查日志库地址时，发现日志数据库连接字符串为空");
                }
                // Same columns and parameters as the tbl_user_log insert; only the table name
                // differs.
                var sql = @"INSERT INTO tbl_user_flowlog (Id, Area, ActionType, OldValue, NewValue, IpAddress, CreateTime, CompID, ShopID, ShopName, UserID, UserAccount, UserName, Remark,Status) VALUES (@Id, @Area, @ActionType, @OldValue, @NewValue, @IpAddress, @CreateTime, @CompID, @ShopID, @ShopName, @UserID, @UserAccount, @UserName, @Remark,@Status);";
                using (var conn = DapperConnectionFactory.GetDbConnection(DatabaseType.MySql, model.ConnectionString))
                {
                    conn.Execute(sql, model, commandTimeout: SqlDbTool.COMMAND_TIMEOUT);
                }
            }
            catch (Exception ex)
            {
                // As in WriteLogByThread, the model is logged as JSON without its connection
                // string.
                LoggerHelper.Error("用户操作流水日志写入失败：" + SerializeForLog(argument), ex);
            }
        }

        /// <summary>
        /// 序列化日志参数（不含连接字符串）
        /// </summary>
        private static string SerializeForLog(object argument)
        {
            // A null argument serializes to the JSON text null, so the message still ends with a
            // value.
            if (argument == null)
            {
                return JsonConvert.SerializeObject(argument);
            }
            JToken token = JToken.FromObject(argument);
            JObject obj = token as JObject;
            // Only a JSON object has properties to strip; an array or primitive value is logged
            // unchanged.
            if (obj != null)
            {
                // Removal is by property name, so a connection string serialized under that name
                // does not reach the error log.
                obj.Remove(nameof(LuckLogModel.ConnectionString));
            }
            // Formatting.None keeps the JSON on one line inside the log message.
            return token.ToString(Formatting.None);
        }
    }
}
