/*
 * Turns a member filter object into SQL text and runs member-card searches over the card and
 * account tables, all scoped to the company in _WorkContext. Each query method appends conditions
 * to a StringBuilder in a fixed order, inlining values (string values escaped first), and ends
 * with its ordering or paging clause, so any new condition must go before that tail. The
 * shop-sharing settings read through SysArgumentService decide whether a sub-shop sees only its
 * own members. The two list methods pass the finished text to the Dapper helper. The third runs
 * one MySQL statement that returns both a page of rows and the total match count.
 */
using System;
using EmitMapper;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Common.Core;
using Luck.Garvetra.SMS;
using Luck.TuyaIoT;
using Jiguang.JPush;
using Luck.Server.Application;
using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    //会员卡服务
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// Returns an ORDER BY body built from caller input. An empty field, or one with any
        /// character other than letters, digits, underscore and dot, falls back to "CreateTime
        /// DESC". The direction is dropped unless it is "asc" or "desc" in any case. For example
        /// ("Name", "Desc") gives "Name DESC", and ("Name", "up") gives "Name " so the database's
        /// default direction applies. ("Name desc", "asc") fails the pattern on the space and gives
        /// "CreateTime DESC".
        /// </summary>
        private static string BuildSortClause(string sortField, string order)
        {
            if (string.IsNullOrEmpty(sortField) || !Regex.IsMatch(sortField, @"^[A-Za-z0-9_.]+$"))
                return "CreateTime DESC";
            string direction = string.Equals(order, "desc", StringComparison.OrdinalIgnoreCase) ? "DESC"
                : string.Equals(order, "asc", StringComparison.OrdinalIgnoreCase) ? "ASC" : "";
            return sortField + " " + direction;
        }

        /// <summary>
        /// Returns every matching member, unpaged, with account totals and one extra column per
        /// active custom field. sWhere holds only conditions and the ordering, and is passed to Get
        /// separately from the FROM text. Its subqueries refer to the outer alias o.
        /// </summary>
        public List<object> GetMemberListByAll(MemberFilterDto memberDto, string strWhere)
        {

            System.Text.StringBuilder sWhere = new System.Text.StringBuilder();
                // Base scope for every call: not deleted, a card ID other than '0000', the current
                // company, and a non-empty mobile.
                sWhere.Append(string.Format(" IsDelete =0 and CardID <> '0000' and CompID={0} and Mobile != ''", _WorkContext.CompID));//获取该公司下所有未删除的会员卡
                long arriveLongDay = 0;
                if (memberDto.ArriveDay > 0)
                {
                    // Parsing today's date string gives today at midnight, so the cutoff does not
                    // depend on the time of day the call runs.
                    System.DateTime arriveTime = System.DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                    // Integer division and multiplication by 1000000 clear the last six digits of
                    // the encoded value, so 123456789 becomes 123000000. ArriveDay 30 puts the
                    // cutoff 30 days before today. The value stays 0, meaning no filter, when
                    // ArriveDay is 0 or negative.
                    arriveLongDay = arriveTime.AddDays(-memberDto.ArriveDay).ToLongValue() / 1000000 * 1000000;
                }
                // The cutoff is compared here as a quoted string, and further down unquoted
                // against LastBuy. Both comparisons use the same arriveLongDay.
                sWhere.AppendFormat("{0}", arriveLongDay > 0 ? " AND CreateTime <'" + arriveLongDay.ToString() + "'" : "");
                // Id is matched only when positive, so 0 means no single-member filter.
                if (memberDto.Id > 0)
                {
                    sWhere.AppendFormat(" and Id='{0}'", memberDto.Id);
                }

            //会员资料是否与其他门店共享
            var settingObj = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // A sub-shop is any shop whose ShopID differs from MShopID. Unless member data is
            // shared between shops, a sub-shop sees only the members it owns.
            if (_WorkContext.ShopID != _WorkContext.MShopID && settingObj.MemberIsSharedBetweenShop != 1)//子门店
            {
                sWhere.AppendFormat(" and (ShopID = '{0}')", _WorkContext.ShopID);
            }
            // The CardID text acts as one search box, matched partially against card ID, name and
            // mobile.
            if (!string.IsNullOrEmpty(memberDto.CardID))
                {
                    sWhere.AppendFormat(" and (CardID like '%{0}%' or CardName like '%{0}%' or Mobile like '%{0}%') ",
                        EscapeSqlValue(memberDto.CardID));
                }
                if (!string.IsNullOrEmpty(memberDto.CardName))
                {
                    sWhere.AppendFormat(" and CardName like '%{0}%' ", EscapeSqlValue(memberDto.CardName));
                }
                if (memberDto.BirthdayMonth > 0)
                {
                    sWhere.AppendFormat(" and BirthdayMonth = {0}", memberDto.BirthdayMonth);
                }
                // For ShopID, CreateUid and Level, the value "0" or an empty or blank string means
                // no filter on that column.
                if (memberDto.ShopID != "0" && !string.IsNullOrWhiteSpace(memberDto.ShopID))
                {
                    sWhere.AppendFormat(" and ShopID = '{0}'", EscapeSqlValue(memberDto.ShopID));
                }
                if (memberDto.CreateUid != "0" && !string.IsNullOrWhiteSpace(memberDto.CreateUid))
                {
                    sWhere.AppendFormat(" and CreateUid = '{0}'", EscapeSqlValue(memberDto.CreateUid));
                }
                if (memberDto.Level != "0" && !string.IsNullOrWhiteSpace(memberDto.Level))
                {
                    sWhere.AppendFormat(" and LevelId = '{0}'", EscapeSqlValue(memberDto.Level));
                }
                // A negative Sex means any sex.
                if (memberDto.Sex >= 0)
                {
                    sWhere.AppendFormat(" and Sex = {0}", memberDto.Sex);
                }
                // The State value 99 means any state.
                if (memberDto.State != 99)
                {
                    sWhere.AppendFormat(" and State = {0}", memberDto.State);
                }
                // Point, Money, TotalBuy and TotalPay each come with an operator code. An operator
                // outside the five LogicOperators cases adds no condition for that column.
                switch (memberDto.Point_Opt)
                {
                    case (int)LogicOperators.More:
                        sWhere.AppendFormat(" and Point > {0}", memberDto.Point);
                        break;
                    case (int)LogicOperators.Less:
                        sWhere.AppendFormat(" and Point < {0}", memberDto.Point);
                        break;
                    case (int)LogicOperators.Equals:
                        sWhere.AppendFormat(" and Point = {0}", memberDto.Point);
                        break;
                    case (int)LogicOperators.MoreOrEquals:
                        sWhere.AppendFormat(" and Point >= {0}", memberDto.Point);
                        break;
                    case (int)LogicOperators.LessOrEquals:
                        sWhere.AppendFormat(" and Point <= {0}", memberDto.Point);
                        break;
                }
                switch (memberDto.Money_Opt)
                {
                    case (int)LogicOperators.More:
                        sWhere.AppendFormat(" and Money > {0}", memberDto.Money);
                        break;
                    case (int)LogicOperators.Less:
                        sWhere.AppendFormat(" and Money < {0}", memberDto.Money);
                        break;
                    case (int)LogicOperators.Equals:
                        sWhere.AppendFormat(" and Money = {0}", memberDto.Money);
                        break;
                    case (int)LogicOperators.MoreOrEquals:
                        sWhere.AppendFormat(" and Money >= {0}", memberDto.Money);
                        break;
                    case (int)LogicOperators.LessOrEquals:
                        sWhere.AppendFormat(" and Money <= {0}", memberDto.Money);
                        break;
                }
                switch (memberDto.TotalBuy_Opt)
                {
                    case (int)LogicOperators.More:
                        sWhere.AppendFormat(" and TotalBuy > {0}", memberDto.TotalBuy);
                        break;
                    case (int)LogicOperators.Less:
                        sWhere.AppendFormat(" and TotalBuy < {0}", memberDto.TotalBuy);
                        break;
                    case (int)LogicOperators.Equals:
                        sWhere.AppendFormat(" and TotalBuy = {0}", memberDto.TotalBuy);
                        break;
                    case (int)LogicOperators.MoreOrEquals:
                        sWhere.AppendFormat(" and TotalBuy >= {0}", memberDto.TotalBuy);
                        break;
                    case (int)LogicOperators.LessOrEquals:
                        sWhere.AppendFormat(" and TotalBuy <= {0}", memberDto.TotalBuy);
                        break;
                }
                switch (memberDto.TotalPay_Opt)
                {
                    case (int)LogicOperators.More:
                        sWhere.AppendFormat(" and TotalPay > {0}", memberDto.TotalPay);
                        break;
                    case (int)LogicOperators.Less:
                        sWhere.AppendFormat(" and TotalPay < {0}", memberDto.TotalPay);
                        break;
                    case (int)LogicOperators.Equals:
                        sWhere.AppendFormat(" and TotalPay = {0}", memberDto.TotalPay);
                        break;
                    case (int)LogicOperators.MoreOrEquals:
                        sWhere.AppendFormat(" and TotalPay >= {0}", memberDto.TotalPay);
                        break;
                    case (int)LogicOperators.LessOrEquals:
                        sWhere.AppendFormat(" and TotalPay <= {0}", memberDto.TotalPay);
                        break;
                }
                if (!string.IsNullOrWhiteSpace(memberDto.MemTag))
                {
                    // Each comma-separated tag is escaped, wrapped in single quotes and joined
                    // with commas. A member matches if it carries any one of the tags.
                    string[] arrTagId = memberDto.MemTag.Split(',');
                    string tagidwhere = string.Empty;
                    if (arrTagId != null && arrTagId.Length > 0)
                    {
                        for (int i = 0; i < arrTagId.Length; i++)
                        {
                            // Only the first element is written without a leading comma, because
                            // tagidwhere is still blank at that point.
                            if (string.IsNullOrWhiteSpace(tagidwhere))
                            {
                                tagidwhere = tagidwhere + "'" + EscapeSqlValue(arrTagId[i]) + "'";
                            }
                            else
                            {
                                tagidwhere = tagidwhere + ",'" + EscapeSqlValue(arrTagId[i]) + "'";
                            }
                        }
                    }
                    sWhere.AppendFormat(" AND Id in(SELECT MemID  FROM tbl_member_memtag WHERE MemTagID IN({0}))",
                        tagidwhere);
                }
                // A WxIsBind below 0 skips this check. The value 1 requires a wx_member row for
                // this company, and any other value requires that none exists.
                if (memberDto.WxIsBind > -1)
                {
                    sWhere.AppendFormat(" AND {1} EXISTS (select 1 from wx_member wxm where wxm.MemID=o.Id AND wxm.CompID={0})", _WorkContext.CompID, memberDto.WxIsBind == 1 ? "" : "not");
                }
                if (memberDto.ArriveDay > 0)
                {
                    // With ArriveDay set, a member must both have been created before the cutoff
                    // and have a LastBuy before it.
                    sWhere.AppendFormat(" AND EXISTS (select 1 from tbl_member_account ma where ma.MemID=o.Id AND ma.CompID={0} and ma.LastBuy<{1})", _WorkContext.CompID, arriveLongDay);
                }

                if (memberDto.CreateTime_BTime != null)
                {
                    sWhere.AppendFormat(" and CreateTime >= {0}",
                        Convert.ToDateTime(memberDto.CreateTime_BTime).ToLongValue());
                }
                // One day is added to the end date and the bound is exclusive, so the whole end
                // day is included.
                if (memberDto.CreateTime_ETime != null)
                {
                    sWhere.AppendFormat(" and CreateTime < {0}",
                        Convert.ToDateTime(memberDto.CreateTime_ETime).AddDays(1).ToLongValue());
                }
                // PassDate is compared in the ToShortValue encoding while CreateTime uses
                // ToLongValue, so bounds for one column cannot be reused for the other.
                if (memberDto.PassDate_BTime != null)
                {
                    sWhere.AppendFormat(" and PassDate >= {0}",
                        Convert.ToDateTime(memberDto.PassDate_BTime).ToShortValue());
                }
                if (memberDto.PassDate_ETime != null)
                {
                    sWhere.AppendFormat(" and PassDate < {0}",
                        Convert.ToDateTime(memberDto.PassDate_ETime).AddDays(1).ToShortValue());
                }
                // delID is a '|'-separated list of member Ids to leave out of the result.
                if (!String.IsNullOrEmpty(memberDto.delID))
                {
                    string[] arrDelId = memberDto.delID.Split('|');
                    string strDelId = "";
                    for (int i = 0; i < arrDelId.Length; i++)
                    {
                        string id = arrDelId[i];
                        strDelId += string.Format("'{0}'", EscapeSqlValue(id));
                        if (i < arrDelId.Length - 1)
                            strDelId += ",";
                    }
                    if (!string.IsNullOrEmpty(strDelId))
                        sWhere.AppendFormat(" and Id not in({0})", strDelId);
                }
                // Extra caller conditions are appended as they are, so they must start with their
                // own connector such as " and ".
                if (!string.IsNullOrWhiteSpace(strWhere))
                {
                    sWhere.Append(strWhere);
                }
                // The ordering is appended last. A condition added after this line would land
                // after ORDER BY and break the statement.
                sWhere.Append(" order by Id desc");


            // {0} is the company and {1} the optional custom-field join. The whole join is wrapped
            // as alias o, which the conditions in sWhere refer to. The inner alias a names the
            // combined card-and-account row, and the custom-field join links to it on a.id.
            string sql = "(Select * from (select m.*,a.Money,a.Point,a.TotalPay,a.TotalPoint,a.TotalBuy,a.TotalCount from tbl_member_card m INNER JOIN tbl_member_account a ON m.CompID=a.CompID AND m.Id=a.MemID where a.CompID={0} ) a {1}) o ";


            CustomFieldsService customFieldServiceServices = new CustomFieldsService(_WorkContext);
            // Only custom fields of type 1 that are flagged as custom, in use and not deleted
            // become columns.
            var entities = customFieldServiceServices.GetAllList(false).Where(p => p.CompID == _WorkContext.CompID && p.Type == 1 && p.IsDelete == 0 && p.IsCustom == 1 && p.IsUsed == 1);
            if (entities.Any())
            {
                #region 自定义字段行转列 
                StringBuilder joinSql = new StringBuilder();
                // Pivots custom values into columns. Rows are grouped per card, and MAX over one
                // CASE per field name yields that field's value, or '' when the card has none.
                // With fields Color and Size, each member row gains a Color column and a Size
                // column.
                joinSql.Append(@"  Select s.Id as ModelID");
                foreach (var entitie in entities)
                {
                    joinSql.Append(", ");
                    joinSql.AppendFormat(@"MAX(CASE cf.FieldName WHEN '{0}' THEN cv.ModelValue ELSE '' END) as '{0}'", EscapeSqlValue(entitie.FieldName));
                }
                // The custom-field subquery is attached with a LEFT JOIN, so members without
                // custom values are still listed.
                string innerSql = string.Format(@"left join ({1}  From tbl_member_card  s   Left Join tbl_custom_field_value cv On s.Id = cv.ModelId   Left Join tbl_custom_fields cf On cf.Id= cv.CustomID where s.CompID={0} and cv.CompID={0} and cv.CustomType=1  and cf.CompID={0} and cf.Type=1  Group by s.Id) d on d.ModelID = a.id", _WorkContext.CompID, joinSql.ToString());
                // The template is formatted exactly once in either branch. The else branch fills
                // {1} with an empty string.
                sql = string.Format(sql, _WorkContext.CompID, innerSql);
                #endregion
            }
            else
            { sql = string.Format(sql, _WorkContext.CompID, ""); }
            return _GarvetraDapperHelper.Instance.Get<object>(sql, sWhere.ToString());
        }

        /// <summary>
        /// Paged list of members with one referer inside a creation window. Both CreateTime_BTime
        /// and CreateTime_ETime must have values, because .Value on an empty nullable throws
        /// InvalidOperationException.
        /// </summary>
        public List<object> GetMemberListByAll(int pageIndex, int pageSize, MemberFilterDto memberDto, out int total)
        {
            StringBuilder sWhere = new StringBuilder();
            sWhere.AppendFormat(" m.CardID<>'0000' and m.CompID={0} and m.IsDelete=0", _WorkContext.CompID);
            if (!string.IsNullOrEmpty(memberDto.CardID))
            {
                // Card ID and plate number must match exactly, while the name matches partially.
                sWhere.AppendFormat(" and (m.CardID='{0}' or m.CardName like '%{0}%' or m.PlateNumber='{0}') ", EscapeSqlValue(memberDto.CardID));
            }

            // The referer condition is always added, with no empty check.
            sWhere.AppendFormat(" AND m.Referer='{0}'", EscapeSqlValue(memberDto.Referer));
            // BETWEEN includes both bounds and, unlike the other methods, adds no day to the end
            // value.
            sWhere.AppendFormat(" AND m.CreateTime BETWEEN {0} AND {1}", memberDto.CreateTime_BTime.Value.ToLongValue(), memberDto.CreateTime_ETime.Value.ToLongValue());
            sWhere.Append(" order by m.Id desc");

            string sql = string.Format(@"SELECT m.PlateNumber,m.CardID,m.CardName,l.LevelName,m.CreateTime FROM tbl_member_card m LEFT JOIN tbl_member_level l ON m.LevelID = l.Id  WHERE {0}", sWhere.ToString());
            // All filters and the ordering already sit inside the subquery o, so the outer
            // condition is just 1=1.
            return _GarvetraDapperHelper.Instance.GetPaged<object>(pageIndex, pageSize, "(" + sql + ") o", " 1=1", out total);
        }

        /// <summary>
        /// Paged member search on MySQL that returns page rows and, through records, the total
        /// match count. The order comes from BuildSortClause, and each entry in fileds adds one
        /// nested custom-field condition.
        /// </summary>
        public List<object> GetConponMemberListData(int pageIndex, int pageSize, string sortField, string order, MemberFilterDto model,
            string cusWhere,
            List<MemberCustomFieldsFilter> fileds, out int records)
        {
            sortField = BuildSortClause(sortField, order);
            // Pages are 1-based, and pageIndex 0 and 1 both start at offset 0. For pageIndex 3 and
            // pageSize 20 this gives LIMIT 40, 20.
            string limitSql = $@"ORDER BY {sortField} LIMIT {(pageIndex == 0 ? 0 : (pageIndex - 1) * pageSize)}, {pageSize}  ";

            long arriveLongDay = 0;
            if (model.ArriveDay > 0)
            {
                System.DateTime arriveTime = System.DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                arriveLongDay = arriveTime.AddDays(-model.ArriveDay).ToLongValue() / 1000000 * 1000000;
            }
            StringBuilder innerSql = new StringBuilder();

            innerSql.Append(
                " select mc.*,ma.Money,ma.Point,ma.TotalPay,ma.TotalPoint,ma.TotalBuy,ma.TotalCount,ma.RemainingCount,s.ShopName,ml.LevelName,u.UserName CreateUserName,ma.LastBuy LastConsumeTime ");
            innerSql.Append(" FROM tbl_member_card mc");
            // The LastBuy cutoff sits in the INNER JOIN condition, so members whose account fails
            // it drop out of the result entirely.
            innerSql.AppendFormat(" INNER JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID {0}", arriveLongDay > 0 ? " AND ma.LastBuy <'" + arriveLongDay.ToString() + "'" : "");
            innerSql.Append(" LEFT JOIN tbl_shop s ON mc.ShopID=s.Id AND mc.CompID=s.CompID ");
            innerSql.Append(" LEFT JOIN tbl_member_level ml ON mc.LevelID=ml.Id AND mc.CompID=ml.CompID ");
            innerSql.Append(" LEFT JOIN tbl_user u ON mc.CreateUid=u.Id AND mc.CompID=u.CompID ");
            // SQL_CALC_FOUND_ROWS together with the trailing SELECT FOUND_ROWS() yields the count
            // before LIMIT. {0} takes queryWhere, {1} the custom-field condition and {2} the ORDER
            // BY and LIMIT text, so the paging always comes last.
            string querysql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + innerSql.ToString() +
                              ") tbl WHERE CardID!='0000' and IsDelete = 0 {0} {1} {2} ; SELECT FOUND_ROWS() as total;";
            string cusQuery = string.Empty;

            #region 会员卡及自定义字段查询

            StringBuilder queryWhere = new StringBuilder();
            queryWhere.AppendFormat(" AND CompID = {0} ", _WorkContext.CompID);
            queryWhere.AppendFormat("{0}", arriveLongDay > 0 ? " AND CreateTime <'" + arriveLongDay.ToString() + "'" : "");
            //会员资料是否与其他门店共享
            var settingObj = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // For a sub-shop without sharing, results are limited to the master shop and the
            // sub-shop's own. CloseBetweenShop 1 narrows them to its own shop. When both apply,
            // the conditions are ANDed and only the own shop remains.
            if (_WorkContext.ShopID != _WorkContext.MShopID)//子门店
            {
                if (settingObj.MemberIsSharedBetweenShop != 1)
                {
                    queryWhere.AppendFormat(" AND (ShopID= {0} OR ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
                }
                //是否限制客户资料仅限当前门店查看
                if (settingObj.CloseBetweenShop == 1)
                {
                    queryWhere.AppendFormat(" and ShopID = '{0}' ", _WorkContext.ShopID);
                }
            }

            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                queryWhere.AppendFormat(" AND (CardID= '{0}' OR CardName LIKE '%{0}%' OR Mobile='{0}' OR OutCardID='{0}')", EscapeSqlValue(model.CardID));
            }
            if (!string.IsNullOrWhiteSpace(model.CardName))
            {
                // CardName runs the same four-way match as CardID. With both set, a member must
                // satisfy both.
                queryWhere.AppendFormat(" AND (CardID= '{0}' OR CardName LIKE '%{0}%' OR Mobile='{0}' OR OutCardID='{0}')", EscapeSqlValue(model.CardName));
            }
            if (model.BirthdayMonth > 0)
            {
                queryWhere.AppendFormat(" AND BirthdayMonth= {0} ", model.BirthdayMonth);
            }
            // Unlike the unpaged search, "0" is not treated as no filter for ShopID, CreateUid or
            // Level here.
            if (!string.IsNullOrWhiteSpace(model.ShopID))
            {
                queryWhere.AppendFormat(" AND ShopID= '{0}' ", EscapeSqlValue(model.ShopID));
            }
            if (!string.IsNullOrWhiteSpace(model.CreateUid))
            {
                queryWhere.AppendFormat(" AND CreateUid= '{0}' ", EscapeSqlValue(model.CreateUid));
            }
            if (model.CreateTime_BTime != null)//开卡日期查询
            {
                queryWhere.AppendFormat(" AND CreateTime >= {0}", Convert.ToDateTime(model.CreateTime_BTime).ToLongValue());
            }
            if (model.CreateTime_ETime != null)
            {
                queryWhere.AppendFormat(" AND CreateTime < {0}", Convert.ToDateTime(model.CreateTime_ETime).AddDays(1).ToLongValue());
            }
            if (model.PassDate_BTime != null)
            {
                queryWhere.AppendFormat(" AND (PassDate >= {0})", Convert.ToDateTime(model.PassDate_BTime).ToShortValue());
            }
            if (model.PassDate_ETime != null)
            {
                // PassDate>0 keeps cards with PassDate 0 out of an end-date search; the swipe code
                // treats PassDate 0 as never expiring.
                queryWhere.AppendFormat(" AND (PassDate < {0} and PassDate>0)", Convert.ToDateTime(model.PassDate_ETime).AddDays(1).ToShortValue());
            }
            if (!string.IsNullOrWhiteSpace(model.Level))
            {
                queryWhere.AppendFormat(" AND LevelID= '{0}' ", EscapeSqlValue(model.Level));
            }
            if (model.State != 99)
            {
                queryWhere.AppendFormat(" AND State = {0}", model.State);
            }
            if (model.Sex >= 0)
            {
                queryWhere.AppendFormat(" and Sex = {0}", model.Sex);
            }
            if (!string.IsNullOrWhiteSpace(model.PlateNumber))
            {
                queryWhere.AppendFormat(" AND PlateNumber like '%{0}%' ", EscapeSqlValue(model.PlateNumber));
            }

            if (!string.IsNullOrWhiteSpace(model.IdentityCode))
            {
                queryWhere.AppendFormat(" and IdentityCode = '{0}'", EscapeSqlValue(model.IdentityCode));
            }

            // The referer text matches partially against the referring member's card ID, name,
            // mobile or external card ID, linked through tbl.Referer.
            if (!string.IsNullOrWhiteSpace(model.Referer))
            {
                queryWhere.AppendFormat(@" and exists (select 1 from tbl_member_card tjr where tjr.Id=tbl.Referer and (tjr.CardID LIKE '%{0}%' OR tjr.CardName LIKE '%{0}%' OR tjr.Mobile LIKE '%{0}%' OR tjr.OutCardID LIKE '%{0}%'))", EscapeSqlValue(model.Referer));
            }
            switch (model.Point_Opt)
            {
                case (int)LogicOperators.More:
                    queryWhere.AppendFormat(" and Point > {0}", model.Point);
                    break;
                case (int)LogicOperators.Less:
                    queryWhere.AppendFormat(" and Point < {0}", model.Point);
                    break;
                case (int)LogicOperators.Equals:
                    queryWhere.AppendFormat(" and Point = {0}", model.Point);
                    break;
                case (int)LogicOperators.MoreOrEquals:
                    queryWhere.AppendFormat(" and Point >= {0}", model.Point);
                    break;
                case (int)LogicOperators.LessOrEquals:
                    queryWhere.AppendFormat(" and Point <= {0}", model.Point);
                    break;
            }
            switch (model.Money_Opt)
            {
                case (int)LogicOperators.More:
                    queryWhere.AppendFormat(" and Money > {0}", model.Money);
                    break;
                case (int)LogicOperators.Less:
                    queryWhere.AppendFormat(" and Money < {0}", model.Money);
                    break;
                case (int)LogicOperators.Equals:
                    queryWhere.AppendFormat(" and Money = {0}", model.Money);
                    break;
                case (int)LogicOperators.MoreOrEquals:
                    queryWhere.AppendFormat(" and Money >= {0}", model.Money);
                    break;
                case (int)LogicOperators.LessOrEquals:
                    queryWhere.AppendFormat(" and Money <= {0}", model.Money);
                    break;
            }
            switch (model.TotalBuy_Opt)
            {
                case (int)LogicOperators.More:
                    queryWhere.AppendFormat(" and TotalBuy > {0}", model.TotalBuy);
                    break;
                case (int)LogicOperators.Less:
                    queryWhere.AppendFormat(" and TotalBuy < {0}", model.TotalBuy);
                    break;
                case (int)LogicOperators.Equals:
                    queryWhere.AppendFormat(" and TotalBuy = {0}", model.TotalBuy);
                    break;
                case (int)LogicOperators.MoreOrEquals:
                    queryWhere.AppendFormat(" and TotalBuy >= {0}", model.TotalBuy);
                    break;
                case (int)LogicOperators.LessOrEquals:
                    queryWhere.AppendFormat(" and TotalBuy <= {0}", model.TotalBuy);
                    break;
            }
            switch (model.TotalPay_Opt)
            {
                case (int)LogicOperators.More:
                    queryWhere.AppendFormat(" and TotalPay > {0}", model.TotalPay);
                    break;
                case (int)LogicOperators.Less:
                    queryWhere.AppendFormat(" and TotalPay < {0}", model.TotalPay);
                    break;
                case (int)LogicOperators.Equals:
                    queryWhere.AppendFormat(" and TotalPay = {0}", model.TotalPay);
                    break;
                case (int)LogicOperators.MoreOrEquals:
                    queryWhere.AppendFormat(" and TotalPay >= {0}", model.TotalPay);
                    break;
                case (int)LogicOperators.LessOrEquals:
                    queryWhere.AppendFormat(" and TotalPay <= {0}", model.TotalPay);
                    break;
            }
            if (!string.IsNullOrWhiteSpace(model.MemTag))
            {
                string[] arrTagId = model.MemTag.Split(',');
                string tagidwhere = string.Empty;
                if (arrTagId != null && arrTagId.Length > 0)
                {
                    for (int i = 0; i < arrTagId.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(tagidwhere))
                        {
                            tagidwhere = tagidwhere + "'" + EscapeSqlValue(arrTagId[i]) + "'";
                        }
                        else
                        {
                            tagidwhere = tagidwhere + ",'" + EscapeSqlValue(arrTagId[i]) + "'";
                        }
                    }
                }
                queryWhere.AppendFormat(" AND Id in(SELECT MemID  FROM tbl_member_memtag WHERE MemTagID IN({0}))", tagidwhere);
            }
            // This query reads IsBindWeChat on the card row instead of wx_member. The value 0
            // selects unbound members, and any other non-negative value selects bound ones.
            if (model.WxIsBind > -1)
            {
                if (model.WxIsBind == 0)
                {
                    queryWhere.Append(" AND IsBindWeChat=0 ");
                }
                else
                {
                    queryWhere.Append(" AND IsBindWeChat=1 ");
                }
            }

            // Each custom-field filter nests inside the previous one, so a member must meet every
            // field's condition. The first template's trailing AND ModelID IN({0}) is filled with
            // the next template, and so on. With fields A and B the result is SELECT ModelID for A
            // ... AND ModelID IN(SELECT ModelID for B ... AND ModelID IN({0})).
            if (fileds.Count > 0)
            {
                int linecount = 1;
                // {0} is the company, {1} the custom field Id, {2} the condition built from the
                // filter value and {3} the nesting slot.
                string cusSql = @"SELECT  `ModelID` FROM `tbl_custom_field_value` WHERE CompId = {0} AND CustomType =1 AND CustomID = '{1}' AND ModelValue {2} {3}";
                foreach (var item in fileds)
                {
                    string cusSqlTemp = string.Format(cusSql, _WorkContext.CompID, EscapeSqlValue(Convert.ToString(item.Id)), BuildCustomValueCondition(item.Value), " AND ModelID IN({0}) ");
                    if (linecount == 1)
                    {
                        cusQuery = cusSqlTemp;
                    }
                    else
                    {
                        cusQuery = string.Format(cusQuery, cusSqlTemp);
                    }
                    linecount++;
                }
                // The loop leaves the innermost slot unfilled, so it is removed here before the
                // result becomes an Id IN condition. With a single field, this removes that
                // field's only slot.
                cusQuery = cusQuery.Replace("AND ModelID IN({0})", "");

                cusQuery = string.Format(" AND Id in ( {0} )", cusQuery);
            }



            #endregion

            // Format runs once here to place the conditions, the custom-field filter and the
            // paging into the template.
            string endSql = string.Format(querysql, queryWhere.ToString(), cusQuery, limitSql);

            // The query runs on the read connection string. The statement returns the page rows
            // and then a total row, and GetPaged fills records.
            return new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<object>(endSql, out records);
        }
    }
}
