/*
 * Manages the single self-pay settings (自助买单设置) record of each company, read through a per-company
 * cache. GetModel returns the company's record, or creates one with every switch at 0 when none
 * exists. Update first calls GetModel, so it always edits that one record. It overwrites the
 * record's fields from the input but keeps its Id and company. Both the create path and successful
 * updates clear the cache key, so the next read reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using Omu.ValueInjecter.Injections;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 自助买单设置
    /// </summary>
    public class SelfPaySettingService : ServiceBase
    {
        private GarvetraDapperHelper _GarvetraDapperHelper;
         #region 依赖注入
        protected readonly ISelfPaySettingRepository _SelfPaySettingRepository;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SelfPaySettingService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GarvetraDapperHelper = new Domain.GarvetraDapperHelper(type: Luck.Common.Core.DatabaseType.MySql, connectString: _WorkContext.ReadConnectString);
            _SelfPaySettingRepository = new SelfPaySettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion
        /// <summary>
        /// 修改SelfPaySetting
        /// </summary>
        public ToResultJson Update(SelfPaySetting inputDto)
        {
            var result = new ToResultJson();
            // GetModel may insert a default record here. It returns null only if that insert fails
            // to commit, which yields 140001.
            var selfPaySetting = GetModel();
            if (selfPaySetting == null) { return new ToResultJson(0, "140001"); }
            var oldModel = selfPaySetting.DeepCopyByReflect();
            // The Id is saved before InjectFrom and restored afterwards. This way an Id carried by
            // the input cannot redirect the update to another row.
            var settingId = selfPaySetting.Id;
            selfPaySetting.InjectFrom(inputDto);
            selfPaySetting.Id = settingId;
            // CompID is forced to the current company regardless of the input.
            selfPaySetting.CompID = _WorkContext.CompID;
            _SelfPaySettingRepository.Update(selfPaySetting);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldModel, selfPaySetting, ActionsType.Update, Core.I18n.T("自助买单设置", "zh_CN"), "修改自助买单设置", (byte)result.status);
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
        /// 获取自助买单设置
        /// </summary>
        public SelfPaySetting GetModel()
        {
            // Only the first record matching the current company is used.
            var entity = GetAll().FirstOrDefault(p => p.CompID == _WorkContext.CompID);
            if (entity != null)
                return entity;
            // When the company has no settings yet, a record with every switch at 0 is created and
            // committed on this read.
            entity = new SelfPaySetting();
            entity.IsOpenConsume = 0;
            entity.IsOpenSanke = 0;
            entity.IsOpenTopUp = 0;
            entity.IsUseConpon = 0;
            entity.IsGotoReg = 0;
            entity.IsUsePoint = 0;
            entity.CompID = _WorkContext.CompID;
            entity.Id = Core.IdWorker.Current.nextId(false);
            _SelfPaySettingRepository.Create(entity);
            // On a failed commit, the caller gets null and the cache is left untouched.
            if (_UnitOfWork.Commit())
            {
                RemoveCacheList();
                return entity;
            }
            return null;
        }
        /// <summary>
        /// 获取自助买单设置
        /// </summary>
        public List<SelfPaySetting> GetAll()
        {
            return GetCacheList();
        }
        #region --缓存

        /// <summary>
        /// 重置缓存
        /// </summary>
        public void RemoveCacheList()
        {
            string key = string.Format("{0}:SelfPaySetting:All", _WorkContext.CompCode.ToLower());
            LuckCache.CacheInstance.Remove(key);
        }
        /// <summary>
        /// 获取缓存
        /// </summary>
        List<SelfPaySetting> GetCacheList()
        {
            // The key follows the pattern "{company code lowercased}:SelfPaySetting:All", matching
            // RemoveCacheList.
            string key = string.Format("{0}:SelfPaySetting:All", _WorkContext.CompCode.ToLower());
            return LuckCache.CacheInstance.Get(key, () =>
            {
                return GetList();
            });
        }
        /// <summary>
        /// 数据获取
        /// </summary>
        List<SelfPaySetting> GetList()
        {
            return _SelfPaySettingRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
