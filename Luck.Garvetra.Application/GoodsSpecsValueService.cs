/*
 * Manages spec values for the current company: creating, updating and soft-deleting them, and
 * listing them by page or by spec. Every read goes through one cached list per company, loaded
 * from the repository on a cache miss. Every write runs through a repository and a single
 * unit-of-work commit, writes a log entry with the commit outcome, and clears the company's cache
 * only on success so the next read reloads. Results come back as ToResultJson, with status 1 or 0
 * and a message code.
 */
using Luck.Common.Extensions;
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System.Collections.Generic;
using System.Linq;
namespace Luck.Garvetra.Application
{
    public class GoodsSpecsValueService : ServiceBase
    {

        private readonly IGoodsSpecsValueRepository _GoodsSpecsValueRepository;
        private readonly IGoodsSpecsListRepository _GoodsSpecsListRepository;
        private readonly IGoodsSpecsDetailRepository _GoodsSpecsDetailRepository;
        /// <summary>
        /// All three repositories are built on the same unit of work's Context and ReadContext, so
        /// one Commit persists whatever any of them staged.
        /// </summary>
        public GoodsSpecsValueService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GoodsSpecsValueRepository = new GoodsSpecsValueRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _GoodsSpecsListRepository = new GoodsSpecsListRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _GoodsSpecsDetailRepository = new GoodsSpecsDetailRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }
        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(GoodsSpecsValueInputDto inputDto)
        {
            // Only non-deleted values under the same SpecsId are compared, with case-sensitive
            // string equality, so a soft-deleted value with the same text does not block creation.
            var times = GetAll(false).Where(m => m.SpecsValue.Equals(inputDto.SpecsValue) && m.SpecsId == inputDto.SpecsId).ToList();
            if (times != null && times.Count > 0)
            {
                return new ToResultJson(0, "220405");
            }
            var result = new ToResultJson();
            var t = new GoodsSpecsValue();
            t.InjectFrom(inputDto);
            // The Id is assigned here before Create and SetTenantId stamp the user and tenant, and
            // it is returned to the caller on success.
            t.Id = IdWorker.Current.nextId();
            t.Create(this._WorkContext.User);
            t.SetTenantId(this._WorkContext.User);
            _GoodsSpecsValueRepository.Create(t);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether or not the commit succeeded, and the commit outcome is
            // passed as its status byte.
            CreateLog(null, t, ActionsType.Add, I18n.T("规格设置值", "zh_CN"), "", (byte)result.status);
            if (result.status == 1)
            {
                // The cache is cleared only after a successful commit; on failure the cached list
                // stays as it was.
                RemoveCacheList();
                return new ToResultJson(1, "000000", "", t.Id);
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(GoodsSpecsValueInputDto inputDto)
        {
            // The record's own Id is excluded, so saving a value unchanged does not count as a
            // duplicate of itself.
            var times = GetAll(false).Where(m => m.SpecsValue.Equals(inputDto.SpecsValue) && m.SpecsId == inputDto.SpecsId && m.Id != inputDto.Id).ToList();
            if (times != null && times.Count > 0)
            {
                return new ToResultJson(0, "220405");
            }
            var result = new ToResultJson();
            // GetByID reads the cached non-deleted list, so updating a soft-deleted record returns
            // 250001 rather than reviving it.
            var t = GetByID(inputDto.Id);
            if (t == null)
            {
                return new ToResultJson(0, "250001");
            }
            // The snapshot is taken before InjectFrom overwrites matching properties, so the log
            // receives the before and after states.
            var oldData = t.DeepCopyByReflect();
            t.InjectFrom(inputDto);
            t.Modify(this._WorkContext.User);
            _GoodsSpecsValueRepository.Update(t);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldData, t, ActionsType.Edit, I18n.T("规格设置值", "zh_CN"), "", (byte)result.status);
            if (result.status == 1)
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
            // Spec list rows are read including deleted ones, so even a soft-deleted reference in
            // the current company blocks the delete; the detail check below follows the same rule
            // and returns the same code.
            var GoodsSpecsLists = _GoodsSpecsListRepository.GetAll(true).Where(m => m.CompID == _WorkContext.CompID && m.SpecsValueID == id).ToList();
            if (GoodsSpecsLists != null && GoodsSpecsLists.Count > 0)
            {
                return new ToResultJson(0, "220402");
            }
            var GoodsSpecsDetails = _GoodsSpecsDetailRepository.GetAll(true).Where(m => m.CompID == _WorkContext.CompID && m.SpecsValueID == id).ToList();
            if (GoodsSpecsDetails != null && GoodsSpecsDetails.Count > 0)
            {
                return new ToResultJson(0, "220402");
            }
            var result = new ToResultJson();
            var t = GetByID(id);
            if (t == null)
            {
                return new ToResultJson(0, "250001");
            }
            // The delete is soft: Remove marks the entity and the repository updates it, and later
            // reads drop it through the IsDelete filter in GetAll.
            t.Remove(this._WorkContext.User);
            _GoodsSpecsValueRepository.Update(t);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, t, ActionsType.Delete, I18n.T("规格设置值", "zh_CN"), "", (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="page">当前页面</param>
        /// <param name="rows">每页记录数</param>
        /// <param name="total">总记录数</param>
        /// <returns>商品规格值列表</returns>
        public List<GoodsSpecsValueOutputDto> GetByPaged(int page, int rows, out int total)
        {
            // Paging is 1-based over the non-deleted cached list in its cached order, and total
            // counts that whole list: page 2 with rows 10 skips 10 and takes the next 10.
            List<GoodsSpecsValue> list = GetAll();
            total = list.Count();
            return list.Skip((page - 1) * rows).Take(rows).ToList().Select(m => new GoodsSpecsValueOutputDto()
            {
                Id = m.Id
                    ,
                SpecsId = m.SpecsId
                    ,
                SpecsValue = m.SpecsValue
                    ,
                SpecsSort = m.SpecsSort
                    ,
                IsDelete = m.IsDelete
                    ,
                CompID = m.CompID

            }).ToList();
        }

        /// <summary>
        /// 根据规格编号获取所有商品规格值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<GoodsSpecsValueOutputDto> GetListByKey(string key)
        {
            // Values are matched on SpecsId equal to key and returned in ascending SpecsSort
            // order.
            return GetAll().Where(m =>
                        m.SpecsId.Equals(key)
                    ).OrderBy(m => m.SpecsSort).ToList().Select(m => new GoodsSpecsValueOutputDto()
                    {
                        Id = m.Id
                            ,
                        SpecsId = m.SpecsId
                            ,
                        SpecsValue = m.SpecsValue
                            ,
                        SpecsSort = m.SpecsSort
                            ,
                        IsDelete = m.IsDelete
                            ,
                        CompID = m.CompID
                    }).ToList();
        }

        /// <summary>
        /// 根据编号获取商品规格值
        /// </summary>
        /// <param name="id">商品规格值编号</param>
        /// <returns>商品规格值</returns>
        public GoodsSpecsValue GetByID(string id)
        {
            // Returns null when the id is absent or the record is soft-deleted.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }
        /// <summary>
        /// 获取所有的商品规格值
        /// </summary>
        /// <param name="includeDelete">是否包含已删除</param>
        /// <returns>商品规格值</returns>
        public List<GoodsSpecsValue> GetAll(bool includeDelete = false)
        {
            // With includeDelete true the cached list is returned as the cache supplies it;
            // otherwise only entries with IsDelete equal to 0 are returned.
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
        /// 清除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must match the one built in GetCacheList; for CompCode "ABC" it is
            // "abc:GoodsSpecsValue:All".
            LuckCache.CacheInstance.Remove(string.Format("{0}:GoodsSpecsValue:All", _WorkContext.CompCode.ToLower()));
        }
        /// <summary>
        /// 获取缓存的所有商品规格值
        /// </summary>
        /// <returns></returns>
        private List<GoodsSpecsValue> GetCacheList()
        {
            // On a cache miss the factory calls GetList, so the first read after RemoveCacheList
            // reloads from the repository.
            return LuckCache.CacheInstance.Get<List<GoodsSpecsValue>>(string.Format("{0}:GoodsSpecsValue:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }
        /// <summary>
        /// 获取所有的商品规格值
        /// </summary>
        /// <returns></returns>
        private List<GoodsSpecsValue> GetList()
        {
            // Rows are filtered by CompID even though the cache key is built from CompCode, so
            // both must identify the same company.
            return _GoodsSpecsValueRepository.Get(p => p.CompID == this._WorkContext.CompID, null, false);
        }
    }


}
