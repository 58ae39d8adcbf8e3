/*
 * Keeps a company's combo records (create, update, soft delete and paged listing), with every read
 * going through one cached list. GetAll reads that list from LuckCache under a key built from the
 * lowercased company code, with GetList as the loader, which returns all of the company's records
 * including deleted ones. Each write runs in the same order: check the input against the cached
 * list, change the entity, commit the shared unit of work, write a log entry with the commit
 * result, and remove the cache key only when the commit succeeds. The next read then rebuilds the
 * list from the repository.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 套餐服务
    /// </summary>
    public class VenueComboService : ServiceBase
    {
        private readonly IVenueComboRepository _VenueComboRepository;
        private readonly IVenueRegionRepository _IVenueRegionRepository;
        private readonly IVenueInfoRepository _IVenueInfoRepository;
        private readonly IOrderVenueDetailRepository _OrderVenueDetailRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public VenueComboService(ChainWorkContext _WorkContext) 
            : base(_WorkContext)
        {
            // Each repository gets both the write and the read context of the same unit of work,
            // so one _UnitOfWork.Commit persists changes made through any of them.
            _VenueComboRepository = new VenueComboRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IVenueRegionRepository = new VenueRegionRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IVenueInfoRepository = new VenueInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderVenueDetailRepository = new OrderVenueDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(VenueComboInputDto inputDto)
        {
            var jsonResult = new ToResultJson();
            // Uniqueness is checked against the whole company's non-deleted cached list, not only
            // this shop, and uses exact string equality, so names differing only in case are both
            // accepted.
            if (GetAll().Any(m => m.ActName == inputDto.ActName))
            {
                return new ToResultJson(0, "009902", "套餐名称已存在");
            }
            var model = new VenueCombo();
            model.InjectFrom(inputDto);
            // Id and ShopID are set after InjectFrom, so any values copied from inputDto for these
            // properties are overwritten.
            model.Id = IdWorker.Current.nextId(false, 0L);
            model.ShopID = this._WorkContext.ShopID;
            model.Create(this._WorkContext.User);
            this._VenueComboRepository.Create(model);
            // Status is 1 only if the commit succeeds; the log below is written in both cases,
            // carrying that status as a byte.
            jsonResult.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Create, I18n.T("套餐", "zh_CN"), "新增套餐", Convert.ToByte(jsonResult.status));
            if (jsonResult.status == 1)
            {
                // The cache is cleared only after a successful commit, so the next GetAll reloads
                // the list and includes the new record.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(VenueComboInputDto inputDto)
        {
            var jsonResult = new ToResultJson();
            var model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "140001");
            }
            // The record's own Id is excluded, so saving a combo under its current name passes
            // this check.
            if (GetAll().Any(m => m.ActName == inputDto.ActName && m.Id!= inputDto.Id))
            {
                return new ToResultJson(0, "009902", "套餐名称已存在");
            }
            // The snapshot is taken before InjectFrom overwrites the fields, so the log receives
            // both the old and the new values.
            var oldModel = model.DeepCopyByReflect();
            model.InjectFrom(inputDto);
            model.Modify(this._WorkContext.User);
            this._VenueComboRepository.Update(model);
            jsonResult.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldModel, model, ActionsType.Write, I18n.T("套餐", "zh_CN"), "修改套餐", Convert.ToByte(jsonResult.status));
            if (jsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            var jsonResult = new ToResultJson();
            var model = GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "140001");
            }
            // Loads this company's order venue details whose EndTime is 0, which the loop below
            // uses as the starting points for the usage check.
            var venueDetailList = this._OrderVenueDetailRepository.Get(x => x.CompID == this._WorkContext.CompID && x.EndTime == 0, null, true);
            bool isExitVenueCombo = false;
            foreach (var vd in venueDetailList)
            {
                // Looks for any detail of this combo linked to the current detail through MainID,
                // OtherMainID or OrderVenueId. This runs one query per loaded detail and stops at
                // the first hit; with three details where the second matches, two queries run and
                // deletion is refused.
                bool isExit = this._OrderVenueDetailRepository.Contains(x => x.CompID == this._WorkContext.CompID && (x.MainID == vd.Id || x.OtherMainID == vd.Id || x.OrderVenueId == vd.Id) && x.ComboID == model.Id);
                if (isExit)
                {
                    isExitVenueCombo = true;
                    break;
                }
            }
            if (isExitVenueCombo)
            {
                return new ToResultJson(0, "009902",  "该套餐已开台，暂不支持删除");
            }
            // The entity is updated rather than deleted from the repository; GetAll hides it
            // afterwards only through its IsDelete == 0 filter.
            model.Remove(this._WorkContext.User);
            this._VenueComboRepository.Update(model);
            jsonResult.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Remove, I18n.T("套餐", "zh_CN"), "", Convert.ToByte(jsonResult.status));
            if (jsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

      
        /// <summary>
        /// 查询分页数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<VenueComboOutputDto> GetByPaged(int page, int rows, out int total)
        {
            // GetAll is already limited to the company; this narrows it to the current shop and
            // orders it newest first.
            var query = GetAll().Where(x => x.ShopID == this._WorkContext.ShopID)
                .OrderByDescending(m => m.CreateTime);

            total = query.Count();
            // Page numbers start at 1: page 2 with rows 10 skips 10 records and takes 10. Page 0
            // gives a negative skip, which in-memory LINQ treats as skipping none.
            var models = query.Skip((page - 1) * rows).Take(rows).ToList();
            var vcDtoList = new List<VenueComboOutputDto>();
            foreach (var m in models)
            {
                var bdm = new VenueComboOutputDto();
                bdm.Id = m.Id;
                bdm.ActName = m.ActName;
                bdm.ValidType = m.ValidType;
                bdm.ValidDays = m.ValidDays;
                bdm.ValidStartTime = m.ValidStartTime;
                bdm.ValidEndTime = m.ValidEndTime;
                bdm.RegionId = m.RegionId;
                bdm.Price = m.Price;
                bdm.MemPrice = m.MemPrice;
                bdm.UseTime = m.UseTime;
                bdm.RegionName = "";
                // Runs one region query and, below, one venue query for every combo on the page. A
                // record is matched when the combo's RegionId contains its Id.
                var regionList = this._IVenueRegionRepository.Get(x => m.RegionId.Contains(x.Id) && x.CompID == this._WorkContext.CompID, null, true);
                if (regionList != null && regionList.Count > 0) 
                {
                    var list = new List<string>();
                    foreach (var item in regionList)
                    {
                        list.Add(item.RegionName);
                    }
                    // Names are joined with a full-width comma; RegionName stays an empty string
                    // when nothing matches.
                    bdm.RegionName = list.Join("，");
                }
                bdm.VenueIds = m.VenueIds;
                bdm.VenueNames = "";
                var vList = this._IVenueInfoRepository.Get(x => m.VenueIds.Contains(x.Id) && x.CompID == this._WorkContext.CompID, null, true);
                if (vList != null && vList.Count > 0)
                {
                    var list = new List<string>();
                    foreach (var item in vList)
                    {
                        list.Add(item.VenueName);
                    }
                    bdm.VenueNames = list.Join("，");
                }
                vcDtoList.Add(bdm);
            }
            return vcDtoList;
        }

        /// <summary>
        /// 通过id查找
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public VenueCombo GetByID(string id)
        {
            // Returns null both for unknown ids and for soft-deleted records, since GetAll
            // excludes deleted records by default.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 获取所有(缓存)
        /// </summary>
        /// <param name="includeDelete"></param>
        /// <returns></returns>
        public List<VenueCombo> GetAll(bool includeDelete = false)
        {
            // With includeDelete the cached list object itself is returned; otherwise a new
            // filtered list is built on each call.
            var cacheList = GetCacheList();
            if (includeDelete)
            {
                return cacheList;
            }
            return cacheList.Where(p => p.IsDelete == 0).ToList();
        }

        /// <summary>
        /// 移除缓存KEY
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must match the format in GetCacheList exactly, or the stale list would
            // survive the write.
            LuckCache.CacheInstance.Remove(string.Format("{0}:VenueCombo:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 获得缓存列表
        /// </summary>
        /// <returns></returns>
        private List<VenueCombo> GetCacheList()
        {
            // One entry per company, for example company code "ABC" gives the key
            // "abc:VenueCombo:All".
            var cacheKey = string.Format("{0}:VenueCombo:All", _WorkContext.CompCode.ToLower());
            return LuckCache.CacheInstance.Get<List<VenueCombo>>(cacheKey, () => { return GetList(); });
        }

        /// <summary>
        /// 获得模型列表
        /// </summary>
        /// <returns></returns>
        private List<VenueCombo> GetList()
        {
            var _repository = this._VenueComboRepository;
            // Deleted records are included here; deleted records are filtered out afterwards in
            // GetAll.
            return _repository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
    }
}
