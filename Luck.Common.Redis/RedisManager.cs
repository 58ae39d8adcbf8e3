/*
 * Keeps one process-wide StackExchange.Redis connection built from the RedisConfig section, and
 * hands out database handles and key listings over it. The static constructor loads the
 * configuration, rejects empty hosts and connects before any member runs, so a configuration error
 * reaches callers as a TypeInitializationException on first use. GetClient and GetAllKeys call
 * CreateManager again only when the shared multiplexer is null. Connection events go to the Redis
 * logger when RecordeLog is set.
 */
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using Luck.Common.Log4Net;
namespace Luck.Common.Redis
{
    /// <summary>
    /// 链接管理
    /// </summary>
    public class RedisManager
    {
        /// <summary>
        ///  Redis链接地址
        /// </summary>
        private static readonly RedisConfigInfo _RedisConfig;

        /// <summary>
        /// 锁定标识
        /// </summary>
        private static readonly object Locker;


        /// <summary>
        /// 管理
        /// </summary>
        private static IConnectionMultiplexer _ConnMultiplexer;


        /// <summary>
        /// 默认主键 luck
        /// </summary>
        public static readonly string DefaultKey;

        /// <summary>
        /// 在静态构造函数中初始化相关文件，保证该类型全局只初始化一次相关资源
        /// </summary>
        static RedisManager()
        {
            // This must run before the ServerHosts check and CreateManager, because both read
            // _RedisConfig.
            _RedisConfig = RedisConfigInfo.GetConfig();
            Locker = new object();
            if (string.IsNullOrWhiteSpace(_RedisConfig.ServerHosts))
            {
                throw new ApplicationException("配置文件中未找到RedisConfig的有效配置");
            }
            DefaultKey = _RedisConfig.DefaultKey;

            CreateManager();
        }

        /// <summary>
        /// 创建管理
        /// </summary>
        private static void CreateManager()
        {
            // This is a double-checked lock. The outer test skips the lock when a live connection
            // already exists, and the inner test stops two threads that both saw no connection
            // from each opening one.
            if (_ConnMultiplexer == null || !_ConnMultiplexer.IsConnected)
            {
                lock (Locker)
                {
                    if (_ConnMultiplexer == null || !_ConnMultiplexer.IsConnected)
                    {
                        // The whole ServerHosts string is the configuration string, so hosts and
                        // any connection options all come from that one attribute.
                        _ConnMultiplexer = ConnectionMultiplexer.Connect(_RedisConfig.ServerHosts);
                    }
                }
            }

            _ConnMultiplexer.ConnectionFailed += MuxerConnectionFailed;
            _ConnMultiplexer.ConnectionRestored += MuxerConnectionRestored;
            _ConnMultiplexer.ErrorMessage += MuxerErrorMessage;
            _ConnMultiplexer.InternalError += MuxerInternalError;
        }

        /// <summary>
        /// 创建管理
        /// </summary>
        public static IDatabase GetClient()
        {
            if (_ConnMultiplexer == null)
            {
                CreateManager();
            }

            // With the default DbIndex of -1, the handle points at the connection's default
            // database.
            return _ConnMultiplexer.GetDatabase(_RedisConfig.DbIndex);
        }


        private static void MuxerErrorMessage(object sender, RedisErrorEventArgs e)
        {
            if (_RedisConfig.RecordeLog)
            {
                 LoggerHelper.Redis("ErrorMessage: " + e.Message);
            }
        }

        private static void MuxerConnectionRestored(object sender, ConnectionFailedEventArgs e)
        {
            if (_RedisConfig.RecordeLog)
            {
                 LoggerHelper.Redis("ConnectionRestored: " + e.EndPoint);
            }
        }

        private static void MuxerConnectionFailed(object sender, ConnectionFailedEventArgs e)
        {
            if (_RedisConfig.RecordeLog)
            {
                 // Builds text such as "Endpoint failed: host:port, SocketFailure" and adds the
                 // exception message only when an exception is present.
                 LoggerHelper.Redis("重新连接：Endpoint failed: " + e.EndPoint + ", " +e.FailureType + (e.Exception == null ? "" : (", " + e.Exception.Message)));
            }
        }

        private static void MuxerInternalError(object sender, InternalErrorEventArgs e)
        {
            if (_RedisConfig.RecordeLog)
            {
                 // Logs only the message of the internal exception, not its stack trace.
                 LoggerHelper.Redis("InternalError:Message" + e.Exception.Message);
            }
        }


        /// <summary>
        /// 获取所有key
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllKeys(string key)
        {
            //验证管理是否存在，若不存在，重新创建
            if (_ConnMultiplexer == null)
            {
                CreateManager();
            }

            _ConnMultiplexer.GetDatabase(1);
            List<string> list = new List<string>();
            // Every configured endpoint is visited, so the listing gathers keys from all servers
            // into one list.
            var endpoints = _ConnMultiplexer.GetEndPoints();
            foreach (var ep in endpoints)
            {
                var server = _ConnMultiplexer.GetServer(ep);
                // Here key is a match pattern, such as "user:*", and 250 is the page size. On
                // servers that support it the library pages through with SCAN, so the database
                // isn't blocked by one large KEYS call.
                foreach (var t in server.Keys(_RedisConfig.DbIndex, key, 250)) list.Add(t);
            }
            return list;
        }


    }
}
