/*
 * Manages venue regions for the current shop. All reads go through one cached list per company,
 * loaded from the repository by CompID, then filtered in memory by ShopID and IsDelete. Saving
 * creates a region when Id is blank and updates it otherwise, after a duplicate-name check.
 * Deletion is soft and is refused while any non-deleted venue still references the region. Each
 * write commits the unit of work, writes an operation log and removes the cache entry, so the next
 * read reloads the list from the repository.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Server.Application;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.Venue;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 场馆区域管理
    /// </summary>
    public class VenueRegionService : ServiceBase
    {
        /// <summary>
        /// Create and Update on this repository take effect only when _UnitOfWork.Commit() runs.
        /// </summary>
        private readonly Domain.IVenueRegionRepository _VenueRegionRepository;

        public VenueRegionService(ChainWorkContext _WorkContext)
           : base(_WorkContext)
        {
            // The repository is built on the unit of work's own Context and ReadContext, so Commit
            // persists the changes staged through it.
            _VenueRegionRepository = new Domain.Repository.VenueRegionRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取场馆区域列表
        /// </summary>
        public List<VenueRegionDto> GetVenueRegionList()
        {
            // The cached list covers the whole company, so this narrows it to the current shop's
            // non-deleted regions.
            var model = GetCacheList().Where(p => p.ShopID == _WorkContext.ShopID
                                  && p.IsDelete == 0);
            if (model != null)
            {
                // Only Id and RegionName are projected for the list.
                return model.Select(p => new VenueRegionDto()
                {
                    Id = p.Id,
                    RegionName = p.RegionName
                }).ToList();
            }
            return new List<VenueRegionDto>();
        }

        /// <summary>
        /// 场馆区域详情
        /// </summary>
        public VenueRegionDto GetVenueRegionInfo(string Id)
        {
            // The lookup is scoped to the current shop and skips soft-deleted rows. The method
            // returns null when nothing matches.
            var VenueRegionInfo = GetCacheList().Find(p => p.Id == Id && p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            VenueRegionDto model = null;
            if (VenueRegionInfo != null)
            {
                model = new VenueRegionDto();
                // InjectFrom copies same-named properties from the entity into the DTO.
                model.InjectFrom(VenueRegionInfo);
            }
            return model;
        }

        /// <summary>
        /// 场馆区域详情
        /// </summary>
        public VenueRegionDto GetById(string Id)
        {
            // The match is on Id alone, so this can return a soft-deleted region or one from
            // another shop of the same company.
            var VenueRegionInfo = GetCacheList().Find(p => p.Id == Id);
            VenueRegionDto model = null;
            if (VenueRegionInfo != null)
            {
                model = new VenueRegionDto();
                model.InjectFrom(VenueRegionInfo);
            }
            return model;
        }

        /// <summary>
        /// 保存场馆区域信息
        /// </summary>
        public ToResultJson SaveVenueRegionInfo(VenueRegionDto model)
        {
            ToResultJson json = new ToResultJson();

            // 校验区域名称是否存在
            bool RegionResult = IsExistRegionName(model);
            // A duplicate name stops both create and update with code 260101, before any data is
            // touched.
            if (RegionResult == true)
            {
                return new ToResultJson(0, "260101");
            }

            VenueRegion entity = new VenueRegion();
            // A blank or whitespace Id selects the create branch, and any other Id selects the
            // update branch.
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                entity.InjectFrom(model);
                // Id, CompID, ShopID and the audit fields are assigned here, overriding whatever
                // InjectFrom copied from the model.
                entity.Id = IdWorker.Current.nextId();
                entity.CompID = _WorkContext.CompID;
                entity.ShopID = _WorkContext.ShopID;
                entity.IsDelete = 0;
                entity.CreateUid = _WorkContext.User.UID;
                entity.CreateTime = DateTime.Now.ToLongValue();
                _VenueRegionRepository.Create(entity);
                // Status is 1 only when Commit returns true.
                json.status = _UnitOfWork.Commit() ? 1 : 0;
                if (json.status != 1)
                {
                    json.code = "009902";
                    json.msg = "添加失败！";
                }
                else
                {
                    json.code = "000000";
                    json.msg = "添加成功！";
                }
                #region 写入操作日志
                // The log is written whether the commit succeeded or failed, and the status is
                // passed as a byte.
                CreateLog(null, model, ActionsType.Add, I18n.T("添加场馆区域", "zh_CN"), "", (byte)json.status);
                #endregion
            }
            else
            {
                //修改
                entity = GetCacheList().Find(p => p.Id == model.Id && p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
                // An Id that is not found among this shop's live regions returns code 260102.
                if (entity == null)
                {
                    return new ToResultJson(0, "260102");
                }
                // The copy is taken before mutation, so the log receives both the before and after
                // values.
                var OldEntity = entity.DeepCopyByReflect<VenueRegion>();
                // Only RegionName and the modify audit fields change, and other DTO fields are
                // ignored on update.
                entity.RegionName = model.RegionName;
                entity.ModifyTime = DateTime.Now.ToLongValue();
                entity.ModifyUid = _WorkContext.User.UID;
                _VenueRegionRepository.Update(entity);
                json.status = _UnitOfWork.Commit() ? 1 : 0;
                if (json.status != 1)
                {
                    json.code = "009902";
                    json.msg = "修改失败！";
                }
                else
                {
                    json.code = "000000";
                    json.msg = "修改成功！";
                }
                #region 写入操作日志
                CreateLog(OldEntity, entity, ActionsType.Update, I18n.T("修改场馆区域", "zh_CN"), "", (byte)json.status);
                #endregion
            }
            // The cache entry is removed after either branch, regardless of the commit result.
            RemoveCacheList();
            return json;
        }

        /// <summary>
        /// 删除场馆区域信息
        /// </summary>
        public ToResultJson DelVenueRegionInfo(string Id)
        {
            ToResultJson json = new ToResultJson();


            VenueRegion info = GetCacheList().Find(p => p.Id == Id && p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            if (info == null || String.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "260102");
            }

            // 校验是否有场馆在用
            var VenueInfo = new VenueInfoService(_WorkContext).GetCacheList().Where(p => p.IsDelete == 0 && p.RegionID == info.Id);
            if (VenueInfo != null && VenueInfo.Any())
            {
                return new ToResultJson(0, "260103");
            }

            var OldEntity = info.DeepCopyByReflect<VenueRegion>();
            // The row is kept but flagged, which drops it out of every shop-scoped read here.
            info.IsDelete = 1;
            info.DeleteTime = DateTime.Now.ToLongValue();
            info.DeleteUid = _WorkContext.User.UID;
            _VenueRegionRepository.Update(info);
            json.status = _UnitOfWork.Commit() ? 1 : 0;
            if (json.status != 1)
            {
                json.code = "009902";
                json.msg = "删除失败！";
            }
            else
            {
                json.code = "000000";
                json.msg = "删除成功！";
                // Here, unlike in save, the cache entry is cleared only after a successful commit.
                RemoveCacheList();
            }
            #region 写入操作日志
            // The delete is logged as an Update because only the flag and the delete fields
            // changed.
            CreateLog(OldEntity, info, ActionsType.Update, I18n.T("删除场馆区域", "zh_CN"), "", (byte)json.status);
            #endregion
            return json;
        }

        /// <summary>
        /// 校验是否存在区域名称
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool IsExistRegionName(VenueRegionDto model)
        {
            // Names are compared with exact string equality among the shop's live regions. For
            // example, if region 5 is named "A", creating another "A" returns true, while editing
            // region 5 to "A" excludes itself and returns false.
            var modelList = GetCacheList().Where(p => p.ShopID == _WorkContext.ShopID
                                  && p.IsDelete == 0);
            if (modelList != null && modelList.Count() > 0)
            {
                if (string.IsNullOrWhiteSpace(model.Id))
                {
                    // 新增数据，查询是否存在相同的区域名称
                    var searchList = modelList.Where(p => p.RegionName == model.RegionName);
                    if (searchList.Count() > 0)
                    {
                        return true;
                    }
                }
                // 编辑数据，查询是否存在相同的区域名称，排除掉自己
                else
                {
                    var searchList = modelList.Where(p => p.RegionName == model.RegionName && p.Id != model.Id);
                    if (searchList.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region 缓存
        /// <summary>
        /// 获取缓存
        /// </summary>
        public List<VenueRegion> GetCacheList()
        {
            // The key is the lowercased CompCode plus ":VenueRegion:All", so "ABC" gives
            // "abc:VenueRegion:All". On a miss, GetList fills the entry, and every shop of the
            // company shares it.
            return LuckCache.CacheInstance.Get(this._WorkContext.CompCode.ToLower() + ":VenueRegion:All", () => GetList());
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // This key must stay identical to the one built in GetCacheList, or the stale list
            // survives.
            LuckCache.CacheInstance.Remove(this._WorkContext.CompCode.ToLower() + ":VenueRegion:All");
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        private List<VenueRegion> GetList()
        {
            // This loads every region of the company, including soft-deleted ones, and callers
            // apply the shop and delete filters.
            return _VenueRegionRepository.Get(p => p.CompID == _WorkContext.CompID, null);
        }
        #endregion
    }
}
