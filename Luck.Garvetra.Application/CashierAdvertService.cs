/*
 * Keeps the cashier-side adverts of the current company. Create, update, state change and removal
 * all go through the repository and a unit-of-work commit, then write an operation log, and on
 * success drop the company's cached list. Every read goes through that cached list, which is built
 * from the repository rows whose CompID matches the work context, and deleted rows are left out
 * unless asked for. Results are ToResultJson objects: status 1 with code 000000 on success, or
 * status 0 with 110301 for a clashing sort number and 009902 for a missing entity or a failed
 * commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Common.Core;
using Omu.ValueInjecter;
using Luck.Common.Extensions;
using Luck.Server.Domain;


namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 收银端广告
    /// </summary>
    public class CashierAdvertService : ServiceBase
    {
        private readonly ICashierAdvertRepository _CashierAdvertRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public CashierAdvertService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The repository gets both the write and read contexts of the same unit of work that
            // this service later commits.
            this._CashierAdvertRepository = new CashierAdvertRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        #region 新增
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(CashierAdvertInputDto inputDto)
        {
            // Sort numbers must be unique among non-deleted adverts, and 0 means the caller gave
            // none.
            List<CashierAdvert> list = this.GetAll();
            if (inputDto.Sort == 0)
            {
                if (list.Any())
                {
                    // With existing sorts 1, 3 and 5, a new advert with Sort 0 gets 6; with no
                    // adverts at all it gets 1.
                    inputDto.Sort = list.Max(p => p.Sort) + 1;
                }
                else
                {
                    inputDto.Sort = 1;
                }
            }
            else
            {
                if (list.Any(p => p.Sort == inputDto.Sort))
                {
                    // A given sort already in use, for example 3, rejects the create before
                    // anything is written.
                    return new ToResultJson(0, "110301");
                }
            }
            var result = new ToResultJson();
            var entity = new CashierAdvert();
            entity.InjectFrom(inputDto);
            // The id is set after InjectFrom, so any id copied from the input is replaced by a
            // newly generated one.
            entity.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
            entity.Create(this._WorkContext.User);
            entity.SetTenantId(this._WorkContext.User);

            _CashierAdvertRepository.Create(entity);
            // The log below is written whether or not the commit worked, and it carries the status
            // as a byte.
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            //添加操作日志
            CreateLog(null, entity, ActionsType.Add, I18n.T("收银端广告"), "", (byte)result.status);
            // The cache is cleared only after a successful commit; after a failure the cached list
            // is left as it was.
            if (result.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion


        #region 更新
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(CashierAdvertInputDto inputDto)
        {
            var list = this.GetAll();
            if (inputDto.Sort != 0)
            {
                // The advert's own id is excluded, so saving sort 3 on the advert that already has
                // 3 passes.
                if (list.Any(p => p.Sort == inputDto.Sort && p.Id != inputDto.Id))
                {
                    return new ToResultJson(0, "110301");
                }
            }
            var result = new ToResultJson();
            // Only non-deleted adverts are found, so a deleted or unknown id returns 009902.
            var entity = GetByID(inputDto.Id);
            if (entity == null)
            {
                return new ToResultJson(0, "009902");
            }
            // The copy is taken before the input is injected, so the log gets both the before and
            // the after state.
            var oldEntity = entity.DeepCopyByReflect();
            if (inputDto.Sort == 0)
            {
                // Sort 0 means keep the current number; it is copied into the input before
                // injection so InjectFrom does not write 0.
                inputDto.Sort = entity.Sort;
            }
            entity.InjectFrom(inputDto);
            entity.Modify(this._WorkContext.User);

            _CashierAdvertRepository.Update(entity);
            result.status = this._UnitOfWork.Commit() ? 1 : 0;

            //添加操作日志
            CreateLog(oldEntity, entity, ActionsType.Update, I18n.T("收银端广告"), "", (byte)result.status);
            if (result.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion

        #region 更新状态

        /// <summary>
        /// Follows the same flow as Update, but copies the fields of CashierAdvertUpdateState and
        /// runs no sort check.
        /// </summary>
        public ToResultJson UpdateState(CashierAdvertUpdateState inputDto)
        {
            var result = new ToResultJson();
            var entity = GetByID(inputDto.Id);
            if (entity == null)
            {
                return new ToResultJson(0, "009902");
            }
            var oldEntity = entity.DeepCopyByReflect();
            entity.InjectFrom(inputDto);
            entity.Modify(this._WorkContext.User);

            _CashierAdvertRepository.Update(entity);
            result.status = this._UnitOfWork.Commit() ? 1 : 0;

            //添加操作日志
            CreateLog(oldEntity, entity, ActionsType.Update, I18n.T("收银端广告"), "", (byte)result.status);
            if (result.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion


        #region 删除
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            var result = new ToResultJson();
            var entity = GetByID(id);
            if (entity == null)
            {
                return new ToResultJson(0, "009902");
            }

            // The entity is passed to Remove and then saved with Update, not deleted from the
            // repository; GetAll without includeDelete only returns rows whose IsDelete is 0.
            entity.Remove(this._WorkContext.User);

            _CashierAdvertRepository.Update(entity);
            result.status = this._UnitOfWork.Commit() ? 1 : 0;

            //添加操作日志
            CreateLog(null, entity, ActionsType.Delete, I18n.T("收银端广告"), "", (byte)result.status);
            if (result.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion


        #region 获取
        /// <summary>
        /// 根据ID获取实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CashierAdvert GetByID(string id)
        {
            // Searches the cached non-deleted list one by one and returns null when no id matches.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 获取所有
        /// </summary>
        /// <param name="includeDelete"></param>
        /// <returns></returns>
        public List<CashierAdvert> GetAll(bool includeDelete = false)
        {
            // With includeDelete true the cached list itself is returned, deleted rows included;
            // otherwise a new filtered list is built.
            if (includeDelete)
            {
                return this.GetCacheList();
            }
            else
            {
                return this.GetCacheList().Where(p => p.IsDelete == 0).ToList();
            }
        }

        /// <summary>
        /// 删除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must match the one built in GetCacheList: the lower-cased company code
            // followed by CashierAdvert:All.
            LuckCache.CacheInstance.Remove($"{this._WorkContext.CompCode.ToLower()}:CashierAdvert:All");
        }

        /// <summary>
        /// The page number starts at 1, so page 2 with rows 10 skips 10 and takes the next 10;
        /// total counts all non-deleted adverts, not just the page.
        /// </summary>
        public List<CashierAdvert> GetByPaged(int page, int rows, out int total)
        {
            var list = GetAll();
            total = list.Count;
            return list.Skip((page - 1) * rows).Take(rows).ToList();
        }
        #endregion

        #region 私有方法

        private List<CashierAdvert> GetCacheList()
        {
            // Reads the cache under a per-company key and passes GetList as the loader that turns
            // the query into a list.
            return LuckCache.CacheInstance.Get($"{this._WorkContext.CompCode.ToLower()}:CashierAdvert:All", () =>
            {
                return this.GetList().ToList();
            });
        }

        private IQueryable<CashierAdvert> GetList()
        {
            // Limits the rows to the work context's CompID, which scopes every read in this
            // service to one company.
            return this._CashierAdvertRepository.GetAll().Where(p => p.CompID == this._WorkContext.CompID);
        }

        #endregion
    }
}
