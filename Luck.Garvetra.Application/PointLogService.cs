/*
 * Provides the point-change counterpart of the balance reports: a filtered, sortable paged list, a
 * paged report, and a queued export. The paged list builds a bare condition string and passes it,
 * with a joined subquery as the table and a fixed column list, to the Dapper helper's paging
 * overload. The report and the export share the same WHERE fragment, built from time range, card
 * lookup, shop scope, point type and company. The report formats its numbers for display, and the
 * export stores its unpaged SQL as a DoTaskLog task.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.Data.Enums;
namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 积分变动日志
    /// </summary>
    public class PointLogService : ServiceBase
    {
        /// <summary>
        /// Created in the constructor over the unit of work's contexts; no method in this class
        /// uses it.
        /// </summary>
        private readonly IPointLogRepository _PointLogRepository;
        /// <summary>
        /// Dapper helper on the read connection string; it runs every query in this class.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public PointLogService(ChainWorkContext _WorkContext) : base(_WorkContext) {
            _PointLogRepository = new PointLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySQL, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// Escapes a value for use inside quoted SQL literals; null returns null.
        /// </summary>
        private static string Esc(string value)
        {
            return value == null ? null : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        public List<PointLogOutputDto> GetPointLogByPaged(int page, int rows, out int total, PointLogFilterDto filter, string sort = "CreateTime", bool isAsc = false)
        {
            StringBuilder filterString = new StringBuilder();

            // The string starts with the company condition, so each later clause can be added with
            // " AND " without a leading connector.
            filterString.AppendFormat("CompID = {0}", _WorkContext.CompID);
            // Any shop other than headquarters is pinned to its own ShopID, whatever the filter
            // says.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                filterString.Append(" AND ");
                filterString.AppendFormat("ShopID = '{0}'", _WorkContext.ShopID);
            }
            else
            {
                //总部可查询所有门店，门店只能查询自己门店记录
                if (!string.IsNullOrWhiteSpace(filter.ShopID))
                {
                    filterString.Append(" AND ");
                    filterString.AppendFormat("ShopID='{0}'", Esc(filter.ShopID));
                }
            }
            if (filter.BTime != 0)
            {
                filterString.Append(" AND ");
                // BTime is inclusive here, while ETime below is exclusive.
                filterString.AppendFormat("CreateTime>={0}", filter.BTime);
            }
            if (filter.ETime != 0)
            {
                filterString.Append(" AND ");
                filterString.AppendFormat("CreateTime< {0}", filter.ETime);
            }
            if (filter.BTime == 0 && filter.ETime == 0)
            {
                // With neither bound given, the list defaults to records from midnight 30 days ago
                // onward, converted with ToLongValue to match the numeric CreateTime.
                filterString.AppendFormat(" AND CreateTime>={0}", System.Convert.ToDateTime(DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd 00:00:00")).ToLongValue());
            }
            if (filter.PointType.HasValue)
            {
                filterString.Append(" AND ");
                // PointType is numeric here and goes in unquoted.
                filterString.AppendFormat("PointType = {0}", filter.PointType.Value);
            }
            if (!string.IsNullOrWhiteSpace(filter.CardID))
            {
                filterString.Append(" AND ");
                // The card term is trimmed, then escaped, and matched exactly against card and
                // mobile, and as a substring of the name.
                filterString.AppendFormat("(CardID = '{0}' or Mobile = '{0}' or CardName like '%{0}%')", Esc(filter.CardID.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(filter.CreateUid))
            {
                filterString.Append(" AND ");
                filterString.AppendFormat("CreateUid = '{0}'", Esc(filter.CreateUid));
            }
            // The sort name is used only if every character is a letter, digit, underscore or dot;
            // "CreateTime" gives ORDER BY CreateTime DESC, while a name containing a space or a
            // quote adds no ORDER BY at all.
            if (!string.IsNullOrEmpty(sort) && sort.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.'))
            {
                filterString.AppendFormat(" ORDER BY {0} {1}", sort, isAsc ? "ASC" : "DESC");
            }
            // The joined subquery is aliased o, so the filter's unprefixed names such as CardID,
            // Mobile and ShopID refer to its columns.
            var tbName = @"(SELECT a.*,b.CardID,b.CardName,b.Mobile,b.Avatar,c.UserName,d.ShopName FROM tbl_member_point_log a LEFT JOIN tbl_member_card b ON a.CompID=b.CompID AND a.MemID = b.Id LEFT JOIN tbl_user c ON a.CompID=c.CompID AND a.CreateUid=c.Id LEFT JOIN tbl_shop d ON a.CompID = d.CompID AND a.ShopID = d.Id) o";
            // Only these columns are returned in the output DTOs.
            var columns = new string[] { "BillCode", "ChangePoint", "CardID", "CardName", "Mobile", "Avatar", "CreateTime", "ShopName", "UserName" };
            // The helper takes page, rows, table, condition and columns, and supplies total
            // through the out parameter.
            return _GarvetraDapperHelper.Instance.GetPaged<PointLogOutputDto>(page, rows, tbName, filterString.ToString(), out total, columns);
        }

        /// <summary>
        /// 获取积分报表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<PointChangeReport> GetPointChangeReportList(int page, int rows, out int total, PointChangeSearchReport inputDto)
        {
            // The out value is set up front; GetPaged overwrites it.
            total = 0;
            StringBuilder sqlParam = new StringBuilder();
            if (inputDto.STime > 0)
            {
                // In this report both time bounds are inclusive, and a value of zero or below
                // skips the bound.
                sqlParam.AppendFormat(" AND p.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sqlParam.AppendFormat(" AND p.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                // The card lookup uses a subquery of member ids in the current company, matching
                // card number, mobile or external card number exactly, or a substring of the name.
                sqlParam.AppendFormat(@" AND p.MemID in (select Id from tbl_member_card where (CardID = '{0}'  OR Mobile = '{0}'  OR CardName LIKE '%{0}%'  OR OutCardID = '{0}') AND CompID = {1})", Esc(inputDto.CardId), _WorkContext.CompID);
            }
            // ===================================================== 数据权限ShopID
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))//有使用数据权限的区域
            {
                // Each comma-separated id is escaped and quoted, so "a,b" gives p.ShopId in
                // ('a','b'); this list overrides the headquarters and branch rules.
                var tempShopIdList = inputDto.dataLimitShopIdList.Split(',').Select(Esc);
                sqlParam.AppendFormat(" and p.ShopId in ('{0}') ", string.Join("','", tempShopIdList));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)//总部
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    sqlParam.AppendFormat(" AND p.ShopId='{0}' ", Esc(inputDto.ShopId));
                }
            }
            else//分店
            {
                // A branch is limited to its own shop.
                sqlParam.AppendFormat(" AND p.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PointType))
            {
                sqlParam.AppendFormat(" AND p.PointType='{0}' ", Esc(inputDto.PointType));
            }

            // The company condition is always added, unquoted here because CompID is compared
            // numerically.
            sqlParam.AppendFormat(" AND p.CompID={0} ", _WorkContext.CompID);
            
            // Page 0 behaves like page 1; page 2 with 15 rows gives LIMIT 15, 15.
            string sqlWhere = string.Format(" ORDER BY p.CreateTime desc  LIMIT {0}, {1}  ",
                page == 0 ? 0 : (page - 1) * rows, rows);

            // The FOUND_ROWS() statement supplies the full match count for total, ignoring the
            // LIMIT.
            string sql = string.Format(
                    @"SELECT SQL_CALC_FOUND_ROWS m.CardID,m.CardName,p.StartPoint,p.ChangePoint,p.EndPoint,p.ChangeInfo,u.UserName,s.ShopName,p.CreateTime,m.IsDelete MemDelStatus
FROM tbl_member_point_log p
LEFT JOIN tbl_member_card m ON m.Id=p.MemID
LEFT JOIN tbl_user u ON u.Id=p.CreateUid
LEFT JOIN tbl_shop s ON s.Id=p.ShopID  WHERE 1=1  {0} {1};  SELECT FOUND_ROWS() as total;",
                    sqlParam.ToString(), sqlWhere);

            var itemList = _GarvetraDapperHelper.Instance.GetPaged<PointChangeReport>(sql, out total);

            if (itemList != null && itemList.Count > 0)
            {
                foreach (var item in itemList)
                {
                    // Point values become two-decimal strings with the 分 suffix, so 30 becomes
                    // "30.00分".
                    item.StartPoint = System.Convert.ToDecimal(item.StartPoint).ToString("#0.00") + "分";
                    item.ChangePoint = System.Convert.ToDecimal(item.ChangePoint).ToString("#0.00") + "分";
                    item.EndPoint = System.Convert.ToDecimal(item.EndPoint).ToString("#0.00") + "分";
                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        // A yyyyMMddHHmmss string is reshaped into yyyy-MM-dd HH:mm:ss; each
                        // Insert index counts the separators already added.
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                }
            }

            return itemList;
        }
        
        /// <summary>
        /// 导出积分变动记录
        /// </summary>
        /// <returns></returns>
        public ToResultJson ExportPointChangeReportList_Plan(PointChangeSearchReport inputDto, string date)
        {
            // Uses the same filters as GetPointChangeReportList, so the export covers the rows the
            // report would page through.
            StringBuilder sqlParam = new StringBuilder();
            if (inputDto.STime > 0)
            {
                sqlParam.AppendFormat(" AND p.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sqlParam.AppendFormat(" AND p.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                sqlParam.AppendFormat(@" AND p.MemID in (select Id from tbl_member_card where (CardID = '{0}'  OR Mobile = '{0}'  OR CardName LIKE '%{0}%'  OR OutCardID = '{0}') AND CompID = {1})", Esc(inputDto.CardId), _WorkContext.CompID);
            }
            // ===================================================== 数据权限ShopID
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))//有使用数据权限的区域
            {
                var tempShopIdList = inputDto.dataLimitShopIdList.Split(',').Select(Esc);
                sqlParam.AppendFormat(" and p.ShopId in ('{0}') ", string.Join("','", tempShopIdList));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)//总部
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    sqlParam.AppendFormat(" AND p.ShopId='{0}' ", Esc(inputDto.ShopId));
                }
            }
            else//分店
            {
                sqlParam.AppendFormat(" AND p.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PointType))
            {
                sqlParam.AppendFormat(" AND p.PointType='{0}' ", Esc(inputDto.PointType));
            }

            sqlParam.AppendFormat(" AND p.CompID={0} ", _WorkContext.CompID);

            // The export has no LIMIT, so every matching row is included.
            string sqlWhere = string.Format(" ORDER BY p.CreateTime desc ");

            // These joins also match CompID between the log and the card, user and shop tables.
            string sql = string.Format(
                    @"SELECT m.CardID,m.CardName,p.StartPoint,p.ChangePoint,p.EndPoint,p.ChangeInfo,u.UserName,s.ShopName,p.CreateTime,m.IsDelete MemDelStatus
FROM tbl_member_point_log p
LEFT JOIN tbl_member_card m ON m.Id=p.MemID and m.CompID=p.CompID
LEFT JOIN tbl_user u ON u.Id=p.CreateUid and u.CompID=p.CompID
LEFT JOIN tbl_shop s ON s.Id=p.ShopID and s.CompID=p.CompID WHERE 1=1 {0} {1}; ",
                    sqlParam.ToString(), sqlWhere);

            // The SQL is saved as a WaitExport task instead of being run, and the caller gets the
            // result of Add.
            return new DoTaskLogService(_WorkContext).Add(new DoTaskLog
            {
                MainCloumns = sql,
                ChildCloumns = date,
                TaskType = (int)DoTaskTypeEnum.ORDER,
                TaskState = (int)DoTaskStateEnum.WaitExport,
                TaskName = TaskReportTypeEnum.PointLog.ConvertToDesc() + "导出",
                ReportType = (int)TaskReportTypeEnum.PointLog,
            });
        }
    }
}
