/*
 * Records and queries background task entries for the current company. Writes go through a
 * repository on the shared unit of work, and list reads go through raw SQL on the read connection.
 * Add stamps a new entry with company, shop, creator and time, commits it, and on success clears
 * the company's cached task list. GetTaskList and GetVenueTaskList consume the rows they return,
 * deleting or flagging them in the same call so a later call does not return them again. The
 * remaining queries check whether matching tasks are pending or running.
 */
#region Using Directives

using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.Domain.Repository;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;

#endregion

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 任务管理接口实现
    /// </summary>
    public class DoTaskLogService : ServiceBase
    {
        /// <summary>
        /// Handles creates, updates, deletes and predicate queries over the unit of work's write
        /// and read contexts, so its changes are saved only when _UnitOfWork.Commit runs.
        /// </summary>
        private readonly IDoTaskLogRepository _DoTaskLogRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public DoTaskLogService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._DoTaskLogRepository = new DoTaskLogRepository<GarvetraDbContext>(_UnitOfWork.Context, this._UnitOfWork.ReadContext);
            // The raw SQL readers use this MySQL helper on the read connection string, so rows
            // they return come from the read side while changes to those rows go through the
            // repository.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 添加
        /// </summary>
        public ToResultJson Add(DoTaskLog model)
        {
            // A caller-supplied Id is kept; only a null or empty Id gets a newly generated one.
            if (string.IsNullOrEmpty(model.Id))
                model.Id = IdWorker.Current.nextId();
            // Company, shop, creator and creation time are always overwritten from the work
            // context, whatever the caller set.
            model.CompID = _WorkContext.CompID;
            model.ShopID = _WorkContext.ShopID;
            model.CreateUid = _WorkContext.User.UID;
            model.CreateTime = DateTime.Now.ToLongValue();
            model.Create(_WorkContext.User);
            ToResultJson result = new ToResultJson();
            _DoTaskLogRepository.Create(model);
            // The boolean from Commit becomes status 1 or 0, and both outcomes are logged below
            // with that status.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = I18n.T("添加任务") + I18n.T("失败");
            }
            else
            {
                // The cache entry is dropped only after a successful commit, so a failed insert
                // leaves the cache unchanged.
                RemoveCacheList();
                result.code = "000000";
                result.msg = I18n.T("添加任务") + I18n.T("成功");
                // data carries the Id, including one generated above.
                result.data = model.Id;
            }
            CreateLog(model, null, ActionsType.Add, I18n.T("任务管理"), result.msg, (byte)result.status);
            return result;
        }

        /// <summary>
        /// 任务分组列表
        /// </summary>
        /// <param name="page">page</param>
        /// <param name="rows">rows</param>
        /// <param name="records">records</param>
        /// <param name="filterDto">filterDto</param>
        /// <param name="sort">sort</param>
        /// <param name="isAsc">isAsc</param>
        /// <returns>List</returns>
        public List<TaskWorkOutputDto> TaskWorkTable(int page, int rows, out int records, TaskWorkFilterDto filterDto, string sort = "CreateTime", bool isAsc = false)
        {
            // Builds the body of a WHERE clause, plus an optional ORDER BY, that GetPaged applies
            // to the derived table below; rows are always limited to the current company and to
            // tasks the current user created.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.AppendFormat("CompID = {0}", _WorkContext.CompID);
            sqlBuilder.AppendFormat(" and CreateUid = '{0}'", _WorkContext.User.UID);
            if (filterDto.BeginTime.HasValue)
            {
                sqlBuilder.Append(" AND ");
                // BeginTime is exclusive and EndTime inclusive, both compared as the long values
                // produced by ToLongValue.
                sqlBuilder.AppendFormat("CreateTime>{0}", filterDto.BeginTime.Value.ToLongValue());
            }
            if (filterDto.EndTime.HasValue)
            {
                sqlBuilder.Append(" AND ");
                sqlBuilder.AppendFormat("CreateTime<={0}", filterDto.EndTime.Value.ToLongValue());
            }
            if (!string.IsNullOrEmpty(filterDto.TaskName))
            {
                sqlBuilder.Append(" AND ");
                sqlBuilder.AppendFormat("TaskName like '%{0}%' ", EscapeSqlValue(filterDto.TaskName));
            }
            // A TaskState of 0 adds no state filter.
            if (filterDto.TaskState != 0)
            {
                sqlBuilder.Append(" AND ");
                sqlBuilder.AppendFormat("TaskState = {0}", filterDto.TaskState);
            }
            if (!string.IsNullOrWhiteSpace(filterDto.TaskType))
            {
                // Entries that don't parse as integers are dropped, so "3, x,4" gives TaskType in
                // (3,4), while "x" alone gives TaskType in (NULL), which matches no rows.
                var taskTypes = filterDto.TaskType.Split(',').Select(t => t.Trim()).Where(t => int.TryParse(t, out _)).ToList();
                sqlBuilder.Append(" AND ");
                sqlBuilder.AppendFormat("TaskType in ({0})", taskTypes.Count > 0 ? string.Join(",", taskTypes) : "NULL");
            }
            // sort goes into the SQL only when every character is a letter, digit or underscore;
            // an empty value or any other value leaves the query without ORDER BY instead of
            // failing.
            if (!string.IsNullOrEmpty(sort) && sort.All(c => char.IsLetterOrDigit(c) || c == '_'))
            {
                sqlBuilder.AppendFormat(" ORDER BY {0} {1}", sort, (isAsc ? "ASC" : "DESC"));
            }
            // The derived table, aliased o, adds the shop name and the creator's user name through
            // left joins, so tasks without a matching shop or user still appear, with those
            // columns null.
            var table = " (SELECT a.*,b.ShopName,c.UserName FROM tbl_do_task_log a LEFT JOIN tbl_shop b ON a.ShopID = b.Id LEFT JOIN tbl_user c ON a.CreateUid = c.Id) o ";
            return _GarvetraDapperHelper.Instance.GetPaged<TaskWorkOutputDto>(page, rows, table, sqlBuilder.ToString(), out records, "*".Split(','));
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the task name text stays inside the quoted LIKE
        /// literal; % and _ are left as they are and still act as wildcards.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 查询任务列表
        /// </summary>
        /// <returns>list</returns>
        public List<DoTaskLog> GetTaskList()
        {
            // Selects rows with IsExportDetail 0, TaskState 1 and TaskType 3 or 4 in the current
            // company whose OperationScript contains the current UID as a substring.
            var sql = string.Format("SELECT * FROM tbl_do_task_log WHERE IsExportDetail=0 AND TaskState=1 AND TaskType IN(3,4) AND CompID={0} AND OperationScript LIKE '%{1}%'", _WorkContext.CompID, _WorkContext.UID);
            var list = _GarvetraDapperHelper.Instance.Get<DoTaskLog>(sql);
            if (list != null && list.Count > 0)
            {
                // Each returned row is consumed: rows with a ReportType above 0 are deleted, and
                // the rest get IsExportDetail 1, so none of them matches the IsExportDetail=0
                // filter again.
                foreach (var item in list)
                {
                    if (item.ReportType > 0)
                    {
                        _DoTaskLogRepository.Delete(item);
                    }
                    else
                    {
                        item.IsExportDetail = 1;
                        _DoTaskLogRepository.Update(item);
                    }
                }
                // One commit covers all the deletes and updates; its result is not checked, and
                // the list is returned as read either way.
                _UnitOfWork.Commit();
            }
            // Deleted rows are still in the returned list, and the list is null or empty whenever
            // Get returned it so.
            return list;
        }

        /// <summary>
        /// 查询场馆任务列表
        /// </summary>
        /// <returns>list</returns>
        public List<DoTaskLog> GetVenueTaskList()
        {
            // Selects task type 6 rows created by the current user in the current company.
            var sql = string.Format("SELECT * FROM tbl_do_task_log WHERE TaskType=6 AND CompID={0} AND CreateUid='{1}'", _WorkContext.CompID, _WorkContext.UID);
            var list = _GarvetraDapperHelper.Instance.Get<DoTaskLog>(sql);
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Every row found is deleted, so each venue task is returned by one call only.
                    _DoTaskLogRepository.Delete(item);
                }
                _UnitOfWork.Commit();
            }
            return list;
        }

        /// <summary>
        /// 查询任务信息
        /// </summary>
        /// <param name="id">id</param>
        /// <returns></returns>
        public DoTaskLog GetSingle(string id)
        {
            // The ?. operator covers a null result from Get, and an id belonging to another
            // company yields null.
            var info = _DoTaskLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.Id == id, null, false)?.FirstOrDefault();
            if (info == null) return null;          
            return info;
        }

        /// <summary>
        /// 查询数据初始化任务
        /// 取待执行或执行中的初始化任务
        /// </summary>
        /// <returns></returns>
        public DoTaskLog FindInitializationTaskInfo()
        {
            // Returns the company's InitalDeposit task in Pending or TaskDoing state;
            // InitializationService treats a non-null result with an Id as an initialization
            // already under way.
            return _DoTaskLogRepository.Find(p=>p.CompID==_WorkContext.CompID && p.TaskType==(int)(DoTaskType.InitalDeposit)&& (p.TaskState==(int)DoTaskLogState.Pending|| p.TaskState==(int)DoTaskLogState.TaskDoing));
        }
        /// <summary>
        /// 查询任务信息
        /// </summary>
        /// <param name="TaskType">任务类型，见DoTaskType</param>
        /// <param name="ReportType">报表类型 见ReportType</param>
        /// <returns></returns>
        public bool HasTask(int TaskType, int ReportType)
        {
            // True when a pending or running task with this task type and report type exists in
            // the company.
            return _DoTaskLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.TaskType == TaskType && p.ReportType == ReportType&&(p.TaskState==(int)DoTaskLogState.Pending||p.TaskState==(int)DoTaskLogState.TaskDoing));
        }
        /// <summary>
        /// 查询是否有任务正在执行
        /// </summary>
        /// <param name="TaskType"></param>
        /// <returns></returns>
        public bool HasTaskDoing(int TaskType)
        {
            // Same Pending/TaskDoing check as HasTask(int, int), but it matches any report type.
            List<int> states = new List<int>();
            states.Add((int)DoTaskLogState.Pending);
            states.Add((int)DoTaskLogState.TaskDoing);

            return _DoTaskLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.TaskType == TaskType && states.Contains(p.TaskState));
        }
        /// <summary>
        /// 查询任务信息
        /// </summary>
        /// <returns></returns>
        public bool HasTask()
        {
            // Only Pending counts here, not TaskDoing, across the five listed task types.
            List<int> types = new List<int>();
            types.Add((int)DoTaskType.OpenCard);
            types.Add((int)DoTaskType.Recharge);
            types.Add((int)DoTaskType.Sale);
            types.Add((int)DoTaskType.Venue);
            types.Add((int)DoTaskType.Push);
            return _DoTaskLogRepository.Contains(p => p.CompID == _WorkContext.CompID  && p.TaskState == (int)DoTaskLogState.Pending && types.Contains(p.TaskType));
        }

        public void RemoveCacheList()
        {
            // The key is the lowercased company code followed by ":DoTaskLog:All", so company code
            // "ABC" gives "abc:DoTaskLog:All".
            LuckCache.CacheInstance.Remove(string.Format("{0}:DoTaskLog:All", _WorkContext.CompCode.ToLower()));
        }

        private List<DoTaskLog> GetCacheList()
        {
            // Reads all of the company's entries straight from the repository, not from the cache
            // key that RemoveCacheList clears.
            return _DoTaskLogRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
    }
}
