/*
 * Clears one cached value for every company row with SystemType 3. It loads those rows through the
 * server Dapper helper and removes a per-company cache key built from the company code.
 */
using Luck.Server.Domain;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using System;
using System.Collections.Generic;

namespace Luck.Server.Application
{
    /// <summary>
    /// redis处理
    /// </summary>
    public class RemoveRedisService : ServiceBase
    {

        public RemoveRedisService() { }

        /// <summary>
        /// 移除键值
        /// </summary>
        /// <param name="key"></param>
        public void RemoveRedisByKey(string key)
        {
            string sql = @"SELECT * FROM tbl_complist WHERE SystemType=3 ";
            List<CompInfo> CompList = _ServerDapperHelper.Instance.Get<CompInfo>(sql);
            if (CompList != null && CompList.Count > 0)
            {
                foreach (CompInfo comp in CompList)
                {
                    // The company code is lowercased, so CompCode "AbC" with key "menu" gives
                    // "abc:menu:All".
                    LuckCache.CacheInstance.Remove($"{comp.CompCode.ToLower()}:{key}:All");
                }
            }
        }

    }
}
