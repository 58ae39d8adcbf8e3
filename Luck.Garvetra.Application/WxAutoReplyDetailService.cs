/*
 * Serves a company's WeChat auto-reply detail records from a cache keyed by the lower-cased
 * company code. GetAll and FindWxAutoReplyInfoByID read the cached list, which is loaded from the
 * repository on a miss, and RemoveCacheList drops it so the next read reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.IRepository;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain;
using Luck.Common.Core; 
namespace Luck.Garvetra.Application
{
    public class WxAutoReplyDetailService : ServiceBase
    {
        public WxAutoReplyDetailService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The repository receives both the write context and the read context of the unit of
            // work.
            _WxAutoReplyDetailRepository = new WxAutoReplyDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        readonly IWxAutoReplyDetailRepository _WxAutoReplyDetailRepository;
        public WxAutoReplyDetail FindWxAutoReplyInfoByID(string id)
        {
            // Scans the cached list and returns null when no record has the given ID.
            return this.GetAll().FirstOrDefault(p => p.Id == id);
        }

        public List<WxAutoReplyDetail> GetAll()
        {
            return GetCacheList();
        }
        public void RemoveCacheList()
        {
            // This key must match the one built in GetCacheList, or the removal does nothing.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxAutoReplyDetail:All", _WorkContext.CompCode.ToLower()));
        }
        private List<WxAutoReplyDetail> GetCacheList()
        {
            return LuckCache.CacheInstance.Get(string.Format("{0}:WxAutoReplyDetail:All", _WorkContext.CompCode.ToLower()), () =>
            {
                // Loads only this company's records, and the factory runs only when the key is
                // absent from the cache.
                return _WxAutoReplyDetailRepository.Get(p => p.CompID == _WorkContext.CompID).ToList();
            });
        }

    }
}
