/*
 * Keeps each company's supplier list in a shared cache and serves create, update, soft-delete and
 * query operations over it. All reads go through GetAll, which loads every supplier row of the
 * company into the cache on a miss and then drops rows whose IsDelete is not 0, in memory. Each
 * write stages the change in the repository, commits the unit of work, writes an operation log
 * with status byte 1 on success or 0 on failure, and clears the cache entry after a successful
 * commit so the next read reloads. Paged and cached list queries also keep only current-shop and
 * main-shop rows when the company setting says goods are not shared between shops.
 */
using Luck.Common.Pay;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 供应商信息服务类
    /// </summary>
    public class SupplierInfoService : ServiceBase
    {
        /// <summary>
        /// Built over the unit of work's write and read contexts, so _UnitOfWork.Commit persists
        /// what this repository stages.
        /// </summary>
        private readonly ISupplierInfoRepository _SupplierInfoRepository;

        public SupplierInfoService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _SupplierInfoRepository = new SupplierInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 提供外部访问方法

        /// <summary>
        /// 添加供应商
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(SupplierDto inputDto)
        {
            SupplierInfo add = new SupplierInfo();

            // The id comes from IdWorker at creation time, so it is known before the commit and
            // can be logged either way.
            add.Id = IdWorker.Current.nextId();
            add.ShopID = _WorkContext.ShopID;
            add.Telephone = inputDto.Telephone;
            add.Name = inputDto.Name;
            add.Remark = inputDto.Remark;
            add.Link = inputDto.Link;
            add.Address = inputDto.Address;
            add.Create(_WorkContext.User);
            add.SetTenantId(_WorkContext.User);

            _SupplierInfoRepository.Create(add);
            var result = _UnitOfWork.Commit();
            // The log is written whether or not the commit succeeded, with no previous model, and
            // its status byte records the outcome.
            CreateLog(null, add, ActionsType.ADD, I18n.T("供应商管理"), "", (byte)(result == true ? NumberConst.One : NumberConst.Zero));
            if (result)
            {
                // The cache is cleared only after a successful commit, so the next GetAll reloads
                // the list with the new supplier.
                RemoveCacheList();
                return new ToResultJson(NumberConst.One, MessageConst.AddSucceed_000000);
            }

            return new ToResultJson(NumberConst.Zero, MessageConst.AddFail_009902);
        }

        /// <summary>
        /// 修改供应商
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(SupplierDto inputDto)
        {
            // GetByID returns null for an unknown or deleted id, and that case returns a fail result.
            SupplierInfo entity = GetByID(inputDto.Id);
            if (entity == null)
            {
                return new ToResultJson(NumberConst.Zero, MessageConst.UpdateFail_009902);
            }
            // A copy is taken before the fields change so the log can record both the before and
            // the after state.
            SupplierInfo oldModel = entity.DeepCopyByReflect();
            entity.Telephone = inputDto.Telephone;
            entity.Name = inputDto.Name;
            entity.Remark = inputDto.Remark;
            entity.Link = inputDto.Link;
            entity.Address = inputDto.Address;
            entity.Modify(_WorkContext.User);
            _SupplierInfoRepository.Update(entity);
            var result = _UnitOfWork.Commit();
            if (result)
            {
                RemoveCacheList();
            }
            // The log runs after the commit for success and failure alike, with status 1 or 0.
            CreateLog(oldModel, entity, ActionsType.MODIFY, I18n.T("供应商管理"), "", (byte)(result == true ? NumberConst.One : NumberConst.Zero));
            if (result)
            {
                RemoveCacheList();
                return new ToResultJson(NumberConst.One, MessageConst.UpdateSucceed_000000);
            }
            return new ToResultJson(NumberConst.Zero, MessageConst.UpdateFail_009902);
        }

        /// <summary>
        /// 删除供应商
        /// </summary>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson mToResultJson = new ToResultJson();
            // An unknown or already deleted id returns status 0 without committing or logging.
            var entity = GetByID(id);
            if (entity == null)
            {
                mToResultJson.status = 0;
                return mToResultJson;
            }
            // The entity is saved with Update, not deleted from the repository, so the row stays
            // in the company's full list that GetList loads.
            entity.Remove(_WorkContext.User);
            _SupplierInfoRepository.Update(entity);
            // Status is 1 when the commit succeeds and 0 otherwise; it is reused as the log status
            // byte below.
            mToResultJson.status = _UnitOfWork.Commit() == true ? 1 : 0;
            if (mToResultJson.status == 1)
            {
                RemoveCacheList();
            }
            CreateLog(null, entity, ActionsType.DELETE, I18n.T("供应商管理"), "", (byte)mToResultJson.status);
            return mToResultJson;
        }


        /// <summary>
        /// 分页获取供应商信息
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <param name="supplierName"></param>
        /// <returns></returns>
        public List<SupplierDto> GetByPaged(int page, int rows, out int total, string key = "", string supplierName="")
        {
            // Filtering runs in memory over the cached non-deleted list, not in the database.
            var query = GetAll();
            if (!string.IsNullOrWhiteSpace(key))
            {
                // Link and Telephone must equal key exactly, while Name and Address match by
                // substring and skip nulls. When key is given, supplierName is ignored.
                query = query.Where(x => x.Link == key
                || x.Telephone == key
                || (x.Name != null && x.Name.Contains(key))
                || (x.Address != null && x.Address.Contains(key))).ToList();

            }
            else if (!string.IsNullOrWhiteSpace(supplierName))
            {
                query = query.Where(x => x.Name != null && x.Name.Contains(supplierName)).ToList();
            }
            // When the company setting says goods are not shared and the user is in a branch shop,
            // only rows of that shop and of the main shop remain.
            var entity = new SysArgumentService(_WorkContext).GetCacheByCompID();
            if(entity!=null && entity.GoodsIsSharedBetweenShop == (int)EnumLuckYesOrNo.No && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                query = query.Where(p => p.ShopID == _WorkContext.ShopID 
                || p.ShopID == _WorkContext.MShopID).ToList();
            }

            // Total is counted after every filter but before paging, so it gives the full match
            // count.
            total = query.Count();

            // Page is 1-based: page 3 with rows 20 skips 40 items and takes up to 20. A page past
            // the end gives an empty list.
            return query.Skip((page - 1) * rows).Take(rows).Select(p => new SupplierDto
            {
                Address = p.Address,
                Id = p.Id,
                Link = p.Link,
                Name = p.Name,
                Remark=p.Remark,
                ShopID=p.ShopID,
                Telephone=p.Telephone,
                CreateTime=p.CreateTime
            }).ToList();
        }

        /// <summary>
        /// 判断供应商是否存在
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ExistSupplier(string id)
        {
            // Only non-deleted suppliers count, so a soft-deleted id gives false.
            return GetAll().Any(x => x.Id == id);
        }

        /// <summary>
        /// 获取整个店供应商列表
        /// </summary>
        /// <returns></returns>
        public List<SupplierInfo> GetListByShop()
        {
            // Keeps only the current shop's rows and ignores the main shop and the sharing
            // setting.
            return GetAll().Where(m => m.ShopID == _WorkContext.ShopID).ToList();
        }

        /// <summary>
        /// 获取绑定供应商下选择
        /// </summary>
        /// <returns></returns>
        public List<SupplierInfoSelDto> GetBindSelSupplierList()
        {
            var list = GetAll();
            if (list == null || !list.Any())
            {
                return new List<SupplierInfoSelDto>();
            }
            return list.Select(p => new SupplierInfoSelDto
            {
                Id = p.Id,
                Name = p.Name
            }).ToList();
        }

        /// <summary>
        /// 获取供应商缓存列表
        /// </summary>
        /// <returns></returns>
        public List<SupplierInfo> GetSupplierInfoList()
        {
            // Same rows as GetAll(), then narrowed by the same shop rule that GetByPaged applies.
            var list = GetCacheList().Where(p => p.IsDelete == 0).ToList();
            if (list == null || !list.Any())
            {
                return new List<SupplierInfo>();
            }
            var entity = new SysArgumentService(_WorkContext).GetCacheByCompID();
            if(entity!=null && entity.GoodsIsSharedBetweenShop == (int)EnumLuckYesOrNo.No && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                list = list.Where(p => p.ShopID == _WorkContext.ShopID || p.ShopID == _WorkContext.MShopID).ToList();
            }
            return list;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Returns null when no non-deleted supplier has this id.
        /// </summary>
        public SupplierInfo GetByID(string id)
        {
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 获取所有表数据(未标记删除)
        /// </summary>
        /// <param name="includeDelete">是否包含删除数据 true：包含已标记删除数据  false:不包括已标记删除数据</param>
        /// <returns></returns>
        public List<SupplierInfo> GetAll(bool includeDelete = false)
        {
            // With includeDelete set, the cached list is returned without filtering.
            if (includeDelete)
            {
                return GetCacheList();
            }
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must match the one built in GetCacheList, or clearing would leave stale data
            // in the cache.
            LuckCache.CacheInstance.Remove(string.Format("{0}:SupplierInfo:All", _WorkContext.CompCode.ToLower()));
        }

        #endregion
        #region 私有方法

        private List<SupplierInfo> GetCacheList()
        {
            // The loader runs only on a cache miss. The key uses the lower-cased company code, so
            // one entry serves every shop of the company.
            return LuckCache.CacheInstance.Get(string.Format("{0}:SupplierInfo:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetList();
            });
        }

        private List<SupplierInfo> GetList()
        {
            // Loads every row of the company, deleted ones included, so one cache entry serves
            // both modes of GetAll.
            return _SupplierInfoRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
