/*
 * Manages a company's venues: paged listings with live table details, single-venue lookups,
 * create, edit, soft delete, status changes, and the pricing rule and currently valid combos for
 * one venue. Venue rows are read mostly through a per-company cache that holds every venue of the
 * company, deleted ones included, and callers filter by shop and IsDelete themselves. Every write
 * path that succeeds clears that cache, so the next read reloads from the repository. List queries
 * are raw MySQL strings with user text passed through SqlEscape. Open venues are then joined in
 * memory with their unfinished order venue details to fill in the member card and timing fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Omu.ValueInjecter;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Venue;
using Luck.Server.Application;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Core;
using Luck.Common.Core;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 场馆服务类
    /// </summary>
    public class VenueInfoService : ServiceBase
    {
        #region ========变量和仓储========
        /// <summary>
        /// Repositories all share the unit of work's write and read contexts, so changes made
        /// through them are saved together by _UnitOfWork.Commit.
        /// </summary>
        protected readonly IOrderDetailRepository _OrderDetailRepository;
        protected readonly IOrderVenueDetailRepository _OrderVenueDetailRepository;
        private readonly IVenueInfoRepository _VenueInfoRepository;
        protected readonly IVenueComboRepository _IVenueComboRepository;
        protected readonly IVenueSettingRepository _IVenueSettingRepository;
        /// <summary>
        /// The two helpers differ only by connection string: _GarvetraDapperHelper uses the read
        /// connection and _GarvetraDapperWriteHelper the main one, which is where
        /// POSGetVenueInfoList, DelVenueInfo and GetRuleAndComboByVenueID send their SQL.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        private GarvetraDapperHelper _GarvetraDapperWriteHelper;

        #endregion =====================

        #region ========构造函数========
        /// <summary>
        /// 场馆服务类
        /// </summary>
        public VenueInfoService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Both helpers target MySQL, matching the MySQL-only LIMIT and FOUND_ROWS syntax used
            // by the list queries.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
            _VenueInfoRepository = new VenueInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderVenueDetailRepository = new OrderVenueDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderDetailRepository = new OrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IVenueComboRepository = new VenueComboRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IVenueSettingRepository = new VenueSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion =====================

        #region ========VenueInfo查询方法========
        /// <summary>
        /// 查询场馆
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<VenueInfoDto> GetVenueInfoList(int page, int rows, VenueInfoFilterDto model, out int total)
        {
            // The cache is cleared through a second service instance on the same work context; the
            // key depends only on the company code, so this drops the same entry this instance
            // would.
            new VenueInfoService(this._WorkContext).RemoveCacheList();
            StringBuilder sbsql = new StringBuilder();
            #region 构造条件
            // With a VenueID the query is a UNION ALL of that one venue and all other venues of
            // the shop, so the chosen venue's row comes from its own select.
            if (!string.IsNullOrEmpty(model.VenueID))
            {
                sbsql.Append(" select v.Id,v.VenueName,v.VenueStatus,vtr.Price,vtr.Specials  ");
                sbsql.Append(" from tbl_venue v LEFT JOIN tbl_venue_time_rule vtr ON v.RuleID=vtr.Id  ");
                sbsql.Append(" AND v.CompID=vtr.CompID AND v.ShopID=vtr.ShopID ");
                // CompID is formatted as-is and ShopID is quoted; both come from the work context,
                // not from the filter model.
                sbsql.AppendFormat(@" where v.CompID={0} and v.ShopID='{1}' and v.IsDelete = 0 ", _WorkContext.CompID, _WorkContext.ShopID);
                sbsql.AppendFormat(@" and v.Id = '{0}' ", SqlEscape(model.VenueID));
                sbsql.Append(" UNION ALL  ");
                sbsql.Append(" select v.Id,v.VenueName,v.VenueStatus,vtr.Price,vtr.Specials  ");
                sbsql.Append(" from tbl_venue v LEFT JOIN tbl_venue_time_rule vtr ON v.RuleID=vtr.Id  ");
                sbsql.Append(" AND v.CompID=vtr.CompID AND v.ShopID=vtr.ShopID ");
                sbsql.AppendFormat(@" where v.CompID={0} and v.ShopID='{1}' and v.IsDelete = 0 ", _WorkContext.CompID, _WorkContext.ShopID);
                sbsql.AppendFormat(@" and v.Id != '{0}' ", SqlEscape(model.VenueID));


                // The region and name filters are appended after the second select, so they narrow
                // only the other venues; the venue picked by VenueID is returned whatever its
                // region or name.
                if (!string.IsNullOrWhiteSpace(model.RegionID))
                {
                    sbsql.AppendFormat(" and v.RegionID='{0}' ", SqlEscape(model.RegionID));
                }
                if (!string.IsNullOrWhiteSpace(model.VenueName))
                {
                    // The name is matched as a substring with LIKE; SqlEscape doubles quotes and
                    // backslashes but leaves % and _ as wildcards.
                    sbsql.AppendFormat(" and v.VenueName like '%{0}%' ", SqlEscape(model.VenueName));
                }
            }
            else
            {
                // Without a VenueID there is a single select of all undeleted venues of the
                // current shop, with the time rule's Price and Specials left-joined in.
                sbsql.Append(" select v.Id,v.VenueName,v.VenueStatus,vtr.Price,vtr.Specials  ");
                sbsql.Append(" from tbl_venue v LEFT JOIN tbl_venue_time_rule vtr ON v.RuleID=vtr.Id  ");
                sbsql.Append(" AND v.CompID=vtr.CompID AND v.ShopID=vtr.ShopID ");
                sbsql.AppendFormat(@" where v.CompID={0} and v.ShopID='{1}' and v.IsDelete = 0 ", _WorkContext.CompID, _WorkContext.ShopID);


                if (!string.IsNullOrWhiteSpace(model.RegionID))
                {
                    sbsql.AppendFormat(" and v.RegionID='{0}' ", SqlEscape(model.RegionID));
                }
                if (!string.IsNullOrWhiteSpace(model.VenueName))
                {
                    sbsql.AppendFormat(" and v.VenueName like '%{0}%' ", SqlEscape(model.VenueName));
                }
            }
            #endregion

            List<VenueInfoDto> list = new List<VenueInfoDto>();
            total = 0;
            string sql = "";
            // Paging only applies when both page and rows are non-zero; otherwise every row is
            // fetched and total stays 0.
            if (page != 0 && rows != 0)
            {
                // The inner query is wrapped so LIMIT works on the union as a whole; for page 3
                // and rows 20 the offset is (3-1)*20, giving LIMIT 40, 20. FOUND_ROWS then reports
                // the count before LIMIT and is read into total.
                sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS *  FROM  ("+ sbsql.ToString()+ @") tbl LIMIT {0}, {1} ; SELECT FOUND_ROWS() as total;", page == 0 ? 0 : (page - 1) * rows, rows);
                list = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<VenueInfoDto>(sql, out total);
            }
            else
            {
                sql = sbsql.ToString();
                list = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<VenueInfoDto>(sql);
            }
            if (list != null)
            {
                // Open order venue details of the company are loaded once and matched to each row
                // in memory, instead of one query per venue.
                List<VenueMemInfoDto> vminfos = GetVenueMemInfo();
                foreach (var item in list)
                {
                    // Only venues with status 2 are enriched; all other rows keep the card and
                    // timing fields as the query left them.
                    if (item.VenueStatus == 2)
                    {
                        // Find returns the first detail for the venue, so if several unfinished
                        // details share a venue only the first one counts.
                        var vminfo = vminfos.Find(p => p.VenueID == item.Id);
                        item.CardName = vminfo == null ? "" : vminfo.CardName;
                        item.CardID = vminfo == null ? "" : vminfo.CardID;
                        item.StartTime = vminfo == null ? 0 : vminfo.StartTime;
                        item.EndTime = vminfo == null ? 0 : vminfo.EndTime;
                        item.ChargesType = vminfo == null ? 0 : vminfo.ChargesType;
                        // TotalMinutes is reset to 0 first, so it stays 0 when no detail matches
                        // or when a timed detail has no BillingTime.
                        item.TotalMinutes = 0;
                        if (vminfo != null)
                        {
                            // ChargesType 0 takes the time either from the linked order venue
                            // detail or from the row's StartTime; any other value reads
                            // BillingTime from the matched detail directly.
                            if (vminfo.ChargesType == 0)//按时计费
                            {
                                if (!string.IsNullOrEmpty(vminfo.OrderVenueId))
                                {
                                    //分段计费，根据终端实时发生的下发来读取
                                    OrderVenueDetail orderVenueDetail = _OrderVenueDetailRepository.Find(x => x.CompID == _WorkContext.CompID && x.Id == vminfo.OrderVenueId);
                                    // The linked detail is re-read by Id through the repository,
                                    // and its BillingTime and ChargesType replace the values from
                                    // the joined query.
                                    if (orderVenueDetail != null && orderVenueDetail.BillingTime > 0)
                                    {
                                        // The stored time is a 14-digit number laid out as
                                        // yyyyMMddHHmmss; the inserts at 4, 7, 10, 13 and 16 each
                                        // count the separators already added and yield "yyyy-MM-dd
                                        // HH:mm:ss". A value under 16 digits makes Insert throw.
                                        var da = Convert.ToDateTime(orderVenueDetail.BillingTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":"));
                                        // The difference is target time minus now, so a past time
                                        // gives a negative number; TotalMinutes holds the
                                        // TotalSeconds of that span.
                                        TimeSpan ss = (da - DateTime.Now);
                                        item.TotalMinutes = ss.TotalSeconds;
                                        item.ChargesType = orderVenueDetail.ChargesType;
                                    }
                                }
                                else
                                {
                                    //一次性开台直接读取
                                    var daX = Convert.ToDateTime(item.StartTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":"));
                                    // StartTime was copied from the matched detail just above, so
                                    // this uses the detail's start time in the same 14-digit
                                    // format.
                                    TimeSpan ss = (daX - DateTime.Now);
                                    item.TotalMinutes = ss.TotalSeconds;
                                }
                            }
                            else//按点计费
                            {
                                // vminfo.BillingTime is used without a zero check, unlike the
                                // branch above; a 0 here becomes "0" and Insert throws.
                                var da = Convert.ToDateTime(vminfo.BillingTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":"));
                                TimeSpan ss = (da - DateTime.Now);
                                item.TotalMinutes = ss.TotalSeconds;
                            }
                        }
                    }
                }
                return list;
            }
            // Reached only when the query helper returned null, so callers always get a list.
            return new List<VenueInfoDto>();
        }

        /// <summary>
        /// Same query, paging and enrichment as GetVenueInfoList, but the venue list and the open
        /// details are both read over the main connection string rather than the read connection.
        /// </summary>
        public List<VenueInfoDto> POSGetVenueInfoList(int page, int rows, VenueInfoFilterDto model, out int total)
        {
            new VenueInfoService(this._WorkContext).RemoveCacheList();
            StringBuilder sbsql = new StringBuilder();
            #region 构造条件
            if (!string.IsNullOrEmpty(model.VenueID))
            {
                sbsql.Append(" select v.Id,v.VenueName,v.VenueStatus,vtr.Price,vtr.Specials  ");
                sbsql.Append(" from tbl_venue v LEFT JOIN tbl_venue_time_rule vtr ON v.RuleID=vtr.Id  ");
                sbsql.Append(" AND v.CompID=vtr.CompID AND v.ShopID=vtr.ShopID ");
                sbsql.AppendFormat(@" where v.CompID={0} and v.ShopID='{1}' and v.IsDelete = 0 ", _WorkContext.CompID, _WorkContext.ShopID);
                sbsql.AppendFormat(@" and v.Id = '{0}' ", SqlEscape(model.VenueID));
                sbsql.Append(" UNION ALL  ");
                sbsql.Append(" select v.Id,v.VenueName,v.VenueStatus,vtr.Price,vtr.Specials  ");
                sbsql.Append(" from tbl_venue v LEFT JOIN tbl_venue_time_rule vtr ON v.RuleID=vtr.Id  ");
                sbsql.Append(" AND v.CompID=vtr.CompID AND v.ShopID=vtr.ShopID ");
                sbsql.AppendFormat(@" where v.CompID={0} and v.ShopID='{1}' and v.IsDelete = 0 ", _WorkContext.CompID, _WorkContext.ShopID);
                sbsql.AppendFormat(@" and v.Id != '{0}' ", SqlEscape(model.VenueID));
                if (!string.IsNullOrWhiteSpace(model.RegionID))
                {
                    sbsql.AppendFormat(" and v.RegionID='{0}' ", SqlEscape(model.RegionID));
                }
                if (!string.IsNullOrWhiteSpace(model.VenueName))
                {
                    sbsql.AppendFormat(" and v.VenueName like '%{0}%' ", SqlEscape(model.VenueName));
                }
            }
            else
            {
                sbsql.Append(" select v.Id,v.VenueName,v.VenueStatus,vtr.Price,vtr.Specials  ");
                sbsql.Append(" from tbl_venue v LEFT JOIN tbl_venue_time_rule vtr ON v.RuleID=vtr.Id  ");
                sbsql.Append(" AND v.CompID=vtr.CompID AND v.ShopID=vtr.ShopID ");
                sbsql.AppendFormat(@" where v.CompID={0} and v.ShopID='{1}' and v.IsDelete = 0 ", _WorkContext.CompID, _WorkContext.ShopID);
                if (!string.IsNullOrWhiteSpace(model.RegionID))
                {
                    sbsql.AppendFormat(" and v.RegionID='{0}' ", SqlEscape(model.RegionID));
                }
                if (!string.IsNullOrWhiteSpace(model.VenueName))
                {
                    sbsql.AppendFormat(" and v.VenueName like '%{0}%' ", SqlEscape(model.VenueName));
                }
            }
            #endregion

            List<VenueInfoDto> list = new List<VenueInfoDto>();
            total = 0;
            string sql = "";
            if (page != 0 && rows != 0)
            {
                sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS *  FROM  ("+ sbsql.ToString()+ @") tbl LIMIT {0}, {1} ; SELECT FOUND_ROWS() as total;", page == 0 ? 0 : (page - 1) * rows, rows);
                list = new MySqlDapperRepository(_WorkContext.ConnectString).GetPaged<VenueInfoDto>(sql, out total);
            }
            else
            {
                sql = sbsql.ToString();
                list = new MySqlDapperRepository(_WorkContext.ConnectString).Get<VenueInfoDto>(sql);
            }
            if (list != null)
            {
                // The open-detail query is the one in GetVenueMemInfo, run inline here through the
                // write helper.
                List<VenueMemInfoDto> vminfos = new List<VenueMemInfoDto>();
                StringBuilder strSql = new StringBuilder();
                strSql.Append(" select mc.CardName,mc.CardID,ovd.StartTime,ovd.EndTime,ovd.VenueID,ovd.BillingTime,ovd.ChargesType,ovd.OrderVenueId from tbl_order_venue_detail ovd  ");
                strSql.Append(" LEFT JOIN tbl_member_card mc ON mc.Id=ovd.MemID AND mc.CompID=ovd.CompID ");
                strSql.AppendFormat(" where ovd.EndTime=0 and ovd.CompID={0} ", _WorkContext.CompID);
                vminfos = _GarvetraDapperWriteHelper.Instance.Get<VenueMemInfoDto>(strSql.ToString());
                // A null result is replaced by an empty list so the Find calls below do not fail.
                if (vminfos == null)
                {
                    vminfos = new List<VenueMemInfoDto>();
                }
                foreach (var item in list)
                {
                    if (item.VenueStatus == 2)
                    {
                        // As in GetVenueInfoList, only the first detail for a venue is used.
                        var vminfo = vminfos.Find(p => p.VenueID == item.Id);
                        item.CardName = vminfo == null ? "" : vminfo.CardName;
                        item.CardID = vminfo == null ? "" : vminfo.CardID;
                        item.StartTime = vminfo == null ? 0 : vminfo.StartTime;
                        item.EndTime = vminfo == null ? 0 : vminfo.EndTime;
                        item.ChargesType = vminfo == null ? 0 : vminfo.ChargesType;
                        item.TotalMinutes = 0;
                        if (vminfo != null)
                        {
                            if (vminfo.ChargesType == 0)//按时计费
                            {
                                if (!string.IsNullOrEmpty(vminfo.OrderVenueId))
                                {
                                    //分段计费，根据终端实时发生的下发来读取
                                    OrderVenueDetail orderVenueDetail = _OrderVenueDetailRepository.Find(x => x.CompID == _WorkContext.CompID && x.Id == vminfo.OrderVenueId);
                                    if (orderVenueDetail != null && orderVenueDetail.BillingTime > 0)
                                    {
                                        // Same 14-digit to "yyyy-MM-dd HH:mm:ss" conversion; the
                                        // result is seconds until that time, negative once it has
                                        // passed.
                                        var da = Convert.ToDateTime(orderVenueDetail.BillingTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":"));
                                        TimeSpan ss = (da - DateTime.Now);
                                        item.TotalMinutes = ss.TotalSeconds;
                                        item.ChargesType = orderVenueDetail.ChargesType;
                                    }
                                }
                                else
                                {
                                    //一次性开台直接读取
                                    var daX = Convert.ToDateTime(item.StartTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":"));
                                    TimeSpan ss = (daX - DateTime.Now);
                                    item.TotalMinutes = ss.TotalSeconds;
                                }
                            }
                            else//按点计费
                            {
                                // BillingTime from the joined query is parsed without a zero
                                // check, so a value under 16 digits throws here.
                                var da = Convert.ToDateTime(vminfo.BillingTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":"));
                                TimeSpan ss = (da - DateTime.Now);
                                item.TotalMinutes = ss.TotalSeconds;
                            }
                        }
                    }
                }
                return list;
            }
            return new List<VenueInfoDto>();
        }
        /// <summary>
        /// 获取场地的会员信息
        /// </summary>
        /// <returns></returns>
        public List<VenueMemInfoDto> GetVenueMemInfo()
        {
            // Selects every order venue detail of the company whose EndTime is 0, with the member
            // card's name and number left-joined, so details without a member still appear with
            // empty card fields.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select mc.CardName,mc.CardID,ovd.StartTime,ovd.EndTime,ovd.VenueID,ovd.BillingTime,ovd.ChargesType,ovd.OrderVenueId from tbl_order_venue_detail ovd  ");
            strSql.Append(" LEFT JOIN tbl_member_card mc ON mc.Id=ovd.MemID AND mc.CompID=ovd.CompID ");
            strSql.AppendFormat(" where ovd.EndTime=0 and ovd.CompID={0} ", _WorkContext.CompID);

            // Runs on the read connection; a null or empty result both become a new empty list.
            List<VenueMemInfoDto> vminfos = _GarvetraDapperHelper.Instance.Get<VenueMemInfoDto>(strSql.ToString());
            if (vminfos == null || vminfos.Count == 0)
            {
                return new List<VenueMemInfoDto>();
            }
            return vminfos;
        }
        /// <summary>
        /// 获取场馆信息Select全部
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public VenueInfoInputDto GetVenueInfo(string Id)
        {
            // Looks only at undeleted venues in the cached list; returns null when none matches,
            // otherwise a DTO filled by ValueInjecter's property-name matching.
            VenueInfo tmp = GetCacheList().Find(p => p.Id == Id && p.IsDelete == 0);
            VenueInfoInputDto v = null;
            if (tmp != null)
            {
                v = new VenueInfoInputDto();
                v.InjectFrom(tmp);
            }
            return v;
        }
        /// <summary>
        /// 获取场馆信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public VenueInfoInputDto GetById(string Id)
        {
            // Unlike GetVenueInfo this does not check IsDelete, so soft-deleted venues are still
            // returned.
            VenueInfo tmp = GetCacheList().Find(p => p.Id == Id);
            VenueInfoInputDto v = null;
            if (tmp != null)
            {
                v = new VenueInfoInputDto();
                v.InjectFrom(tmp);
            }
            return v;
        }
        #endregion

        #region ========VenueInfo保存、更新、删除方法========
        /// <summary>
        /// 保存场馆信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveVenueInfo(VenueInfoInputDto model)
        {
            ToResultJson rs = new ToResultJson();
            // Duplicate names are checked first, for both create and update, before any entity is
            // touched.
            if (IsExistVenueName(model))
            {
                return new ToResultJson(0, "260201");
            }
            VenueInfo entity = new VenueInfo();
            // An empty or blank Id means create; any other Id is treated as an update of an
            // existing cached venue.
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                // All matching fields are injected from the model, then Id, company, shop, flags
                // and creator are overwritten so a client cannot set them.
                entity.InjectFrom(model);
                // The new Id comes from the shared IdWorker generator rather than from the model.
                entity.Id = IdWorker.Current.nextId();
                entity.CompID = _WorkContext.CompID;
                entity.ShopID = _WorkContext.ShopID;
                entity.IsDelete = 0;
                entity.CreateUid = _WorkContext.User.UID;
                entity.CreateTime = DateTime.Now.ToLongValue();
                _VenueInfoRepository.Create(entity);

                // Commit decides the status: 1 on success, 0 otherwise, and the code and message
                // follow it.
                rs.status = _UnitOfWork.Commit() ? 1 : 0;
                if (rs.status != 1)
                {
                    rs.code = "009902";
                    rs.msg = "添加失败！";
                }
                else
                {
                    rs.code = "000000";
                    rs.msg = "添加成功！";
                }
                // The create log passes null as the before-image since no earlier record exists.
                CreateLog(null, model, ActionsType.Insert, I18n.T("添加场馆"), "", (byte)rs.status);
            }
            else
            {
                // Update only applies to undeleted venues found in the cache.
                entity = GetCacheList().Find(p => p.Id == model.Id && p.IsDelete == 0);
                if (entity == null)
                {
                    return new ToResultJson(0, "260202");
                }
                // A venue with status 2 cannot be edited and is rejected before any field changes.
                if (entity.VenueStatus == 2)
                {
                    return new ToResultJson(0, "260203");
                }
                // The reflection copy keeps the pre-edit values so the log can record before and
                // after.
                VenueInfo copy= entity.DeepCopyByReflect();
                // Only these five fields and the modify stamps are taken from the model; Id,
                // company, shop and creator fields keep their stored values.
                entity.VenueStatus = model.VenueStatus;
                entity.VenueName = model.VenueName;
                entity.RuleID = model.RuleID;
                entity.RegionID = model.RegionID;
                entity.Cost = model.Cost;//成本
                entity.ModifyTime = DateTime.Now.ToLongValue();
                entity.ModifyUid = _WorkContext.User.UID;
                _VenueInfoRepository.Update(entity);

                rs.status = _UnitOfWork.Commit() ? 1 : 0;
                if (rs.status != 1)
                {
                    rs.code = "009902";
                    rs.msg = "修改失败！";
                }
                else
                {
                    rs.code = "000000";
                    rs.msg = "修改成功！";
                }
                CreateLog(copy, entity, ActionsType.Update, I18n.T("修改场馆"), "", (byte)rs.status);
            }
            // The cache is cleared after both create and update, whether the commit succeeded or
            // not.
            RemoveCacheList();//更新后清除
            return rs;
        }

        /// <summary>
        /// 删除场馆信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DelVenueInfo(string Id)
        {
            ToResultJson rs = new ToResultJson();
            // Looks up the venue among undeleted cached entries; a missing venue or one with a
            // blank Id is rejected.
            VenueInfo info = GetCacheList().Find(p => p.Id == Id && p.IsDelete == 0);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "260102");
            }
            // A venue with status 2 cannot be deleted.
            if (info.VenueStatus == 2)
            {
                return new ToResultJson(0, "260203");
            }
            // Any undeleted combo whose VenueIds string contains this Id blocks deletion; Contains
            // is a substring test on the stored string.
            List<VenueCombo> venueCombos = _IVenueComboRepository.Get(x => x.CompID == _WorkContext.CompID && x.VenueIds.Contains(info.Id) && x.IsDelete == 0, null, true);
            if (venueCombos != null && venueCombos.Count > 0)
            {
                return new ToResultJson(0, "260203", "该场地已设置了场地套餐");
            }
            // The copy is taken before the delete fields are set, giving the log its before-image.
            VenueInfo copy= info.DeepCopyByReflect();
            // These fields are set on the in-memory entity for the log; the database change itself
            // is done by the SQL below.
            info.IsDelete = 1;
            info.DeleteTime = DateTime.Now.ToLongValue();
            info.DeleteUid = _WorkContext.User.UID;
            List<string> sqls = new List<string>();
            //删除场馆信息
            string sql = string.Format(" update tbl_venue set IsDelete=1,DeleteTime={0},DeleteUid='{1}' where Id='{2}' ", info.DeleteTime, info.DeleteUid, info.Id);
            sqls.Add(sql);
            //删除场馆的终端
            sql = string.Format(@" update tbl_venue_device set IsDelete=1,DeleteTime={0},DeleteUid='{1}' where VenueID='{2}' ", info.DeleteTime, info.DeleteUid, info.Id);
            sqls.Add(sql);

            // Both updates go to the write helper as one list; the result counts as success when
            // the returned number is above zero.
            rs.status = _GarvetraDapperWriteHelper.Instance.Execute(sqls) > 0 ? 1 : 0;
            if (rs.status != 1)
            {
                rs.code = "009902";
                rs.msg = "删除失败！";
            }
            else
            {
                rs.code = "000000";
                rs.msg = "删除成功！";
                // The cache is cleared only on success here, unlike SaveVenueInfo.
                RemoveCacheList();//更新后清除

            }
            // The delete is logged with ActionsType.Update because it is carried out as an update
            // of the IsDelete flag.
            CreateLog(copy, info, ActionsType.Update, I18n.T("删除场馆"), "", (byte)rs.status);
            return rs;
        }
        /// <summary>
        /// 修改场馆状态
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson ModifyVenueState(ModifyVenueStateDto model)
        {
            ToResultJson rs = new ToResultJson();
            // Status changes act only on undeleted venues found in the cache.
            VenueInfo info = GetCacheList().Find(p => p.Id == model.VenueID && p.IsDelete == 0);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "260102");
            }
            VenueInfo copy = info.DeepCopyByReflect();
            string log = "";
            // Allowed moves: Type 1 turns status 2 into 3 (cancel, after deleting reservation
            // details) or 0 into 1; Type 2 turns 1 into 0; Type 3 turns 3 into 1. Any other
            // starting status is rejected with a code.
            switch (model.Type)
            {
                case 1://取消订单，释放场馆
                    // Type 1 only accepts a venue in status 0 or 2; every other status returns
                    // early without saving.
                    if (info.VenueStatus != 0 && info.VenueStatus != 2)
                    {
                        return new ToResultJson(0, "260209");
                    }
                    if (info.VenueStatus == 2)
                    {
                        //记录日志，场馆释放,目前只考虑未开台的预约单
                        List<OrderVenueDetail> venueDetails = _OrderVenueDetailRepository.Get(p => p.CompID == _WorkContext.CompID && string.IsNullOrEmpty(p.OrderID) && p.VenueID == info.Id);
                        if (venueDetails != null && venueDetails.Count > 0)
                        {
                            foreach (var venueDetail in venueDetails)
                            {
                                // For each of them, every detail that points to it through MainID,
                                // OtherMainID or OrderVenueId is removed.
                                List<OrderVenueDetail> dts = _OrderVenueDetailRepository.Get(x => x.CompID == _WorkContext.CompID && (x.MainID == venueDetail.Id || x.OtherMainID == venueDetail.Id || x.OrderVenueId == venueDetail.Id));
                                if (dts != null && dts.Count > 0)
                                {
                                    foreach (OrderVenueDetail dt in dts)
                                    {
                                        _OrderVenueDetailRepository.Delete(dt);
                                    }
                                    //删除订单详情
                                    var ids = dts.Select(x => x.Id);
                                    // An order detail is removed only when both its
                                    // IndustryObjectID and its OrderID are among the removed
                                    // detail Ids and it has no OrderCode.
                                    List<OrderDetail> details = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && ids.Contains(p.IndustryObjectID) && ids.Contains(p.OrderID) && string.IsNullOrEmpty(p.OrderCode));
                                    if (details != null && details.Count > 0)
                                    {
                                        foreach (OrderDetail detail in details)
                                        {
                                            _OrderDetailRepository.Delete(detail);
                                        }
                                    }
                                }
                            }
                        }
                        log = "取消订单";
                        // After the cancellation the venue goes to status 3, not straight to 1, so
                        // it still needs a Type 3 step to become free.
                        info.VenueStatus = 3;
                    }
                    else
                    {
                        log = "场馆状态由维修改为空闲";
                        info.VenueStatus = 1;
                    }
                    break;
                case 2://激活维修
                    // Type 2 only starts from status 1.
                    if (info.VenueStatus != 1)
                    {
                        return new ToResultJson(0, "260205");
                    }
                    info.VenueStatus = 0;
                    log = "场馆状态由空闲改为维修";
                    break;
                case 3://清台
                    // Type 3 only starts from status 3.
                    if (info.VenueStatus != (byte)3)
                    {
                        return new ToResultJson(0, "260206");
                    }
                    info.VenueStatus = 1;
                    log = "场馆状态由待清台改为空闲";
                    break;
            }
            // A Type outside 1-3 matches no case, so the status stays as it was but the modify
            // stamps are still written and committed.
            info.ModifyTime = DateTime.Now.ToLongValue();
            info.ModifyUid = _WorkContext.User.UID;
            _VenueInfoRepository.Update(info);
            // Commit saves the venue update along with any deletions registered above.
            rs.status = _UnitOfWork.Commit() ? 1 : 0;
            if (rs.status != 1)
            {
                rs.code = "009902";
                rs.msg = "修改失败！";
            }
            else
            {
                rs.code = "000000";
                rs.msg = "修改成功！";
                RemoveCacheList();//更新后清除
                // After a successful Type 3 change the device service is told to act on this venue
                // with Type 2.
                if (model.Type == 3)//清台通知下继电器继续恢复电源
                {
                    try
                    {
                        // Any exception from the device call is caught and ignored, so the already
                        // committed status change still reports success.
                        new VenueDeviceService(_WorkContext).ConsumeVenueDeviceState(new ConsumeVenueDeviceStateDto { VenueID = info.Id, Type = 2 });
                    }
                    catch
                    { }
                }
            }
            // The log's remark is the text chosen in the switch, or empty for an unmatched Type.
            CreateLog(copy, info, ActionsType.Update, I18n.T("修改场馆状态"), log, (byte)rs.status);
            return rs;
        }
        #endregion

        #region ========VenueInfo辅助方法========
        /// <summary>
        /// 获取场馆信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<VenueInfoSelDto> GetVenueInfoSelList(VenueInfoSelFilterDto model)
        {
            // This reads from the repository through GetList, not from the cache, then keeps
            // undeleted venues of the current shop.
            var query = GetList().Where(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            if (!string.IsNullOrWhiteSpace(model.RegionID))
            {
                query = query.Where(p => p.RegionID == model.RegionID);
            }
            #region
            //场馆状态 1:空闲 2:开台/包厢 3:清台 0:维修
            if (model.Type == 1)
            {
                query = query.Where(p => p.VenueStatus == 1);
            }
            else if (model.Type == 2)
            {
                query = query.Where(p => p.VenueStatus == 2);
            }
            #endregion
            // Only the Id and name are projected for a selection list.
            return query.Select(p => new VenueInfoSelDto
            {
                Id = p.Id,
                VenueName = p.VenueName
            }).ToList();
        }

        /// <summary>
        /// Despite the array name, the values are matched against RegionID; an empty array returns
        /// every undeleted venue of the shop, and a null array throws on Length.
        /// </summary>
        public List<VenueInfoSelDto> GetVenueSelList(string[] ids)
        {
            var query = GetList().Where(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            #region
            if (ids.Length > 0)
            {
                query = query.Where(p => ids.Contains(p.RegionID));
            }
            #endregion
            return query.Select(p => new VenueInfoSelDto
            {
                Id = p.Id,
                VenueName = p.VenueName
            }).ToList();
        }

        /// <summary>
        /// 获取规则与套餐
        /// </summary>
        /// <param name="VenueID"></param>
        /// <returns></returns>
        public VenueTimeAndComboDto GetRuleAndComboByVenueID(string VenueID)
        {
            VenueTimeAndComboDto rs = new VenueTimeAndComboDto();

            #region -----获取规则-----
            // The rule is found through the venue's RuleID in a subquery; both tables are limited
            // to the current company and the rule must be undeleted.
            string strWhere = string.Format("SELECT * FROM tbl_venue_time_rule WHERE Id=(SELECT RuleID FROM tbl_venue WHERE Id='{0}' AND CompID={1}) AND CompID={1} AND IsDelete=0", SqlEscape(VenueID), _WorkContext.CompID);
            // When the venue has no rule, or the rule is deleted, vtr is null and Price and
            // Specials keep their defaults.
            VenueTimeRule vtr = _GarvetraDapperWriteHelper.Instance.Single<VenueTimeRule>(strWhere);
            if (vtr != null)
            {
                rs.Price = vtr.Price;
                rs.Specials = vtr.Specials;
            }
            #endregion

            #region -----获取套餐-----
            // The combo list starts empty, so callers get an empty list rather than null when
            // nothing applies.
            rs.comboList = new List<VenueCombo>();
            // Combos are matched by a substring test of VenueIds against the venue Id.
            List<VenueCombo> venueCombos = _IVenueComboRepository.Get(m => m.CompID == _WorkContext.CompID && m.IsDelete == 0 && m.VenueIds.Contains(VenueID));
            if (venueCombos != null && venueCombos.Count > 0)
            {
                // ValidType 1 needs now within [ValidStartTime, ValidEndTime); 2 needs today's
                // weekday number (Sunday is 0) to appear in ValidDays; 3 needs today's day of
                // month among the numbers in ValidDays. Other types are skipped.
                foreach (var item in venueCombos)
                {
                    //取有效的
                    if (item.ValidType == (byte)1
                        && item.ValidStartTime <= DateTime.Now.ToLongValue()
                        && item.ValidEndTime > DateTime.Now.ToLongValue())
                    {
                        //固定日期
                        rs.comboList.Add(item);
                    }
                    else if (item.ValidType == (byte)2)
                    {
                        //周几
                        if (item.ValidDays.IndexOf(((int)DateTime.Now.DayOfWeek).ToString()) > -1)
                        {
                            // The weekday test is a plain IndexOf on the text, so any occurrence
                            // of the digit in ValidDays counts.
                            rs.comboList.Add(item);
                            continue;
                        }
                    }
                    else if (item.ValidType == (byte)3)
                    {
                        //每月几号
                        if (Regex.Split(item.ValidDays, @"\D+").Any(d => d.TrimStart('0') == DateTime.Now.Day.ToString()))
                        {
                            // ValidDays is split on runs of non-digits and leading zeros are
                            // trimmed, so with "01,15" on the 1st, "01" becomes "1" and the combo
                            // is added.
                            rs.comboList.Add(item);
                        }
                    }
                }
            }
            #endregion

            #region -----获取配置-----
            // The venue settings come from VenueSettingService on the same work context.
            rs.Setting = new VenueSettingService(_WorkContext).GetOne();
            #endregion

            return rs;
        }
        /// <summary>
        /// 根据门店ID获取场地列表
        /// </summary>
        /// <returns></returns>
        public List<VenueInfo> GetVenueListByShopID()
        {
            // Filters the cached company list to undeleted venues of the current shop; an empty
            // result becomes a new list.
            var list = GetCacheList().Where(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            if (list == null || !list.Any())
                return new List<VenueInfo>();

            return list.ToList();
        }
        /// <summary>
        /// 判断是否已存在场馆名称
        /// </summary>
        /// <param name="model">场馆信息</param>
        /// <returns></returns>
        public bool IsExistVenueName(VenueInfoInputDto model)
        {
            // Names only collide within the same shop and region among undeleted venues; the
            // comparison is exact and case-sensitive.
            var query = GetCacheList().Where(p => p.ShopID == _WorkContext.ShopID && p.RegionID == model.RegionID && p.IsDelete == 0);
            if (query != null && query.Count() > 0)
            {
                // For a new venue any same-named venue counts; for an edit the venue's own record
                // is excluded, so keeping the same name is allowed.
                if (string.IsNullOrWhiteSpace(model.Id))
                {
                    if (query.Where(p => p.VenueName == model.VenueName).Count() > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    if (query.Where(p => p.VenueName == model.VenueName && p.Id != model.Id).Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取全部
        /// </summary>
        /// <returns></returns>
        public List<VenueInfo> GetCacheList()
        {
            // The key is the lower-cased company code plus ":VenueInfo:All", and on a miss the
            // loader fetches all venues of the company, deleted ones included.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:VenueInfo:All", () => GetList());
        }

        /// <summary>
        /// 清除缓存
        /// </summary>        
        public void RemoveCacheList()
        {
            // Uses the same key format as GetCacheList; every write path calls this so later reads
            // reload.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:VenueInfo:All");
        }
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        private List<VenueInfo> GetList()
        {
            // Only CompID is filtered, so the result spans all shops and includes soft-deleted
            // venues.
            return _VenueInfoRepository.Get(p => p.CompID == _WorkContext.CompID);
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlEscape(string value)
        {
            // Backslashes are doubled first and then single quotes, so "a'b" becomes "a''b" and
            // "a\b" becomes "a\\b"; null passes through as null.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
        #endregion
    }
}
