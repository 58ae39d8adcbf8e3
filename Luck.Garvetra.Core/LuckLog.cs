/*
 * Keeps a single MySQL LogStrategy, created once by the static constructor on first use of the
 * class and shared through Instance.
 */
using Luck.Common.Utility;
using Luck.Garvetra.Data;
using Luck.Garvetra.LogStrategy.MySql;

namespace Luck.Garvetra.Core
{
    public class LuckLog
    {
        private static ILogStrategy _logstrategy;

        static LuckLog()
        {
            Load();
        }
        public static ILogStrategy Instance
        {
            get { return _logstrategy; }
        }

        private static void Load()
        {
            _logstrategy = new LogStrategy.MySql.LogStrategy();
        }
    }
}
