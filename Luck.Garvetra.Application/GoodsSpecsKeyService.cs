/*
 * Manages the current company's specification keys: it creates, renames, soft-deletes and lists
 * them. Reads go through GetAll, which serves a per-company cached list of every key row that
 * GetList loads. Each write stages its repository changes, commits them once through the shared
 * unit of work and logs the outcome. On success it drops that cache, so the next read reloads from
 * the database. A rename also rewrites the key name stored in the JSON text of goods specification
 * rows and goods rows, found with raw SQL on the read connection, within the same commit.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 规格设置键
    /// </summary>
    public class GoodsSpecsKeyService : ServiceBase
    {
        /// <summary>
        /// 规格设置键
        /// </summary>
        private readonly IGoodsSpecsKeyRepository _GoodsSpecsKeyRepository;
        private readonly IGoodsSpecsListRepository _GoodsSpecsListRepository;
        private readonly IGoodsSpecsDetailRepository _GoodsSpecsDetailRepository;
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsSpecsValueRepository _GoodsSpecsValueRepository;

        private GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// All repositories share the unit of work's write and read contexts, so changes staged on
        /// any of them are saved together by one Commit call.
        /// </summary>
        public GoodsSpecsKeyService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GoodsSpecsKeyRepository = new GoodsSpecsKeyRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsListRepository = new GoodsSpecsListRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsDetailRepository = new GoodsSpecsDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsValueRepository = new GoodsSpecsValueRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            //通过上下文获取读写库数据库类型和链接
            this._GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <returns></returns>
        public ToResultJson Create(GoodsSpecsKeyInputDto inputDto)
        {
            // Names must be unique among the company's non-deleted keys; a soft-deleted key does
            // not block reuse of its name.
            if (_GoodsSpecsKeyRepository.Contains(m => m.SpecsName == inputDto.SpecsName && m.CompID == _WorkContext.CompID && m.IsDelete == 0))
            {
                return new ToResultJson(0, "220404");
            }

            ToResultJson result = new ToResultJson();
            GoodsSpecsKey model = new GoodsSpecsKey();
            model.InjectFrom(inputDto);
            model.Id = IdWorker.Current.nextId();
            model.Create(_WorkContext.User);
            model.SetTenantId(_WorkContext.User);
            _GoodsSpecsKeyRepository.Create(model);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log entry is written whether or not the commit succeeded, and it carries the
            // status byte, 1 or 0.
            CreateLog(null, model, ActionsType.Add, I18n.T("规格设置键"), "", (byte)result.status);
            if (result.status == 1)
            {
                // The cache is cleared only after a successful commit, which keeps it matching the
                // database; a failed commit leaves the old cached list in place.
                RemoveCacheList();
                // On success the new key's generated Id is returned to the caller.
                return new ToResultJson(1,"000000","",model.Id);
            }

            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public ToResultJson Update(GoodsSpecsKeyInputDto inputDto)
        {
            // This is the same uniqueness rule as Create, but it excludes the key being edited, so
            // saving a key under its current name is allowed.
            if (_GoodsSpecsKeyRepository.Contains(m => m.SpecsName == inputDto.SpecsName && m.Id != inputDto.Id && m.CompID == _WorkContext.CompID && m.IsDelete == 0))
            {
                return new ToResultJson(0, "220404");
            }

            ToResultJson result = new ToResultJson();
            // GetByID searches the cached list of non-deleted keys, so an unknown or soft-deleted
            // id returns "250001".
            GoodsSpecsKey model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }

            List<GoodsSpecs> itemList = new List<GoodsSpecs>();
            List<GoodsInfo> goodslist = new List<GoodsInfo>();
            // The JSON rewrite below runs only when the name actually changes; otherwise both
            // lists stay empty and no goods rows are touched.
            if (!model.SpecsName.Equals(inputDto.SpecsName))
            {
                string escapedName = MySqlHelper.EscapeString(model.SpecsName);
                // The LIKE filter is a coarse substring match on the old name. The exact
                // replacement further down decides what text changes, but every matched row is
                // still passed to Update.
                itemList = _GarvetraDapperHelper.Instance.Get<GoodsSpecs>(string.Format("SELECT * FROM tbl_goods_specs WHERE SpecsDetail LIKE '%"+ escapedName + "%' AND CompID={0} AND IsDelete=0", _WorkContext.CompID));
                goodslist = _GarvetraDapperHelper.Instance.Get<GoodsInfo>(string.Format("SELECT * FROM tbl_goods WHERE SpecsList LIKE '%"+ escapedName + "%' AND CompID={0} AND IsDelete=0", _WorkContext.CompID));
            }

            // A copy is taken before InjectFrom overwrites the model, so the old name is still
            // available for the JSON replacement and as the before-image in the log.
            GoodsSpecsKey org = model.DeepCopyByReflect();
            model.InjectFrom(inputDto);
            model.Modify(_WorkContext.User);
            _GoodsSpecsKeyRepository.Update(model);

            if (itemList != null && itemList.Count > 0)
            {
                foreach(var item in itemList)
                {
                    // Only the whole JSON key-name field is replaced: renaming "Size" to
                    // "Dimension" leaves a key "Size2" and a value "Size" as they are.
                    item.SpecsDetail = item.SpecsDetail.Replace("\"SpecsKeyName\":" + JsonConvert.ToString(org.SpecsName), "\"SpecsKeyName\":" + JsonConvert.ToString(inputDto.SpecsName));

                    _GoodsSpecsRepository.Update(item);
                }
            }

            if (goodslist != null && goodslist.Count > 0)
            {
                foreach (var item in goodslist)
                {
                    // This is the same whole-field replacement, applied to the goods row's
                    // SpecsList text. JsonConvert.ToString quotes and escapes both names, so they
                    // match the way the names appear in serialized JSON.
                    item.SpecsList = item.SpecsList.Replace("\"SpecsKeyName\":" + JsonConvert.ToString(org.SpecsName), "\"SpecsKeyName\":" + JsonConvert.ToString(inputDto.SpecsName));

                    _GoodsInfoRepository.Update(item);
                }
            }

            // The renamed key and every rewritten specification and goods row are saved in this
            // single commit.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(org, model, ActionsType.Modify, I18n.T("规格设置键"),"",(byte)result.status);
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
            // A key still referenced by any specification list row or detail row of the company
            // cannot be deleted. These checks do not look at IsDelete on the referencing rows.
            if(_GoodsSpecsListRepository.Contains(m=>m.CompID == _WorkContext.CompID && m.SpecsKeyID == id))
            {
                return new ToResultJson(0, "220401");
            }

            if (_GoodsSpecsDetailRepository.Contains(m => m.CompID == _WorkContext.CompID && m.SpecsKeyID == id))
            {
                return new ToResultJson(0, "220401");
            }

            ToResultJson result = new ToResultJson();
            GoodsSpecsKey model = GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }
            // Deletion is soft: Remove marks the entity and Update saves it. The row stays in the
            // cached full list but drops out of GetAll.
            model.Remove(_WorkContext.User);
            _GoodsSpecsKeyRepository.Update(model);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Delete, I18n.T("规格设置键"),"", (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<GoodsSpecsKeyOutputDto> GetByPaged(int page, int rows, out int total,string name)
        {
            // Filtering, counting and paging all run in memory over the cached non-deleted keys,
            // ordered by SpecsSort.
            List<GoodsSpecsKey> list =  GetAll().OrderBy(m => m.SpecsSort).ToList();
            if (!string.IsNullOrEmpty(name))
            {
                // string.Contains is a case-sensitive ordinal substring match.
                list = list.Where(m => m.SpecsName.Contains(name)).ToList();
            }

            // total counts the keys after the name filter but before paging.
            total = list.Count();
            // Pages are 1-based: page 2 with rows 10 skips 10 keys and takes the next 10. Page 0
            // or lower gives a negative skip, which Skip treats as zero.
            List<GoodsSpecsKeyOutputDto> resultList = list.Skip((page - 1) * rows).Take(rows).ToList().Select(m => new GoodsSpecsKeyOutputDto
            {
                Id = m.Id,
                SpecsName = m.SpecsName,
                SpecsSort =m.SpecsSort,
                IsDelete = m.IsDelete,
                CompID = m.CompID
            }).ToList();

            if(resultList!=null && resultList.Count > 0)
            {
                foreach(var item in resultList)
                {
                    item.ValueList = new List<GoodsSpecsValue>();
                    // Each key on the page gets its non-deleted values through a separate
                    // repository query, one per key.
                    item.ValueList = _GoodsSpecsValueRepository.Get(m => m.SpecsId.Equals(item.Id) && m.IsDelete == 0, null, true); 
                }
            }

            return resultList;
        }

        /// <summary>
        /// 下拉框数据
        /// </summary>
        /// <returns></returns>
        public List<GoodsSpecsKeyOutputDto> GetSelData()
        {
            // Only Id and SpecsName are filled, ordered by SpecsSort, to populate a selection
            // list.
            return GetAll().Where(m=>m.IsDelete==0).OrderBy(m=>m.SpecsSort).ToList().Select(m => new GoodsSpecsKeyOutputDto
            {
                Id = m.Id,
                SpecsName = m.SpecsName,
                
            }).ToList();
        }


        public GoodsSpecsKey GetByID(string id)
        {
            // Returns null when the id is missing or belongs to a soft-deleted key.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// With includeDelete true it returns the cached list itself; with false it builds a new
        /// filtered list on each call.
        /// </summary>
        public List<GoodsSpecsKey> GetAll(bool includeDelete = false)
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

        public void RemoveCacheList()
        {
            // The cache key uses the lowercased company code. It must stay identical to the key in
            // GetCacheList, or the removal misses the cached entry.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:GoodsSpecsKey:All");
        }

        private List<GoodsSpecsKey> GetCacheList()
        {
            // On a cache miss the factory calls GetList, so the first read for each company loads
            // from the database.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:GoodsSpecsKey:All", () =>
            {
                return GetList();
            });
        }

        private List<GoodsSpecsKey> GetList()
        {
            // Loads every key of the company, soft-deleted ones included; GetAll applies the
            // deleted filter afterwards.
            return _GoodsSpecsKeyRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
    }
}
