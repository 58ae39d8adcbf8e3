/*
 * Manages fuel price-change rules for one company: time-limited price changes, set by date range,
 * weekday list or month-day list, and scheduled special prices that take effect at a set change
 * time. It also serves a paged read of the price-change log. Single-rule reads go through a
 * per-company cached list (GetAll, then GetCacheList, then GetList), and each create, update and
 * delete clears that cache after committing through the shared unit of work. The paged listings
 * instead run raw MySQL on the read connection and then fill display names in memory. Writes
 * reject overlaps with other live rules for the same shop and oil good before saving, and log the
 * outcome whether the commit succeeds or fails.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 油品价格规则业务
    /// </summary>
    public class OilsPriceChangeRulesService : ServiceBase
    {
        /// <summary>
        /// Both repositories are built over the unit of work's write and read contexts, so a rule
        /// Create or Update is saved by the same _UnitOfWork.Commit call. The oil goods repository
        /// is used only for the unit price lookup in FindOilsPriceChangeRulesInfo.
        /// </summary>
        private readonly Domain.IOilsPriceChangeRulesRepository _OilsPriceChangeRulesRepository;
        private readonly Domain.IOilsGoodsRepository _OilsGoodsRepository;
        public OilsPriceChangeRulesService(Luck.Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // This relies on the base constructor having set _UnitOfWork already.
            _OilsPriceChangeRulesRepository = new OilsPriceChangeRulesRepository<Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsGoodsRepository = new OilsGoodsRepository<Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }


        #region 特价查询
        /// <summary>
        /// Returns one page of rules of dto.RulesType, newest first. total receives the number of
        /// all matching rows, not just the rows on this page.
        /// </summary>
        public List<OilsPriceChangeRulesListDto> GetOilsPriceChangeRulesPage(int page, int rows, OilsPriceChangeRulesSearchDto dto, out int total)
        {
            StringBuilder strSql = new StringBuilder();
            var parameters = new DynamicParameters();
            strSql.Append(" select r.Id,r.OilGoodID,r.RulesType,r.TimeType,r.StartTime,r.EndTime,r.WeekOrMonth,r.PriceChangeTime,r.OilsSpecial,r.IsEnjoyDiscount,r.IsEnjoyActivity,r.IsEnjoyCoupon, " +
                " r.CreateUid,r.CreateTime,r.ShopID from tbl_oils_pricechange_rules r ");
            // CompID and RulesType are formatted straight into the SQL text, while the string
            // filters below are passed as Dapper parameters.
            strSql.AppendFormat(" where r.IsDelete=0 and r.CompID={0} and r.RulesType={1} ", _WorkContext.CompID, dto.RulesType);
            if (!string.IsNullOrWhiteSpace(dto.OilGoodID))
            {
                strSql.Append(" and r.OilGoodID=@OilGoodID ");
                parameters.Add("OilGoodID", dto.OilGoodID);
            }
            if (!string.IsNullOrWhiteSpace(dto.ShopID))
            {
                strSql.Append(" and r.ShopID=@ShopID ");
                parameters.Add("ShopID", dto.ShopID);
            }
            else if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                strSql.Append(" and r.ShopID=@ShopID ");
                parameters.Add("ShopID", _WorkContext.ShopID);
            }
            // CreateTime is compared against the raw strings from the dto, without conversion.
            if (!string.IsNullOrWhiteSpace(dto.StartTime))
            {
                strSql.Append(" AND r.CreateTime >= @StartTime");
                parameters.Add("StartTime", dto.StartTime);
            }
            if (!string.IsNullOrWhiteSpace(dto.EndTime))
            {
                strSql.Append(" AND r.CreateTime <= @EndTime");
                parameters.Add("EndTime", dto.EndTime);
            }
            // The change-time range filters apply only to special-price rules and are ignored for
            // limit rules.
            if (dto.RulesType == (int)OilsPriceChangeRulesTypeEnum.SPECIAL) //特价
            {
                if (!string.IsNullOrWhiteSpace(dto.StartChangeTime))
                {
                    strSql.Append(" AND r.PriceChangeTime >= @StartChangeTime");
                    parameters.Add("StartChangeTime", dto.StartChangeTime);
                }
                if (!string.IsNullOrWhiteSpace(dto.EndChangeTime))
                {
                    strSql.Append(" AND r.PriceChangeTime <= @EndChangeTime");
                    parameters.Add("EndChangeTime", dto.EndChangeTime);
                }
            }
            strSql.Append(" ORDER BY r.CreateTime DESC ");

            // The offset is (page - 1) * rows, for example page 3 with 20 rows gives LIMIT 40,20.
            // Page 0 and page 1 both start at offset 0.
            string pageSql = string.Format(" LIMIT {0},{1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            // The query is wrapped as a derived table so that SQL_CALC_FOUND_ROWS sits on the
            // outer select. The second statement, SELECT FOUND_ROWS(), returns the unpaged count
            // that GetPaged writes into total.
            string sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + strSql.ToString() + ") tbl " + pageSql + " ; SELECT FOUND_ROWS() as total;";

            total = 0;
            var baseRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            var data = baseRepository.GetPaged<OilsPriceChangeRulesListDto>(sql, out total, parameters);
            if (data == null || !data.Any())
            {
                return new List<OilsPriceChangeRulesListDto>();
            }
            // Each lookup list is loaded once per call and matched per row in memory. A row with
            // no matching shop, creator or oil good gets an empty name.
            var oilGoodList = new OilsService().GetOilGoodAll();
            var oilGoodsList = new OilsGoodsService(_WorkContext).GetAll();
            var shopList = new ShopInfoService(_WorkContext).BaseList().ToList();
            var masterList = new MasterService(_WorkContext).BaseList().ToList();
            foreach (var item in data)
            {
                item.Id = item.Id;

                var shop = shopList.FirstOrDefault(o => o.Id == item.ShopID);
                item.ShopName = shop != null ? shop.ShopName : "";
                var user = masterList.FirstOrDefault(o => o.Id == item.CreateUid);
                item.UserName = user != null ? user.UserName : "";

                item.OilGoodName = "";
                var oilGood = oilGoodList.FirstOrDefault(p => p.Id == item.OilGoodID);
                if (oilGood != null && (!string.IsNullOrWhiteSpace(oilGood.Id)))
                {
                    item.OilGoodName = oilGood.OilsName;
                }
                // IsTimeLimitPriceChange comes from the oil goods record with the same shop and
                // oil good, and is 0 when there is none.
                var oilGoods = oilGoodsList.FirstOrDefault(p => p.ShopID == item.ShopID && p.OilGoodID == item.OilGoodID);
                item.IsTimeLimitPriceChange = 0;
                if (oilGoods != null)
                {
                    item.IsTimeLimitPriceChange = oilGoods.IsTimeLimitPriceChange;
                }
            }
            return data;
        }

        /// <summary>
        /// Uses the cached GetByID, so a deleted or unknown Id returns an empty dto rather than an
        /// error.
        /// </summary>
        public OilsPriceChangeRulesInfoDto FindOilsPriceChangeRulesInfo(long Id)
        {
            var rules = GetByID(Id);
            if (rules == null)
            {
                return new OilsPriceChangeRulesInfoDto(); //不存在
            }
            OilsPriceChangeRulesInfoDto model = new OilsPriceChangeRulesInfoDto();
            model.Id = rules.Id.ToString();
            model.OilGoodID = rules.OilGoodID;
            model.RulesType = rules.RulesType;
            model.TimeType = rules.TimeType;
            model.StartTime = rules.StartTime;
            model.EndTime = rules.EndTime;
            model.WeekOrMonth = rules.WeekOrMonth;
            model.PriceChangeTime = rules.PriceChangeTime;
            model.OilsSpecial = rules.OilsSpecial;
            model.IsEnjoyDiscount = rules.IsEnjoyDiscount;
            model.IsEnjoyActivity = rules.IsEnjoyActivity;
            model.IsEnjoyCoupon = rules.IsEnjoyCoupon;
            model.ShopID = rules.ShopID;
            // The unit price comes from the oil goods record of the same company, shop and oil
            // good. It stays at its default when no record exists.
            var oilInfo = _OilsGoodsRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == model.ShopID && p.OilGoodID == model.OilGoodID, true);
            if (oilInfo != null)
            {
                model.OilsUnitPrice = oilInfo.UnitPrice;
            }
            return model;
        }

        /// <summary>
        /// Rejects overlapping rules first, then checks that the oil good exists for the shop, then
        /// creates, commits, logs and clears the cache, in that order.
        /// </summary>
        public ToResultJson CreateOilsPriceChangeRulesInfo(OilsPriceChangeRulesInfoDto dto)
        {
            // Candidates are the live rules of every type for the same shop and oil good. Each
            // branch below narrows them to its own rule and time type.
            var fullList = GetAll().Where(p => p.ShopID == dto.ShopID && p.OilGoodID == dto.OilGoodID);     //筛选出同门店同油品规则
            // A limit rule whose TimeType is not DAY, WEEK or MONTH goes through without any
            // overlap check.
            if (dto.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT)  //限时改价
            {
                if (dto.TimeType == (int)TimeTypeEnum.DAY)
                {
                    var fullDayList = fullList.Where(p => p.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT && p.TimeType == (int)TimeTypeEnum.DAY);
                    if (fullDayList.Any())
                    {
                        // An existing range counts as clear only if it starts after the new end or
                        // ends before the new start, so the counts differ when any range is not
                        // clear. Example: existing 10–20 and new 15–25 is not clear, so 1 differs
                        // from 0 and the rule is rejected. Because the comparisons are strict,
                        // ranges that only touch also conflict, such as an existing end of 15 and
                        // a new start of 15.
                        if (fullDayList.Count() != fullDayList.Where(p => p.StartTime > dto.EndTime || p.EndTime < dto.StartTime).Count())
                        {
                            return new ToResultJson(0, "290002", "限时改价时间段已存在");
                        }
                    }
                }
                else if (dto.TimeType == (int)TimeTypeEnum.WEEK)
                {
                    var fullWeekList = fullList.Where(p => p.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT && p.TimeType == (int)TimeTypeEnum.WEEK);
                    if (fullWeekList.Any())
                    {
                        // WeekOrMonth is a comma-separated list compared entry by entry as text.
                        // "1,3" against "3,5" shares "3" and is rejected. " 3" and "3" would not
                        // match.
                        var clearWeekList = dto.WeekOrMonth.Split(',').ToList();
                        foreach (var weekRule in fullWeekList)
                        {
                            var weekList = weekRule.WeekOrMonth.Split(',').ToList();
                            if (clearWeekList.Intersect(weekList).Any())
                            {
                                return new ToResultJson(0, "290002", "限时改价每周已存在");
                            }
                        }
                    }
                }
                else if (dto.TimeType == (int)TimeTypeEnum.MONTH)
                {
                    var fullMonthList = fullList.Where(p => p.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT && p.TimeType == (int)TimeTypeEnum.MONTH);
                    if (fullMonthList.Any())
                    {
                        // Month days use the same text intersection as the weekday case above.
                        var clearMonthList = dto.WeekOrMonth.Split(',').ToList();
                        foreach (var weekMonth in fullMonthList)
                        {
                            var monthList = weekMonth.WeekOrMonth.Split(',').ToList();
                            if (clearMonthList.Intersect(monthList).Any())
                            {
                                return new ToResultJson(0, "290002", "限时改价每月已存在");
                            }
                        }
                    }
                }
            }
            else if (fullList.Any(p => p.RulesType == (int)OilsPriceChangeRulesTypeEnum.SPECIAL && p.PriceChangeTime == dto.PriceChangeTime)) //定时特价
            {
                // Any RulesType other than LIMIT reaches this branch. It rejects the rule only
                // when an existing special-price rule for the same shop and oil good has exactly
                // the same PriceChangeTime.
                return new ToResultJson(0, "290002", "定时改价时间重复");
            }
            var oilGoodsFull = new OilsGoodsService(_WorkContext).GetAll();
            var oilGoods = oilGoodsFull.Find(p => p.ShopID == dto.ShopID && p.OilGoodID == dto.OilGoodID);
            // Runs after the overlap checks, so a conflict is reported before a missing or deleted
            // oil good.
            if (oilGoods == null || oilGoods.State == (int)DataState.DELETE)
            {
                return new ToResultJson(0, "290005");
            }
            string ruleMsg = "";
            OilsPriceChangeRules model = new OilsPriceChangeRules();
            // The new Id comes from IdWorker's nextId and is converted to long.
            model.Id = IdWorker.Current.nextId().ToLong();
            model.OilGoodID = dto.OilGoodID;
            model.RulesType = dto.RulesType;
            // Limit rules store TimeType, then either the date range (DAY) or WeekOrMonth (any
            // other time type), plus the three enjoy flags. Special-price rules store only
            // PriceChangeTime. OilsSpecial is stored for both kinds.
            if (model.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT)
            {
                ruleMsg = "限时特价";
                model.TimeType = dto.TimeType;
                if (model.TimeType == (int)TimeTypeEnum.DAY)
                {
                    model.StartTime = dto.StartTime;
                    model.EndTime = dto.EndTime;
                }
                else
                {
                    model.WeekOrMonth = dto.WeekOrMonth;
                }
                model.IsEnjoyDiscount = dto.IsEnjoyDiscount;
                model.IsEnjoyActivity = dto.IsEnjoyActivity;
                model.IsEnjoyCoupon = dto.IsEnjoyCoupon;
            }
            else
            {
                ruleMsg = "定时特价";
                model.PriceChangeTime = dto.PriceChangeTime;
            }
            model.OilsSpecial = dto.OilsSpecial;
            model.IsDelete = (int)DeleteState.UnDelete; //未删除
            model.CreateUid = _WorkContext.UID;
            // Timestamps are stored as long values through ToLongValue.
            model.CreateTime = DateTime.Now.ToLongValue();
            model.ShopID = dto.ShopID;
            model.CompID = _WorkContext.CompID;

            _OilsPriceChangeRulesRepository.Create(model);
            // status is 1 or 0 from Commit. It sets the log message, the logged outcome byte and
            // the response code.
            int status = _UnitOfWork.Commit() ? 1 : 0;

            string msg = "添加" + ruleMsg + "成功";
            if (status <= 0)
            {
                msg = "添加" + ruleMsg + "失败";
            }
            // The old model is null because this is an add.
            CreateLog<OilsPriceChangeRules>(null, model, ActionsType.ADD, I18n.T("油品改价管理", "zh_CN"), msg, (byte)status);

            // The cache is cleared even after a failed commit, so the next GetAll reloads from the
            // repository.
            RemoveCacheList();
            if (status <= 0)
            {
                return new ToResultJson(0, "009902");  // 操作失败
            }
            return new ToResultJson(1, "000000");  // 操作成功
        }

        public ToResultJson UpdateOilsPriceChangeRulesInfo(OilsPriceChangeRulesInfoDto dto)
        {
            // long.Parse throws when dto.Id is null or not a number.
            long ruleId = long.Parse(dto.Id);
            // Only live rules are found, so a deleted rule cannot be updated.
            OilsPriceChangeRules model = GetAll().Find(p => p.Id == ruleId);
            if (model == null)
            {
                return new ToResultJson(0, "009905", "油品改价规则信息不存在");  // 信息不存在
            }
            // An edit is allowed when the rule belongs to the user's shop, or when the user's
            // ShopID equals MShopID. Otherwise it returns 290003.
            if (_WorkContext.ShopID != model.ShopID && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                return new ToResultJson(0, "290003");
            }

            // The overlap checks use the rule's stored shop with the dto's oil good. They exclude
            // the rule itself, so its own old values do not count as a conflict.
            var fullList = GetAll().Where(p => p.ShopID == model.ShopID && p.OilGoodID == dto.OilGoodID && p.Id != ruleId);     //筛选出同门店同油品规则
            if (dto.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT)  //限时改价
            {
                if (dto.TimeType == (int)TimeTypeEnum.DAY)
                {
                    var fullDayList = fullList.Where(p => p.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT && p.TimeType == (int)TimeTypeEnum.DAY);
                    if (fullDayList.Any())
                    {
                        if (fullDayList.Count() != fullDayList.Where(p => p.StartTime > dto.EndTime || p.EndTime < dto.StartTime).Count())
                        {
                            return new ToResultJson(0, "290002", "限时改价时间段已存在");
                        }
                    }
                }
                else if (dto.TimeType == (int)TimeTypeEnum.WEEK)
                {
                    var fullWeekList = fullList.Where(p => p.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT && p.TimeType == (int)TimeTypeEnum.WEEK);
                    if (fullWeekList.Any())
                    {
                        var clearWeekList = dto.WeekOrMonth.Split(',').ToList();
                        foreach (var weekRule in fullWeekList)
                        {
                            var weekList = weekRule.WeekOrMonth.Split(',').ToList();
                            if (clearWeekList.Intersect(weekList).Any())
                            {
                                return new ToResultJson(0, "290002", "限时改价每周已存在");
                            }
                        }
                    }
                }
                else if (dto.TimeType == (int)TimeTypeEnum.MONTH)
                {
                    var fullMonthList = fullList.Where(p => p.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT && p.TimeType == (int)TimeTypeEnum.MONTH);
                    if (fullMonthList.Any())
                    {
                        var clearMonthList = dto.WeekOrMonth.Split(',').ToList();
                        foreach (var weekMonth in fullMonthList)
                        {
                            var monthList = weekMonth.WeekOrMonth.Split(',').ToList();
                            if (clearMonthList.Intersect(monthList).Any())
                            {
                                return new ToResultJson(0, "290002", "限时改价每月已存在");
                            }
                        }
                    }
                }
            }
            else if (fullList.Any(p => p.RulesType == (int)OilsPriceChangeRulesTypeEnum.SPECIAL && p.PriceChangeTime == dto.PriceChangeTime)) //定时特价
            {
                return new ToResultJson(0, "290002", "定时改价时间重复");
            }
            var oilGoodsFull = new OilsGoodsService(_WorkContext).GetAll();
            // The oil good check uses the shop and oil good in the dto.
            var oilGoods = oilGoodsFull.Find(p => p.ShopID == dto.ShopID && p.OilGoodID == dto.OilGoodID);
            if (oilGoods == null || oilGoods.State == (int)DataState.DELETE)
            {
                return new ToResultJson(0, "290005");
            }

            // The deep copy is taken before any field changes so that the log receives the before
            // and after states.
            var oldmodel = model.DeepCopyByReflect();
            string ruleMsg = "";
            // The stored RulesType decides which fields are copied. RulesType, ShopID and
            // OilGoodID are never changed by an update.
            if (model.RulesType == (int)OilsPriceChangeRulesTypeEnum.LIMIT)
            {
                ruleMsg = "限时特价";
                model.TimeType = dto.TimeType;
                if (model.TimeType == (int)TimeTypeEnum.DAY)
                {
                    model.StartTime = dto.StartTime;
                    model.EndTime = dto.EndTime;
                }
                else
                {
                    model.WeekOrMonth = dto.WeekOrMonth;
                }
                model.IsEnjoyDiscount = dto.IsEnjoyDiscount;
                model.IsEnjoyActivity = dto.IsEnjoyActivity;
                model.IsEnjoyCoupon = dto.IsEnjoyCoupon;
            }
            else
            {
                ruleMsg = "定时特价";
                model.PriceChangeTime = dto.PriceChangeTime;
            }
            model.OilsSpecial = dto.OilsSpecial;
            model.ModifyTime = DateTime.Now.ToLongValue();
            model.ModifyUid = _WorkContext.UID;
            // IsUsed is reset to 0 on every update.
            model.IsUsed = 0;

            _OilsPriceChangeRulesRepository.Update(model);
            int status = _UnitOfWork.Commit() ? 1 : 0;

            string msg = "修改" + ruleMsg + "成功";
            if (status <= 0)
            {
                msg = "修改" + ruleMsg + "失败";
            }
            CreateLog<OilsPriceChangeRules>(oldmodel, model, ActionsType.UPDATE, I18n.T("油品改价管理", "zh_CN"), msg, (byte)status);

            RemoveCacheList();
            if (status <= 0)
            {
                return new ToResultJson(0, "009902");  // 操作失败
            }
            return new ToResultJson(1, "000000");  // 操作成功
        }

        /// <summary>
        /// Deletion is soft. It sets IsDelete and records who deleted the rule and when, so the row
        /// stays in the cached list when GetAll(true) is used.
        /// </summary>
        public ToResultJson DeleteOilsPriceChangeRulesInfo(long ruleId)
        {
            OilsPriceChangeRules model = GetAll().Find(p => p.Id == ruleId);
            if (model == null)
            {
                return new ToResultJson(0, "009905", "油品改价规则信息不存在");  // 信息不存在
            }
            // Uses the same shop permission rule as the update.
            if (_WorkContext.ShopID != model.ShopID && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                return new ToResultJson(0, "290003");
            }
            var result = new ToResultJson();
            var oldmodel = model.DeepCopyByReflect();

            model.IsDelete = (int)DeleteState.Deleted;
            model.DeleteUid = _WorkContext.UID;
            model.DeleteTime = DateTime.Now.ToLongValue();
            _OilsPriceChangeRulesRepository.Update(model);
            if (_UnitOfWork.Commit())
            {
                result = new ToResultJson(1, "000000");  // 操作成功
            }
            else
            {
                result = new ToResultJson(0, "009902");  // 操作失败
            }
            // The log message and outcome byte are taken from result.status, which is 1 only when
            // the commit succeeded.
            string msg = string.Format("油品改价规则删除{0}", (result.status == 1 ? "成功" : "失败"));
            CreateLog<OilsPriceChangeRules>(oldmodel, model, ActionsType.DELETE, I18n.T("油品改价管理", "zh_CN"), msg, (byte)result.status);

            RemoveCacheList();
            return result;
        }
        #endregion

        #region 特价记录
        /// <summary>
        /// Returns one page of price-change log entries for the company, newest first, using the
        /// same shop scoping and paging as the rules listing.
        /// </summary>
        public List<OilsPriceChangeLogListDto> GetOilsPriceChangeLogPage(int page, int rows, OilsPriceChangeLogSearchDto dto, out int total)
        {
            StringBuilder strSql = new StringBuilder();
            var parameters = new DynamicParameters();
            strSql.Append(" select l.OilGoodID,l.StartMoney,l.EndMoney,l.CreateTime,s.ShopName,l.Remark,l.ChangeType from tbl_oils_pricechange_log l ");
            // The LEFT JOIN keeps log rows that have no matching shop, which then carry a null
            // ShopName.
            strSql.Append(" LEFT JOIN tbl_shop s ON l.CompID=s.CompID and l.ShopID=s.Id ");
            strSql.AppendFormat(" where l.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(dto.StartTime))
            {
                strSql.Append(" AND l.CreateTime >= @StartTime");
                parameters.Add("StartTime", dto.StartTime);
            }
            if (!string.IsNullOrWhiteSpace(dto.EndTime))
            {
                strSql.Append(" AND l.CreateTime <= @EndTime");
                parameters.Add("EndTime", dto.EndTime);
            }
            if (!string.IsNullOrWhiteSpace(dto.ShopID))
            {
                strSql.Append(" AND l.ShopID = @ShopID");
                parameters.Add("ShopID", dto.ShopID);
            }
            else if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                strSql.Append(" AND l.ShopID = @ShopID");
                parameters.Add("ShopID", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(dto.OilGoodID))
            {
                strSql.Append(" AND l.OilGoodID = @OilGoodID");
                parameters.Add("OilGoodID", dto.OilGoodID);
            }
            // A ChangeType of 0 or less means no filter. A positive value is formatted directly
            // into the SQL text.
            if (dto.ChangeType > 0)
            {
                strSql.AppendFormat(" AND l.ChangeType = {0}", dto.ChangeType);
            }
            // The ORDER BY names CreateTime without a table alias inside the derived table.
            strSql.Append(" ORDER BY CreateTime DESC ");

            string pageSql = string.Format(" LIMIT {0},{1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            string sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + strSql.ToString() + ") tbl " + pageSql + " ; SELECT FOUND_ROWS() as total;";

            total = 0;
            var baseRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            var data = baseRepository.GetPaged<OilsPriceChangeLogListDto>(sql, out total, parameters);
            if (data == null || !data.Any())
            {
                return new List<OilsPriceChangeLogListDto>();
            }
            // Only oil good names are filled in here. Shop names already come from the join.
            var oilGoodList = new OilsService().GetOilGoodAll();
            foreach (var item in data)
            {
                item.OilGoodName = "";
                var oilGood = oilGoodList.FirstOrDefault(p => p.Id == item.OilGoodID);
                if (oilGood != null && (!string.IsNullOrWhiteSpace(oilGood.Id)))
                {
                    item.OilGoodName = oilGood.OilsName;
                }
            }
            return data;
        }

        #endregion

        /// <summary>
        /// Searches only live cached rules, and returns null for deleted or unknown Ids.
        /// </summary>
        public OilsPriceChangeRules GetByID(long id)
        {
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// With includeDelete true, the cached list is returned as it is. Otherwise a new list of
        /// non-deleted rules is built from it.
        /// </summary>
        public List<OilsPriceChangeRules> GetAll(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return GetCacheList();
            }
            else
            {
                return GetCacheList().Where(p => p.IsDelete == (int)DeleteState.UnDelete).ToList();
            }
        }

        public void RemoveCacheList()
        {
            // The key format must match the one in GetCacheList, or the removal would miss the
            // cached list.
            LuckCache.CacheInstance.Remove(string.Format("{0}:OilsPriceChangeRules:All", _WorkContext.CompCode.ToLower()));
        }
        private List<OilsPriceChangeRules> GetCacheList()
        {
            // The key is the lower-cased CompCode plus a fixed suffix, and GetList is passed as
            // the loader for that key.
            return LuckCache.CacheInstance.Get<List<OilsPriceChangeRules>>(string.Format("{0}:OilsPriceChangeRules:All", _WorkContext.CompCode.ToLower()), () => { return GetList(); });
        }
        private List<OilsPriceChangeRules> GetList()
        {
            // Loads every rule of the company, including deleted ones. Deletion filtering is left
            // to GetAll.
            return _OilsPriceChangeRulesRepository.Get(p => p.CompID == _WorkContext.CompID);
        }
    }
}
