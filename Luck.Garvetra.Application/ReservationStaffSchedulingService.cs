/*
 * Links staff members to scheduling groups for the current company and lists staff with their
 * class and group. PageList reads through raw MySQL on the read connection, using a paging query
 * that also returns the unpaged row count. Save inserts or updates one scheduling row per staff
 * id, commits, and logs the before and after JSON. On success it removes the company's cached
 * list. GetAll and GetByID read that list back from LuckCache under a key built from the
 * lower-cased company code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///员工排班关系功能
    /// </summary>
    public class ReservationStaffSchedulingService : ServiceBase
    {
        #region [ DI ]
        /// <summary>
        /// Save writes scheduling rows through this repository, and GetList reads through it to
        /// fill the cache.
        /// </summary>
        private readonly IReservationStaffSchedulingRepository _ReservationStaffSchedulingRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public ReservationStaffSchedulingService(Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._ReservationStaffSchedulingRepository =
                    new ReservationStaffSchedulingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }
        #endregion

        /// <summary>
        /// 分页查询
        /// </summary>
        public List<ReservationStaffSchedulingDto> PageList(int page, int rows, out int total, ReservationStaffSchedulingInputDto model)
        {
            StringBuilder strSql = new StringBuilder();
            // Staff is the driving table, so every undeleted staff member of the shop appears even
            // without a scheduling row. For such a member ScheduId, GroupID and GroupName are
            // NULL.
            strSql.Append(" SELECT ss.Id as ScheduId,s.Id as StaffID,s.StaffName,s.ClassID,s.CompID,sc.ClassName,ss.GroupID,sg.GroupName FROM tbl_staff s "); 
            strSql.Append(" LEFT JOIN tbl_staff_class sc on sc.Id=s.ClassID  ");
            strSql.Append(" LEFT JOIN tbl_reservation_staff_scheduling ss on ss.StaffID=s.Id "); 
            // The group joins only when it belongs to the same shop as the staff member; otherwise
            // GroupName stays NULL.
            strSql.Append(" LEFT JOIN tbl_reservation_scheduling_group sg on sg.Id=ss.GroupID and sg.ShopID=s.ShopID ");
            strSql.Append(" WHERE s.IsDelete=0 ");
            if (!string.IsNullOrWhiteSpace(model.StaffName))
            {
                strSql.Append(" And StaffName LIKE @StaffName");
            }
            if (!string.IsNullOrWhiteSpace(model.ClassId))
            {
                strSql.Append(" And ClassID=@ClassId");
            }
            if (!string.IsNullOrWhiteSpace(model.GroupID))
            {
                // Filtering on GroupID drops staff with no scheduling row, because their joined
                // GroupID is NULL.
                strSql.Append(" And GroupID=@GroupID");
            }
            // Shop and company conditions always come from the work context, never from the input
            // model.
            strSql.Append(" And s.ShopID=@ShopID");
            strSql.Append(" And s.CompID=@CompID");

            // Values are bound as Dapper parameters. StaffName is wrapped in % signs for a
            // contains match.
            object param = new
            {
                StaffName = "%" + model.StaffName + "%",
                ClassId = model.ClassId,
                GroupID = model.GroupID,
                ShopID = _WorkContext.ShopID,
                CompID = _WorkContext.CompID
            };

            // Page 0 and page 1 both start at offset 0. For page 3 with 20 rows the clause is
            // LIMIT 40,20.
            string pageSql = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS lets the following FOUND_ROWS() return the inner query's row
            // count without the LIMIT, and GetPaged reads that count into total.
            string _strSql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + strSql.ToString() + ") tbl " + pageSql + " ; SELECT FOUND_ROWS() as total;";

            MySqlDapperRepository _MySqlDapperRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            return _MySqlDapperRepository.GetPaged<ReservationStaffSchedulingDto>(_strSql, out total, param);
        }

        /// <summary>
        /// 批量保存员工班次对应关系
        /// </summary>
        public ToResultJson Save(string ids, string groupId)
        {
            try
            {
                ToResultJson result = new ToResultJson(0, "000004");
                // A trailing comma is trimmed and blank entries are skipped below, so "a,,b,"
                // yields ids a and b.
                var arr = ids.TrimEnd(',').Split(',');
                List<ReservationStaffScheduling> saveList = new List<ReservationStaffScheduling>();
                // All of the company's rows are loaded once, and bStr keeps their JSON as the
                // before-image for the log.
                List<ReservationStaffScheduling> listExist = _ReservationStaffSchedulingRepository.Get(p => p.CompID == _WorkContext.CompID);
                string bStr = JsonConvert.SerializeObject(listExist);
                foreach (var item in arr.ToList())
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        ReservationStaffScheduling reservationstaffscheduling = null;
                        // A staff member with an existing row is moved to the new group; otherwise
                        // a new row is created. listExist is not refreshed inside the loop, so an
                        // id repeated in ids with no existing row is created once per occurrence.
                        if (listExist != null && listExist.Any(p => p.StaffID == item))
                        {
                            reservationstaffscheduling= listExist.FirstOrDefault(p => p.StaffID == item);
                            reservationstaffscheduling.GroupID = groupId;
                            reservationstaffscheduling.StaffID = item;
                            _ReservationStaffSchedulingRepository.Update(reservationstaffscheduling);
                        }
                        else {
                            reservationstaffscheduling = new ReservationStaffScheduling();
                            reservationstaffscheduling.Id = IdWorker.Current.nextId();
                            reservationstaffscheduling.CompID = _WorkContext.CompID;
                            reservationstaffscheduling.GroupID = groupId;
                            reservationstaffscheduling.StaffID = item;
                            _ReservationStaffSchedulingRepository.Create(reservationstaffscheduling); 
                        }
                        if (reservationstaffscheduling != null)
                        {
                            saveList.Add(reservationstaffscheduling);
                        }
                    }
                }
                // Status is 1 only when the commit succeeds. The log records the before and after
                // JSON with that status.
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                CreateLog(bStr, JsonConvert.SerializeObject(saveList), ActionsType.Modify, I18n.T("绑定班组"), "", (byte)result.status);// operate log
                if (result.status == 1)
                {
                    //清除缓存信息
                    RemoveCacheList();
                    return new ToResultJson(1, "000000");
                }
                else
                {
                    return new ToResultJson(0, "009902");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null ids, returns the failure code with the
                // exception message.
                return new ToResultJson(0, "009902", ex.Message);
            }
        }

        /// <summary>
        /// 获取所以员工设置信息
        /// </summary>
        public List<ReservationStaffScheduling> GetAll(bool includeDelete = false)
        {
            // Served from the cache, so rows changed outside Save show up only after
            // RemoveCacheList runs.
            return GetCacheList();
        }

        /// <summary>
        /// 根据请求获取信息
        /// </summary>
        public ReservationStaffScheduling GetByID(string id)
        {
            // Searches the cached company list in memory, so it only finds rows of the current
            // company.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 清除列表缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key format must match GetCacheList's, or the old list stays cached.
            Core.LuckCache.CacheInstance.Remove(string.Format("{0}:ReservationStaffScheduling:All", _WorkContext.CompCode.ToLower()));
        }

        #region 缓存相关

        /// <summary>
        /// 获取缓存列表
        /// </summary>
        /// <returns></returns>
        private List<ReservationStaffScheduling> GetCacheList()
        {
            // Passes GetList as the loader for the key "<lower-cased company
            // code>:ReservationStaffScheduling:All".
            return Core.LuckCache.CacheInstance.Get<List<ReservationStaffScheduling>>(string.Format("{0}:ReservationStaffScheduling:All", _WorkContext.CompCode.ToLower()),
                    () => GetList());
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        private List<ReservationStaffScheduling> GetList()
        {
            // Reads every scheduling row of the current company straight from the repository.
            return _ReservationStaffSchedulingRepository.Get(p=>p.CompID==_WorkContext.CompID);
        }



        #endregion
    }
}
