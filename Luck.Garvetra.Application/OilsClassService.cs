/*
 * Keeps one restriction record per oil class for the current company in step with the full oil
 * class catalogue, serves those records from a cache, and lets each record's member-level limit be
 * edited. Every read goes through GetAll, which asks the cache for a key built from the
 * lower-cased company code and passes GetList as the loader. Both writers, the sync and the
 * update, commit the unit of work and then remove that key so the next read loads from the
 * repository again. The paged list and the select list look up each record's ClassID in the
 * catalogue to fill in class names.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Omu.ValueInjecter;
using Luck.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 禁用油品业务类
    /// </summary>
    public class OilsClassService : ServiceBase
    {
        #region 变量
        /// <summary>
        /// 禁用油品仓储
        /// </summary>
        private readonly IOilsClassRepository _OilsClassRepository;
        #endregion

        #region 构造函数
        /// <summary>
        /// 初始化类<see cref="OilsClassService"/>的新实例.
        /// </summary>
        /// <param name="_WorkContext">工作实体</param>
        public OilsClassService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The repository is given both the unit of work's write context and its read context,
            // so the Create and Update calls below are persisted by _UnitOfWork.Commit.
            _OilsClassRepository = new OilsClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 禁油分类同步
        /// </summary>
        /// <returns></returns>
        public void OilsClassSynchronization()
        {
            List<OilsClassInfo> oilClassList = new OilsService().GetOilClassAll(false);
            // Reads the company's records from the repository rather than from GetAll, so existing
            // records are not judged against the cached list.
            List<OilsClass> entities = _OilsClassRepository.Get(p => p.CompID == _WorkContext.CompID, null, true).ToList();
            string calssName = string.Empty;
            bool isUpdate = false;
            foreach (var item in oilClassList)
            {
                // A record is added only for catalogue classes whose Id matches no existing
                // ClassID. Existing records are not changed, and records whose class is no longer
                // in the catalogue are not removed.
                if (entities.Where(p => p.ClassID == item.Id).Any() == false)
                {
                    isUpdate = true;
                    OilsClass entity = new OilsClass();
                    entity.Id = IdWorker.Current.nextId(false, 0L);
                    entity.ClassID = item.Id;
                    // New records start with LimitLevelWay 1 and an empty LimitLevel, which
                    // GetLevelName shows as 全部等级.
                    entity.LimitLevelWay = 1;
                    entity.LimitLevel = string.Empty;
                    entity.Create(_WorkContext.User);
                    _OilsClassRepository.Create(entity);
                    // Collects the added class names for the log text, so adding classes A and
                    // then B gives "A,B".
                    if (string.IsNullOrEmpty(calssName))
                    {
                        calssName += item.ClassName;
                    }
                    else
                    {
                        calssName = calssName + "," + item.ClassName;
                    }
                }
            }
            // If every class already had a record, nothing is committed, the cache is kept and no
            // log is written.
            if (isUpdate)
            {
                // The cache is removed and the log is written whether or not the commit succeeds;
                // the log status is 1 on success and 0 on failure.
                var i = _UnitOfWork.Commit() ? 1 : 0;
                RemoveCacheList();
                CreateLog(null, null, ActionsType.Add, I18n.T("油品限制", "zh_CN"), string.Format("同步油品分类【{0}】", calssName), (byte)i);
            }
        }
        /// <summary>
        /// 禁用油品信息列表展示页面数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<OilsClassListDto> GetByPaged(int page, int rows, out int total)
        {
            //获取数据列表
            var entities = GetAll().AsEnumerable();
            // The total counts every cached record for the company before paging.
            total = entities.Count();
            List<OilsClassInfo> oilClassList = new OilsService().GetOilClassAll(false);
            // The newest CreateTime comes first, and paging is 1-based: page 3 with 10 rows skips
            // 20 records and takes 10. The class name is empty when the ClassID is not in the
            // catalogue.
            var dataList = entities.ToList().OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).Select(p =>
            {
                return new OilsClassListDto()
                {
                    Id = p.Id,
                    ClassID = p.ClassID,
                    ClassName = oilClassList.Where(o => o.Id == p.ClassID).FirstOrDefault() != null ? oilClassList.Where(o => o.Id == p.ClassID).FirstOrDefault().ClassName : "",
                    LimitLevelWay = p.LimitLevelWay,
                    LimitLevel = p.LimitLevel,
                    LimitLevelName = GetLevelName(p.LimitLevel),
                };
            });
            return dataList.ToList();
        }
        /// <summary>
        /// 通过等级ID，获取会员等级名称
        /// </summary>
        /// <param name="levelIds"></param>
        /// <returns></returns>
        public string GetLevelName(string levelIds)
        {
            // The level list is loaded on every call, so the paged list loads it once for each row
            // on the page.
            var levelList = new MemberLevelService(_WorkContext).GetAllWithOutTourist();
            string levelName = string.Empty;
            if (!string.IsNullOrEmpty(levelIds))
            {
                // Empty segments and IDs with no matching level are skipped. Matching names are
                // joined with 、, so "1,,2" gives the names of levels 1 and 2, if both exist. If no
                // ID matches, an empty string is returned, which is different from the 全部等级
                // returned for a null or empty input.
                var ids = levelIds.Split(',');
                if (ids.Length > 0)
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        string levelId = ids[i];
                        if (!string.IsNullOrEmpty(levelId))
                        {
                            var level = levelList.Where(p => p.Id == levelId).FirstOrDefault();
                            if (level != null)
                            {
                                if (string.IsNullOrEmpty(levelName))
                                {
                                    levelName += level != null ? level.LevelName : "";
                                }
                                else
                                {
                                    levelName = levelName + "、" + (level != null ? level.LevelName : "");
                                }
                            }
                        }
                    }

                }
            }
            else
            {
                levelName = "全部等级";
            }
            return levelName;
        }
        /// <summary>
        /// 更新禁油分类信息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>

        public ToResultJson UpdateOilClass(OilsClassDto inputDto)
        {
            ToResultJson resultJson = new ToResultJson();
            // Looks the record up in the cached list. A missing Id returns status 0 with code
            // 290104 before anything is changed.
            var entity = GetByID(inputDto.Id);
            if (entity == null)
                return new ToResultJson(0, "290104");
            // The copy is taken before the DTO is injected, so the log records both the old values
            // and the new ones.
            var oldOilsClass = entity.DeepCopyByReflect();
            // Copies the DTO's values onto the entity wherever property names match, including Id.
            entity.InjectFrom(inputDto);
            entity.Modify(_WorkContext.User);
            _OilsClassRepository.Update(entity);
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whatever the commit result. The cache is cleared and code 000000
            // is returned only after a successful commit; otherwise code 009902 is returned.
            CreateLog(oldOilsClass, entity, ActionsType.UPDATE, I18n.T("油品限制", "zh_CN"), string.Format("修改油品限制【{0}】", entity.Id), (byte)resultJson.status);
            if (resultJson.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 获取禁用油品的下拉列表
        /// </summary>
        /// <returns></returns>
        public List<OilsClassSelectDto> GetOilsClassSelectList()
        {
            List<OilsClassInfo> oilClassList = new OilsService().GetOilClassAll(false);
            var entities = GetAll().AsEnumerable();
            var dataList = entities.Select(p =>
            {
                return new OilsClassSelectDto
                {
                    ClassID = p.ClassID,
                    ClassName = oilClassList.Where(o => o.Id == p.ClassID).FirstOrDefault() != null ? oilClassList.Where(o => o.Id == p.ClassID).FirstOrDefault().ClassName : ""
                };
            }).OrderBy(p => p.ClassID);

            return dataList.ToList();
        }
        #endregion

        #region 全局方法
        /// <summary>
        /// 通过表主键获取禁用油品
        /// </summary>
        /// <param name="id">禁用油品主键</param>
        /// <returns></returns>
        public OilsClass GetByID(string id)
        {
            // Searches the cached list and returns null when no record has this Id.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }
        /// <summary>
        /// 禁用油品实体集合
        /// </summary>
        /// <returns></returns>
        public List<OilsClass> GetAll()
        {
            return GetCacheList();
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // This key must stay identical to the one built in GetCacheList, or removing it would
            // not make the next read reload.
            LuckCache.CacheInstance.Remove(string.Format("{0}:OilsClass:All", _WorkContext.CompCode.ToLower()));
        }
        /// <summary>
        /// 获取禁用油品分类集合缓存
        /// </summary>
        /// <returns></returns>
        private List<OilsClass> GetCacheList()
        {
            return LuckCache.CacheInstance.Get(string.Format("{0}:OilsClass:All", _WorkContext.CompCode.ToLower()),
                delegate () { return GetList(); });
        }
        /// <summary>
        /// 从数据库获取禁用油品的集合(加载到缓存时调用)
        /// </summary>
        /// <returns></returns>
        private List<OilsClass> GetList()
        {
            // Only the current company's records are loaded; this is the loader that GetCacheList
            // hands to the cache.
            return _OilsClassRepository.Get(p => p.CompID == _WorkContext.CompID, null, false).ToList();
        }
        #endregion
    }
}
