/*
 * Keeps one company's article categories: paged and list reads, lookup by id, add or edit with a
 * title check, and delete that is refused while articles still point at the category. Every query
 * is filtered by _WorkContext.CompID. The paged read goes through a cache entry keyed by the
 * lower-cased CompCode and filled from GetList. Save and delete stage changes in a repository,
 * call _UnitOfWork.Commit, set status from its result, write a log entry through CreateLog, and
 * then remove the cache entry so the next paged read reloads from the database.
 */
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System.Collections.Generic;
using System.Linq;
using Omu.ValueInjecter;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    public class WxArticleCategoryService : ServiceBase
    {
        #region
        /// <summary>
        /// Both repositories are built over the same unit-of-work contexts, so one
        /// _UnitOfWork.Commit persists whatever was staged through either of them.
        /// </summary>
        private readonly IWxArticleCategoryRepository _wx_article_categoryRepository;
        private readonly IWxArticleRepository _Wx_articleRepository;
        public WxArticleCategoryService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _wx_article_categoryRepository = new WxArticleCategoryRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _Wx_articleRepository = new WxArticleRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }
        #endregion

        /// <summary>
        /// 得到微文章类别分页
        /// </summary>
        public List<WxArticleCategoryDto> GetArticleCategoryPage(int page, int rows, out int total)
        {
            // The count is taken on the whole company list before paging, so total is the number
            // of categories, not the number returned.
            var list = GetCacheList();
            total = list.Count();
            // Rows are ordered by Title, descending, before paging; with page 3 and rows 10 the
            // first 20 are skipped and the next 10 are mapped to DTOs.
            return list.OrderByDescending(p => p.Title).Skip((page - 1) * rows).Take(rows).Select(p => new WxArticleCategoryDto()
            {
                Id = p.Id,
                Title = p.Title,
                Description = p.Description,
                Image = p.Image,
                Sort = p.Sort,
                IsShow = p.IsShow
            }).ToList();
        }

        /// <summary>
        /// 得到微文章类别dto
        /// </summary>
        public WxArticleCategoryDto GetArticleCategoryInfo(string Id)
        {
            // Matching on CompID as well as Id means an Id from another company finds nothing and
            // the method returns null.
            var info = _wx_article_categoryRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            WxArticleCategoryDto dto = null;
            if (info != null)
            {
                dto = new WxArticleCategoryDto();
                // InjectFrom copies the properties whose names and types match from the entity
                // onto the new DTO.
                dto.InjectFrom(info);
            }
            return dto;
        }

        ///<summary>
        ///是否存在该类别 
        ///</summary>
        public bool IsExistTitle(WxArticleCategoryDto model)
        {
            bool flag = false;
            // An empty Id means a new category, so any row in the company with the same title is a
            // clash.
            if (string.IsNullOrEmpty(model.Id))
            {
                if (_wx_article_categoryRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Title == model.Title))
                {
                    flag = true;
                }
            }
            else
            {
                // When editing, the category's own row is left out. Saving "News" unchanged on its
                // own record finds no clash, but renaming it to a title another row already uses
                // does.
                if (_wx_article_categoryRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Title == model.Title && p.Id != model.Id))
                {
                    flag = true;
                }
            }
            return flag;
        }


        /// <summary>
        /// 添加修改
        /// </summary>
        public ToResultJson SaveArticleCategory(WxArticleCategoryDto model)
        {
            ToResultJson result = new ToResultJson();
            //判断相同类别
            if (IsExistTitle(model))
            {
                // A duplicate title returns before anything is staged, committed, logged or
                // removed from the cache.
                return new ToResultJson(ResultCodeDefine.Fail, "150001");
            }
            WxArticleCategory Wx_article_categoryinfo = new WxArticleCategory();
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                //添加
                Wx_article_categoryinfo.InjectFrom(model);
                // Id and CompID are set after InjectFrom, so values the DTO carried for them are
                // overwritten by a new generated id and the current company.
                Wx_article_categoryinfo.Id = IdWorker.Current.nextId();
                Wx_article_categoryinfo.CompID = _WorkContext.CompID;
                _wx_article_categoryRepository.Create(Wx_article_categoryinfo);
                // The commit result becomes the status byte that is checked below and passed to
                // CreateLog.
                result.status = (byte)(_UnitOfWork.Commit() ? ResultCodeDefine.Success : ResultCodeDefine.Fail);
                if (result.status != ResultCodeDefine.Success)
                {
                    result.code = "009902";//操作失败
                    result.msg = "添加失败！";
                }
                else
                {
                    result.msg = "添加成功！";
                }
                // An add is logged with no previous value and with the submitted DTO as the new
                // value.
                CreateLog(null, model, ActionsType.Add, I18n.T("添加微文章类别"), "", (byte)result.status);
            }
            else
            {
                //编辑
                Wx_article_categoryinfo = _wx_article_categoryRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == model.Id);
                // Editing needs a row with this Id in the current company; otherwise the method
                // returns without changing anything.
                if (Wx_article_categoryinfo == null)
                {
                    return new ToResultJson(ResultCodeDefine.Fail, "150002");
                }
                // The copy is taken before any field is assigned, so the log records the values as
                // they were before the edit.
                var log = Wx_article_categoryinfo.DeepCopyByReflect();
                // Only these five fields come from the DTO; the stored Id and CompID stay as they
                // were.
                Wx_article_categoryinfo.Title = model.Title;
                Wx_article_categoryinfo.Description = model.Description;
                Wx_article_categoryinfo.Image = model.Image;
                Wx_article_categoryinfo.Sort = model.Sort;
                Wx_article_categoryinfo.IsShow = model.IsShow;
                _wx_article_categoryRepository.Update(Wx_article_categoryinfo);

                result.status = (byte)(_UnitOfWork.Commit() ? ResultCodeDefine.Success : ResultCodeDefine.Fail);
                if (result.status != ResultCodeDefine.Success)
                {
                    result.code = "009902";//操作失败
                    result.msg = "修改失败！";
                }
                else
                {
                    result.msg = "修改成功！";
                }
                CreateLog(log, Wx_article_categoryinfo, ActionsType.Update, I18n.T("修改微文章类别"), "", (byte)result.status);
            }
            // Reached after either branch, whatever the commit result, so the cached list is
            // dropped after every attempted save that passed the checks.
            RemoveCacheList();
            return result;
        }

        /// <summary>
        /// 删除微文章类别
        /// </summary>
        public ToResultJson DeleteArticleCategory(string Id)
        {
            ToResultJson result = new ToResultJson();
            var Wx_article_categoryResult = _wx_article_categoryRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            // A missing row, or one with a blank Id, stops the delete before the article check.
            if (Wx_article_categoryResult == null || string.IsNullOrWhiteSpace(Wx_article_categoryResult.Id))
            {
                return new ToResultJson(ResultCodeDefine.Fail, "150004");

            }
            //检查文章是否存在此类别
            if (_Wx_articleRepository.Contains(p => p.ArticleCategoryId == Wx_article_categoryResult.Id && p.CompID==_WorkContext.CompID))
            {
                // A category that still has articles in this company is not deleted, so articles
                // never point at a removed category.
                return new ToResultJson(ResultCodeDefine.Fail, "150003");
            }
            _wx_article_categoryRepository.Delete(Wx_article_categoryResult);
            result.status = (byte)(_UnitOfWork.Commit() ? ResultCodeDefine.Success : ResultCodeDefine.Fail);
            if (result.status == ResultCodeDefine.Fail)
            {
                result.code = "009902";//操作失败
            }
            // The message joins two translated parts, for example the translated text for deleting
            // a category followed by the translated text for success or failure.
            result.msg = I18n.T("删除微文章类别") + (result.status == ResultCodeDefine.Success ? I18n.T("成功") : I18n.T("失败"));

            // The deleted entity is logged as the new value, with no previous value, together with
            // the message built above.
            CreateLog(null, Wx_article_categoryResult, ActionsType.Delete, I18n.T("删除微文章类别"), result.msg, (byte)result.status);
            RemoveCacheList();
            return result;
        }


        /// <summary>
        /// 得到微文章类别
        /// </summary>
        public List<WxArticleCategoryOptionItemDto> BaseWxArticleCategoryList()
        {
            // Reads straight from the repository rather than the cache and keeps only Id and Title
            // for option lists.
            return _wx_article_categoryRepository.Get(p => p.CompID == _WorkContext.CompID, null, true).Select(p => new WxArticleCategoryOptionItemDto()
            {
                Id = p.Id,
                Title = p.Title
            }).ToList();
        }

        /// <summary>
        /// 得到文段类别列表
        /// </summary>
        public List<WxArticleCategoryOptionItemsDto> GetArticleCategoryList()
        {
            // Same repository read as above, but IsShow is also kept so callers can tell visible
            // categories from hidden ones.
            return _wx_article_categoryRepository.Get(p => p.CompID == _WorkContext.CompID, null, true).Select(p => new WxArticleCategoryOptionItemsDto()
            {
                Id = p.Id,
                Title = p.Title,
                IsShow = p.IsShow
            }).ToList();

        }


        /// <summary>
        /// 得到微文章类别
        /// </summary>
        public List<WxArticleCategoryListDto> GetWxArticleCategoryList()
        {
            // Returns the fields needed to display a category list, again read from the repository
            // and not from the cache.
            return _wx_article_categoryRepository.Get(p => p.CompID == _WorkContext.CompID, null, true).Select(p => new WxArticleCategoryListDto()
            {
                Id = p.Id,
                Title = p.Title,
                Description = p.Description,
                Image = p.Image,

            }).ToList();
        }

        /// <summary>
        /// 获取缓存列表
        /// </summary>
        public List<WxArticleCategory> GetCacheList()
        {
            // With CompCode "ABC" the key is "abc:WxArticleCategory:All", so each company has its
            // own entry; the delegate supplies the list through GetList.
            return LuckCache.CacheInstance.Get(string.Format("{0}:WxArticleCategory:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetList();
            });
        }

        /// <summary>
        /// 移除缓存列表
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must be built the same way as in GetCacheList, or the entry that is read
            // would not be the one removed.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxArticleCategory:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// Loads every category of the current company; this is the source the cache entry is
        /// filled from.
        /// </summary>
        private List<WxArticleCategory> GetList() {
            return _wx_article_categoryRepository.Get(idp => idp.CompID == _WorkContext.CompID, null, false);
        }
    }
}
