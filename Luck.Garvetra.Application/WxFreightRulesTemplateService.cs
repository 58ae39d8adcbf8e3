/*
 * Manages freight rule templates for the current company: paging, saving, reading and deleting
 * them, and building the lists used for binding and payment. Reads for paging and binding come
 * from a per-company cached list, which holds only records whose FreightTemplate equals 2. Save
 * and delete commit through the shared unit of work, write an audit log, and then clear that
 * cached list so the next read reloads it from the repository.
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
    /// <summary>
    /// 运费规则模板 Service
    /// </summary>
    public class WxFreightRulesTemplateService : ServiceBase
    {
        /// <summary>
        /// Every query through this repository is filtered by _WorkContext.CompID, so one company
        /// never reads another's templates.
        /// </summary>
        private readonly IWxFreightRulesTemplateRepository _wx_freight_rules_templateRepository;

        public WxFreightRulesTemplateService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The repository gets both the write context and the read context of the unit of work,
            // and Commit on that unit of work persists its changes.
            _wx_freight_rules_templateRepository = new WxFreightRulesTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Paging uses a 1-based page number over the cached list, newest CreateTime first. For
        /// example, page 3 with rows 10 skips 20 items and takes the next 10. total counts the
        /// whole cached list, not just the returned page.
        /// </summary>
        public List<WxFreightRulesTemplateDto> GetWxFreightRulesTemplatePage(int page, int rows, out int total)
        {
            var datalist = GetCacheList();
            total = datalist.Count();
            return datalist.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).Select(p => new WxFreightRulesTemplateDto()
            {
                Id = p.Id,
                TemplateName = p.TemplateName,
                FreightTemplate = p.FreightTemplate,
                ServiceArea = p.ServiceArea,
                CreateTime = p.CreateTime
            }).ToList();

        }

        public ToResultJson SaveWxFreightRulesTemplateInfo(WxFreightRulesTemplateDto model)
        {
            var result = new ToResultJson();
            var dataEntity = new WxFreightRulesTemplate();
            // An Id that is empty or whitespace means a new template; any other value means an
            // update to an existing one.
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                dataEntity.InjectFrom(model);
                // The Id, company and creation time are set after InjectFrom, so these values
                // replace whatever the DTO copied in.
                dataEntity.Id = IdWorker.Current.nextId();
                dataEntity.CompID = _WorkContext.CompID;
                dataEntity.CreateTime = DateTimeExtension.ToLongValue(DateTime.Now);

                _wx_freight_rules_templateRepository.Create(dataEntity);
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status != 1)
                {
                    result.code = "009902";
                    result.msg = "添加失败！";
                }
                else
                {
                    result.msg = "添加成功！";
                }
                CreateLog(null, model, ActionsType.ADD, I18n.T("添加运费模板", "zh_CN"), "", (byte)result.status);
            }
            else
            {
                // The lookup also matches CompID, so an Id that belongs to another company is
                // treated as not found and returns code 150501.
                dataEntity = _wx_freight_rules_templateRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == model.Id);
                if (dataEntity == null)
                    return new ToResultJson(0, "150501");
                // The copy is taken before the edits so that the log can record both the old state
                // and the new one.
                var sourceModel = dataEntity.DeepCopyByReflect();
                // Only these three fields change on update; CreateTime, CompID and
                // UniformTemplateFee keep their stored values.
                dataEntity.TemplateName = model.TemplateName;
                dataEntity.FreightTemplate = model.FreightTemplate;
                dataEntity.ServiceArea = model.ServiceArea;
                _wx_freight_rules_templateRepository.Update(dataEntity);
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status != 1)
                {
                    // On a failed commit the result is replaced with a new one carrying code
                    // 009902, so no message is set on this path.
                    result = new ToResultJson(0, "009902");
                }
                else
                {
                    result.msg = "修改成功！";
                }
                CreateLog(sourceModel, dataEntity, ActionsType.MOD, I18n.T("修改运费模板", "zh_CN"), "", (byte)result.status);
            }
            // The cache is cleared after both the add and the update paths, even when the commit
            // failed.
            RemoveCacheList();
            return result;
        }

        /// <summary>
        /// Returns null when no template with this Id exists for the current company.
        /// </summary>
        public WxFreightRulesTemplateDto GetWxFreightRulesTemplateInfo(string Id)
        {
            var dataEntity = _wx_freight_rules_templateRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            WxFreightRulesTemplateDto model = null;
            if (dataEntity != null)
            {
                model = new WxFreightRulesTemplateDto();
                model.InjectFrom(dataEntity);
            }
            return model;
        }

        public ToResultJson DelWxFreightRulesTemplateInfo(string Id)
        {
            var result = new ToResultJson();
            var dataEntity = _wx_freight_rules_templateRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            // An entity found with a blank Id is handled the same as a missing one.
            if (dataEntity == null || string.IsNullOrWhiteSpace(dataEntity.Id))
                return new ToResultJson(0, "150501");
            _wx_freight_rules_templateRepository.Delete(dataEntity);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            result.msg = $"{I18n.T("删除运费模板", "zh_CN")}{(result.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))}";
            CreateLog(null, dataEntity, ActionsType.DEL, I18n.T("删除运费模板", "zh_CN"), result.msg, (byte)result.status);
            RemoveCacheList();
            return result;
        }

        /// <summary>
        /// Returns only Id and name, taken from the cached list, so only templates with
        /// FreightTemplate 2 appear here.
        /// </summary>
        public List<WxFreightRulesTemplateBindDto> GetWxFreightRulesTemplateInfoAll()
        {
            return GetCacheList().Select(p => new WxFreightRulesTemplateBindDto()
            {
                Id = p.Id,
                TemplateName = p.TemplateName
            }).ToList();
        }

        /// <summary>
        /// Reads straight from the repository without the cache and without the FreightTemplate
        /// filter, and also includes UniformTemplateFee.
        /// </summary>
        public List<WxFreightRulesTemplatePayDto> GetAllWxFreightRulesTemplate()
        {
            return _wx_freight_rules_templateRepository.Get(p => p.CompID == this._WorkContext.CompID, null, true).Select(p => new WxFreightRulesTemplatePayDto()
            {
                Id = p.Id,
                TemplateName = p.TemplateName,
                FreightTemplate = p.FreightTemplate,
                ServiceArea = p.ServiceArea,
                UniformTemplateFee = p.UniformTemplateFee
            }).ToList();
        }

        #region --------------------添加缓存--------------------        
        /// <summary>
        /// 获取列表【外层调用方法】
        /// </summary>
        /// <returns></returns>
        public List<WxFreightRulesTemplate> GetCacheList()
        {
            // The key is the lowercased CompCode, while the loaded rows are filtered by CompID.
            // GetList is passed as the loader for this key.
            return LuckCache.CacheInstance.Get(string.Format("{0}:WxFreightRulesTemplate:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetList();
            });
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // This key must match the one built in GetCacheList exactly, or saves and deletes
            // would leave a stale list in the cache.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxFreightRulesTemplate:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 获取列表【内置方法】
        /// </summary>
        /// <returns></returns>
        List<WxFreightRulesTemplate> GetList()
        {
            return _wx_freight_rules_templateRepository.Get(p => p.CompID == this._WorkContext.CompID && p.FreightTemplate == 2, null, false).ToList();
        }
        #endregion
    }
}
