/*
 * Maintains freight rule templates for the current company. Reads are served from a per-company
 * cache list, which is filled from the repository on a miss. Save creates or updates a template by
 * whether an Id is given, after rejecting another non-deleted template with the same name. Delete
 * refuses while any shelf goods still refer to the template. Each successful write drops the cache
 * entry so the next read reloads it.
 */
using Luck.Common.Core;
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
    public class MPFreightRulesTemplateService:ServiceBase
    {
       
        /// <summary>
        /// 运费模板
        /// </summary>
        private readonly IMPFreightRulesTemplateRepository _MPFreightRulesTemplateRepository;
        private readonly IMPMallShelvesGoodsRepository _MPMallShelvesGoodsRepository;
        public MPFreightRulesTemplateService(ChainWorkContext _WorkContext):base(_WorkContext)
        {
            _MPFreightRulesTemplateRepository = new MPFreightRulesTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPMallShelvesGoodsRepository = new MPMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 运费模板管理

        public ToResultJson Save(MPFreightRulesTemplateDto inputDto)
        {
            var res = new ToResultJson();
            // A null Id means create. Any non-null Id, even an empty string, takes the update
            // path.
            if (inputDto.Id == null)
            {
                // The name check runs against the cached non-deleted list, so a deleted template's
                // name can be reused.
                var recordList1 = this.GetAll().Where(m => m.CompID == this._WorkContext.CompID && m.TemplateName == inputDto.TemplateName).ToList();
                if (recordList1 != null && recordList1.Count > 0)
                {
                    return new ToResultJson(0, "009902", "已存在同名模板");
                }

                var model = new MPFreightRulesTemplate();
                model.InjectFrom(inputDto);
                model.Id = IdWorker.Current.nextId();
                // `Create` and `SetTenantId` fill the audit and tenant fields from the current
                // user after injection, so the input cannot set them.
                model.Create(_WorkContext.User);
                model.SetTenantId(_WorkContext.User);

                this._MPFreightRulesTemplateRepository.Create(model);
                res.status = this._UnitOfWork.Commit() ? 1 : 0;
                CreateLog(null, model, ActionsType.Add,I18n.T("运费模版"), string.Format("模板名称：{0}", model.TemplateName), (byte)res.status);

                if (res.status == 1)
                {
                    // The cache is cleared only after a successful commit. A failed save leaves
                    // the cached list as it was.
                    RemoveCacheList();
                    return new ToResultJson(1, "000000");
                }

                else
                {
                    return new ToResultJson(0, "009902");
                }
            }
            else
            {
                // Templates with the same Id are excluded, so saving a template under its own
                // unchanged name passes.
                var recordList2 = this.GetAll().Where(m => m.CompID == this._WorkContext.CompID && m.TemplateName == inputDto.TemplateName && m.Id != inputDto.Id).ToList();
                if (recordList2 != null && recordList2.Count > 0)
                {
                    return new ToResultJson(0, "009902", "已存在同名模板");
                }
                // The lookup reads the cached list of non-deleted templates, which only holds this
                // company's rows. A deleted template is therefore reported as not found.
                var model = this.GetAll().FirstOrDefault(p => p.Id == inputDto.Id);
                if (model == null)
                {
                    return new ToResultJson(0, "009905", "运费模板不存在");
                }
                model.InjectFrom(inputDto);
                // `Modify` stamps the current user after injection, so the audit values win over
                // any same-named input values.
                model.Modify(_WorkContext.User);

                this._MPFreightRulesTemplateRepository.Update(model);
                res.status = this._UnitOfWork.Commit() ? 1 : 0;
                CreateLog(null, model, ActionsType.Modify, I18n.T("运费模版"),string.Format("模板名称：{0}", model.TemplateName) , (byte)res.status);

                if (res.status == 1)
                {
                    RemoveCacheList();
                    return new ToResultJson(1, "000000");
                }
                else
                {

                    return new ToResultJson(0, "009902");
                }
            }
            
        }

        public ToResultJson Delete(string id)
        {
            var res = new ToResultJson();
            // Only non-deleted templates are found, so deleting an already removed template
            // returns "250001".
            var model = this.GetAll().FirstOrDefault(p => p.Id == id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }

            //检查商品是否关联了运费模板
            var exist = _MPMallShelvesGoodsRepository.Contains(p => p.CompID == _WorkContext.CompID && p.FreightTemplateID == id);
            // Any shelf goods row in this company that refers to the Id blocks the delete.
            if (exist)
            {
                return new ToResultJson(0, "300914");
            }
            // The template is marked through `Remove` and saved with Update instead of being
            // deleted from the repository.
            model.Remove(_WorkContext.User);

            this._MPFreightRulesTemplateRepository.Update(model);
            res.status = this._UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Remove,I18n.T("运费模版"), string.Format("模板名称：{0}", model.TemplateName), (byte)res.status);

            if (res.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {

                return new ToResultJson(0, "009902");
            }
        }

        public MPFreightRulesTemplate GetByID(string id)
        {
            return this.GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// The cached list holds deleted templates too. Without `includeDelete` they are filtered
        /// out on every call.
        /// </summary>
        public List<MPFreightRulesTemplate> GetAll(bool includeDelete = false)
        {
            return includeDelete ? GetCacheList() : GetCacheList().Where(p => p.IsDelete == (int)YesOrNo.No).ToList();
        }

        #region 私有方法
        public void RemoveCacheList()
        {
            // Uses the same key as `GetCacheList`. The code is lower-cased, so "ABC" and "abc"
            // share the key "abc:MPFreightRulesTemplate:All".
            LuckCache.CacheInstance.Remove(string.Format("{0}:MPFreightRulesTemplate:All", _WorkContext.CompCode.ToLower()));
        }
        private List<MPFreightRulesTemplate> GetCacheList()
        {
            // On a cache miss the factory loads every template of the company, deleted ones
            // included, and that list is what gets cached.
            return LuckCache.CacheInstance.Get(string.Format("{0}:MPFreightRulesTemplate:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetList();
            });
        }
        private List<MPFreightRulesTemplate> GetList()
        {
            return this._MPFreightRulesTemplateRepository.Get(p => p.CompID == _WorkContext.CompID);
        }
        #endregion
        #endregion
    }
}
