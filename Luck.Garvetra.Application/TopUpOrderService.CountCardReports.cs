/*
 * Builds the report SQL behind count-card and package-consumption screens, and fetches member
 * top-up history. The three count-card methods assemble the same filtered base query from
 * RechargeCountSearchReport against the current company. The paged query runs it and fills in
 * member names and used counts. The summary runs it unpaged and totals the counts. Both export
 * methods run no query: they store the generated SQL text and the caller's date string as a
 * DoTaskLog record, and return the result of DoTaskLogService.Add. User-supplied text passes
 * through EscapeSqlValue before being placed inside quotes.
 */
using Luck.Common.Core;
using Luck.Server.Domain;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.Application;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System;
using Luck.Common.Extensions;
using Luck.Utils.Printer;
using Luck.Common.Utility;
using Luck.Garvetra.CacheStrategy.Redis;
using System.Drawing;

namespace Luck.Garvetra.Application
{
    public partial class TopUpOrderService : BusinessService
    {
        /// <summary>
        /// 满包消费车次计划导出
        /// </summary>
        /// <returns></returns>
        public ToResultJson ExportRechargeReportList_Plan(RechargeCountSearchReport inputDto, string date)
        {
            #region 主树
            // Conditions are collected as " AND ..." fragments so they can follow the fixed "WHERE
            // 1=1" clause in any combination, including none.
            StringBuilder whereTotal = new StringBuilder();
            if (inputDto.STime > 0)
            {
                // A time bound is added only when it is positive, so 0 means no lower limit; the
                // same holds for ETime below.
                whereTotal.AppendFormat(" AND r.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                whereTotal.AppendFormat(" AND r.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                // One search value matches the card number, mobile, external card id or, by
                // substring, the card name, so "138" finds any name containing "138" as well as
                // exact matches.
                whereTotal.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", EscapeSqlValue(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                whereTotal.AppendFormat(" AND d.BillCode='{0}' ", EscapeSqlValue(inputDto.BillCode));
            }
            // When the current ShopID equals MShopID, the caller may choose a shop filter or leave
            // it out to see every shop; otherwise results are always limited to the current shop
            // and inputDto.ShopId is ignored.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    whereTotal.AppendFormat(" AND r.ShopId='{0}' ", EscapeSqlValue(inputDto.ShopId));
                }
            }
            else
            {
                whereTotal.AppendFormat(" AND r.ShopId='{0}' ", _WorkContext.ShopID);
            }
            // The company filter is always appended, so every export is scoped to the current
            // CompID.
            whereTotal.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);

