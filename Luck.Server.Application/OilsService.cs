/*
 * Reads oil categories (sys_oils_class) and oil products (sys_oils_goods) through LuckCache
 * entries keyed "global:OilsClass:All" and "global:OilsGood:All". Each public list method first
 * removes its own cache key, then reads the key back with the table query as loader. Deleted rows
 * are filtered out unless includeDelete is true. Paging and lookup by id work in memory on the
 * product list that GetOilGoodAll returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;

namespace Luck.Server.Application
{
    public class OilsService: ServiceBase
    {
        public OilsService()
        { }

        #region 油品类别
        /// <summary>
        /// 获取油品类别数据
        /// </summary>
        /// <param name="includeDelete"></param>
        /// <returns></returns>
        public List<OilsClassInfo> GetOilClassAll(bool includeDelete = false)
        {
            // Clearing the key before every read means each call goes through the loader again
            // instead of reusing an earlier result.
            RemoveOilsClassCacheList();
            if (includeDelete)
            {
                return GetOilsClassCacheList();
            }
            // Keeps only rows with IsDelete equal to 0.
            return GetOilsClassCacheList().Where(p => p.IsDelete == 0).ToList();

        }

       
        #endregion

        #region 油品
        /// <summary>
        /// 获取油品数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="total"></param>
        /// <param name="classid">类别Id</param>
        /// <returns></returns>
        public List<OilInfo> GetOilPageList(int page, int size, out int total, string classid)
        {
            total = 0;
           
            if (!string.IsNullOrWhiteSpace(classid))
            {
                // The category filter is an exact string match on ClassID, applied before
                // counting, so total reflects the filtered list.
                List<OilInfo> list = GetOilGoodAll().Where(m => m.ClassID == classid).ToList();
                total = list.Count;
                // Pages are 1-based. With page 2 and size 10, rows 10 to 19 are returned. A page
                // below 1 gives a negative skip, which Skip treats as 0.
                return list.Skip((page - 1) * size).Take(size).ToList(); 
            }
            else
            {
                // Without a category, total is the count of all non-deleted products.
                List<OilInfo> list = GetOilGoodAll();
                total = list.Count;
                return list.Skip((page - 1) * size).Take(size).ToList();
            }
        }
        /// <summary>
        /// 根据id获取油品
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public OilInfo GetOilById(string id)
        {
            // SingleOrDefault returns null for no match and throws if more than one non-deleted
            // product shares the id.
            return GetOilGoodAll().SingleOrDefault(m => m.Id == id);
        }
        /// <summary>
        /// 获取所有油品
        /// </summary>
        /// <param name="includeDelete"></param>
        /// <returns></returns>
        public List<OilInfo> GetOilGoodAll(bool includeDelete = false)
        {
            // Every call clears the product cache key before reading it, and this includes the
            // calls made by GetOilPageList and GetOilById.
            RemoveOilsGoodCacheList();
            if (includeDelete)
            {
                return GetOilsGoodCacheList();
            }
            // Deleted products are excluded unless includeDelete is true.
            return GetOilsGoodCacheList().Where(p => p.IsDelete == 0).ToList();
        }
        #endregion

        #region 缓存
        /// <summary>
        /// 清空油品类别全局数据
        /// </summary>
        public void RemoveOilsClassCacheList()
        {
            LuckCache.CacheInstance.Remove("global:OilsClass:All");
        }
        /// <summary>
        /// 清空油品全局数据
        /// </summary>
        public void RemoveOilsGoodCacheList()
        {
            LuckCache.CacheInstance.Remove("global:OilsGood:All");
        }
        /// <summary>
        /// 获取油品类缓存数据
        /// </summary>
        /// <returns></returns>
        private List<OilsClassInfo> GetOilsClassCacheList()
        {
            // GetOilsClassList is the loader for the category key.
            return LuckCache.CacheInstance.Get("global:OilsClass:All", () => GetOilsClassList());
        }
        /// <summary>
        /// 获取油品缓存数据
        /// </summary>
        /// <returns></returns>
        private List<OilInfo> GetOilsGoodCacheList()
        {
            // GetOilsGoodList is the loader for the product key.
            return LuckCache.CacheInstance.Get("global:OilsGood:All", () => GetOilsGoodList());
        }
        /// <summary>
        /// 获取所有油品类别
        /// </summary>
        /// <returns></returns>
        private List<OilsClassInfo> GetOilsClassList()
        {
            string strSql = "SELECT * FROM sys_oils_class";
            return _ServerDapperHelper.Instance.Get<OilsClassInfo>(strSql);
            
        }
        /// <summary>
        /// 获取所有油品
        /// </summary>
        /// <returns></returns>
        private List<OilInfo> GetOilsGoodList()
        {
            string strSql = "SELECT * FROM sys_oils_goods";
            return _ServerDapperHelper.Instance.Get<OilInfo>(strSql);
        }
        #endregion

    }

   
}
