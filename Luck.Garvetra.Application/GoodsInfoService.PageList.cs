/*
 * Lists a company's goods in four ways: all of them read the company, shop, master shop and read
 * connection string from _WorkContext. The two class-based lists load the company's non-deleted
 * goods through the repository, then filter them in memory by class id, shelf flag and spec type.
 * PageStatement runs one SQL statement of counting subqueries plus a top-three sales query.
 * PageList builds MySQL text that uses SQL_CALC_FOUND_ROWS with FOUND_ROWS to return a page and
 * its total, then adds custom field values to each row with one batch query; it hands off to
 * SearchStockPage when a positive stock threshold is given.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService : ServiceBase
    {
        /// <summary>
        /// Gets the class id list from GoodsClassService.GetByClassId and keeps goods whose
        /// GoodsClass is in it; with the defaults only shelved goods (IsShelf 1) of any spec type
        /// are returned, and specsType false also keeps only SpecsType 0.
        /// </summary>
        public List<GoodsInfoDto> GoodsListByClass(string classId, bool isShelf = true, bool specsType = true)
        {
            var goodsClass = new GoodsClassService(_WorkContext);
            var goodsClassIds = goodsClass.GetByClassId(classId);

            if (goodsClassIds.Count > 0)
            {
                // Only the company and IsDelete conditions go to the repository; every Where after
                // AsEnumerable runs as LINQ to Objects over the rows it returns.
                var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0).AsEnumerable()
                    .Where(u => goodsClassIds.Contains(u.GoodsClass));

                if (isShelf)
                {
                    goods = goods.Where(x => x.IsShelf == 1);
                }

                if (!specsType)
                {
                    goods = goods.Where(x => x.SpecsType == 0);
                }

                // Only the listed fields are copied; any other DTO property keeps its default
                // value.
                return goods.Select(p => new GoodsInfoDto
                {
                    Id = p.Id,
                    GoodsCode = p.GoodsCode,
                    GoodsName = p.GoodsName,
                    NameCode = p.NameCode,
                    GoodsClass = p.GoodsClass,
                    GoodsType = p.GoodsType,
                    Price = p.Price,
                    XPrice = p.XPrice,
                    Images = p.Images,
                    IsPoint = p.IsPoint,
                    PointType = p.PointType,
                    MinDiscount = p.MinDiscount,
                    IsDiscount = p.IsDiscount,
                    Remark = p.Remark,
                    IsGift = p.IsGift,
                    ExchangePoint = p.ExchangePoint,
                    MeasureUnit = p.MeasureUnit,
                    Specials = p.Specials,
                    ShopID = p.ShopID,
                    CreateTime = p.CreateTime,
                    IsShelf = p.IsShelf,
                    IsWeighable = p.IsWeighable

                }).ToList();
            }
            // When the class lookup yields no ids the result is null, not an empty list, so
            // callers must check for null.
            return null;
        }

        /// <summary>
        /// 商品分类下面的商品列表，根据礼品属性isgift筛选0不是 1是礼品
        /// </summary>
        public List<GoodsInfoDto> GoodsListByClassAndIsgift(string classId,int isgift, bool isShelf = true, bool specsType = true)
        {
            // Same flow as GoodsListByClass, but the repository query also requires IsGift to
            // equal isgift and GoodsType not to be 3.
            var goodsClass = new GoodsClassService(_WorkContext);
            var goodsClassIds = goodsClass.GetByClassId(classId);//获取子类

            if (goodsClassIds.Count > 0)
            {
                // For example, isgift 1 with the default flags returns shelved gift goods in the
                // found classes, leaving out GoodsType 3.
                var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsType != 3 && p.IsDelete == 0 && p.IsGift == isgift).AsEnumerable()
                   .Where(u => goodsClassIds.Contains(u.GoodsClass));

                if (isShelf)
                {
                    goods = goods.Where(x => x.IsShelf == 1);
                }

                if (!specsType)
                {
                    goods = goods.Where(x => x.SpecsType == 0);
                }

                return goods.Select(p => new GoodsInfoDto
                {
                    Id = p.Id,
                    GoodsCode = p.GoodsCode,
                    GoodsName = p.GoodsName,
                    NameCode = p.NameCode,
                    GoodsClass = p.GoodsClass,
                    GoodsType = p.GoodsType,
                    Price = p.Price,
                    XPrice = p.XPrice,
                    Images = p.Images,
                    IsPoint = p.IsPoint,
                    PointType = p.PointType,
                    MinDiscount = p.MinDiscount,
                    IsDiscount = p.IsDiscount,
                    Remark = p.Remark,
                    IsGift = p.IsGift,
                    ExchangePoint = p.ExchangePoint,
                    MeasureUnit = p.MeasureUnit,
                    Specials = p.Specials,
                    ShopID = p.ShopID,
                    CreateTime = p.CreateTime,
                    IsShelf = p.IsShelf,
                    IsWeighable = p.IsWeighable

                }).ToList();
            }
            // Null again when no class ids are found.
            return null;
        }
        /// <summary>
        /// Fills one dashboard DTO with goods counts, low-stock counts and the names of the three
        /// best sellers; it never returns null.
        /// </summary>
        public GoodsListPageStatementDto PageStatement()
        {
            //加载分店库存预警查询   
            var setting = new SysArgumentService(_WorkContext).GetCacheByCompID();
            //如果商品信息在门店间共享 则 加载门店所属总店的商品记录
            string sqlappend = string.Empty;
            // The shop restriction applies only when a setting exists, GoodsIsSharedBetweenShop is
            // 0 and the current shop is not the master shop; for example ShopID 12 and MShopID 10
            // give " AND (g.ShopID= 10 OR g.ShopID = 12)", otherwise no shop condition is added.
            if (setting != null && setting.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                sqlappend = string.Format(" AND (g.ShopID= {0} OR g.ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
            }
            //开始组装sql统计语句
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" SELECT ");
            // GoodsNum counts non-gift, non-deleted goods of GoodsType 1, and ServiceNum counts
            // those of GoodsType 2 or 3, both under the same shop restriction.
            strSql.AppendFormat(" (SELECT COUNT(id) FROM `tbl_goods` g WHERE IsGift = 0  AND IsDelete = 0  AND CompId = {0} AND GoodsType =1 {2}) AS GoodsNum ,", _WorkContext.CompID, _WorkContext.ShopID, sqlappend);
            strSql.AppendFormat(" (SELECT COUNT(id) FROM `tbl_goods` g WHERE IsGift = 0  AND IsDelete = 0  AND CompId = {0} AND GoodsType in(2,3) {2} ) AS ServiceNum ,", _WorkContext.CompID, _WorkContext.ShopID, sqlappend);
            // The stock columns count shelved non-gift GoodsType 1 goods that have a stock row for
            // the current shop below a limit; the bands overlap, so a good with stock 3 is counted
            // in Lowerthan5, Lowerthan10 and Lowerthan15 but not in Lowerthan0.
            strSql.AppendFormat(" (SELECT COUNT(1) FROM `tbl_goods` g  WHERE g.CompID={0}  AND g.IsDelete=0  AND g.GoodsType=1  AND IsGift = 0 {2} AND g.IsShelf = 1 and g.Id in (select GoodsID from `tbl_goods_stock` s where s.CompID={0} AND s.ShopId = '{1}' AND s.StockNum < 1 )) AS Lowerthan0 ,", _WorkContext.CompID, _WorkContext.ShopID, sqlappend);
            strSql.AppendFormat(" (SELECT COUNT(1) FROM `tbl_goods` g WHERE g.CompID={0}  AND g.IsDelete=0  AND g.GoodsType=1  AND IsGift = 0 {2} AND g.IsShelf = 1 and g.Id in (select GoodsID from `tbl_goods_stock` s where s.ShopId = '{1}' AND s.StockNum < 5 and s.CompID={0})) AS Lowerthan5 ,", _WorkContext.CompID, _WorkContext.ShopID, sqlappend);
            strSql.AppendFormat(" (SELECT COUNT(1) FROM `tbl_goods` g WHERE g.CompID={0}  AND g.IsDelete=0  AND g.GoodsType=1  AND IsGift = 0 {2} AND g.IsShelf = 1 and g.Id in (select GoodsID from `tbl_goods_stock` s where s.ShopId = '{1}' AND s.StockNum < 10 and s.CompID={0})) AS Lowerthan10,", _WorkContext.CompID, _WorkContext.ShopID, sqlappend);
            // This last column ends the select list and has no trailing comma, so a new column
            // needs a comma added here.
            strSql.AppendFormat(" (SELECT COUNT(1) FROM `tbl_goods` g WHERE g.CompID={0}  AND g.IsDelete=0  AND g.GoodsType=1  AND IsGift = 0 {2} AND g.IsShelf = 1 and g.Id in (select GoodsID from `tbl_goods_stock` s where s.ShopId = '{1}' AND s.StockNum < 15 and s.CompID={0})) AS Lowerthan15", _WorkContext.CompID, _WorkContext.ShopID, sqlappend);
            var svr = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            // Single maps the one result row onto the DTO by column alias, so the aliases must
            // match its property names.
            var result = svr.Single<GoodsListPageStatementDto>(strSql.ToString());

            //开始组装sql获取销售排行TOP3的商品
            StringBuilder sql = new StringBuilder();
            // Top sellers are ranked by SalesCount and matched on ShopID equal to the current
            // shop, without the shared-shop restriction or an IsGift filter.
            sql.Append(" SELECT SalesCount as TotalNumbers ,Id as GoodsID, GoodsName FROM tbl_goods ");
            sql.AppendFormat(" WHERE IsDelete = 0 AND CompID ={0} AND ShopID = '{1}' ", _WorkContext.CompID, _WorkContext.ShopID);
            sql.Append(" ORDER BY SalesCount DESC LIMIT 3");

            var salesList = svr.Get<GoodsTopDto>(sql.ToString());
            // Created only after both queries, so the sales names always have an object to go into
            // even when the count query returned nothing.
            if (result == null) { result = new GoodsListPageStatementDto(); }
            if (salesList != null)
            {
                // i is the 1-based rank; with fewer than three rows the missing GoodsNameTop
                // values keep their defaults, and LIMIT 3 means no later rank appears.
                int i = 1;
                foreach (var item in salesList)
                {
                    switch (i)
                    {
                        case 1:
                            result.GoodsNameTop1 = item.GoodsName;
                            break;
                        case 2:
                            result.GoodsNameTop2 = item.GoodsName;
                            break;
                        case 3:
                            result.GoodsNameTop3 = item.GoodsName;
                            break;
                    }
                    i++;
                }
            }
            return result;
        }

        /// <summary>
        /// 查询库存预警专用
        /// </summary>
        private List<GoodsInfoDto> SearchStockPage(int page, int rows, out int total, int stockNum = 0, bool isGift = false)
        {
            //读取计算总库存的要求
            var setting = new SysArgumentService(_WorkContext).GetCacheByCompID();

            //如果商品信息在门店间共享 则 加载门店所属总店的商品记录
            string sqlappend = string.Empty;
            // Same shop restriction as in PageStatement, with the g. alias needed because
            // tbl_goods_stock is joined.
            if (setting != null && setting.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                sqlappend = string.Format(" AND (g.ShopID= {0} OR g.ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
            }

            // PageList calls this method without isGift, so giftmark is 0 on that path.
            byte giftmark = (byte)(isGift ? 1 : 0);
            StringBuilder sb = new StringBuilder();
            //开始组装sql查询语句
            sb.Append(" SELECT SQL_CALC_FOUND_ROWS g.* ,s.StockNum  FROM `tbl_goods` g LEFT JOIN `tbl_goods_stock` s ON g.Id=s.GoodsID  ");

            // The s.ShopID and s.StockNum conditions sit in WHERE, so the LEFT JOIN keeps only
            // goods that have a stock row for the current shop.
            sb.Append(" WHERE g.IsDelete=0 and GoodsType=1 and IsGift =0 AND g.IsShelf = 1 ");
            sb.AppendFormat(" AND g.CompID= {0} ", _WorkContext.CompID);
            sb.AppendFormat(" AND g.IsGift= {0} ", giftmark);
            sb.AppendFormat(" AND s.ShopID= '{0}' {1}", _WorkContext.ShopID, sqlappend);
            // The threshold is inclusive: stockNum 5 keeps stock levels of 5 and below.
            sb.AppendFormat(" AND s.StockNum <= {0} ", stockNum);

            //排序需要放到从数据库获取数据的条件之后
            sb.AppendFormat(" ORDER BY g.ID DESC LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            // The second statement returns the row count without the LIMIT, which the first
            // statement made available through SQL_CALC_FOUND_ROWS; GetPaged returns the page and
            // hands that count back through total.
            sb.AppendFormat(" ; SELECT FOUND_ROWS() as total;", new object[] { });
            var sqlStr = sb.ToString();

            // 计算库存预警用的DB
            var goodslist = new MySqlDapperRepository(_WorkContext.ReadConnectString)
                                       .GetPaged<GoodsInfoDto>(sqlStr, out total);


            // The custom field type here is always Goods.
            int CustomType = (int)CustomTypeEnum.Goods;
            CustomFieldsService customFields = new CustomFieldsService(_WorkContext);
            // The field definitions are only checked for being empty; values are loaded only when
            // both the page and the definitions are non-empty, otherwise GoodsCustomField keeps
            // whatever GetPaged mapped.
            var fieldsList = customFields.GetCustomFields(CustomTypeEnum.Goods);

            //批量查询数据 
            if (goodslist.Count > 0 && fieldsList.Count() > 0)
            {
                // The page ids are joined with commas, so ids 7 and 9 give "ModelID IN (7,9)", and
                // one query fetches the values for the whole page.
                string sql = string.Format("select * from `tbl_custom_field_value` WHERE CompID= {0} and CustomType ={1} and ModelID IN ({2})",
                     _WorkContext.CompID, CustomType, goodslist.Select(x => x.Id).ToList().Join(","));

                var customFieldsAll = new MySqlDapperRepository(_WorkContext.ReadConnectString)
                    .Get<CustomFieldValueDto>(sql);

                // Each good gets the values whose ModelID equals its Id, or an empty list if none
                // match; every good rescans the whole value list.
                foreach (var item in goodslist)
                {
                    var goodsCustomField = customFieldsAll.Where(x => x.ModelID == item.Id).Select(p => new GoodsCustomField
                    {
                        FieldValue = p.ModelValue,
                        FieldId = p.CustomID
                    });
                    item.GoodsCustomField = goodsCustomField.ToList();
                }
            }

            return goodslist;
        }

        /// <summary>
        ///  库存预警/商品管理主页 的信息
        /// </summary>
        /// <param name="stockNum">小于等于该数量 = 预警</param>
        public List<GoodsInfoDto> PageList(int page, int rows, out int total, SearchGoodsDto model, Dictionary<string, string> fileds, bool isGift = false, int stockNum = -1, string key = "", byte goodsTypeForLink = 0)
        {
            // A positive stockNum switches to the stock-warning query, and model, fileds, isGift,
            // key and goodsTypeForLink are then ignored; the default -1 and 0 both take the normal
            // path.
            if (stockNum > 0)
                return SearchStockPage(page, rows, out total, stockNum);


            int CustomType = (int)CustomTypeEnum.Goods;
            // The placeholders take, in order, the WHERE conditions, the custom-field Id filter
            // and the ORDER BY with LIMIT clause.
            string sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  `tbl_goods` WHERE IsDelete = 0 {0} {1} {2} ; SELECT FOUND_ROWS() as total;";
            // Page 0 and page 1 both start at offset 0; page 3 with 20 rows gives "LIMIT 40, 20".
            string sqlLimit = string.Format("ORDER BY ID DESC LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            string sqlPropWhere = string.Empty;
            // String values such as the key, name, class and master id are bound as Dapper
            // parameters, while numbers and times are formatted into the SQL text.
            var parameters = new DynamicParameters();

            StringBuilder sbWhr = new StringBuilder();
            sbWhr.AppendFormat(" AND CompID = {0} ", _WorkContext.CompID);
            if (isGift)
            {
                sbWhr.Append(" AND IsGift = 1 ");
                // CustomType chosen here is used both by the custom-field filter and by the batch
                // value query below.
                CustomType = (int)CustomTypeEnum.Gift;//两个产品类型都是同一个属性 商品属性里面包含了礼品属性
            }
            else
            {
                sbWhr.Append(" AND IsGift = 0 ");
            }
            var setting = new SysArgumentService(_WorkContext).GetCacheByCompID();
            if (setting != null && setting.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                sbWhr.AppendFormat(" AND (ShopID= {0} OR ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
            }

            //从左上角的快捷条件筛选
            if (!string.IsNullOrEmpty(key) || (goodsTypeForLink > 0 && goodsTypeForLink < 3))
            {
                //条码，助记码，商品名字同时查询
                if (goodsTypeForLink > 0)
                {
                    sbWhr.AppendFormat(" AND GoodsType ={0} ", goodsTypeForLink);
                }
                else
                {
                    // Code and name code must match exactly, while the name matches any substring.
                    sbWhr.Append(" AND ( GoodsCode = @Key OR NameCode = @Key  OR  GoodsName LIKE @KeyLike )");
                    parameters.Add("Key", key);
                    parameters.Add("KeyLike", "%" + key + "%");
                }
            }
            else
            {
                //普通选项
                if (!string.IsNullOrWhiteSpace(model.GoodsName))
                {
                    sbWhr.Append(" And  GoodsName LIKE @GoodsName ");
                    parameters.Add("GoodsName", "%" + model.GoodsName.Trim() + "%");
                }
                // Only GoodsType 1 or 2 adds a condition; other values filter nothing.
                if (model.GoodsType > 0 && (int)model.GoodsType < 3)
                {
                    sbWhr.AppendFormat(" AND GoodsType = {0} ", (byte)model.GoodsType);
                }
                if (!string.IsNullOrWhiteSpace(model.GoodsClass))
                {
                    sbWhr.Append(" AND GoodsClass = @GoodsClass ");
                    parameters.Add("GoodsClass", model.GoodsClass);
                }
                // Start and end times are converted with ToLongValue and compared with CreateTime,
                // both bounds inclusive.
                if (model.StartTime != null)
                {
                    sbWhr.AppendFormat(" AND CreateTime >= {0}  ", model.StartTime.Value.ToLongValue());
                }
                if (model.EndTime != null)
                {
                    sbWhr.AppendFormat(" AND CreateTime <={0}  ", model.EndTime.Value.ToLongValue());
                }
                if (!string.IsNullOrWhiteSpace(model.MasterID))
                {
                    sbWhr.Append(" AND CreateUid = @MasterID ");
                    parameters.Add("MasterID", model.MasterID);
                }

                //售价搜索
                if (model.LogicPrice > 0 && model.Price > 0)
                {
                    switch (model.LogicPrice)
                    {
                        case 1:
                            sbWhr.AppendFormat(" AND Price > {0} ", model.Price); break;
                        case 2:
                            sbWhr.AppendFormat(" AND Price < {0} ", model.Price); break;
                        case 3:
                            sbWhr.AppendFormat(" AND Price = {0} ", model.Price); break;
                        case 4:
                            sbWhr.AppendFormat(" AND Price >= {0} ", model.Price); break;
                        case 5:
                            sbWhr.AppendFormat(" AND Price <= {0} ", model.Price); break;
                    }
                }
                //最低折扣
                if (model.LogicMinDiscount > 0 && model.MinDiscount > 0.0M)
                {
                    // Same operator codes as the price filter, applied to MinDiscount.
                    switch (model.LogicMinDiscount)
                    {
                        case 1:
                            sbWhr.AppendFormat(" AND MinDiscount > {0} ", model.MinDiscount); break;
                        case 2:
                            sbWhr.AppendFormat(" AND MinDiscount < {0} ", model.MinDiscount); break;
                        case 3:
                            sbWhr.AppendFormat(" AND MinDiscount = {0} ", model.MinDiscount); break;
                        case 4:
                            sbWhr.AppendFormat(" AND MinDiscount >= {0} ", model.MinDiscount); break;
                        case 5:
                            sbWhr.AppendFormat(" AND MinDiscount <= {0} ", model.MinDiscount); break;
                    }
                }

                //自定义组合查询
                if (fileds.Count > 0)
                {
                    int i = 1;
                    string strExistsCustomFiled = @"SELECT  `ModelID` FROM `tbl_custom_field_value` WHERE CompId = {0} AND CustomType ={1} AND CustomID = {2} AND ModelValue = {3} {4}";

                    foreach (var item in fileds)
                    {
                        // The " AND ModelID IN({0}) " text is inserted as an argument, so its {0}
                        // survives formatting and stays open for the next pair.
                        var tempSql = string.Format(strExistsCustomFiled, _WorkContext.CompID, CustomType, "@CustomID" + i, "@ModelValue" + i, " AND ModelID IN({0}) ");
                        parameters.Add("CustomID" + i, item.Key);
                        parameters.Add("ModelValue" + i, item.Value);
                        if (i == 1)
                        {
                            sqlPropWhere = tempSql;
                        }
                        else
                        {
                            // Each new pair is substituted into the previous {0}, nesting it; two
                            // pairs give a query for pair 1 whose ModelID must be IN the query for
                            // pair 2, which still ends in {0}.
                            sqlPropWhere = string.Format(sqlPropWhere, tempSql);
                        }
                        ++i;
                    }
                    // Removes the innermost unused placeholder, then wraps the nested chain as
                    // "AND Id in ( ... )".
                    sqlPropWhere = sqlPropWhere.Replace("AND ModelID IN({0})", "");
                    sqlPropWhere = string.Format(" AND Id in ( {0} )", sqlPropWhere);
                }
            }

            // The custom-field filter is empty when fileds is empty or the quick filter was used.
            string sqlStr = string.Format(sql, sbWhr.ToString(), sqlPropWhere, sqlLimit);
            var goodslist = new MySqlDapperRepository(_WorkContext.ReadConnectString)
                                       .GetPaged<GoodsInfoDto>(sqlStr, out total, parameters);

            CustomFieldsService customFields = new CustomFieldsService(_WorkContext);
            // Definitions are always read for the Goods type, even when isGift chose the Gift type
            // for the values.
            var fieldsList = customFields.GetCustomFields(CustomTypeEnum.Goods);
            //批量查询数据 
            if (goodslist.Count > 0 && fieldsList.Count() > 0)
            {
                string sqlCustom = string.Format("select * from `tbl_custom_field_value` WHERE CompID= {0} and CustomType ={1} and ModelID IN ({2})",
                     _WorkContext.CompID, CustomType, goodslist.Select(x => x.Id).ToList().Join(","));

                var customFieldsAll = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<CustomFieldValueDto>(sqlCustom);

                foreach (var item in goodslist)
                {
                    var goodsCustomField = customFieldsAll.Where(x => x.ModelID == item.Id).Select(p => new GoodsCustomField
                    {
                        FieldValue = p.ModelValue,
                        FieldId = p.CustomID
                    });
                    // Gives each good its own field id and value pairs taken from the batch query.
                    item.GoodsCustomField = goodsCustomField.ToList();
                }
            }
            // total has already been set by GetPaged.
            return goodslist;
        }
    }
}
