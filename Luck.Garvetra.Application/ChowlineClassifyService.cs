/*
 * Manages a shop's queue categories, each a named party-size range (PeopleMin to PeopleMax) with a
 * tag and a wait time. Add and Update first run Exists, which rejects a duplicate name or an
 * overlapping size range among the shop's non-deleted categories. They then write through the
 * repository, commit the unit of work and log the outcome, and only on success drop the shop's
 * cached list. Del marks a row deleted instead of removing it, and reads go through a cache entry
 * keyed by shop ID that is filled by a repository query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 就餐排队分类
    /// </summary>
    public class ChowlineClassifyService : BusinessService
    {

        /// <summary>
        /// 就餐排队分类仓储
        /// </summary>
        private readonly IChowlineClassifyRepository _IChowlineClassifyRepository;

        /// <param name="_WorkContext">工作服务</param>
        public ChowlineClassifyService(ChainWorkContext _WorkContext) :
            base(_WorkContext)
        {
            // The repository is built on the unit of work's write and read contexts, so Create and
            // Update here take effect only when _UnitOfWork.Commit runs.
            _IChowlineClassifyRepository = new ChowlineClassifyRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 设置是否存在
        /// </summary>
        public string Exists(ChowlineClassifyDto param)
        {
                // An empty result means the input passed; any other value is the message that Add
                // and Update pass back to the caller.
                string msg = string.Empty;
            //新增
            if (string.IsNullOrWhiteSpace(param.Id))
            {
                // Only non-deleted rows in the current shop count, so a soft-deleted category's
                // name can be reused.
                if (_IChowlineClassifyRepository.Contains(it => it.Name == param.Name && it.IsDelete == 0&& it.ShopId == _WorkContext.ShopID))
                {
                    msg = "名称已存在";
                }
                else if (_IChowlineClassifyRepository.Contains(it => ((it.PeopleMin <= param.PeopleMin && param.PeopleMin <= it.PeopleMax) || (it.PeopleMin <= param.PeopleMax && param.PeopleMax <= it.PeopleMax) || (param.PeopleMin <= it.PeopleMin && it.PeopleMax <= param.PeopleMax)) && it.ShopId == _WorkContext.ShopID && it.IsDelete == 0))
                {
                    // The range test above uses inclusive bounds and flags three cases: the new
                    // minimum falls inside an existing range, the new maximum does, or the new
                    // range encloses an existing one. For example, against an existing 1–4, a new
                    // 4–6 overlaps at 4 and a new 0–10 encloses it, while 5–6 passes.
                    msg = "人数范围重叠或已存在";
                }
            }
            //更新
            else
            {
                // On update the row's own Id is excluded, so saving a category with an unchanged
                // name or range does not collide with itself.
                if (_IChowlineClassifyRepository.Contains(it => it.Name == param.Name && it.IsDelete == 0 && it.ShopId == _WorkContext.ShopID && it.Id != param.Id))
                {
                    msg = "名称已存在";
                }
                else if (_IChowlineClassifyRepository.Contains(it => ((it.PeopleMin <= param.PeopleMin && param.PeopleMin <= it.PeopleMax) || (it.PeopleMin <= param.PeopleMax && param.PeopleMax <= it.PeopleMax) || (param.PeopleMin <= it.PeopleMin && it.PeopleMax <= param.PeopleMax)) && it.ShopId == _WorkContext.ShopID && it.Id != param.Id && it.IsDelete == 0))
                {
                    msg = "人数范围重叠或已存在";
                }
            }

            return msg;

        }

        /// <summary>
        /// 新增就餐排队分类
        /// </summary>
        public ToResultJson Add(ChowlineClassifyDto param)
        {
            // Validation runs before any write, so a rejected request leaves the unit of work
            // untouched.
            string searchKey = this.Exists(param);
            if (!string.IsNullOrWhiteSpace(searchKey))
            {
                return new ToResultJson(0, "000001", searchKey);
            }
            // The Id comes from IdWorker and the creation time is stored as a long value. IsDelete
            // is not set here, so it keeps the entity's initial value.
            ChowlineClassify entity = new ChowlineClassify()
            {
                CompID = _WorkContext.CompID,
                CreateTime = DateTime.Now.ToLongValue(),
                Id = IdWorker.Current.nextId(),
                Name = param.Name,
                ShopId = _WorkContext.ShopID,
                PeopleMax = param.PeopleMax,
                PeopleMin = param.PeopleMin,
                Tag = param.Tag,
                WaitTime = param.WaitTime,

            };
            _IChowlineClassifyRepository.Create(entity);
            var resultJson = new ToResultJson
            {
                status = _UnitOfWork.Commit() ? 1 : 0,
            };
            // The log entry is written whether or not the commit succeeded, with the status
            // recorded as a byte.
            CreateLog(entity, null, ActionsType.Add, "排队分类设置", "", (Byte)resultJson.status);
            if (resultJson.status == 1)
            {
                // The cache is cleared only after a successful commit, so the next GetAllList
                // reads the new row from the repository.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 修改就餐排队分类
        /// </summary>
        public ToResultJson Update(ChowlineClassifyDto param)
        {
            string searchKey = this.Exists(param);
            if (!string.IsNullOrWhiteSpace(searchKey))
            {
                return new ToResultJson(0, "000001", searchKey);
            }
            // The lookup is scoped by company and Id, not by shop, while Exists checked names and
            // ranges within the current shop only.
            var entity = _IChowlineClassifyRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == param.Id);
            if (entity == null)
            {
                return new ToResultJson(0, "000001", "排队分类不存在");
            }

            // Only the name, range, tag and wait time are copied; the shop, company and creation
            // time keep their stored values.
            entity.Name = param.Name;
            entity.PeopleMin = param.PeopleMin;
            entity.PeopleMax = param.PeopleMax;
            entity.Tag = param.Tag;
            entity.WaitTime = param.WaitTime;
            _IChowlineClassifyRepository.Update(entity);
            var resultJson = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
            CreateLog(null, entity, ActionsType.Update, "排队分类设置", "修改排队分类设置", (Byte)resultJson.status);
            if (resultJson.status == 1)
            {
                RemoveCacheList();
            }
            return resultJson;
        }

        /// <summary>
        /// 删除分类
        /// </summary>
        public ToResultJson Del(string id)
        {
            // A soft delete: setting IsDelete to 1 hides the row from Exists and from the cached
            // list, and the change is logged as an update.
            var entity = _IChowlineClassifyRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            ToResultJson resultJson = new ToResultJson();
            if (entity != null)
            {
                entity.IsDelete = 1;
                _IChowlineClassifyRepository.Update(entity);
                resultJson = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
                CreateLog(null, entity, ActionsType.Update, "排队分类设置", "删除排队分类设置", (Byte)resultJson.status);
                if (resultJson.status == 1)
                {
                    RemoveCacheList();
                }
            }
            else
            {
                resultJson = new ToResultJson(0, "000001", "排队分类不存在");
            }
            return resultJson;
        }

        /// <summary>
        /// 取出所有就餐排队分类
        /// </summary>
        public List<ChowlineClassify> GetAllList(bool includeDelete = false)
        {
            return GetCacheList();
        }


        /// <summary>
        /// 删除存放在缓存当中得列表
        /// </summary>
        public void RemoveCacheList()
        {
            // This key must match the one built in GetCacheList exactly, or the cached list would
            // not be dropped.
            LuckCache.CacheInstance.Remove(string.Format("{0}:ChowlineClassify:All", _WorkContext.ShopID));
        }

        /// <summary>
        /// 获得缓存列表
        /// </summary>
        private List<ChowlineClassify> GetCacheList()
        {
            // The lambda supplies the list when the cache has none; it filters by company, shop
            // and IsDelete == 0, so each cached list holds one shop's live categories.
            return LuckCache.CacheInstance.Get<List<ChowlineClassify>>(
            string.Format("{0}:ChowlineClassify:All", _WorkContext.ShopID), () =>
            _IChowlineClassifyRepository.Get(p => p.IsDelete == 0 && p.CompID == _WorkContext.CompID && p.ShopId == _WorkContext.ShopID));
        }
    }


}
