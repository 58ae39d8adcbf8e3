/*
 * Builds filtered, paged reports of member balance-change records and queues full exports of them,
 * and loads single balance or point log records by Id. The report and export methods assemble the
 * same WHERE fragment from the search DTO and the work context: time range, card lookup, shop
 * scope and company. The paged report runs that SQL through the Dapper helper. The export stores
 * the unpaged SQL text in a DoTaskLog for later processing. The per-member history instead queries
 * the repository through LINQ.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 变动日志
    /// </summary>
    public class MoneyLogService : ServiceBase
    {
        /// <summary>
        /// Repository built over the unit of work's write and read contexts; only the per-member
        /// LINQ query uses it.
        /// </summary>
        private readonly IMoneyLogRepository _MoneyLogRepository;
        /// <summary>
        /// Dapper helper bound to the read connection string; every raw SQL query in this class
        /// goes through it.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        public MoneyLogService(Luck.Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySQL, _WorkContext.ReadConnectString);
            _MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Escapes a value with MySqlHelper.EscapeString before it is placed inside quotes in SQL
        /// text; null passes through as null.
        /// </summary>
        private static string Esc(string value)
        {
            return value == null ? null : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// 获取所有变动记录
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MoneyLogReportDto> GetMoneyReportList(int page, int rows, out int total, MoneyLogReportSearchDto inputDto)
        {
            // Gives the out parameter a value before any query runs; GetPaged then overwrites it
            // with the count.
            total = 0;
            StringBuilder sqlParam = new StringBuilder();
            // STime and ETime are numeric; a value of zero or below means no bound, and when set
            // both bounds are inclusive.
            if (inputDto.STime > 0)
            {
                sqlParam.AppendFormat(" AND ml.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sqlParam.AppendFormat(" AND ml.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                // One search term is matched exactly against card number, mobile and external card
                // number, and as a substring of the card name.
                sqlParam.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", Esc(inputDto.CardId));
            }
            // ===================================================== 数据权限ShopID
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))//有使用数据权限的区域
            {
                // Each comma-separated shop id is escaped and rejoined, so "a,b" becomes ml.ShopId
                // in ('a','b'); this list takes priority over both branches below.
                var tempShopIdList = inputDto.dataLimitShopIdList.Split(',').Select(Esc);
                sqlParam.AppendFormat(" AND ml.ShopId in ('{0}') ", string.Join("','", tempShopIdList));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)//总部
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    sqlParam.AppendFormat(" AND ml.ShopId='{0}' ", Esc(inputDto.ShopId));
                }
            }
            else//分店
            {
                // A branch shop only ever sees its own records; any ShopId in the DTO is ignored
                // here.
                sqlParam.AppendFormat(" AND ml.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.ChangeType))
            {
                sqlParam.AppendFormat(" AND ml.ChangeType='{0}' ", Esc(inputDto.ChangeType));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.AccountType))
            {
                sqlParam.AppendFormat(" AND ml.AccountType='{0}' ", Esc(inputDto.AccountType));
            }

            // The company condition is appended in every case, so no query reaches another
            // company's rows.
            sqlParam.AppendFormat(" AND ml.CompID='{0}' ", _WorkContext.CompID);

            // A page value of 0 is treated like page 1; otherwise the offset is (page-1)*rows, so
            // page 3 with 20 rows gives LIMIT 40, 20.
            string sqlWhere = string.Format(" ORDER BY ml.CreateTime desc  LIMIT {0}, {1}  ",
                page == 0 ? 0 : (page - 1) * rows, rows);

            // SQL_CALC_FOUND_ROWS with the trailing SELECT FOUND_ROWS() lets total count every
            // matching row while the first statement returns only one page.
            string sql = string.Format(
                    @"SELECT SQL_CALC_FOUND_ROWS m.CardID,m.CardName,ml.StartMoney,ml.ChangeMoney,ml.EndMoney,ml.ChangeInfo,ml.AccountType,u.UserName,s.ShopName,ml.CreateTime,m.IsDelete MemDelStatus
FROM tbl_member_money_log ml
LEFT JOIN tbl_member_card m ON m.Id=ml.MemID
LEFT JOIN tbl_user u ON u.Id=ml.CreateUid
LEFT JOIN tbl_shop s ON s.Id=ml.ShopID WHERE 1=1  {0} {1};  SELECT FOUND_ROWS() as total;",
                    sqlParam.ToString(), sqlWhere);

            var itemList = _GarvetraDapperHelper.Instance.GetPaged<MoneyLogReportDto>(sql, out total);

            if (itemList != null && itemList.Count > 0)
            {
                foreach (var item in itemList)
                {
                    // Amounts are rewritten as strings with two decimals, so 12.5 becomes "12.50".
                    item.StartMoney = Convert.ToDecimal(item.StartMoney).ToString("#0.00");
                    item.ChangeMoney = Convert.ToDecimal(item.ChangeMoney).ToString("#0.00");
                    item.EndMoney = Convert.ToDecimal(item.EndMoney).ToString("#0.00");
                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        // CreateTime is expected as a 14-digit yyyyMMddHHmmss string; each Insert
                        // index allows for the separators already added, giving yyyy-MM-dd
                        // HH:mm:ss.
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                }
            }

            return itemList;
        }

        /// <summary>
        /// 导出余额变动记录
        /// </summary>
        /// <returns></returns>
        public ToResultJson ExportMoneyReportList_Plan(MoneyLogReportSearchDto inputDto, string date)
        {
            // Applies the same filters and shop scoping as GetMoneyReportList, so an export
            // matches what the report screen shows.
            StringBuilder sqlParam = new StringBuilder();
            if (inputDto.STime > 0)
            {
                sqlParam.AppendFormat(" AND ml.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sqlParam.AppendFormat(" AND ml.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                sqlParam.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", Esc(inputDto.CardId));
            }
            // ===================================================== 数据权限ShopID
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))//有使用数据权限的区域
            {
                var tempShopIdList = inputDto.dataLimitShopIdList.Split(',').Select(Esc);
                sqlParam.AppendFormat(" AND ml.ShopId in ('{0}') ", string.Join("','", tempShopIdList));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)//总部
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    sqlParam.AppendFormat(" AND ml.ShopId='{0}' ", Esc(inputDto.ShopId));
                }
            }
            else//分店
            {
                sqlParam.AppendFormat(" AND ml.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.ChangeType))
            {
                sqlParam.AppendFormat(" AND ml.ChangeType='{0}' ", Esc(inputDto.ChangeType));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.AccountType))
            {
                sqlParam.AppendFormat(" AND ml.AccountType='{0}' ", Esc(inputDto.AccountType));
            }

            sqlParam.AppendFormat(" AND ml.CompID='{0}' ", _WorkContext.CompID);

            // No LIMIT here, because the export covers every matching row.
            string sqlWhere = string.Format(" ORDER BY ml.CreateTime desc ");

            // Unlike the paged report, these joins also require the joined row's CompID to match
            // the log's.
            string sql = string.Format(
                    @"SELECT m.CardID,m.CardName,ml.StartMoney,ml.ChangeMoney,ml.EndMoney,ml.ChangeInfo,ml.AccountType,u.UserName,s.ShopName,ml.CreateTime,m.IsDelete MemDelStatus
FROM tbl_member_money_log ml
LEFT JOIN tbl_member_card m ON m.Id=ml.MemID and m.CompID=ml.CompID
LEFT JOIN tbl_user u ON u.Id=ml.CreateUid and u.CompID=ml.CompID
LEFT JOIN tbl_shop s ON s.Id=ml.ShopID and s.CompID=ml.CompID WHERE 1=1 {0} {1}; ",
                    sqlParam.ToString(), sqlWhere);

            // Nothing is run now: the SQL text and date are saved as a task in the WaitExport
            // state, and the result of Add is returned to the caller.
            return new DoTaskLogService(_WorkContext).Add(new DoTaskLog
            {
                MainCloumns = sql,
                ChildCloumns = date,
                TaskType = (int)DoTaskTypeEnum.ORDER,
                TaskState = (int)DoTaskStateEnum.WaitExport,
                TaskName = TaskReportTypeEnum.MoneyLog.ConvertToDesc() + "导出",
                ReportType = (int)TaskReportTypeEnum.MoneyLog,
            });
        }

        /// <summary>
        /// 根据会员ID查询余额变化记录
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="memId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<WxMoneyLogReportDto> GetBalanceChangeLogByMemID(int page, int rows, out int total, string memId, long startDate, long endDate)
        {
            // The query is limited to the current company and one member before any optional date
            // filter is added.
            var query = _MoneyLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            if (startDate > 0)
            {
                query = query.Where(x => x.CreateTime >= startDate);
            }
            if (endDate > 0)
            {
                query = query.Where(x => x.CreateTime <= endDate);
            }

            // The count runs before paging, so total reflects all matching records, not just this
            // page.
            total = query.Count();
            // Newest records come first; page is 1-based, so page 2 with 10 rows skips 10.
            var childList = query.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
            List<WxMoneyLogReportDto> dist = new List<WxMoneyLogReportDto>();

            if (childList != null && childList.Any())
            {
                foreach (var child in childList)
                {
                    // Only amount, description, time and account type are copied into the result.
                    WxMoneyLogReportDto item = new WxMoneyLogReportDto();
                    item.ChangeMoney = child.ChangeMoney;
                    item.ChangeInfo = child.ChangeInfo;
                    item.CreateTime = child.CreateTime;
                    item.AccountType = child.AccountType;
                    dist.Add(item);
                }
            }
            return dist;
        }

        public MoneyLog GetMoneyLog(string id)
        {
            // Looks up one balance log by Id through the read connection; the Id is escaped before
            // being quoted.
            return _GarvetraDapperHelper.Instance.Single<MoneyLog>($"select * from tbl_member_money_log where Id='{Esc(id)}'");
        }

        #region 积分
        public PointLog GetPointLog(string id)
        {
            // Reads the point log table even though this service otherwise handles balance logs.
            return _GarvetraDapperHelper.Instance.Single<PointLog>($"select * from tbl_member_point_log where Id='{Esc(id)}'");
        }


        #endregion
    }
}
