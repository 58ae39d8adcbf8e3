/*
 * Writes a login record to a log database, given by connection string, on a new thread per call so
 * the caller does not wait. The thread gives the record a fresh id, and for a valid IP it fills in
 * location and carrier fields from an ipaddress table reached through a shared static connection.
 * Failures are logged, not thrown.
 */
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using System;
using System.Threading;

namespace Luck.Server.Application
{
    public class UserLoginLogService
    {
        /// <summary>
        /// 登录日志库链接字符串
        /// </summary>
        public string LogConnStr { get; set; }

        public UserLoginLogService(string connStr)
        {
            LogConnStr = connStr;
        }

        /// <summary>
        /// 记录登录日志
        /// </summary>
        /// <param name="model"></param>
        public void LoginLog(LoginLog model)
        {
            try
            {
                // A foreground thread keeps the process alive until the write ends. The
                // surrounding catch only covers creating and starting the thread, because errors
                // inside the write are caught in WriteLoginLogByThread.
                Thread thread = new Thread(WriteLoginLogByThread)
                {
                    IsBackground = false
                };
                thread.Start(model);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("登录日志写入异常：" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Static, so one helper for the IP lookup database is shared by every instance and thread.
        /// </summary>
        private static ServerDapperHelper _LuckUserLoginIPConnStr = new ServerDapperHelper(Common.Core.DatabaseType.MySql, DBConnectionStrings.LuckUserLoginIPConnStr);

        private void WriteLoginLogByThread(object argument)
        {
            try
            {
                ServerDapperHelper SvirHelper = new ServerDapperHelper(Common.Core.DatabaseType.MySql, LogConnStr);
                if (argument == null)
                {
                    throw new Exception("登录日志写入异常:日志信息为空");
                }
                LoginLog model = argument as LoginLog;
                // The "N" format gives 32 hex digits without hyphens.
                model.Id = Guid.NewGuid().ToString("N");
                //获取IP地址，转成long型去表中匹配获取省份
                if (!string.IsNullOrWhiteSpace(model.IPAddress) && IpHelper.IPCheck(model.IPAddress))
                {
                    long longIP = IpHelper.IpToInt(model.IPAddress);
                    // The IP is matched by taking the row with the largest IpIntStart not above
                    // it, meaning the last range starting at or below the address.
                    string iPSql = $" select Province,City,Address,Operator from ipaddress where IpIntStart<= {longIP} ORDER BY IpIntStart Desc LIMIT 1 ";
                    var iPInfo = _LuckUserLoginIPConnStr.Instance.Single<LuckIPInfoDto>(iPSql);
                    if (iPInfo != null)
                    {
                        // Blank or null lookup fields are stored as empty strings.
                        model.Province = string.IsNullOrWhiteSpace(iPInfo.Province) ? "" : iPInfo.Province;
                        model.City = string.IsNullOrWhiteSpace(iPInfo.City) ? "" : iPInfo.City;
                        model.Address = string.IsNullOrWhiteSpace(iPInfo.Address) ? "" : iPInfo.Address;
                        model.Operator = string.IsNullOrWhiteSpace(iPInfo.Operator) ? "" : iPInfo.Operator;
                    }
                }
                // The record is still inserted when the IP is missing, invalid or unmatched, just
                // without location fields.
                SvirHelper.Instance.Add<LoginLog>(model, "tbl_login_log", "");
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("登录日志写入异常：" + ex.Message, ex);
            }
        }
    }
}
