/*
 * Builds MySQL query text for per-shop settlement reports within one company and either runs it or
 * queues it. GetShopSettlementList pages over shops, then fills each row's money columns in memory
 * from four unpaged queries (consumption, recharge-count, top-up and gift-account top-up) that
 * share its filter. Each of those sources also has a paged drill-down. A second group covers
 * cross-shop consumption detail, a per-shop summary and headquarters settlement. Each of these
 * reports has a paged reader that runs the SQL now and an export method that stores similar SQL,
 * the caller's date string and the filter as JSON in a DoTaskLog left in the NotRun state. Every
 * query is limited to the work context's CompID, and string filter values from the DTOs are
 * escaped with EscapeSql before being placed between single quotes.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application.Statistics
{
    /// <summary>
    /// 门店结算管理（找钱）
    /// </summary>
    public class ShopSettlementService : ServiceBase
    {
        /// <summary>
        /// Query helper bound to the read connection string; the settlement and money-source
        /// methods use it, while the detail, summary and headquarters readers open a
        /// MySqlDapperRepository on ConnectString instead.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        public ShopSettlementService(Server.Application.ChainWorkContext _WorkContext)
        : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// Wraps MySqlHelper.EscapeString, which escapes quotes and other special characters
        /// without adding quotes itself, so each caller writes the surrounding single quotes around
        /// the result.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// 分页查询门店结算
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="dto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ShopSettlementOutDto> GetShopSettlementList(int page, int rows, ShopSettlementFilterDto dto, out int total)
        {
            // Pages over the company's shops that are not deleted and not the master shop, then
            // computes money columns only for the rows on the returned page. The four source lists
            // are fetched unpaged for all shops matching the filter and then matched to rows by
            // ShopID. The StartTime and EndTime range applies to those lists, not to the shop
            // list. Example: a shop with consumption payments of 500 under other codes and 80
            // under 011, recharge-count payments of 200 and 0, top-up TotalMoney 300 and gift log
            // money 50 gets SettlementMoney 500+200−300=400 and Give_SettlementMoney 80+0−50=30.
            total = 0;
            List<ShopSettlementOutDto> list = new List<ShopSettlementOutDto>();
            StringBuilder WhereSql = new StringBuilder();
            WhereSql.AppendFormat(" CompID = {0} AND IsDelete = 0 AND IsMasterShop=0", _WorkContext.CompID);
            // Shop scope follows a fixed order: a non-empty data-limit list wins; otherwise a user
            // whose ShopID differs from MShopID is pinned to their own shop and dto.ShopID is
            // ignored; only then is dto.ShopID used. The list "S1,S2" becomes Id in ('S1','S2'),
            // with each id escaped separately.
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                string[] UserIdStr = dto.dataLimitShopIdList.Split(',');
                WhereSql.AppendFormat(@" and Id in ('{0}') ", string.Join("','", UserIdStr.Select(EscapeSql)));
            }
            else
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat(" Id = '{0}'", _WorkContext.ShopID);
            }
            else if (!string.IsNullOrEmpty(dto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat(" Id = '{0}'", EscapeSql(dto.ShopID));
            }
            // The ORDER BY goes into the WHERE text, so it ends up inside the derived table t
            // handed to GetPaged, whose fourth argument is an empty string.
            WhereSql.Append(" ORDER BY CreateTime DESC");
            // The zero columns only give the row the shape of ShopSettlementOutDto; the loop below
            // overwrites every amount.
            string ShopSql = $@" (SELECT Id,ShopName , 0 as ConsumeMoney,0 as RechargeCountMoney,0 as TopUpMoney,0 as SettlementMoney,0 as Give_ConsumeMoney,0 as Give_RechargeCountMoney,0 as Give_TopUpMoney,0 as Give_SettlementMoney from tbl_shop where {WhereSql.ToString()})t";

            // Column names are passed to GetPaged as an array. The Give_ columns are not listed
            // here and get their values only from the loop.
            string Shop = "Id,ShopName,ConsumeMoney,RechargeCountMoney,TopUpMoney,SettlementMoney";
            list = _GarvetraDapperHelper.Instance.GetPaged<ShopSettlementOutDto>(page, rows, ShopSql, "", out total, Shop.Split(','));
            //消费金额
            List<ConsumeMoneyOutDto> ConsumeMoneyOutDto = GetConsumeMoney(dto);
            //充次金额
            List<RechargeCountMoneyOutDto> RechargeCountMoneyOutDto = GetRechargeCountMoney(dto);
            //充值金额
            List<TopUpMoneyOutDto> TopUpMoneyOutDto = GetTopUpMoney(dto);
            //充值赠送金额
            List<GiveAccountMoneyLogOutDto> TopUpLoglist = GetGiveAccountTopUpMoney(dto);
            // For each shop on the page, each list is filtered by ShopID equal to the row's Id.
            // Sum over an empty match gives 0, so a shop with no activity in the range shows zero
            // everywhere.
            foreach (var item in list)
            {
                // The source query only returns codes 002, 006, 007, 008 and 011, so "not 011"
                // here means the first four codes.
                item.ConsumeMoney = ConsumeMoneyOutDto.ToList().Where(p => p.ShopID == item.Id).Where(p => p.PaymentCode != "011").Sum(p => p.PayMoney);
                item.RechargeCountMoney = RechargeCountMoneyOutDto.ToList().Where(p => p.ShopID == item.Id).Where(p => p.PaymentCode != "011").Sum(p => p.PayMoney);
                // Top-ups are not split by payment code; the full TotalMoney of each non-revoked
                // top-up is subtracted.
                item.TopUpMoney = TopUpMoneyOutDto.ToList().Where(p => p.ShopID == item.Id).Sum(p => p.TotalMoney);
                item.SettlementMoney = item.ConsumeMoney + item.RechargeCountMoney - item.TopUpMoney;

                // The Give_ side repeats the same sums restricted to payment code 011.
                item.Give_ConsumeMoney = ConsumeMoneyOutDto.ToList().Where(p => p.ShopID == item.Id).Where(p => p.PaymentCode == "011").Sum(p => p.PayMoney);
                item.Give_RechargeCountMoney = RechargeCountMoneyOutDto.ToList().Where(p => p.ShopID == item.Id).Where(p => p.PaymentCode == "011").Sum(p => p.PayMoney);
                // Gift top-ups come from the member money log rows returned by
                // GetGiveAccountTopUpMoney, summed through their GiveMoney alias.
                item.Give_TopUpMoney = TopUpLoglist.ToList().Where(p => p.ShopID == item.Id).Sum(p => p.GiveMoney);
                item.Give_SettlementMoney = item.Give_ConsumeMoney + item.Give_RechargeCountMoney - item.Give_TopUpMoney;
            }
            return list;
        }
        /// <summary>
        /// Export counterpart of GetShopSettlementList. It builds the same shop SELECT without the
        /// derived-table wrapper and does not run it. It stores the SELECT as MainCloumns, the date
        /// as ChildCloumns and the filter JSON as OperationScript, and returns the result of
        /// DoTaskLogService.Add. The stored SELECT carries only zero placeholders for the amounts.
        /// </summary>
        public ToResultJson GetShopSettlements_Plan(ShopSettlementFilterDto dto, string date)
        {
            List<ShopSettlementExportOutDto> ExportList = new List<ShopSettlementExportOutDto>();

            StringBuilder WhereSql = new StringBuilder();
            WhereSql.AppendFormat(" CompID = {0} AND IsDelete = 0 AND IsMasterShop=0", _WorkContext.CompID);
            // Same three-step shop scope as the paged list: data-limit list, then the current
            // branch shop, then dto.ShopID.
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                string[] UserIdStr = dto.dataLimitShopIdList.Split(',');
                WhereSql.AppendFormat(@" and Id in ('{0}') ", string.Join("','", UserIdStr.Select(EscapeSql)));
            }
            else
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat(" Id = '{0}'", _WorkContext.ShopID);
            }
            else if (!string.IsNullOrEmpty(dto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat(" Id = '{0}'", EscapeSql(dto.ShopID));
            }
            // Here the ORDER BY ends the stored SELECT itself, because there is no outer query.
            WhereSql.Append(" ORDER BY CreateTime DESC");
            string mainCloumns = $"SELECT Id,ShopName , 0 as ConsumeMoney,0 as RechargeCountMoney,0 as TopUpMoney,0 as SettlementMoney,0 as Give_ConsumeMoney,0 as Give_RechargeCountMoney,0 as Give_TopUpMoney,0 as Give_SettlementMoney from tbl_shop where {WhereSql.ToString()}";


            // The task is tagged with the statistics work type and the ShopSettlement report type.
            // Its name is that report type's description followed by the export suffix.
            return new DoTaskLogService(_WorkContext).Add(new Domain.Entities.DoTaskLog()
            {
                MainCloumns = mainCloumns,
                ChildCloumns = date,
                OperationScript = dto.ToJson(),
                TaskType = (int)StatisticsWorkTypeEnum.StatisticsWork,
                TaskState = (int)Domain.TaskStateEnum.NotRun,
                TaskName = Core.LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.ShopSettlement) + "导出",
                ReportType = (int)TaskReportTypeEnum.ShopSettlement
            });
        }
        /// <summary>
        /// 分页消费金额
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public List<ConsumeMoneyOutDto> GetConsumeMoneByPage(int page, int rows, ShopSettlementFilterDto filterDto, out int total)
        {
            // Paged drill-down of the rows behind ConsumeMoney, adding shop and user names. Its
            // scope is only the data-limit list, then dto.ShopID. Unlike the settlement list, it
            // does not pin a branch user to their own shop.
            List<ConsumeMoneyOutDto> ConsumeMoneyOutDto = new List<ConsumeMoneyOutDto>();

            StringBuilder WhereSql = new StringBuilder();
            // Keeps orders with IsResting=1, not revoked, with status outside 0, 5 and 7, and
            // payment lines with one of the listed codes. The INNER JOIN yields one row per
            // matching payment line, so an order paid two ways appears twice.
            WhereSql.AppendFormat(" o.CompID = {0} AND o.IsResting=1 AND o.RevokeState=0 AND o.Status not in (0,5,7) AND p.PaymentCode in ('002','006','007','008','011')", _WorkContext.CompID);

            if (!string.IsNullOrEmpty(filterDto.dataLimitShopIdList))
            {
                string[] UserIdStr = filterDto.dataLimitShopIdList.Split(',');
                WhereSql.AppendFormat(@" and o.ShopID in ('{0}') ", string.Join("','", UserIdStr.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat("o.ShopID = '{0}'", EscapeSql(filterDto.ShopID));
            }
            WhereSql.Append(" AND ");
            // StartTime and EndTime are written without quotes, so their string form must be
            // something MySQL can compare directly with CreateTime. The same holds in every method
            // below.
            WhereSql.AppendFormat("o.CreateTime >= {0}", filterDto.StartTime);
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("o.CreateTime <= {0}", filterDto.EndTime);

            // The LEFT JOINs keep rows whose shop or creator is missing; ShopName or UserName is
            // then null. Each join also matches CompID.
            string sql = $"(SELECT o.BillCode,o.TotalMoney,o.DiscountMoney,p.PayAmount as PayMoney,o.CreateTime,o.ShopID,s.ShopName,u.UserName from tbl_order_log o INNER JOIN tbl_order_payment p ON o.Id=p.OrderID and o.CompID=p.CompID LEFT JOIN tbl_shop s ON o.ShopID=s.Id AND o.CompID=s.CompID LEFT JOIN tbl_user u ON o.CreateUid=u.Id AND o.CompID=u.CompID where {WhereSql.ToString()})t";
            string Cloumns = "BillCode,TotalMoney,DiscountMoney,PayMoney,CreateTime,ShopName,UserName,ShopID";
            return _GarvetraDapperHelper.Instance.GetPaged<ConsumeMoneyOutDto>(page, rows, sql, "", out total, Cloumns);
        }

        /// <summary>
        /// 统计消费金额
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public List<ConsumeMoneyOutDto> GetConsumeMoney(ShopSettlementFilterDto filterDto)
        {
            // Unpaged version of the consumption query that feeds GetShopSettlementList. It
            // returns PaymentCode so the caller can split code 011 from the other codes, and it
            // skips the name joins.
            List<ConsumeMoneyOutDto> ConsumeMoneyOutDto = new List<ConsumeMoneyOutDto>();

            StringBuilder WhereSql = new StringBuilder();
            WhereSql.AppendFormat(" o.CompID = {0} AND o.IsResting=1 AND o.RevokeState=0 AND o.Status not in (0,5,7) AND p.PaymentCode in ('002','006','007','008','011')", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(filterDto.dataLimitShopIdList))
            {
                string[] UserIdStr = filterDto.dataLimitShopIdList.Split(',');
                WhereSql.AppendFormat(@" and o.ShopID in ('{0}') ", string.Join("','", UserIdStr.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat("o.ShopID = '{0}'", EscapeSql(filterDto.ShopID));
            }
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("o.CreateTime >= {0}", filterDto.StartTime);
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("o.CreateTime <= {0}", filterDto.EndTime);

            // The WHERE matches the paged version, so the drill-down rows add up to the same
            // per-shop totals when the filter matches.
            string sql = $"SELECT o.BillCode,o.TotalMoney,o.DiscountMoney,p.PayAmount as PayMoney,p.PaymentCode,o.ShopID from tbl_order_log o INNER JOIN tbl_order_payment p ON o.Id=p.OrderID and o.CompID=p.CompID where {WhereSql.ToString()}";
            return _GarvetraDapperHelper.Instance.Get<ConsumeMoneyOutDto>(sql);
        }

        /// <summary>
        /// 分页充次金额
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public List<RechargeCountMoneyOutDto> GetRechargeCountMoneyByPage(int page, int rows, ShopSettlementFilterDto filterDto, out int total)
        {
            // Paged drill-down of recharge-count payments. Only codes 002 and 011 count, and there
            // is no IsResting or Status condition, unlike consumption.
            List<RechargeCountMoneyOutDto> RechargeCountMoneyOutDto = new List<RechargeCountMoneyOutDto>();

            StringBuilder WhereSql = new StringBuilder();
            WhereSql.AppendFormat(" o.CompID = {0} AND o.RevokeState=0  AND p.PaymentCode in ('002','011')", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(filterDto.dataLimitShopIdList))
            {
                string[] UserIdStr = filterDto.dataLimitShopIdList.Split(',');
                WhereSql.AppendFormat(@" and o.ShopID in ('{0}') ", string.Join("','", UserIdStr.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat("o.ShopID = '{0}'", EscapeSql(filterDto.ShopID));
            }
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("o.CreateTime >= {0}", filterDto.StartTime);
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("o.CreateTime <= {0}", filterDto.EndTime);

            string sql = $"(SELECT  o.BillCode,o.TotalMoney, p.PayAmount as PayMoney,o.CreateTime,o.ShopID,s.ShopName,u.UserName FROM tbl_recharge_count_log o INNER JOIN tbl_order_payment p ON o.Id=p.OrderID and o.CompID=p.CompID LEFT JOIN tbl_shop s ON o.ShopID=s.Id AND o.CompID=s.CompID LEFT JOIN tbl_user u ON o.CreateUid=u.Id AND o.CompID=u.CompID  where {WhereSql.ToString()})t";
            string Cloumns = "BillCode,TotalMoney,PayMoney,CreateTime,ShopName,UserName,ShopID";
            return _GarvetraDapperHelper.Instance.GetPaged<RechargeCountMoneyOutDto>(page, rows, sql, "", out total, Cloumns);
        }
        /// <summary>
        /// 统计充次金额
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public List<RechargeCountMoneyOutDto> GetRechargeCountMoney(ShopSettlementFilterDto filterDto)
        {
            // Unpaged recharge-count source for the settlement list. PaymentCode is included so
            // the caller can separate code 011.
            List<RechargeCountMoneyOutDto> RechargeCountMoneyOutDto = new List<RechargeCountMoneyOutDto>();

            StringBuilder WhereSql = new StringBuilder();
            WhereSql.AppendFormat(" o.CompID = {0} AND o.RevokeState=0  AND p.PaymentCode in('002','011')", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(filterDto.dataLimitShopIdList))
            {
                string[] UserIdStr = filterDto.dataLimitShopIdList.Split(',');
                WhereSql.AppendFormat(@" and o.ShopID in ('{0}') ", string.Join("','", UserIdStr.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat("o.ShopID = '{0}'", EscapeSql(filterDto.ShopID));
            }
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("o.CreateTime >= {0}", filterDto.StartTime);
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("o.CreateTime <= {0}", filterDto.EndTime);

            // Joins each recharge-count log row to its payment lines by OrderID and CompID. A log
            // row with two qualifying payments therefore contributes two rows.
            string sql = $"SELECT  o.BillCode,o.TotalMoney, p.PayAmount as PayMoney,p.PaymentCode,o.ShopID FROM tbl_recharge_count_log o INNER JOIN tbl_order_payment p ON o.Id=p.OrderID and o.CompID=p.CompID  where {WhereSql.ToString()}";
            return _GarvetraDapperHelper.Instance.Get<RechargeCountMoneyOutDto>(sql);
        }
        /// <summary>
        /// 分页充值金额
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public List<TopUpMoneyOutDto> GetTopUpMoneyByPage(int page, int rows, ShopSettlementFilterDto filterDto, out int total)
        {
            // Paged drill-down of non-revoked top-ups. There is no payment join, so each top-up is
            // one row and GiveMoney is shown next to TotalMoney.
            List<TopUpMoneyOutDto> TopUpMoneyOutDto = new List<TopUpMoneyOutDto>();

            StringBuilder WhereSql = new StringBuilder();
            WhereSql.AppendFormat(" o.CompID = {0} AND o.RevokeState=0 ", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(filterDto.dataLimitShopIdList))
            {
                string[] UserIdStr = filterDto.dataLimitShopIdList.Split(',');
                WhereSql.AppendFormat(@" and o.ShopID in ('{0}') ", string.Join("','", UserIdStr.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat("o.ShopID = '{0}'", EscapeSql(filterDto.ShopID));
            }
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("o.CreateTime >= {0}", filterDto.StartTime);
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("o.CreateTime <= {0}", filterDto.EndTime);

            string sql = $"(SELECT o.BillCode,o.TotalMoney,o.GiveMoney,o.CreateTime,o.ShopID,s.ShopName,u.UserName from tbl_topup_log o LEFT JOIN tbl_shop s ON o.ShopID=s.Id AND o.CompID=s.CompID LEFT JOIN tbl_user u ON o.CreateUid=u.Id AND o.CompID=u.CompID where {WhereSql.ToString()})t";
            string Cloumns = "BillCode,TotalMoney,GiveMoney,CreateTime,ShopName,UserName,ShopID";
            return _GarvetraDapperHelper.Instance.GetPaged<TopUpMoneyOutDto>(page, rows, sql, "", out total, Cloumns);
        }
        /// <summary>
        /// 统计充值金额
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public List<TopUpMoneyOutDto> GetTopUpMoney(ShopSettlementFilterDto filterDto)
        {
            // Unpaged top-up source for the settlement list. Only one table is read, so the column
            // names need no alias prefix.
            List<TopUpMoneyOutDto> TopUpMoneyOutDto = new List<TopUpMoneyOutDto>();

            StringBuilder WhereSql = new StringBuilder();
            WhereSql.AppendFormat(" CompID = {0} AND RevokeState=0 ", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(filterDto.dataLimitShopIdList))
            {
                string[] UserIdStr = filterDto.dataLimitShopIdList.Split(',');
                WhereSql.AppendFormat(@" and ShopID in ('{0}') ", string.Join("','", UserIdStr.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat("ShopID = '{0}'", EscapeSql(filterDto.ShopID));
            }
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("CreateTime >= {0}", filterDto.StartTime);
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("CreateTime <= {0}", filterDto.EndTime);

            string sql = $"SELECT BillCode,TotalMoney,GiveMoney,CreateTime,ShopID from tbl_topup_log where {WhereSql.ToString()}";
            return _GarvetraDapperHelper.Instance.Get<TopUpMoneyOutDto>(sql);
        }


        /// <summary>
        /// 统计赠送账户充值金额
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public List<GiveAccountMoneyLogOutDto> GetGiveAccountTopUpMoney(ShopSettlementFilterDto filterDto)
        {
            // Reads member money log rows with AccountType 4 and ChangeType 6 or 9 and exposes
            // ChangeMoney as GiveMoney. The filter uses the same scope, time range and company as
            // the other sources.
            List<GiveAccountMoneyLogOutDto> GiveAccountMoneyLogOutDto = new List<GiveAccountMoneyLogOutDto>();

            StringBuilder WhereSql = new StringBuilder();
            // A gift-account row is excluded when its BillCode also belongs to a revoked top-up in
            // the same company. For example, if top-up B1 has RevokeState 1, every log row with
            // BillCode B1 is dropped.
            WhereSql.AppendFormat(" CompID = {0} AND AccountType=4 and ChangeType in(6,9) ", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(filterDto.dataLimitShopIdList))
            {
                string[] UserIdStr = filterDto.dataLimitShopIdList.Split(',');
                WhereSql.AppendFormat(@" and ShopID in ('{0}') ", string.Join("','", UserIdStr.Select(EscapeSql)));
            }
            else
            if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat("ShopID = '{0}'", EscapeSql(filterDto.ShopID));
            }
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("CreateTime >= {0}", filterDto.StartTime);
            WhereSql.Append(" AND ");
            WhereSql.AppendFormat("CreateTime <= {0}", filterDto.EndTime);
            WhereSql.Append(" AND ");
            // The subquery's ShopID and RevokeState refer to tbl_topup_log. It is narrowed by
            // dto.ShopID when given, but not by the data-limit list.
            WhereSql.AppendFormat("BillCode not in (select BillCode from tbl_topup_log where CompID = {0} ", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                WhereSql.Append(" AND ");
                WhereSql.AppendFormat("ShopID = '{0}'", EscapeSql(filterDto.ShopID));
            }
            WhereSql.Append(" AND RevokeState=1 ) ");

            string sql = $"SELECT BillCode,ChangeMoney as GiveMoney,CreateTime,ShopID from tbl_member_money_log where {WhereSql.ToString()}";
            return _GarvetraDapperHelper.Instance.Get<GiveAccountMoneyLogOutDto>(sql);
        }

        /// <summary>
        /// Cross-shop consumption detail: consumer detail rows whose consumption shop differs from
        /// the VestInShop of the balance change record they reference through YId. The three shop
        /// names are looked up with correlated subqueries.
        /// </summary>
        public List<ShopDetailDto> GetShopDetailDto(int page, int rows, SelWhere selWhere, out int total)
        {
            total = 0;
            // Page 0 is treated like page 1. Page 3 with 20 rows gives "LIMIT 40, 20".
            string OrderBy = $"  LIMIT {(page == 0 ? 0 : (page - 1) * rows)}, {rows}  ";
            StringBuilder str = new StringBuilder();
            str.Append(" SELECT tc.Id, tm.CardID, tm.CardName, tm.Mobile, tb.AccountType, tc.DiscountMoney, tc.CreateTime, tc.BillCode, ");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = tm.ShopID) MemAffiliationShop, ");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = tc.ConsumeShopId) ConsumeShop, ");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = tb.VestInShop ) PayShop");
            str.Append(" FROM tbl_consumer_detail tc LEFT JOIN tbl_member_card tm ON tc.MemID = tm.Id LEFT JOIN tbl_member_balance_changesrecord tb ON tb.Id = tc.YId  ");
            // When the LEFT JOIN finds no balance change record, VestInShop is NULL and the !=
            // test is not true, so such rows are left out.
            str.AppendFormat(" where tc.CompID={0} and tc.CreateTime >= {1} and tc.CreateTime <= {2} AND tc.ConsumeShopId != tb.VestInShop ", this._WorkContext.CompID, selWhere.StartTime, selWhere.EndTime);
            if (!string.IsNullOrEmpty(selWhere.PayShopId))
            {
                str.AppendFormat(" AND tb.VestInShop='{0}' ", EscapeSql(selWhere.PayShopId));
            }
            if (!string.IsNullOrEmpty(selWhere.ConsumeShopId))
            {
                str.AppendFormat(" AND tc.ConsumeShopId='{0}' ", EscapeSql(selWhere.ConsumeShopId));
            }
            if (!string.IsNullOrEmpty(selWhere.Type))
            {
                str.AppendFormat(" AND tb.AccountType='{0}' ", EscapeSql(selWhere.Type));
            }
            // A user whose ShopID differs from MShopID sees only rows where their shop is either
            // the consuming or the paying side.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                str.AppendFormat(" AND (tc.ConsumeShopId='{0}' or tb.VestInShop='{0}' )", _WorkContext.ShopID);
            }
            // SQL_CALC_FOUND_ROWS with the following FOUND_ROWS() returns the row count before
            // LIMIT, which is the count meant for the total.
            string sql = $" SELECT SQL_CALC_FOUND_ROWS *  FROM  ({str}) tbl   {OrderBy}  ; SELECT FOUND_ROWS() as total;";
            // Runs on ConnectString through a new repository, not on the read-connection helper
            // used above.
            return new Common.Core.MySqlDapperRepository(this._WorkContext.ConnectString).GetPaged<ShopDetailDto>(sql, out total);
        }

        /// <summary>
        /// Export counterpart of GetShopDetailDto. It builds the same unpaged detail SELECT with
        /// the same filters and queues it as a ShopMoneyDetail task together with the date and the
        /// filter JSON.
        /// </summary>
        public ToResultJson ExportShopDetailDto(SelWhere selWhere, string date)
        {

            List<ShopDetailDto> ExportList = new List<ShopDetailDto>();
            StringBuilder str = new StringBuilder();
            str.Append(" SELECT  tc.Id,tm.CardID, tm.CardName, tm.Mobile,tb.AccountType,tc.DiscountMoney,tc.CreateTime, tc.BillCode,");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = tm.ShopID) MemAffiliationShop, ");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = tc.ConsumeShopId) ConsumeShop, ");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = tb.VestInShop ) PayShop");
            str.Append(" FROM tbl_consumer_detail tc LEFT JOIN tbl_member_card tm ON tc.MemID = tm.Id LEFT JOIN tbl_member_balance_changesrecord tb ON tb.Id = tc.YId  ");
            str.AppendFormat(" where tc.CompID={0} and tc.CreateTime >= {1} and tc.CreateTime <= {2} AND tc.ConsumeShopId != tb.VestInShop ", this._WorkContext.CompID, selWhere.StartTime, selWhere.EndTime);
            if (!string.IsNullOrEmpty(selWhere.PayShopId) && !string.IsNullOrEmpty(selWhere.PayShopId))
            {
                str.AppendFormat(" AND tb.VestInShop='{0}' ", EscapeSql(selWhere.PayShopId));
            }
            if (!string.IsNullOrEmpty(selWhere.ConsumeShopId))
            {
                str.AppendFormat(" AND tc.ConsumeShopId='{0}' ", EscapeSql(selWhere.ConsumeShopId));
            }
            if (!string.IsNullOrEmpty(selWhere.Type))
            {
                str.AppendFormat(" AND tb.AccountType='{0}' ", EscapeSql(selWhere.Type));
            }
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                str.AppendFormat(" AND (tc.ConsumeShopId='{0}' or tb.VestInShop='{0}' ) ", _WorkContext.ShopID);
            }
            return new DoTaskLogService(_WorkContext).Add(new Domain.Entities.DoTaskLog()
            {
                MainCloumns = str.ToString(),
                ChildCloumns = date,
                OperationScript = selWhere.ToJson(),
                TaskType = (int)StatisticsWorkTypeEnum.StatisticsWork,
                TaskState = (int)Domain.TaskStateEnum.NotRun,
                TaskName = Core.LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.ShopMoneyDetail) + "导出",
                ReportType = (int)TaskReportTypeEnum.ShopMoneyDetail
            });
        }

        /// <summary>
        /// Summarises cross-shop consumption by consuming shop, account type and paying shop,
        /// summing DiscountMoney per group. Paging and the total work as in GetShopDetailDto.
        /// </summary>
        public List<ShopReport> GetShopReportDto(int page, int rows, SelWhere selWhere, out int total)
        {
            total = 0;
            string OrderBy2 = string.Format(" LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            StringBuilder str = new StringBuilder();
            str.Append(" SELECT 	t.ConsumeShopId,t.AccountType,t.VestInShop,SUM( t.DiscountMoney ) DiscountMoney,t.CreateTime, ");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = t.VestInShop ) PayShop, ");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = t.ConsumeShopId) ConsumeShop");
            // The inner derived table attaches VestInShop to every consumer detail row by matching
            // YId and CompID. The outer WHERE can then filter on t.VestInShop next to the detail
            // columns.
            str.Append(@" FROM ( SELECT tc.*, tb.VestInShop 
                             FROM tbl_consumer_detail tc 
                             LEFT JOIN tbl_member_balance_changesrecord tb ON tc.YId = tb.Id AND tc.CompID = tb.CompID ) t  ");
            str.AppendFormat(" WHERE t.CompID = {0} AND t.CreateTime >= {1} AND t.CreateTime <= {2} AND t.VestInShop != t.ConsumeShopId ", this._WorkContext.CompID, selWhere.StartTime, selWhere.EndTime);
            if (!string.IsNullOrEmpty(selWhere.PayShopId))
            {
                str.AppendFormat(" AND t.VestInShop='{0}' ", EscapeSql(selWhere.PayShopId));
            }
            if (!string.IsNullOrEmpty(selWhere.ConsumeShopId))
            {
                str.AppendFormat(" AND t.ConsumeShopId='{0}' ", EscapeSql(selWhere.ConsumeShopId));
            }
            if (!string.IsNullOrEmpty(selWhere.Type))
            {
                str.AppendFormat(" AND t.AccountType='{0}' ", EscapeSql(selWhere.Type));
            }
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                str.AppendFormat(" AND (t.ConsumeShopId='{0}' OR t.VestInShop='{0}' )", _WorkContext.ShopID);
            }
            // The GROUP BY and ORDER BY sit inside the derived table, and the LIMIT is applied
            // outside it.
            str.Append("GROUP BY t.ConsumeShopId, t.AccountType,t.VestInShop ORDER BY t.CreateTime DESC");
            string sql = $" SELECT SQL_CALC_FOUND_ROWS *  FROM  ({str}) tbl   {OrderBy2}  ; SELECT FOUND_ROWS() as total;";
            var result = new Common.Core.MySqlDapperRepository(this._WorkContext.ConnectString).GetPaged<ShopReport>(sql, out total);
            // Each summary row gets the requested period so callers can show or drill into it.
            foreach (var s in result)
            {
                s.StartTime = selWhere.StartTime;
                s.EndTime = selWhere.EndTime;
            }
            return result;
        }

        /// <summary>
        /// Export counterpart of GetShopReportDto. It stores the grouped SELECT, without LIMIT, as
        /// a ShopMoneySummary task.
        /// </summary>
        public ToResultJson ExportShopReportDto(SelWhere selWhere, string date)
        {

            List<ShopReport> ExportList = new List<ShopReport>();
            StringBuilder str = new StringBuilder();
            str.Append(" SELECT t.ConsumeShopId,t.AccountType,t.VestInShop,SUM( t.DiscountMoney ) DiscountMoney,t.CreateTime, ");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = t.VestInShop ) PayShop, ");
            str.Append(" (SELECT ShopName FROM tbl_shop WHERE Id = t.ConsumeShopId) ConsumeShop");
            str.Append(@" FROM ( SELECT tc.*, tb.VestInShop 
                             FROM tbl_consumer_detail tc 
                             LEFT JOIN tbl_member_balance_changesrecord tb ON tc.YId = tb.Id AND tc.CompID = tb.CompID ) t  ");
            str.AppendFormat(" WHERE t.CompID = {0} AND t.CreateTime >= {1} AND t.CreateTime <= {2} AND t.VestInShop != t.ConsumeShopId ", this._WorkContext.CompID, selWhere.StartTime, selWhere.EndTime);
            if (!string.IsNullOrEmpty(selWhere.PayShopId))
            {
                str.AppendFormat(" AND t.VestInShop='{0}' ", EscapeSql(selWhere.PayShopId));
            }
            if (!string.IsNullOrEmpty(selWhere.ConsumeShopId))
            {
                str.AppendFormat(" AND t.ConsumeShopId='{0}' ", EscapeSql(selWhere.ConsumeShopId));
            }
            if (!string.IsNullOrEmpty(selWhere.Type))
            {
                str.AppendFormat(" AND t.AccountType='{0}' ", EscapeSql(selWhere.Type));
            }
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                str.AppendFormat(" AND (t.ConsumeShopId='{0}' OR t.VestInShop='{0}' ) ", _WorkContext.ShopID);
            }
            str.Append("GROUP BY t.ConsumeShopId, t.AccountType,t.VestInShop ORDER BY t.CreateTime DESC");
            return new DoTaskLogService(_WorkContext).Add(new Domain.Entities.DoTaskLog()
            {
                MainCloumns = str.ToString(),
                ChildCloumns = date,
                OperationScript = selWhere.ToJson(),
                TaskType = (int)StatisticsWorkTypeEnum.StatisticsWork,
                TaskState = (int)Domain.TaskStateEnum.NotRun,
                TaskName = Core.LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.ShopMoneySummary) + "导出",
                ReportType = (int)TaskReportTypeEnum.ShopMoneySummary
            });
        }

        /// <summary>
        /// Sums headquarters settlement DiscountMoney per consuming shop and account type, with the
        /// shop name looked up for each group. A branch user is limited to groups for their own
        /// shop.
        /// </summary>
        public List<HeadquartersFinancial> GetHeadquartersFinancialDto(int page, int rows, SelWhere selWhere, out int total)
        {
            total = 0;
            // Ordering and LIMIT are applied outside the grouped derived table. Page 0 is again
            // treated like page 1.
            string OrderBy2 = $" ORDER BY ConsumeShopId DESC LIMIT {(page == 0 ? 0 : (page - 1) * rows)}, {rows}  ";
            StringBuilder str = new StringBuilder();
            str.Append(" SELECT ConsumeShopId,AccountType, SUM(DiscountMoney) DiscountMoney,(SELECT ShopName FROM tbl_shop WHERE Id = ConsumeShopId) AS ConsumeShop");
            str.Append(" FROM tbl_headquarters_financial_settlement ");
            str.AppendFormat(" where CompID='{0}' and CreateTime >= {1} and CreateTime <= {2}", this._WorkContext.CompID, selWhere.StartTime, selWhere.EndTime);
            if (!string.IsNullOrEmpty(selWhere.Type))
            {
                str.AppendFormat(" AND AccountType='{0}' ", EscapeSql(selWhere.Type));
            }
            // Jtype "0" keeps only positive entries before summing and "1" only negative ones. Any
            // other value, or an empty one, adds no sign filter.
            if (!string.IsNullOrEmpty(selWhere.Jtype))
            {
                if (selWhere.Jtype == "0")
                {
                    str.Append(" AND DiscountMoney>0 ");
                }
                else if (selWhere.Jtype == "1")
                {
                    str.Append(" AND DiscountMoney<0 ");
                }
            }
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                str.AppendFormat(" AND ConsumeShopId='{0}' ", _WorkContext.ShopID);
            }
            str.Append(" GROUP BY ConsumeShopId, AccountType");
            string sql = $" SELECT SQL_CALC_FOUND_ROWS *  FROM  ({str}) tbl   {OrderBy2}  ; SELECT FOUND_ROWS() as total;";
            // Groups whose sum is exactly 0 are removed after paging. A page can then hold fewer
            // than rows entries while total still counts the removed groups.
            var result = new Common.Core.MySqlDapperRepository(this._WorkContext.ConnectString).GetPaged<HeadquartersFinancial>(sql, out total).Where(p => p.DiscountMoney != 0).ToList();
            foreach (var s in result)
            {
                s.StartTime = selWhere.StartTime;
                s.EndTime = selWhere.EndTime;
            }
            return result;
        }


        /// <summary>
        /// Export counterpart of GetHeadquartersFinancialDto. It queues the grouped SELECT, ordered
        /// by ConsumeShopId, as a HeadquartersFinancial task. No query runs here, so the in-memory
        /// removal of zero sums is not part of what is stored.
        /// </summary>
        public ToResultJson ExportHeadquartersFinancialDto(SelWhere selWhere, string date)
        {
            List<HeadquartersFinancial> outDto = new List<HeadquartersFinancial>();
            StringBuilder str = new StringBuilder();
            str.Append(" SELECT ConsumeShopId,AccountType, SUM(DiscountMoney) DiscountMoney,(SELECT ShopName FROM tbl_shop WHERE Id = ConsumeShopId) AS ConsumeShop   ");
            str.Append(" FROM tbl_headquarters_financial_settlement ");
            str.AppendFormat(" where CompID={0} and CreateTime >= {1} and CreateTime <= {2} ", this._WorkContext.CompID, selWhere.StartTime, selWhere.EndTime);
            if (!string.IsNullOrEmpty(selWhere.Type))
            {
                str.AppendFormat(" AND AccountType='{0}' ", EscapeSql(selWhere.Type));
            }
            if (!string.IsNullOrEmpty(selWhere.Jtype))
            {
                if (selWhere.Jtype == "0")
                {
                    str.Append(" AND DiscountMoney>0 ");
                }
                else if (selWhere.Jtype == "1")
                {
                    str.Append(" AND DiscountMoney<0 ");
                }
            }

            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                str.AppendFormat(" AND ConsumeShopId='{0}' ", _WorkContext.ShopID);
            }
            str.Append("GROUP BY ConsumeShopId, AccountType ORDER BY ConsumeShopId DESC");
            return new DoTaskLogService(_WorkContext).Add(new Domain.Entities.DoTaskLog()
            {
                MainCloumns = str.ToString(),
                ChildCloumns = date,
                OperationScript = selWhere.ToJson(),
                TaskType = (int)StatisticsWorkTypeEnum.StatisticsWork,
                TaskState = (int)Domain.TaskStateEnum.NotRun,
                TaskName = Core.LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.HeadquartersFinancial) + "导出",
                ReportType = (int)TaskReportTypeEnum.HeadquartersFinancial
            });
        }
    }
}
