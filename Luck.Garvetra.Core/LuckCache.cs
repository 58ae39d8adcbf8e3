/*
 * Keeps a single Redis CacheStrategy, created once by the static constructor on first use of the
 * class and shared through CacheInstance.
 */
using Luck.Garvetra.CacheStrategy.Redis;

namespace Luck.Garvetra.Core
{
    public class LuckCache
    {
        private static ICacheStrategy _cachestrategy;

        static LuckCache()
        {
            Load();
        }
        public static ICacheStrategy CacheInstance {
            get { return _cachestrategy; }
        }

        private static void Load()
        {
            _cachestrategy = new CacheStrategy.Redis.CacheStrategy();
        }
    }
}
