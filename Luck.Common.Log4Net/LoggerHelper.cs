using System;
using log4net;

namespace Luck.Common.Log4Net
{
    /// <summary>
    /// 日志帮助类：按用途写到 log4net.config 里配置的各个日志器
    /// </summary>
    public static class LoggerHelper
    {
        /// <summary>
        /// These names must match loggers defined in log4net.config. The level checks skip the call
        /// when a level is disabled.
        /// </summary>
        private static readonly ILog LogInfo = LogManager.GetLogger("loginfo");
        private static readonly ILog LogError = LogManager.GetLogger("logerror");
        private static readonly ILog LogRedis = LogManager.GetLogger("logredis");
        private static readonly ILog LogMonitor = LogManager.GetLogger("logmonitor");

        public static void Info(string info)
        {
            if (LogInfo.IsInfoEnabled)
                LogInfo.Info(info);
        }

        /// <summary>
        /// ex may be null, in which case only the message is written.
        /// </summary>
        public static void Error(string info, Exception ex = null)
        {
            if (LogError.IsErrorEnabled)
                LogError.Error(info, ex);
        }

        /// <summary>
        /// Redis and Monitor both write at Info level, each to its own logger.
        /// </summary>
        public static void Redis(string info)
        {
            if (LogRedis.IsInfoEnabled)
                LogRedis.Info(info);
        }

        public static void Monitor(string info)
        {
            if (LogMonitor.IsInfoEnabled)
                LogMonitor.Info(info);
        }
    }
}
