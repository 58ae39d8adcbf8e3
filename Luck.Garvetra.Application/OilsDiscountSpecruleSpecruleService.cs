/*
 * Manages a company's special oil discount rules. Create, Update and Delete check for duplicates
 * against the cached list of all the company's rules, commit through the shared unit of work and
 * write an audit log. On success they drop the cache entry so that the next read reloads it from
 * the repository. GetByID and GetByPaged both read through GetAll, which serves that cached list
 * under a key built from the lowercased company code. Paging filters by member level, and by shop
 * when the user is not at the main shop, then fills in level, shop and oil good names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using Luck.Server.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public class OilsDiscountSpecruleSpecruleService: ServiceBase
    {
        protected readonly IOilsDiscountSpecruleRepository _OilsDiscountSpecruleRepository;
        protected readonly IMemberLevelRepository _MemberLevelRepository;
        protected readonly IShopInfoRepository _ShopInfoRepository;

        public OilsDiscountSpecruleSpecruleService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The three repositories are built on the same write and read contexts of the unit of
            // work, and that unit of work's Commit is what the write methods later call.
            _OilsDiscountSpecruleRepository = new OilsDiscountSpecruleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelRepository = new MemberLevelRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ShopInfoRepository = new ShopInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 增删改

        /// <summary>
        /// 创建
        /// </summary>
        /// <returns></returns>
        public ToResultJson Create(OilsDiscountSpecruleInputDto inputDto)
        {
            ToResultJson tResultJson = new ToResultJson();
            // A rule counts as a duplicate when level, shop, oil good, consumption threshold and
            // threshold type all match. The check reads the cached list, so it only sees rules
            // that were present when the cache was last filled.
            var existList = GetAll().Where(m => m.LevelID == inputDto.LevelID && m.ShopID == inputDto.ShopID && m.OilGoodID == inputDto.OilGoodID && m.ConsumThreshold == inputDto.ConsumThreshold && m.ThresholdType == inputDto.ThresholdType).ToList();
            if (existList != null && existList.Count > 0)
            {
                return new ToResultJson(0, "009902", "同一门店，同一等级，同一油品，同一门槛只能设置一条特殊规则");
            }

            OilsDiscountSpecrule entity = new OilsDiscountSpecrule();
            entity.InjectFrom(inputDto);
            entity.Id = IdWorker.Current.nextId(false);
            entity.Create(_WorkContext.User);
            _OilsDiscountSpecruleRepository.Create(entity);

            // Status is 1 when the commit succeeds and 0 otherwise. The log below is written in
            // both cases and receives this status as a byte.
            tResultJson.status = _UnitOfWork.Commit() ? 1 : 0;

            CreateLog(null, entity, ActionsType.Add, I18n.T("油品特殊折扣"), "新增油品特殊折扣", (byte)tResultJson.status);

            if (tResultJson.status == 1)
            {
                // The cache is cleared only after a successful commit, so a failed commit leaves
                // the cached list as it was.
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public ToResultJson Update(OilsDiscountSpecruleInputDto inputDto)
        {
            ToResultJson tResultJson = new ToResultJson();
            // The entity comes from the cached list rather than a fresh repository read, and a
            // missing id yields code 140001.
            var entity = GetByID(inputDto.Id);
            if (entity == null)
            {
                return new ToResultJson(0, "140001");
            }

            // The rule's own Id is excluded, so saving it with unchanged key fields does not
            // collide with itself.
            var existList = GetAll().Where(m => m.LevelID == inputDto.LevelID && m.ShopID == inputDto.ShopID && m.OilGoodID == inputDto.OilGoodID && m.ConsumThreshold == inputDto.ConsumThreshold && m.Id != inputDto.Id && m.ThresholdType == inputDto.ThresholdType).ToList();
            if (existList != null && existList.Count > 0)
            {
                return new ToResultJson(0, "009902", "同一门店，同一等级，同一油品，同一门槛只能设置一条特殊规则");
            }

            // The snapshot is taken before InjectFrom overwrites the entity, so the log can record
            // both the old and the new values.
            var oldModel = entity.DeepCopyByReflect();
            // InjectFrom copies the DTO's properties onto the entity by matching property names
            // and types.
            entity.InjectFrom(inputDto);
            entity.Modify(_WorkContext.User);

            _OilsDiscountSpecruleRepository.Update(entity);
            tResultJson.status = _UnitOfWork.Commit() ? 1 : 0;

            CreateLog(oldModel, entity, ActionsType.Modify, I18n.T("油品特殊折扣"), "修改油品特殊折扣", (byte)tResultJson.status);
            if (tResultJson.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public ToResultJson Delete(string id)
        {
            ToResultJson tResultJson = new ToResultJson();
            var entity = GetByID(id);
            if (entity == null)
            {
                return new ToResultJson(0, "140001");
            }
            _OilsDiscountSpecruleRepository.Delete(entity);
            tResultJson.status = _UnitOfWork.Commit() ? 1 : 0;

            // For a delete, the log gets no old model; the removed entity is passed as the new
            // value, with an empty description.
            CreateLog(null, entity, ActionsType.Delete, I18n.T("油品特殊折扣"), "", (byte)tResultJson.status);
            if (tResultJson.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        #endregion

        #region GetByPage
        /// <summary>
        /// Paged 分页
        /// </summary>
        /// <returns></returns>
        public List<OilsDiscountSpecruleOutputDto> GetByPaged(int page, int rows, string levelId, out int total)
        {
            // The lookup lists are loaded once per call and searched for each row. If nothing
            // matches, the name is null because of the ?. operator. If two entries share an Id,
            // SingleOrDefault throws.
            var levelList = _MemberLevelRepository.Get(m => m.CompID == _WorkContext.CompID && m.IsDelete == 0, null, true);
            var shopList = _ShopInfoRepository.Get(m => m.CompID == _WorkContext.CompID && m.IsDelete == 0, null, true);
            var oilGoodList = new OilsService().GetOilGoodAll(false);

            List<OilsDiscountSpecrule> list = new List<OilsDiscountSpecrule>();
            // At the main shop (ShopID equals MShopID), the level's rules from every shop are
            // listed; any other shop sees only its own rules.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                list = GetAll().Where(m => m.LevelID == levelId).ToList();
            }
            else
            {
                list = GetAll().Where(m => m.LevelID == levelId && m.ShopID == _WorkContext.ShopID).ToList();
            }

            // Total counts every filtered rule before paging, so the caller can compute the page
            // count.
            total = list.Count();

          
            // Page is 1-based. For example, page 3 with rows 10 skips 20 rules and takes the next
            // 10.
            return list.Skip((page - 1) * rows).Take(rows).ToList().Select(m =>
            {
                return new OilsDiscountSpecruleOutputDto()
                {
                    Id = m.Id,
                    LevelID = m.LevelID,
                    LevelName = levelList.SingleOrDefault(x => x.Id == m.LevelID)?.LevelName,
                    ShopID = m.ShopID,
                    ShopName = shopList.SingleOrDefault(x => x.Id == m.ShopID)?.ShopName,
                    OilGoodID = m.OilGoodID,
                    OilGoodName = oilGoodList.SingleOrDefault(x => x.Id == m.OilGoodID)?.OilsName,
                    OilID = m.OilID,
                    ConsumType = m.ConsumType,
                    ConsumMoney = m.ConsumMoney,
                    Point = m.Point,
                    PointType = m.PointType,
                };
            }).ToList();
        }

    

        #endregion

        public OilsDiscountSpecrule GetByID(string id)
        {
            // This returns null when no cached rule has the id, and callers turn that into code
            // 140001.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        #region 缓存纬度
        /// <summary>
        /// 获取所有
        /// </summary>
        /// <returns></returns>
        public List<OilsDiscountSpecrule> GetAll()
        {
            return GetCacheList();
        }

        public void RemoveCacheList()
        {
            string comPCode = _WorkContext.CompCode;
            // Company code "ABC" gives the key "abc:OilsDiscountSpecrule:All". The key must match
            // the one in GetCacheList exactly, or the removal misses the cached list.
            string key = $"{comPCode.ToLower()}:OilsDiscountSpecrule:All";
            LuckCache.CacheInstance.Remove(key);
        }

        private List<OilsDiscountSpecrule> GetCacheList()
        {
            string comPCode = _WorkContext.CompCode;
            string key = $"{comPCode.ToLower()}:OilsDiscountSpecrule:All";
            // The factory passed to the cache calls GetList to build the list stored under this
            // key.
            return LuckCache.CacheInstance.Get(key, () =>
            {
                return GetList();
            });
        }

        private List<OilsDiscountSpecrule> GetList()
        {
            // This loads every rule of the current company, filtered only by CompID.
            return _OilsDiscountSpecruleRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
