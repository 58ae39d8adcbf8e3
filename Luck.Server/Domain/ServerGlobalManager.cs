/*
 * Process-wide cache of SoftModule lists keyed by string; the dictionary is concurrent, but each
 * List inside it is not synchronized.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain
{
    public static class ServerGlobalManager
    {
        /// <summary>
        /// 子模块缓存
        /// </summary>
        public static ConcurrentDictionary<string, List<SoftModule>> globalSoftModules = new ConcurrentDictionary<string, List<SoftModule>>();
    }
}
