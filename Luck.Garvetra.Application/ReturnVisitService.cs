/*
 * Keeps a company's follow-up visit records: a ReturnVisit header holds a contact's name, phone
 * and avatar, and ReturnVisitItem rows hold a classification, content, time and next-visit time.
 * Writes go through two repositories that share the base service's unit of work, so one Commit
 * saves everything staged before it, and each write logs its outcome. A successful write also
 * drops the company's cached header list. Reads either filter that cached list in memory or build
 * MySQL text queries run through the Dapper helper, which page with LIMIT and read the total from
 * FOUND_ROWS.
 */
using Luck.Common.Utility;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Service for one request's context: company, shop, user and main-shop ids all come from
    /// _WorkContext, and every query and entity is scoped by them.
    /// </summary>
    public class ReturnVisitService : BusinessService
    {
        #region 对象

        /// <summary>
        /// Header and item repositories; both are built on the same write and read contexts of
        /// _UnitOfWork.
        /// </summary>
        private readonly IReturnVisitRepository _IReturnVisitRepository;
        private readonly IReturnVisitItemRepository _IReturnVisitItemRepository;
        public ReturnVisitService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Because both repositories sit on _UnitOfWork.Context, Create calls on either one are
            // only staged until _UnitOfWork.Commit saves them together.
            _IReturnVisitRepository = new ReturnVisitRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IReturnVisitItemRepository = new ReturnVisitItemRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #endregion

        #region 添加

        /// <summary>
        /// 添加回访
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Add(ReturnVisitDto model)
        {
            // The header id is generated once and reused below as the item's ReturnVisitId, which
            // is the link the list queries join on.
            string id = IdWorker.Current.nextId();
            var returnVisit = new ReturnVisit
            {
                Id = id,
                CompID = _WorkContext.CompID,
                MasterAccount = _WorkContext.UserCode,
                MasterId = _WorkContext.UID,
                Name = model.Name,
                Phone = model.Phone,
                Avatar = model.Avatar,
                ShopID=_WorkContext.ShopID
            };
            // CreateUid is set and Create(_WorkContext.User) is called before the entity is handed
            // to the repository; nothing reaches the database until Commit.
            returnVisit.CreateUid = _WorkContext.UID;
            returnVisit.Create(_WorkContext.User);
            _IReturnVisitRepository.Create(returnVisit);

            // Add always stages exactly one item with the header. The list queries start from
            // items and join headers, so a header with no item would not show in them.
            var returnVisitItem = new ReturnVisitItem
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                MasterAccount = _WorkContext.UserCode,
                MasterId = _WorkContext.UID,
                ShopID=_WorkContext.ShopID,
                Classify = model.Classify,
                Content = model.Content,
                Time = model.Time,
                NextTime = model.NextTime,
                ReturnVisitId = id,
            };
            returnVisitItem.CreateUid = _WorkContext.UID;
            returnVisitItem.Create(_WorkContext.User);
            _IReturnVisitItemRepository.Create(returnVisitItem);

            // Commit's boolean becomes status 1 or 0, and that same status is logged as a byte
            // whether or not the save worked.
            var toResultJson = new ToResultJson { status = _UnitOfWork.Commit() ? 1 : 0 };
            CreateLog(model, null, ActionsType.Add, I18n.T("新增回访"), "", Convert.ToByte(toResultJson.status));

            // The cache is cleared only after a successful commit, so a failed save leaves the
            // cached list as it was.
            if (toResultJson.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }


        
        /// <summary>
        /// 追加回访
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson AppendInfo(ReturnVisitDto model)
        {
            // Adds one more item to an existing visit. The header id comes from
            // model.ReturnVisitId as given and is not looked up here, and the header itself is not
            // changed.
            var returnVisitItem = new ReturnVisitItem
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                MasterAccount = _WorkContext.UserCode,
                MasterId = _WorkContext.UID,
                ShopID=_WorkContext.ShopID,
                Classify = model.Classify,
                Content = model.Content,
                Time = model.Time,
                NextTime = model.NextTime,
                ReturnVisitId = model.ReturnVisitId,
            };


            returnVisitItem.CreateUid = _WorkContext.UID;
            returnVisitItem.Create(_WorkContext.User);
            _IReturnVisitItemRepository.Create(returnVisitItem);

            var toResultJson = new ToResultJson { status = _UnitOfWork.Commit() ? 1 : 0 };
            CreateLog(model, null, ActionsType.Add, I18n.T("继续回访"), "", Convert.ToByte(toResultJson.status));

            if (toResultJson.status == 1)
            {
                // The header cache is cleared here too, although only an item row was added.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除回访
        /// </summary>
        /// <param name="id"></param>
        /// <returns>1 成功/0 失败</returns>
        public ToResultJson Delete(string id)
        {
            var entity = _IReturnVisitRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            // The visit is looked up by company and id. An unknown id gets 009903; a record from
            // another shop in the same company is refused with code 220301 and is not changed.
            if (entity == null)
            {
                return new ToResultJson(0, "009903");
            }
            if (entity.ShopID != _WorkContext.ShopID)
            {
                return new ToResultJson(0, "220301");
            }
            // Soft delete: the row stays, with IsDelete set to 1. GetAllList(false) and the SQL
            // queries skip it through their IsDelete filters. Its items are not touched here.
            entity.IsDelete = 1;
            _IReturnVisitRepository.Update(entity);

            // Unlike Add, the result object is built before logging, and the entity, not a DTO, is
            // passed to the log.
            var resultJson = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
            CreateLog(null, entity, ActionsType.Delete, I18n.T("回访信息"), I18n.T("删除回访"), Convert.ToByte(resultJson.status));
            if (resultJson.status == 1)
            {
                RemoveCacheList();
            }
            return resultJson;
        }

        #endregion

        #region 获取数据

        /// <summary>
        /// 获取回访记录
        /// </summary>
        /// <param name="id"></param> 
        /// <returns></returns>
        public ToResultJson GetReturnVisit(string id)
        {
            // Searches the cached, non-deleted headers of the company, so a deleted or unknown id
            // yields no entity.
            var entity = GetAllList(false).FirstOrDefault(it => it.Id == id);
            ReturnVisitDto returnVisitDto = null;
            if (entity != null)
            {
                returnVisitDto = new ReturnVisitDto();
                returnVisitDto.InjectFrom(entity);
            }
            // Status 1 is returned even when nothing was found; in that case the data is null.
            return new ToResultJson(1, "000000", "操作成功", returnVisitDto);
        }
        

        /// <summary>
        /// 获取回访缓存列表
        /// </summary>
        /// <param name="includeDelete"></param>
        /// <returns></returns>
        public List<ReturnVisit> GetAllList(bool includeDelete = false)
        {
            // The cache always holds every header of the company, deleted ones included; the
            // IsDelete filter is applied to the list after it is read from the cache.
            if (includeDelete)
                return GetCacheList();
            else
                return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        /// <summary>
        /// 回访分页查询
        /// </summary>
        /// <param name="inputDto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ReturnVisitDto> GetReturnVisitList(SearchReturnVisitDto inputDto, out int total)
        {

            total = 0;

            var strWhere = new StringBuilder();
            int sTime = 0;
            int eTime = 0;
            // Only the first eight digits of the ToLongValue string are kept. The SQL below pads
            // them with 000000 or 235959, so each bound covers its whole day.
            if (inputDto.STime != null)
            {
                sTime = int.Parse(((DateTime)inputDto.STime).ToLongValue().ToString().Substring(0, 8));
            }
            if (inputDto.ETime != null)
            {
                eTime = int.Parse(((DateTime)inputDto.ETime).ToLongValue().ToString().Substring(0, 8));
            }
            #region 拼接查询参数
            // A bound of 0 means the caller left that date out, so no condition is added for it.
            if (sTime > 0)
            {
                // These bounds go into strWhere, which lands inside the subquery, so each visit's
                // minimum NextTime is chosen among the items in range only.
                strWhere.AppendFormat(" AND t.NextTime>='{0}000000' ", sTime);
            }
            if (eTime > 0)
            {
                strWhere.AppendFormat(" AND t.NextTime<='{0}235959' ", eTime);
            }
            #endregion

            var strCnd = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(inputDto.Key))
            {
                // Key is passed as a parameter and matches either the exact phone number or any
                // part of the name.
                strCnd.Append(" AND (b.Phone=@Key OR b.Name LIKE CONCAT('%',@Key,'%'))");
            }

            if (inputDto.Classify > 0)
            {
                strCnd.AppendFormat(" AND a.Classify='{0}' ", inputDto.Classify);
            }
            // A user whose ShopID equals MShopID may filter by any shop or by none. Every other
            // user is held to their own shop through @CurrentShopId.
            if(_WorkContext.ShopID== _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.shopId))
                {
                    strCnd.Append(" AND b.ShopId=@ShopId ");
                }
            }
            else
            {
                strCnd.Append(" AND b.ShopId=@CurrentShopId ");
            }

            // Offset is (page - 1) * rows: page 3 with 20 rows gives LIMIT 40,20. A page of 0 or
            // less starts at offset 0.
            var limit = string.Format(" LIMIT {0},{1}  ", inputDto.page <= 0 ? 0 : (inputDto.page - 1) * inputDto.rows, inputDto.rows);

            // The subquery finds each visit's earliest NextTime among non-deleted items. The outer
            // query joins back on that pair, giving one row per visit, or more if two items share
            // that NextTime. FOUND_ROWS returns the count before LIMIT as the total.
            string strSql = string.Format(@"select SQL_CALC_FOUND_ROWS b.`Name`,b.Phone,b.Avatar,a.ReturnVisitId,a.Classify,a.Time,a.NextTime,a.MasterAccount,b.CreateTime,a.Content from tbl_returnvisit_item a 
                                        join tbl_return_visit b on a.ReturnVisitId=b.Id
                                        where (a.ReturnVisitId,NextTime) in (select ReturnVisitId,min(t.NextTime) NextTime from tbl_returnvisit_item t where t.Isdelete=0 {0} group by ReturnVisitId) {1} AND b.CompID={2} AND b.Isdelete=0  
                                        order by a.NextTime asc {3}; SELECT FOUND_ROWS() as total;", strWhere.ToString(), strCnd.ToString(), _WorkContext.CompID, limit);

            // All three parameters are always passed, whether or not the built SQL refers to them.
            return _GarvetraDapperHelper.Instance.GetPaged<ReturnVisitDto>(strSql, out total, new { Key = inputDto.Key, ShopId = inputDto.shopId, CurrentShopId = _WorkContext.ShopID });

        }

        /// <summary>
        /// 按回访查询明细
        /// </summary>
        /// <param name="inputDto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ReturnVisitDto> GetReturnVisitListById(SearchReturnVisitDetailDto inputDto, out int total)
        {

            total = 0;

            var strWhere = new StringBuilder();

            // Only the visit id is a parameter; the company id is formatted into the text.
            strWhere.Append(" AND a.ReturnVisitId=@ReturnVisitId ");

            var limit = string.Format(" LIMIT {0},{1}  ", inputDto.page <= 0 ? 0 : (inputDto.page - 1) * inputDto.rows, inputDto.rows);

            // Lists the non-deleted items of one visit within the company, soonest NextTime first.
            // The header table is not joined, so the header's delete flag is not checked here.
            string strSql = string.Format(@"select SQL_CALC_FOUND_ROWS a.ReturnVisitId,a.Classify,a.Time,a.NextTime,a.Content,a.CreateTime from tbl_returnvisit_item a  
                                        where 1=1 AND a.CompID={0} AND a.Isdelete=0 {1} 
                                        order by a.NextTime asc {2}; SELECT FOUND_ROWS() as total;", _WorkContext.CompID, strWhere.ToString(),limit);

            return _GarvetraDapperHelper.Instance.GetPaged<ReturnVisitDto>(strSql, out total, new { ReturnVisitId = inputDto.ReturnVisitId });

        }
        #endregion

        #region 移除缓存
        /// <summary>
        /// 移除回访缓存列表
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must match the one built in GetCacheList: lowercased company code plus
            // ":ReturnVisit:All".
            LuckCache.CacheInstance.Remove(string.Format("{0}:ReturnVisit:All", _WorkContext.CompCode.ToLower()));
        }
        #endregion

        /// <summary>
        /// 回访分组查询
        /// </summary>
        /// <returns></returns>
        public List<ReturnVisitTopDto> GetReturnVisitListTop()
        {
            // For visits owned by the current user, takes each visit's earliest non-deleted
            // NextTime later than NOW formatted as yyyyMMddHHmmss. Visits whose items all lie in
            // the past drop out, and the three soonest are returned.
            string strSql = string.Format(@"select SQL_CALC_FOUND_ROWS Id,Name,Phone,Avatar,c.NextTime from tbl_return_visit a
                                        JOIN (
                                        select min(NextTime) NextTime,b.ReturnVisitId from tbl_returnvisit_item b where b.IsDelete=0 and b.NextTime>DATE_FORMAT(NOW(),'%Y%m%d%H%i%S') GROUP by b.ReturnVisitId 
                                        ) as c on a.Id=c.ReturnVisitId 
                                        where a.Isdelete=0 and a.MasterId={0} and a.CompID={1} order by c.NextTime asc LIMIT 3", _WorkContext.UID, _WorkContext.CompID);

            return _GarvetraDapperHelper.Instance.Get<ReturnVisitTopDto>(strSql);
        }


        /// <summary>
        /// 当前用户回访分页查询
        /// </summary>
        /// <param name="inputDto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ReturnVisitDto> GetQyReturnVisitList(SearchReturnVisitDto inputDto, out int total)
        {

            // Same shape as GetReturnVisitList, limited to the current user: both item and header
            // MasterId must equal the user's UID. The subquery also keeps only items with NextTime
            // after now(), and Key matches only the name.
            total = 0;

            var strWhere = new StringBuilder();
            int sTime = 0;
            int eTime = 0;
            if (inputDto.STime != null)
            {
                sTime = int.Parse(((DateTime)inputDto.STime).ToLongValue().ToString().Substring(0, 8));
            }
            if (inputDto.ETime != null)
            {
                eTime = int.Parse(((DateTime)inputDto.ETime).ToLongValue().ToString().Substring(0, 8));
            }
            #region 拼接查询参数
            if (sTime > 0)
            {
                strWhere.AppendFormat(" AND t.NextTime>='{0}000000' ", sTime);
            }
            if (eTime > 0)
            {
                strWhere.AppendFormat(" AND t.NextTime<='{0}235959' ", eTime);
            }
            // Placing the owner filter in strWhere means each visit's minimum NextTime is taken
            // only over this user's items.
            strWhere.AppendFormat(" AND t.MasterId='{0}' ", _WorkContext.UID);

            #endregion

            var strCnd = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(inputDto.Key))
            {
                strCnd.Append(" AND b.Name LIKE CONCAT('%',@Key,'%')");
            }

            if (inputDto.Classify > 0)
            {
                strCnd.AppendFormat(" AND a.Classify='{0}' ", inputDto.Classify);
            }
            // The header must belong to the same user as well, so visits created by others are
            // excluded even if this user added items to them.
            strCnd.AppendFormat(" AND b.MasterId='{0}' ", _WorkContext.UID);

            var limit = string.Format(" LIMIT {0},{1}  ", inputDto.page <= 0 ? 0 : (inputDto.page - 1) * inputDto.rows, inputDto.rows);

            string strSql = string.Format(@"select SQL_CALC_FOUND_ROWS b.`Name`,b.Phone,b.Avatar,a.ReturnVisitId,a.Classify,a.Time,a.NextTime,a.MasterAccount,b.CreateTime,a.Content from tbl_returnvisit_item a 
                                        join tbl_return_visit b on a.ReturnVisitId=b.Id
                                        where (a.ReturnVisitId,NextTime) in (select ReturnVisitId,min(t.NextTime) NextTime from tbl_returnvisit_item t where 1=1 AND t.Isdelete=0 and t.NextTime>now() {0} group by ReturnVisitId) {1} AND b.CompID={2} AND b.Isdelete=0  
                                        order by a.NextTime asc {3}; SELECT FOUND_ROWS() as total;", strWhere.ToString(), strCnd.ToString(), _WorkContext.CompID, limit);

            // Only @Key is bound; the user and company ids are already formatted into the SQL
            // text.
            return _GarvetraDapperHelper.Instance.GetPaged<ReturnVisitDto>(strSql, out total, new { Key = inputDto.Key });

        }

        private List<ReturnVisit> GetCacheList()
        {
            var cacheKey = string.Format("{0}:ReturnVisit:All",_WorkContext.CompCode.ToLower());
            // The lambda loads every header of the company, deleted ones included, from the
            // repository for this key. RemoveCacheList drops the same key after successful writes.
            return LuckCache.CacheInstance.Get(cacheKey, () =>
            {
                return _IReturnVisitRepository.Get(p => p.CompID == _WorkContext.CompID);
            });
        }
    }
}
