/*
 * Reports on member card delay log rows, which are joined to the card, the user who created the
 * row and the shop. Every public method builds the same WHERE fragment from the search DTO and the
 * work context: a creation time range, a card lookup, shop scoping and the company.
 * GetDelayReportList runs the query one page at a time and reformats each row for display.
 * GetSumDelayInfo totals the money over the same filter. ExportDelayReportList_Plan does not run
 * its query; it hands the unpaged SQL to a task log for later export.
 */
using Luck.Server.Application;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core;
using System.Collections.Generic;
using System;
using Luck.Garvetra.DTO.Order;
using System.Text;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Core;

namespace Luck.Garvetra.Application
{
    public class MemberDelayLogService : ServiceBase
    {
        private readonly IMemberDelayLogRepository _MemberDelayLogRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public MemberDelayLogService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Queries in this class go through this helper, which uses the read connection string
            // with MySQL, not the unit of work contexts.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _MemberDelayLogRepository = new MemberDelayLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        
             
        /// <summary>
        /// Pages are 1-based; page 0 is treated like page 1. total is filled from the second
        /// statement in the batch, so it counts every matching row, not just this page.
        /// </summary>
        public List<MemberDelayLogReportDto> GetDelayReportList(int page, int rows, out int total, MemberDelayLogSearchReportDto inputDto)
        {
            total = 0;
            StringBuilder where = new StringBuilder();
            // Both time bounds are inclusive, and a value of 0 or below means that side has no
            // bound.
            if (inputDto.STime > 0)
            {
                where.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                where.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            // The one search term matches exactly on card number, mobile or external card id, or
            // as a substring of the card name, and it is escaped once for all four uses.
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                where.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", EscapeSql(inputDto.CardId));
            }
            // Shop scoping follows a fixed order: an explicit comma list such as "a,b" becomes in
            // ('a','b'); otherwise the main shop may filter by an optional ShopId; otherwise any
            // other shop sees only its own rows.
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                string[] shopIds = inputDto.dataLimitShopIdList.Split(',');
                where.AppendFormat(" and d.ShopId in ('{0}') ", string.Join("','", Array.ConvertAll(shopIds, id => EscapeSql(id))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    where.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                }
            }
            else
            {
                where.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
            }
            where.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);

            // For example, page 3 with 20 rows gives offset 40, so the query ends with LIMIT 40,
            // 20.
            int offset = page == 0 ? 0 : (page - 1) * rows;
            string orderAndLimit = string.Format(" ORDER BY d.CreateTime desc  LIMIT {0}, {1}  ", offset, rows);
            // SQL_CALC_FOUND_ROWS with FOUND_ROWS() returns the total without the LIMIT. WHERE 1=1
            // lets every appended condition start with AND.
            string sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS m.CardID,m.CardName,d.PassDate,d.DelayTime,d.Money,d.MoneyType,u.UserName,s.ShopName,d.Remark,d.CreateTime,m.IsDelete MemDelStatus
FROM tbl_member_delay_log d
LEFT JOIN tbl_member_card m ON m.Id=d.MemID
LEFT JOIN tbl_user u ON u.Id=d.CreateUid
LEFT JOIN tbl_shop s ON s.Id=d.ShopID WHERE 1=1  {0} {1};  SELECT FOUND_ROWS() as total;", where.ToString(), orderAndLimit);

            List<MemberDelayLogReportDto> list = _GarvetraDapperHelper.Instance.GetPaged<MemberDelayLogReportDto>(sql, out total, null);
            if (list != null && list.Count > 0)
            {
                foreach (MemberDelayLogReportDto item in list)
                {
                    // Money comes back as text and is reformatted to two decimals, so "12.5"
                    // becomes "12.50"; a null value becomes "0.00".
                    item.Money = Convert.ToDecimal(item.Money).ToString("#0.00");
                    // Codes 0, 1 and 2 become the cash, balance and WeChat labels; any other code
                    // is left unchanged.
                    switch (item.MoneyType)
                    {
                        case "0":
                            item.MoneyType = "现金";
                            break;
                        case "1":
                            item.MoneyType = "余额";
                            break;
                        case "2":
                            item.MoneyType = "微信";
                            break;
                    }
                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        // Each Insert shifts the later positions by one, so a compact
                        // YYYYMMDDhhmmss value becomes YYYY-MM-DD hh:mm:ss; a value that is too
                        // short makes Insert throw.
                        item.CreateTime = item.CreateTime.Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                    if (!string.IsNullOrWhiteSpace(item.PassDate))
                    {
                        // A pass date of "0" shows the permanent-validity label; other values are
                        // read as YYYYMMDD and gain dashes.
                        item.PassDate = item.PassDate == "0" ? "永久有效" : item.PassDate.Insert(4, "-").Insert(7, "-");
                    }
                    if (!string.IsNullOrWhiteSpace(item.DelayTime))
                    {
                        // Uses the same rule as PassDate: "0" means permanent, and otherwise the
                        // YYYYMMDD value gains dashes.
                        item.DelayTime = item.DelayTime == "0" ? "永久有效" : item.DelayTime.Insert(4, "-").Insert(7, "-");
                    }
                }
            }
            // The result may be null or empty when nothing matches, and the caller must handle
            // both.
            return list;
        }

