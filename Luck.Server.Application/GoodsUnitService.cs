/*
 * Serves goods units from the shared LuckCache under the key "global:GoodsUnit:All", with GetList
 * as the loader that reads sys_goods_unit. GetAll returns the cached list, minus rows with
 * IsDelete other than 0 unless includeDelete is set. RemoveCacheList drops the key so that a later
 * read can load the table again.
 */
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Server.Application
{
    public class GoodsUnitService : ServiceBase
    {
        public GoodsUnitService()
        {
        }
        /// <summary>
        /// 根据指定id获取信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public GoodsUnit GetByID(int id)
        {
            // The Id property is a string, so the int is compared as text (5 matches "5"). Units
            // marked as deleted are never found.
            return GetAll().FirstOrDefault(p => p.Id == id.ToString());
        }
        /// <summary>
        /// 获取所有单位
        /// </summary>
        /// <param name="includeDelete">包含已删除</param>
        /// <returns></returns>
        public List<GoodsUnit> GetAll(bool includeDelete=false)
        {
            if (includeDelete)
            {
                return GetCacheList();
            }
            else
            {
                return GetCacheList().Where(p => p.IsDelete == 0).ToList();
            }
        }
        /// <summary>
        /// 清空全局缓存
        /// </summary>
        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove("global:GoodsUnit:All");
        }
        /// <summary>
        /// 获取单位缓存数据
        /// </summary>
        /// <returns></returns>
        private List<GoodsUnit> GetCacheList()
        {
            // Passes GetList as the loader for the cache key, so the table query runs through the
            // cache rather than directly.
            return LuckCache.CacheInstance.Get("global:GoodsUnit:All", () => GetList());
        }
        /// <summary>
        /// 获取所有单位
        /// </summary>
        /// <returns></returns>
        private List<GoodsUnit> GetList()
        {
            return _ServerDapperHelper.Instance.Get<GoodsUnit>("select * from sys_goods_unit", new { });
        }
    }
}
