/*
 * Manages a company's member tags: creating, renaming and soft-deleting the tags themselves,
 * assigning them to members, and reading a member's tag history. Tag definitions are read through
 * a per-company cache that GetList fills from the repository. Every successful Create, Update or
 * Delete clears that cache, so the next read reloads from the database. Assignments live in a
 * member-tag table; removing or replacing one first copies it into a deletion table, and the
 * history query merges both tables. Writes are queued through several repositories and saved
 * together by one commit on the shared unit of work.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Server.Application;
    using Luck.Garvetra.Domain;
    using System;
    using System.Collections.Generic;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Domain.Entities;
    using System.Linq;
    using Luck.Common.Extensions;
    using Luck.Garvetra.DTO;
    using Omu.ValueInjecter;
    using Luck.Common.Core;
    using Dapper;

    public class MarketingMemTagService : ServiceBase
    {
        private readonly IMarketingMemTagRepository _MarketingMemTagRepository;
        private readonly IMemberTagRepository _MemberTagRepository;
        private readonly IMemberTagDelRepository _MemberTagDelRepository;
        private readonly IMemCardRepository _MemCardRepository;
        /// <summary>
        /// Targets the read connection string as MySQL; only GetMemTagByPaged uses it, for raw SQL
        /// that merges two tables.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public MarketingMemTagService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Every repository is built on the unit of work's write and read contexts, which is
            // why methods below queue changes through several repositories and save them with a
            // single _UnitOfWork.Commit().
            _MarketingMemTagRepository = new Luck.Garvetra.Domain.Repository.MarketingMemTagRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberTagRepository = new Luck.Garvetra.Domain.Repository.MemberTagRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberTagDelRepository = new Luck.Garvetra.Domain.Repository.MemberTagDelRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemCardRepository = new Luck.Garvetra.Domain.Repository.MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        #region 基本管理
        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="page">当前页</param>
        /// <param name="rows">行数</param>
        /// <param name="tagName">名称</param>
        /// <param name="total">总共数据</param>
        /// <returns>返回结果</returns>
        public List<MarketingMemTagListDto> GetByPaged(int page, int rows, string tagName, out int total)
        {
            // Filtering and paging happen in memory over the cached, non-deleted tags; the name
            // filter is a case-sensitive substring match.
            var query = GetAll().AsEnumerable();
            if (!string.IsNullOrEmpty(tagName))
            {
                query = query.Where(p => p.TagName.Contains(tagName));
            }

            // Counted after the name filter but before paging, so total is the full result size,
            // not the page size.
            total = query.Count();
            // Ids of soft-deleted member cards; assignments held by these members are left out of
            // MemCount.
            var memArr = _MemCardRepository.GetAll(true).Where(p => p.IsDelete == 1).Select(p => p.Id);
            // This query is deferred, so it is evaluated again for each tag on the page when its
            // MemCount is counted.
            var memTaglogs = _MemberTagRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && !memArr.Contains(p.MemID));
            // Newest first with a 1-based page number, e.g. page 3 with rows 10 skips 20 tags and
            // takes the next 10.
            return query.OrderByDescending(p => p.CreateTime).ToList().Skip((page - 1) * rows).Take(rows)
                 .Select(p => new MarketingMemTagListDto
                 {
                     Id = p.Id,
                     TagColor = p.TagColor,
                     TagName = p.TagName,
                     CreateTime = p.CreateTime,
                     MemCount = memTaglogs.Where(o => o.MemTagID == p.Id).Count()
                 }).ToList();
        }

        /// <summary>
        /// 创建标签
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(MarketingMemTagDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            //检查名称是否重复
            if (GetAll().Where(p => p.TagName == inputDto.TagName).Any())
            {
                return new ToResultJson(0, ResultCodes._140301);
            }

            MarketingMemTag entity = new MarketingMemTag();
            entity.InjectFrom(inputDto);
            // InjectFrom copies matching properties from the DTO, and the Id is then replaced by a
            // newly generated one.
            entity.Id = IdWorker.Current.nextId();
            entity.Create(_WorkContext.User);
            _MarketingMemTagRepository.Create(entity);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether or not the commit succeeded; its last argument records
            // the outcome as 1 or 0.
            CreateLog(null, entity, ActionsType.Create, I18n.T("会员标签管理"), string.Format("新增会员标签【{0}】", entity.TagName), (byte)result.status);
            if (result.status == 1)
            {
                // The cache is cleared only after a successful commit, so the next GetAll reloads
                // the saved tag.
                RemoveCacheList();
                return new ToResultJson(1, ResultCodes._000000);
            }
            return new ToResultJson(0, ResultCodes._009902);
        }

        /// <summary>
        /// 更新标签
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(MarketingMemTagDto inputDto)
        {
            ToResultJson result = new ToResultJson();

            //取得数据
            var entity = GetByID(inputDto.Id);
            if (entity == null)
            {
                return new ToResultJson(0, ResultCodes._140001);
            }

            //检查名称是否重复
            if (GetAll().Where(p => p.TagName == inputDto.TagName && p.Id != inputDto.Id).Any())
            {
                return new ToResultJson(0, ResultCodes._140301);
            }

            // The copy is taken before InjectFrom overwrites the fields, so the log receives both
            // the old and new values.
            var oldlog = entity.DeepCopyByReflect();
            entity.InjectFrom(inputDto);

            entity.Modify(_WorkContext.User);
            _MarketingMemTagRepository.Update(entity);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldlog, entity, ActionsType.Modity, I18n.T("会员标签管理"), string.Format("修改会员标签【{0}】", entity.TagName), (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, ResultCodes._000000);
            }
            return new ToResultJson(0, ResultCodes._009902);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson result = new ToResultJson();
            //读取数据
            var data = GetByID(id);
            if (data == null)
            {
                return new ToResultJson(0, ResultCodes._140001);
            }
            var delMem = _MemberTagRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemTagID == id).Select(p => p.MemID).AsEnumerable();

            // Deletion is refused while any member card of this company that is not soft-deleted
            // still carries the tag; assignments held only by deleted members do not block it.
            if (_MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && delMem.Contains(p.Id) && p.IsDelete == 0).Any())
            {
                return new ToResultJson(0, ResultCodes._140302);
            }

            // Saved with Update rather than a repository delete, so the tag row stays in the
            // table.
            data.Remove(_WorkContext.User);
            _MarketingMemTagRepository.Update(data);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, data, ActionsType.Delete, I18n.T("会员标签管理"), "", (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, ResultCodes._000000);
            }
            return new ToResultJson(0, ResultCodes._009902);
        }

        /// <summary>
        /// 获取标签列表
        /// </summary>
        /// <returns></returns>
        public List<MarketingMemTagShowDto> GetMemTagList()
        {
            // Only non-deleted tags, in cache order.
            return GetAll().AsEnumerable().Select(p => new MarketingMemTagShowDto { Id = p.Id, TagName = p.TagName }).ToList();
        }

        /// <summary>
        /// 获取会员标签列表
        /// </summary>
        public List<MemListTagDto> GetMemListTagList()
        {
            return GetAll().AsEnumerable().Select(p => new MemListTagDto { Id = p.Id, TagName = p.TagName, TagColor = p.TagColor }).ToList();
        }

        /// <summary>
        /// 获取会员会员标签列表
        /// </summary>
        public List<MemListTagDto> GetMemPreviewTag(string memId)
        {
            var memTagList = GetMemListTagList();
            var datas = _MemberTagRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            var memTagIds = datas.Select(p => p.MemTagID).ToArray();
            // Intersects the member's assignment rows with the non-deleted tag list, so
            // assignments to soft-deleted tags are dropped and the order follows the tag list.
            return memTagList.Where(p => memTagIds.Contains(p.Id)).Select(p => new MemListTagDto { Id = p.Id, TagName = p.TagName, TagColor = p.TagColor }).ToList();
        }

        /// <summary>
        /// 分页获取会员标签日志
        /// </summary>
        public List<MemListTagDto> GetMemTagByPaged(int page, int rows, string memId, out int total)
        {
            // MySQL LIMIT offset, count; page 0 and page 1 both give offset 0, and page 3 with
            // rows 20 gives "LIMIT 40, 20".
            var strPage = string.Format("  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // UNION merges current assignments (TagType 0) with removal records (TagType 1,
            // DelTime renamed CreateTime) so the history sorts on one time column, and UNION also
            // drops identical rows. LEFT JOIN keeps entries whose tag row is missing, with null
            // name and color. SQL_CALC_FOUND_ROWS with FOUND_ROWS() returns the row count ignoring
            // LIMIT as a second result. The member id is passed as the @MemID parameter, while
            // company id and paging are formatted into the text.
            var sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS t.Id,t.CreateTime,t.TagType,t.ActionType,m.TagName,m.TagColor FROM 
(SELECT Id,MemTagID,CreateTime,CompID,0 TagType,ActionType
FROM tbl_member_memtag WHERE CompID={0} AND MemID=@MemID
UNION
SELECT Id,MemTagID,DelTime CreateTime,CompID,1 TagType,ActionType
FROM tbl_member_memtag_del WHERE CompID={0} AND MemID=@MemID) t
LEFT JOIN tbl_marketing_memtag m ON t.MemTagID=m.Id  ORDER BY CreateTime DESC {1};  SELECT FOUND_ROWS() as total;", _WorkContext.CompID, strPage);
            return _GarvetraDapperHelper.Instance.GetPaged<MemListTagDto>(sql, out total, new { MemID = memId });
        }

        /// <summary>
        /// 设置会员标签
        /// </summary>
        /// <param name="inputDto">设置标签参数对象</param>
        /// <returns></returns>
        public ToResultJson SetMemTag(SetMemTagDto inputDto)
        {
            ToResultJson result = new ToResultJson(0, "");
            string[] aIds;
            // MemIds is a ';'-separated list of member ids, e.g. "m1;m2" gives two members.
            string[] supplierIds = inputDto.MemIds.Split(';');
            if ((supplierIds != null) && (supplierIds.Length > 0))
            {
                aIds = supplierIds.ToArray();
                // Existing assignments of this tag to the listed members are archived into the
                // deletion table with ActionType 1 before removal, so re-setting a tag leaves a
                // removal entry in the member's history.
                var lst = _MemberTagRepository.Get(x => x.CompID == _WorkContext.CompID && x.MemTagID == inputDto.TagId && aIds.Contains(x.MemID));
                if (lst != null && lst.Count > 0)
                {
                    foreach (var l in lst)
                    {
                        var tagDel = new MemberTagDel()
                        {
                            Id = IdWorker.Current.nextId(),
                            MemID = l.MemID,
                            MemTagID = l.MemTagID,
                            CompID = l.CompID,
                            DelTime = DateTime.Now.ToLongValue(),
                            ActionType = 1
                        };
                        _MemberTagDelRepository.Create(tagDel);
                    }
                }
                // Old rows are deleted and a new row is inserted for each element of the split
                // list, so each member ends with a freshly timestamped assignment; a repeated id
                // in the input gets one row per occurrence.
                _MemberTagRepository.Delete(p => p.CompID == _WorkContext.CompID && p.MemTagID == inputDto.TagId && aIds.Contains(p.MemID));
                for (var i = 0; i < supplierIds.Length; i++)
                {
                    var entity = new MemberTag()
                    {
                        Id = IdWorker.Current.nextId(),
                        MemID = supplierIds[i],
                        MemTagID = inputDto.TagId,
                        CompID = _WorkContext.CompID,
                        CreateTime = DateTime.Now.ToLongValue(),
                        ActionType = 1
                    };
                    _MemberTagRepository.Create(entity);
                }
                // The archive, delete and insert steps are all saved by this one commit.
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    result.code = ResultCodes._000000;
                }
                else
                {
                    result.code = ResultCodes._009902;
                }
            }
            else
            {
                result.code = ResultCodes._009901;
            }
            return result;
        }

        /// <summary>
        /// 删除会员标签
        /// </summary>
        /// <param name="inputDto">设置标签参数对象</param>
        /// <returns></returns>
        public ToResultJson DeleteMemTag(SetMemTagDto inputDto)
        {
            ToResultJson result = new ToResultJson(0, "");
            // Both the member id and the tag id are required; either empty returns 009901 without
            // touching data.
            if (string.IsNullOrEmpty(inputDto.MemIds) || string.IsNullOrEmpty(inputDto.TagId))
            {
                result.code = ResultCodes._009901;
                return result;
            }
            // Unlike SetMemTag, MemIds is compared as one whole member id and is not split on ';'.
            var lst = _MemberTagRepository.Get(x => x.CompID == _WorkContext.CompID && x.MemTagID == inputDto.TagId && x.MemID == inputDto.MemIds);
            if (lst != null && lst.Count > 0)
            {
                foreach (var l in lst)
                {
                    var tagDel = new MemberTagDel()
                    {
                        Id = IdWorker.Current.nextId(),
                        MemID = l.MemID,
                        MemTagID = l.MemTagID,
                        CompID = l.CompID,
                        DelTime = DateTime.Now.ToLongValue(),
                        ActionType = 1
                    };
                    _MemberTagDelRepository.Create(tagDel);
                }
            }
            // Rows are archived above before this delete, and both steps are saved by the
            // following commit.
            _MemberTagRepository.Delete(p => p.CompID == _WorkContext.CompID && p.MemTagID == inputDto.TagId && p.MemID == inputDto.MemIds);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                result.code = ResultCodes._000000;
            }
            else
            {
                result.code = ResultCodes._009902;
            }
            return result;
        }

        /// <summary>
        /// 根据ID取得数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MarketingMemTag GetByID(string id)
        {
            // Searches only the non-deleted cached tags.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 获取全部数据
        /// </summary>
        /// <returns></returns>
        public List<MarketingMemTag> GetAll(bool includeDelete = false)
        {
            if (includeDelete)
            {
                // The cached list holds every tag of the company, soft-deleted ones included; the
                // default path filters to IsDelete == 0 into a new list.
                return GetCacheList();
            }
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }
        #endregion

        #region 支持方法
        /// <summary>
        /// 清除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key is per company code in lower case, e.g. "ABC" gives
            // "abc:MarketingMemTag:All", the same key GetCacheList reads.
            LuckCache.CacheInstance.Remove(string.Format("{0}:MarketingMemTag:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 得到缓存列表
        /// </summary>
        /// <returns></returns>
        List<MarketingMemTag> GetCacheList()
        {
            // On a cache miss the GetList factory loads the tags and the result is stored under
            // the per-company key.
            return LuckCache.CacheInstance.Get<List<MarketingMemTag>>(string.Format("{0}:MarketingMemTag:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }

        /// <summary>
        /// 取得列表
        /// </summary>
        /// <returns></returns>
        List<MarketingMemTag> GetList()
        {
            // Loads every tag of the current company, soft-deleted ones included, which GetAll
            // filters out later.
            return _MarketingMemTagRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
