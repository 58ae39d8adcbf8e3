/*
 * Manages a company's staff classes: creating, renaming, soft-deleting, listing, paging and
 * looking them up. Every read goes through one cached list per company, loaded from the repository
 * on a cache miss and filtered to undeleted rows by GetAllList. Each write method saves its change
 * with a single unit-of-work Commit. Only on a successful commit does it drop that company's cache
 * entry, so the next read reloads. It writes an audit log whether the commit succeeds or fails.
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
    public class StaffClassService : ServiceBase
    {
        private readonly IStaffClassRepository _StaffClassRepository;
        private readonly IStaffInfoRepository _StaffInfoRepository;
        /// <summary>
        /// Both repositories are built on the base class's unit-of-work write and read contexts,
        /// which each write method then commits.
        /// </summary>
        public StaffClassService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _StaffClassRepository = new StaffClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffInfoRepository = new StaffInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        public ToResultJson Create(StaffClassDto model)
        {
            // The duplicate check uses an exact, untrimmed name match against the company's
            // undeleted classes only, so a deleted class's name can be reused.
            if (GetAllList().Where(x => x.ClassName == model.ClassName).Count() > 0)
            {
                return new ToResultJson(0, "000000", "添加的名称重复");
            }
            var _model = new Domain.Entities.StaffClass();
            // A new id is generated only when the DTO carries none.
            if (string.IsNullOrEmpty(model.Id))
            {
                _model.Id = IdWorker.Current.nextId();
            }
            _model.ClassName = model.ClassName;
            _model.Remark = model.Remark;
            _model.CompID = _WorkContext.CompID;
            _model.Create(_WorkContext.User);
            _StaffClassRepository.Create(_model);
            // The commit outcome becomes a 1/0 byte, which both selects the branch and is passed
            // to CreateLog as the success flag.
            byte result = (byte)(_UnitOfWork.Commit() ? 1 : 0);
            if (result == 1)
            {
                // Clearing the cache is what makes GetAllList reflect the new row on its next
                // call.
                RemoveCacheList();
                CreateLog(model, null, ActionsType.Add, Core.I18n.T("员工类别新增"), "", result);
                return new ToResultJson(1, "000000");
            }
            CreateLog(model, null, ActionsType.Add, Core.I18n.T("员工类别新增"), "", result);
            return new ToResultJson(0, "000000", "添加数据失败");

        }
        public ToResultJson Update(StaffClassDto model)
        {
            // The lookup only sees undeleted classes, so a soft-deleted id falls through to the
            // not-found result.
            var _model = GetAllList().FirstOrDefault(p => p.Id == model.Id);
            // The record being edited is excluded from the check, and the incoming name is trimmed
            // before comparing. For example, input " Driver" matches another class named "Driver"
            // and is rejected, yet the untrimmed value is what gets stored.
            if (GetAllList().Where(x => x.ClassName == model.ClassName.Trim() && x.Id != model.Id).Count() > 0)
            {
                return new ToResultJson(0, "000000", "添加的名称重复");
            }
            if (_model != null)
            {
                // Takes a snapshot of the prior values before the fields are overwritten, so the
                // log can record the before and after state.
                var old = _model.DeepCopyByReflect();
                _model.ClassName = model.ClassName;
                _model.Remark = model.Remark;
                _model.Modify(_WorkContext.User);
                _StaffClassRepository.Update(_model);
                byte result = (byte)(_UnitOfWork.Commit() ? 1 : 0);
                if (result == 1)
                {
                    RemoveCacheList();
                    CreateLog(old, model, ActionsType.Update, Core.I18n.T("员工类别修改"));
                    return new ToResultJson(1, "000000");
                }
                CreateLog(old, model, ActionsType.Update, Core.I18n.T("员工类别修改"), "", result);
                return new ToResultJson(0, "000000", "添加数据失败");
            }
            return new ToResultJson(0, "000000", "修改的员工未找到");
        }
        public ToResultJson Delete(string id)
        {
            var _model = GetAllList().FirstOrDefault(p => p.Id == id);
            if (_model == null)
            {
                return new ToResultJson(0, "000000", "删除的分类未找到");
            }
            // Deletion is refused while any undeleted staff member of the current company still
            // references this class.
            if (_StaffInfoRepository.GetAll().Where(x => x.ClassID == id && x.CompID == _WorkContext.CompID && x.IsDelete == 0).Count() > 0)
            {
                return new ToResultJson(0, "000000", "您删除的分类下有员工");
            }
            // The entity is saved through Update rather than a repository delete, so the row
            // remains. GetAllList then hides it once its IsDelete flag is nonzero.
            _model.Remove(_WorkContext.User);
            _StaffClassRepository.Update(_model);
            byte result = (byte)(_UnitOfWork.Commit() ? 1 : 0);
            if (result == 1)
            {
                RemoveCacheList();
                CreateLog(_model, null, ActionsType.Delete, Core.I18n.T("员工类别删除"));
                return new ToResultJson(1, "000000");
            }
            CreateLog(_model, null, ActionsType.Delete, Core.I18n.T("员工类别删除"), "", result);
            return new ToResultJson(0, "000000", "添加数据失败");
        }
        public List<StaffClassBaseDto> BaseList()
        {
            return GetAllList().Select(p => new StaffClassBaseDto()
            {
                Id = p.Id,
                ClassName = p.ClassName
            }).ToList();
        }

        public List<StaffClassAPIDto> BaseApiList()
        {
            return GetAllList().Select(p => new StaffClassAPIDto()
            {
                Id = p.Id,
                ClassName = p.ClassName,
                Remark = p.Remark,
            }).ToList();
        }
        /// <summary>
        /// pageIndex is 1-based: pageIndex 3 with pageSize 10 skips 20 rows and takes 10. records
        /// is the filtered count before paging.
        /// </summary>
        public List<StaffClassDto> PageList(int pageIndex, int pageSize, out int records, string className = null, string remark = null)
        {
            var allList = GetAllList();
            IEnumerable<Domain.Entities.StaffClass> entities = allList.AsEnumerable();
            if (!string.IsNullOrEmpty(className))
            {
                entities = entities.Where(p => p.ClassName.Contains(className));
            }
            if (!string.IsNullOrEmpty(remark))
            {
                // Remark can be null, so it is checked before Contains. Both filters are
                // case-sensitive substring matches.
                entities = entities.Where(p => p.Remark != null && p.Remark.Contains(remark));
            }
            records = entities.Count();
            return entities.OrderBy(p => p.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(p => new StaffClassDto()
            {
                Id = p.Id,
                ClassName = p.ClassName,
                Remark = p.Remark,

            }).ToList();
        }
        /// <summary>
        /// When no class matches, this returns an empty DTO rather than null, unlike FindByName.
        /// </summary>
        public StaffClassBaseDto FindById(string id)
        {
            var entity = GetAllList().FirstOrDefault(p => p.Id == id);
            var dto = new StaffClassBaseDto();
            if (entity != null)
            {
                dto.InjectFrom(entity);
            }
            return dto;
        }
        public StaffClassDto FindByName(string name)
        {
            var entity = GetAllList().FirstOrDefault(p => p.ClassName == name);
            if (entity != null)
            {
                var dto = new StaffClassDto();
                dto.InjectFrom(entity);
                return dto;
            }
            return null;
        }

        /// <summary>
        /// With includeDelete set, the cached list is returned as is, soft-deleted rows included.
        /// </summary>
        public List<Domain.Entities.StaffClass> GetAllList(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return GetCacheList();
            }
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }
        public void RemoveCacheList()
        {
            // This key must match the one built in GetCacheList; the company code is lowercased in
            // both places.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:StaffClass:All");
        }
        private List<Domain.Entities.StaffClass> GetCacheList()
        {
            // On a miss, the factory loads every row for the current company, deleted ones
            // included, and caches the result under the company's key.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:StaffClass:All", () => _StaffClassRepository.Get(p => p.CompID == _WorkContext.CompID));
        }

    }
}
