/*
 * Manages a company's goods units in the tbl_goods_unit_log table: bulk-seeding default units,
 * adding, editing, enabling, disabling and deleting custom units, and listing them. Writes go
 * through the repository and are saved by a single _UnitOfWork.Commit, except the bulk
 * enable/disable, which issues one Dapper UPDATE on the write connection. Listing queries use
 * Dapper on the read connection. Every row is scoped to _WorkContext.CompID, and each successful
 * write clears the shared "global:GoodsUnit:All" cache entry. Every write method records an audit
 * entry through CreateLog on each branch, whether or not the write succeeded.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.Domain.Repository;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
   /// <summary>
   /// Each instance is bound to one ChainWorkContext, whose CompID, UID and UserName stamp and
   /// scope every record it reads or writes.
   /// </summary>
   public class VIPGoodsUnitService : ServiceBase
    {
        #region Construction
        /// <summary>
        /// Dapper helper on ReadConnectString, used by the three listing queries.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// Dapper helper on ConnectString, used only for the bulk UPDATE in EditUnitList.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperLogHelper;
        private readonly IVIPGoodsUnitLogRepository vIPGoodsUnitLogRepository;
        public VIPGoodsUnitService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The repository is built on the same unit of work that the methods commit, so Create,
            // Update and Delete are saved only when _UnitOfWork.Commit runs.
            vIPGoodsUnitLogRepository = new VIPGoodsUnitLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperLogHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
        }


        #endregion


        /// <summary>
        /// 新增系统单位
        /// </summary>
        /// <param name="Listlogs"></param>
        /// <returns></returns>
        public ToResultJson AddLog(List<GoodsUnit> Listlogs)
        {
            // Starts with status 0 and an empty message; these are replaced only after the commit.
            ToResultJson result = new ToResultJson(0, "");
            foreach (var info in Listlogs)
            {
                VIPGoodsUnitLog log = new VIPGoodsUnitLog();
                // Pauses one millisecond per record after taking an id, so seeding 200 units takes
                // at least 200 ms.
                log.Id = (((IdWorker.Current.nextId())).ToLong());
                System.Threading.Thread.Sleep(1);
                log.UnitID = Convert.ToInt64(info.Id);
                log.UnitName = info.UnitName;
                log.CompID = _WorkContext.CompID;
                log.IsDelete = (int)YesOrNoEnum.N;
                // Seeded units start with IsEnable set to Enable.N and IsSystem set to
                // YesOrNoEnum.N. GetList only returns rows whose IsEnable is 0.
                log.IsEnable = (int)Enable.N;
                log.CreateUid = _WorkContext.UID;
                log.CreateTime = DateTime.Now.ToLongValue();
                log.Sort = 0;
                log.IsSystem = (int)YesOrNoEnum.N;
                vIPGoodsUnitLogRepository.Create(log);
            }
            // All rows queued in the loop are saved by this one commit. A true result maps to
            // DataStatus.Normal and a false one to DataStatus.Deleted.
            result.status = (_UnitOfWork.Commit()) ? (int)DataStatus.Normal : (int)DataStatus.Deleted;
            result.msg = $"{I18n.T("批量添加默认单位", "zh_CN")}{(result.status == (int)DataStatus.Normal ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},操作员:{_WorkContext.UserName}";
            // The cache is cleared only when status equals 1. The audit entry below is written in
            // either case.
            if (result.status == 1)
            {
                RemoveCacheList();
            }
            CreateLog(null, null, ActionsType.Add, I18n.T("批量添加默认单位", "zh_CN"), result.msg, (byte)result.status);
            return result;
        }

        /// <summary>
        /// 新增系统单位
        /// </summary>
        /// <param name="Listlogs"></param>
        /// <returns></returns>
        public ToResultJson AddLog(List<GoodsUnit> Listlogs, out List<VIPGoodsUnitLog> list)
        {
            ToResultJson result = new ToResultJson(0, "");
            // list is assigned before the loop, so the out parameter is set even if an exception
            // is thrown. It then holds only the records built before the failure.
            list = new List<VIPGoodsUnitLog> ();
            try
            {
                foreach (var info in Listlogs)
                {
                    VIPGoodsUnitLog log = new VIPGoodsUnitLog();
                    log.Id = (((IdWorker.Current.nextId())).ToLong());
                    System.Threading.Thread.Sleep(1);
                    log.UnitID = Convert.ToInt64(info.Id);
                    log.UnitName = info.UnitName;
                    log.CompID = _WorkContext.CompID;
                    log.IsDelete = (int)YesOrNoEnum.N;
                    log.IsEnable = (int)Enable.N;
                    log.CreateUid = _WorkContext.UID;
                    log.CreateTime = DateTime.Now.ToLongValue();
                    log.Sort = 0;
                    log.IsSystem = (int)YesOrNoEnum.N;
                    list.Add(log);
                    vIPGoodsUnitLogRepository.Create(log);
                }
                result.status = (_UnitOfWork.Commit()) ? (int)DataStatus.Normal : (int)DataStatus.Deleted;
                result.msg = $"{I18n.T("批量添加默认单位", "zh_CN")}{(result.status == (int)DataStatus.Normal ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},操作员:{_WorkContext.UserName}";
                if (result.status == 1)
                {
                    RemoveCacheList();
                }
            }
            catch (Exception ex)
            {
                // After a caught exception, result keeps whatever values were set before the
                // throw. If nothing was committed yet, that is status 0 and an empty message. The
                // audit entry below still runs.
                LoggerHelper.Error($"新增系统单位异常：{ _WorkContext.CompCode}", ex);
            }
           
            CreateLog(null, null, ActionsType.Add, I18n.T("批量添加默认单位", "zh_CN"), result.msg, (byte)result.status);
            return result;
        }


        public void RemoveCacheList()
        {
            // The key carries no CompID, so a write by any company clears the cached list for all
            // of them.
            string cacheKey = "global:GoodsUnit:All";
            LuckCache.CacheInstance.Remove(cacheKey);
        }

        /// <summary>
        /// 单位数据
        /// </summary>
        /// <returns></returns>
        public List<VIPGoodsUnitLog> GetList()
        {
            var sql = new StringBuilder();
            // Besides filtering out deleted rows, this also requires IsEnable=0, while GetListAll
            // keeps rows with any IsEnable value.
            sql.AppendFormat(@" select *  from tbl_goods_unit_log where 1=1 and IsDelete=0 and IsEnable=0 and CompID={0} order by Sort desc,IsEnable desc", _WorkContext.CompID);
            return _GarvetraDapperHelper.Instance.Get<VIPGoodsUnitLog>(sql.ToString());
        }

        public List<VIPGoodsUnitLog> GetListAll()
        {
            var sql = new StringBuilder();
            sql.AppendFormat(@" select *  from tbl_goods_unit_log where 1=1 and IsDelete=0 and CompID={0} order by Sort desc,IsEnable desc", _WorkContext.CompID);
            return _GarvetraDapperHelper.Instance.Get<VIPGoodsUnitLog>(sql.ToString());
        }


        /// <summary>
        /// Paged listing with an optional UnitName filter. total receives the full match count,
        /// ignoring the page limits.
        /// </summary>
        public List<VIPGoodsUnitLogDT> GetListAll(int page, int rows,  string SearchKey, out int total)
        {
            var sql = new StringBuilder();
            // The raw search text is kept in keyword, because SearchKey is overwritten below with
            // the SQL fragment.
            string keyword = SearchKey;
            if (!string.IsNullOrEmpty(SearchKey))
            {
                // When the search text is null or empty, SearchKey stays as it is and format slot
                // {3} adds nothing, so no name filter applies.
                SearchKey = " and UnitName like @SearchKey";
            }
            // The offset is (page - 1) * rows, so page 3 with 20 rows starts at offset 40; page 0
            // and page 1 both start at 0. MySQL's SQL_CALC_FOUND_ROWS lets the second statement,
            // FOUND_ROWS(), return the count without the LIMIT.
            sql.AppendFormat(@" select SQL_CALC_FOUND_ROWS *  from tbl_goods_unit_log   where 1=1 and IsDelete=0  and CompID={0} {3} order by Sort desc,IsEnable desc    LIMIT {1},{2}; SELECT FOUND_ROWS() as total;", _WorkContext.CompID, page == 0 ? 0 : (page - 1) * rows, rows, SearchKey);
            // The @SearchKey parameter is always supplied, wrapped in % wildcards for a contains
            // match. For "box" it becomes "%box%".
            return _GarvetraDapperHelper.Instance.GetPaged<VIPGoodsUnitLogDT>(sql.ToString(), out total, new { SearchKey = "%" + keyword + "%" });
        }

        /// <summary>
        /// 添加自定义单位
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson AddUnit(VIPGoodsUnitLog dto)
        {
            ToResultJson result = new ToResultJson(0, "");
            // Looks for an existing unit with the same name in the current company. Which of the
            // three branches runs depends on this result and its IsEnable.
            var log = vIPGoodsUnitLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.UnitName == dto.UnitName, true);
            if (log == null)
            {
                VIPGoodsUnitLog info = new VIPGoodsUnitLog();
                // Ids come from IdWorker, again followed by a one-millisecond pause.
                info.Id = (((IdWorker.Current.nextId())).ToLong());
                System.Threading.Thread.Sleep(1);
                info.UnitName = dto.UnitName;
                info.CompID = _WorkContext.CompID;
                info.IsDelete = (int)YesOrNoEnum.N;
                info.CreateUid = _WorkContext.UID;
                info.CreateTime = DateTime.Now.ToLongValue();
                info.Sort = dto.Sort;
                // Custom units get IsSystem set to the value of Enable.Y, a fixed UnitID of 8888,
                // and the caller's Sort. IsEnable is not assigned here.
                info.IsSystem = (int)Enable.Y;
                info.UnitID = 8888;
                vIPGoodsUnitLogRepository.Create(info);
                result.status = (_UnitOfWork.Commit()) ? (int)DataStatus.Normal : (int)DataStatus.Deleted;
                result.msg = string.Format((result.status == (int)DataStatus.Normal ? I18n.T("添加自定义单位成功", "zh_CN") : I18n.T("添加自定义单位失败", "zh_CN")));
                if (result.status == 1)
                {
                    RemoveCacheList();
                }
                CreateLog(null, null, ActionsType.Add, I18n.T("添加自定义单位", "zh_CN"), result.msg, (byte)result.status);
            }
            else if (log != null && log.IsEnable == (int)Enable.Y)
            {
                    // For a duplicate name, the data field of the result tells the two cases
                    // apart: "0" when the existing unit's IsEnable equals Enable.Y, and "1"
                    // otherwise. Both set status to DataStatus.Deleted.
                    result = new ToResultJson(0, "0");
                    result.status = (int)DataStatus.Deleted;
                    result.msg = string.Format(I18n.T("该单位未启用", "zh_CN"));

                CreateLog(null, null, ActionsType.Add, I18n.T("该单位未启用", "zh_CN"), result.msg, (byte)result.status);
            }
            else
            {
                result = new ToResultJson(0, "1");
                result.status = (int)DataStatus.Deleted;
                result.msg = string.Format(I18n.T("该单位已存在", "zh_CN"));

                CreateLog(null, null, ActionsType.Add, I18n.T("该单位已存在", "zh_CN"), result.msg, (byte)result.status);

            }
            return result;
        }

        /// <summary>
        /// 编辑自定义单位
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public ToResultJson EditUnit(VIPGoodsUnitLog log)
        {
         

            ToResultJson result = new ToResultJson(0, "");
            // Confirms that the id belongs to the current company before anything is written. If
            // it does not, the method fails and exits early.
            var current = vIPGoodsUnitLogRepository.Single(p => p.Id == log.Id && p.CompID == _WorkContext.CompID, true);
            if (current == null)
            {
                result.status = (int)DataStatus.Deleted;
                result.msg = string.Format(I18n.T("编辑自定义单位失败", "zh_CN"));
                CreateLog(null, null, ActionsType.Add, I18n.T("编辑自定义单位", "zh_CN"), result.msg, (byte)result.status);
                return result;
            }
            // Overwrites the caller's CompID, so the update cannot move the record to another
            // company.
            log.CompID = _WorkContext.CompID;
            var info = vIPGoodsUnitLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.UnitName == log.UnitName, true);
            // The update goes ahead when no unit has the new name, when the unit with that name is
            // this same record, or when the incoming record's IsSystem is YesOrNoEnum.N. It writes
            // the caller's whole object, not the loaded current entity.
            if (info == null || info.Id==log.Id || log.IsSystem==(int)YesOrNoEnum.N)
            {
                vIPGoodsUnitLogRepository.Update(log);
                result.status = (_UnitOfWork.Commit()) ? (int)DataStatus.Normal : (int)DataStatus.Deleted;
                result.msg = string.Format((result.status == (int)DataStatus.Normal ? I18n.T("编辑自定义单位成功", "zh_CN") : I18n.T("编辑自定义单位失败", "zh_CN")));
                if (result.status == 1)
                {
                    RemoveCacheList();

                }
                CreateLog(null, null, ActionsType.Add, I18n.T("编辑自定义单位", "zh_CN"), result.msg, (byte)result.status);
            }
            else
            {
                result = new ToResultJson(0, "");
                result.status = (int)DataStatus.Deleted;
                result.msg = string.Format(I18n.T("该单位已存在", "zh_CN"));

                CreateLog(null, null, ActionsType.Add, I18n.T("该单位已存在", "zh_CN"), result.msg, (byte)result.status);
            }
            return result;
        }

        /// <summary>
        /// Looks up a unit by company and name and copies only IsEnable from the argument onto it.
        /// Every other incoming field is ignored.
        /// </summary>
        public ToResultJson addEdit(VIPGoodsUnitLog log)
        {
            ToResultJson result = new ToResultJson(0, "");
            var info = vIPGoodsUnitLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.UnitName == log.UnitName, true);
            if (info!=null)
            {
                 info.IsEnable = log.IsEnable;
                vIPGoodsUnitLogRepository.Update(info);
                result.status = (_UnitOfWork.Commit()) ? (int)DataStatus.Normal : (int)DataStatus.Deleted;
                result.msg = string.Format((result.status == (int)DataStatus.Normal ? I18n.T("编辑自定义单位成功", "zh_CN") : I18n.T("编辑自定义单位失败", "zh_CN")));
                if (result.status == 1)
                {
                    RemoveCacheList();

                }
                CreateLog(null, null, ActionsType.Add, I18n.T("编辑自定义单位", "zh_CN"), result.msg, (byte)result.status);
            }
            else
            {
                // When no unit has that name, this fails with status DataStatus.Deleted and the
                // already-exists message text.
                result = new ToResultJson(0, "");
                result.status = (int)DataStatus.Deleted;
                result.msg = string.Format(I18n.T("该单位已存在", "zh_CN"));

                CreateLog(null, null, ActionsType.Add, I18n.T("该单位已存在", "zh_CN"), result.msg, (byte)result.status);
            }
            return result;
        }


        /// <summary>
        /// 批量禁用与启用
        /// </summary>
        /// <param name="unitLogs"></param>
        /// <returns></returns>
        public ToResultJson EditUnitList(VIPGoodsUnitLogDTO unitLogs)
        {
            StringBuilder sql = new StringBuilder();
         
            ToResultJson result = new ToResultJson(0, "");
            // Reads UnitList.Length, so UnitList must not be null. The SQL text is built only when
            // the list has at least one id.
            if (unitLogs.UnitList.Length>0)
            {
                sql.Append(@"UPDATE tbl_goods_unit_log set  IsEnable=@IsEnable where ID in @Ids and CompID=@CompID");
            }
           
            // Dapper expands the array bound to "in @Ids" into one parameter per id. The CompID
            // condition limits the update to the current company's rows. status first holds the
            // value returned by Update, which is checked with > 0 below.
            result.status = _GarvetraDapperLogHelper.Instance.Update(sql.ToString(), new { IsEnable = unitLogs.IsEnable, Ids = unitLogs.UnitList, CompID = _WorkContext.CompID });
            result.msg = string.Format((result.status > 0 ? I18n.T("操作成功", "zh_CN") : I18n.T("操作失败", "zh_CN")));
           // status is reset to exactly 1 or 0 by comparing the message with the untranslated
           // success text. The cache is cleared only in the first case.
           if(result.msg== "操作成功")
            {
                result.status = 1;
                RemoveCacheList();
            }
           else
            {
                result.status = 0;
            }
            CreateLog(null, null, ActionsType.Add, I18n.T("批量启用或禁用单位", "zh_CN"), result.msg, (byte)result.status);
            return result;
        }

        /// <summary>
        /// 删除自定义数据
        /// </summary>
        /// <param name="unitLogs"></param>
        /// <returns></returns>
        public ToResultJson DeleteUnit(VIPGoodsUnitLog unitLogs)
        {
            ToResultJson result = new ToResultJson(0, "");
            // Confirms that the id exists in the current company. The delete then runs by id
            // through the repository.
            var oleInfo = vIPGoodsUnitLogRepository.Single(p=>p.Id==unitLogs.Id && p.CompID == _WorkContext.CompID,true);
            if (oleInfo != null)
            {
                vIPGoodsUnitLogRepository.Delete(unitLogs.Id);
                result.status = (_UnitOfWork.Commit()) ? (int)DataStatus.Normal : (int)DataStatus.Deleted;
                result.msg = string.Format((result.status == (int)DataStatus.Normal ? I18n.T("删除单位成功", "zh_CN") : I18n.T("删除单位失败", "zh_CN")));
                if (result.status == 1)
                {
                    RemoveCacheList();

                }
                CreateLog(null, null, ActionsType.Add, I18n.T("删除单位", "zh_CN"), result.msg, (byte)result.status);
            }
            else
            {
                // When no matching record is found, nothing is deleted, and the method returns
                // status DataStatus.Deleted with the already-deleted message.
                result = new ToResultJson(0, "");
                result.status = (int)DataStatus.Deleted;
                result.msg = string.Format(I18n.T("该单位已删除", "zh_CN"));

                CreateLog(null, null, ActionsType.Add, I18n.T("该单位已删除", "zh_CN"), result.msg, (byte)result.status);

            }
            return result;
        }


    }
}
