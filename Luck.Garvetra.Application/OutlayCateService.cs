/*
 * Manages expense categories for the current company: adds, edits and soft-deletes them, and reads
 * them through a per-company cache. Reads go through GetCacheList, which supplies the company's
 * own categories plus the default ones under a company key. Each successful write commits the unit
 * of work and then clears that key, so the next read reloads. Categories form two levels, with
 * ParentId "0" marking a parent. Deletion is refused while a live expense log still points at the
 * category or, for a parent, at one of its live children.
 */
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
    /// 支出分类表
    /// </summary>
    public class OutlayCateService : BusinessService
    {
        /// <summary>
        /// Both repositories are built on the same write and read contexts of the unit of work, so
        /// one Commit saves what either changes.
        /// </summary>
        private readonly IOutlayCateRepository _IOutlayCateRepository;
        private readonly IOutlayLogRepository _IOutlayLogRepository;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_WorkContext"></param>
        public OutlayCateService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _IOutlayCateRepository = new OutlayCateRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _IOutlayLogRepository=new OutlayLogRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }

        public ToResultJson Add(OutlayCateDto model)
        {
            // Names must be unique among the company's live categories, so a soft-deleted category
            // with the same name does not block reuse.
            if (_IOutlayCateRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Name == model.Name && p.IsDelete == 0))
            {
                return new ToResultJson(0, "220301", "分类已存在");
            }

            // A blank ParentId becomes "0", which Delete treats as a top-level parent.
            OutlayCate add = new OutlayCate()
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                MasterAccount = _WorkContext.UserCode,
                Name = model.Name,
                ShopID = _WorkContext.ShopID,
                Icon = model.Icon,
                ParentId = string.IsNullOrWhiteSpace(model.ParentId) ? "0" : model.ParentId,
                Sort = model.Sort,
                CreateUid=_WorkContext.UID,
            };
            add.Create(_WorkContext.User);
            _IOutlayCateRepository.Create(add);
            var r = new ToResultJson();
            r.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log entry is written whether or not the commit succeeded, and it carries the
            // status, 1 or 0.
            CreateLog(model, null, ActionsType.Create, I18n.T("新增支出分类"), "", (byte)r.status); //记录日志

            if (r.status == 1)
            {
                // Clearing the cache after a successful commit makes the next GetAllList load the
                // new category from the database.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        public ToResultJson Update(OutlayCateDto param)
        {
            // The duplicate check excludes the category itself, so saving an unchanged name
            // passes. It runs before the existence check.
            if (_IOutlayCateRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Name == param.Name && p.Id != param.Id && p.IsDelete == 0))
            {
                return new ToResultJson(0, "220301", "分类已存在");
            }
            // The lookup is limited to the current company, so a default category owned by another
            // company is reported as not existing.
            var model = _IOutlayCateRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == param.Id);
            if (model == null)
            {
                return new ToResultJson(0, "220301", "分类不存在");
            }
            model.Name = param.Name;
            model.Icon = param.Icon;
            model.Sort = param.Sort;
            // As in Add, a blank ParentId is turned into "0".
            model.ParentId = string.IsNullOrWhiteSpace(param.ParentId) ? "0" : param.ParentId;
            model.ModifyUid = _WorkContext.UID;
            model.ModifyTime = DateTime.Now.ToLongValue();
            _IOutlayCateRepository.Update(model);
            var r = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
            CreateLog(null, model, ActionsType.Update, I18n.T("支出分类信息"), I18n.T("修改支出分类"), (byte)r.status); //记录日志
            if (r.status == 1)
            {
                RemoveCacheList();
            }
            return r;
        }

        public ToResultJson Delete(string id)
        {
            var model = _IOutlayCateRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            if (model == null)
            {
                return new ToResultJson(0, "220301", "分类不存在");
            }

            // A category with ParentId "0" is treated as a parent. Its own usage is checked
            // together with that of its live children.
            if (model.ParentId == "0")
            {
                //父类 ：删除父类之前先检查下子分类是否被引用，如果有不允许删除
                var subList = _IOutlayCateRepository.Get(p => p.CompID == _WorkContext.CompID && p.ParentId == id && p.IsDelete == 0);

                List<string> ids = new List<string>();
                if (subList != null && subList.Any())
                {
                    ids = subList.Select(it => it.Id).ToList();
                }
                // Example: parent P with live children A and B gives ids [A, B, P]. A live log
                // whose CateId or ParentCateId is any of these blocks the delete.
                ids.Add(id);
                // The parent's own id is included, so records that reference it directly also
                // block the delete.
                if (_IOutlayLogRepository.Contains(p => p.CompID == _WorkContext.CompID &&(ids.Contains(p.CateId)|| ids.Contains(p.ParentCateId)) && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "220301", "子分类被引用不能删除");
                }

                // Children get the same delete flag, time and user as the parent, and the single
                // Commit below saves them together with the parent.
                foreach (var it in subList)
                {
                    it.IsDelete = 1;
                    it.DeleteTime = DateTime.Now.ToLongValue();
                    it.DeleteUid = _WorkContext.UID;
                    _IOutlayCateRepository.Update(it);
                }
                
            }else  if (_IOutlayLogRepository.Contains(p => p.CompID == _WorkContext.CompID && (p.CateId==id || p.ParentCateId == id) && p.IsDelete == 0))
            {
                return new ToResultJson(0, "220301", "分类被引用不能删除");
            }
            // For a child category, only logs that name its own id as CateId or ParentCateId are
            // checked. Once the checks pass, the row is flagged with IsDelete, DeleteTime and
            // DeleteUid rather than removed.
            model.IsDelete = 1;
            model.DeleteTime = DateTime.Now.ToLongValue();
            model.DeleteUid = _WorkContext.UID;
            _IOutlayCateRepository.Update(model);

            var r = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");

            // Logged with the Update action type because the row stays in place with IsDelete set.
            CreateLog(null, model, ActionsType.Update,  I18n.T("支出分类信息"),  I18n.T("删除支出分类"), (byte)r.status); //记录日志
            if (r.status == 1)
            {
                RemoveCacheList();
            }
            return r;
        }

        public ToResultJson GetOutlayCate(string id)
        {
            // Reads from the cached list of live categories, so a deleted or unknown id gives a
            // null payload while the status is still 1.
            var model =this.GetAllList().FirstOrDefault(it => it.Id == id);
            OutlayCateDto param = null;
            if (model != null)
            {
                param = new OutlayCateDto();
                // InjectFrom copies properties with matching names from the entity into the DTO.
                param.InjectFrom(model);
            }
            return new ToResultJson(1, "000000", "操作成功", param);
        }

        /// <summary>
        /// 获取所有未删除分类
        /// </summary>
        /// <param name="includeDelete"></param>
        /// <returns></returns>
        public List<OutlayCate> GetAllList(bool includeDelete = false)
        {
            if(includeDelete)
                return GetCacheList();
            // Filtering happens in memory on the cached list, which also holds soft-deleted rows.
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // This key has to match the one built in GetCacheList, or the removal would miss the
            // cached list.
            var key = string.Format("{0}:OutlayCate:All", _WorkContext.CompID);
            LuckCache.CacheInstance.Remove(key);
        }
        /// <summary>
        /// 获取所有记录
        /// </summary>
        /// <returns></returns>
        private List<OutlayCate> GetCacheList()
        {
            var key = string.Format("{0}:OutlayCate:All", _WorkContext.CompID);
            // On a cache miss the factory supplies the list: the company's own categories, deleted
            // ones included, plus every row flagged Default whatever its company.
            return LuckCache.CacheInstance.Get<List<OutlayCate>>(key, () =>
            {
                //系统默认分类 + 商户定义的分类
                return _IOutlayCateRepository.Get(p => p.CompID == _WorkContext.CompID || p.Default == 1, null, false);
            });
        }

    }
}
