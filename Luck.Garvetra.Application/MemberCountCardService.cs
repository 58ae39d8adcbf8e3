/*
 * Reads and updates a member's count cards (计次项目) and builds the count-goods summary report,
 * scoping each query by the work context's company id. List and summary queries are built as MySQL
 * text, paged with LIMIT plus SQL_CALC_FOUND_ROWS/FOUND_ROWS(), and run through
 * MySqlDapperRepository on the read connection. The expiry extension goes through the count-card
 * repository: it edits the entity, commits the unit of work and then writes a before/after log.
 * The summary page's TotalUseCount is not computed in SQL; it is filled in memory afterwards from
 * change logs of types 3, 4 and 5. The export builds the same summary SQL without paging and
 * queues it as a waiting task log instead of running it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Service over member count cards; every member relies on the _WorkContext and _UnitOfWork
    /// supplied through ServiceBase.
    /// </summary>
    public class MemberCountCardService : ServiceBase
    {
        /// <summary>
        /// Created in the constructor; used for the entity lookups, the update in
        /// DelayMemberCountCard and the card list in the summary.
        /// </summary>
        private readonly IMemberCountCardRepository _MemberCountCardRepository;
        private readonly IMemberCountChangeLogRepository _MemberCountChangeLogRepository;

        public MemberCountCardService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Both repositories sit on the unit of work's write and read contexts, so an Update
            // here is persisted by the later _UnitOfWork.Commit.
            _MemberCountCardRepository = new MemberCountCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberCountChangeLogRepository = new MemberCountChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Doubles every backslash and single quote so the value stays literal inside a
        /// single-quoted SQL string, e.g. O'Neil becomes O''Neil; null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 会员计次列表
        /// </summary>
        /// <param name="page">页数</param>
        /// <param name="rows">页行数</param>
        /// <param name="memId">会员Id</param>
        /// <param name="total">总数</param>
        /// <param name="state">计次状态 0 全部 1 可用 2 无效</param>
        /// <returns></returns>
        public List<MemberCountCardDto> GetMemberCountCardPage(int page, int rows, string memId, out int total, int state = 0)
        {
            // A blank member id short-circuits with total 0 and an empty list, and no query is
            // sent.
            if (string.IsNullOrWhiteSpace(memId))
            {
                total = 0;
                return new List<MemberCountCardDto>();
            }
            var sql = new StringBuilder();
            // PassDate is read by taking its first 8 characters cast to a number, so the state
            // filters compare it with DateTime.Now.ToShortValue() at day level; the selected
            // PassDate column is that 8-digit value.
            sql.Append($" select mcc.MemID,mc.CardID,mc.CardName,mcc.GoodsCode,mcc.GoodsName,mcc.TotalNum,mcc.Number,CAST(SUBSTR(mcc.PassDate,1,8) AS UNSIGNED) AS PassDate,s.ShopName,mcc.IsLimit ");
            // LEFT JOIN on mcc.MemID = mc.Id keeps count cards even when no member card row
            // matches; CardID and CardName then come back null.
            sql.Append(" from tbl_member_count_card mcc LEFT JOIN tbl_member_card mc ON mcc.MemID=mc.Id and mcc.CompID=mc.CompID  ");
            sql.Append(" LEFT JOIN tbl_shop s ON mcc.ShopID=s.Id AND mcc.CompID=s.CompID where mcc.IsDelete=0 ");
            // A state value other than 0, 1 or 2 adds only the company and member filter. State 0
            // ignores expiry and only drops limited cards whose count is used up.
            if (state == 0)
            {
                sql.Append($" and ((mcc.Number>0&&mcc.IsLimit=1) or mcc.IsLimit=0) and mcc.CompID={_WorkContext.CompID} and mcc.MemID='{EscapeSql(memId)}' ");
            }
            else if (state == 1)
            {
                // Valid state: not used up (or unlimited) and either no expiry (PassDate 0) or an
                // expiry day on or after today.
                sql.Append($" and mcc.CompID={_WorkContext.CompID} and mcc.MemID='{EscapeSql(memId)}' and ((mcc.Number>0&&mcc.IsLimit=1) or mcc.IsLimit=0) and (mcc.PassDate=0||CAST(SUBSTR(mcc.PassDate,1,8) AS UNSIGNED)>={DateTime.Now.ToShortValue()})");
            }
            else if (state == 2)
            {
                // Invalid state: a limited card with Number at or below zero, or any card whose
                // nonzero expiry day is before today; an unlimited card appears here only when
                // expired.
                sql.Append($" and mcc.CompID={_WorkContext.CompID} and mcc.MemID='{EscapeSql(memId)}' and ((mcc.Number<=0 && mcc.IsLimit=1) || (mcc.PassDate!=0&&CAST(SUBSTR(mcc.PassDate,1,8) AS UNSIGNED)<{DateTime.Now.ToShortValue()})) ");

            }
            else
            {
                // This branch uses named parameters, bound from the anonymous object passed to
                // GetPaged below.
                sql.Append(" and mcc.CompID=@CompID and mcc.MemID=@MemID ");
            }
            sql.Append(" order by mcc.Id desc ");
            // Offset is (page - 1) * rows, and page 0 is treated like page 1. Example: page 3,
            // rows 20 gives LIMIT 40,20.
            var limit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            // The inner query is wrapped so LIMIT applies to the whole result; the second
            // statement returns the row count the first would have had without LIMIT, which is
            // what total is filled from.
            var sqlStr = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sql.ToString() + ") tbl " + limit + " ; SELECT FOUND_ROWS() as total;";
            var dapper = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            return dapper.GetPaged<MemberCountCardDto>(sqlStr, out total, new { CompID = _WorkContext.CompID, MemID = memId });
        }
        /// <summary>
        /// 计次延期
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson DelayMemberCountCard(DelayMemberCountCardInputDto inputDto)
        {
            var result = new ToResultJson();
            // Matches company, member, card id and not-deleted together, so a card of another
            // member or company is reported as not existing.
            var entity = _MemberCountCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == inputDto.MemID && p.Id == inputDto.MemberCountCardID && p.IsDelete == 0, true);
            if (entity==null || string.IsNullOrWhiteSpace(entity.Id))
            {
                return new ToResultJson(0, "009905", "该计次项目不存在");
            }
            var sysArgumentsBll = new SysArgumentService(_WorkContext);
            var sysArgumentsEntity = sysArgumentsBll.GetCacheByCompID(false);
            // When goods are not shared between shops, only the shop that owns the card may extend
            // it; if no system arguments are cached, the shop check is skipped.
            if (sysArgumentsEntity != null && sysArgumentsEntity.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != entity.ShopID)
            {
                return new ToResultJson(0, "009905", "当前门店不存在该计次项目");
            }
            // The copy is taken before PassDate changes so the log below records the old and new
            // values.
            var oldEntity = entity.DeepCopyByReflect();
            // Only PassDate is replaced; the new value is not compared with the old one.
            entity.PassDate = inputDto.PassDate;
            _MemberCountCardRepository.Update(entity);

            // A successful commit maps to status 1 with code 000000, a failed one to status 0 with
            // 009902.
            result = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");

            // The log is written whatever the commit result, carrying that result's status.
            CreateLog(oldEntity, entity, ActionsType.Update, I18n.T("会员计次项目延期"), "", (byte)result.status);
            return result;
        }

        /// <summary>
        /// 获取会员计次商品汇总报表
        /// </summary>
        /// <returns></returns>
        public List<MemberCountGoodsSummaryDto> GetMemberCountGoodsSummaryPage(int page, int rows, string searchstr, string shopId, DateTime dStartTime, DateTime dEndTime, string dataLimitShopIdList, out int total)
        {
            // dtime is converted with ToShortValue for the expiry comparisons, while the range
            // bounds use ToLongValue for CreateTime columns.
            var dtime = DateTime.Now;
            var timeS = dStartTime.ToLongValue();
            var timeE = dEndTime.ToLongValue();

            var sql = new StringBuilder();
            // TotalUseCount is selected as 0 and filled in memory after the query; the other
            // counts default to 0 when no joined row exists.
            sql.Append("select g.Id,g.GoodsCode,g.GoodsName,CAST(IFNULL(mc.TotalRegCount,0) AS DECIMAL(18, 4)) as TotalRegCount,CAST(0 AS DECIMAL(18, 4)) AS TotalUseCount,CAST(IFNULL(mc.LeftoverValidCount,0) AS DECIMAL(18, 4)) as LeftoverValidCount,CAST(IFNULL(mc.LeftoverExpireCount,0) AS DECIMAL(18, 4)) as LeftoverExpireCount,CAST(IFNULL(rr.TotalRegNum,0) AS DECIMAL(18, 4)) as TotalRegNum,CAST(IFNULL(rr.TotalCountMoney,0) AS DECIMAL(18, 4)) as TotalCountMoney from ");
            // Only goods with GoodsType 2 that are not deleted form the report rows, so goods with
            // no activity still appear with zeros.
            sql.AppendFormat("(select * from tbl_goods where CompID={0} and GoodsType=2 and IsDelete=0 ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(searchstr))
            {
                // The search term matches the goods code exactly or any part of the name.
                sql.AppendFormat(" AND (GoodsCode='{0}' OR GoodsName like '%{0}%') ", EscapeSql(searchstr));
            }
            sql.Append(" ) g ");
            // Per goods: TotalRegCount sums TotalNum; leftovers split limited cards into not
            // expired (PassDate 0 or not before today) and expired; unlimited cards add nothing to
            // either leftover.
            sql.AppendFormat("LEFT JOIN (SELECT cc.GoodsID, SUM(cc.TotalNum) AS TotalRegCount, SUM(CASE WHEN cc.IsLimit=1 AND (cc.PassDate = 0 OR cc.PassDate>={0}) THEN cc.Number ELSE 0 END) AS LeftoverValidCount,  SUM( CASE WHEN cc.IsLimit=1 AND cc.PassDate<{0} AND cc.PassDate>0 THEN cc.Number ELSE 0 END ) AS LeftoverExpireCount ", dtime.ToShortValue());
            sql.Append(" FROM tbl_member_count_card cc INNER JOIN tbl_recharge_count_log cl on cc.BillCode = cl.BillCode and cc.CompID = cl.CompID ");
            // Only cards whose recharge bill was created inside the requested range are counted.
            sql.AppendFormat(" WHERE cc.CompID={0} AND cc.IsDelete=0  AND cl.CreateTime >= {1} AND cl.CreateTime <= {2} ", this._WorkContext.CompID, timeS, timeE);
            // Cards that have any change log of ChangeType 2 are left out of these sums.
            sql.AppendFormat(" AND cc.Id not in (select CountID from tbl_member_count_log where CompID = {0} and ChangeType=2) ",_WorkContext.CompID);
            // Declared outside the branches so the in-memory loop below can reuse the parsed shop
            // list.
            string[] shopIdList = new string[] { };
            // Shop scope order: an explicit data-limit list wins; otherwise the head shop (ShopID
            // equals MShopID) filters by shopId only when given; any other shop is forced to its
            // own id, and shopId is overwritten so the later loop uses it too.
            if (!string.IsNullOrEmpty(dataLimitShopIdList))
            {
                shopIdList = dataLimitShopIdList.Split(',');
                // The comma list becomes a quoted IN list, e.g. "a,b" gives in ('a','b').
                sql.AppendFormat(" and cc.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(s => EscapeSql(s))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(shopId))
                {
                    sql.AppendFormat(" AND cc.ShopID='{0}' ", EscapeSql(shopId));
                }
            }
            else
            {
                shopId = _WorkContext.ShopID;
                sql.AppendFormat(" AND cc.ShopID='{0}' ", _WorkContext.ShopID);
            }
            sql.Append(" GROUP BY cc.GoodsID) mc  ON g.Id= mc.GoodsId ");
            // rr gives per goods the number of distinct bills (TotalRegNum) and their money; the
            // middle query groups by bill and goods so one bill counts once per goods.
            sql.Append("left join (select count(BillCode) as TotalRegNum,sum(TotalMoney) as TotalCountMoney,GoodsID from ");
            sql.Append("(select BillCode, sum(TotalMoney) as TotalMoney, GoodsID from ");
            // A combo line is expanded into its goods, each valued at goods price * combo qty *
            // line number (price 30, qty 2, number 3 gives 180); a plain line uses its total less
            // coupon and discount.
            sql.AppendFormat(" (select rd.BillCode,case rd.IsCombo when 1 then (select Price from tbl_goods where CompID={0} and Id=cd.GoodsID)*cd.Qty*rd.Number else (rd.TotalMoney-rd.CouponAmount-rd.DiscountAmount) end as TotalMoney,case rd.IsCombo when 1 then cd.GoodsID else rd.GoodsID end GoodsID,rd.CompID ", _WorkContext.CompID);
            sql.Append("from tbl_recharge_count_detail rd ");
            sql.Append("inner join tbl_recharge_count_log rl on rd.BillCode=rl.BillCode and rd.CompID=rl.CompID ");
            sql.Append("left join tbl_count_combo_detail cd on rd.goodsId=cd.ComboId and rd.CompID=cd.CompID ");
            // Only bills that are not revoked and were created in the range are counted, with the
            // same shop scoping applied to the bill's shop below.
            sql.AppendFormat("where rl.RevokeState=0 and rl.CreateTime >= {0} AND rl.CreateTime <= {1} and rd.CompID={2} ", timeS, timeE, _WorkContext.CompID);
            if (!string.IsNullOrEmpty(dataLimitShopIdList))
            {
                shopIdList = dataLimitShopIdList.Split(',');
                sql.AppendFormat(" and rl.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(s => EscapeSql(s))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(shopId))
                {
                    sql.AppendFormat(" AND  rl.ShopID='{0}' ", EscapeSql(shopId));
                }
            }
            else
            {
                shopId = _WorkContext.ShopID;
                sql.AppendFormat(" AND  rl.ShopID='{0}' ", _WorkContext.ShopID);
            }
            sql.Append(") f GROUP BY BillCode,GoodsID) b GROUP BY GoodsID) rr on g.Id=rr.GoodsId");
            var limit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            // The out parameter is assigned before the call.
            total = 0;

            var sqlStr = @"SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sql.ToString() + ") tbl " + limit + " ; SELECT FOUND_ROWS() as total;";
            var dapper = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            // No parameter object is passed; every value is already written into the SQL text.
            var result = dapper.GetPaged<MemberCountGoodsSummaryDto>(sqlStr, out total);

            // An empty page returns a fresh list and skips the change-log queries.
            if ( result == null || !result.Any())
            {
                return new List<MemberCountGoodsSummaryDto>();
            }

            var goodsIds = result.Select(p => p.Id).ToArray();
            // Loads, for the goods on this page only, change logs of types 3, 4 and 5 inside the
            // range and every count card of those goods, so the loop below needs no further
            // queries.
            var changeLogs = _MemberCountChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.GoodsID) && (p.ChangeType == 3 ||p.ChangeType==4 || p.ChangeType == 5) && (p.CreateTime >= timeS && p.CreateTime <= timeE)).ToList();
            var countCards = _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.GoodsID)).ToList();

            foreach (var item in result)
            {
                // TotalUseCount is the type 3 total minus the type 4 and 5 totals. Example: 10 of
                // type 3, 2 of type 4 and 1 of type 5 give 7.
                item.TotalUseCount = 0;
                
                // With a data-limit list, logs are matched through the ids of cards belonging to
                // the listed shops; goods with no such card keep 0.
                if (!string.IsNullOrWhiteSpace(dataLimitShopIdList))
                {
                    var countids = countCards.Where(p => p.GoodsID == item.Id && shopIdList.Contains(p.ShopID)).Select(p => p.Id).ToArray();
                    if (countids != null && countids.Any())
                    {
                        item.TotalUseCount = changeLogs.Where(p => countids.Contains(p.CountID) && p.ChangeType == 3).Sum(p=>p.ChangeCount)- changeLogs.Where(p => countids.Contains(p.CountID) && (p.ChangeType == 4 || p.ChangeType == 5)).Sum(p => p.ChangeCount);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(shopId))
                {
                    var countids = countCards.Where(p => p.GoodsID == item.Id && p.ShopID==shopId).Select(p => p.Id).ToArray();
                    if (countids != null && countids.Any())
                    {
                        item.TotalUseCount = changeLogs.Where(p => countids.Contains(p.CountID) && p.ChangeType == 3).Sum(p => p.ChangeCount) - changeLogs.Where(p => countids.Contains(p.CountID) && (p.ChangeType == 4 || p.ChangeType == 5)).Sum(p => p.ChangeCount);
                    }
                }
                else
                {
                    // Without any shop scope, logs are matched by goods id directly, so cards of
                    // every shop count.
                    item.TotalUseCount = changeLogs.Where(p => p.GoodsID==item.Id && p.ChangeType == 3).Sum(p => p.ChangeCount) - changeLogs.Where(p => p.GoodsID == item.Id && (p.ChangeType == 4 || p.ChangeType == 5)).Sum(p => p.ChangeCount);
                }
            }
            return result;
        }

        /// <summary>
        /// 会员计次商品汇总报表导出
        /// </summary>
        /// <returns></returns>
        public ToResultJson ExportGetMemberCountGoodsSummaryReport_Plan(string searchstr, string shopId, DateTime dStartTime, DateTime dEndTime,string dataLimitShopIdList)
        {
            // Builds the same report SQL as the summary page but without LIMIT and without the
            // in-memory TotalUseCount step.
            var dtime = DateTime.Now;
            var timeS = dStartTime.ToLongValue();
            var timeE = dEndTime.ToLongValue();

            var sql = new StringBuilder();
            sql.Append("select g.Id,g.GoodsCode,g.GoodsName,CAST(IFNULL(mc.TotalRegCount,0) AS DECIMAL(18, 4)) as TotalRegCount,CAST(0 AS DECIMAL(18, 4)) AS TotalUseCount,CAST(IFNULL(mc.LeftoverValidCount,0) AS DECIMAL(18, 4)) as LeftoverValidCount,CAST(IFNULL(mc.LeftoverExpireCount,0) AS DECIMAL(18, 4)) as LeftoverExpireCount,CAST(IFNULL(rr.TotalRegNum,0) AS DECIMAL(18, 4)) as TotalRegNum,CAST(IFNULL(rr.TotalCountMoney,0) AS DECIMAL(18, 4)) as TotalCountMoney from ");
            sql.AppendFormat("(select * from tbl_goods where CompID={0} and GoodsType=2 and IsDelete=0 ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(searchstr))
            {
                sql.AppendFormat(" AND (GoodsCode='{0}' OR GoodsName like '%{0}%') ", EscapeSql(searchstr));
            }
            sql.Append(" ) g ");
            sql.AppendFormat(" LEFT JOIN (SELECT cc.GoodsID, SUM(cc.TotalNum) AS TotalRegCount, SUM(CASE WHEN cc.IsLimit=1 AND (cc.PassDate = 0 OR cc.PassDate>={0}) THEN cc.Number ELSE 0 END) AS LeftoverValidCount,  SUM( CASE WHEN cc.IsLimit=1 AND cc.PassDate<{0} AND cc.PassDate>0 THEN cc.Number ELSE 0 END ) AS LeftoverExpireCount ", dtime.ToShortValue());
            sql.Append(" FROM tbl_member_count_card cc INNER JOIN tbl_recharge_count_log cl on cc.BillCode = cl.BillCode and cc.CompID = cl.CompID ");
            sql.AppendFormat(" WHERE cc.CompID={0} AND cc.IsDelete=0  AND cl.CreateTime >= {1} AND cl.CreateTime <= {2} ", this._WorkContext.CompID, timeS, timeE);
            sql.AppendFormat(" AND cc.Id not in (select CountID from tbl_member_count_log where CompID = {0} and ChangeType=2) ",_WorkContext.CompID);

            if (!string.IsNullOrEmpty(dataLimitShopIdList))
            {
                var shopIdList = dataLimitShopIdList.Split(',');
                sql.AppendFormat(" and cc.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(s => EscapeSql(s))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(shopId))
                {
                    sql.AppendFormat(" AND cc.ShopID='{0}' ", EscapeSql(shopId));
                }
            }
            else
            {
                shopId = _WorkContext.ShopID;
                sql.AppendFormat(" AND cc.ShopID='{0}' ", _WorkContext.ShopID);
            }
            sql.Append(" GROUP BY cc.GoodsID) mc  ON g.Id= mc.GoodsId ");
            sql.Append("left join (select count(BillCode) as TotalRegNum,sum(TotalMoney) as TotalCountMoney,GoodsID from ");
            sql.Append("(select BillCode, sum(TotalMoney) as TotalMoney, GoodsID from ");
            // Unlike the summary page, a combo line here is split by price weight and rounded to
            // two places. Weight = goods price * qty / sum(qty * price) over the details of the
            // same combo, then multiplied by the line's net amount. Example: net 100, item weight
            // 20 out of a denominator of 80 gives 25.00.
            sql.AppendFormat(" (select rd.BillCode,case rd.IsCombo when 1 then round((select Price from tbl_goods where CompID={0} and Id=cd.GoodsID)*cd.Qty/(select sum(d.Qty*o.Price) from tbl_count_combo_detail d left join tbl_goods o on d.GoodsID=o.Id and d.CompID=o.CompID where d.CompID={0} and d.ComboId=cd.ComboId)*(rd.TotalMoney-rd.CouponAmount-rd.DiscountAmount),2) else (rd.TotalMoney-rd.CouponAmount-rd.DiscountAmount) end as TotalMoney,case rd.IsCombo when 1 then cd.GoodsID else rd.GoodsID end GoodsID,rd.CompID ", _WorkContext.CompID);
            sql.Append("from tbl_recharge_count_detail rd ");
            sql.Append("inner join tbl_recharge_count_log rl on rd.BillCode=rl.BillCode and rd.CompID=rl.CompID ");
            sql.Append("left join tbl_count_combo_detail cd on rd.goodsId=cd.ComboId and rd.CompID=cd.CompID ");
            sql.AppendFormat("where rl.RevokeState=0 and rl.CreateTime >= {0} AND rl.CreateTime <= {1} and rd.CompID={2} ", timeS , timeE , _WorkContext.CompID);
            if (!string.IsNullOrEmpty(dataLimitShopIdList))
            {
                var shopIdList = dataLimitShopIdList.Split(',');
                sql.AppendFormat(" and rl.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(s => EscapeSql(s))));
            }
            else if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(shopId))
                {
                    sql.AppendFormat(" AND  rl.ShopID='{0}' ", EscapeSql(shopId));
                }
            }
            else
            {
                shopId = _WorkContext.ShopID;
                sql.AppendFormat(" AND  rl.ShopID='{0}' ", _WorkContext.ShopID);
            }
            sql.Append(") f GROUP BY BillCode,GoodsID) b GROUP BY GoodsID) rr on g.Id=rr.GoodsId");

            // The method only queues a task; no report query is executed here.
            var _doTaskLogService = new DoTaskLogService(_WorkContext);
            var taskLog = new DoTaskLog();
            // MainCloumns carries the full SQL text built above.
            taskLog.MainCloumns = sql.ToString();
            // ChildCloumns packs shopId, start, end and the data-limit list joined by '|'; shopId
            // is already replaced by the current shop for non-head shops, and a null value yields
            // an empty segment.
            taskLog.ChildCloumns = shopId + "|" + timeS.ToString() + "|" + timeE.ToString()+"|"+ dataLimitShopIdList;
            // The task is stored as a Plan task in Waiting state, without detail export, tagged
            // with the member count summary report type.
            taskLog.TaskType = (int)Data.Enums.TaskType.Plan;
            taskLog.TaskState = (int)Data.Enums.TaskState.Waiting;
            taskLog.IsExportDetail = (byte)Data.Enums.IsExportDetailState.Not;
            taskLog.TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.会员计次项目汇总) + "导出";
            taskLog.ReportType = (int)Data.Enums.TaskReportTypeEnum.会员计次项目汇总;
            return _doTaskLogService.Add(taskLog);
        }

        /// <summary>
        /// Looks up by company and id only, without the IsDelete filter, so deleted cards are
        /// returned too; null when nothing matches.
        /// </summary>
        public MemberCountCard FindMemberCountCard(string countID)
        {
            return _MemberCountCardRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.Id == countID)
                .FirstOrDefault();
        }
    }
}
