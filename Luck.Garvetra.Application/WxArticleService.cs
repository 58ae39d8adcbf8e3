/*
 * Manages a company's articles: a paged list read from a per-company cache, lookups by id, by
 * category or through a reply message, a duplicate-title check, and create, update and delete.
 * Every repository query filters on the current work context's CompID, so callers only reach their
 * own company's rows. SaveArticle and DelArticle commit through the shared unit of work, log the
 * outcome with CreateLog, and then call RemoveCacheList. The next GetWxArticlePage then rebuilds
 * the cached list through GetList. The other read methods query the repositories directly and do
 * not use the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using System.Linq.Expressions;
using Luck.Garvetra.Domain.Repository;
using Luck.Common.Extensions;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微文章服务类
    /// </summary>
    public class WxArticleService : ServiceBase
    {
        /// <summary>获取或设置 微文章仓储接口。</summary>
        private readonly IWxArticleRepository _Wx_articleRepository;

        /// <summary>获取或设置 回复设置仓储接口。</summary>
        private readonly IWxReplyMsgRepository _wx_reply_msgRepository;

        /// <summary>
        /// 构造服务类
        /// </summary>
        /// <param name="_WorkContext"></param>
        public WxArticleService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Both repositories are built on the same write and read contexts of the base class's
            // unit of work, and the write methods persist their repository changes by calling
            // _UnitOfWork.Commit afterwards.
            _Wx_articleRepository = new WxArticleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _wx_reply_msgRepository = new WxReplyMsgRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 查询微文章列表（分页）
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxArticleListDto> GetWxArticlePage(int page, int rows, out int total)
        {            
            // The cached list holds every article of the company, so paging is done in memory, and
            // the list reflects writes only after RemoveCacheList has run.
            var wx_article = GetCacheList();
            // The total is counted before paging, so the caller can work out the number of pages.
            total = wx_article.Count();
            // Articles are ordered by Title descending; for page 3 with rows 10 the query skips 20
            // and takes 10, and a page below 1 makes the skip negative, which Skip treats as zero.
            var result = wx_article.OrderByDescending(p => p.Title).Skip((page - 1) * rows).Take(rows).Select(p => new WxArticleListDto
            {
                Id = p.Id,
                Title = p.Title,
                Author = p.Author,
                TypeId = p.TypeId
            }).ToList();           
            return result;
        }

        /// <summary>
        /// 获取微文章
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public WxArticleDto GetWxArticleInfo(string Id)
        {
            // If no article has this Id in the current company, the method returns null; otherwise
            // InjectFrom copies the properties whose names match onto a new DTO.
            WxArticle model = _Wx_articleRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            WxArticleDto modelDto = null;
            if (model != null)
            {
                modelDto = new WxArticleDto();
                modelDto.InjectFrom(model);
            }
            return modelDto;
        }

        /// <summary> 标题是否存在 </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool IsExistTitle(WxArticleDto model)
        {
            bool isExist = false;
            // A model without an Id is a new article, so any article in the company with the same
            // title counts as a clash; for an existing article its own row is excluded, so saving
            // it with an unchanged title is allowed.
            if (string.IsNullOrEmpty(model.Id))
            {
                if (_Wx_articleRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Title == model.Title))
                {
                    isExist = true;
                }
            }
            else
            {
                if (_Wx_articleRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Title == model.Title && p.Id != model.Id))
                {
                    isExist = true;
                }
            }
            return isExist;
        }

        /// <summary>
        /// 保存微文章设置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveArticle(WxArticleDto model)
        {
            ToResultJson res = new ToResultJson();
            // A title clash returns status 0 with code 150101 before anything is written, and the
            // cache is left as it is.
            if (IsExistTitle(model))
            {
                return new ToResultJson(0, "150101");
            }
            WxArticle info = new WxArticle();
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                //添加
                info.InjectFrom(model);
                // A new article gets a generated id, and CompID comes from the work context,
                // overriding whatever InjectFrom copied; IsRead starts at 0 and CreateTime is
                // stored as a formatted local-time string.
                info.Id = IdWorker.Current.nextId();
                info.CompID = _WorkContext.CompID;
                info.IsRead = 0;
                info.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                _Wx_articleRepository.Create(info);
                // Status is 1 when the commit succeeds and 0 when it fails; a failure also sets
                // code 009902.
                res.status = _UnitOfWork.Commit() ? 1 : 0;
                if (res.status != 1)
                {
                    res.code = "009902";
                    res.msg = "添加失败！";
                }
                else
                {
                    res.msg = "添加成功！";
                }
                // The log entry is written whether or not the commit succeeded, with the status
                // passed as a byte; an insert has no previous entity.
                CreateLog(null, model, ActionsType.Insert, I18n.T("添加微文章"), "", (byte)res.status);
            }
            else
            {
                //更新           
                info = _Wx_articleRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == model.Id);
                // An Id that does not match an article in this company returns code 150102 without
                // a write.
                if (info == null)
                {
                    return new ToResultJson(0, "150102");
                }
                // The snapshot must be taken before the assignments below, so the log can compare
                // the old values with the new ones.
                var oldEntity = info.DeepCopyByReflect();
                // Only these fields are copied from the model; Id, CompID, IsRead and CreateTime
                // keep their stored values.
                info.Title = model.Title;
                info.Author = model.Author;
                info.Content = model.Content;
                info.TypeId = model.TypeId;
                info.UrlImage = model.UrlImage;
                info.Synopsis = model.Synopsis;
                info.ArticleCategoryId = model.ArticleCategoryId;
                info.Sort = model.Sort;
                _Wx_articleRepository.Update(info);
                res.status = _UnitOfWork.Commit() ? 1 : 0;
                if (res.status != 1)
                {
                    res.code = "009902";
                    res.msg = "修改失败！";
                }
                else
                {
                    res.msg = "修改成功！";
                }
                CreateLog(oldEntity, info, ActionsType.Update, I18n.T("修改微文章信息"), "", (byte)res.status);
            }
            // The cache is cleared after both the insert and the update, even when the commit
            // fails, but not on the early returns above.
            RemoveCacheList();
            return res;
        }

        /// <summary>
        /// 删除微文章
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DelArticle(string Id)
        {
            ToResultJson result = new ToResultJson();
            WxArticle info = _Wx_articleRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            // A missing article or one with a blank Id returns code 150103 without a delete.
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "150103");
            }
            _Wx_articleRepository.Delete(info);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 0)
            {
                result.code = "009902";
            }
            // The message joins the translated action text with a translated success or failure
            // word, and it is also passed to the log.
            result.msg = $"{I18n.T("删除微文章")}{(result.status == 1 ? I18n.T("成功") : I18n.T("失败"))}";
            CreateLog(null, info, ActionsType.Delete, I18n.T("删除微文章"), result.msg, (byte)result.status);
            RemoveCacheList();
            return result;
        }

        /// <summary> 文章下拉列表 </summary>
        /// <returns></returns>
        public List<WxArticleOptionItemDto> GetArticleList()
        {
            // The dropdown list reads the repository directly, so it does not depend on the cache
            // state.
            var _entities = _Wx_articleRepository.Get(p => p.CompID == _WorkContext.CompID);
            var result = _entities.Select(p => new WxArticleOptionItemDto
            {
                Id = p.Id,
                Title = p.Title,
                ArticleCategoryId = p.ArticleCategoryId
            }).ToList();
            return result;
        }

        /// <summary>
        /// 按文章分类ID查询列表
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public List<WxArticleCategoryItemDto> GetWxArticleListByCategoryID(string categoryId)
        {
            var _entities = _Wx_articleRepository.Get(p => p.CompID == _WorkContext.CompID && p.ArticleCategoryId == categoryId);
            var result = _entities.Select(p => new WxArticleCategoryItemDto
            {
                Id = p.Id,
                Title = p.Title,
                UrlImage = p.UrlImage
            }).ToList();
            return result;
        }

        /// <summary>
        /// 根据文章Id查询指定文章内容
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WxArticleItemDto GetWxArticleInfoID(string id)
        {
            WxArticle model = _Wx_articleRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            WxArticleItemDto modelDto = null;
            if (model != null)
            {
                modelDto = new WxArticleItemDto();
                modelDto.InjectFrom(model);
            }
            return modelDto;
        }

        /// <summary>
        /// 根据消息回复ID查询文章
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public WxArticleItemDto GetWxArticleByReplyMsgID(string msgId)
        {
            // Unlike GetWxArticleInfoID, this method returns an empty DTO rather than null when
            // the reply or its article is not found.
            WxArticleItemDto model = new WxArticleItemDto();
            //查询消息回复
            var replyInfo = _wx_reply_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == msgId);
            if (replyInfo != null)
            {
                // The reply's SId is used as the article Id, still limited to the current company.
                var info = _Wx_articleRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == replyInfo.SId);
                if (info != null)
                {
                    model = new WxArticleItemDto();
                    model.InjectFrom(info);
                }
            }
            return model;
        }

        /// <summary>
        /// 根据文章ID及文章分类查询该文章之外的相同分类文章列表
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<WxArticleCategoryItemDto> GetWxArticleByExceptId(string id)
        {
            List<WxArticleCategoryItemDto> list = new List<WxArticleCategoryItemDto>();
            var articleInfo = _Wx_articleRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            if (articleInfo != null)
            {
                var categoryId = articleInfo.ArticleCategoryId;
                // The result is the other articles in the same category as the given one; if that
                // article does not exist, the list is empty.
                var _entities = _Wx_articleRepository.Get(p => p.CompID == _WorkContext.CompID && p.ArticleCategoryId == categoryId && p.Id != id);
                list = _entities.Select(p => new WxArticleCategoryItemDto
                {
                    Id = p.Id,
                    Title = p.Title,
                    ArticleCategoryId = p.ArticleCategoryId,
                }).ToList();
            }
            return list;
        }

        /// <summary> 获取微文章缓存列表 </summary>
        /// <returns></returns>
        public List<WxArticle> GetCacheList()
        {
            // The cache key is the lowercased company code plus a fixed suffix, and GetList
            // supplies the full company list for that key.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:WxArticle:All", () =>
            {
                return GetList();
            });
        }

        /// <summary> 刷新微文章缓存列表 </summary>
        public void RemoveCacheList()
        {
            // This key must match the one built in GetCacheList, or stale lists would stay cached.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:WxArticle:All");
        }
        private List<WxArticle> GetList()
        {
            return _Wx_articleRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
    }
}
