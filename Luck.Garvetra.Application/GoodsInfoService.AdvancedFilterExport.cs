/*
 * Builds SQL text for exporting goods or gift lists and saves it as a pending export task; nothing
 * here runs the query. GetGoodsListByExport_Plan picks a WHERE clause by filter mode. The modes
 * are a tenant and keyword filter, a current-shop type filter, a low-stock filter, or the clause
 * built by GetAdvancedFilterConditions. It then wraps that clause in a SELECT whose columns and
 * captions depend on gift mode, role permissions and the tenant's custom fields.
 * GetAdvancedFilterConditions joins DTO criteria with AND and, when custom-field parameters exist,
 * nests a ModelID subquery from GetCustomFieldsFilterConditions. Custom values live in
 * tbl_custom_field_value, pivoted so each field becomes a column named C plus its Id.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.Data.Enums;
using System.Transactions;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Redis;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Utils.Printer;
using System.Collections;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using Luck.Common.Log4Net;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService : ServiceBase
    {
        /// <summary>
        /// Returns a bare WHERE body with no leading AND or WHERE keyword, because the caller drops
        /// it straight into a "where {1}" template. Every clause after the first three is prefixed
        /// with " AND ", so the clauses simply stack. The fields list is the tenant's custom-field
        /// definitions and is passed through to the custom-field subquery.
        /// </summary>
        private string GetAdvancedFilterConditions(
            GoodsAdvancedFilterDto filterDto, int IsGift
            , IDictionary<String, String> parameters
            , List<CustomFieldsOutputDto> fields)
        {
            var condition = new StringBuilder();

            // Tenant, non-deleted and gift/goods filters always come first, so the result is never
            // empty even when every DTO field is blank.
            condition.AppendFormat("CompID = {0}", _WorkContext.CompID);
            condition.Append(" AND ");
            condition.Append("IsDelete = 0");
            condition.Append(" AND ");
            condition.AppendFormat("IsGift = {0}", IsGift);

            var sysargs = new SysArgumentService(this._WorkContext).GetCacheByCompID();
            // Limits rows to the main shop and the current shop only when goods are not shared
            // between shops and the user is in a non-main shop. If the settings cache returns
            // null, no shop limit is added.
            if (sysargs != null && sysargs.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                condition.AppendFormat(" AND (ShopID= {0} OR ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
            }


            if (!String.IsNullOrEmpty(filterDto.GoodsName))
            {
                condition.Append(" AND ");
                // One search term is matched as a substring against name, code and name code at
                // once. The three LIKEs are ORed inside parentheses so they act as a single AND
                // term.
                condition.AppendFormat("(GoodsName LIKE '%{0}%' OR GoodsCode  LIKE '%{0}%' OR NameCode  LIKE '%{0}%')", EscapeSqlValue(filterDto.GoodsName));

            }
            // The value "0" is treated the same as no class.
            if (!String.IsNullOrEmpty(filterDto.GoodsClass) && filterDto.GoodsClass != "0")
            {
                // Collects the Ids of direct child classes of the chosen class, then adds the
                // chosen class itself. For example, class A with children B and C gives GoodsClass
                // in ('B','C','A'). Only one level of children is looked up.
                var goodsClassCodes = _GoodsClassRepository.Get(m => m.ParentID == filterDto.GoodsClass && m.CompID == _WorkContext.CompID).Select(m => m.Id).ToList();
                goodsClassCodes.Add(EscapeSqlValue(filterDto.GoodsClass));
                condition.Append(" AND ");
                condition.AppendFormat("GoodsClass in ('{0}')", goodsClassCodes.Join("','"));
            }
            // GoodsType values map as follows. 1 means type 1 that is neither weighable nor has
            // specs. 2 and 3 filter on the type directly. 4 means any weighable item. 5 means any
            // item with specs. Any other positive value adds nothing.
            if (filterDto.GoodsType > 0)
            {
                if (filterDto.GoodsType == 1)
                {
                    condition.AppendFormat(" AND GoodsType = {0} AND IsWeighable=0 AND SpecsType=0 ", filterDto.GoodsType);
                }
                else if (filterDto.GoodsType == 2 || filterDto.GoodsType == 3)
                {
                    condition.AppendFormat(" AND GoodsType = {0}", filterDto.GoodsType);
                }
                else if (filterDto.GoodsType == 4)
                {
                    condition.Append(" AND IsWeighable = 1");
                }
                else if (filterDto.GoodsType == 5)
                {
                    condition.Append(" AND SpecsType = 1");
                }
            }
            //门店
            if (!string.IsNullOrWhiteSpace(filterDto.ShopID))
            {
                condition.Append(" AND ");
                condition.AppendFormat("ShopID = '{0}'", EscapeSqlValue(filterDto.ShopID));
            }
            //创建人   "返回该商户创建的商品";
            if (!string.IsNullOrWhiteSpace(filterDto.MasterID))
            {
                condition.Append(" AND ");
                condition.AppendFormat("CreateUid = '{0}'", EscapeSqlValue(filterDto.MasterID));
            }
            // Gifts are filtered by exchange points only, and goods by price and minimum discount
            // only. An operator value that matches none of the five LogicOperators cases, such as
            // 0, adds no clause.
            if (IsGift == 1)
            {
                //礼品的积分
                switch (filterDto.ExchangePoint_Opt)
                {
                    case ((int)LogicOperators.Greater):
                        condition.AppendFormat(" AND ExchangePoint > {0}", filterDto.ExchangePoint);
                        break;
                    case ((int)LogicOperators.Less):
                        condition.AppendFormat(" AND ExchangePoint < {0}", filterDto.ExchangePoint);
                        break;
                    case ((int)LogicOperators.Equal):
                        condition.AppendFormat(" AND ExchangePoint = {0}", filterDto.ExchangePoint);
                        break;
                    case ((int)LogicOperators.GreaterOrEqual):
                        condition.AppendFormat(" AND ExchangePoint >= {0}", filterDto.ExchangePoint);
                        break;
                    case ((int)LogicOperators.LessOrEqual):
                        condition.AppendFormat(" AND ExchangePoint <= {0}", filterDto.ExchangePoint);
                        break;
                }
            }
            else
            {
                #region 商品的价格
                switch (filterDto.Price_Opt)
                {
                    case ((int)LogicOperators.Greater):
                        condition.AppendFormat(" AND Price > {0}", filterDto.Price);
                        break;
                    case ((int)LogicOperators.Less):
                        condition.AppendFormat(" AND Price < {0}", filterDto.Price);
                        break;
                    case ((int)LogicOperators.Equal):
                        condition.AppendFormat(" AND Price = {0}", filterDto.Price);
                        break;
                    case ((int)LogicOperators.GreaterOrEqual):
                        condition.AppendFormat(" AND Price >= {0}", filterDto.Price);
                        break;
                    case ((int)LogicOperators.LessOrEqual):
                        condition.AppendFormat(" AND Price <= {0}", filterDto.Price);
                        break;

                }
                #endregion
                //折扣

                #region 商品的最低折扣
                switch (filterDto.MinDiscount_Opt)
                {
                    case ((int)LogicOperators.Greater):
                        condition.AppendFormat(" AND MinDiscount > {0}", filterDto.MinDiscount);
                        break;
                    case ((int)LogicOperators.Less):
                        condition.AppendFormat(" AND MinDiscount < {0}", filterDto.MinDiscount);
                        break;
                    case ((int)LogicOperators.Equal):
                        condition.AppendFormat(" AND MinDiscount = {0}", filterDto.MinDiscount);
                        break;
                    case ((int)LogicOperators.GreaterOrEqual):
                        condition.AppendFormat(" AND MinDiscount >= {0}", filterDto.MinDiscount);
                        break;
                    case ((int)LogicOperators.LessOrEqual):
                        condition.AppendFormat(" AND MinDiscount <= {0}", filterDto.MinDiscount);
                        break;
                }
                #endregion
            }

            if (filterDto.CreateTime_BTime.HasValue)
            {
                // The start date is compared as ToLongValue of the date itself, so CreateTime is
                // treated as a numeric value.
                condition.AppendFormat(" AND CreateTime >= {0}", Convert.ToDateTime(filterDto.CreateTime_BTime).ToLongValue());
            }
            if (filterDto.CreateTime_ETime.HasValue)
            {
                // One day is added to the end date and compared with a strict <, so the whole end
                // day is included. An end day D becomes CreateTime < ToLongValue(D + 1 day).
                condition.AppendFormat(" AND CreateTime < {0}", Convert.ToDateTime(filterDto.CreateTime_ETime).AddDays(1).ToLongValue());
            }


            #region 自定义字段
            // Custom-field filtering only runs when request parameters exist. The helper returns
            // an empty string when no field produced a condition, and in that case no Id filter is
            // added.
            if (parameters != null && parameters.Any())
            {
                var customSql = GetCustomFieldsFilterConditions(parameters, IsGift, fields);
                if (!string.IsNullOrEmpty(customSql))
                {
                    condition.Append(" AND ");
                    // The helper's subquery returns ModelID values, which match the goods Id here.
                    condition.AppendFormat("Id in ({0})", customSql);
                }
            }
            #endregion


            return condition.ToString();
        }

        /// <summary>
        /// Builds a subquery that selects the ModelIDs whose custom values meet the request.
        /// Parameter keys are FieldName_Id for the value, plus _Opt for number operators and
        /// _BTime/_ETime for date bounds. Returns an empty string when fields is null or empty or
        /// no condition applies.
        /// </summary>
        private string GetCustomFieldsFilterConditions(IDictionary<String, String> parameters, int IsGift, List<CustomFieldsOutputDto> fields)
        {

            var result = string.Empty;
            var queryColumns = new StringBuilder();
            var condition = new StringBuilder();
            if (fields != null && fields.Count > 0)
            {
                foreach (var item in fields)
                {
                    // A pivot column is built for every field, filtered or not, because the outer
                    // WHERE can only reference columns the inner GROUP BY query exposes. MAX picks
                    // the single non-empty value per ModelID.
                    queryColumns.AppendFormat(",MAX(CASE CustomID WHEN '{0}' THEN ModelValue ELSE '' END) as 'C{0}'", item.Id);

                    var paramValue = string.Empty;
                    // A missing key leaves paramValue null. The IsNullOrEmpty checks and
                    // Decimal.TryParse below treat that as "no filter".
                    parameters.TryGetValue(item.FieldName + "_" + item.Id, out paramValue);
                    switch ((CustomFieldTypeEnum)item.FieldType)
                    {
                            //文本
                        case CustomFieldTypeEnum.Text:
                            if (!string.IsNullOrEmpty(paramValue))
                            {
                                condition.Append(" AND ");
                                condition.AppendFormat("C{0} LIKE '%{1}%'", item.Id, EscapeSqlValue(paramValue));
                            }
                            break;
                        case CustomFieldTypeEnum.Number:
                            var paramOpt = string.Empty;
                            int paramOptValue = 0;
                            Decimal number = 0;
                            // A number condition needs all four checks to pass: the _Opt key is
                            // present, it parses as an int, it is above zero, and the value parses
                            // as a decimal. If any check fails, the field is skipped quietly.
                            if (parameters.TryGetValue(item.FieldName + "_" + item.Id + "_Opt", out paramOpt)
                                && int.TryParse(paramOpt, out paramOptValue)
                                && paramOptValue > 0
                                && Decimal.TryParse(paramValue, out number))
                            {
                                switch (paramOptValue)
                                {
                                    case ((int)LogicOperators.Greater):
                                        condition.Append(" AND ");
                                        condition.AppendFormat("C{0} > {1}", item.Id, number);
                                        break;
                                    case ((int)LogicOperators.Less):
                                        condition.Append(" AND ");
                                        condition.AppendFormat("C{0} < {1}", item.Id, number);
                                        break;
                                    case ((int)LogicOperators.Equal):
                                        condition.Append(" AND ");
                                        condition.AppendFormat("C{0} = {1}", item.Id, number);
                                        break;
                                    case ((int)LogicOperators.GreaterOrEqual):
                                        condition.Append(" AND ");
                                        condition.AppendFormat("C{0} >= {1}", item.Id, number);
                                        break;
                                    case ((int)LogicOperators.LessOrEqual):
                                        condition.Append(" AND ");
                                        condition.AppendFormat("C{0} <= {1}", item.Id, number);
                                        break;
                                }
                            }
                            break;
                        case CustomFieldTypeEnum.Date:
                            var orderTime_BTime = string.Empty;
                            var orderTime_ETime = string.Empty;
                            // Date bounds are compared as quoted text against the pivoted value,
                            // not as dates.
                            if (parameters.TryGetValue(item.FieldName + "_" + item.Id + "_BTime", out orderTime_BTime) && !string.IsNullOrEmpty(orderTime_BTime))
                            {
                                condition.Append(" AND ");
                                condition.AppendFormat("C{0} >= '{1}'", item.Id, EscapeSqlValue(orderTime_BTime));
                            }
                            if (parameters.TryGetValue(item.FieldName + "_" + item.Id + "_ETime", out orderTime_ETime) && !string.IsNullOrEmpty(orderTime_ETime))
                            {
                                condition.Append(" AND ");
                                // The end date is parsed with Convert.ToDateTime, which throws on
                                // unparseable input. It is then moved forward one day and
                                // formatted as yyyy-MM-dd, so a strict < includes the whole end
                                // day.
                                condition.AppendFormat("C{0} < '{1}'", item.Id, Convert.ToDateTime(orderTime_ETime).AddDays(1).ToString("yyyy-MM-dd"));
                            }
                            break;
                        case CustomFieldTypeEnum.Radio:
                            if (!string.IsNullOrEmpty(paramValue))
                            {
                                condition.Append(" AND ");
                                condition.AppendFormat("C{0} = '{1}'", item.Id, EscapeSqlValue(paramValue));
                            }
                            break;
                    }

                }
                // Every condition starts with " AND ", so Substring(4) strips the first " AND" and
                // keeps one space. For example, " AND C7 = 'x' AND C9 > 3" becomes " C7 = 'x' AND
                // C9 > 3". The custom type follows IsGift so gift and goods values stay separate.
                if (condition.Length > 0)
                {
                    var customType = IsGift == 1 ? CustomTypeEnum.Gift : CustomTypeEnum.Goods;
                    result = string.Format("select ModelID FROM (SELECT ModelID {0} FROM `tbl_custom_field_value` where CompID = {1} AND CustomType = {2} GROUP BY ModelID) o WHERE {3}", queryColumns.ToString(), _WorkContext.CompID, (int)customType, condition.ToString().Substring(4));
                }
            }
            return result;
        }

        /// <summary>
        /// 导出商品信息（生成执行计划）
        /// </summary>
        public ToResultJson GetGoodsListByExport_Plan(GoodsAdvancedFilterDto filterDto, int IsGift, IDictionary<string, string> parameters, string key = "", int IsAdvancedFilter = 0)
        {
            // Custom fields are loaded first because they are needed both for the advanced filter
            // and for the extra export columns.
            var customfieldsService = new CustomFieldsService(this._WorkContext);
            var customType = IsGift == 1 ? CustomTypeEnum.Gift : CustomTypeEnum.Goods;
            var customDataSource = customfieldsService.GetCustomFields(customType, true, true);

            string queryCondition = "";
            // Each mode builds the full WHERE body itself. EnumIsAdvancedFilter.Yes and any
            // unmatched value fall through to the advanced filter builder.
            if (IsAdvancedFilter == (int)EnumIsAdvancedFilter.No)
            {
                if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(key.Trim()))
                {
                    // With no keyword, all non-deleted items of this tenant and gift kind are
                    // exported.
                    queryCondition = string.Format("CompID = {0} AND IsDelete = 0 AND IsGift = {1}", _WorkContext.CompID, IsGift);
                }
                else
                {
                    //根据条码或商品名称  也可以根据商品编号查询商品
                    queryCondition = string.Format("CompID = {0} AND IsDelete = 0 AND IsGift = {1} AND (GoodsCode ='{2}' OR NameCode ='{2}' OR  GoodsName LIKE '%{2}%' or Id in (select GoodsId from tbl_goods_secondarycode where SecondaryCode='{2}' and CompID = {0}))", _WorkContext.CompID, IsGift, EscapeSqlValue(key.Trim()));
                }

                // The same shop-sharing limit as the advanced filter is applied here, but only in
                // the keyword mode. The Yes2 and Yes3 modes already pin ShopID to the current
                // shop.
                var sysargs = new SysArgumentService(this._WorkContext).GetCacheByCompID();
                if (sysargs != null && sysargs.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
                {
                    queryCondition += string.Format(" AND (ShopID= {0} OR ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
                }
            }
            else if (IsAdvancedFilter == (int)EnumIsAdvancedFilter.Yes2)
            {
                //按当前门店和商品类型筛选
                queryCondition = string.Format("CompID = {0} AND ShopID = {3} AND IsDelete = 0 AND IsGift = {1} AND GoodsType = {2}",
                    _WorkContext.CompID, IsGift, filterDto.GoodsType, _WorkContext.ShopID);
            }
            else if (IsAdvancedFilter == (int)EnumIsAdvancedFilter.Yes3)
            {
                // Exports on-shelf items whose stock row in the current shop is below
                // filterDto.StockNum. Items with no stock row in that shop do not appear in the
                // subquery, so they are left out.
                queryCondition = string.Format("CompID = {0} AND ShopID = {3} AND IsDelete = 0 AND IsShelf = 1 AND IsGift = {1} AND Id in (SELECT GoodsID from tbl_goods_stock  where CompID={0} AND ShopID = {3} and StockNum<{2})",
                   _WorkContext.CompID, IsGift, filterDto.StockNum, _WorkContext.ShopID);
            }
            else
            {
                queryCondition = GetAdvancedFilterConditions(filterDto, IsGift, parameters, customDataSource);
            }
            // ORDER BY is appended to the condition text, so it lands after the WHERE body once
            // the condition is placed in the template's last placeholder.
            queryCondition += " Order By CreateTime Desc";

            var sql = "";
            StringBuilder queryColumns = new StringBuilder();
            StringBuilder fieldQuerys = new StringBuilder();
            StringBuilder queryCaptions = new StringBuilder();
            if (IsGift == 1)
            {
                // Gift template: {0} is filled with the column list and {1} with the condition.
                // The tenant and deleted filters sit inside the join condition on tbl_shop, not in
                // a WHERE.
                sql = "select {0} from (SELECT a.*,b.ClassName,c.ShopName from tbl_goods a LEFT JOIN tbl_goods_class b ON a.CompID=b.CompID and a.GoodsClass=b.Id LEFT JOIN tbl_shop c on a.CompID = c.CompID and a.ShopID=c.Id and a.CompID="
                    + _WorkContext.CompID.ToString() + " and a.IsDelete=0) t  where {1}";
                var canshowselladvice = false;
                // The reference purchase price column and its caption are added only for roles
                // holding this permission.
                if (_WorkContext.RolePermissions.Contains("inventory.manager.stock.xprice"))
                {
                    canshowselladvice = true;
                }

                // The optional XPrice column and the "参考进价" caption are inserted at the same
                // position, so columns and captions stay aligned.
                queryColumns.Append(string.Format("GoodsCode,GoodsName,MeasureUnit,NameCode,ExchangePoint,GoodsType{0},ClassName,ShopName,CreateTime", canshowselladvice ? ",XPrice" : ""));
                queryCaptions.Append(string.Format("礼品编号,礼品名称,单位,礼品简码,兑换积分,礼品类型{0},礼品分类,门店,创建时间", canshowselladvice ? ",参考进价" : ""));
            }
            else
            {
                sql = "select {0} from (";
                // This Format call only fills the inner {0} with the tenant filter. The "select
                // {0}" prefix and the "where {1}" suffix are added by plain concatenation, so they
                // survive for the second Format. The UNION returns one row per spec for items with
                // specs, and one row with NULL spec fields for items without specs.
                sql += string.Format(@"SELECT a.*,p.Id as SpecsID,p.SpecsNo,p.SpecsDetail,b.ClassName,c.ShopName,p.Price as SpecsPrice,p.Specials as SpecsSpecials,p.XPrice SpecsXPrice
FROM tbl_goods_specs p
LEFT JOIN tbl_goods a ON p.GoodsID = a.Id AND a.SpecsType = 1 AND a.CompID=p.CompID
LEFT JOIN tbl_goods_class b ON a.CompID = b.CompID and a.GoodsClass = b.Id
LEFT JOIN tbl_shop c on a.CompID = c.CompID and a.ShopID = c.Id where p.IsDelete=0 and {0}
UNION
SELECT a.*,NULL SpecsID,NULL SpecsNo,NULL SpecsDetail,b.ClassName,c.ShopName,NULL as SpecsPrice,NULL as SpecsSpecials,NULL as SpecsXPrice
  FROM  tbl_goods a
LEFT JOIN tbl_goods_class b  ON a.CompID = b.CompID and a.GoodsClass = b.Id
LEFT JOIN tbl_shop c on a.CompID = c.CompID and a.ShopID = c.Id
WHERE a.SpecsType = 0 and {0} ", "a.CompID = " + _WorkContext.CompID.ToString() + " AND a.IsDelete = 0");
                sql += ") t  where {1}";

                // Roles with the stock-in permission also get the purchase price column, taken
                // from the spec row when the item has specs.
                if (_WorkContext.RolePermissions.Contains("inventory.manager.stock.stockin"))
                {
                    // Each case SpecsType expression picks the spec-level value for items with
                    // specs and the item-level value otherwise. The result keeps the plain column
                    // name.
                    queryColumns.Append(@"GoodsCode,GoodsName,SpecsNo,MeasureUnit,NameCode,case SpecsType when 1 then SpecsPrice else Price end Price,case SpecsType when 1 then SpecsXPrice else XPrice end XPrice,GoodsType,case SpecsType when 1 then SpecsSpecials else Specials end Specials,SpecsName,ClassName,ShopName,CreateTime,SpecsDetail,SpecsID");
                    queryCaptions.Append("商品编号,商品名称,货号,单位,商品简码,零售价格,进货价,商品类型,会员特价,规格,商品分类,门店,创建时间");
                }
                else
                {
                    queryColumns.Append(@"GoodsCode,GoodsName,SpecsNo,MeasureUnit,NameCode,case SpecsType when 1 then SpecsPrice else Price end Price,GoodsType,case SpecsType when 1 then SpecsSpecials else Specials end Specials,SpecsName,ClassName,ShopName,CreateTime,SpecsDetail,SpecsID");
                    queryCaptions.Append("商品编号,商品名称,货号,单位,商品简码,零售价格,商品类型,会员特价,规格,商品分类,门店,创建时间");
                }
            }

            // When custom fields exist, the whole template above is replaced by one that joins
            // specs and the pivoted custom values. Only the column list and captions built above
            // carry over.
            if (customDataSource != null && customDataSource.Count > 0)
            {
                // Placeholders: {0} tenant, {1} custom type, {2} pivot columns, {3} select list,
                // {4} condition. The pivoted subquery d is left-joined on ModelID, so items
                // without custom values still appear, with empty custom columns.
                sql = @"select {3} from (select a.*,p.Id as SpecsID,p.SpecsNo,p.Price as SpecsPrice,p.XPrice as SpecsXPrice,p.Specials as SpecsSpecials,p.SpecsDetail,b.ClassName,c.ShopName,d.* from tbl_goods a LEFT JOIN tbl_goods_specs p ON a.Id = p.GoodsID AND a.SpecsType = 1 AND p.CompID=a.CompID AND p.IsDelete=0 LEFT JOIN tbl_goods_class b ON a.CompID=b.CompID and a.GoodsClass=b.Id LEFT JOIN tbl_shop c on a.CompID = c.CompID and a.ShopID=c.Id left join (SELECT ModelID {2} FROM `tbl_custom_field_value` where CompID = {0} AND CustomType = {1} GROUP BY ModelID) d on a.Id=d.ModelID) t where {4}";
                foreach (var item in customDataSource)
                {
                    queryCaptions.AppendFormat(",{0}", item.FieldName);
                    // Each custom column is selected under the field's name as its alias, and the
                    // caption uses that same name. Captions and columns are appended together, so
                    // their order stays in step.
                    queryColumns.AppendFormat(",C{0} as '{1}'", item.Id, EscapeSqlValue(item.FieldName));
                    fieldQuerys.AppendFormat(",MAX(CASE CustomID WHEN '{0}' THEN ModelValue ELSE '' END) as 'C{0}'", item.Id);
                }
                sql = string.Format(sql, _WorkContext.CompID, (int)customType, fieldQuerys.ToString(), queryColumns.ToString(), queryCondition);
            }
            else
            {
                sql = string.Format(sql, queryColumns.ToString(), queryCondition);
            }

            // The SQL goes into MainCloumns and the comma-separated captions into ChildCloumns.
            // The task is created as a pending export named after the gift or goods report type
            // plus "导出". The value returned by Add is passed back to the caller unchanged.
            var doTask = new DoTaskLogService(_WorkContext).Add(new DoTaskLog()
            {
                MainCloumns = sql,
                ChildCloumns = queryCaptions.ToString(),
                TaskType = (int)DoTaskType.Export,
                TaskState = (int)DoTaskLogState.Pending,
                TaskName = (IsGift == 1 ? (LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.GiftInfo)) : LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.GoodsInfo)) + "导出",
                ReportType = IsGift == 1 ? (int)TaskReportTypeEnum.GiftInfo : (int)TaskReportTypeEnum.GoodsInfo
            });



            return doTask;
        }
    }
}
