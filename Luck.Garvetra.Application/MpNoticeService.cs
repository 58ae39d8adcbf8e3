/*
 * Manages notices with soft deletion and a per-company cached list. Every read goes through
 * GetAll, which filters the cached list built by GetCacheList and GetList, and every successful
 * write clears that cache through RemoveCacheList so later reads reload it. Update and Delete also
 * remove the home-setting notice links for a notice once it is flagged deleted, in the same commit
 * as the notice change. Paged reads count and slice the in-memory list instead of querying the
 * database.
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
    public class MpNoticeService : ServiceBase
    {

        private readonly IMpNoticeRepository _MpNoticeRepository;
        private readonly IMpHomeSettingNoticeRepository _IMpHomeSettingNoticeRepository;
        public MpNoticeService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _MpNoticeRepository = new MpNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IMpHomeSettingNoticeRepository = new MpHomeSettingNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 增删改查
        public ToResultJson Create(MpNoticeInputDto inputDto)
        {
            var result = new ToResultJson();

            var model = new MpNotice();
            model.InjectFrom(inputDto);
            model.Id = IdWorker.Current.nextId();
            // Create and SetTenantId stamp the new notice from the current user before it is
            // added; the commit below persists it.
            model.Create(_WorkContext.User);
            model.SetTenantId(_WorkContext.User);
            this._MpNoticeRepository.Create(model);

            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.添加, I18n.T("公告"), "", (byte)result.status);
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

        public ToResultJson Update(MpNoticeInputDto inputDto)
        {
            var result = new ToResultJson();

            GetAll(false);
            // Only non-deleted notices are searched, so an id that is already soft-deleted returns
            // "250001" as if it did not exist.
            var model = this.GetAll(false).Where(p => p.Id == inputDto.Id).SingleOrDefault();
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }

            // modelOld is taken from the cached entity before InjectFrom applies the input, and is
            // passed to CreateLog as the state before the edit.
            MpNotice modelOld = model.DeepCopyByReflect();
            model = model.DeepCopyByReflect();
            model.InjectFrom(inputDto);
            model.Modify(_WorkContext.User);
            this._MpNoticeRepository.Update(model);
            // An update whose input sets IsDelete to 1 acts as a delete and also removes the
            // home-setting rows that point to this notice, in the same commit.
            if (model.IsDelete == 1)
            {
                _IMpHomeSettingNoticeRepository.Delete(m => m.CompID == _WorkContext.CompID && m.NoticeID == model.Id);
            }

            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            CreateLog(modelOld, model, ActionsType.修改, I18n.T("公告"), "", (byte)result.status);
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

        public ToResultJson Delete(string id)
        {
            var result = new ToResultJson();

            var model = GetAll(false).FirstOrDefault(p => p.Id == id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }
            // Remove marks the entity through the current user; the links are deleted only if
            // IsDelete ends up as 1, and the row itself stays in place because Update is called,
            // not a repository delete.
            model.Remove(_WorkContext.User);
            this._MpNoticeRepository.Update(model);
            if (model.IsDelete == 1)
            {
                _IMpHomeSettingNoticeRepository.Delete(m => m.CompID == _WorkContext.CompID && m.NoticeID == model.Id);
            }
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.删除, I18n.T("公告"), "", (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                RemoveCacheList();
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// A non-blank key keeps notices whose Title contains it, which is case-sensitive under
        /// string.Contains; total is the count after filtering and before paging.
        /// </summary>
        public List<MpNoticeOutputDto> GetByPaged(int page, int rows, out int total, string key)
        {
            List<MpNotice> list = new List<MpNotice>();
            if (!string.IsNullOrWhiteSpace(key))
            {
                list = GetAll(false).Where(m => m.Title.Contains(key)).ToList();
            }
            else
            {
                list = this.GetAll(false);
            }

            total = list.Count;
            // Page numbers start at 1: with page 3 and rows 10 it skips 20 and takes 10, and a
            // page past the end yields an empty list.
            var query = list.Skip((page - 1) * rows).Take(rows).ToList().Select(m => new MpNoticeOutputDto()
            {
                Id = m.Id,
                Content = m.Content,
                Title = m.Title,
                IsTop = m.IsTop.ToString(),
                IsDelete = m.IsDelete,
                NoticeTime = m.NoticeTime,
                CreateTime = m.CreateTime
            }).ToList();
            return query;
        }
        public List<MpNoticeListDto> GetMpNoticeByPaged(int page, int rows, out int total)
        {
            // Pinned notices come first because IsTop is sorted descending, then newer NoticeTime
            // values within each group, before the same slicing as GetByPaged.
            var list = GetAll(false).OrderByDescending(p => p.IsTop).ThenByDescending(p => p.NoticeTime).ToList();

            total = list.Count;
            var query = list.Skip((page - 1) * rows).Take(rows).ToList().Select(m => new MpNoticeListDto()
            {
                Id = m.Id,
                Title = m.Title,
                NoticeTime = m.NoticeTime
            }).ToList();
            return query;
        }

        public MpNoticeInfoDto GetMpNoticeInfo(string id)
        {
            var model = GetAll(false).FirstOrDefault(p => p.Id == id);
            var result = new MpNoticeInfoDto();
            // An unknown or deleted id returns an empty DTO instead of null, so callers check its
            // Id rather than testing for null.
            if (null != model && !string.IsNullOrWhiteSpace(model.Id))
            {
                result.InjectFrom(model);
            }
            return result;
        }

        public MpNoticeOutputDto GetByID(string id)
        {
            var model = GetAll(false).FirstOrDefault(p => p.Id == id);
            var result = new MpNoticeOutputDto();
            if (null != model && !string.IsNullOrWhiteSpace(model.Id))
            {
                result.Id = model.Id;
                result.IsTop = model.IsTop.ToString();
                result.Title = model.Title;
                result.NoticeImg = model.NoticeImg;
                result.Content = model.Content;
                result.IsDelete = model.IsDelete;
                result.NoticeTime = model.NoticeTime;
            }
            return result;
        }


        /// <summary>
        /// With includeDelete false this builds a new filtered list holding only IsDelete == 0
        /// rows; with true it returns the cached list itself.
        /// </summary>
        public List<MpNotice> GetAll(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return this.GetCacheList();
            }
            else
            {
                return this.GetCacheList().Where(p => p.IsDelete == 0).ToList();
            }
        }
        #endregion 增删改查

        #region 业务逻辑
        /// <summary>
        /// 移除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            string cacheKey = $"{_WorkContext.CompCode.ToLower()}:MpNotice:All";
            LuckCache.CacheInstance.Remove(cacheKey);
        }

        #region 缓存 MpNotice
        private List<MpNotice> GetCacheList()
        {
            var cacheKey = $"{_WorkContext.CompCode.ToLower()}:MpNotice:All";
            // Keyed by the lower-cased CompCode, so one company's notices share a single entry
            // across requests until RemoveCacheList clears it.
            return LuckCache.CacheInstance.Get(cacheKey, () => { return GetList(); });
        }
        #endregion

        #region 用到的数据 MpNotice

        private List<MpNotice> GetList()
        {
            return _MpNoticeRepository.Get(p => p.CompID == _WorkContext.CompID).ToList();
        }
        #endregion


        #endregion 业务逻辑
    }
}
