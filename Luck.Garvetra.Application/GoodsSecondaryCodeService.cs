/*
 * Manages secondary codes attached to goods for the current company and keeps the company's list
 * in a per-company cache entry. Reads (GetAll, GetByID, GetListByGoodsId) go through GetCacheList,
 * whose loader GetList queries the repository filtered by CompID. Create and Delete change the
 * repository, commit the unit of work and write a log entry with the commit status. They drop the
 * cache entry only after a successful commit, so the next read reloads the list. IsHaveCode checks
 * a candidate code against goods codes, spec numbers, existing secondary codes and combo codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Omu.ValueInjecter;
using LuckCache = Luck.Garvetra.Core.LuckCache;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 商品副码.
    /// </summary>
    public class GoodsSecondaryCodeService : ServiceBase
    {
        private readonly IGoodsSecondaryCodeRepository _GoodsSecondaryCodeRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        private readonly IComboInfoRepository _ComboGoodsRepository;
        /// <summary>
        /// All four repositories are built on the same unit of work's write and read contexts, and
        /// that unit of work is what Create and Delete commit.
        /// </summary>
        public GoodsSecondaryCodeService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GoodsSecondaryCodeRepository = new GoodsSecondaryCodeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ComboGoodsRepository = new ComboInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        public ToResultJson Create(GoodsSecondaryCodeDto inputDto)
        {
            // A new code is rejected with 220403 if, within this company, it already matches a
            // cached secondary code, a goods code or a spec number. These goods and spec checks
            // have no IsDelete condition, unlike IsHaveCode.
            if (GetAll().Any(m => m.SecondaryCode == inputDto.SecondaryCode && m.CompID == _WorkContext.CompID))
            {
                return new ToResultJson(0, "220403");
            }
            if (_GoodsInfoRepository.GetAll().Any(m => m.CompID == _WorkContext.CompID && m.GoodsCode == inputDto.SecondaryCode))
            {
                return new ToResultJson(0, "220403");
            }
            if (_GoodsSpecsRepository.GetAll().Any(m => m.CompID == _WorkContext.CompID && m.SpecsNo == inputDto.SecondaryCode))
            {
                return new ToResultJson(0, "220403");
            }
            var result = new ToResultJson();
            var entity = new GoodsSecondaryCode();
            entity.InjectFrom(inputDto);
            // The Id is set after InjectFrom, so it overwrites any Id copied from the DTO.
            entity.Id = IdWorker.Current.nextId(); ;
            _GoodsSecondaryCodeRepository.Create(entity);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether or not the commit succeeded, and the status byte records
            // which.
            CreateLog(null, entity, ActionsType.Insert, I18n.T("副码"), "", (byte)result.status);
            if (result.status == 1)
            {
                // Clearing the cache only on success keeps the cached list in line with committed
                // data. Without it, GetAll would keep returning the list without the new code.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        public ToResultJson Delete(string id)
        {
            var result = new ToResultJson();

            // The lookup uses the cached list for this company, so an id belonging to another
            // company is reported as not found (250001).
            var entity = GetByID(id);
            if (entity == null)
            {
                return new ToResultJson(0, "250001"); ;
            }
            _GoodsSecondaryCodeRepository.Delete(entity);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, entity, ActionsType.Delete, I18n.T("副码"), "", (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        public List<GoodsSecondaryCode> GetListByGoodsId(string goodId)
        {
            var list = GetAll();
            // The filtering runs in memory over the cached company list. Id is compared with a
            // string in GetByID, so this descending order is string order, not numeric.
            return list.Where(m => m.GoodsId.Equals(goodId)).OrderByDescending(m => m.Id).ToList();
        }

        /// <summary>
        /// 判断编码是否已被使用商品商品编码，商品规格编码，套餐编码被使用
        /// </summary>
        /// <param name="code">编码</param>
        /// <param name="specId">商品货号ID，用于判定编码在其它商品货号ID是否已被使用</param>
        /// <returns></returns>
        public ToResultJson IsHaveCode(string code, string specId)
        {
            // Checks run in a fixed order and the first match returns: non-deleted goods code,
            // then non-deleted spec numbers other than specId, then secondary codes, then
            // non-deleted combo codes. Status 1 means the code is free.
            var goods = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsCode == code && p.IsDelete == 0);
            if (goods != null)
            {
                var goodsType = "";
                // IsGift values 1 and 2 pick the two gift labels for the message. Any other value,
                // including 0, is reported as ordinary goods.
                switch (goods.IsGift)
                {
                    case 1:
                        goodsType = "礼品";
                        break;
                    case 2:
                        goodsType = "赠品";
                        break;
                    default:
                        goodsType = "商品";
                        break;
                }
                return new ToResultJson(0, "220403", string.Format("该编号已经被【{0}】【{1}】的编号占用", goodsType, goods.GoodsName));
            }
            // Excluding specId lets the spec being edited keep its own number. An id that matches
            // no spec checks the code against all specs.
            if (_GoodsSpecsRepository.Contains(m => m.CompID == _WorkContext.CompID && m.IsDelete == 0 && m.SpecsNo == code && m.Id != specId))
            {
                return new ToResultJson(0, "220403", "编码在商品货号中已使用");
            }
            // This check queries the repository directly instead of the cache and has no IsDelete
            // condition.
            if (_GoodsSecondaryCodeRepository.Contains(m => m.CompID == _WorkContext.CompID && m.SecondaryCode == code))
            {
                return new ToResultJson(0, "220403", "副码已存在");
            }
            var combo = _ComboGoodsRepository.GetAll().FirstOrDefault(x => x.ComboCode == code && x.IsDelete == 0 && x.CompID == _WorkContext.CompID);
            if (combo != null)
            {
                return new ToResultJson(0, "220403", string.Format("该编号已经被【套餐】【{0}】的编号占用", combo.ComboName));
            }
            return new ToResultJson(1, "000000");
        }

        public GoodsSecondaryCode GetByID(string id)
        {
            var list = GetAll();
            return list.FirstOrDefault(p => p.Id == id);
        }

        public List<GoodsSecondaryCode> GetAll()
        {
            return GetCacheList();
        }

        public void RemoveCacheList()
        {
            // The key must match the one built in GetCacheList: the lowercased company code plus a
            // fixed suffix. For example, code "ABC" gives "abc:GoodsSecondaryCode:All".
            LuckCache.CacheInstance.Remove(string.Format("{0}:GoodsSecondaryCode:All", _WorkContext.CompCode.ToLower()));
        }
        private List<GoodsSecondaryCode> GetCacheList()
        {
            // GetList is supplied as the callback that produces the list for this key.
            return LuckCache.CacheInstance.Get(string.Format("{0}:GoodsSecondaryCode:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetList();
            });
        }

        private List<GoodsSecondaryCode> GetList()
        {
            // Returns every secondary code of the current company with no IsDelete filter; this is
            // the data the cache entry holds.
            return _GoodsSecondaryCodeRepository.Get(p => p.CompID == _WorkContext.CompID).ToList(); ;
        }
    }
}