        /// <summary>
        /// Returns one summed money figure for the same filter the list uses, so the total on
        /// screen matches the rows shown.
        /// </summary>
        public SumOrderGoodsDto GetSumDelayInfo(MemberDelayLogSearchReportDto inputDto)
        {
            // This filter block is repeated in all three methods, and any change must be made in
            // every copy or the list, the sum and the export will disagree.
            StringBuilder where = new StringBuilder();
            if (inputDto.STime > 0)
            {
                where.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                where.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                where.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", EscapeSql(inputDto.CardId));
            }
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                string[] shopIds = inputDto.dataLimitShopIdList.Split(',');
                where.AppendFormat(" AND d.ShopId in ('{0}') ", string.Join("','", Array.ConvertAll(shopIds, id => EscapeSql(id))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    where.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                }
            }
            else
            {
                where.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
            }
            where.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);

            // The ORDER BY has no effect on a single aggregate row.
            string order = " ORDER BY d.CreateTime desc ";
            string sql = string.Format(@"SELECT SUM(d.Money) AS sumTotalMoney
FROM tbl_member_delay_log d
LEFT JOIN tbl_member_card m ON m.Id=d.MemID
LEFT JOIN tbl_user u ON u.Id=d.CreateUid
LEFT JOIN tbl_shop s ON s.Id=d.ShopID WHERE 1=1 {0} {1}; ", where.ToString(), order);

            SumOrderGoodsDto sum = _GarvetraDapperHelper.Instance.Single<SumOrderGoodsDto>(sql);
            // SUM yields NULL when no rows match, and the conversion turns that into "0.00".
            sum.sumTotalMoney = Convert.ToDecimal(sum.sumTotalMoney).ToString("#0.00");
            return sum;
        }

        /// <summary>
        /// Queues an export instead of returning rows: the full unpaged query is stored in the task
        /// log's MainCloumns and date in ChildCloumns. Unlike the list query, these joins also
        /// match on CompID.
        /// </summary>
        public ToResultJson ExportDelayReportList_Plan(MemberDelayLogSearchReportDto inputDto, string date)
        {
            StringBuilder where = new StringBuilder();
            if (inputDto.STime > 0)
            {
                where.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                where.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                where.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", EscapeSql(inputDto.CardId));
            }
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                string[] shopIds = inputDto.dataLimitShopIdList.Split(',');
                where.AppendFormat(" AND d.ShopId in ('{0}') ", string.Join("','", Array.ConvertAll(shopIds, id => EscapeSql(id))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    where.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                }
            }
            else
            {
                where.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
            }
            where.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);

            string order = " ORDER BY d.CreateTime desc ";
            // With no LIMIT, the export covers every matching row.
            string sql = string.Format(@"SELECT m.CardID,m.CardName,d.PassDate,d.DelayTime,d.Money,d.MoneyType,u.UserName,s.ShopName,d.Remark,d.CreateTime,m.IsDelete MemDelStatus
FROM tbl_member_delay_log d
LEFT JOIN tbl_member_card m ON m.Id=d.MemID and m.CompID=d.CompID
LEFT JOIN tbl_user u ON u.Id=d.CreateUid and u.CompID=d.CompID
LEFT JOIN tbl_shop s ON s.Id=d.ShopID and s.CompID=d.CompID WHERE 1=1 {0} {1}; ", where.ToString(), order);

            TaskReportTypeEnum reportType = TaskReportTypeEnum.MemberDelayReport;
            DoTaskLog taskLog = new DoTaskLog
            {
                MainCloumns = sql,
                ChildCloumns = date,
                TaskType = 1,
                TaskState = 1,
                TaskName = LuckEnumUtil.ConvertToDesc(reportType) + "导出",
                ReportType = (int)reportType
            };
            // The result is whatever DoTaskLogService.Add reports for the new task.
            return new DoTaskLogService(_WorkContext).Add(taskLog);
        }

        /// <summary>
        /// Escapes text from the user so it stays inside the single quotes around it. Numeric
        /// fields and IDs from the work context are inserted without this call.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }
    }
}
