/*
 * Builds and runs one MySQL query that pages through a company's member cards joined with their
 * account balances, then adds lookup data to each returned row. The SQL is assembled as text: a
 * derived table of card plus account columns, an outer WHERE made of a fixed filter, a
 * shop-visibility scope, a preset chosen by type, free-text and SearchMemCardDto filters, and
 * nested custom-field subqueries, then the ORDER BY/LIMIT clause. Only the first page asks MySQL
 * for the total match count. Custom field values, level, shop and creator names, and member tags
 * are then attached in memory from separately loaded lists.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MySqlHelper = MySql.Data.MySqlClient.MySqlHelper;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// 会员卡分页列表
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">每页行数</param>
        /// <param name="sort">排序字段</param>
        /// <param name="order">排序类型</param>
        /// <param name="total">总数</param>
        /// <returns></returns>
        public List<MemberCardDto> GetMemberCardPage(int page, int rows, string sort, string order, out int total, string key, string type, SearchMemCardDto model, List<MemberCustomFieldsFilter> fileds)
        {
            sort = BuildSortClause(sort, order);
            // Offset is (page - 1) * rows, with page 0 treated like page 1; page 3 with 20 rows
            // gives LIMIT 40, 20. The ORDER BY is carried in the same string, so it lands in the
            // third placeholder of the outer query.
            var limit = string.Format("ORDER BY {2} LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows, sort);
            
            // A cutoff on the stored long time values; zero means no cutoff. When set, it filters
            // both the account join (LastBuy) and the card's CreateTime.
            long ArriveDayTimeL = 0;
            if (model.ArriveDay > 0)
            {
                // Dividing by 1000000 and multiplying back zeroes the last six digits of the long
                // value, so 12345678901234 becomes 12345678000000.
                var temp = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")).AddDays(-model.ArriveDay);
                ArriveDayTimeL = temp.ToLongValue() / 1000000 * 1000000;
            }

            // Types 4 and 5 overwrite any cutoff computed from model.ArriveDay above.
            if (type == "4")
            {
                ArriveDayTimeL = DateTimeExtension.GetFirstDayOfThisMonth(DateTime.Now).ToLongValue() / 1000000 * 1000000;
            }
            else if (type == "5")
            {//近3个月未进店
                ArriveDayTimeL = ((DateTime.Now.AddMonths(-3).ToLongValue()) / 1000000) * 1000000;
            }

            #region Sql

            var dataTable = new StringBuilder();
            dataTable.Append(" select mc.*,ma.Money,ma.PetrolMoney,ma.DieselOilMoney,ma.NaturalGasMoney,ma.Point,ma.TotalPay,ma.TotalPoint,ma.TotalBuy,ma.TotalCount,ma.RemainingCount,ma.GiveMoney,'' ShopName,'' LevelName,'' CreateUserName,ma.LastBuy LastConsumeTime ");
            dataTable.Append(" FROM tbl_member_card mc");
            // The LastBuy cutoff sits in the ON clause of an inner join, so cards whose account
            // fails it drop out of the result entirely.
            dataTable.AppendFormat(" INNER JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID {0}", ArriveDayTimeL > 0 ? " AND ma.LastBuy <'" + ArriveDayTimeL + "'" : "");
            // Placeholders {0}, {1} and {2} receive the WHERE filters, the custom-field clause and
            // the ORDER BY/LIMIT text at the final string.Format. SQL_CALC_FOUND_ROWS plus the
            // second SELECT FOUND_ROWS() let GetPaged read the unlimited match count for page 1.
            string cardTable = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + dataTable.ToString() + ") tbl WHERE CardID!='0000' and IsDelete = 0 {0} {1} {2} ; SELECT FOUND_ROWS() as total;";

            if (page > 1)
            {
                // Pages after the first drop the count statement, so only one result set comes
                // back.
                cardTable = "SELECT  *  FROM  (" + dataTable.ToString() + ") tbl WHERE CardID!='0000' and IsDelete = 0 {0} {1} {2} ";
            }

            #endregion

            var filedSql = string.Empty;
            StringBuilder paramSql = new StringBuilder();

            // CompID is inserted unquoted and unescaped because it comes from the work context,
            // not from the request.
            paramSql.AppendFormat(" AND CompID = {0} ", _WorkContext.CompID);
            paramSql.AppendFormat("{0}", ArriveDayTimeL > 0 ? " AND CreateTime <'" + ArriveDayTimeL + "'" : "");
            var otherdata = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // Shop scoping only applies when the current shop differs from the main shop. If
            // members are not shared, rows from the main or current shop are kept; if
            // CloseBetweenShop is 1, the extra clause is ANDed on and narrows that to the current
            // shop only.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                if (otherdata.MemberIsSharedBetweenShop != 1)
                {
                    paramSql.AppendFormat(" AND (ShopID= '{0}' OR ShopID = '{1}')", _WorkContext.MShopID, _WorkContext.ShopID);
                }
                if (otherdata.CloseBetweenShop == 1)
                {
                    paramSql.AppendFormat(" and ShopID = '{0}' ", _WorkContext.ShopID);
                }
            }

            if (type == "8")
            {
                // Lower bound is one day after the first day of the week containing yesterday,
                // with the last six digits zeroed. The upper bound is seven days after that first
                // day, truncated and then raised by one at the millionth place, giving an
                // exclusive end.
                string TimeL1 = (DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now.AddDays(-1)).AddDays(1).ToLongValue() / 1000000 * 1000000).ToString();
                string TimeL2 = ((DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now.AddDays(-1)).AddDays(7).ToLongValue() / 1000000 + 1) * 1000000).ToString();
                paramSql.Append(" AND CreateTime>=" + TimeL1 + " and CreateTime<" + TimeL2);
            }

            //新办会员
            if (type == "1")
            {
                // Drops the last eight digits, appends 01, then six zeros, so 12345678901234
                // becomes 12345601000000. The second bound does the same for one month ahead, and
                // both ends are inclusive.
                var ArriveDayTimeL_1 = ((DateTime.Now.ToLongValue() / 100000000 * 100 + 1) * 1000000).ToString();
                var ArriveDayTimeL_2 = ((DateTime.Now.AddMonths(1).ToLongValue() / 100000000 * 100 + 1) * 1000000).ToString();
                paramSql.Append(" AND "
                + "CreateTime>=" + ArriveDayTimeL_1
                + " and CreateTime<=" + ArriveDayTimeL_2
                + "");
            }

            if (type == "2")
            {
                string whereSql = " AND ";
                // Matches birthdays from today through the day seven days after this week's first
                // day. When that date falls in the next month, the range is split into the rest of
                // this month OR the start of the next.
                if (DateTime.Now.Month != DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Month)
                {
                    whereSql += "((BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay >=" + DateTime.Now.Day + ") or (BirthdayMonth=" + DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Month + " and BirthdayDay <=" + DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Day + "))";
                }
                else
                {
                    whereSql += "(BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay >=" + DateTime.Now.Day + " AND BirthdayDay <=" + DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Day + ")";
                }
                paramSql.Append(whereSql);
            }

            if ((type == "3"))
            {//生日
                // Keeps birthdays from today to the last day of the current month.
                paramSql.Append(" AND "
                    + "((BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay >=" + DateTime.Now.Day
                    + " AND BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay <=" + DateTime.Now.GetLastDayOfThisMonth().Day + "))");
            }

            if ((type == "6"))
            {
                // PassDate is compared with the long value divided by 1000000, the same scale
                // ToShortValue produces for the PassDate filters below. Type 6 covers today
                // through seven days ahead and type 7 today through thirty days ahead.
                paramSql.Append(" AND"
                    + " PassDate >=" + DateTime.Now.ToLongValue() / 1000000
                    + " AND PassDate< " + DateTime.Now.AddDays(8).ToLongValue() / 1000000);
            }
            if ((type == "7"))//会员失效1个月内
            {
                paramSql.Append(" AND"
                    + " PassDate >=" + DateTime.Now.ToLongValue() / 1000000
                    + " AND PassDate< " + DateTime.Now.AddDays(31).ToLongValue() / 1000000);
            }

            #region 查询条件判断

            if (!string.IsNullOrWhiteSpace(key))
            {
                // One keyword is matched as a substring against card number, name, mobile and
                // external card number. It is escaped before being placed inside the quoted LIKE
                // patterns.
                paramSql.AppendFormat(" AND (CardID LIKE '%{0}%' OR CardName LIKE '%{0}%' OR Mobile LIKE '%{0}%' OR OutCardID LIKE '%{0}%')", MySqlHelper.EscapeString(key));
            }
            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                paramSql.AppendFormat(" AND CardID= '{0}' ", MySqlHelper.EscapeString(model.CardID));
            }
            if (!string.IsNullOrWhiteSpace(model.CardName))
            {
                paramSql.AppendFormat(" AND CardName like '%{0}%' ", MySqlHelper.EscapeString(model.CardName));
            }
            if (model.BirthdayMonth > 0)
            {
                paramSql.AppendFormat(" AND BirthdayMonth= {0} ", model.BirthdayMonth);
            }
            if (!string.IsNullOrWhiteSpace(model.ShopID))
            {
                paramSql.AppendFormat(" AND ShopID= '{0}' ", MySqlHelper.EscapeString(model.ShopID));
            }
            if (!string.IsNullOrWhiteSpace(model.CreateUid))
            {
                paramSql.AppendFormat(" AND CreateUid= '{0}' ", MySqlHelper.EscapeString(model.CreateUid));
            }
            if (!string.IsNullOrWhiteSpace(model.CreateTime_BTime))
            {
                // Convert.ToDateTime throws FormatException on text it cannot parse, so a bad date
                // string aborts the whole call.
                paramSql.AppendFormat(" AND CreateTime >= {0}", Convert.ToDateTime(model.CreateTime_BTime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(model.CreateTime_ETime))
            {
                paramSql.AppendFormat(" AND CreateTime <= {0}", Convert.ToDateTime(model.CreateTime_ETime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(model.PassDate_BTime))
            {
                paramSql.AppendFormat(" AND (PassDate >= {0})", Convert.ToDateTime(model.PassDate_BTime).ToShortValue());
            }
            if (!string.IsNullOrWhiteSpace(model.PassDate_ETime))
            {
                // One day is added and the bound is exclusive, so the chosen end date is included.
                // Cards with PassDate 0 are excluded by this filter.
                paramSql.AppendFormat(" AND (PassDate < {0} and PassDate>0)", Convert.ToDateTime(model.PassDate_ETime).AddDays(1).ToShortValue());
            }
            if (!string.IsNullOrWhiteSpace(model.Level))
            {
                paramSql.AppendFormat(" AND LevelID= '{0}' ", MySqlHelper.EscapeString(model.Level));
            }
            // 99 is the "any state" value; any other value, including 0, filters on that state.
            if (model.State != 99)
            {
                paramSql.AppendFormat(" AND State = {0}", model.State);
            }
            // A negative Sex means no filter.
            if (model.Sex >= 0)
            {
                paramSql.AppendFormat(" and Sex = {0}", model.Sex);
            }

            if (!string.IsNullOrWhiteSpace(model.PlateNumber))
            {
                paramSql.AppendFormat(" AND PlateNumber like '%{0}%' ", MySqlHelper.EscapeString(model.PlateNumber));
            }
            if (!string.IsNullOrWhiteSpace(model.IdentityCode))
            {
                paramSql.AppendFormat(" and IdentityCode = '{0}'", MySqlHelper.EscapeString(model.IdentityCode));
            }
            if (!String.IsNullOrWhiteSpace(model.Referer))
            {
                // The referrer filter matches members whose Referer row, looked up by Id in
                // tbl_member_card, has the search text in any of the same four fields used by the
                // keyword search.
                paramSql.AppendFormat(" and exists (select 1 from tbl_member_card tjr where tjr.Id=tbl.Referer and (tjr.CardID LIKE '%{0}%' OR tjr.CardName LIKE '%{0}%' OR tjr.Mobile LIKE '%{0}%' OR tjr.OutCardID LIKE '%{0}%'))", MySqlHelper.EscapeString(model.Referer));
            }

            // Each of these switches adds a comparison only for the five listed operators; any
            // other operator value adds nothing for that column.
            switch ((LogicOperators)model.Point_Opt)
            {
                case LogicOperators.GreatThan:
                    paramSql.AppendFormat(" and Point > {0}", model.Point);
                    break;
                case LogicOperators.LessThan:
                    paramSql.AppendFormat(" and Point < {0}", model.Point);
                    break;
                case LogicOperators.EqualThan:
                    paramSql.AppendFormat(" and Point = {0}", model.Point);
                    break;
                case LogicOperators.GreaterThanOrEquelTo:
                    paramSql.AppendFormat(" and Point >= {0}", model.Point);
                    break;
                case LogicOperators.LessThanOrEquelTo:
                    paramSql.AppendFormat(" and Point <= {0}", model.Point);
                    break;
            }

            switch ((LogicOperators)model.Money_Opt)
            {
                case LogicOperators.GreatThan:
                    paramSql.AppendFormat(" and Money > {0}", model.Money);
                    break;
                case LogicOperators.LessThan:
                    paramSql.AppendFormat(" and Money < {0}", model.Money);
                    break;
                case LogicOperators.EqualThan:
                    paramSql.AppendFormat(" and Money = {0}", model.Money);
                    break;
                case LogicOperators.GreaterThanOrEquelTo:
                    paramSql.AppendFormat(" and Money >= {0}", model.Money);
                    break;
                case LogicOperators.LessThanOrEquelTo:
                    paramSql.AppendFormat(" and Money <= {0}", model.Money);
                    break;
            }
            switch ((LogicOperators)model.TotalBuy_Opt)
            {
                case LogicOperators.GreatThan:
                    paramSql.AppendFormat(" and TotalBuy > {0}", model.TotalBuy);
                    break;
                case LogicOperators.LessThan:
                    paramSql.AppendFormat(" and TotalBuy < {0}", model.TotalBuy);
                    break;
                case LogicOperators.EqualThan:
                    paramSql.AppendFormat(" and TotalBuy = {0}", model.TotalBuy);
                    break;
                case LogicOperators.GreaterThanOrEquelTo:
                    paramSql.AppendFormat(" and TotalBuy >= {0}", model.TotalBuy);
                    break;
                case LogicOperators.LessThanOrEquelTo:
                    paramSql.AppendFormat(" and TotalBuy <= {0}", model.TotalBuy);
                    break;
            }
            switch ((LogicOperators)model.TotalPay_Opt)
            {
                case LogicOperators.GreatThan:
                    paramSql.AppendFormat(" and TotalPay > {0}", model.TotalPay);
                    break;
                case LogicOperators.LessThan:
                    paramSql.AppendFormat(" and TotalPay < {0}", model.TotalPay);
                    break;
                case LogicOperators.EqualThan:
                    paramSql.AppendFormat(" and TotalPay = {0}", model.TotalPay);
                    break;
                case LogicOperators.GreaterThanOrEquelTo:
                    paramSql.AppendFormat(" and TotalPay >= {0}", model.TotalPay);
                    break;
                case LogicOperators.LessThanOrEquelTo:
                    paramSql.AppendFormat(" and TotalPay <= {0}", model.TotalPay);
                    break;
            }

            if (!string.IsNullOrWhiteSpace(model.MemTag))
            {
                // MemTag is a comma-separated list of tag ids. Each piece is escaped and quoted,
                // then joined into an IN list, so "a,b" becomes 'a','b'.
                string[] memTag = model.MemTag.Split(',');
                string memTagParam = string.Empty;
                if (memTag.Length > 0)
                {
                    for (int i = 0; i < memTag.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(memTagParam))
                        {
                            memTagParam = "'" + MySqlHelper.EscapeString(memTag[i]) + "'";
                        }
                        else
                        {
                            memTagParam += ",'" + MySqlHelper.EscapeString(memTag[i]) + "'";
                        }
                    }
                }

                paramSql.AppendFormat(" AND Id in(SELECT MemID  FROM tbl_member_memtag WHERE MemTagID IN({0}))", memTagParam);
            }

            // -1 or lower means no filter, 0 means not bound, and any positive value means bound.
            if (model.WxIsBind > -1)
            {
                if (model.WxIsBind == 0)
                {
                    paramSql.Append(" AND IsBindWeChat=0 ");
                }
                else
                {
                    paramSql.Append(" AND IsBindWeChat=1 ");
                }

            }

            #region 会员扩展字段查询
            // fileds must not be null. An empty list adds no custom-field clause.
            if (fileds.Count > 0)
            {
                int index = 1;

                // Every custom field needs a matching row, so field subqueries are nested through
                // the trailing " AND ModelID IN({0}) " placeholder. BuildCustomValueCondition
                // supplies the comparison after ModelValue.
                var memCustomeSql = "SELECT  `ModelID` FROM `tbl_custom_field_value` WHERE CompId = {0} AND CustomType =1 AND CustomID = '{1}' AND ModelValue {2} {3}";
                foreach (var field in fileds)
                {

                    var sql = string.Format(memCustomeSql, _WorkContext.CompID, field.Id, BuildCustomValueCondition(field.Value), " AND ModelID IN({0}) ");
                    if (index == 1)
                    {
                        filedSql = sql;
                    }
                    else
                    {
                        // Drops the next field's query into the previous placeholder. With fields
                        // A then B, the text reads A's query ... AND ModelID IN( B's query ... AND
                        // ModelID IN({0}) ), so a member must match both.
                        filedSql = string.Format(filedSql, sql);
                    }

                    index++;
                }
                // Removes the one placeholder left open in the innermost query before the chain is
                // wrapped as an Id filter.
                filedSql = filedSql.Replace("AND ModelID IN({0})", "");
                filedSql = string.Format(" AND Id in ( {0} )", filedSql);
            }

            #endregion
            #endregion
            cardTable = string.Format(cardTable, paramSql.ToString(), filedSql, limit);
            List<MemberCardDto> result = new List<MemberCardDto>();
            // Callers get a real total only for page 1; any other page, including page 0, sets
            // total to -1.
            if (page == 1)
            {
                result = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MemberCardDto>(cardTable, out total);
            }
            else
            {
                result = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<MemberCardDto>(cardTable);
                total = -1;
            }

            #region 查询会员扩展字段 会员等级 会员归属门店 创建人名称
            var customMemService = new CustomFieldsService(_WorkContext);
            if (result.Count > 0)
            {
                // Card ids go straight into an IN list, so custom values for the whole page are
                // fetched in one query.
                var memCardIds = string.Join(",", result.Select(x => x.Id).ToList());
                var customMemCount = customMemService.GetCustomFields(CustomTypeEnum.CustomMem, true, true).Count();

                var memCustomValue = new List<CustomFieldValueDto>();

                // The value query is skipped when the company defines no custom member fields,
                // leaving every row with an empty MemCustomField list.
                if (customMemCount > 0)
                {
                    var memCustomSql = String.Format("select * from `tbl_custom_field_value` WHERE CompID= {0} and CustomType =1 and ModelID IN ({1})", _WorkContext.CompID, memCardIds);
                    memCustomValue = _GarvetraDapperHelper.Instance.Get<CustomFieldValueDto>(memCustomSql);
                }

                // Levels, shops and users are loaded whole, and each row is matched in memory. The
                // SQL selected '' for these names, and FirstOrDefault gives null when no id
                // matches.
                var memLevel = new MemberLevelService(_WorkContext).GetAll(false);
                var shopInfo = new ShopInfoService(_WorkContext).GetAll(false);
                var master = new MasterService(_WorkContext).GetAll(false);

                foreach (var item in result)
                {
                    var memCustomField = (from m in memCustomValue
                                          where item.Id == m.ModelID
                                          select new MemCustomField
                                          {
                                              FieldValue = m.ModelValue,
                                              FieldId = m.CustomID
                                          });
                    item.MemCustomField = memCustomField.ToList();
                    item.LevelName = memLevel.Where(x => x.Id == item.LevelID).Select(x => x.LevelName).FirstOrDefault();
                    item.ShopName = shopInfo.Where(x => x.Id == item.ShopID).Select(x => x.ShopName).FirstOrDefault();
                    item.CreateUserName = master.Where(x => x.Id == item.CreateUid).Select(x => x.UserName).FirstOrDefault();
                }
            }

            #endregion

            #region 查询会员标签

            var MarketingMemTagService = new MarketingMemTagService(_WorkContext);
            var memListTag = MarketingMemTagService.GetMemListTagList();
            // All member-tag links for the company are loaded once and then filtered per row, not
            // queried per member.
            var memberTag = _MemberTagRepository.Get(p => p.CompID == _WorkContext.CompID, null, true);
            foreach (var item in result)
            {
                var memTagIds = memberTag.Where(p => p.MemID == item.Id).Select(p => p.MemTagID).ToArray();
                // Members with no tag links keep whatever MemListTag the DTO already holds.
                if (memTagIds.Count() > 0)
                {
                    // Only tag definitions returned by GetMemListTagList are kept, so a link to a
                    // tag missing from that list is dropped.
                    item.MemListTag = memListTag.Where(p => memTagIds.Contains(p.Id)).Select(p => new MemListTagDto
                    {
                        Id = p.Id,
                        TagName = p.TagName,
                        TagColor = p.TagColor
                    }).ToList();
                }

            }

            #endregion

            return result;
        }
    }
}
