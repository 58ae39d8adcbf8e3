/*
 * Builds MySQL-style member-card query strings from filter objects for one company, taken from
 * _WorkContext.CompID. GetExelMemberCardList_Plan assembles a complete SELECT over cards,
 * accounts, shops, levels and users, but does not run it: it stores the text in a DoTaskLog record
 * and returns that call's result. GetMemberListData assembles a derived-table source and a
 * separate condition string, then hands both to the paged Dapper helper and returns one page plus
 * the total count. Both methods read the cached company arguments to narrow results by shop when
 * the current shop is not the main shop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Data.Enums;
using Luck.Utils.Printer;
using Luck.Weixin.DTO;
using Luck.Server.DTO;
using Luck.Common.Pay;
using Aop.Api;
using Luck.Garvetra.Core;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// 用户管理方案
        /// </summary>
        public ToResultJson GetExelMemberCardList_Plan(string sort, string order, string key, string type, SearchMemCardDto model, List<MemberCustomFieldsFilter> fileds)
        {
            // BuildSortClause turns the sort field and direction into the text that follows ORDER
            // BY; sortSql later fills the third placeholder of selectAllSql.
            sort = BuildSortClause(sort, order);
            string sortSql = string.Format("ORDER BY {0}", sort);

            StringBuilder selectSql = new StringBuilder();
            // Cutoff value for "not seen since"; it stays 0 unless ArriveDay or type 4/5 sets it,
            // and 0 disables both cutoff conditions below.
            long time = 0;

            if (model.ArriveDay > 0)
            {
                // Round-tripping through a "yyyy-MM-dd" string drops the time of day, so the
                // cutoff counts whole days back from today's midnight.
                var lasttime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                // Integer division then multiplication zeroes the last six decimal digits of the
                // long value, e.g. 12345678901234 becomes 12345678000000.
                time = lasttime.AddDays(-model.ArriveDay).ToLongValue() / 1000000 * 1000000;
            }
            // Types 4 and 5 run after the ArriveDay step, so they override any cutoff ArriveDay
            // produced.
            if (type == "4")
            {
                time = DateTimeExtension.GetFirstDayOfThisMonth(DateTime.Now).ToLongValue() / 1000000 * 1000000;
            }
            else if (type == "5")
            {
                time = (DateTime.Now.AddMonths(-3).ToLongValue() / 1000000) * 1000000;
            }
            // 其它参数
            selectSql.Append(" select mc.*,ma.Money,ma.PetrolMoney,ma.DieselOilMoney,ma.NaturalGasMoney,ma.Point,ma.TotalPay,ma.TotalPoint,ma.TotalBuy,ma.TotalCount,ma.RemainingCount,s.ShopName,ml.LevelName,u.UserName CreateUserName,ma.LastBuy LastConsumeTime,ma.GiveMoney ");
            selectSql.Append(" from tbl_member_card mc   ");
            // The cutoff sits in the INNER JOIN condition, so a card whose account row has LastBuy
            // at or after the cutoff drops out of the result entirely.
            selectSql.AppendFormat(" INNER JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID {0}", time > 0 ? " AND ma.LastBuy <'" + time + "'" : "");
            selectSql.Append(" LEFT JOIN tbl_shop s ON mc.ShopID=s.Id AND mc.CompID=s.CompID ");
            selectSql.Append(" LEFT JOIN tbl_member_level ml ON mc.LevelID=ml.Id AND mc.CompID=ml.CompID ");
            selectSql.Append(" LEFT JOIN tbl_user u ON mc.CreateUid=u.Id AND mc.CompID=u.CompID ");
            // The three placeholders take, in order, the accumulated AND conditions, the
            // custom-field subquery condition and the ORDER BY clause. The outer query filters on
            // aliases exposed by the inner select, such as Money and ShopName.
            string selectAllSql = "SELECT *  FROM  (" + selectSql.ToString() + ") tbl WHERE CardID!='0000' and IsDelete = 0 {0} {1} {2}";
            string ModelWhere = string.Empty;

            StringBuilder _where = new StringBuilder();
            // Every condition appended later begins with " AND", so this company condition must
            // stay first to keep the clause well-formed after the fixed filters.
            _where.AppendFormat(" AND CompID = {0} ", _WorkContext.CompID);
            // The same cutoff also applies to the card's CreateTime, so only cards created before
            // it remain.
            _where.AppendFormat("{0}", time > 0 ? " AND CreateTime <'" + time + "'" : "");
            SysArgumentsDto systemarguments = new SysArgumentService(_WorkContext).GetCacheByCompID();
            // Shop narrowing applies only when the current shop is not the main shop. When members
            // are not shared (value other than 1), cards of the main or the current shop are
            // visible. When CloseBetweenShop is 1, a further condition limits the result to the
            // current shop alone.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                if (systemarguments.MemberIsSharedBetweenShop != 1)//1共享;2不共享
                {
                    _where.AppendFormat(" AND (ShopID= {0} OR ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
                }

                if (systemarguments.CloseBetweenShop == 1)
                {
                    _where.AppendFormat(" and ShopID = '{0}' ", _WorkContext.ShopID);
                }
            }

            #region MyRegion
            if (type == "8")
            {
                // Week window: the start is one day after GetFirstDayOfThisWeek for yesterday. The
                // end is seven days after it, and adding 1 before multiplying back makes the
                // exclusive bound the next rounded value, e.g. 12345678 becomes 12345679000000.
                long timeS = DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now.AddDays(-1)).AddDays(1).ToLongValue() / 1000000 * 1000000;
                long timeE = (DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now.AddDays(-1)).AddDays(7).ToLongValue() / 1000000 + 1) * 1000000;
                _where.Append(" AND CreateTime>=" + timeS + " and CreateTime<" + timeE);
            }
            else if (type == "1")
            {
                // Month window: dropping eight digits, multiplying by 100 and adding 1 keeps the
                // leading part and sets the next two digits to 01. For 12345678901234 this gives
                // 12345601000000, and the same is done one month ahead for the inclusive upper
                // bound.
                long timeS = (DateTime.Now.ToLongValue() / 100000000 * 100 + 1) * 1000000;
                long timeE = (DateTime.Now.AddMonths(1).ToLongValue() / 100000000 * 100 + 1) * 1000000;
                _where.Append(" AND CreateTime>=" + timeS + " and CreateTime<=" + timeE);
            }
            else if (type == "2")
            {
                string where = " AND ";
                // Birthdays from today up to the day seven days after this week's first day. When
                // that end date lies in another month, two month/day ranges are OR-ed; otherwise
                // one range within the current month is enough.
                if (DateTime.Now.Month != DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Month)
                {
                    where += "(" + "(BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay >=" + DateTime.Now.Day + ")" + " or " + "(BirthdayMonth=" + DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Month + " and BirthdayDay <=" + DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Day + ")" + ")";
                }
                else
                {
                    where += "(" + "BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay >=" + DateTime.Now.Day + " AND BirthdayDay <=" + DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Day + ")";
                }
                _where.Append(where);
            }
            else if (type == "3")
            {
                // Birthdays from today through the last day of the current month.
                _where.Append(" AND " + "((BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay >=" + DateTime.Now.Day + " AND BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay <=" + DateTimeExtension.GetLastDayOfThisMonth(DateTime.Now).Day + "))");
            }
            else if (type == "6")
            {
                // PassDate is compared against the long value with six digits dropped, covering
                // today up to eight days ahead, exclusive; type 7 below uses 31 days.
                _where.Append(" AND PassDate >=" + (DateTime.Now.ToLongValue() / 1000000) + " AND PassDate< " + (DateTime.Now.AddDays(8).ToLongValue() / 1000000));
            }
            else if (type == "7")
            {
                _where.Append(" AND PassDate >=" + (DateTime.Now.ToLongValue() / 1000000) + " AND PassDate< " + (DateTime.Now.AddDays(31).ToLongValue() / 1000000));
            }
            #endregion
            // The keyword is matched as a substring against four columns at once; EscapeSqlValue
            // is applied to every free-text value before it is placed inside quotes.
            if (!string.IsNullOrWhiteSpace(key))
            {
                //查询关键字
                _where.AppendFormat(" AND (CardID LIKE '%{0}%' OR CardName LIKE '%{0}%' OR Mobile LIKE '%{0}%' OR OutCardID LIKE '%{0}%')", EscapeSqlValue(key));
            }
            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                _where.AppendFormat(" AND CardID= '{0}' ", EscapeSqlValue(model.CardID));
            }
            if (!string.IsNullOrWhiteSpace(model.CardName))
            {
                _where.AppendFormat(" AND CardName like '%{0}%' ", EscapeSqlValue(model.CardName));
            }

            //出生年月--数据库需要字段
            if (model.BirthdayMonth > 0)
            {
                _where.AppendFormat(" AND BirthdayMonth= {0} ", model.BirthdayMonth);
            }
            if (!string.IsNullOrWhiteSpace(model.ShopID))
            {
                _where.AppendFormat(" AND ShopID= '{0}' ", EscapeSqlValue(model.ShopID));
            }

            if (!string.IsNullOrWhiteSpace(model.CreateUid))
            {
                _where.AppendFormat(" AND CreateUid= '{0}' ", EscapeSqlValue(model.CreateUid));
            }
            if (!string.IsNullOrWhiteSpace(model.CreateTime_BTime))
            {
                // Convert.ToDateTime throws on a string it cannot parse, so a malformed date
                // aborts the whole export request.
                _where.AppendFormat(" AND CreateTime >= {0}", Convert.ToDateTime(model.CreateTime_BTime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(model.CreateTime_ETime))
            {
                // The creation-date upper bound is inclusive of the exact converted value and adds
                // no day, unlike the PassDate upper bound below.
                _where.AppendFormat(" AND CreateTime <= {0}", Convert.ToDateTime(model.CreateTime_ETime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(model.PassDate_BTime))
            {
                _where.AppendFormat(" AND PassDate >= {0}", Convert.ToDateTime(model.PassDate_BTime).ToShortValue());
            }
            if (!string.IsNullOrWhiteSpace(model.PassDate_ETime))
            {
                // The end date is moved one day later and compared with <, so the whole end day is
                // included. PassDate>0 additionally excludes rows whose PassDate is zero.
                _where.AppendFormat(" AND (PassDate < {0} and PassDate>0 )", Convert.ToDateTime(model.PassDate_ETime).AddDays(1).ToShortValue());
            }
            if (!string.IsNullOrWhiteSpace(model.Level))
            {
                _where.AppendFormat(" AND LevelID= '{0}' ", EscapeSqlValue(model.Level));
            }
            // State 99 means no state filter, and a negative Sex means no sex filter; any other
            // value becomes an equality condition.
            if (model.State != 99)
            {
                _where.AppendFormat(" AND State = {0}", model.State);
            }
            if (model.Sex >= 0)
            {
                _where.AppendFormat(" and Sex = {0}", model.Sex);
            }
            if (!string.IsNullOrWhiteSpace(model.PlateNumber))
            {
                _where.AppendFormat(" AND PlateNumber like '%{0}%' ", EscapeSqlValue(model.PlateNumber));
            }


            if (!string.IsNullOrWhiteSpace(model.IdentityCode))
            {
                _where.AppendFormat(" and IdentityCode = '{0}'", EscapeSqlValue(model.IdentityCode));
            }

            // Each *_Opt value is cast to LogicOperators. Any value outside the five handled
            // members adds no condition, so an unset operator leaves that amount unfiltered.
            switch ((LogicOperators)model.Point_Opt)
            {
                case LogicOperators.Greater:
                    _where.AppendFormat(" and Point > {0}", model.Point);
                    break;
                case LogicOperators.Less:
                    _where.AppendFormat(" and Point < {0}", model.Point);
                    break;
                case LogicOperators.Equals:
                    _where.AppendFormat(" and Point = {0}", model.Point);
                    break;
                case LogicOperators.GreaterOrEquals:
                    _where.AppendFormat(" and Point >= {0}", model.Point);
                    break;
                case LogicOperators.LessOrEquals:
                    _where.AppendFormat(" and Point <= {0}", model.Point);
                    break;
            }
            switch ((LogicOperators)model.Money_Opt)
            {
                case LogicOperators.Greater:
                    _where.AppendFormat(" and Money > {0}", model.Money);
                    break;
                case LogicOperators.Less:
                    _where.AppendFormat(" and Money < {0}", model.Money);
                    break;
                case LogicOperators.Equals:
                    _where.AppendFormat(" and Money = {0}", model.Money);
                    break;
                case LogicOperators.GreaterOrEquals:
                    _where.AppendFormat(" and Money >= {0}", model.Money);
                    break;
                case LogicOperators.LessOrEquals:
                    _where.AppendFormat(" and Money <= {0}", model.Money);
                    break;
            }
            switch ((LogicOperators)model.TotalBuy_Opt)
            {
                case LogicOperators.Greater:
                    _where.AppendFormat(" and TotalBuy > {0}", model.TotalBuy);
                    break;
                case LogicOperators.Less:
                    _where.AppendFormat(" and TotalBuy < {0}", model.TotalBuy);
                    break;
                case LogicOperators.Equals:
                    _where.AppendFormat(" and TotalBuy = {0}", model.TotalBuy);
                    break;
                case LogicOperators.GreaterOrEquals:
                    _where.AppendFormat(" and TotalBuy >= {0}", model.TotalBuy);
                    break;
                case LogicOperators.LessOrEquals:
                    _where.AppendFormat(" and TotalBuy <= {0}", model.TotalBuy);
                    break;
            }
            switch ((LogicOperators)model.TotalPay_Opt)
            {
                case LogicOperators.Greater:
                    _where.AppendFormat(" and TotalPay > {0}", model.TotalPay);
                    break;
                case LogicOperators.Less:
                    _where.AppendFormat(" and TotalPay < {0}", model.TotalPay);
                    break;
                case LogicOperators.Equals:
                    _where.AppendFormat(" and TotalPay = {0}", model.TotalPay);
                    break;
                case LogicOperators.GreaterOrEquals:
                    _where.AppendFormat(" and TotalPay >= {0}", model.TotalPay);
                    break;
                case LogicOperators.LessOrEquals:
                    _where.AppendFormat(" and TotalPay <= {0}", model.TotalPay);
                    break;
            }
            // The comma-separated tag ids are quoted and joined, e.g. "a,b" becomes 'a','b'. A
            // card matches if it carries any one of the listed tags.
            if (!string.IsNullOrWhiteSpace(model.MemTag))
            {
                var memTag = model.MemTag.Split(',');
                string memTagStr = string.Empty;
                // Split always returns at least one element, so this check is always true. An
                // empty segment still yields '' in the list.
                if (memTag.Length > 0)
                {
                    for (int i = 0; i < memTag.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(memTagStr))
                        {
                            memTagStr = memTagStr + "'" + EscapeSqlValue(memTag[i]) + "'";
                        }
                        else
                        {
                            memTagStr = memTagStr + ",'" + EscapeSqlValue(memTag[i]) + "'";
                        }
                    }
                }
                _where.AppendFormat(" AND Id in(SELECT MemID  FROM tbl_member_memtag WHERE MemTagID IN({0}))", memTagStr);
            }

            //是否绑定微信
            if (model.WxIsBind > -1)
            {
                if (model.WxIsBind == 0)
                {
                    _where.Append(" AND IsBindWeChat=0 ");
                }
                else
                {
                    _where.Append(" AND IsBindWeChat=1 ");
                }
            }
            //自定义字段查询
            if (fileds.Count > 0)
            {
                int i = 1;
                // Every condition subquery ends with a {3} slot, filled with " AND ModelID IN({0})
                // ", so each one leaves a hole for the next to be nested into.
                string sql = "SELECT  `ModelID` FROM `tbl_custom_field_value` WHERE CompId = {0} AND CustomType =1 AND CustomID = '{1}' AND ModelValue {2} {3}";
                foreach (var item in fileds)
                {
                    // BuildCustomValueCondition supplies the operator-and-value part compared
                    // against ModelValue for one custom field id.
                    string i_sql = string.Format(sql, _WorkContext.CompID, item.Id, BuildCustomValueCondition(item.Value), " AND ModelID IN({0}) ");

                    if (i == 1)
                    {
                        ModelWhere = i_sql;
                    }
                    else
                    {
                        // Formatting the previous text with the new subquery fills its hole. For
                        // two fields A and B the result is "...A AND ModelID IN(SELECT ...B AND
                        // ModelID IN({0}) )", so a card id must satisfy every field condition.
                        ModelWhere = string.Format(ModelWhere, i_sql);
                    }
                    i++;
                }
                // Removes the one unfilled placeholder left by the innermost subquery; without
                // this the literal {0} would reach the database.
                ModelWhere = ModelWhere.Replace("AND ModelID IN({0})", "");
                // Stays empty when no custom filters are given, so the second placeholder of
                // selectAllSql then adds nothing.
                ModelWhere = string.Format(" AND Id in ( {0} )", ModelWhere);

            }


            string querySql = string.Format(selectAllSql, _where.ToString(), ModelWhere, sortSql);

            // The finished query text is stored in MainCloumns with task type 1 and state 1 and a
            // name built from the MemberList report description. The caller receives whatever
            // DoTaskLogService.Add returns rather than any rows.
            return new DoTaskLogService(_WorkContext).Add(new DoTaskLog { MainCloumns = querySql, TaskType = 1,
                TaskState = 1,  TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.MemberList) + "导出",
                ReportType = (int)TaskReportTypeEnum.MemberList });
        }

        /// <summary>
        /// 方案会员
        /// </summary>
        public List<object> GetMemberListData(int pageIndex, int pageSize, string sortField, string order, MemberFilterDto memberDto, string cusWhere, out int records)
        {
            StringBuilder whereSql = new StringBuilder();
            // Base conditions: not deleted, not card '0000', the current company, and a non-empty
            // Mobile. The string has no leading AND because GetPaged receives it as the whole
            // condition.
            whereSql.Append(string.Format(" IsDelete =0 and CardID <> '0000' and CompID={0} and Mobile != ''", _WorkContext.CompID));

            long time = 0;
            // Same midnight-based cutoff as the export method, but with no type-based overrides.
            // It is applied to CreateTime here and to account LastBuy further down.
            if (memberDto.ArriveDay > 0)
            {
                var lasttime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                time = lasttime.AddDays(-memberDto.ArriveDay).ToLongValue() / 1000000 * 1000000;
            }
            whereSql.AppendFormat("{0}", time > 0 ? " AND CreateTime <'" + time + "'" : "");

            if (memberDto.Id > 0)
            {
                // The numeric Id is wrapped in quotes and compared with IN, e.g. Id 5 becomes Id
                // in ('5').
                whereSql.AppendFormat(" and Id in ('{0}')", memberDto.Id);
            }

            SysArgumentsDto systemarguments = new SysArgumentService(_WorkContext).GetCacheByCompID();
            // Unlike the export, a non-main shop with unshared members sees only its own shop's
            // cards, not the main shop's, and CloseBetweenShop is not consulted.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                if (systemarguments.MemberIsSharedBetweenShop != 1)
                {
                    whereSql.AppendFormat(" and (ShopID = '{0}')", _WorkContext.ShopID);
                }
            }

            //去掉游客会员查询
            MemberLevelService MemberLevelService = new MemberLevelService(_WorkContext);
            // When a tourist level exists, cards of that level are left out. When none exists, no
            // level is excluded.
            MemberLevel tempModel = MemberLevelService.GetTouristModel();
            if (tempModel != null)
            {
                whereSql.AppendFormat(" and LevelId != '{0}'", tempModel.Id);
            }

            if (!string.IsNullOrEmpty(memberDto.CardID))
            {
                // The CardID field acts as a general keyword here, matched as a substring against
                // card number, name and mobile.
                whereSql.AppendFormat(" and (CardID like '%{0}%' or CardName like '%{0}%' or Mobile like '%{0}%') ", EscapeSqlValue(memberDto.CardID));
            }
            if (!string.IsNullOrEmpty(memberDto.CardName))
            {
                whereSql.AppendFormat(" and CardName like '%{0}%' ", EscapeSqlValue(memberDto.CardName));
            }

            if (memberDto.BirthdayMonth > 0)
            {
                whereSql.AppendFormat(" and BirthdayMonth = {0}", memberDto.BirthdayMonth);
            }

            // "0" and blank both mean "all" for shop, creator and level filters.
            if (memberDto.ShopID != "0" && !string.IsNullOrWhiteSpace(memberDto.ShopID))
            {
                whereSql.AppendFormat(" and ShopID = '{0}'", EscapeSqlValue(memberDto.ShopID));
            }

            if (memberDto.CreateUid != "0" && !string.IsNullOrWhiteSpace(memberDto.CreateUid))
            {
                whereSql.AppendFormat(" and CreateUid = '{0}'", EscapeSqlValue(memberDto.CreateUid));
            }

            if (memberDto.Level != "0" && !string.IsNullOrWhiteSpace(memberDto.Level))
            {
                whereSql.AppendFormat(" and LevelId = '{0}'", EscapeSqlValue(memberDto.Level));
            }

            if (memberDto.Sex >= 0)
            {
                whereSql.AppendFormat(" and Sex = {0}", memberDto.Sex);
            }

            if (memberDto.State != 99)
            {
                whereSql.AppendFormat(" and State = {0}", memberDto.State);
            }


            // Same operator mapping as the export: values outside the five handled LogicOperators
            // members add no condition.
            switch ((LogicOperators)memberDto.Point_Opt)
            {
                case LogicOperators.Greater:
                    whereSql.AppendFormat(" and Point > {0}", memberDto.Point);
                    break;
                case LogicOperators.Less:
                    whereSql.AppendFormat(" and Point < {0}", memberDto.Point);
                    break;
                case LogicOperators.Equals:
                    whereSql.AppendFormat(" and Point = {0}", memberDto.Point);
                    break;
                case LogicOperators.GreaterOrEquals:
                    whereSql.AppendFormat(" and Point >= {0}", memberDto.Point);
                    break;
                case LogicOperators.LessOrEquals:
                    whereSql.AppendFormat(" and Point <= {0}", memberDto.Point);
                    break;
            }

            switch ((LogicOperators)memberDto.Money_Opt)
            {
                case LogicOperators.Greater:
                    whereSql.AppendFormat(" and Money > {0}", memberDto.Money);
                    break;
                case LogicOperators.Less:
                    whereSql.AppendFormat(" and Money < {0}", memberDto.Money);
                    break;
                case LogicOperators.Equals:
                    whereSql.AppendFormat(" and Money = {0}", memberDto.Money);
                    break;
                case LogicOperators.GreaterOrEquals:
                    whereSql.AppendFormat(" and Money >= {0}", memberDto.Money);
                    break;
                case LogicOperators.LessOrEquals:
                    whereSql.AppendFormat(" and Money <= {0}", memberDto.Money);
                    break;
            }

            switch ((LogicOperators)memberDto.TotalBuy_Opt)
            {
                case LogicOperators.Greater:
                    whereSql.AppendFormat(" and TotalBuy > {0}", memberDto.TotalBuy);
                    break;
                case LogicOperators.Less:
                    whereSql.AppendFormat(" and TotalBuy < {0}", memberDto.TotalBuy);
                    break;
                case LogicOperators.Equals:
                    whereSql.AppendFormat(" and TotalBuy = {0}", memberDto.TotalBuy);
                    break;
                case LogicOperators.GreaterOrEquals:
                    whereSql.AppendFormat(" and TotalBuy >= {0}", memberDto.TotalBuy);
                    break;
                case LogicOperators.LessOrEquals:
                    whereSql.AppendFormat(" and TotalBuy <= {0}", memberDto.TotalBuy);
                    break;
            }

            switch ((LogicOperators)memberDto.TotalPay_Opt)
            {
                case LogicOperators.Greater:
                    whereSql.AppendFormat(" and TotalPay > {0}", memberDto.TotalPay);
                    break;
                case LogicOperators.Less:
                    whereSql.AppendFormat(" and TotalPay < {0}", memberDto.TotalPay);
                    break;
                case LogicOperators.Equals:
                    whereSql.AppendFormat(" and TotalPay = {0}", memberDto.TotalPay);
                    break;
                case LogicOperators.GreaterOrEquals:
                    whereSql.AppendFormat(" and TotalPay >= {0}", memberDto.TotalPay);
                    break;
                case LogicOperators.LessOrEquals:
                    whereSql.AppendFormat(" and TotalPay <= {0}", memberDto.TotalPay);
                    break;
            }
            //会员标签
            if (!string.IsNullOrWhiteSpace(memberDto.MemTag))
            {
                var memTag = memberDto.MemTag.Split(',');
                string memTagStr = string.Empty;
                if (memTag.Length > 0)
                {
                    for (int i = 0; i < memTag.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(memTagStr))
                        {
                            memTagStr = memTagStr + "'" + EscapeSqlValue(memTag[i]) + "'";
                        }
                        else
                        {
                            memTagStr = memTagStr + ",'" + EscapeSqlValue(memTag[i]) + "'";
                        }
                    }
                }
                whereSql.AppendFormat(" AND Id in(SELECT MemID  FROM tbl_member_memtag WHERE MemTagID IN({0}))", memTagStr);
            }

            //是否绑定微信
            if (memberDto.WxIsBind > -1)
            {
                // o is the alias given to the derived table in sql below, so these EXISTS
                // subqueries correlate with each outer row. WxIsBind 1 uses EXISTS, and any other
                // non-negative value uses NOT EXISTS.
                whereSql.AppendFormat(" AND {1} EXISTS (select 1 from wx_member wxm where wxm.MemID=o.Id AND wxm.CompID={0})", _WorkContext.CompID, memberDto.WxIsBind == 1 ? "" : "not");
            }
            //最近到店时间
            if (memberDto.ArriveDay > 0)
            {
                // Requires an account row whose LastBuy is before the cutoff; together with the
                // CreateTime condition above, both must hold.
                whereSql.AppendFormat(" AND EXISTS (select 1 from tbl_member_account ma where ma.MemID=o.Id AND ma.CompID={0} and ma.LastBuy<{1})", _WorkContext.CompID, time);
            }
            //建档时间
            if (memberDto.CreateTime_BTime.HasValue)
            {
                // The dates are nullable here. The end date is moved one day later and compared
                // with <, so a whole end day is included for both CreateTime and PassDate.
                whereSql.AppendFormat(" and CreateTime >= {0}", Convert.ToDateTime(memberDto.CreateTime_BTime).ToLongValue());
            }
            if (memberDto.CreateTime_ETime.HasValue)
            {
                whereSql.AppendFormat(" and CreateTime < {0}", Convert.ToDateTime(memberDto.CreateTime_ETime).AddDays(1).ToLongValue());
            }
            if (memberDto.PassDate_BTime.HasValue)
            {
                whereSql.AppendFormat(" and PassDate >= {0}", Convert.ToDateTime(memberDto.PassDate_BTime).ToShortValue());
            }
            if (memberDto.PassDate_ETime.HasValue)
            {
                whereSql.AppendFormat(" and PassDate < {0}", Convert.ToDateTime(memberDto.PassDate_ETime).AddDays(1).ToShortValue());
            }

            //将前台传输过来的字符串转换成正确的一维数组
            if (!string.IsNullOrEmpty(memberDto.delID))
            {
                // delID is a pipe-separated list of card ids to leave out, e.g. "7|9" becomes
                // '7','9'. An empty segment still adds ''.
                string[] ids = memberDto.delID.Split('|');
                string arr = "";
                for (int i = 0; i < ids.Length; i++)
                {
                    string id = ids[i];
                    arr += string.Format("'{0}'", EscapeSqlValue(id));
                    if (i < ids.Length - 1)
                    {
                        arr += ",";
                    }
                }
                if (!string.IsNullOrEmpty(arr))
                {
                    whereSql.AppendFormat(" and Id not in({0})", arr);
                }
            }



            // cusWhere is appended unchanged after every built condition and before ORDER BY, so
            // it has to supply its own leading " and" to join the clause.
            whereSql.Append(cusWhere);

            if (!string.IsNullOrEmpty(sortField))
            {
                // Without a sort field no ORDER BY is added, and row order is left to the paging
                // helper and the database.
                whereSql.Append(" order by " + BuildSortClause(sortField, order));
            }
            // {0} takes the company id for the account join and {1} the optional custom-field
            // join. The whole thing is a derived table aliased o that the condition string
            // filters.
            string sql = @"(Select * from (select m.*,a.Money,a.Point,a.TotalPay,a.TotalPoint,a.TotalBuy,a.TotalCount from tbl_member_card m INNER JOIN tbl_member_account a ON m.CompID=a.CompID AND m.Id=a.MemID where a.CompID={0} ) a {1}) o ";

            // Only fields of type 1 belonging to the company that are custom, in use and not
            // deleted become extra columns.
            var customFieldsQuery = new CustomFieldsService(_WorkContext).GetAllList().Where(p => p.CompID == _WorkContext.CompID && p.Type == 1 && p.IsDelete == 0 && p.IsCustom == 1 && p.IsUsed == 1);
            if (customFieldsQuery.Any())
            {
                var customFieldSelectString = new StringBuilder();
                customFieldSelectString.Append("  Select s.Id as ModelID");
                foreach (var customField in customFieldsQuery)
                {
                    customFieldSelectString.Append(", ");
                    // Pivots values into one column per field: for each card the MAX over its rows
                    // picks that field's value, or '' when it has none. The column is named after
                    // FieldName.
                    customFieldSelectString.AppendFormat("MAX(CASE cf.FieldName WHEN '{0}' THEN cv.ModelValue ELSE '' END) as '{0}'", customField.FieldName);
                }

                // The pivot is grouped by card id and left-joined on ModelID, so cards without any
                // custom values still appear with NULL in those columns.
                var customFieldJoinTableSql = string.Format("left join ({1}  From tbl_member_card  s" +
                        "   Left Join tbl_custom_field_value cv On s.Id = cv.ModelId   Left Join tbl_custom_fields cf On cf.Id= cv.CustomID where s.CompID={0} and cv.CompID={0} and cv.CustomType=1  and cf.CompID={0} and cf.Type=1  Group by s.Id) d on d.ModelID = a.id", _WorkContext.CompID, customFieldSelectString.ToString());
                sql = string.Format(sql, _WorkContext.CompID, customFieldJoinTableSql);
            }
            else
            {
                // With no enabled custom fields the join slot is emptied, and the source holds
                // only card and account columns.
                sql = string.Format(sql, _WorkContext.CompID, "");
            }

            // GetPaged receives the source and the condition string separately. It returns the
            // requested page as untyped objects and sets records through the out parameter.
            return _GarvetraDapperHelper.Instance.GetPaged<object>(pageIndex, pageSize, sql, whereSql.ToString(), out records);
        }
    }
}
