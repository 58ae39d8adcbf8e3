/*
 * Keeps one WeChat recharge setting record per company and reads it through a cache keyed by the
 * lowercased company code. GetModel reads the cached record. When there is none, it inserts a
 * default record, commits it and clears the cache key so the next read reloads from the database.
 * Save first calls GetModel, overwrites the record from the input, commits, logs the outcome and
 * clears the cache on success so later reads see the change.
 */
using System.Collections.Generic;

using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using Luck.Garvetra.DTO.WeChat;

namespace Luck.Garvetra.Application
{
    public class WxRechargeSettingService : ServiceBase
    {
        private readonly IWxRechargeSettingRepository _WxRechargeSettingRepository;

        public WxRechargeSettingService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._WxRechargeSettingRepository = new WxRechargeSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 微信充值设置
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Save(WxRechargeSettingInputDto inputDto)
        {
            var result = new ToResultJson { status = 0 };

            var model = GetModel();
            if (model != null)
            {
                // InjectFrom copies properties whose names and types match, so entity fields with
                // no counterpart in the DTO keep their stored values.
                model.InjectFrom(inputDto);
                model.Modify(this._WorkContext.User);
                _WxRechargeSettingRepository.Update(model);
            }
            else
            {
                model = new WxRechargeSetting();
                model.InjectFrom(inputDto);
                model.Id = IdWorker.Current.nextId();
                model.ShopID = _WorkContext.ShopID;
                model.Create(this._WorkContext.User);
                _WxRechargeSettingRepository.Create(model);
            }

            // Status is 1 only when the commit succeeds. The log below records that status either
            // way, but the cache is cleared only on success.
            result.status = this._UnitOfWork.Commit() ? 1 : 0;

            CreateLog(null, model, ActionsType.Add, I18n.T("微信储值设置"), "", (byte)result.status);

            if (1 == result.status)
            {
                //清除缓存
                this.RemoveCacheList();

                return new ToResultJson(1, "000000");
            }

            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 获取微信充值配置
        /// </summary>
        /// <returns></returns>
        public WxRechargeSetting GetModel()
        {
            var model = GetCacheModel();
            if (model == null)
            {
                model = new WxRechargeSetting();
                model.Id = IdWorker.Current.nextId();
                model.ShopID = _WorkContext.ShopID;
                model.IsSelf = 1;
                model.IsOpen = 1;
                model.IsMemShop = 0;
                // The default amounts are stored as one comma-separated string of six values, from
                // 100 to 600.
                model.RechargeContent = "100,200,300,400,500,600";
                model.Create(this._WorkContext.User);

                _WxRechargeSettingRepository.Create(model);
                // The default row is committed at once, in its own commit, and the cache key is
                // dropped so the next GetCacheModel call reloads it from the database.
                _UnitOfWork.Commit();
                RemoveCacheList();
            }
            return model;
        }

        /// <summary>
        /// 缓存
        /// </summary>
        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:WxRechargeSetting:All");
        }

        /// <summary>
        /// 缓存
        /// </summary>
        private WxRechargeSetting GetCacheModel()
        {
            // On a cache miss, Get runs the factory, which loads the record for the current
            // CompID. RemoveCacheList clears this same key.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:WxRechargeSetting:All", () =>
            {
                return GetList();
            });
        }

        private WxRechargeSetting GetList()
        {
            return _WxRechargeSettingRepository.Find(p => p.CompID == _WorkContext.CompID);
        }
    }
}
