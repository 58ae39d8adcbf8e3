/*
 * Saves and reads one SysRefererConfig record per company, selected by the work context's CompID.
 * SaveSysRefererConfig creates the record or updates the existing one, then commits through the
 * unit of work. On a successful commit it removes the cached entry, so the next cached read is not
 * served the copy from before the save. Both success and failure write an audit log holding the
 * old and new state. Reads go through LuckCache under a key built from the lowercased company
 * code.
 */
using System; 
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Repository;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public class SysRefererConfigService : ServiceBase
    {
        private readonly ISysRefererConfigRepository _SysRefererConfigRepository;

        public SysRefererConfigService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _SysRefererConfigRepository = new SysRefererConfigRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
        }


        /// <summary>
        /// 保存八级推荐
        /// </summary>
        /// <param name="model"></param>
        public ToResultJson SaveSysRefererConfig(RefererSetupInputDto model)
        {
            // A null result means the company has no config yet, so the create branch runs.
            var data = _SysRefererConfigRepository.Single(p => p.CompID == _WorkContext.CompID, true);
            SysRefererConfig OldSysRefererConfig = null;

            if (data == null)
            {
                var model2 = new SysRefererConfig();
                model2.InjectFrom(model);
                // An Id copied in from the input DTO is kept, and a new one is generated only when
                // InjectFrom left it empty.
                if (string.IsNullOrEmpty(model2.Id))
                {
                    model2.Id = IdWorker.Current.nextId();
                }
                model2.CompID = _WorkContext.CompID;
                model2.Create(_WorkContext.User);

                _SysRefererConfigRepository.Create(model2);
            }
            else
            {
                // The snapshot is taken before InjectFrom overwrites the entity, so the audit log
                // can compare old and new values. On the create path it stays null.
                OldSysRefererConfig = data.DeepCopyByReflect();
        
                data.InjectFrom(model);
                data.Modify(_WorkContext.User);

                _SysRefererConfigRepository.Update(data);
            }
            // Only a commit result of 1 leads to cache removal and the success result.
            var iRet = _UnitOfWork.Commit() ? 1 : 0;
            var message = string.Empty;
            if (iRet == 1)
            {
                RemoveCache();

                // The create or modify label depends on whether the earlier lookup found a record.
                message = $"【{Luck.Garvetra.Core.I18n.T("八级推荐修改", "zh_CN")}】,{ (data == null ? Luck.Garvetra.Core.I18n.T("新增", "zh_CN") : Luck.Garvetra.Core.I18n.T("修改", "zh_CN"))}{ (iRet == 1 ? Luck.Garvetra.Core.I18n.T("成功", "zh_CN") : Luck.Garvetra.Core.I18n.T("失败", "zh_CN"))},{Luck.Garvetra.Core.I18n.T("分店", "zh_CN")}【{ _WorkContext.ShopName}】 {Luck.Garvetra.Core.I18n.T("操作员", "zh_CN")}【{ _WorkContext.UserName}】";
                CreateLog(OldSysRefererConfig, data, ActionsType.Modify, Luck.Garvetra.Core.I18n.T("保存八级推荐设置", "zh_CN"), message);
                
                return new ToResultJson(1, "000000");
            }
            message = $"【{Luck.Garvetra.Core.I18n.T("八级推荐修改", "zh_CN")}】,{ (data == null ? Luck.Garvetra.Core.I18n.T("新增", "zh_CN") : Luck.Garvetra.Core.I18n.T("修改", "zh_CN"))}{ (iRet == 1 ? Luck.Garvetra.Core.I18n.T("成功", "zh_CN") : Luck.Garvetra.Core.I18n.T("失败", "zh_CN"))},{Luck.Garvetra.Core.I18n.T("分店", "zh_CN")}【{ _WorkContext.ShopName}】 {Luck.Garvetra.Core.I18n.T("操作员", "zh_CN")}【{ _WorkContext.UserName}】";
            CreateLog(OldSysRefererConfig, data, ActionsType.Modify, Luck.Garvetra.Core.I18n.T("保存八级推荐设置", "zh_CN"), message);

            // The leading 0 and the error text signal failure. The second argument is the same as
            // on success.
            return new ToResultJson(0 , "000000" , "数据库保存错误");
        }

        /// <summary>
        /// 查詢當前門店八級推荐
        /// </summary>
        /// <returns></returns>
        public RefererSetupOutputDto FindByCompID()
        {
            // Returns an empty DTO rather than null when the company has no config.
            var data = GetCacheByCompID();
            var dataDto = new RefererSetupOutputDto();
            if (data == null)
            {
                return dataDto;
            }
            dataDto.InjectFrom(data);
            return dataDto;
        }

        public SysRefererConfig GetCacheByCompID()
        {
            // Company codes that differ only in case share one entry. GetByCompID is the loader
            // handed to the cache.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:SysRefererConfig", () =>
            {
                return GetByCompID();
            });
        }

        public void RemoveCache()
        {
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:SysRefererConfig");
        }

        private SysRefererConfig GetByCompID()
        {
            return _SysRefererConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
        }
    }
}
