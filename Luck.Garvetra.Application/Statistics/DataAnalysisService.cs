/*
 * Builds read-only member, goods, shop and fuel statistics for the current company. Most of it is
 * MySQL text run through the Dapper helper on the log read connection; a few totals come through
 * the repositories instead. Each public method first forces ShopId to the caller's own shop when
 * MShopID differs from ShopID, which changes the input DTO in place. It then turns the shop
 * filter, the StartTime/EndTime window and any search terms into SQL fragments. Paged queries
 * append SELECT FOUND_ROWS() to fill total, and the _Plan methods store their SQL in a pending
 * DoTaskLog export task instead of running it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO.Statistics;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application.Statistics
{
    public class DataAnalysisService : ServiceBase
    {
        /// <summary>
        /// The repositories are created once per service instance in the constructor. All of them
        /// share the inherited _UnitOfWork Context and ReadContext, so they read through the same
        /// connection as each other.
        /// </summary>
        protected readonly IGoodsClassRepository _GoodsClassRepository;
        protected readonly IGoodsInfoRepository _GoodsInfoRepository;
        /// <summary>
        /// Runs every hand-built SQL string in this class. It is created for MySQL on
        /// ReadLogConnectString, the same connection string the constructor gives to the
        /// repositories' ReadContext.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        protected readonly IMemCardRepository _MemCardRepository;
        protected readonly IMemberAccountRepository _MemberAccountRepository;
        protected readonly IOrderLogRepository _OrderLogRepository;
        protected readonly ITopUpOrderRepository _TopUpOrderRepository;
        protected readonly IMemberBalanceChangesrecordRepository _MemberBalanceChangesrecordRepository;
        /// <summary>
        /// Looks up GoodsID values whose GoodsType is SetMeal, so goods reports can show ComboName
        /// for those lines. The field is private, while the other repositories are protected.
        /// </summary>
        private readonly IComboInfoRepository _ComboGoodsRepository;

        /// <summary>
        /// _UnitOfWork and _WorkContext are inherited from ServiceBase. The helper and all
        /// repositories are wired here, so nothing else needs to be called before a query method.
        /// </summary>
        public DataAnalysisService(Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The helper and the shared ReadContext are both pointed at ReadLogConnectString, so
            // raw SQL and repository reads hit the same database. The connection string is set on
            // the ReadContext before the repositories below are built over it.
            _GarvetraDapperHelper =
                new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadLogConnectString);
            // 查询分析读Log库
            _UnitOfWork.ReadContext.Database.Connection.ConnectionString = _WorkContext.ReadLogConnectString;
            //商品分类
            _GoodsClassRepository = new GoodsClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            //商品
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            //会员卡
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            //会员子账户
            _MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            //销售记录   
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            //充值
            _TopUpOrderRepository = new TopUpOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberBalanceChangesrecordRepository = new MemberBalanceChangesrecordRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ComboGoodsRepository = new ComboInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 转义拼入SQL的字符串值
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Backslashes are doubled before quotes are doubled, so the backslash added for a
            // quote is never escaped twice: a\'b becomes a\\''b. Null stays null, and
            // string.Format or concatenation then writes nothing. Used only for values the SQL
            // wraps in single quotes; numbers such as CompID and the time bounds are spliced in
            // unquoted.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 排序字段校验
        /// </summary>
        private static string SafeSortField(string field)
        {
            // Only letters, digits and underscores pass, so the result can stand as a bare column
            // name in ORDER BY. Blank input or anything else, for example "Money desc" with its
            // space, becomes Id.
            return string.IsNullOrWhiteSpace(field) || !Regex.IsMatch(field, "^[A-Za-z0-9_]+$") ? "Id" : field;
        }

        /// <summary>
        /// 排序方向校验
        /// </summary>
        private static string SafeSortOrder(string order)
        {
            // The input is trimmed and compared case-insensitively. " ASC " gives asc, while null,
            // empty or any other text gives desc, so only one of two fixed keywords ever reaches
            // the SQL.
            return string.Equals((order ?? string.Empty).Trim(), "asc", StringComparison.OrdinalIgnoreCase) ? "asc" : "desc";
        }

        /// <summary>
        /// 会员分析头部统计
        /// </summary>
        public MemAnalysisHeadDataDto GetPCMemAnalysisHeadData(AnalysisInputDto dto)
        {
            // The DTO is created before the try block so it is returned even when a step fails.
            // Any total not reached keeps its default value.
            var memReDto = new MemAnalysisHeadDataDto();
            try
            {
                // This branch replaces ShopId but keeps dataLimitShopIdList. Because ShopId is
                // tested first below, the caller's own shop still wins for non-admin users.
                if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
                {
                    dto.ShopId = _WorkContext.ShopID;
                }
                // The time window limits only the consumption and top-up sums. The member count
                // and the remaining balance cover every matching card, whatever its creation time.
                var btime = dto.StartTime.ToLongValue();
                var etime = dto.EndTime.ToLongValue();
                //会员累计数
                var memlist = _MemCardRepository.Get(m =>
                    m.CompID == _WorkContext.CompID && m.CardID != "0000" && m.IsDelete == 0);
                // Here ShopId takes precedence over the comma list, the reverse of the SQL-based
                // methods, which test dataLimitShopIdList first. The shop filter runs on the list
                // that Get returned, not in the database.
                if (!string.IsNullOrWhiteSpace(dto.ShopId))
                {
                    memlist = memlist.Where(m => m.ShopID == dto.ShopId).ToList();
                }
                else if (!string.IsNullOrWhiteSpace(dto.dataLimitShopIdList))
                {
                    // Split keeps empty entries and does not trim spaces. "s1,s2" gives the ids s1
                    // and s2, but "s1, s2" leaves a leading space on the second id, which then
                    // never equals a ShopID.
                    var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                    memlist = memlist.Where(m => shopIdList.Contains(m.ShopID)).ToList();
                }
                // Cards with CardID "0000" and deleted cards were already excluded by the Get
                // predicate, so they are not counted.
                memReDto.MemCount = memlist.Count();
                // These ids limit all three sums below. With no matching cards the array is empty
                // and the Contains conditions match no rows.
                var memIds = memlist.Select(p => p.Id).ToArray();
                //会员沉淀余额
                memReDto.MemSurplusMoney =
                    _MemberAccountRepository.Get(p => p.CompID == _WorkContext.CompID && memIds.Contains(p.MemID)).Sum(
                        p => p.Money + p.PetrolMoney + p.DieselOilMoney + p.NaturalGasMoney);

                //会员消费总金额
                var con = new List<System.Linq.Expressions.Expression<Func<OrderLog, bool>>>
                {
                    p => p.CompID== _WorkContext.CompID,
                    p => p.IsResting == 1 &&   p.RevokeState == 0,
                    p=> p.OrderType != 6 && p.OrderType != 3 && p.OrderType != 8 && p.OrderType != 13 && p.OrderType != 15,
                    p => p.CreateTime >= btime,
                    p => p.CreateTime <= etime,
                    p=> memIds.Contains(p.MemID)
                };
                // Each order adds DiscountMoney less its activity, single, coupon and zero
                // amounts. For example 100 - (5 + 0 + 10 + 0.5) = 84.5. Only orders with IsResting
                // 1, RevokeState 0 and an OrderType outside the five listed values count.
                memReDto.MemConsumeMoney = _OrderLogRepository.Get(con).Sum(m => m.DiscountMoney- (m.ActivityAmount+m.SingleAmount+m.CouponAmount+m.ZeroAmount));
                //会员充值总金额
                var cons = new List<System.Linq.Expressions.Expression<Func<TopUpOrder, bool>>>
                {
                    p => p.CompID== _WorkContext.CompID,
                    p => p.RevokeState == 0,
                    p => p.CreateTime >= btime,
                    p => p.CreateTime <= etime,
                    p=> memIds.Contains(p.MemID)
                };
                // Adds RealMoney of every non-revoked top-up made by the selected members inside
                // the window.
                memReDto.MemTopUpTotalMoney = _TopUpOrderRepository.Get(cons).Sum(m => m.RealMoney);
            }
            catch (Exception ex)
            {
                // The company code and the serialized input are logged with the exception. The
                // caller receives the partly filled DTO and no error signal.
                LoggerHelper.Error("会员分析头部统计异常" + _WorkContext.CompCode + " \n" + JsonConvert.SerializeObject(dto) + "\n", ex);
            }

            return memReDto;
        }

        /// <summary>
        /// 会员分析-图表
        /// </summary>
        public ToResultJson GetPCMemAnalysisChartData(AnalysisInputDto dto)
        {
            // Clearing the list makes the single ShopId branch below apply to non-admin users.
            // Unlike the head statistics, this method has no try/catch, so query exceptions reach
            // the caller.
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
                dto.dataLimitShopIdList = string.Empty;
            }
            var btime = dto.StartTime.ToLongValue();
            var etime = dto.EndTime.ToLongValue();
            var xdata = new List<string>();
            var ydata = new List<decimal>();
            var xdata2 = new List<string>();
            var ydata2 = new List<decimal>();
            // Every card row is left-joined to its consumption total for the window, and IFNULL
            // turns a missing total into 0, so cards with no orders can still appear in the top
            // ten. Deleted cards are not filtered out; their name gets the (已删除) suffix instead.
            var sql = new StringBuilder();
            sql.Append(
                " select IFNULL(ol.Money,0) Money,case mc.IsDelete when 1 then CONCAT(mc.CardName,'(已删除)') else mc.CardName end as CardName from tbl_member_card mc ");
            sql.Append(
                " left join (select Sum(DiscountMoney-(ActivityAmount+CouponAmount+ZeroAmount+SingleAmount)) Money,MemID from tbl_order_log where IsResting=1 and RevokeState=0 and OrderType NOT IN ( 6, 3, 8, 13, 15 ) ");
            sql.AppendFormat(" and CreateTime >= {0} and CreateTime <= {1} and CompID={2} Group By MemID ) ", btime,
                etime, _WorkContext.CompID);
            sql.Append(" ol ON ol.MemID = mc.Id  ");
            sql.AppendFormat(" where mc.CardID!='0000' and mc.CompID={0} ", _WorkContext.CompID);
            // Each id is escaped and the ids are joined with ',' inside the quotes. "s1,s2"
            // becomes in ('s1','s2').
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                sql.AppendFormat(" and mc.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrWhiteSpace(dto.ShopId))
            {
                sql.AppendFormat(" and mc.ShopID='{0}' ", EscapeSql(dto.ShopId));
            }
            // Grouping by mc.Id keeps one row per card. The sort uses the joined ol.Money rather
            // than the IFNULL alias, and MySQL places NULL sums last in descending order, so cards
            // without orders only fill the remaining places.
            sql.Append(" Group By mc.Id Order by ol.Money desc LIMIT 10 ");
            //消费金额排名前十会员
            var memconsume = _GarvetraDapperHelper.Instance.Get<MemConsumeMoneyDto>(sql.ToString());
            // When no rows come back, both lists stay empty rather than null, so the chart payload
            // always has four arrays.
            if (memconsume != null && memconsume.Any())
            {
                // The lists are index-aligned: xdata[i] is the card name for the amount in
                // ydata[i], already in descending order.
                xdata = memconsume.Select(p => p.CardName).ToList();
                ydata = memconsume.Select(p => p.Money).ToList();
            }
            // This second query has the same shape over tbl_topup_log summing RealMoney. It reuses
            // MemConsumeMoneyDto because only Money and CardName are read.
            var sql2 = new StringBuilder();
            sql2.Append(
                " select IFNULL(tl.Money,0) Money,case mc.IsDelete when 1 then CONCAT(mc.CardName,'(已删除)') else mc.CardName end as CardName from tbl_member_card mc  ");
            sql2.Append(
                " left join (select Sum(RealMoney) Money,MemID from tbl_topup_log where RevokeState=0 ");
            sql2.AppendFormat(" and CreateTime>={0} and CreateTime<={1} and CompID={2} GROUP BY MemID ) tl on tl.MemID=mc.Id ", btime, etime, _WorkContext.CompID);
            sql2.AppendFormat(" where mc.CardID!='0000' and mc.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                sql2.AppendFormat(" and mc.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrWhiteSpace(dto.ShopId))
            {
                sql2.AppendFormat(" and mc.ShopID='{0}' ", EscapeSql(dto.ShopId));
            }
            sql2.Append(" Group By mc.Id Order by tl.Money desc LIMIT 10 ");
            //充值金额排名前十会员
            var memtopup = _GarvetraDapperHelper.Instance.Get<MemConsumeMoneyDto>(sql2.ToString());
            if (memtopup != null && memtopup.Any())
            {
                xdata2 = memtopup.Select(p => p.CardName).ToList();
                ydata2 = memtopup.Select(p => p.Money).ToList();
            }
            // The anonymous object carries two ranked series: xdata/ydata for consumption and
            // xdata2/ydata2 for top-ups.
            var reEntity = new
            {
                xdata,
                ydata,
                xdata2,
                ydata2
            };
            return new ToResultJson(1, "000000", "", reEntity);
        }

        /// <summary>
        /// 会员分析-列表
        /// </summary>
        public List<MemAnalysisTableDataDto> GetPCMemAnalysisTableData(AnalysisInputDto dto, int page, int rows, string field, string order, out int total)
        {
            // total starts at 0 and is then overwritten by GetPaged.
            total = 0;
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
                dto.dataLimitShopIdList = string.Empty;
            }
            var btime = dto.StartTime.ToLongValue();
            var etime = dto.EndTime.ToLongValue();
            var sql = new StringBuilder();
            // The INNER JOIN on the account table drops cards without an account row. The
            // consumption and top-up columns have no IFNULL, so they come back NULL for members
            // with no activity in the window. MemDelStatus passes IsDelete through instead of
            // marking the name as the export does.
            sql.Append(
                " select mc.Id,mc.CardID,mc.CardName,mc.Mobile,ml.LevelName,ma.Money,ma.PetrolMoney,ma.DieselOilMoney,ma.NaturalGasMoney,ol.ConsumeMoney,tl.TopUpMoney,s.ShopName,mc.IsDelete as MemDelStatus ");
            sql.Append(
                " from tbl_member_card mc INNER JOIN tbl_member_account ma on mc.CompID=ma.CompID and mc.Id=ma.MemID ");
            sql.Append(" LEFT JOIN tbl_member_level ml on mc.CompID=ml.CompID and mc.LevelID=ml.Id  ");
            sql.Append(" LEFT JOIN tbl_shop s on mc.CompID=s.CompID and mc.ShopID=s.Id  ");
            //消费总额
            sql.Append(
                " LEFT JOIN (select MemID,SUM(DiscountMoney-(ActivityAmount+CouponAmount+ZeroAmount+SingleAmount)) ConsumeMoney from tbl_order_log where OrderType not in(6,3,8,13,15) and IsResting=1 and RevokeState=0  ");
            sql.AppendFormat(" and CreateTime>={0} and CreateTime<={1} and CompID={2} GROUP BY MemID ) ol ON mc.Id=ol.MemID ", btime, etime, _WorkContext.CompID);
            //充值总额 
            sql.Append(" LEFT JOIN (select MemID,SUM(RealMoney) TopUpMoney from tbl_topup_log where RevokeState=0 ");
            sql.AppendFormat(" and CreateTime>={0} and CreateTime<={1} and CompID={2} GROUP BY MemID ) tl ON mc.Id=tl.MemID ", btime, etime, _WorkContext.CompID);
            // Deleted cards stay in the result here. Only the shop filter below narrows it
            // further.
            sql.AppendFormat(" where mc.CompID={0} and mc.CardID!='0000' ", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                sql.AppendFormat(" and mc.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrWhiteSpace(dto.ShopId))
            {
                sql.AppendFormat(" and mc.ShopID='{0}' ", EscapeSql(dto.ShopId));
            }
            // The sort column is checked against the derived table tbl, so it must match one of
            // the selected column names; otherwise MySQL rejects the query. Id breaks ties so
            // pages do not overlap. For page 3 with rows 20 the clause is LIMIT 40, 20, and pages
            // 0 and 1 both start at offset 0.
            var where2 = string.Format(@" ORDER BY {0} {1},Id  LIMIT {2}, {3}  ",
                SafeSortField(field),
                SafeSortOrder(order),
                page == 0 ? 0 : (page - 1) * rows,
                rows);
            // SQL_CALC_FOUND_ROWS on the outer select makes the following FOUND_ROWS() return the
            // row count without the LIMIT, which is what fills total.
            var sql1 =
                string.Format(
                    @" select SQL_CALC_FOUND_ROWS * from ({0}) tbl {1} ;  SELECT FOUND_ROWS() as total; ", sql.ToString(), where2);
            var reEntity = _GarvetraDapperHelper.Instance.GetPaged<MemAnalysisTableDataDto>(sql1, out total);
            // An empty result becomes a new empty list, so callers never receive null from this
            // method.
            if (reEntity == null || !reEntity.Any())
            {
                return new List<MemAnalysisTableDataDto>();
            }

            return reEntity;
        }
        /// <summary>
        /// 导出会员分析
        /// </summary>
        public ToResultJson ExportPCMemAnalysisTableData_Plan(AnalysisInputDto dto, string field, string order)
        {
            // Builds the same member query as GetPCMemAnalysisTableData without LIMIT. Here
            // deleted cards carry the (已删除) suffix in CardName instead of a MemDelStatus column.
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
                dto.dataLimitShopIdList = string.Empty;
            }
            var btime = dto.StartTime.ToLongValue();
            var etime = dto.EndTime.ToLongValue();
            var sql = new StringBuilder();
            sql.Append(" select mc.Id,mc.CardID,case mc.IsDelete when 1 then CONCAT(mc.CardName,'(已删除)') else mc.CardName end as CardName,mc.Mobile,ml.LevelName,ma.Money,ma.PetrolMoney,ma.DieselOilMoney,ma.NaturalGasMoney,ol.ConsumeMoney,tl.TopUpMoney,s.ShopName  ");
            sql.Append(" from tbl_member_card mc INNER JOIN tbl_member_account ma on mc.CompID=ma.CompID and mc.Id=ma.MemID ");
            sql.Append(" LEFT JOIN tbl_member_level ml on mc.CompID=ml.CompID and mc.LevelID=ml.Id  ");
            sql.Append(" LEFT JOIN tbl_shop s on mc.CompID=s.CompID and mc.ShopID=s.Id  ");
            //消费总额
            sql.Append(" LEFT JOIN (select MemID,SUM(DiscountMoney-(ActivityAmount+CouponAmount+ZeroAmount+SingleAmount)) ConsumeMoney from tbl_order_log where OrderType not in(6,3,8,13,15) and IsResting=1 and RevokeState=0  ");
            sql.AppendFormat(" and CreateTime>={0} and CreateTime<={1} and CompID={2} GROUP BY MemID ) ol ON mc.Id=ol.MemID ", btime, etime, _WorkContext.CompID);
            //充值总额 
            sql.Append(" LEFT JOIN (select MemID,SUM(RealMoney) TopUpMoney from tbl_topup_log where RevokeState=0 ");
            sql.AppendFormat(" and CreateTime>={0} and CreateTime<={1} and CompID={2} GROUP BY MemID ) tl ON mc.Id=tl.MemID ", btime, etime, _WorkContext.CompID);
            sql.AppendFormat(" where mc.CompID={0} and mc.CardID!='0000' ", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                sql.AppendFormat(" and mc.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrWhiteSpace(dto.ShopId))
            {
                sql.AppendFormat(" and mc.ShopID='{0}' ", EscapeSql(dto.ShopId));
            }
            // Sorting uses the same validated field and direction as the paged list, so the export
            // matches its order but not its paging.
            var where2 = string.Format(@" ORDER BY {0} {1},Id  "
                , SafeSortField(field),
                SafeSortOrder(order)
                );
            var sql1 = string.Format(@" select * from ({0}) tbl {1} ", sql.ToString(), where2);
            // The remark records the requested dates in 年月日 form and is stored in ChildCloumns
            // next to the SQL.
            var operateRemark = "时间范围：" + dto.StartTime.ToString("yyyy年MM月dd日") + " - " + dto.EndTime.ToString("yyyy年MM月dd日");
            // The query is not run here. The full SQL text goes into MainCloumns of a pending task
            // whose name is the Type7 description followed by 导出.
            var exportEntity = new DoTaskLog()
            {
                MainCloumns = sql1.ToString(),
                ChildCloumns = operateRemark,
                TaskType = 1,
                TaskState = (int)DoTaskLogState.Pending,
                TaskName = TaskReportTypeEnum.Type7.ConvertToDesc() + "导出",
                ReportType = (int)TaskReportTypeEnum.Type7
            };
            // Returns whatever DoTaskLogService.Add reports; a new service instance is created
            // over the same work context.
            return new DoTaskLogService(_WorkContext).Add(exportEntity);
        }
        /// <summary>
        /// 会员性别分析图表
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public MemSexDataAnalysisShowDto GetMemSexAnalysisData(AnalysisInputDto dto)
        {
            // Clearing the list makes the single ShopId clause apply. Both shop clauses filter on
            // the order's ShopID, not the card's.
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
                dto.dataLimitShopIdList = string.Empty;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                where += string.Format(" and l.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and l.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }
            //计算订单相差天数
            var day = dto.EndTime.Subtract(dto.StartTime).Days;
            if (day == 0)
            {
                day = 1;
            }
            // Each result row is one member order with its amount, profit and the card's Sex.
            // OrderType 3 is not excluded by the SQL, because the totals below handle it
            // separately.
            var sql = string.Format("select l.DiscountMoney,l.Profit,m.Sex,l.RevokeState,l.OrderType from tbl_member_card m LEFT JOIN tbl_order_log l on m.CompID=l.CompID and m.Id=l.MemID WHERE m.Id!='{0}' and l.IsResting=1 and l.RevokeState=0 and l.`Status` not in(0,5,7) and l.OrderType not in(6,8,13,15) and l.CompID={0} and l.CreateTime>={1} and l.CreateTime<={2} {3}"
                , _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue(), where);
            var res = _GarvetraDapperHelper.Instance.Get<MemSexDataAnalysisDto>(sql);
            // The method returns null, not an empty DTO, when the query yields no rows, so callers
            // must handle null.
            MemSexDataAnalysisShowDto reEntity = null;
            if (res != null && res.Count > 0)
            {
                reEntity = new MemSexDataAnalysisShowDto();
                //男性总金额
                reEntity.MaleConsumeTotalAmount = res.Where(p => p.Sex == 1 && p.OrderType != 3).Sum(p => p.DiscountMoney)
                                                  - res.Where(p => p.Sex == 1 && p.OrderType == 3).Sum(p => p.DiscountMoney);  //积分换购不计入
                //男性总订单数
                reEntity.MaleConsumeCount = res.Where(p => p.Sex == 1 && p.RevokeState == 0 && p.OrderType != 3).Count(); //积分换购不计入
                //男性客单价
                reEntity.MaleConsumeAvgAmount = reEntity.MaleConsumeTotalAmount / day;
                //男性客均利润
                reEntity.MaleProfitAvgAmount = (res.Where(p => p.Sex == 1 && p.OrderType != 3).Sum(p => p.Profit) - res.Where(p=>p.Sex==1 && p.OrderType==3).Sum(p => p.Profit)) / day;

                //女性总金额
                reEntity.FemaleConsumeTotalAmount = res.Where(p => p.Sex == 0 && p.OrderType != 3).Sum(p => p.DiscountMoney)
                                                    - res.Where(p => p.Sex == 0 && p.OrderType == 3).Sum(p => p.DiscountMoney);
                //女性总订单数
                reEntity.FemaleConsumeCount = res.Where(p => p.Sex == 0 && p.RevokeState == 0 && p.OrderType != 3).Count();
                //女性客单价
                reEntity.FemaleConsumeAvgAmount = reEntity.FemaleConsumeTotalAmount / day;
                //女性客均利润
                reEntity.FemaleProfitAvgAmount = (res.Where(p => p.Sex == 0 && p.OrderType != 3).Sum(p => p.Profit) - res.Where(p => p.Sex == 0 && p.OrderType == 3).Sum(p => p.Profit)) / day;
            }
            return reEntity;
        }
        /// <summary>
        /// 热销商品分析
        /// </summary>
        public MemHotSaleDataAnalysisShowDto GetHotSaleAnalysisData(AnalysisInputDto dto)
        {
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
                dto.dataLimitShopIdList = string.Empty;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                where += string.Format(" and l.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and l.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }
            //销售商品
            var sql = string.Format("SELECT CASE WHEN d.GoodsCode LIKE 'lscpt%' THEN '无码商品' WHEN d.GoodsCode LIKE 'lsccz%' THEN '无码称重' ELSE d.GoodsName END as GoodsName, SUM(d.Number) as SalesNum,SUM(d.TotalMoney) ConsumeAmount,m.Sex from tbl_order_detail d LEFT JOIN tbl_order_log l on d.OrderID=l.id and d.OrderCode=l.BillCode and d.CompID=l.CompID LEFT JOIN tbl_member_card m on l.MemID=m.Id and l.CompID=m.CompID WHERE l.IsResting=1 and l.RevokeState=0 and l.`Status` not in(0,5,7) and l.OrderType not in(3,6,8,10,13,15) and l.CompID={0} and l.OrderType not in(3,6,8,10,13,15) and l.CreateTime>={1} and l.CreateTime<={2} {3} GROUP BY d.GoodsCode,m.Sex"
                , _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue(), where);
            // The SQL groups detail lines by GoodsCode and Sex, so a product appears once per sex.
            // Codes starting with lscpt or lsccz are shown under the fixed labels 无码商品 and 无码称重,
            // but each such code still forms its own row. Quantities and amounts are the raw
            // Number and TotalMoney, not refund-adjusted.
            var res = _GarvetraDapperHelper.Instance.Get<MemHotSaleDataAnalysisDto>(sql);
    
            // The result is null when the query returns nothing. A sex with no rows leaves its
            // list null.
            MemHotSaleDataAnalysisShowDto reEntity = null;
            if (res != null && res.Count > 0)
            {
                reEntity = new MemHotSaleDataAnalysisShowDto();
                // Only rows with Sex 0 or 1 are used. Each side keeps its ten largest SalesNum
                // values after the grouping done in SQL.
                if (res.Any(p => p.Sex == 0))
                {
                    //女性商品
                    reEntity.FemaleDataAnalysis = res.Where(p => p.Sex == 0).OrderByDescending(p => p.SalesNum).Take(10).ToList();
                }
                if (res.Any(p => p.Sex == 1))
                {
                    //男性商品
                    reEntity.MaleDataAnalysis = res.Where(p => p.Sex == 1).OrderByDescending(p => p.SalesNum).Take(10).ToList();
                }
            }
            return reEntity;
        }
        /// <summary>
        /// 商品数据分析(头部统计)
        /// </summary>
        public GoodsAnalysisTotalShowDto GoodsDataAnalysisTotal(GoodsAnalysisInputDto inputDto)
        {
            // Unlike the member charts, shop clauses here use alias b, the order log joined below.
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                inputDto.ShopId = _WorkContext.ShopID;
                inputDto.dataLimitShopIdList = string.Empty;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                var shopIdList = inputDto.dataLimitShopIdList.Split(new char[] { ',' });
                where += string.Format(" and b.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(inputDto.ShopId))
            {
                where += " and b.ShopID = '" + EscapeSql(inputDto.ShopId) + "'";
            }
            // Matches the chosen class and its direct children only, one level deep. If class A
            // has children B and C the clause is FIND_IN_SET(c.GoodsClass,'A,B,C')>0. When no
            // class row is found, no class filter is added and every class counts.
            if (!string.IsNullOrEmpty(inputDto.GoodsClassId))
            {
                var gcList = _GoodsClassRepository.Get(p => (p.Id == inputDto.GoodsClassId || p.ParentID == inputDto.GoodsClassId) && p.CompID == _WorkContext.CompID);
                if (gcList != null && gcList.Count > 0)
                {
                    var gc_ids = gcList.Select(p => p.Id).ToList();
                    var ids = string.Join(",", gc_ids);
                    where += string.Format(" and FIND_IN_SET(c.GoodsClass,'{0}')>0", ids);
                }
            }
            // Matches an exact goods code or a name containing the text. EscapeSql leaves % and _
            // untouched, so inside LIKE they still act as wildcards.
            if (!string.IsNullOrWhiteSpace(inputDto.Searchstr))  //不为空字符串做 为数字 和 文字 的搜索
            {
                where += string.Format(" AND (c.GoodsCode='{0}' OR c.GoodsName like '%{0}%') ",
                    EscapeSql(inputDto.Searchstr));
            }
            // Amounts are scaled to the refundable quantity: 90 for 3 units with 2 still
            // refundable gives (90 / 3) * 2 = 60, and lines with nothing refundable are dropped.
            // Rows come out once per product per order, which the summaries below regroup.
            var sql = string.Format("SELECT GoodsID,GoodsType, OrderID, SUM(TotalMoney ) AS TotalMoney, SUM( Profit ) AS Profit"
                + " FROM(SELECT a.GoodsID,a.GoodsType,a.OrderID,(CASE WHEN a.RefundableQty=a.Number THEN a.TotalMoney ELSE (a.TotalMoney/a.Number)*a.RefundableQty END ) as TotalMoney"
                + ",(CASE WHEN a.RefundableQty=a.Number THEN a.Profit ELSE (a.Profit/a.Number)*a.RefundableQty END ) as Profit"
                + " FROM tbl_order_detail a INNER JOIN tbl_order_log b ON a.OrderID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_goods c ON a.GoodsID = c.Id "
                + " AND a.CompID = c.CompID WHERE b.IsResting = 1 AND b.RevokeState = 0 AND a.RefundableQty > 0 AND b.`Status` NOT IN ( 0, 5, 7 ) and a.GoodsType!=6 "
                + " AND b.OrderType NOT IN ( 6, 8) AND b.CompID = {0} AND b.CreateTime >= {1} AND b.CreateTime <= {2} {3} )t GROUP BY GoodsID, OrderID", _WorkContext.CompID, inputDto.StartTime.ToLongValue(), inputDto.EndTime.ToLongValue(), where);
            var res = _GarvetraDapperHelper.Instance.Get<GoodsOrderAnalysisDto>(sql);
            var reEntity = new GoodsAnalysisTotalShowDto();
            // With no rows the DTO is returned with default totals rather than null, unlike the
            // sex and hot-sale methods.
            if (res == null || !res.Any())
            {
                return reEntity;
            }
            //订单总数
            reEntity.SalesCount = res.GroupBy(p=>p.OrderID).Count();
            //销售额
            reEntity.SalesAmount = res.Sum(p => p.TotalMoney);
            //利润
            reEntity.Profit = res.Sum(p => p.Profit);
            //最高销售商品
            var maxgoods = res.GroupBy(q => new { q.GoodsID, q.GoodsType })
                .Select(q => new
                {
                    GoodsID = q.Key.GoodsID,
                    GoodsType = q.Key.GoodsType,
                    TotalMoney = q.Sum(i => i.TotalMoney),
                    Profit = q.Sum(i => i.Profit),
                }).OrderByDescending(p => p.TotalMoney).FirstOrDefault();
            // GoodsName stays unset when the best product has no GoodsID or its lookup finds no
            // record.
            if (maxgoods != null && !string.IsNullOrWhiteSpace(maxgoods.GoodsID))
            {
                // SetMeal lines keep the combo's id in GoodsID, so their name is read from the
                // combo repository rather than the goods repository.
                if (maxgoods.GoodsType == (int)GoodsTypeEnum.SetMeal)
                {
                    var goods = _ComboGoodsRepository.Single(p => p.Id == maxgoods.GoodsID);
                    if (goods != null)
                    {
                        reEntity.GoodsName = goods.ComboName;
                    }
                }
                else
                {
                    var goods = _GoodsInfoRepository.Single(p => p.Id == maxgoods.GoodsID);
                    if (goods != null)
                    {
                        reEntity.GoodsName = goods.GoodsName;
                    }
                }
              
            }
            return reEntity;
        }

        /// <summary>
        /// 商品数据分析--分页获取
        /// </summary>
        public List<GoodsSaleData> GoodsDataAnalysisListPage(int page, int rows, GoodsAnalysisInputDto inputDto, out int total)
        {
            // total starts at 0 and is then overwritten by GetPaged.
            total = 0;
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                inputDto.ShopId = _WorkContext.ShopID;
                inputDto.dataLimitShopIdList = string.Empty;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                var shopIdList = inputDto.dataLimitShopIdList.Split(new char[] { ',' });
                where += string.Format(" and b.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(inputDto.ShopId))
            {
                where = where + " and b.ShopID = '" + EscapeSql(inputDto.ShopId) + "'";
            }
            // The class filter follows the same one-level rule as GoodsDataAnalysisTotal: the
            // class itself plus its direct children.
            if (!string.IsNullOrEmpty(inputDto.GoodsClassId))
            {
                var gcList = _GoodsClassRepository.Get(p => (p.Id == inputDto.GoodsClassId || p.ParentID == inputDto.GoodsClassId) && p.CompID == _WorkContext.CompID);
                if (gcList != null && gcList.Count > 0)
                {
                    var gc_ids = gcList.Select(p => p.Id).ToList();
                    var ids = string.Join(",", gc_ids);
                    where += string.Format(" and FIND_IN_SET(c.GoodsClass,'{0}')>0", ids);
                }
            }
            //不为空字符串做 为数字 和 文字 的搜索
            if (!string.IsNullOrWhiteSpace(inputDto.Searchstr))  
            {
                where += string.Format(" AND (c.GoodsCode='{0}' OR c.GoodsName like '%{0}%') ",
                    EscapeSql(inputDto.Searchstr));
            }
            //计算订单相差天数  无码卡分页无法查询到具体数据 只有取订单数据和会员时需要具体数据，订单数据查去详情，会员数据需要修改sql
            var intervalDay = inputDto.EndTime.Subtract(inputDto.StartTime).Days+1;
            //散客
            var sanke = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID == "0000");
            // If no non-deleted card with CardID "0000" exists, the CompID text is used as the id
            // that the SQL's SanKe/HY CASE compares MemID against.
            var sankeID = _WorkContext.CompID.ToString();
            if (sanke != null) { sankeID = sanke.Id; }
            // The SQL works in three levels. The inner level scales each detail line to its
            // refundable quantity and takes ProDelStatus from the combo table for GoodsType 5,
            // otherwise from the goods table. The middle level collapses to one row per product
            // and order, flagging it SanKe or HY by MemID. The outer level sums per product. A
            // product in 3 orders, one of them on the "0000" card, gets SankeCount 1 and MemCount
            // 2.
            var sql = string.Format("SELECT SQL_CALC_FOUND_ROWS GoodsCode,GoodsID,GoodsType,SUM( SanKe ) AS SankeCount,SUM( HY ) AS MemCount,SUM( Number ) AS Number,SUM( TotalMoney ) AS TotalMoney,SUM( Profit ) AS Profit,ProDelStatus "
                + " FROM (SELECT MAX( GoodsCode ) AS GoodsCode,GoodsID,GoodsType,OrderID,MemID,(CASE MemID WHEN '{6}' THEN 1 ELSE 0 END) as SanKe,(CASE MemID WHEN '{6}' THEN 0 ELSE 1 END) as HY,SUM( TotalMoney ) AS TotalMoney,SUM( Profit ) AS Profit ,SUM( RefundableQty ) AS Number ,ProDelStatus "
                + " FROM (SELECT a.GoodsCode,a.OrderID,a.GoodsID,a.GoodsType,(CASE WHEN a.RefundableQty=a.Number THEN a.TotalMoney ELSE (a.TotalMoney/a.Number)*a.RefundableQty END ) as TotalMoney,(CASE WHEN a.RefundableQty=a.Number THEN a.Profit ELSE (a.Profit/a.Number)*a.RefundableQty END ) as Profit,b.MemID,a.RefundableQty,(CASE a.GoodsType WHEN 5 THEN g.IsDelete ELSE c.IsDelete END) as ProDelStatus "
                + " FROM tbl_order_detail a INNER JOIN tbl_order_log b ON a.OrderID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_goods c ON a.GoodsID = c.Id AND a.CompID = c.CompID LEFT JOIN tbl_combo g ON a.GoodsID = g.Id AND a.CompID = g.CompID WHERE b.IsResting = 1 AND b.RevokeState = 0 AND a.RefundableQty > 0 AND b.`Status` NOT IN ( 0, 5, 7 ) AND b.OrderType NOT IN ( 6, 8) and a.GoodsType!=6 AND b.CompID = {0} "
                + " AND b.CreateTime >= {1} AND b.CreateTime <= {2} {3} ) t GROUP BY GoodsID, OrderID,MemID) o GROUP BY GoodsID ORDER BY SUM(TotalMoney) DESC LIMIT {4}, {5}  ; SELECT FOUND_ROWS() as total;"
                , _WorkContext.CompID, inputDto.StartTime.ToLongValue(), inputDto.EndTime.ToLongValue(), where, (page == 0 ? 0 : (page - 1) * rows), rows, sankeID);
            // The full SQL, including the offset, is written to the info log on every call.
            LoggerHelper.Info($"分页获取商品分析数据:SQL\n{sql}");
            var res = _GarvetraDapperHelper.Instance.GetPaged<GoodsSaleData>(sql, out total);
            if (res == null || !res.Any())
            {
                return new List<GoodsSaleData>();
            }
            // Each row triggers one repository lookup, so a page of N rows costs N extra queries.
            // Both lookups also match CompID.
            foreach (var itm in res)
            {
                if (itm.GoodsType == (int)GoodsTypeEnum.SetMeal)
                {
                    var goods = _ComboGoodsRepository.Single(p => p.Id == itm.GoodsID&&p.CompID==_WorkContext.CompID);
                    if (goods != null)
                    {
                        // The combo name gets the (套餐) suffix so combos can be told apart from
                        // ordinary goods in the list.
                        itm.GoodsName = goods.ComboName + "(套餐)"; 
                    }
                }
                else
                {
                    var goods = _GoodsInfoRepository.Single(p => p.Id == itm.GoodsID && p.CompID == _WorkContext.CompID);
                    if (goods != null)
                    {
                        itm.GoodsName = goods.GoodsName; 
                    }
                    else
                    {
                        // When no goods record exists, the code marker decides the label. A code
                        // containing neither marker leaves GoodsName at whatever the query mapped.
                        if (itm.GoodsCode.Contains("lsccz"))
                        {
                            itm.GoodsName = "无码称重";
                        }
                        else if(itm.GoodsCode.Contains("lscpt"))
                        {
                            itm.GoodsName = "无码商品";
                        }
                    }
                }
                //日均计算
                itm.ProfitDayAvg = itm.Profit / intervalDay;
            }
            return res;
        }
        /// <summary>
        /// 客户消费分析
        /// </summary>
        public CustomerConsumeShowDto GetCustomerConsumeAnalysisData(AnalysisInputDto dto)
        {
            // Only ShopId is used here; dataLimitShopIdList is neither cleared nor applied.
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and l.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }
            //计算订单相差天数
            var day = dto.EndTime.Subtract(dto.StartTime).Days;
            if (day == 0)
            {
                day = 1;
            }
            // One row per qualifying order with its DiscountMoney, Profit and MemID; the split
            // between member and "0000"-card orders happens in memory below.
            var sql = string.Format("SELECT l.DiscountMoney,l.Profit,l.MemID FROM tbl_order_log l WHERE l.IsResting=1 and l.RevokeState=0 and l.`Status` not in(0,5,7) AND OrderType not in(3,6,8,13,15)  and l.CompID ={0} AND l.CreateTime >={1} AND l.CreateTime <={2} {3}"
                , _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue(), where);
            var res = _GarvetraDapperHelper.Instance.Get<CustomerConsumeDataAnalysisDto>(sql);
            CustomerConsumeShowDto reEntity = null;
            // If no such card is found, sanke?.Id is null, so every order with a non-null MemID
            // counts as a member order.
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            if (res != null && res.Count > 0)
            {
                reEntity = new CustomerConsumeShowDto();
                //会员总消费额
                reEntity.MemConsumeTotalAmount = (res.Where(p => p.MemID != sanke?.Id).Sum(p => p.DiscountMoney).ToString("f2")).ToDecimal();
                //会员消费总数
                reEntity.MemConsumeCount = res.Where(p => p.MemID != sanke?.Id).Count();
                //会员客单价
                reEntity.MemConsumeAvgAmount = (reEntity.MemConsumeTotalAmount / day).ToString("f2").ToDecimal();
                //会员客均利润
                reEntity.MemProfitAvgAmount = (res.Where(p => p.MemID != sanke?.Id).Sum(p => p.Profit) / day).ToString("f2").ToDecimal();
                //散客总消费额
                reEntity.ConsumeTotalAmount = (res.Where(p => p.MemID == sanke?.Id).Sum(p => p.DiscountMoney).ToString("f2")).ToDecimal();
                //散客消费总数
                reEntity.ConsumeCount = res.Where(p => p.MemID == sanke?.Id).Count();
                //散客客单价
                reEntity.ConsumeAvgAmount = (reEntity.ConsumeTotalAmount / day).ToString("f2").ToDecimal();
                //散客客均利润
                reEntity.PofitAvgAmount = (res.Where(p => p.MemID == sanke?.Id).Sum(p => p.Profit) / day).ToString("f2").ToDecimal();
            }
            return reEntity;
        }

        /// <summary>
        /// 获取商品消费分析
        /// </summary>
        public GoodsHotSaleDataAnalysisShowDto GetGoodsConsumeAnalysisData(AnalysisInputDto dto)
        {
            // Only ShopId is used here; dataLimitShopIdList is neither cleared nor applied.
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            var memPer = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            var where = string.Empty;
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and l.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }
            // Both lists start empty, so the DTO never carries null lists, unlike
            // GetHotSaleAnalysisData.
            var reEntity = new GoodsHotSaleDataAnalysisShowDto();
            reEntity.MemDataAnalysis=new List<GoodsHotSaleDataAnalysisDto>();
            reEntity.SankeDataAnalysis = new List<GoodsHotSaleDataAnalysisDto>();
            //会员商品消费-表格--订单详情商品拆单可合并统计
            var sql = string.Format("SELECT GoodsName, SUM(d.RefundableQty) as SalesNum,SUM(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney ELSE (d.TotalMoney/d.Number)*d.RefundableQty END) ConsumeAmount,l.MemID from tbl_order_detail d LEFT JOIN tbl_order_log l on d.OrderID=l.id and d.OrderCode=l.BillCode and d.CompID=l.CompID  WHERE l.IsResting=1 and l.RevokeState=0 and l.`Status` not in(0,5,7) AND OrderType not in(3,6,8,13,15) and l.CompID={0} and l.CreateTime>={1} and l.CreateTime<={2} {3} and l.MemID!='{4}' GROUP BY d.GoodsID "
                    , _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue(), where, memPer?.Id);
            var res = _GarvetraDapperHelper.Instance.Get<GoodsHotSaleDataAnalysisDto>(sql);
            if (res != null && res.Any())
            {
                //热销商品-会员
                reEntity.MemDataAnalysis = res.OrderByDescending(p => p.SalesNum).Take(10).ToList();
            }

            //散客商品消费-表格--订单详情商品拆单可合并统计
            var sql2 = string.Format("SELECT GoodsName, SUM(d.RefundableQty) as SalesNum,SUM(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney ELSE (d.TotalMoney/d.Number)*d.RefundableQty END) ConsumeAmount,l.MemID from tbl_order_detail d LEFT JOIN tbl_order_log l on d.OrderID=l.id and d.OrderCode=l.BillCode and d.CompID=l.CompID  WHERE l.IsResting=1 and l.RevokeState=0 and l.`Status` not in(0,5,7) AND OrderType not in(3,6,8,13,15) and l.CompID={0} and l.CreateTime>={1} and l.CreateTime<={2} {3} and l.MemID='{4}' GROUP BY d.GoodsID "
                   , _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue(), where, memPer?.Id);
            var res1 = _GarvetraDapperHelper.Instance.Get<GoodsHotSaleDataAnalysisDto>(sql2);
            if (res1 != null && res1.Any())
            {
                //热销商品-散客
                reEntity.SankeDataAnalysis = res1.OrderByDescending(p => p.SalesNum).Take(10).ToList();
            }
            return reEntity;
        }
        /// <summary>
        /// 商品类型分析柱状图
        /// </summary>
        /// <returns></returns>
        public List<GoodsTypeAnalysDataChartDto> GetConsumeAnalysisData(GoodsAnalysisInputDto dto)
        {
            // Clearing the list makes the single ShopId clause apply. Shop clauses use alias o,
            // the detail and order join inside the SQL.
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
                dto.dataLimitShopIdList = string.Empty;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                where += string.Format(" and o.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and o.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }

            var wherecla = string.Empty;
            var groupSql = string.Empty;
            // "0" stands for the top level and is used both in the grouping choice and in the
            // class list below.
            if (string.IsNullOrEmpty(dto.GoodsClassId))
            {
                dto.GoodsClassId = "0";
            }
            //前台没传三级类别id只有二级类别下自带的类别一起统计
            if (dto.GoodsClassId != "0")
            {
                // With a class chosen, detail rows whose derived parent is that class are grouped
                // by their own class. Each bar is then one child class.
                groupSql = " f.GoodsClass";
                wherecla = string.Format("where f.ParentID='{0}' GROUP BY f.GoodsClass", EscapeSql(dto.GoodsClassId));
            }
            else
            {
                // With no class chosen, rows are grouped by derived parent, so each bar is one
                // top-level class. Goods in class B under parent A count under A, and goods placed
                // directly in top-level class A also count under A.
                groupSql = " f.ParentID";
                wherecla = " GROUP BY f.ParentID";
            }
            // The derived ParentID is the goods' own class when that class has ParentID 0,
            // otherwise its parent. The RIGHT JOIN lists non-deleted classes whose ParentId equals
            // the chosen id, and the final filter drops classes with no sales. GoodsType 5 lines
            // are excluded, and the INNER JOIN on tbl_goods drops lines without a goods record.
            var sql = string.Format(@"SELECT g.ClassName,IFNULL(h.TotalMoney,0) as TotalMoney from (
SELECT
    {6} as ClassID,SUM(f.TotalMoney) as TotalMoney
FROM
    (
        SELECT
            t.TotalMoney, d.Id as GoodsClass ,(case d.ParentID WHEN 0 THEN c.GoodsClass ELSE d.ParentID END) as ParentID
        FROM
            (
                SELECT
                    o.CompID,o.GoodsID,o.TotalMoney
                FROM
                    (
                        SELECT
                            a.CompID,
                            a.GoodsID,
                            a.TotalMoney,
                            b.IsResting,
                            b.RevokeState,
                            b.`Status` AS OrderStatus,
                            b.ShopID,
                            b.CreateTime
                        FROM
                            tbl_order_detail a
                        INNER JOIN tbl_order_log b ON a.CompID = b.CompID
                        AND a.OrderID = b.Id AND a.GoodsType!=5 AND b.OrderType not in(3,6,8,13,15)
                    ) o
                WHERE
                    o.IsResting = 1
                AND o.RevokeState = 0
                AND o.OrderStatus NOT IN (0, 5, 7)
                AND o.CompID = {0}
                AND o.CreateTime >= {1}
                AND o.CreateTime <= {2} {3}
            ) t
INNER JOIN tbl_goods c on t.CompID = c.CompID and t.GoodsID =c.Id
LEFT  JOIN tbl_goods_class d on t.CompID=d.CompID and c.GoodsClass=d.Id
    ) f {5}) h
RIGHT JOIN (select Id,ClassName from tbl_goods_class where CompID = {0} and ParentId='{4}' and IsDelete=0) g on h.ClassID=g.Id where IFNULL(h.TotalMoney,0)>0 ;"
                , _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue()
                , where, EscapeSql(dto.GoodsClassId), wherecla, groupSql);
            // The helper's result is returned unchanged, with no empty-list substitution.
            return _GarvetraDapperHelper.Instance.Get<GoodsTypeAnalysDataChartDto>(sql);
        }

        /// <summary>
        /// 获取商品类型明细
        /// </summary>
        public List<GoodsTypeAnalysDataDto> GetConsumeAnalysisDataPage(int page, int rows, GoodsAnalysisInputDto dto, out int total)
        {
            total = 0;
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
                dto.dataLimitShopIdList = string.Empty;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                where += string.Format(" and o.ShopId in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(dto.ShopId) && dto.ShopId != "0")
            {
                where = " and o.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }
            // SortId must be numeric text, or int.Parse throws. A value above 0 sorts by amount,
            // and any other number sorts by quantity. Only one of two fixed expressions is spliced
            // into ORDER BY.
            if (!string.IsNullOrEmpty(dto.SortId))
            {
                if (int.Parse(dto.SortId) > 0)
                {
                    dto.SortId = "IFNULL(h.TotalMoney,0)";
                }
                else
                {
                    dto.SortId = "IFNULL(Number,0)";
                }
            }
            else
            {
                dto.SortId = "IFNULL(h.TotalMoney,0)";
            }
            var wherecla = string.Empty;
            var groupSql = string.Empty;
            if (string.IsNullOrEmpty(dto.GoodsClassId))
            {
                dto.GoodsClassId = "0";
            }
            //前台没传三级类别id只有二级类别下自带的类别一起统计
            if (dto.GoodsClassId != "0")
            {
                // The grouping choice matches GetConsumeAnalysisData: a given class groups by
                // child class, and "0" groups by top-level class.
                groupSql = " f.GoodsClass";
                wherecla = string.Format("where f.ParentID='{0}' GROUP BY f.GoodsClass", EscapeSql(dto.GoodsClassId));
            }
            else
            {
                groupSql = " f.ParentID";
                wherecla = " GROUP BY f.ParentID";
            }
            // Same class tree as the chart query, with quantities added. No TotalMoney > 0 filter
            // is applied, so classes without sales appear with zeros and count toward total.
            // Proportion is selected as 0 and filled in after reading.
            var sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS g.ClassName,IFNULL(h.TotalMoney,0) as TotalMoney,IFNULL(h.TotalNumber,0) as  Number,g.ParentID,g.Id as ClassID,0 as Proportion  from (
SELECT
    {9} as ClassID,SUM(f.TotalMoney) as TotalMoney,SUM(f.Number) as TotalNumber
FROM
    (
        SELECT
            t.TotalMoney, d.Id as GoodsClass ,(case d.ParentID WHEN 0 THEN c.GoodsClass ELSE d.ParentID END) as ParentID,t.Number
        FROM
            (
                SELECT
                    o.CompID,o.GoodsID,o.TotalMoney,o.Number
                FROM
                    (
                        SELECT
                        a.CompID,
                        a.GoodsID,
                        a.TotalMoney,
                        b.IsResting,
                        b.RevokeState,
                        b.`Status` AS OrderStatus,
                        b.ShopID,
                        b.CreateTime,
                        a.Number,
                        b.OrderType 
                        FROM
                            tbl_order_detail a
                        INNER JOIN tbl_order_log b ON a.CompID = b.CompID
                        AND a.OrderID = b.Id AND a.GoodsType!=5 AND b.OrderType not in(3,6,8,13,15)
                    ) o
                WHERE
                    o.IsResting = 1
                AND o.RevokeState = 0
                AND o.OrderStatus NOT IN (0, 5, 7)
                AND o.CompID = {0}
                AND o.CreateTime >= {1}
                AND o.CreateTime <= {2} {3}
                AND o.OrderType NOT IN ( 3, 6, 8, 13 ) 

            ) t
INNER JOIN tbl_goods c on t.CompID = c.CompID and t.GoodsID =c.Id
LEFT  JOIN tbl_goods_class d on t.CompID=d.CompID and c.GoodsClass=d.Id 
    ) f {8}) h
RIGHT JOIN (select Id,ClassName,ParentID from tbl_goods_class where CompID = {0} and ParentId='{4}' and IsDelete=0) g on h.ClassID=g.Id 
ORDER BY {5} desc LIMIT {6},{7}; SELECT FOUND_ROWS() as total;"
                , _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue()
                , where, EscapeSql(dto.GoodsClassId), dto.SortId, page == 0 ? 0 : (page - 1) * rows, rows, wherecla, groupSql);
            var res = _GarvetraDapperHelper.Instance.GetPaged<GoodsTypeAnalysDataDto>(sql, out total);
            if (res != null && res.Count > 0)
            {
                // Shares are taken against the total of the current page only. A page with 300 and
                // 100 gives 75 and 25. A zero total is raised to 1, so every share becomes 0
                // instead of dividing by zero.
                var alltotal = res.Sum(p => p.TotalMoney);
                if (alltotal == 0)
                {
                    alltotal = 1;
                }
                foreach (var itm in res)
                {
                    //销售占比计算
                    itm.Proportion = ((itm.TotalMoney / alltotal) * 100);
                }
            }
            return res;
        }
        /// <summary>
        /// 门店分析
        /// </summary>
        public List<GetStoreAnalysisDto> GetStoreAnalysisDataPage(int page, int rows, AnalysisInputDto dto, out int total)
        {
            // total starts at 0 and is then overwritten by GetPaged.
            total = 0;
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
                dto.dataLimitShopIdList = string.Empty;
            }
            var where = string.Empty;
            // Shop filters apply to the shop table s, so they choose which shop rows appear rather
            // than filtering orders.
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                where += string.Format(" and s.Id in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and s.Id = '" + EscapeSql(dto.ShopId) + "'";
            }
            // A bound is added only when its date is set, and the same fragment is placed in every
            // subquery as {2}. The member subquery is limited to cards created in the window too,
            // so MemCount and the balances count only those cards.
            var scopSql = string.Empty;
            if (dto.StartTime != DateTime.MinValue)
            {
                scopSql = " and CreateTime>=" + dto.StartTime.ToLongValue();
            }
            if (dto.EndTime != DateTime.MinValue)
            {
                scopSql += " and CreateTime<=" + dto.EndTime.ToLongValue();
            }
            // Each figure is a separate subquery per shop. TotalPoint adds ChangePoint over both
            // listed PointType sets and has no IFNULL, so a shop without point rows gets NULL.
            // PointTotalPoint is the order amount of the five OrderType values that SaleMoney
            // excludes. IncomeMoney adds payments made by users of that shop, excluding the listed
            // payment codes. Rows are sorted by SaleMoney, then by name.
            var sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS ShopName,MemCount,CardMoney,(MemGivenMoney+MemCapitalMoney) as MemMoney,MemGivenMoney,MemCapitalMoney,SaleMoney,TopUpMoney,TopUpGiven,TopUpCapital,IncomeMoney,TotalPoint,PointTotalPoint 
FROM (SELECT s.ShopName,COUNT(mem.Id) as MemCount,

(SELECT IFNULL(SUM(CardMoney),0) FROM tbl_member_sellingcard_log WHERE CompID={0} and ShopID=s.Id AND RevokeState=0 AND OrderType in(20,23) {2}) as CardMoney,

IFNULL(SUM(mem.Money),0) as MemCapitalMoney,

IFNULL(SUM(mem.GiveMoney),0) as MemGivenMoney,

(SELECT IFNULL(SUM(DiscountMoney-(ActivityAmount+CouponAmount+ZeroAmount+SingleAmount)),0)as DiscountMoney  from tbl_order_log where CompID={0} and ShopID=s.Id and IsResting=1 and RevokeState=0 and `Status` NOT IN (0, 5, 7)  AND OrderType not in(3,6,8,13,15) {2} ) as SaleMoney,

(SELECT sum(If(PointType IN (3,8,19,20,21),ChangePoint,0))+sum(If(PointType IN (4,5,6),ChangePoint,0)) as TotalPoint  from tbl_member_point_log where CompID={0} and ShopID=s.Id AND PointType IN(3,4,5,6,8,19,20,21) {2}) as TotalPoint,

(SELECT IFNULL(SUM(DiscountMoney),0)as PointTotalPoint  from tbl_order_log where CompID={0} and ShopID=s.Id and IsResting=1 and RevokeState=0 AND OrderType in(3,6,8,13,15) {2} ) as PointTotalPoint,

(SELECT IFNULL(SUM(RealMoney),0)as TopUpMoney  from tbl_topup_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as TopUpMoney,

(SELECT IFNULL(SUM(TotalMoney),0)as TopUpCapital  from tbl_topup_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as TopUpCapital,

(SELECT IFNULL(SUM(GiveMoney),0)as GiveMoney from tbl_topup_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as TopUpGiven,

(SELECT IFNULL(SUM(DiscountMoney),0)as CountMoney  from tbl_recharge_count_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as CountMoney,

(SELECT IFNULL(SUM(PayAmount),0) from tbl_order_payment where CompID={0} and CreateUid in(select Id from tbl_user where CompID={0} and ShopID=s.Id ) and PaymentCode not in('002','003','006','007','008','011') {2} ) as IncomeMoney

from tbl_shop s LEFT JOIN (SELECT m.Id,m.CardMoney,a.Money,a.GiveMoney,m.ShopID,m.CompID,a.TotalPoint from tbl_member_card m LEFT JOIN tbl_member_account a on m.Id=a.MemID and m.CompID=a.CompID where IsDelete=0 and CardID!='0000' {2} ) as mem on s.Id=mem.ShopID and s.CompID=mem.CompID where s.CompID={0} {1} GROUP BY s.Id) as tb 
ORDER BY tb.SaleMoney desc,tb.ShopName asc  LIMIT {3},{4}; SELECT FOUND_ROWS() as total;", _WorkContext.CompID, where, scopSql, (page == 0 ? 0 : (page - 1) * rows), rows);
            return _GarvetraDapperHelper.Instance.GetPaged<GetStoreAnalysisDto>(sql, out total);
        }
        /// <summary>
        /// 导出门店分析
        /// </summary>
        public ToResultJson ExportStoreAnalysisList_Plan(AnalysisInputDto dto, string date)
        {
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
                dto.dataLimitShopIdList = string.Empty;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                var shopIdList = dto.dataLimitShopIdList.Split(new char[] { ',' });
                where += string.Format(" and s.Id in ('{0}') ", string.Join("','", shopIdList.Select(EscapeSql)));
            }
            else if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and s.Id = '" + EscapeSql(dto.ShopId) + "'";
            }
            var scopSql = "and CompID=" + _WorkContext.CompID.ToString();
            if (dto.StartTime != DateTime.MinValue)
            {
                scopSql = " and CreateTime>=" + dto.StartTime.ToLongValue();
            }
            if (dto.EndTime != DateTime.MinValue)
            {
                scopSql += " and CreateTime<=" + dto.EndTime.ToLongValue();
            }
            // The column set and sort order match GetStoreAnalysisDataPage, but there is no LIMIT
            // and no row count. The SQL is stored, not run.
            var sql = string.Format(@"SELECT ShopName,MemCount,CardMoney,(MemCapitalMoney+MemGivenMoney) as MemMoney,MemGivenMoney,MemCapitalMoney,SaleMoney,TopUpMoney,TopUpGiven,TopUpCapital,IncomeMoney,TotalPoint,PointTotalPoint 
FROM (SELECT s.ShopName,COUNT(mem.Id) as MemCount,

(SELECT IFNULL(SUM(CardMoney),0) FROM tbl_member_sellingcard_log WHERE CompID={0} and ShopID=s.Id AND RevokeState=0 AND OrderType in(20,23) {2}) as CardMoney,

IFNULL(SUM(mem.Money),0) as MemCapitalMoney,

IFNULL(SUM(mem.GiveMoney),0) as MemGivenMoney,

(SELECT IFNULL(SUM(DiscountMoney-(ActivityAmount+CouponAmount+ZeroAmount+SingleAmount)),0)as DiscountMoney  from tbl_order_log where CompID={0} and ShopID=s.Id and IsResting=1 and RevokeState=0 and `Status` NOT IN (0, 5, 7)  AND OrderType not in(3,6,8,13,15) {2} ) as SaleMoney,

(SELECT sum(If(PointType IN (3,8,19,20,21),ChangePoint,0))+sum(If(PointType IN (4,5,6),ChangePoint,0)) as TotalPoint  from tbl_member_point_log where CompID={0} and ShopID=s.Id AND PointType IN(3,4,5,6,8,19,20,21) {2}) as TotalPoint,

(SELECT IFNULL(SUM(DiscountMoney),0)as PointTotalPoint  from tbl_order_log where CompID={0} and ShopID=s.Id and IsResting=1 and RevokeState=0 AND OrderType in(3,6,8,13,15) {2} ) as PointTotalPoint,

(SELECT IFNULL(SUM(RealMoney),0)as TopUpMoney  from tbl_topup_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as TopUpMoney,

(SELECT IFNULL(SUM(TotalMoney),0)as TopUpCapital  from tbl_topup_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as TopUpCapital,

(SELECT IFNULL(SUM(GiveMoney),0)as GiveMoney from tbl_topup_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as TopUpGiven,

(SELECT IFNULL(SUM(DiscountMoney),0)as CountMoney  from tbl_recharge_count_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as CountMoney,

(SELECT IFNULL(SUM(PayAmount),0) from tbl_order_payment where CompID={0} and CreateUid in(select Id from tbl_user where CompID={0} and ShopID=s.Id ) and PaymentCode not in('002','003','006','007','008','011') {2} ) as IncomeMoney

from tbl_shop s LEFT JOIN (SELECT m.Id,m.CardMoney,a.Money,a.GiveMoney,m.ShopID,m.CompID,a.TotalPoint from tbl_member_card m LEFT JOIN tbl_member_account a on m.Id=a.MemID and m.CompID=a.CompID where IsDelete=0 and CardID!='0000' {2} ) as mem on s.Id=mem.ShopID and s.CompID=mem.CompID where s.CompID={0} {1} GROUP BY s.Id)as tb 
ORDER BY tb.SaleMoney desc,tb.ShopName asc;", _WorkContext.CompID, where, scopSql);
            // The caller's date text is stored as the task remark, and the report type is Type6.
            var exportEntity = new DoTaskLog()
            {
                MainCloumns = sql,
                ChildCloumns = date,
                TaskType = 1,
                TaskState = (int)DoTaskLogState.Pending,
                TaskName = TaskReportTypeEnum.Type6.ConvertToDesc() + "导出",
                ReportType = (int)TaskReportTypeEnum.Type6
            };
            return new DoTaskLogService(_WorkContext).Add(exportEntity);
        }
        /// <summary>
        /// 门店销售分析
        /// </summary>                                                                       
        public List<GetShopAnalysisDto> GetShopAnalysisDataPage(int page, int rows, AnalysisInputDto dto, out int total)
        {
            // total starts at 0 and is then overwritten by GetPaged.
            total = 0;
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                // Only ShopId is used here; dataLimitShopIdList is neither cleared nor applied.
                dto.ShopId = _WorkContext.ShopID;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and s.Id = '" + EscapeSql(dto.ShopId) + "'";
            }
            var scopSql = string.Empty;
            if (dto.StartTime != DateTime.MinValue)
            {
                scopSql = " and CreateTime>=" + dto.StartTime.ToLongValue();
            }
            if (dto.EndTime != DateTime.MinValue)
            {
                scopSql += " and CreateTime<=" + dto.EndTime.ToLongValue();
            }
            // This differs from the store report in several columns. MemberNum counts all
            // non-deleted cards of the shop except "0000", with no time window, while MemCount
            // counts only cards created in the window. MemMoney sums balance change records by
            // VestInShop, also with no time window. TopUpMoney sums TotalMoney rather than
            // RealMoney. PointTotalPoint also filters on Status.
            var sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS ShopName,MemberNum,MemCount,CardMoney,MemMoney,SaleMoney,TopUpMoney,IncomeMoney,TotalPoint,PointTotalPoint 
FROM ( SELECT s.ShopName,
( SELECT COUNT(Id) FROM tbl_member_card WHERE IsDelete = 0 AND CardID != '0000' AND ShopID=s.Id ) AS MemberNum,

COUNT(mem.Id) as MemCount,

(SELECT IFNULL(SUM(CardMoney),0) FROM tbl_member_sellingcard_log WHERE CompID={0} and ShopID=s.Id AND RevokeState=0 AND OrderType in(20,23) {2}) as CardMoney,

(SELECT IFNULL( SUM( Money ), 0 )  FROM tbl_member_balance_changesrecord WHERE CompID = {0}  AND VestInShop = s.Id  ) AS MemMoney,

(SELECT IFNULL(SUM(DiscountMoney-(ActivityAmount+CouponAmount+ZeroAmount+SingleAmount)),0)as DiscountMoney  from tbl_order_log where CompID={0} and ShopID=s.Id and IsResting=1 and RevokeState=0 and `Status` NOT IN (0, 5, 7)  AND OrderType not in(3,6,8,13,15) {2} ) as SaleMoney,

(SELECT sum(If(PointType IN (3,8,19,20,21),ChangePoint,0))+sum(If(PointType IN (4,5,6),ChangePoint,0)) as TotalPoint  from tbl_member_point_log where CompID={0} and ShopID=s.Id AND PointType IN(3,4,5,6,8,19,20,21) {2}) as TotalPoint,

(SELECT IFNULL(SUM(DiscountMoney),0)as PointTotalPoint  from tbl_order_log where CompID={0} and ShopID=s.Id and IsResting=1 and RevokeState=0 and `Status` NOT IN (0, 5, 7)  AND OrderType in(3,6,8,13,15) {2} ) as PointTotalPoint,

(SELECT IFNULL(SUM(TotalMoney),0)as TopUpMoney  from tbl_topup_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as TopUpMoney,

(SELECT IFNULL(SUM(DiscountMoney),0)as CountMoney  from tbl_recharge_count_log where CompID={0} and ShopID=s.Id and RevokeState=0 {2} ) as CountMoney,

(SELECT IFNULL(SUM(PayAmount),0) from tbl_order_payment where CompID={0} and CreateUid in(select Id from tbl_user where CompID={0} and ShopID=s.Id ) and PaymentCode not in('002','003','006','007','008','011') {2} ) as IncomeMoney

from tbl_shop s LEFT JOIN (SELECT m.Id,m.CardMoney,a.Money,m.ShopID,m.CompID,a.TotalPoint from tbl_member_card m LEFT JOIN tbl_member_account a on m.Id=a.MemID and m.CompID=a.CompID where IsDelete=0 and CardID!='0000' {2} ) as mem on s.Id=mem.ShopID and s.CompID=mem.CompID where s.CompID={0} {1} GROUP BY s.Id)as tb 
ORDER BY tb.SaleMoney desc,tb.ShopName asc  LIMIT {3},{4}; SELECT FOUND_ROWS() as total;", _WorkContext.CompID, where, scopSql, (page == 0 ? 0 : (page - 1) * rows), rows);
            return _GarvetraDapperHelper.Instance.GetPaged<GetShopAnalysisDto>(sql, out total);
        }
        /// <summary>
        /// 导出门店销售分析
        /// </summary>
        public ToResultJson ExportShopAnalysisList_Plan(AnalysisInputDto dto, string date)
        {
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            var where = string.Empty;
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and s.Id = '" + EscapeSql(dto.ShopId) + "'";
            }
            var scopSql = "and CompID=" + _WorkContext.CompID.ToString();
            if (dto.StartTime != DateTime.MinValue)
            {
                scopSql = " and CreateTime>=" + dto.StartTime.ToLongValue();
            }
            if (dto.EndTime != DateTime.MinValue)
            {
                scopSql += " and CreateTime<=" + dto.EndTime.ToLongValue();
            }
            // Exports the same columns as GetShopAnalysisDataPage in the same order without LIMIT.
            // The SQL is stored in the task and not run.
            var sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS ShopName,MemberNum,MemCount,CardMoney,MemMoney,SaleMoney,TopUpMoney,IncomeMoney,TotalPoint,PointTotalPoint 
FROM (SELECT s.ShopName,
( SELECT COUNT(Id) FROM tbl_member_card WHERE IsDelete = 0 AND CardID != '0000' AND ShopID=s.Id ) AS MemberNum,
COUNT(mem.Id) as MemCount
,(SELECT IFNULL(SUM(CardMoney),0) FROM tbl_member_sellingcard_log WHERE CompID={0} and ShopID=s.Id AND RevokeState=0 AND OrderType in(20,23) {2}) as CardMoney,
(SELECT IFNULL( SUM( Money ), 0 )  FROM tbl_member_balance_changesrecord WHERE CompID = {0}  AND VestInShop = s.Id  ) AS MemMoney,
(SELECT IFNULL(SUM(DiscountMoney-(ActivityAmount+CouponAmount+ZeroAmount+SingleAmount)),0)as DiscountMoney
from tbl_order_log where CompID={0} and ShopID=s.Id and IsResting=1 and RevokeState=0 and `Status` NOT IN (0, 5, 7)  AND OrderType not in(3,6,8,13,15) {2} ) as SaleMoney,

(SELECT sum(If(PointType IN (3,8,19,20,21),ChangePoint,0))+sum(If(PointType IN (4,5,6),ChangePoint,0)) as TotalPoint  from tbl_member_point_log where ShopID=s.Id AND PointType IN(3,4,5,6,8,19,20,21) {2}) as TotalPoint,

(SELECT IFNULL(SUM(DiscountMoney),0)as PointTotalPoint  from tbl_order_log where ShopID=s.Id and IsResting=1 and RevokeState=0 and `Status` NOT IN (0, 5, 7)  AND OrderType in(3,6,8,13,15) {2} ) as PointTotalPoint,

(SELECT IFNULL(SUM(TotalMoney),0)as TopUpMoney  from tbl_topup_log where ShopID=s.Id and RevokeState=0 {2} ) as TopUpMoney,
(SELECT IFNULL(SUM(DiscountMoney),0)as CountMoney  from tbl_recharge_count_log where ShopID=s.Id and RevokeState=0 {2} ) as CountMoney,
(SELECT IFNULL(SUM(PayAmount),0) from tbl_order_payment where CompID={0} and CreateUid in(select Id from tbl_user where CompID={0} and ShopID=s.Id ) and PaymentCode not in('002','003','006','007','008','011') {2} ) as IncomeMoney
from tbl_shop s LEFT JOIN (SELECT m.Id,m.CardMoney,a.Money,m.ShopID,m.CompID,a.TotalPoint from tbl_member_card m LEFT JOIN tbl_member_account a on m.Id=a.MemID and m.CompID=a.CompID where IsDelete=0 and CardID!='0000' {2} ) as mem on s.Id=mem.ShopID and s.CompID=mem.CompID where s.CompID={0} {1} GROUP BY s.Id)as tb 
ORDER BY tb.SaleMoney desc,tb.ShopName asc;", _WorkContext.CompID, where, scopSql);
            // The report type is Type52; the date text becomes the task remark.
            var exportEntity = new DoTaskLog()
            {
                MainCloumns = sql,
                ChildCloumns = date,
                TaskType = 1,
                TaskState = (int)DoTaskLogState.Pending,
                TaskName = TaskReportTypeEnum.Type52.ConvertToDesc() + "导出",
                ReportType = (int)TaskReportTypeEnum.Type52
            };
            return new DoTaskLogService(_WorkContext).Add(exportEntity);
        }
        /// <summary>
        /// 获取会员分析
        /// </summary>
        public List<GetMemberAnalysisDto> GetMemberAnalysisDataPage(int page, int rows, GetMemberAnalysisWhere dto, out int total)
        {
            // total starts at 0 and is then overwritten by GetPaged.
            total = 0;
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            // Offset follows the same rule as the other pages: page 3 with rows 20 gives LIMIT
            // 40,20, and page 0 counts as page 1.
            var where2 = string.Format(@" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // One row per member that has top-ups. CZmoney sums TotalMoney and CZZYMoney sums
            // GiveMoney over top-ups whose RevokeState is anything but 1, with no time window.
            // SYCZmoney and SYCZZYMoney sum balance changes of AccountType 0 and 4 for that member
            // over all shops and all time. Members without top-ups don't appear.
            var where = new StringBuilder();
            where.AppendFormat(@"  SELECT b.*,
	                                ( SELECT IFNULL( SUM( Money ), 0 ) FROM tbl_member_balance_changesrecord WHERE MemId = b.MemID AND AccountType = 0 ) AS SYCZmoney,
	                                ( SELECT IFNULL( SUM( Money ), 0 ) FROM tbl_member_balance_changesrecord WHERE MemId = b.MemID AND AccountType = 4 ) AS SYCZZYMoney 
                                    FROM ( SELECT mc.Id AS mid, a.MemID, mc.CardID,mc.CardName,s.ShopName,SUM( a.TotalMoney ) AS CZmoney,SUM( a.GiveMoney ) AS CZZYMoney 
	                                FROM tbl_topup_log a
		                                 LEFT JOIN tbl_member_card mc ON mc.Id = a.MemID
		                                 LEFT JOIN tbl_shop s ON s.Id = a.ShopID 
		                                 WHERE a.CompID = {0} AND a.RevokeState != 1  ", _WorkContext.CompID);
            //会员ID，会员卡号搜索
            if (!string.IsNullOrEmpty(dto.MemMsg))
            {
                where.AppendFormat(@" AND (CardID = '{0}' OR Mobile='{0}' OR CardName LIKE '%{0}%') ", EscapeSql(dto.MemMsg));
            }
            // The shop filter applies to where the top-up was made (a.ShopID), not to the card's
            // shop.
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where.AppendFormat(@" AND  a.ShopID='{0}'", EscapeSql(dto.ShopId));
            }
            where.Append(@" GROUP BY a.MemID ) b ");
            // Wrapping the grouped query lets SQL_CALC_FOUND_ROWS count members, so total is the
            // number of member rows before LIMIT.
            var sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + where.ToString() + ") tbl " + where2 + " ; SELECT FOUND_ROWS() as total;";
            return _GarvetraDapperHelper.Instance.GetPaged<GetMemberAnalysisDto>(sql, out total);
        }
        /// <summary>
        /// 会员分析合计
        /// </summary>
        public ToResultJson SumMemberAnalysis(GetMemberAnalysisWhere dto)
        {
            // Builds the same unpaged query as GetMemberAnalysisDataPage, so these totals cover
            // every member the pages can show.
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            var reEntity = new ToResultJson();
            var where = new StringBuilder();
            where.AppendFormat(@"  SELECT b.*,
	                                ( SELECT IFNULL( SUM( Money ), 0 ) FROM tbl_member_balance_changesrecord WHERE MemId = b.MemID AND AccountType = 0 ) AS SYCZmoney,
	                                ( SELECT IFNULL( SUM( Money ), 0 ) FROM tbl_member_balance_changesrecord WHERE MemId = b.MemID AND AccountType = 4 ) AS SYCZZYMoney 
                                    FROM ( SELECT mc.Id AS mid, a.MemID, mc.CardID,mc.CardName,s.ShopName,SUM( a.TotalMoney ) AS CZmoney,SUM( a.GiveMoney ) AS CZZYMoney 
	                                FROM tbl_topup_log a
		                                 LEFT JOIN tbl_member_card mc ON mc.Id = a.MemID
		                                 LEFT JOIN tbl_shop s ON s.Id = a.ShopID 
		                                 WHERE a.CompID = {0} AND a.RevokeState != 1  ", _WorkContext.CompID);
            //会员ID，会员卡号搜索
            if (!string.IsNullOrEmpty(dto.MemMsg))
            {
                where.AppendFormat(@" AND (CardID = '{0}' OR Mobile='{0}' OR CardName LIKE '%{0}%') ", EscapeSql(dto.MemMsg));
            }
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where.AppendFormat(@" AND  a.ShopID='{0}'", EscapeSql(dto.ShopId));
            }
            where.Append(@" GROUP BY a.MemID ) b ");
            var list = _GarvetraDapperHelper.Instance.Get<GetMemberAnalysisDto>(where.ToString());
            if (list == null && !list.Any())
            {
                return null;
            }

            // The four sums are taken in memory across all member rows; only data is set on the
            // result.
            reEntity.data = new
            {
                CZmoney = list.Sum(p => p.CZmoney),
                SYCZmoney = list.Sum(p => p.SYCZmoney),
                CZZYMoney = list.Sum(p => p.CZZYMoney),
                SYCZZYMoney = list.Sum(p => p.SYCZZYMoney)
            };
            return reEntity;
        }
        /// <summary>
        /// 导出会员分析
        /// </summary>
        public ToResultJson ExportMemberAnalysisList_Plan(GetMemberAnalysisWhere dto, string date)
        {
            // The inner query is the same as in the paged and summed member analysis, stored
            // without paging or an outer wrapper.
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            var where = new StringBuilder();
            where.AppendFormat(@"  SELECT b.*,
	                                ( SELECT IFNULL( SUM( Money ), 0 ) FROM tbl_member_balance_changesrecord WHERE MemId = b.MemID AND AccountType = 0 ) AS SYCZmoney,
	                                ( SELECT IFNULL( SUM( Money ), 0 ) FROM tbl_member_balance_changesrecord WHERE MemId = b.MemID AND AccountType = 4 ) AS SYCZZYMoney 
                                    FROM ( SELECT mc.Id AS mid, a.MemID, mc.CardID,mc.CardName,s.ShopName,SUM( a.TotalMoney ) AS CZmoney,SUM( a.GiveMoney ) AS CZZYMoney 
	                                FROM tbl_topup_log a
		                                 LEFT JOIN tbl_member_card mc ON mc.Id = a.MemID
		                                 LEFT JOIN tbl_shop s ON s.Id = a.ShopID 
		                                 WHERE a.CompID = {0} AND a.RevokeState != 1  ", _WorkContext.CompID);
            //会员ID，会员卡号搜索
            if (!string.IsNullOrEmpty(dto.MemMsg))
            {
                where.AppendFormat(@" AND (CardID = '{0}' OR Mobile='{0}' OR CardName LIKE '%{0}%') ", EscapeSql(dto.MemMsg));
            }
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where.AppendFormat(@" AND  a.ShopID='{0}'", EscapeSql(dto.ShopId));
            }
            where.Append(@" GROUP BY a.MemID ) b ");
            // The SQL text goes into MainCloumns and the caller's date text into ChildCloumns.
            // TaskName uses the Type51 description.
            var exportEntity = new DoTaskLog()
            {
                MainCloumns = where.ToString(),
                ChildCloumns = date,
                TaskType = 1,
                TaskState = (int)DoTaskLogState.Pending,
                TaskName = TaskReportTypeEnum.Type51.ConvertToDesc() + "导出",
                ReportType = 151
            };
            return new DoTaskLogService(_WorkContext).Add(exportEntity);
        }

        /// <summary>
        /// 获取油品销售统计
        /// </summary>
        public List<OilsSaleData> OilsDataAnalysisListPage(int page, int rows, OilsAnalysisInputDto inputDto, out int total)
        {
            // total starts at 0 and is then overwritten by GetPaged.
            total = 0;
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                inputDto.ShopId = _WorkContext.ShopID;
            }
            var where = string.Empty;
            // The shop filter here uses the order's ShopID, o.ShopID. The oil filter matches the
            // OilsID of the order's oil detail row.
            if (!string.IsNullOrEmpty(inputDto.ShopId))
            {
                where = where + " and o.ShopID = '" + EscapeSql(inputDto.ShopId) + "'";
            }
            if (!string.IsNullOrEmpty(inputDto.OilsGoodID))
            {
                where = where + " and i.OilsID = '" + EscapeSql(inputDto.OilsGoodID) + "'";
            }
            // Only OrderType 10 lines are read, matched to their oil detail through
            // IndustryObjectID. PayMoney is TotalMoney less coupon and discount, and PriceAvg
            // divides it by quantity rounded to two places: 200 paid for 25 units gives 8.00.
            // Grouping by oil, name and shop gives one row per oil per shop. With a zero quantity
            // sum, MySQL returns NULL for PriceAvg by default.
            var sql = string.Format("SELECT SQL_CALC_FOUND_ROWS i.GoodsName as OilsName,CAST(sum(d.Number) AS DECIMAL(18, 4)) as Number,CAST(sum(d.TotalMoney) AS DECIMAL(18, 4)) as TotalMoney," +
                                    "CAST(sum(d.TotalMoney-d.CouponAmount-d.DiscountAmount) AS DECIMAL(18, 4)) as" +
                                    "\r\nPayMoney,CAST(sum(d.TotalMoney-d.CouponAmount-d.DiscountAmount)/sum(d.Number) AS DECIMAL(18, 2)) as PriceAvg" +
                                    ",s.ShopName FROM tbl_order_detail d LEFT JOIN tbl_order_oils_detail i ON d.IndustryObjectID=i.Id and d.CompID=i.CompID " +
                                    "\r\nLEFT JOIN tbl_order_log o ON d.OrderID=o.id and d.CompID=o.CompID LEFT JOIN tbl_shop s ON s.Id=o.ShopID and s.CompID=o.CompID WHERE 1=1 AND o.IsResting=1 " +
                                    "AND o.Status NOT IN(0,5,7) AND o.RevokeState=0  AND o.OrderType=10  AND o.CompID = {0} \r\n " +
                                    "AND o.CreateTime >= {1} AND o.CreateTime <= {2} {3} GROUP BY " +
                                    "i.OilsID, i.GoodsName,s.ShopName LIMIT {4}, {5}; SELECT FOUND_ROWS() as total;", _WorkContext.CompID, inputDto.StartTime.ToLongValue(), inputDto.EndTime.ToLongValue()
                , where, (page == 0 ? 0 : (page - 1) * rows), rows);
            var reEntity = _GarvetraDapperHelper.Instance.GetPaged<OilsSaleData>(sql, out total);
            // An empty result becomes a new empty list, so callers never receive null.
            if (reEntity == null || !reEntity.Any())
            {
                return new List<OilsSaleData>();
            }
            return reEntity;
        }
        /// <summary>
        /// 导出油品销售统计
        /// </summary>
        public ToResultJson ExportOilsAnalysisList_Plan(OilsAnalysisInputDto dto, string date)
        {
            if (_WorkContext.MShopID != _WorkContext.ShopID) //判断是不是管理员 只有管理员才能查看全部门店数据
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            var where = string.Empty;
            // The shop filter here uses s.Id. Because s is joined on s.Id = o.ShopID, for joined
            // rows it keeps the same orders as the o.ShopID filter of the paged list.
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                where = " and s.Id = '" + EscapeSql(dto.ShopId) + "'";
            }
            if (!string.IsNullOrEmpty(dto.OilsGoodID))
            {
                where = where + " and i.OilsID = '" + EscapeSql(dto.OilsGoodID) + "'";
            }
            // Same columns and grouping as OilsDataAnalysisListPage without LIMIT or the row
            // count. The SQL is stored, not run.
            var sql = string.Format(
                "SELECT i.GoodsName as OilsName,CAST(sum(d.Number) AS DECIMAL(18, 4)) as Number,CAST(sum(d.TotalMoney) AS DECIMAL(18, 4)) as TotalMoney," +
                "CAST(sum(d.TotalMoney-d.CouponAmount-d.DiscountAmount) AS DECIMAL(18, 4)) as" +
                "\r\nPayMoney,CAST(sum(d.TotalMoney-d.CouponAmount-d.DiscountAmount)/sum(d.Number) AS DECIMAL(18, 2)) as PriceAvg"
                + ",s.ShopName FROM tbl_order_detail d LEFT JOIN tbl_order_oils_detail i ON d.IndustryObjectID=i.Id and d.CompID=i.CompID " +
                "\r\nLEFT JOIN tbl_order_log o ON d.OrderID=o.id and d.CompID=o.CompID LEFT JOIN tbl_shop s ON s.Id=o.ShopID and s.CompID=o.CompID WHERE 1=1 AND o.IsResting=1 " +
                "AND o.Status NOT IN(0,5,7) AND o.RevokeState=0  AND o.OrderType=10  AND o.CompID = {0} \r\n " +
                "AND o.CreateTime >= {1} AND o.CreateTime <= {2} {3} GROUP BY " +
                "i.OilsID, i.GoodsName,s.ShopName;"
                , _WorkContext.CompID, dto.StartTime.ToLongValue(), dto.EndTime.ToLongValue(), where);
            // The report type is Type45; the date text becomes the task remark.
            var exportEntity = new DoTaskLog()
            {
                MainCloumns = sql,
                ChildCloumns = date,
                TaskType = 1,
                TaskState = (int)DoTaskLogState.Pending,
                TaskName = TaskReportTypeEnum.Type45.ConvertToDesc() + "导出",
                ReportType = (int)TaskReportTypeEnum.Type45
            };
            return new DoTaskLogService(_WorkContext).Add(exportEntity);
        }
    }
}
