/*
 * Manages one gift card settings record and one freight template for the current company. Settings
 * reads go through LuckCache under "{company code}:MarketingGiftcardSetting:All", and on a miss
 * they load from the repository. GetOneModel creates and commits a default record when none is
 * found, so Update always has a row to overlay. After a successful save, Update clears that cache
 * key so the next read reloads from the repository. The freight template methods skip the cache:
 * the find method returns an empty DTO when no template exists, and the save method either creates
 * or updates the template, logging both cases.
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
    public class MarketingGiftcardSettingService : ServiceBase
    {
        private GarvetraDapperHelper _GarvetraDapperHelper;
        protected readonly IMarketingGiftcardSettingRepository _MarketingGiftcardSettingRepository;
        protected readonly IMarketingGiftCardFreightTemplateRepository _MarketingGiftCardFreightTemplateRepository;
        #region 构造方法
        //构造方法
        public MarketingGiftcardSettingService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The helper is built on the read connection string and targets MySql.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            // Both repositories share the unit of work's write and read contexts, so one
            // _UnitOfWork.Commit persists their pending changes.
            _MarketingGiftcardSettingRepository = new MarketingGiftcardSettingRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _MarketingGiftCardFreightTemplateRepository =  new MarketingGiftCardFreightTemplateRepository< GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }
        #endregion
        #region 更新信息
        /// <summary>
        /// 更新信息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(MarketingGiftcardSetting inputDto)
        {
            ToResultJson model = new ToResultJson();
            // The record comes from the cache, or it is created on first use.
            MarketingGiftcardSetting nModel = GetOneModel();
            if (nModel == null)
            {
                return new ToResultJson(0, "140001");
            }
            // A deep copy is taken before InjectFrom so the log receives the old values; without
            // it, old and new would be the same mutated object.
            MarketingGiftcardSetting oldModel = nModel.DeepCopyByReflect();
            // Properties on inputDto with matching names overwrite nModel's values.
            nModel.InjectFrom(inputDto);
            nModel.Modify(_WorkContext.User);
            _MarketingGiftcardSettingRepository.Update(nModel);
            model.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether the commit succeeded or failed, with the status recorded.
            this.CreateLog(oldModel, nModel, ActionsType.Update, I18n.T("礼品卡设置"), "修改礼品卡设置", (Byte)model.status);

            if (model.status == 1)
            {
                //清空当前账号缓存
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion

        #region 获取
        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public MarketingGiftcardSetting GetOneModel()
        {
            var model = this.GetCacheList();
            // With no stored record, a new one gets an id, is committed and the cache is cleared;
            // the new in-memory object is returned.
            if (model == null)
            {
                model = new MarketingGiftcardSetting();
                model.Id = IdWorker.Current.nextId();
                model.Create(_WorkContext.User);
                _MarketingGiftcardSettingRepository.Create(model);
                _UnitOfWork.Commit();
                this.RemoveCacheList();
            }
            return model;

        }
        #endregion

        #region 删除缓存
        /// <summary>
        /// 删除缓存
        /// </summary>
        public void RemoveCacheList()
        {

            LuckCache.CacheInstance.Remove(string.Format("{0}:MarketingGiftcardSetting:All", _WorkContext.CompCode.ToLower()));
        }

        #endregion


        #region 获取赠送信息
        /// <summary>
        /// 获取缓存列表
        /// </summary>
        private MarketingGiftcardSetting GetCacheList()
        {
            // GetModel runs only when this company's key is absent from the cache.
            return LuckCache.CacheInstance.Get(string.Format("{0}:MarketingGiftcardSetting:All", _WorkContext.CompCode.ToLower()), () => GetModel());

        }

        /// <summary>
        /// 获取列表
        /// </summary>
        private MarketingGiftcardSetting GetModel()
        {
            return _MarketingGiftcardSettingRepository.Single(p => p.CompID == _WorkContext.CompID);
        }
        #endregion





        #region 根据公司ID获取礼品卡设置
        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public MarketingGiftcardSetting GetModelByCompId(int CompId)
        {
            // This reads the repository directly for any company id, bypassing both the cache and
            // the current company.
            return _MarketingGiftcardSettingRepository.Single(p => p.CompID == CompId);

        }
        #endregion

        public MarketingGiftCardFreightTemplateDto FindGiftCardFreightTemplateInfo()
        {
            var templateInfo = _MarketingGiftCardFreightTemplateRepository.Single(p => p.CompID == _WorkContext.CompID);
            // A missing template, or one with Id 0, counts as none and gives an empty DTO.
            if (templateInfo == null || templateInfo.Id == 0)
            {
                return new MarketingGiftCardFreightTemplateDto();
            }
            return new MarketingGiftCardFreightTemplateDto()
            {
                Id = templateInfo.Id.ToString(),
                TemplateName= templateInfo.TemplateName,
                ServiceArea= templateInfo.ServiceArea,
            };
        }

        public ToResultJson SaveGiftCardFreightTemplate(MarketingGiftCardFreightTemplateDto dto)
        {
            ToResultJson model = new ToResultJson();
            var templateInfo = _MarketingGiftCardFreightTemplateRepository.Single(p => p.CompID == _WorkContext.CompID);
            // The same none test decides between creating and updating, so each company keeps one
            // template.
            if (templateInfo == null || templateInfo.Id == 0)
            {
                templateInfo = new Domain.Entities.MarketingGiftCardFreightTemplate()
                {
                    Id = IdWorker.Current.nextId().ToLong(),
                    TemplateName = dto.TemplateName,
                    ServiceArea = dto.ServiceArea,
                    CreateTime= DateTime.Now.ToLongValue(),
                    CreateUid = _WorkContext.UID,
                    CompID = _WorkContext.CompID,
                };
                _MarketingGiftCardFreightTemplateRepository.Create(templateInfo);
                model.status = _UnitOfWork.Commit() ? 1 : 0;
                if (model.status != 1)
                {
                    model.code = "009902";
                    model.msg = "保存失败！";
                }
                else
                {
                    model.code = "000000";
                    model.msg = "保存成功！";
                }
                // A creation is logged with null as the old value.
                this.CreateLog(null, templateInfo, ActionsType.Create, I18n.T("添加礼品卡运费模板"), model.msg, (byte)model.status);
            }
            else
            {
                // The copy keeps the pre-change name and area for the update log.
                var oldInfo = templateInfo.DeepCopyByReflect();
                templateInfo.TemplateName = dto.TemplateName;
                templateInfo.ServiceArea = dto.ServiceArea;
                _MarketingGiftCardFreightTemplateRepository.Update(templateInfo);
                model.status = _UnitOfWork.Commit() ? 1 : 0;
                if (model.status != 1)
                {
                    model.code = "009902";
                    model.msg = "保存失败！";
                }
                else
                {
                    model.code = "000000";
                    model.msg = "保存成功！";
                }
                this.CreateLog(oldInfo, templateInfo, ActionsType.Update, I18n.T("修改礼品卡运费模板"), model.msg, (byte)model.status);
            }
            // The caller gets status 1 with "000000" or status 0 with "009902", plus a matching
            // message.
            return model;
        }
    }
}