            string subSql = string.Format(" ORDER BY d.Id desc ");
            // The detail rows are the base table; the remaining tables are left-joined on the same
            // CompID, and revoked orders (RevokeState other than 0) are excluded.
            string totalSql = string.Format(@"SELECT d.BillCode,m.CardID,m.CardName,d.GoodsCode,d.GoodsName,d.Number,d.TotalMoney,d.CouponAmount,d.DiscountAmount,u.UserName,s.ShopName,r.Remark,r.CreateTime,r.Id,p.ShopName MemShopName,m.IsDelete MemDelStatus,d.IsLimit
FROM tbl_recharge_count_detail d
LEFT JOIN tbl_recharge_count_log r ON d.OrderID=r.Id and r.CompID=d.CompID
LEFT JOIN tbl_member_card m ON r.MemID=m.Id and m.CompID=d.CompID
LEFT JOIN tbl_shop p ON p.Id=m.ShopID and p.CompID=d.CompID
LEFT JOIN tbl_user u ON u.Id=r.CreateUid and u.CompID=d.CompID
LEFT JOIN tbl_shop s ON s.Id=r.ShopID and s.CompID=d.CompID  WHERE 1=1 and r.RevokeState=0 {0} {1}; ", whereTotal.ToString(), subSql);
            // The SQL is stored as text in MainCloumns rather than executed here, with the task
            // already marked successful.
            return new DoTaskLogService(_WorkContext).Add(
                new DoTaskLog()
                {
                    MainCloumns = totalSql,
                    ChildCloumns = date,
                    TaskType = (int)EnumTaskType.ManualTask,
                    TaskState = (int)EnumTaskState.TaskSuccess,
                    TaskName = (TaskReportTypeEnum.MenPackageConsumer).ConvertToDesc() + "导出",
                    ReportType = (int)TaskReportTypeEnum.MenPackageConsumer
                }
                );
            #endregion           
        }
        #region
        /// <summary>
        /// 满包消费车次查询
        /// </summary>
        /// <returns></returns>
        public List<CoungCardDto> GetMemCountCardByPage(int page, int rows, out int total,
            RechargeCountSearchReport inputDto)
        {
            //总数居查询条件
            #region 主树
            StringBuilder subSql = new StringBuilder();
            // A card joins to every matching count-log row, so one card can appear several times;
            // this is why Ids are de-duplicated before the change logs are loaded.
            subSql.AppendFormat(@" SELECT a.Id,a.MemID,a.GoodsName,a.TotalNum,a.Number,a.PassDate,a.IsLimit,d.CreateTime 
                                FROM tbl_member_count_card a LEFT JOIN tbl_member_count_log d ON a.BillCode = d.BillCode and a.Id = d.CountID AND a.CompID = d.CompID
                                WHERE a.CompID = {0} AND a.IsDelete=0 ", _WorkContext.CompID);

            // Because these conditions test the left-joined log table, setting either time bound
            // drops cards that have no matching log row.
            if (inputDto.STime > 0)
            {
                subSql.AppendFormat(" AND d.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subSql.AppendFormat(" AND d.CreateTime<={0} ", inputDto.ETime);
            }
            if(!string.IsNullOrEmpty(inputDto.CardId))
            {
                // The member search is a subquery over non-deleted cards of the same company,
                // matching card number, mobile or a name substring.
                subSql.AppendFormat(" AND a.MemID IN (SELECT Id FROM tbl_member_card WHERE IsDelete=0 AND CompID={0} AND (CardID='{1}' OR CardName LIKE '%{1}%' OR Mobile='{1}')) ", _WorkContext.CompID, EscapeSqlValue(inputDto.CardId));
            }
            if (!string.IsNullOrEmpty(inputDto.CountName))
            {
                subSql.AppendFormat(" AND a.GoodsName LIKE '%{0}%' ", EscapeSqlValue(inputDto.CountName));
            }
            // Size picks the comparison against SizeNum: "0" keeps remaining Number greater than
            // it, "1" less than it, and any other value equal to it. Both fields must be non-empty
            // or no filter is added.
            if (!string.IsNullOrEmpty(inputDto.Size) && !string.IsNullOrEmpty(inputDto.SizeNum))
            {
                if (inputDto.Size == "0")
                {
                    subSql.AppendFormat(" AND a.Number>'{0}'", EscapeSqlValue(inputDto.SizeNum));
                }
                else if (inputDto.Size == "1")
                {
                    subSql.AppendFormat(" AND a.Number<'{0}'", EscapeSqlValue(inputDto.SizeNum));
                }
                else
                {
                    subSql.AppendFormat(" AND a.Number='{0}'", EscapeSqlValue(inputDto.SizeNum));
                }
            }
            // Page is 1-based; page 3 with 20 rows gives "LIMIT 40,20", and page 0 is treated like
            // page 1.
            string subOrderSql = string.Format(" LIMIT {0},{1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            // SQL_CALC_FOUND_ROWS with the trailing FOUND_ROWS() lets MySQL report the unpaged row
            // count, which GetPaged returns through total.
            string totalSql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + subSql.ToString() + ") tbl " + subOrderSql + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            var list = _GarvetraLogDapperHelper.Instance.GetPaged<CoungCardDto>(totalSql, out total);
            if (list != null && list.Any())
            {
                List<string> memids = list.Select(x => x.MemID).ToList();
                // Members and expend logs are each loaded in a single batch for the whole page,
                // then matched in memory instead of queried per row.
                var mems = _MemCardRepository.Get(p => memids.Contains(p.Id) && p.CompID == _WorkContext.CompID, null, true);
                string[] ids = list.Select(x => x.Id).Distinct().ToArray();
                var expendLogs = _MemberCountChangeLogRepository.Get(p => ids.Contains(p.CountID) && p.ChangeType == (int)(CardCountChangeTypeEnum.Expend) && p.CompID == _WorkContext.CompID, null, true);
                foreach (var item in list)
                {
                    var mm = mems.Find(x => x.Id == item.MemID);
                    item.CardID = mm.CardID;
                    item.CardName = mm.CardName;
                    item.Mobile = mm.Mobile;
                    // For IsLimit 0 the used count is the sum of logged expend changes; otherwise
                    // it is TotalNum minus remaining Number, so TotalNum 10 and Number 4 give
                    // UsesNum 6.
                    if (item.IsLimit == 0)
                    {
                        var cardExpendLogs = expendLogs.Where(p => p.CountID == item.Id);
                        // When a card has no expend logs, UsesNum keeps whatever value the query
                        // result mapped into it.
                        if (cardExpendLogs != null && cardExpendLogs.Any())
                        {
                            item.UsesNum = cardExpendLogs.Sum(p => p.ChangeCount);
                        }
                    }
                    else
                    {
                        item.UsesNum = item.TotalNum - item.Number;
                    }
                }
            }
            return list;
            #endregion            
        }

        /// <summary>
        /// 满包消费车次查询
        /// </summary>
        /// <returns></returns>
        public SumCountCardDto GetSumMemCountCard(RechargeCountSearchReport inputDto)
        {
            // Uses the same filters as GetMemCountCardByPage, but with no paging, so the totals
            // cover every matching row.
            SumCountCardDto result = new SumCountCardDto();
            //总数居查询条件
            #region 主树
            StringBuilder subSql = new StringBuilder();
            subSql.AppendFormat(@" SELECT a.Id,a.MemID,a.GoodsName,a.TotalNum,a.Number,a.PassDate,a.IsLimit,d.CreateTime 
                                FROM tbl_member_count_card a LEFT JOIN tbl_member_count_log d ON a.BillCode = d.BillCode and a.Id = d.CountID AND a.CompID = d.CompID
                                WHERE a.CompID = {0} AND a.IsDelete=0 ", _WorkContext.CompID);

            if (inputDto.STime > 0)
            {
                subSql.AppendFormat(" AND d.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subSql.AppendFormat(" AND d.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrEmpty(inputDto.CardId))
            {
                subSql.AppendFormat(" AND a.MemID IN (SELECT Id FROM tbl_member_card WHERE IsDelete=0 AND CompID={0} AND (CardID='{1}' OR CardName LIKE '%{1}%' OR Mobile='{1}')) ", _WorkContext.CompID, EscapeSqlValue(inputDto.CardId));
            }
            if (!string.IsNullOrEmpty(inputDto.CountName))
            {
                subSql.AppendFormat(" AND a.GoodsName LIKE '%{0}%' ", EscapeSqlValue(inputDto.CountName));
            }
            if (!string.IsNullOrEmpty(inputDto.Size) && !string.IsNullOrEmpty(inputDto.SizeNum))
            {
                if (inputDto.Size == "0")
                {
                    subSql.AppendFormat(" AND a.Number>'{0}'", EscapeSqlValue(inputDto.SizeNum));
                }
                else if (inputDto.Size == "1")
                {
                    subSql.AppendFormat(" AND a.Number<'{0}'", EscapeSqlValue(inputDto.SizeNum));
                }
                else
                {
                    subSql.AppendFormat(" AND a.Number='{0}'", EscapeSqlValue(inputDto.SizeNum));
                }
            }

            // When the query returns null or no rows, the method returns a new SumCountCardDto
            // whose total fields are left unset.
            var list = _GarvetraLogDapperHelper.Instance.Get<CoungCardDto>(subSql.ToString());
            if (list == null || !list.Any())
            {
                return new SumCountCardDto();
            }
            string[] ids = list.Select(x => x.Id).Distinct().ToArray();
            // The change-log lookup here filters by card Id and expend type only.
            var expendLogs = _MemberCountChangeLogRepository.Get(p => ids.Contains(p.CountID) && p.ChangeType == (int)(CardCountChangeTypeEnum.Expend), null, true);
            foreach (var item in list)
            {
                if (item.IsLimit == 0)
                {
                    var cardExpendLogs = expendLogs.Where(p => p.CountID == item.Id);
                    if (cardExpendLogs != null && cardExpendLogs.Any())
                    {
                        item.UsesNum = cardExpendLogs.Sum(p => p.ChangeCount);
                    }
                }
                else
                {
                    item.UsesNum = item.TotalNum - item.Number;
                }
            }
            // Sums are formatted with two decimals, so a total of 12 becomes "12.00". Because of
            // the join, a card repeated for several log rows is counted once per row.
            result.sumTotalNum = list.Sum(x => x.TotalNum).ToString("#0.00");
            result.sumUseCount = list.Sum(x => x.UsesNum).ToString("#0.00");
            result.sumNumber = list.Sum(x => x.Number).ToString("#0.00");
            return result;
            #endregion
        }

        /// <summary>
        /// 满包消费车次导出
        /// </summary>
        /// <returns></returns>
        public ToResultJson ExportMemCountCardList_Plan(RechargeCountSearchReport inputDto, string date)
        {
            #region 主树
            StringBuilder subSql = new StringBuilder();
            // Repeats the filter building of GetMemCountCardByPage without paging, so the stored
            // export SQL selects the same rows as the screen.
            subSql.AppendFormat(@" SELECT a.Id,a.MemID,a.GoodsName,a.TotalNum,a.Number,a.PassDate,a.IsLimit,d.CreateTime 
                                FROM tbl_member_count_card a LEFT JOIN tbl_member_count_log d ON a.BillCode = d.BillCode and a.Id = d.CountID AND a.CompID = d.CompID
                                WHERE a.CompID = {0} AND a.IsDelete=0 ", _WorkContext.CompID);

            if (inputDto.STime > 0)
            {
                subSql.AppendFormat(" AND d.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subSql.AppendFormat(" AND d.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrEmpty(inputDto.CardId))
            {
                subSql.AppendFormat(" AND a.MemID IN (SELECT Id FROM tbl_member_card WHERE IsDelete=0 AND CompID={0} AND (CardID='{1}' OR CardName LIKE '%{1}%' OR Mobile='{1}')) ", _WorkContext.CompID, EscapeSqlValue(inputDto.CardId));
            }
            if (!string.IsNullOrEmpty(inputDto.CountName))
            {
                subSql.AppendFormat(" AND a.GoodsName LIKE '%{0}%' ", EscapeSqlValue(inputDto.CountName));
            }
            if (!string.IsNullOrEmpty(inputDto.Size) && !string.IsNullOrEmpty(inputDto.SizeNum))
            {
                if (inputDto.Size == "0")
                {
                    subSql.AppendFormat(" AND a.Number>'{0}'", EscapeSqlValue(inputDto.SizeNum));
                }
                else if (inputDto.Size == "1")
                {
                    subSql.AppendFormat(" AND a.Number<'{0}'", EscapeSqlValue(inputDto.SizeNum));
                }
                else
                {
                    subSql.AppendFormat(" AND a.Number='{0}'", EscapeSqlValue(inputDto.SizeNum));
                }
            }
            // The task records the raw base query; the used-count calculation done in memory on
            // the screen is not part of this SQL.
            return new DoTaskLogService(_WorkContext).Add(
                new DoTaskLog()
                {
                    MainCloumns = subSql.ToString(),
                    ChildCloumns = date,
                    TaskType = (int)EnumTaskType.ManualTask,
                    TaskState = (int)EnumTaskState.TaskSuccess,
                    TaskName = (TaskReportTypeEnum.MemberCountChange).ConvertToDesc() + "导出",
                    ReportType = (int)TaskReportTypeEnum.MemberCountChange
                }
                );
            #endregion
        }
        #endregion


        /// <summary>
        /// Looks up the top-up order by bill code within the current company, then returns only the
        /// data part of the reprint result for that order's Id.
        /// </summary>
        public object GetTicketMsgByBillCode(string billcode)
        {
            var order = _TopUpOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == billcode, false);
            return this.TopUpOrderRePrint(order.Id, false).data;

        }
        /// <summary>
        /// 获取会员最近20条储值记录
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public List<MemTopUpOrderOutputDto> GetTop20TopUpList(string memId)
        {
            // A blank member id returns an empty list without querying.
            if (string.IsNullOrWhiteSpace(memId))
            {
                return new List<MemTopUpOrderOutputDto>();
            }
            // The inner query joins card, user and shop names onto each top-up row; the outer
            // query filters by company, member and non-revoked state, then keeps the 20 newest
            // rows by CreateTime.
            string mainSql = string.Format(@"select Id,BillCode,CreateTime,CardID,CardName,TotalMoney,GiveMoney,RealMoney,AccountType,UserName,ShopName,Remark from 
                                        (SELECT a.*,b.CardID,b.CardName,c.UserName,d.ShopName 
                                        FROM tbl_topup_log a 
                                        LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID 
                                        LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID 
                                        LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID) o 
                                        where CompID = {0} AND RevokeState = 0 and MemId='{1}' 
	                                    order by CreateTime desc limit 0,20", _WorkContext.CompID, EscapeSqlValue(memId));
            var list = _GarvetraDapperHelper.Instance.Get<MemTopUpOrderOutputDto>(mainSql);
            if (list != null && list.Count > 0)
            {
                string[] payIds = list.Select(p => p.Id).ToArray();
                // Payment rows for all listed orders are fetched in one call, limited to the NoPay
                // order status value.
                var paylist = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && payIds.Contains(p.OrderID) && p.OrderStatus == (int)OrderStatuTypeEnum.NoPay, null, true);
                foreach (var item in list)
                {
                    // Payment rows are then narrowed in memory to the top-up order type and
                    // matched to each order by OrderID.
                    var payments = paylist.Where(p => p.OrderID == item.Id && p.OrderType == (int)OrderPaymentType.TopUpOrder).ToList();
                    if (payments != null && payments.Count > 0)
                    {
                        // Each payment becomes a display row whose name comes from GetPayType on
                        // the payment code; orders with no matching payment keep Payments unset.
                        var paylist1 = payments.Select(p => new OrderPaymentOutputDto() { PaymentName = GetPayType(p.PaymentCode), PayAmount = p.PayAmount }).ToList();
                        item.Payments = paylist1;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Doubles each backslash and each single quote so the value can sit inside a quoted SQL
        /// literal: O'Brien becomes O''Brien and a\b becomes a\\b. Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
