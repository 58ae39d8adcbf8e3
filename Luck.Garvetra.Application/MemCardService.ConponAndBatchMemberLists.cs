/*
 * Builds and runs dynamic SQL queries over the member card tables, for one shop context. The first
 * two methods share the same filter logic. Each turns a MemberFilterDto into a WHERE string and
 * wraps a member, account, staff and level join, plus an optional pivot of custom field values, as
 * a derived table aliased o. GetConponMemberListByAll returns whole rows. GetBatchMemberListByAll
 * returns only Ids. GetMemberMobiles returns distinct mobile numbers, and GetRefererInfoByMemID
 * emits a JSON tree of a member and its referer. Every query reads the company and shop ids from
 * _WorkContext and the shop sharing flag from the cached system arguments. EscapeSqlLiteral
 * prepares text values before they are placed inside quoted literals.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// 获取当前营销字段下的会员信息(切割字符串)
        /// </summary>
        /// <param name="memberDto">查询实体</param>
        /// <param name="strWhere">where语句</param>
        /// <returns>会员列表</returns>
        public List<object> GetConponMemberListByAll(MemberFilterDto memberDto, string strWhere)
        {
            // Every query starts from these base conditions: rows of the current company that are
            // not deleted and whose CardID is not '0000'. All later clauses begin with "and" so
            // they can be appended to this.
            StringBuilder strWherecondition = new StringBuilder();
            strWherecondition.Append(string.Format(" IsDelete =0 and CardID <> '0000' and CompID={0} ", _WorkContext.CompID));
            #region 查询条件语句
            // lastBuy stays 0 unless ArriveDay is positive. At 0, neither the CreateTime clause
            // here nor the LastBuy join condition placed into the column template is emitted.
            long lastBuy = 0;
            if (memberDto.ArriveDay > 0)
            {
                // Formatting Now as yyyy-MM-dd and parsing it back gives today at midnight, so the
                // cutoff depends only on the date.
                DateTime dt = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                // The integer divide and multiply by 1,000,000 zero the low six decimal digits of
                // the encoded value. For example, 987654321 becomes 987000000.
                lastBuy = dt.AddDays(-memberDto.ArriveDay).ToLongValue() / 1000000 * 1000000;
            }
            // The cutoff is written as a quoted literal against CreateTime here. The same number
            // is also applied unquoted to LastBuy in the account join below.
            strWherecondition.AppendFormat("{0}", lastBuy > 0 ? " AND CreateTime <'" + lastBuy.ToString() + "'" : "");

            // An Id of 0 or less means no single member filter.
            if (memberDto.Id > 0)
            {
                strWherecondition.AppendFormat(" and Id='{0}'", memberDto.Id);
            }
            SysArgumentsDto sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // The query is limited to the current shop only when the context shop is not MShopID
            // and sharing between shops is not switched on (any value other than 1).
            if (_WorkContext.ShopID != _WorkContext.MShopID && sysArgumentsDto.MemberIsSharedBetweenShop != 1)
            {
                strWherecondition.AppendFormat(" and (ShopID = '{0}')", _WorkContext.ShopID);
            }
            if (!string.IsNullOrEmpty(memberDto.CardID))
            {
                // CardID works as a free search term: it matches an exact card id, or a substring
                // of the name or the mobile. All three use the same escaped text.
                strWherecondition.AppendFormat(" and (CardID = '{0}' or CardName like '%{0}%' or Mobile like '%{0}%') ", EscapeSqlLiteral(memberDto.CardID));
            }
            if (!string.IsNullOrEmpty(memberDto.CardName))
            {
                strWherecondition.AppendFormat(" and CardName like '%{0}%' ", EscapeSqlLiteral(memberDto.CardName));
            }
            // BirthdayMonth of 0 or less disables the month filter.
            if (memberDto.BirthdayMonth > 0)
            {
                strWherecondition.AppendFormat(" and BirthdayMonth = {0}", memberDto.BirthdayMonth);
            }
            // For ShopID, CreateUid and Level, both "0" and blank mean no filter. Level is
            // compared with the LevelId column.
            if (memberDto.ShopID != "0" && !string.IsNullOrWhiteSpace(memberDto.ShopID))
            {
                strWherecondition.AppendFormat(" and ShopID = '{0}'", EscapeSqlLiteral(memberDto.ShopID));
            }
            if (memberDto.CreateUid != "0" && !string.IsNullOrWhiteSpace(memberDto.CreateUid))
            {
                strWherecondition.AppendFormat(" and CreateUid = '{0}'", EscapeSqlLiteral(memberDto.CreateUid));
            }
            if (memberDto.Level != "0" && !string.IsNullOrWhiteSpace(memberDto.Level))
            {
                strWherecondition.AppendFormat(" and LevelId = '{0}'", EscapeSqlLiteral(memberDto.Level));
            }
            // A negative Sex skips the filter, so 0 is a real value to match.
            if (memberDto.Sex >= 0)
            {
                strWherecondition.AppendFormat(" and Sex = {0}", memberDto.Sex);
            }
            // 99 means any state. Every other value, including 0, is matched exactly.
            if (memberDto.State != 99)
            {
                strWherecondition.AppendFormat(" and State = {0}", memberDto.State);
            }
            // Point_Opt is cast to LogicOperators. Only the five comparison members add a clause,
            // so any other value leaves Point unfiltered. The same pattern repeats for Money,
            // TotalBuy and TotalPay, each with its own operator field.
            switch ((Data.Enums.LogicOperators)memberDto.Point_Opt)
            {
                case Data.Enums.LogicOperators.大于:
                    strWherecondition.AppendFormat(" and Point > {0}", memberDto.Point);
                    break;
                case Data.Enums.LogicOperators.小于:
                    strWherecondition.AppendFormat(" and Point < {0}", memberDto.Point);
                    break;
                case Data.Enums.LogicOperators.等于:
                    strWherecondition.AppendFormat(" and Point = {0}", memberDto.Point);
                    break;
                case Data.Enums.LogicOperators.大于等于:
                    strWherecondition.AppendFormat(" and Point >= {0}", memberDto.Point);
                    break;
                case Data.Enums.LogicOperators.小于等于:
                    strWherecondition.AppendFormat(" and Point <= {0}", memberDto.Point);
                    break;
            }
            // Money, like Point, TotalBuy and TotalPay, comes from the account table alias ma and
            // is exposed as a column of the derived table o.
            switch ((Data.Enums.LogicOperators)memberDto.Money_Opt)
            {
                case Data.Enums.LogicOperators.大于:
                    strWherecondition.AppendFormat(" and Money > {0}", memberDto.Money);
                    break;
                case Data.Enums.LogicOperators.小于:
                    strWherecondition.AppendFormat(" and Money < {0}", memberDto.Money);
                    break;
                case Data.Enums.LogicOperators.等于:
                    strWherecondition.AppendFormat(" and Money = {0}", memberDto.Money);
                    break;
                case Data.Enums.LogicOperators.大于等于:
                    strWherecondition.AppendFormat(" and Money >= {0}", memberDto.Money);
                    break;
                case Data.Enums.LogicOperators.小于等于:
                    strWherecondition.AppendFormat(" and Money <= {0}", memberDto.Money);
                    break;
            }
            switch ((Data.Enums.LogicOperators)memberDto.TotalBuy_Opt)
            {
                case Data.Enums.LogicOperators.大于:
                    strWherecondition.AppendFormat(" and TotalBuy > {0}", memberDto.TotalBuy);
                    break;
                case Data.Enums.LogicOperators.小于:
                    strWherecondition.AppendFormat(" and TotalBuy < {0}", memberDto.TotalBuy);
                    break;
                case Data.Enums.LogicOperators.等于:
                    strWherecondition.AppendFormat(" and TotalBuy = {0}", memberDto.TotalBuy);
                    break;
                case Data.Enums.LogicOperators.大于等于:
                    strWherecondition.AppendFormat(" and TotalBuy >= {0}", memberDto.TotalBuy);
                    break;
                case Data.Enums.LogicOperators.小于等于:
                    strWherecondition.AppendFormat(" and TotalBuy <= {0}", memberDto.TotalBuy);
                    break;
            }
            switch ((Data.Enums.LogicOperators)memberDto.TotalPay_Opt)
            {
                case Data.Enums.LogicOperators.大于:
                    strWherecondition.AppendFormat(" and TotalPay > {0}", memberDto.TotalPay);
                    break;
                case Data.Enums.LogicOperators.小于:
                    strWherecondition.AppendFormat(" and TotalPay < {0}", memberDto.TotalPay);
                    break;
                case Data.Enums.LogicOperators.等于:
                    strWherecondition.AppendFormat(" and TotalPay = {0}", memberDto.TotalPay);
                    break;
                case Data.Enums.LogicOperators.大于等于:
                    strWherecondition.AppendFormat(" and TotalPay >= {0}", memberDto.TotalPay);
                    break;
                case Data.Enums.LogicOperators.小于等于:
                    strWherecondition.AppendFormat(" and TotalPay <= {0}", memberDto.TotalPay);
                    break;
            }

            // MemTag is a comma-separated list of tag ids. It keeps members that have at least one
            // of those tags in tbl_member_memtag.
            if (!string.IsNullOrWhiteSpace(memberDto.MemTag))
            {
                string[] arr = memberDto.MemTag.Split(',');
                string tagStr = string.Empty;
                if (arr.Length > 0)
                {
                    // Each piece is escaped, quoted and joined with commas. For example, "3,7"
                    // becomes '3','7'. Empty pieces become '' and are still included.
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(tagStr))
                        {
                            tagStr += "'" + EscapeSqlLiteral(arr[i]) + "'";
                        }
                        else
                        {
                            tagStr += ",'" + EscapeSqlLiteral(arr[i]) + "'";
                        }
                    }
                }
                strWherecondition.AppendFormat(" AND Id in(SELECT MemID  FROM tbl_member_memtag WHERE MemTagID IN({0}))", tagStr);
            }
            // Creation dates go through ToLongValue, while PassDate below uses ToShortValue, so
            // the two columns are compared in different encodings.
            if (memberDto.CreateTime_BTime.HasValue)
            {
                strWherecondition.AppendFormat(" and CreateTime >= {0}", Convert.ToDateTime(memberDto.CreateTime_BTime).ToLongValue());
            }
            if (memberDto.CreateTime_ETime.HasValue)
            {
                // Adding one day and using a strict less-than makes the end date inclusive of its
                // whole day. For example, an end of the 5th keeps everything before the 6th.
                strWherecondition.AppendFormat(" and CreateTime < {0}", Convert.ToDateTime(memberDto.CreateTime_ETime).AddDays(1).ToLongValue());
            }
            if (memberDto.PassDate_BTime.HasValue)
            {
                // PassDate bounds follow the same half-open pattern as CreateTime, but use the
                // short encoding.
                strWherecondition.AppendFormat(" and PassDate >= {0}", Convert.ToDateTime(memberDto.PassDate_BTime).ToShortValue());
            }
            if (memberDto.PassDate_ETime.HasValue)
            {
                strWherecondition.AppendFormat(" and PassDate < {0}", Convert.ToDateTime(memberDto.PassDate_ETime).AddDays(1).ToShortValue());
            }
            #endregion
            // strWhere is appended as is after the generated conditions and before the ORDER BY.
            // It must therefore start with its own connective, such as " and ...".
            if (!string.IsNullOrWhiteSpace(strWhere))
            {
                strWherecondition.Append(strWhere);
            }
            #region
            // The ordering text travels at the end of the condition string that is passed to the
            // query helper.
            strWherecondition.Append(" order by Id desc");
            List<object> list = new List<object>();
            // Template placeholders: {0} is the company id, {1} adds extra select columns, {2}
            // adds the custom field join, and {3} adds the LastBuy condition to the account join.
            // Because the account join is INNER, members without an account row, or failing {3},
            // are dropped.
            string column = @"(SELECT m.Id,m.CardID,m.CardName,m.Mobile,m.LevelID,m.ShopID,m.Sex,m.IdentityCode,m.BirthdayType,m.BirthdayYear,m.BirthdayMonth,m.BirthdayDay,m.State,m.PassDate,m.Referer,m.RefererCardID,m.RefererName,m.ExtTree,m.Staff,f.StaffName,m.CreateUid,m.Address,m.Avatar,m.Remark,m.CreateTime,m.IsDelete,m.CompID,m.CardMoney,m.PlateNumber,m.RegSource,m.OutCardID,m.IsBindWeChat,ma.RemainingCount,ma.Money,ma.Point,ma.TotalPay,ma.TotalPoint,ma.TotalBuy,ma.TotalCount {1} FROM
    (SELECT * FROM tbl_member_card WHERE CompID = {0} AND IsDelete = 0 AND CardID!='0000') m
    INNER JOIN tbl_member_account ma ON m.CompID=ma.CompID AND m.Id=ma.MemID {3}
    LEFT JOIN tbl_staff f ON m.CompID = f.CompID AND m.Staff = f.Id
    LEFT JOIN tbl_member_level ml ON ml.Id = LevelID {2}) o ";
            // Only company custom fields of Type 1 that are not deleted, are custom, and are in
            // use take part. Each of them becomes one extra column.
            var customfiled = new CustomFieldsService(_WorkContext).GetAllList(false).Where(p => p.CompID == _WorkContext.CompID && p.Type == 1 && p.IsDelete == 0 && p.IsCustom == 1 && p.IsUsed == 1);
            if (customfiled.Any())
            {
                var sb = new StringBuilder();
                // This subquery pivots custom field values into one row per member, keyed by
                // ModelID.
                sb.Append("  Select s.Id as ModelID");
                foreach (var custom in customfiled)
                {
                    sb.Append(", ");
                    // For each field, MAX over a CASE picks that member's value for the field name
                    // and falls back to an empty string. The column alias is the escaped field
                    // name.
                    sb.AppendFormat("MAX(CASE cf.FieldName WHEN '{0}' THEN cv.ModelValue ELSE '' END) as '{0}'", EscapeSqlLiteral(custom.FieldName));
                }
                // Because this is a LEFT JOIN on d.ModelID = m.id, members with no custom values
                // are kept, and their custom columns are null.
                string fieldsql = $"left join ({sb.ToString()}  From tbl_member_card  s   Left Join tbl_custom_field_value cv On s.Id = cv.ModelId   Left Join tbl_custom_fields cf On cf.Id= cv.CustomID where s.CompID={_WorkContext.CompID} and cv.CompID={_WorkContext.CompID} and cv.CustomType=1  and cf.CompID={_WorkContext.CompID} and cf.Type=1  Group by s.Id) d on d.ModelID = m.id";
                // ", d.*" pulls in every pivoted column, which includes ModelID.
                column = string.Format(column, _WorkContext.CompID, ", d.*", fieldsql, lastBuy > 0 ? " and LastBuy<" + lastBuy.ToString() : "");
            }
            else
            {
                // With no active custom fields, the extra column and join placeholders are left
                // empty. The LastBuy condition is still applied.
                column = string.Format(column, _WorkContext.CompID, "", "", lastBuy > 0 ? " and LastBuy<" + lastBuy.ToString() : "");
            }
            // The helper receives the derived table text and the condition string separately, and
            // the rows come back as untyped objects.
            list = _GarvetraDapperHelper.Instance.Get<object>(column, strWherecondition.ToString()).ToList();
            return list;
            #endregion
        }

        /// <summary>
        /// 获取当前营销字段下的会员信息(切割字符串)
        /// </summary>
        /// <param name="memberDto">查询实体</param>
        /// <param name="strWhere">where语句</param>
        /// <returns>会员列表</returns>
        public List<string> GetBatchMemberListByAll(MemberFilterDto memberDto, string strWhere)
        {
            // The filter is built exactly as in GetConponMemberListByAll. Any change there has to
            // be repeated here to keep the two result sets consistent.
            StringBuilder strWherecondition = new StringBuilder();
            strWherecondition.Append(string.Format(" IsDelete =0 and CardID <> '0000' and CompID={0} ", _WorkContext.CompID));
            #region 查询条件语句
            // lastBuy follows the same midnight and truncation steps, and feeds both the
            // CreateTime clause and the LastBuy join condition.
            long lastBuy = 0;
            if (memberDto.ArriveDay > 0)
            {
                DateTime dt = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                lastBuy = dt.AddDays(-memberDto.ArriveDay).ToLongValue() / 1000000 * 1000000;
            }
            strWherecondition.AppendFormat("{0}", lastBuy > 0 ? " AND CreateTime <'" + lastBuy.ToString() + "'" : "");
            if (memberDto.Id > 0)
            {
                strWherecondition.AppendFormat(" and Id='{0}'", memberDto.Id);
            }
            // The shop restriction matches the first method: it limits results to the current shop
            // only when the shop is not MShopID and sharing is not 1.
            SysArgumentsDto sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            if (_WorkContext.ShopID != _WorkContext.MShopID && sysArgumentsDto.MemberIsSharedBetweenShop != 1)
            {
                strWherecondition.AppendFormat(" and (ShopID = '{0}')", _WorkContext.ShopID);
            }
            if (!string.IsNullOrEmpty(memberDto.CardID))
            {
                strWherecondition.AppendFormat(" and (CardID = '{0}' or CardName like '%{0}%' or Mobile like '%{0}%') ", EscapeSqlLiteral(memberDto.CardID));
            }
            if (!string.IsNullOrEmpty(memberDto.CardName))
            {
                strWherecondition.AppendFormat(" and CardName like '%{0}%' ", EscapeSqlLiteral(memberDto.CardName));
            }
            if (memberDto.BirthdayMonth > 0)
            {
                strWherecondition.AppendFormat(" and BirthdayMonth = {0}", memberDto.BirthdayMonth);
            }
            if (memberDto.ShopID != "0" && !string.IsNullOrWhiteSpace(memberDto.ShopID))
            {
                strWherecondition.AppendFormat(" and ShopID = '{0}'", EscapeSqlLiteral(memberDto.ShopID));
            }
            if (memberDto.CreateUid != "0" && !string.IsNullOrWhiteSpace(memberDto.CreateUid))
            {
                strWherecondition.AppendFormat(" and CreateUid = '{0}'", EscapeSqlLiteral(memberDto.CreateUid));
            }
            if (memberDto.Level != "0" && !string.IsNullOrWhiteSpace(memberDto.Level))
            {
                strWherecondition.AppendFormat(" and LevelId = '{0}'", EscapeSqlLiteral(memberDto.Level));
            }
            if (memberDto.Sex >= 0)
            {
                strWherecondition.AppendFormat(" and Sex = {0}", memberDto.Sex);
            }
            if (memberDto.State != 99)
            {
                strWherecondition.AppendFormat(" and State = {0}", memberDto.State);
            }
            // The comparison switches behave as in the first method. Unknown operator values add
            // no clause.
            switch ((Data.Enums.LogicOperators)memberDto.Point_Opt)
            {
                case Data.Enums.LogicOperators.大于:
                    strWherecondition.AppendFormat(" and Point > {0}", memberDto.Point);
                    break;
                case Data.Enums.LogicOperators.小于:
                    strWherecondition.AppendFormat(" and Point < {0}", memberDto.Point);
                    break;
                case Data.Enums.LogicOperators.等于:
                    strWherecondition.AppendFormat(" and Point = {0}", memberDto.Point);
                    break;
                case Data.Enums.LogicOperators.大于等于:
                    strWherecondition.AppendFormat(" and Point >= {0}", memberDto.Point);
                    break;
                case Data.Enums.LogicOperators.小于等于:
                    strWherecondition.AppendFormat(" and Point <= {0}", memberDto.Point);
                    break;
            }
            switch ((Data.Enums.LogicOperators)memberDto.Money_Opt)
            {
                case Data.Enums.LogicOperators.大于:
                    strWherecondition.AppendFormat(" and Money > {0}", memberDto.Money);
                    break;
                case Data.Enums.LogicOperators.小于:
                    strWherecondition.AppendFormat(" and Money < {0}", memberDto.Money);
                    break;
                case Data.Enums.LogicOperators.等于:
                    strWherecondition.AppendFormat(" and Money = {0}", memberDto.Money);
                    break;
                case Data.Enums.LogicOperators.大于等于:
                    strWherecondition.AppendFormat(" and Money >= {0}", memberDto.Money);
                    break;
                case Data.Enums.LogicOperators.小于等于:
                    strWherecondition.AppendFormat(" and Money <= {0}", memberDto.Money);
                    break;
            }
            switch ((Data.Enums.LogicOperators)memberDto.TotalBuy_Opt)
            {
                case Data.Enums.LogicOperators.大于:
                    strWherecondition.AppendFormat(" and TotalBuy > {0}", memberDto.TotalBuy);
                    break;
                case Data.Enums.LogicOperators.小于:
                    strWherecondition.AppendFormat(" and TotalBuy < {0}", memberDto.TotalBuy);
                    break;
                case Data.Enums.LogicOperators.等于:
                    strWherecondition.AppendFormat(" and TotalBuy = {0}", memberDto.TotalBuy);
                    break;
                case Data.Enums.LogicOperators.大于等于:
                    strWherecondition.AppendFormat(" and TotalBuy >= {0}", memberDto.TotalBuy);
                    break;
                case Data.Enums.LogicOperators.小于等于:
                    strWherecondition.AppendFormat(" and TotalBuy <= {0}", memberDto.TotalBuy);
                    break;
            }
            switch ((Data.Enums.LogicOperators)memberDto.TotalPay_Opt)
            {
                case Data.Enums.LogicOperators.大于:
                    strWherecondition.AppendFormat(" and TotalPay > {0}", memberDto.TotalPay);
                    break;
                case Data.Enums.LogicOperators.小于:
                    strWherecondition.AppendFormat(" and TotalPay < {0}", memberDto.TotalPay);
                    break;
                case Data.Enums.LogicOperators.等于:
                    strWherecondition.AppendFormat(" and TotalPay = {0}", memberDto.TotalPay);
                    break;
                case Data.Enums.LogicOperators.大于等于:
                    strWherecondition.AppendFormat(" and TotalPay >= {0}", memberDto.TotalPay);
                    break;
                case Data.Enums.LogicOperators.小于等于:
                    strWherecondition.AppendFormat(" and TotalPay <= {0}", memberDto.TotalPay);
                    break;
            }

            // The tag list is turned into a quoted, comma-joined IN list in the same way as in the
            // first method.
            if (!string.IsNullOrWhiteSpace(memberDto.MemTag))
            {
                string[] arr = memberDto.MemTag.Split(',');
                string tagStr = string.Empty;
                if (arr.Length > 0)
                {
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(tagStr))
                        {
                            tagStr += "'" + EscapeSqlLiteral(arr[i]) + "'";
                        }
                        else
                        {
                            tagStr += ",'" + EscapeSqlLiteral(arr[i]) + "'";
                        }
                    }
                }
                strWherecondition.AppendFormat(" AND Id in(SELECT MemID  FROM tbl_member_memtag WHERE MemTagID IN({0}))", tagStr);
            }
            if (memberDto.CreateTime_BTime.HasValue)
            {
                strWherecondition.AppendFormat(" and CreateTime >= {0}", Convert.ToDateTime(memberDto.CreateTime_BTime).ToLongValue());
            }
            if (memberDto.CreateTime_ETime.HasValue)
            {
                strWherecondition.AppendFormat(" and CreateTime < {0}", Convert.ToDateTime(memberDto.CreateTime_ETime).AddDays(1).ToLongValue());
            }
            if (memberDto.PassDate_BTime.HasValue)
            {
                strWherecondition.AppendFormat(" and PassDate >= {0}", Convert.ToDateTime(memberDto.PassDate_BTime).ToShortValue());
            }
            if (memberDto.PassDate_ETime.HasValue)
            {
                strWherecondition.AppendFormat(" and PassDate < {0}", Convert.ToDateTime(memberDto.PassDate_ETime).AddDays(1).ToShortValue());
            }
            #endregion
            // The caller's extra conditions go in after the built filter and before ORDER BY, so
            // they need a leading connective.
            if (!string.IsNullOrWhiteSpace(strWhere))
            {
                strWherecondition.Append(strWhere);
            }
            #region
            strWherecondition.Append(" order by Id desc");
            // The derived table template and its four placeholders are identical to the first
            // method's.
            string column = @"(SELECT m.Id,m.CardID,m.CardName,m.Mobile,m.LevelID,m.ShopID,m.Sex,m.IdentityCode,m.BirthdayType,m.BirthdayYear,m.BirthdayMonth,m.BirthdayDay,m.State,m.PassDate,m.Referer,m.RefererCardID,m.RefererName,m.ExtTree,m.Staff,f.StaffName,m.CreateUid,m.Address,m.Avatar,m.Remark,m.CreateTime,m.IsDelete,m.CompID,m.CardMoney,m.PlateNumber,m.RegSource,m.OutCardID,m.IsBindWeChat,ma.RemainingCount,ma.Money,ma.Point,ma.TotalPay,ma.TotalPoint,ma.TotalBuy,ma.TotalCount {1} FROM
    (SELECT * FROM tbl_member_card WHERE CompID = {0} AND IsDelete = 0 AND CardID!='0000') m
    INNER JOIN tbl_member_account ma ON m.CompID=ma.CompID AND m.Id=ma.MemID {3}
    LEFT JOIN tbl_staff f ON m.CompID = f.CompID AND m.Staff = f.Id
    LEFT JOIN tbl_member_level ml ON ml.Id = LevelID {2}) o ";
            // The same active custom field set is pivoted in here, so both methods filter over the
            // same columns.
            var customfiled = new CustomFieldsService(_WorkContext).GetAllList(false).Where(p => p.CompID == _WorkContext.CompID && p.Type == 1 && p.IsDelete == 0 && p.IsCustom == 1 && p.IsUsed == 1);
            if (customfiled.Any())
            {
                var sb = new StringBuilder();
                sb.Append("  Select s.Id as ModelID");
                foreach (var custom in customfiled)
                {
                    sb.Append(", ");
                    sb.AppendFormat("MAX(CASE cf.FieldName WHEN '{0}' THEN cv.ModelValue ELSE '' END) as '{0}'", EscapeSqlLiteral(custom.FieldName));
                }
                string fieldsql = $"left join ({sb.ToString()}  From tbl_member_card  s   Left Join tbl_custom_field_value cv On s.Id = cv.ModelId   Left Join tbl_custom_fields cf On cf.Id= cv.CustomID where s.CompID={_WorkContext.CompID} and cv.CompID={_WorkContext.CompID} and cv.CustomType=1  and cf.CompID={_WorkContext.CompID} and cf.Type=1  Group by s.Id) d on d.ModelID = m.id";
                column = string.Format(column, _WorkContext.CompID, ", d.*", fieldsql, lastBuy > 0 ? " and LastBuy<" + lastBuy.ToString() : "");
            }
            else
            {
                column = string.Format(column, _WorkContext.CompID, "", "", lastBuy > 0 ? " and LastBuy<" + lastBuy.ToString() : "");
            }
            // Unlike the first method, this asks the helper for the "Id" column only and returns
            // each value as a string.
            return _GarvetraDapperHelper.Instance.Get<string>(column, strWherecondition.ToString(), new string[] { "Id" }).ToList();
            #endregion
        }

        /// <summary>
        /// 一体查询会员的所有手机号
        /// </summary>
        /// <returns></returns>
        public string[] GetMemberMobiles(MemberMobilesFilterDto model)
        {
            #region 查询条件
            // This method builds its whole SELECT itself and uses different parameters from
            // MemberFilterDto.
            StringBuilder sb = new StringBuilder();
            sb.Append(" select DISTINCT mc.Mobile from tbl_member_card mc ");
            // Only members with a non-empty mobile and a non-empty LevelID are included. DISTINCT
            // collapses members who share a mobile.
            sb.AppendFormat(" where mc.IsDelete=0 and mc.CardID <> '0000' and mc.Mobile!='' and mc.LevelID != '' and mc.CompID={0}  ", _WorkContext.CompID);
            SysArgumentsDto sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // The shop rule is wider here than in the other methods: when it applies, it keeps
            // members of either the current shop or MShopID.
            if (_WorkContext.ShopID != _WorkContext.MShopID && sysArgumentsDto.MemberIsSharedBetweenShop != 1)
            {
                sb.AppendFormat(" and (mc.ShopID='{0}' or mc.ShopID='{1}' ) ", _WorkContext.ShopID,_WorkContext.MShopID);
            }
            #endregion
            StringBuilder strWherecondition = new StringBuilder();
            strWherecondition.Append(sb.ToString());
            #region if 参数
            // Empty LevelID and ShopID mean no filter. A model ShopID narrows the results further,
            // inside the shop rule above.
            if (!string.IsNullOrEmpty(model.LevelID))
            {
                strWherecondition.AppendFormat(" and mc.LevelID = '{0}' ", EscapeSqlLiteral(model.LevelID));
            }
            if (!string.IsNullOrEmpty(model.ShopID))
            {
                strWherecondition.AppendFormat(" and mc.ShopID = '{0}' ", EscapeSqlLiteral(model.ShopID));
            }
            // State is nullable, so null skips the filter and 0 is matched.
            if (model.State != null)
            {
                strWherecondition.AppendFormat(" and mc.State = {0} ", model.State.Value);
            }
            // These bounds are written into the SQL unchanged, so the caller must pass values in
            // the column's own encoding. Zero or negative disables each bound.
            if (model.CreateTime_BTime > 0)
            {
                strWherecondition.AppendFormat(" and mc.CreateTime >= {0} ", model.CreateTime_BTime);
            }
            if (model.CreateTime_ETime > 0)
            {
                // Both end bounds here use <=, unlike the half-open ranges in the other methods.
                strWherecondition.AppendFormat(" and mc.CreateTime <= {0} ", model.CreateTime_ETime);
            }
            if (model.PassDate_BTime > 0)
            {
                strWherecondition.AppendFormat(" and mc.PassDate >= {0} ", model.PassDate_BTime);
            }
            if (model.PassDate_ETime > 0)
            {
                strWherecondition.AppendFormat(" and mc.PassDate <= {0} ", model.PassDate_ETime);
            }
            #endregion
            // The helper gets a complete statement, and only the Mobile values of the mapped rows
            // are returned.
            return _GarvetraDapperHelper.Instance.Get<MemberMobilesDto>(strWherecondition.ToString()).Select(p=>p.Mobile).ToArray();
        }



        /// <summary>
        /// 根据mem返回推荐人树
        /// </summary>
        /// <returns></returns>
        public string GetRefererInfoByMemID(string Id)
        {
            // If no member has this Id, nothing is appended and the method returns an empty string
            // rather than JSON.
            MemCard historyMemCard = this.GetByID(Id);
            StringBuilder sbJson = new StringBuilder();
            MemberLevelService memberLevelService = new MemberLevelService(_WorkContext);
            var shopInfoService = new ShopInfoService(_WorkContext);
            MemberAccountService memberAccountService = new MemberAccountService(_WorkContext);
            if (historyMemCard != null)
            {
                sbJson.Append("{");
                sbJson.Append("\"data\":");
                sbJson.Append("[");
                // Only the direct referer is looked up. Higher ancestors are not walked.
                MemCard oldMemCard1 = this.GetByID(historyMemCard.Referer);
                if (oldMemCard1 != null)
                {
                    var levelDto = memberLevelService.GetByID(oldMemCard1.LevelID);
                    var shopInfo = shopInfoService.GetByID(oldMemCard1.ShopID);
                    var levelname = "";
                    var shopName = "";
                    var account = memberAccountService.GetByMemID(oldMemCard1.Id);
                    if (levelDto != null)
                    {
                        levelname = levelDto.LevelName;
                    }
                    if (shopInfo != null)
                    {
                        shopName = shopInfo.ShopName;
                    }
                    sbJson.Append("{");
                    // The referer is the root node, with pid 0. Text fields pass through
                    // JavaScriptStringEncode so they can sit inside JSON quotes. Sex 0 maps to 女,
                    // 1 to 男 and any other value to 保密, each localized by I18n.T. Money is
                    // formatted with two decimals and Point with three.
                    sbJson.AppendFormat("\"id\":\"{0}\",\"pid\":\"{1}\",\"CardID\":\"{2}\",\"CardName\":\"{3}\",\"Level\":\"{4}\",\"Sex\":\"{5} \",\"Mobile\":\"{6}\",\"ShopName\":\"{7}\",\"Money\":\"{8}\",\"Point\":\"{9}\",\"RefererCardID\":\"{10}\"", oldMemCard1.Id, 0, System.Web.HttpUtility.JavaScriptStringEncode(oldMemCard1.CardID), System.Web.HttpUtility.JavaScriptStringEncode(oldMemCard1.CardName), System.Web.HttpUtility.JavaScriptStringEncode(levelname), oldMemCard1.Sex.Equals(0) ? I18n.T("女") : oldMemCard1.Sex.Equals(1) ? I18n.T("男") : I18n.T("保密"), System.Web.HttpUtility.JavaScriptStringEncode(oldMemCard1.Mobile), System.Web.HttpUtility.JavaScriptStringEncode(shopName), account.Money.ToString("f2"), account.Point.ToString("f3"), System.Web.HttpUtility.JavaScriptStringEncode(oldMemCard1.RefererCardID));
                    // The trailing comma separates the referer node from the member node that
                    // follows.
                    sbJson.Append("},");
                    // The member node repeats the same field lookups, with missing level or shop
                    // names turning into empty strings.
                    var historyLevelDto = memberLevelService.GetByID(historyMemCard.LevelID);
                    var historyShopInfo = shopInfoService.GetByID(historyMemCard.ShopID);
                    var historylevelname = "";
                    var historyShopName = "";
                    var historyAccount = memberAccountService.GetByMemID(historyMemCard.Id);
                    if (historyLevelDto != null)
                    {
                        historylevelname = historyLevelDto.LevelName;
                    }
                    if (historyShopInfo != null)
                    {
                        historyShopName = historyShopInfo.ShopName;
                    }
                    sbJson.Append("{");
                    // Here pid is the member's Referer, which links this node under the root
                    // written above.
                    sbJson.AppendFormat("\"id\":\"{0}\",\"pid\":\"{1}\",\"CardID\":\"{2}\",\"CardName\":\"{3}\",\"Level\":\"{4}\",\"Sex\":\"{5} \",\"Mobile\":\"{6}\",\"ShopName\":\"{7}\",\"Money\":\"{8}\",\"Point\":\"{9}\",\"RefererCardID\":\"{10}\"", historyMemCard.Id, historyMemCard.Referer, System.Web.HttpUtility.JavaScriptStringEncode(historyMemCard.CardID), System.Web.HttpUtility.JavaScriptStringEncode(historyMemCard.CardName), System.Web.HttpUtility.JavaScriptStringEncode(historylevelname), historyMemCard.Sex.Equals(0) ? I18n.T("女") : historyMemCard.Sex.Equals(1) ? I18n.T("男") : I18n.T("保密"), System.Web.HttpUtility.JavaScriptStringEncode(historyMemCard.Mobile), System.Web.HttpUtility.JavaScriptStringEncode(historyShopName), historyAccount.Money.ToString("f2"), historyAccount.Point.ToString("f3"), System.Web.HttpUtility.JavaScriptStringEncode(historyMemCard.RefererCardID));
                    sbJson.Append("}");
                    // The children's JSON is appended directly after the member's closing brace
                    // with no separator. GetRefererTreeChildJson starts at depth 1.
                    sbJson.Append(this.GetRefererTreeChildJson(historyMemCard, 1));
                }
                else
                {
                    // When the referer cannot be loaded, the member itself becomes the root, with
                    // pid 0.
                    var historyLevelDto = memberLevelService.GetByID(historyMemCard.LevelID);
                    var historyShopInfo = shopInfoService.GetByID(historyMemCard.ShopID);
                    var historylevelname = "";
                    var historyShopName = "";
                    var historyAccount = memberAccountService.GetByMemID(historyMemCard.Id);
                    if (historyLevelDto != null)
                    {
                        historylevelname = historyLevelDto.LevelName;
                    }
                    if (historyShopInfo != null)
                    {
                        historyShopName = historyShopInfo.ShopName;
                    }
                    sbJson.Append("{");
                    sbJson.AppendFormat("\"id\":\"{0}\",\"pid\":\"{1}\",\"CardID\":\"{2}\",\"CardName\":\"{3}\",\"Level\":\"{4}\",\"Sex\":\"{5} \",\"Mobile\":\"{6}\",\"ShopName\":\"{7}\",\"Money\":\"{8}\",\"Point\":\"{9}\",\"RefererCardID\":\"{10}\"", historyMemCard.Id, 0, System.Web.HttpUtility.JavaScriptStringEncode(historyMemCard.CardID), System.Web.HttpUtility.JavaScriptStringEncode(historyMemCard.CardName), System.Web.HttpUtility.JavaScriptStringEncode(historylevelname), historyMemCard.Sex.Equals(0) ? I18n.T("女") : historyMemCard.Sex.Equals(1) ? I18n.T("男") : I18n.T("保密"), System.Web.HttpUtility.JavaScriptStringEncode(historyMemCard.Mobile), System.Web.HttpUtility.JavaScriptStringEncode(historyShopName), historyAccount.Money.ToString("f2"), historyAccount.Point.ToString("f3"), System.Web.HttpUtility.JavaScriptStringEncode(historyMemCard.RefererCardID));
                    sbJson.Append("}");
                    // Children are added in the same way as in the referer branch, so the subtree
                    // shape does not depend on whether a referer exists.
                    sbJson.Append(this.GetRefererTreeChildJson(historyMemCard, 1));
                }
                // This closes both the data array and the outer object opened before the branch.
                sbJson.Append("]}");
            }

            return sbJson.ToString();
        }

        /// <summary>
        /// 转义SQL字符串常量中的特殊字符
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Backslashes are doubled, then single quotes are doubled. For example, O'Ne\ becomes
            // O''Ne\\. A null input returns null, and AppendFormat writes a null argument as empty
            // text.
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
