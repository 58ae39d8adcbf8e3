/*
 * Builds and runs one MySQL aggregate query that totals balances, points, card value and purchase
 * counts over the member cards matching a search. The query is assembled in stages: the
 * card/account join goes into sbSql and is wrapped as a derived table inside a SUM select with
 * three format slots. sbWhere collects the filter conditions, customWhere the nested custom-field
 * subquery, and orderSql the ordering, and all three are substituted together at the end.
 * BuildCustomValueCondition turns each custom-field filter value into a comparison fragment for
 * that subquery.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 会员卡业务层
    /// </summary>
    public partial class MemCardService : ServiceBase
    {
        ///<summary>
        /// 获取会员卡列表及累计消费和累计储值
        /// </summary>
        /// <param name="sort"></param>
        /// <param name="order"></param>
        /// <param name="key"></param>
        /// <param name="type"></param>
        /// <param name="model"></param>
        /// /// <param name="fileds"></param>
        public SumMemberDto GetTotalMemberCardList(string sort, string order, string key, string type, SearchMemCardDto model,List<MemberCustomFieldsFilter> fileds)
        {
            // A sort that is not made only of letters, digits, underscores and dots is dropped, so
            // the default ordering is used instead.
            if (!string.IsNullOrEmpty(sort) && !Regex.IsMatch(sort, @"^[A-Za-z0-9_\.]+$"))
                sort = null;
            // Order is kept only when it is asc or desc, in any case; otherwise it becomes empty
            // and the column sorts in the database's default direction.
            order = string.Equals(order, "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(order, "desc", StringComparison.OrdinalIgnoreCase) ? order : string.Empty;
            sort = string.IsNullOrEmpty(sort) ? "CreateTime DESC" : sort + " " + order;
            // The ORDER BY text fills the third slot of strSql, after all WHERE conditions.
            string orderSql = string.Format("ORDER BY {0}", sort);
            #region sql语句的拼接
            StringBuilder sbSql = new StringBuilder();
            // last_Buy stays 0 unless a no-purchase-since filter applies; 0 means no cutoff, both
            // on the join and on CreateTime.
            long last_Buy = 0;
            if (model.ArriveDay > 0)
            {
                DateTime? checktime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"));
                // Integer division and then multiplication by 1000000 zero the last six digits of
                // the long value, e.g. ...143015 becomes ...000000, so the cutoff sits at the
                // start of its day.
                last_Buy = (checktime.Value.AddDays(-model.ArriveDay).ToLongValue()) / 1000000 * 1000000;
            }
            // Types 4 and 5 are checked after ArriveDay and overwrite its cutoff, so with either
            // type ArriveDay has no effect.
            if (type == "4")///本月未消费
            {
                last_Buy = DateTimeExtension.GetFirstDayOfThisMonth(DateTime.Now).ToLongValue() / 1000000 * 1000000;
            }
            else if (type == "5") ///三个月未消费
            {
                last_Buy = (DateTime.Now.AddMonths(-3)).ToLongValue() / 1000000 * 1000000;
            }

            sbSql.Append(" select mc.Id, mc.CreateTime,mc.BirthdayMonth,mc.BirthdayDay,mc.PassDate,mc.CardID,mc.CardName,mc.Mobile,mc.OutCardID,mc.ShopID,mc.LevelID,mc.CompID,mc.State,mc.Sex,mc.PlateNumber,mc.IsDelete,mc.CardMoney,mc.IdentityCode,ma.Money,ma.PetrolMoney,ma.DieselOilMoney,ma.NaturalGasMoney,ma.Point,ma.TotalPay,ma.TotalPoint,ma.RemainingCount,ma.TotalBuy,ma.LastBuy LastConsumeTime,ma.GiveMoney,mc.IsBindWeChat,mc.BirthdayType");
            sbSql.Append(" from tbl_member_card mc ");
            // The cutoff is placed on the join, so only members whose account LastBuy is below it
            // enter the derived table; the value is written quoted.
            sbSql.AppendFormat(" INNER JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID {0}", last_Buy > 0 ? " AND ma.LastBuy <'" + last_Buy + "'" : "");
            // strSql takes sbSql's text at this point, so sbSql must be complete before this line.
            // Slots {0}, {1} and {2} take the filter conditions, the custom-field condition and
            // the ORDER BY. Card '0000' and deleted cards are always excluded.
            string strSql = "SELECT SUM(Money) totalMoney,SUM(GiveMoney) totalGiveMoney,SUM(PetrolMoney) totalPetrolMoney,SUM(DieselOilMoney) totalDieselOilMoney,SUM(NaturalGasMoney) totalNaturalGasMoney,SUM(Point) totalPoint,SUM(CardMoney) totalCardMoney,SUM(TotalBuy) totalBuy,SUM(TotalPoint) totalSumPoint FROM  (" + sbSql.ToString() + ") tbl WHERE CardID!='0000' and IsDelete = 0 {0} {1} {2}";
            string customWhere = string.Empty;
            StringBuilder sbWhere = new StringBuilder();
            // Every query is limited to the current company.
            sbWhere.AppendFormat(" AND CompID = {0} ", _WorkContext.CompID);
            // With a cutoff, cards created on or after it are also left out.
            sbWhere.AppendFormat("{0}", last_Buy > 0 ? " AND CreateTime <'" + last_Buy + "'" : "");

            var paramSet = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // Shop limits apply only when the logged-in shop is not the MShopID shop. Both
            // conditions can be added; together they narrow the result to ShopID equal to the
            // logged-in shop.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                ///上分公司
                if (paramSet.MemberIsSharedBetweenShop != 1)
                {
                    sbWhere.AppendFormat(" AND (ShopID= {0} OR ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
                    //若会员信息不在本级显示则 显示所属分公司创建的所有会员 即 门店ID=登陆门店的上级门店ID的会员
                }
                if (paramSet.CloseBetweenShop == 1) //加盟店隔离控制
                    sbWhere.AppendFormat(" and ShopID = '{0}' ", _WorkContext.ShopID);
            }

            // The type filters below are exclusive: only the first matching type adds a condition,
            // and types other than 1, 2, 3, 6, 7 and 8 add none here.
            if (type == "8")//本周开卡
            {
                // Start is one day after the week start found for yesterday, truncated to the
                // start of the day. End takes the day part of week start plus seven, adds 1 and
                // restores six zeros, so the exclusive end is just past that seventh day and the
                // window spans seven days.
                long t_b_time = DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now.AddDays(-1)).AddDays(1).ToLongValue() / 1000000 * 1000000;
                long t_e_time = (DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now.AddDays(-1)).AddDays(7).ToLongValue() / 1000000 + 1) * 1000000;
                sbWhere.Append(" AND CreateTime>=" + t_b_time + " and CreateTime<" + t_e_time);
            }
            else if (type == "1")//本月
            {
                // Dividing by 100000000 drops eight digits, *100 + 1 sets the next two digits to
                // 01, and *1000000 appends six zeros, giving the first of this month at the start
                // of the day. The upper bound is built the same way from next month and is
                // inclusive, so a card created exactly at that instant also counts.
                long t_b_time = ((DateTime.Now.ToLongValue() / 100000000 * 100) + 1) * 1000000;
                long t_e_time = ((DateTime.Now.AddMonths(1).ToLongValue() / 100000000 * 100) + 1) * 1000000;
                sbWhere.Append(" AND CreateTime>=" + t_b_time + " and CreateTime<=" + t_e_time);
            }
            else if (type == "2")//本周
            {
                var weekBtype = " AND ";
                // Birthdays are matched on month and day only, from today to week start plus
                // seven. When that end day falls in another month, the range is split into the
                // rest of this month and the start of that month. Birthdays earlier in the week
                // than today are not matched.
                if (DateTime.Now.Month != DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Month)
                {
                    weekBtype = weekBtype + "((BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay >=" + DateTime.Now.Day + ") or (BirthdayMonth=" + DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Month + " and BirthdayDay <=" + DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Day + "))";
                }
                else
                {
                    weekBtype = weekBtype + "(BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay >=" + DateTime.Now.Day + " AND BirthdayDay <=" + DateTimeExtension.GetFirstDayOfThisWeek(DateTime.Now).AddDays(7).Day + ")";
                }
                sbWhere.Append(weekBtype);
            }
            else if (type == "3")//本月过生日
            {
                // Matches birthdays from today to the last day of the current month; the month
                // test appears twice in the same AND group and acts as one.
                sbWhere.Append(@" AND ((BirthdayMonth=" + DateTime.Now.Month + " AND BirthdayDay >=" + DateTime.Now.Day + " AND BirthdayMonth="
                    + DateTime.Now.Month + " AND BirthdayDay <=" + DateTimeExtension.GetLastDayOfThisMonth(DateTime.Now).Day + "))");
            }
            else if (type == "6")//一周内到期
            {
                // PassDate is compared with the long value shortened by six digits. Type 6 covers
                // today through seven days ahead, because the bound adds 8 days and is exclusive;
                // type 7 uses 31 for today through thirty days ahead.
                sbWhere.Append(" AND PassDate >=" + (DateTime.Now.ToLongValue() / 1000000) + " AND PassDate< " + (DateTime.Now.AddDays(8).ToLongValue() / 1000000));
            }
            else if (type == "7")//30天内到期
            {
                sbWhere.Append(" AND PassDate >=" + (DateTime.Now.ToLongValue() / 1000000) + " AND PassDate< " + (DateTime.Now.AddDays(31).ToLongValue() / 1000000));
            }
            if (!string.IsNullOrWhiteSpace(key))
            {
                // The escaped key is matched as a substring in any of the four columns.
                sbWhere.AppendFormat(" AND (CardID LIKE '%{0}%' OR CardName LIKE '%{0}%' OR Mobile LIKE '%{0}%' OR OutCardID LIKE '%{0}%')", MySqlHelper.EscapeString(key));
            }

            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                sbWhere.AppendFormat(" AND CardID= '{0}' ", MySqlHelper.EscapeString(model.CardID));
            }

            if (!string.IsNullOrWhiteSpace(model.CardName))
            {
                sbWhere.AppendFormat(" AND CardName like '%{0}%' ", MySqlHelper.EscapeString(model.CardName));
            }

            if (model.BirthdayMonth > 0)
            {
                sbWhere.AppendFormat(" AND BirthdayMonth= {0} ", model.BirthdayMonth);
            }

            if (!string.IsNullOrWhiteSpace(model.ShopID))
            {
                sbWhere.AppendFormat(" AND ShopID= '{0}' ", MySqlHelper.EscapeString(model.ShopID));
            }

            if (!string.IsNullOrWhiteSpace(model.CreateTime_BTime))
            {
                // Convert.ToDateTime throws on text it cannot parse, so an unreadable date aborts
                // the whole query.
                sbWhere.AppendFormat(" AND CreateTime >= {0}", Convert.ToDateTime(model.CreateTime_BTime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(model.CreateTime_ETime))
            {
                // A date with no time part converts to midnight, so this inclusive end stops at
                // the start of that day.
                sbWhere.AppendFormat(" AND CreateTime <= {0}", Convert.ToDateTime(model.CreateTime_ETime).ToLongValue());
            }

            if (!string.IsNullOrWhiteSpace(model.PassDate_BTime))
            {
                // PassDate bounds use ToShortValue, while the CreateTime bounds above use
                // ToLongValue.
                sbWhere.AppendFormat(" AND PassDate >= {0}", Convert.ToDateTime(model.PassDate_BTime).ToShortValue());
            }

            if (!string.IsNullOrWhiteSpace(model.PassDate_ETime))
            {
                // The end day is made inclusive by adding one day and comparing strictly below it;
                // PassDate values of 0 or less are excluded by this bound.
                sbWhere.AppendFormat(" AND (PassDate < {0} and PassDate>0 )", Convert.ToDateTime(model.PassDate_ETime).AddDays(1).ToShortValue());
            }

            if (!string.IsNullOrWhiteSpace(model.Level))  /// 根据级别ID搜索
            {
                sbWhere.AppendFormat(" AND LevelID= '{0}' ", MySqlHelper.EscapeString(model.Level));
            }

            // 99 means any state; every other value filters on State.
            if (model.State != 99)  ///状态不等于99
            {
                sbWhere.AppendFormat(" AND State = {0}", model.State);
            }

            // A negative Sex skips the filter.
            if (model.Sex >= 0)
            {
                sbWhere.AppendFormat(" and Sex = {0}", model.Sex);
            }

            if (!string.IsNullOrWhiteSpace(model.PlateNumber)) ///车牌号
            {
                sbWhere.AppendFormat(" AND PlateNumber like '%{0}%' ", MySqlHelper.EscapeString(model.PlateNumber));
            }
            if (!string.IsNullOrWhiteSpace(model.IdentityCode))
            {
                sbWhere.AppendFormat(" and IdentityCode = '{0}'", MySqlHelper.EscapeString(model.IdentityCode));
            }

            ///根据积分条件查询
            switch (model.Point_Opt)
            {
                // Each comparison switch adds one condition only when its _Opt value is one of the
                // five LogicOperators cases; any other value leaves that column unfiltered. The
                // same pattern repeats for Money, TotalBuy and TotalPay.
                case (int)LogicOperators.GreaterThan:  ///大于
                    sbWhere.AppendFormat(" and Point > {0}", model.Point);
                    break;
                case (int)LogicOperators.LessThan:  ///小于
                    sbWhere.AppendFormat(" and Point < {0}", model.Point);
                    break;
                case (int)LogicOperators.EqualTo:  ///等于
                    sbWhere.AppendFormat(" and Point = {0}", model.Point);
                    break;
                case (int)LogicOperators.GreaterThanOrEqual:  ///大于等于
                    sbWhere.AppendFormat(" and Point >= {0}", model.Point);
                    break;
                case (int)LogicOperators.LessThanOrEqual:  ///小于等于
                    sbWhere.AppendFormat(" and Point <= {0}", model.Point);
                    break;
                default: break;
            }

            ///根据余额条件查询
            switch (model.Money_Opt)
            {
                case (int)LogicOperators.GreaterThan:  ///大于
                    sbWhere.AppendFormat(" and Money > {0}", model.Money);
                    break;
                case (int)LogicOperators.LessThan:  ///小于
                    sbWhere.AppendFormat(" and Money < {0}", model.Money);
                    break;
                case (int)LogicOperators.EqualTo:  ///等于
                    sbWhere.AppendFormat(" and Money = {0}", model.Money);
                    break;
                case (int)LogicOperators.GreaterThanOrEqual:  ///大于等于
                    sbWhere.AppendFormat(" and Money >= {0}", model.Money);
                    break;
                case (int)LogicOperators.LessThanOrEqual:  ///小于等于
                    sbWhere.AppendFormat(" and Money <= {0}", model.Money);
                    break;
                default: break;
            }

            ///根据消费次数条件查询
            switch (model.TotalBuy_Opt)
            {
                case (int)LogicOperators.GreaterThan:  ///大于
                    sbWhere.AppendFormat(" and TotalBuy > {0}", model.TotalBuy);
                    break;
                case (int)LogicOperators.LessThan:  ///小于
                    sbWhere.AppendFormat(" and TotalBuy < {0}", model.TotalBuy);
                    break;
                case (int)LogicOperators.EqualTo:  ///等于
                    sbWhere.AppendFormat(" and TotalBuy = {0}", model.TotalBuy);
                    break;
                case (int)LogicOperators.GreaterThanOrEqual:  ///大于等于
                    sbWhere.AppendFormat(" and TotalBuy >= {0}", model.TotalBuy);
                    break;
                case (int)LogicOperators.LessThanOrEqual:  ///小于等于
                    sbWhere.AppendFormat(" and TotalBuy <= {0}", model.TotalBuy);
                    break;
                default: break;
            }

            ///根据储值额度条件查询
            switch (model.TotalPay_Opt)
            {
                case (int)LogicOperators.GreaterThan:  ///大于
                    sbWhere.AppendFormat(" and TotalPay > {0}", model.TotalPay);
                    break;
                case (int)LogicOperators.LessThan:  ///小于
                    sbWhere.AppendFormat(" and TotalPay < {0}", model.TotalPay);
                    break;
                case (int)LogicOperators.EqualTo:  ///等于
                    sbWhere.AppendFormat(" and TotalPay = {0}", model.TotalPay);
                    break;
                case (int)LogicOperators.GreaterThanOrEqual:  ///大于等于
                    sbWhere.AppendFormat(" and TotalPay >= {0}", model.TotalPay);
                    break;
                case (int)LogicOperators.LessThanOrEqual:  ///小于等于
                    sbWhere.AppendFormat(" and TotalPay <= {0}", model.TotalPay);
                    break;
                default: break;
            }

            //会员标签
            if (!string.IsNullOrWhiteSpace(model.MemTag))
            {
                // Each comma-separated tag id is escaped, quoted and joined with commas, e.g. a,b
                // gives 'a','b'; an empty piece, as in a,,b, becomes ''.
                var arrTag = model.MemTag.Split(',');
                string strTag = string.Empty;
                if (arrTag.Length > 0)
                {
                    for (int i = 0; i < arrTag.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(strTag))
                        {
                            strTag = strTag + "'" + MySqlHelper.EscapeString(arrTag[i]) + "'";
                        }
                        else
                        {
                            strTag = strTag + ",'" + MySqlHelper.EscapeString(arrTag[i]) + "'";
                        }
                    }
                }
                // A member qualifies when it carries any one of the listed tags.
                sbWhere.AppendFormat(" AND Id in(SELECT MemID  FROM tbl_member_memtag WHERE MemTagID IN({0}))", strTag);///积分阶段(标签)查询
            }

            //是否绑定微信
            if (model.WxIsBind > -1)
            {
                // 0 requires unbound, any positive value requires bound, and a negative value
                // skips the filter.
                if (model.WxIsBind == 0)
                {
                    sbWhere.Append(" AND IsBindWeChat=0 ");
                }
                else
                    sbWhere.Append(" AND IsBindWeChat=1 ");
            }
            //自定义字段查询
            if (fileds.Count > 0)
            {
                // fileds must not be null, because Count is read before this point.
                var index = 1;
                // Each field's subquery ends in an IN({0}) slot. The first becomes customWhere,
                // and each later one is formatted into the previous slot, nesting them. With
                // fields A and B the text becomes SELECT ModelID ... CustomID = 'A' ... AND
                // ModelID IN(SELECT ModelID ... CustomID = 'B' ... AND ModelID IN({0})), so only
                // models matching every field remain.
                string tempmi = "SELECT  `ModelID` FROM `tbl_custom_field_value` WHERE CompId = {0} AND CustomType =1 AND CustomID = '{1}' AND ModelValue {2} {3}";
                foreach (var item in fileds)
                {
                    string strmi = string.Format(tempmi, _WorkContext.CompID, MySqlHelper.EscapeString(Convert.ToString(item.Id) ?? string.Empty), BuildCustomValueCondition(Convert.ToString(item.Value)), " AND ModelID IN({0}) ");
                    if (index == 1)
                        customWhere = strmi;
                    else customWhere = string.Format(customWhere, strmi);
                    index++;
                }
                // The innermost unused slot is removed before the nested text is used as the set
                // of allowed member ids.
                customWhere = customWhere.Replace("AND ModelID IN({0})", "");
                customWhere = string.Format(" AND Id in ( {0} )", customWhere);
            }
            #endregion
            // The conditions go in as format arguments, so braces inside them are not read as
            // placeholders.
            string mySql = string.Format(strSql, sbWhere.ToString(), customWhere, orderSql);
            // Without GROUP BY the SUM query returns exactly one row even when nothing matches,
            // and in that case the sums are NULL.
            return new MySqlDapperRepository(_WorkContext.ReadConnectString).Single<SumMemberDto>(mySql);
        }

        /// <summary>
        /// 将自定义字段条件拆分为比较符和值（引号内的 '' 为转义的单引号），值按字面量输出
        /// </summary>
        private static string BuildCustomValueCondition(string value)
        {
            // Null is treated as empty, which ends up as = ''.
            value = value ?? string.Empty;
            // The first form is an operator, including LIKE or NOT LIKE in any case, followed by
            // one quoted value. The capture runs from the first quote to the last, so doubled
            // quotes inside become single ones and everything is re-escaped and requoted as one
            // literal; e.g. = 'a' OR 'b' yields one literal holding a' OR 'b.
            var m = Regex.Match(value, @"^\s*(=|!=|<>|>=|<=|>|<|(?:NOT\s+)?LIKE)\s*'(.*)'\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
                return m.Groups[1].Value + " '" + MySqlHelper.EscapeString(m.Groups[2].Value.Replace("''", "'")) + "'";
            // The second form is a plain comparison with a signed integer or decimal, kept
            // unquoted, e.g. >= -2.5; LIKE is not accepted in this form.
            m = Regex.Match(value, @"^\s*(=|!=|<>|>=|<=|>|<)\s*(-?\d+(?:\.\d+)?)\s*$");
            if (m.Success)
                return m.Groups[1].Value + " " + m.Groups[2].Value;
            // Anything else becomes an equality with the whole text as a quoted literal, e.g. >
            // abc gives = '> abc'.
            return "= '" + MySqlHelper.EscapeString(value) + "'";
        }
    }
}
