/*
 * Gives the current company a cached list of its return-visit items. The whole list, deleted rows
 * included, is loaded once per company under a key built from the lower-cased company code.
 * GetAllList filters that one cache entry, and RemoveCacheList drops it so the next read reloads
 * from the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Server.Application;

namespace Luck.Garvetra.Application
{
    public class ReturnVisitItemService : BusinessService
    {
        private readonly IReturnVisitItemRepository _IReturnVisitItemRepository;
        public ReturnVisitItemService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // The repository is given both the write and read contexts of this service's unit of
            // work.
            _IReturnVisitItemRepository = new ReturnVisitItemRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取全部可用列表
        /// </summary>
        /// <returns></returns>
        public List<ReturnVisitItem> GetAllList(bool includeDelete = false)
        {
            if (includeDelete)
                return GetCacheList();
            // IsDelete == 0 marks an active item; deleted rows are filtered out here.
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }



        #region 私有方法
        /// <summary>
        /// 删除本地缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // This key must match GetCacheList exactly; company code "ABC" gives
            // "abc:ReturnVisitItem:All".
            string key = string.Format("{0}:ReturnVisitItem:All", _WorkContext.CompCode.ToLower());
            LuckCache.CacheInstance.Remove(key);
        }

        /// <summary>
        /// 获取当前租户配置列表缓存
        /// </summary>
        /// <returns></returns>
        private List<ReturnVisitItem> GetCacheList()
        {
            string key = string.Format("{0}:ReturnVisitItem:All", _WorkContext.CompCode.ToLower());
            // The lambda supplies the company's full item list, deleted rows included, which lets
            // GetAllList serve both modes from one entry.
            return LuckCache.CacheInstance.Get(key, () => _IReturnVisitItemRepository.Get(p => p.CompID == _WorkContext.CompID));
        }


        #endregion
    }
}
