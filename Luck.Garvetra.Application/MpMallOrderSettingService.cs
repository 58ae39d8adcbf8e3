/*
 * Stores one order setting per company and serves it through a shared cache. Save looks up the
 * current company's row, creates it with a generated Id and creator stamps when absent or
 * overwrites it from the DTO with modifier stamps, then commits through the unit of work. On a
 * successful commit it drops the company's cache entry, so the next GetAll or GetByID reloads from
 * the repository through GetCacheList and GetList.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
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
    public class MpMallOrderSettingService : ServiceBase
    {

        private readonly IMpMallOrderSettingRepository _MpMallOrderSettingRepository;
        public MpMallOrderSettingService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _MpMallOrderSettingRepository = new MpMallOrderSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 增删改查

        /// <summary>
        /// Upsert keyed only by _WorkContext.CompID; Id, CompID and the create fields are set after
        /// InjectFrom, so values for them in the DTO are overwritten on insert.
        /// </summary>
        public ToResultJson Save(MpMallOrderSettingDto inputDto)
        {
            var result = new ToResultJson();
            // SingleOrDefault throws if the company already has more than one row, so Save relies
            // on there being at most one setting per company.
            var entity = _MpMallOrderSettingRepository.Get(m => m.CompID == _WorkContext.CompID, null, true).SingleOrDefault();
            if (entity == null)
            {
                entity = new MpMallOrderSetting() { };
                entity.InjectFrom(inputDto);
                entity.Id = IdWorker.Current.nextId();
                entity.CompID = _WorkContext.CompID;
                entity.CreateTime = DateTime.Now.ToLongValue();
                entity.CreateUid = _WorkContext.UID;
                this._MpMallOrderSettingRepository.Create(entity);
            }
            else
            {
                entity.InjectFrom(inputDto);
                entity.ModifyTime = DateTime.Now.ToLongValue();
                entity.ModifyUid = _WorkContext.UID;
                this._MpMallOrderSettingRepository.Update(entity);
            }

            // The log entry is written on both outcomes with the commit status; the cache is
            // cleared only when the commit succeeded.
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, entity, ActionsType.添加, I18n.T("配送规则"), "", (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// Returns the company's only cached setting, or null when none exists; more than one
        /// cached row makes SingleOrDefault throw.
        /// </summary>
        public MpMallOrderSetting GetByID()
        {
            return GetAll().SingleOrDefault();
        }
        public List<MpMallOrderSetting> GetAll()
        {
            return this.GetCacheList();
        }
        #endregion 增删改查

        #region 业务逻辑
        /// <summary>
        /// 移除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // Must build exactly the same key as GetCacheList, or removal would leave the cached
            // list in place.
            string cacheKey = $"{_WorkContext.CompCode.ToLower()}:MpMallOrderSetting:All";
            LuckCache.CacheInstance.Remove(cacheKey);
        }

        #region 缓存 MpMallOrderSetting
        private List<MpMallOrderSetting> GetCacheList()
        {
            var cacheKey = $"{_WorkContext.CompCode.ToLower()}:MpMallOrderSetting:All";
            // GetList is passed as the loader for this key, so it reads rows filtered by CompID
            // while the key is built from the lower-cased CompCode.
            return LuckCache.CacheInstance.Get(cacheKey, () => { return GetList(); });
        }
        #endregion

        #region 用到的数据 MpMallOrderSetting

        private List<MpMallOrderSetting> GetList()
        {
            return _MpMallOrderSettingRepository.Get(p => p.CompID == _WorkContext.CompID).ToList();
        }
        #endregion


        #endregion 业务逻辑
    }
}
