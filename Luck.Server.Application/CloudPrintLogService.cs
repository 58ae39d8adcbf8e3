/*
 * Records cloud-print log entries without blocking the caller. PrintLog starts a new thread for
 * each entry. That thread gives the entry a fresh Id and inserts it into sys_cloud_print_log
 * through a static MySQL helper opened on the management-center connection string. Failures on
 * either thread go to the error log and are not thrown.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using System;
using System.Threading;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using System.Linq.Expressions;


namespace Luck.Server.Application
{
    /// <summary>
    /// 云打印日志服务类
    /// </summary>
    public class CloudPrintLogService
    {
        /// <summary>
        /// 管理中心写库帮助类
        /// </summary>
        private static ServerDapperHelper _ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);

        /// <summary>
        /// 云打印日志
        /// </summary>
        /// <param name="model">云打印日志</param>
        public void PrintLog(CloudPrintLog model)
        {
            try
            {
                Thread blogThread = new Thread(WriteCloudPrintLogByThread);
                // Returns at once, because the insert runs later on the worker thread, so the
                // caller never learns whether it succeeded.
                blogThread.Start(model);
            }
            catch (Exception exception)
            {
                // Covers only creating and starting the thread; exceptions inside the worker are
                // handled by its own catch.
                LoggerHelper.Error($"云打印日志写入异常：{exception.Message}", exception);
            }
        }

        #region  私有方法
        /// <summary>
        /// 线程异步写入日志
        /// </summary>
        /// <param name="argument"></param>
        private void WriteCloudPrintLogByThread(object argument)
        {
            try
            {
                if (argument == null)
                {
                    throw new Exception("云打印日志写入异常:日志信息为空");
                }
                CloudPrintLog log = argument as CloudPrintLog;
                // Replaces any Id the caller set with a 32-character hex GUID without dashes ("N"
                // format).
                log.Id = Guid.NewGuid().ToString("N");
                _ServerWriteDapperHelper.Instance.Add(log, "sys_cloud_print_log", "");
            }
            catch (Exception exception)
            {
                LoggerHelper.Error($"云打印日志写入异常：{exception.Message}", exception);
            }
        }
        #endregion
    }
}
