/*
 * Manages fuel discount settings, each tied to a member level of the current company. Create,
 * Update, Delete and the plate-number flag change each write through the repository, commit the
 * unit of work and log the result. They clear the company's cached list only when the commit
 * succeeds, and all lookups read that cached list. GetByPaged first backfills a default discount
 * row for each member level that has none. It then pages the discounts whose level is still active
 * and attaches each level's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 油品折扣设置管理
    /// </summary>
    public class OilsDiscountService : ServiceBase
    {
        /// <summary>
        ///     Dapper连接帮助类
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        protected readonly IOilsDiscountRepository _OilsDiscountRepository;
        protected readonly IMemberLevelRepository _MemberLevelRepository;

        public OilsDiscountService(ChainWorkContext _WorkContext)
           : base(_WorkContext)
        {
            // The Dapper helper uses the read connection string and serves only the raw
            // member-level query in GetByPaged.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _OilsDiscountRepository = new OilsDiscountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelRepository = new MemberLevelRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        ///     创建油品折扣设置
        /// </summary>
        /// <returns></returns>
        public ToResultJson Create(OilsDiscountInputDto inputDto)
        {
            var _JsonResult = new ToResultJson();

            var Entity = new OilsDiscount();
            Entity.InjectFrom(inputDto);
            // Id is assigned after InjectFrom, so any Id in the DTO is replaced with a generated
            // one.
            Entity.Id = IdWorker.Current.nextId();
            Entity.Create(_WorkContext.User);

            _OilsDiscountRepository.Create(Entity);
            _JsonResult.status = _UnitOfWork.Commit() ? 1 : 0;

            // The log entry is written whether or not the commit succeeded and carries the
            // resulting status.
            CreateLog(null, Entity, ActionsType.Add, I18n.T("油品折扣"), "新增油品折扣", (byte)_JsonResult.status);

            if (_JsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000"); //操作成功！
            }
            return new ToResultJson(0, "009902"); //保存失败！
        }

        /// <summary>
        ///     编辑油品折扣设置
        /// </summary>
        /// <returns></returns>
        public ToResultJson Update(OilsDiscountInputDto inputDto)
        {
            var _JsonResult = new ToResultJson();
            // The lookup searches the cached list for this company, so an id from another company
            // returns 140001.
            var Entity = GetByID(inputDto.Id);
            if (Entity == null)
            {
                return new ToResultJson(0, "140001"); //该设置项不存在
            }

            // The snapshot is taken before InjectFrom so the log can compare the old values with
            // the edited ones.
            OilsDiscount _OldEntity = Entity.DeepCopyByReflect();
            Entity.InjectFrom(inputDto);
            Entity.Modify(_WorkContext.User);
            _OilsDiscountRepository.Update(Entity);
            _JsonResult.status = _UnitOfWork.Commit() ? 1 : 0;

            CreateLog(_OldEntity, Entity, ActionsType.Edit, I18n.T("油品折扣"), "修改油品折扣", (byte)_JsonResult.status);

            if (_JsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000"); //操作成功！
            }
            return new ToResultJson(0, "009902"); //保存失败！
        }

        /// <summary>
        /// 删除油品折扣设置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            var _JsonResult = new ToResultJson();
            var Entity = GetByID(id);
            if (Entity == null)
            {
                return new ToResultJson(0, "140001"); //该设置项不存在
            }
            _OilsDiscountRepository.Delete(Entity);
            _JsonResult.status = _UnitOfWork.Commit() ? 1 : 0;

            // Delete logs the removed entity as the new value, with no old value.
            CreateLog(null, Entity, ActionsType.Delete, I18n.T("油品折扣"), "", (byte)_JsonResult.status);

            if (_JsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000"); //操作成功！
            }
            return new ToResultJson(0, "009902"); //保存失败！
        }



        public List<OilsDiscountOutputDto> GetByPaged(int page, int rows, out int total)
        {
            List<OilsDiscount> _OilsDiscounts = GetAll();

            // Selects the company's non-deleted levels whose Id does not yet appear as a LevelID
            // in the company's discount table.
            List<MemberLevel> _MemberLevels = _GarvetraDapperHelper.Instance.Get<MemberLevel>($"SELECT * FROM tbl_member_level WHERE Id NOT IN (SELECT LevelID FROM tbl_oils_discount WHERE CompID={_WorkContext.CompID} ) AND CompID={_WorkContext.CompID} AND IsDelete=0");

            bool _IsCreate = false;
            if (_MemberLevels != null && _MemberLevels.Count > 0)
            {
                foreach (var _MemberLevel in _MemberLevels)
                {
                    // Each level is checked again against the cached list before a row is created,
                    // so a level already present there gets no new row.
                    var _OilsDiscount = GetByLevel(_MemberLevel.Id);
                    if (_OilsDiscount == null)
                    {
                        // New rows get zero money and points, type 1 for both consumption and
                        // points, and the plate-number flag off.
                        OilsDiscount Entity = new OilsDiscount();
                        Entity.Id = IdWorker.Current.nextId();
                        Entity.LevelID = _MemberLevel.Id;
                        Entity.ConsumMoney = 0;
                        Entity.ConsumType = 1;
                        Entity.Point = 0;
                        Entity.PointType = 1;
                        Entity.IsCanOnlyPlateNumber = 0;
                        Entity.Create(_WorkContext.User);
                        _OilsDiscountRepository.Create(Entity);
                        _IsCreate = true;
                    }
                }

                // All new rows are committed in one call, then the cache is cleared and reloaded
                // so the filtering below sees them.
                if (_IsCreate)
                {
                    _UnitOfWork.Commit();
                    RemoveCacheList();
                    _OilsDiscounts = GetAll();
                }
            }

            // Discounts whose level is deleted or belongs to another company are dropped here, so
            // total counts only discounts with a live level.
            _MemberLevels = _MemberLevelRepository.Get(m => m.IsDelete == 0 && m.CompID == _WorkContext.CompID, null, true);
            var levelIds = _MemberLevels.Select(p => p.Id).ToArray();
            _OilsDiscounts = _OilsDiscounts.Where(p => levelIds.Contains(p.LevelID)).ToList();

            // total is taken before paging. For example, 23 matches with page 3 and rows 10 skip
            // 20 and return 3, while total stays 23.
            total = _OilsDiscounts.Count();
            _OilsDiscounts = _OilsDiscounts.Skip((page - 1) * rows).Take(rows).ToList();

            var result = new List<OilsDiscountOutputDto>();
            foreach (var m in _OilsDiscounts)
            {
                // Rows with an empty LevelID or no matching level are left out, so a page can hold
                // fewer entries than Take returned.
                if (!string.IsNullOrEmpty(m.LevelID))
                {
                    var _MemberLevel = _MemberLevels.FirstOrDefault(x => x.Id == m.LevelID);
                    if (_MemberLevel != null)
                    {
                        result.Add(new OilsDiscountOutputDto()
                        {
                            Id = m.Id,
                            LevelID = m.LevelID,
                            LevelName = _MemberLevel.LevelName,
                            ConsumType = m.ConsumType,
                            ConsumMoney = m.ConsumMoney,
                            Point = m.Point,
                            PointType = m.PointType,
                            IsCanOnlyPlateNumber = m.IsCanOnlyPlateNumber
                        });
                    }
                }
            }
            return result;
        }

        public ToResultJson UpdateOilsIsCanOnlyPlateNumber(string Id, int State)
        {
            var _JsonResult = new ToResultJson();

            var Entity = GetByID(Id);
            if (Entity == null)
            {
                return new ToResultJson(0, "140001"); //该设置项不存在
            }

            OilsDiscount _OldEntity = Entity.DeepCopyByReflect();

            // Only the flag changes, and State is stored exactly as given.
            Entity.IsCanOnlyPlateNumber = State;
            Entity.Modify(_WorkContext.User);
            _OilsDiscountRepository.Update(Entity);
            _JsonResult.status = _UnitOfWork.Commit() ? 1 : 0;

            CreateLog(_OldEntity, Entity, ActionsType.Edit, I18n.T("油品折扣"), "修改油品手持机端只允许车牌识别消费", (byte)_JsonResult.status);

            if (_JsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000"); //操作成功！
            }

            return new ToResultJson(0, "009902"); //保存失败！
        }


        public OilsDiscount GetByID(string id)
        {
            // Both lookups search the cached company list and return null when nothing matches.
            // GetByLevel returns the first match if several rows share a level.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        public OilsDiscount GetByLevel(string id)
        {
            return GetAll().FirstOrDefault(p => p.LevelID == id);
        }


        public List<OilsDiscount> GetAll()
        {
            return GetCacheList();
        }

        public void RemoveCacheList()
        {
            // The key matches the one in GetCacheList, so removing it makes the next read reload
            // through GetList.
            LuckCache.CacheInstance.Remove(string.Format("{0}:OilsDiscount:All", _WorkContext.CompCode.ToLower()));
        }

        private List<OilsDiscount> GetCacheList()
        {
            return LuckCache.CacheInstance.Get(string.Format("{0}:OilsDiscount:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }


        private List<OilsDiscount> GetList()
        {
            return _OilsDiscountRepository.Get(p => p.CompID == _WorkContext.CompID);
        }

    }
}
