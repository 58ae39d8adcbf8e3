/*
 * Queries the current company's goods table in two ways. The export path turns matching goods into
 * text rows with shop and class names. The paged path returns one page of goods with custom field
 * values, online shelf status, spec price ranges, per-shop overrides and a type label attached.
 * Both build SQL WHERE text from the work context (company, shop, main shop), the cached
 * shop-sharing flag, and either a keyword or structured filters. String filter values go through
 * MySqlHelper.EscapeString before being placed inside quotes. Export loads shop and class lists
 * once and matches them per row, while the paged path batches its follow-up lookups by the page's
 * IDs and then patches each row in one loop.
 */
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
    /// <summary>
    /// 商品管理
    /// </summary>
    public partial class GoodsInfoService : ServiceBase
    {

        /// <summary>
        /// Returns export rows for goods (or gifts when isGift is true) that match either a keyword
        /// or the combined model and custom-field filters. Returns null only when the repository
        /// returns null.
        /// </summary>
        public List<ExportGoodsDto> Export(SearchGoodsDto model, Dictionary<string, string> fileds, string key = "", bool isGift = false)
        {
            // Custom field values are stored per type, so this value (2 for goods, 3 for gifts)
            // selects which rows in tbl_custom_field_value the custom-field subqueries read.
            int CustomType = 2;

            // {0} receives the accumulated base conditions and {1} the custom-field "Id in (...)"
            // clause, which stays empty when no custom filters apply.
            string sqltemplate = @"SELECT  *  FROM  `tbl_goods` WHERE IsDelete = 0 {0} {1}  ;";

            string exsql = string.Empty;

            StringBuilder sbWhere = new StringBuilder();
            // Every query is scoped to the logged-in company before any optional condition is
            // added.
            sbWhere.AppendFormat(" AND CompID = {0} ", _WorkContext.CompID);
            if (isGift)
            {
                sbWhere.Append(" AND IsGift = 1 ");
                CustomType = 3;
            }
            else
            {
                sbWhere.Append(" AND IsGift = 0 ");

            }
            //门店设置共享
            var sysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID();
            // When goods are not shared between shops and the user is in a branch shop, only goods
            // owned by the main shop or the current shop are visible. In the main shop itself no
            // shop restriction is added.
            if (sysArguments != null && sysArguments.GoodsIsSharedBetweenShop == 0)
            {
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    sbWhere.AppendFormat(" AND (ShopID= {0} OR ShopID = {1})", _WorkContext.MShopID, _WorkContext.ShopID);
                }

            }
            //关键字根据商品编码/助记号/商品名称
            if (!string.IsNullOrEmpty(key))
            {
                // A non-empty keyword replaces all structured and custom-field filters, because
                // they are built only in the else branch.
                var escapedKey = MySql.Data.MySqlClient.MySqlHelper.EscapeString(key);
                sbWhere.AppendFormat(" AND ( GoodsCode = '{0}' OR NameCode ='{1}'  OR  GoodsName LIKE '%{2}%' )", escapedKey, escapedKey, escapedKey);
            }
            else
            {
                #region 组合条件
                //搜索条件
                if (!string.IsNullOrWhiteSpace(model.GoodsName))
                {
                    sbWhere.AppendFormat(" And  GoodsName LIKE '%{0}%' ", MySql.Data.MySqlClient.MySqlHelper.EscapeString(model.GoodsName.Trim()));
                }

                // Only GoodsType 1 or 2 narrows the query; 0 and any other value leave the type
                // unfiltered.
                if (model.GoodsType > 0 && model.GoodsType < 3)
                {
                    sbWhere.AppendFormat(" AND GoodsType = {0} ", model.GoodsType);
                }
                if (!string.IsNullOrWhiteSpace(model.GoodsClass))
                {
                    sbWhere.AppendFormat(" AND GoodsClass = '{0}' ", MySql.Data.MySqlClient.MySqlHelper.EscapeString(model.GoodsClass));
                }
                if (model.StartTime != null)
                {
                    // Dates are converted with ToLongValue because CreateTime is stored as a
                    // number, which the export later turns back into text with NumberToDate.
                    sbWhere.AppendFormat(" AND CreateTime >= {0}  ", model.StartTime.Value.ToLongValue());
                }
                if (model.EndTime != null)
                {
                    sbWhere.AppendFormat(" AND CreateTime <={0}  ", model.EndTime.Value.ToLongValue());
                }
                if (!string.IsNullOrWhiteSpace(model.MasterID))
                {
                    //当前登录账号操作的数据
                    sbWhere.AppendFormat(" AND CreateUid = '{0}' ", MySql.Data.MySqlClient.MySqlHelper.EscapeString(model.MasterID));
                }
                // LogicPrice picks the operator: 1 is >, 2 is <, 3 is =, 4 is >=, 5 is <=, and
                // other values add nothing. Both values must be positive, so a price of 0 cannot
                // be filtered. Example: LogicPrice 4 with Price 50 appends " AND Price >= 50 ".
                if (model.LogicPrice > 0 && model.Price > 0)
                {
                    switch (model.LogicPrice)
                    {
                        case 1:
                            sbWhere.AppendFormat(" AND Price > {0} ", model.Price);
                            break;
                        case 2:
                            sbWhere.AppendFormat(" AND Price < {0} ", model.Price);
                            break;
                        case 3:
                            sbWhere.AppendFormat(" AND Price = {0} ", model.Price);
                            break;
                        case 4:
                            sbWhere.AppendFormat(" AND Price >= {0} ", model.Price);
                            break;
                        case 5:
                            sbWhere.AppendFormat(" AND Price <= {0} ", model.Price);
                            break;
                        default:
                            break;
                    }
                }
                // Uses the same 1–5 operator mapping as the price filter, applied to MinDiscount.
                if (model.LogicMinDiscount > 0 && model.MinDiscount > 0)
                {
                    switch (model.LogicMinDiscount)
                    {
                        case 1:
                            sbWhere.AppendFormat(" AND MinDiscount > {0} ", model.MinDiscount);
                            break;
                        case 2:
                            sbWhere.AppendFormat(" AND MinDiscount < {0} ", model.MinDiscount);
                            break;
                        case 3:
                            sbWhere.AppendFormat(" AND MinDiscount = {0} ", model.MinDiscount);
                            break;
                        case 4:
                            sbWhere.AppendFormat(" AND MinDiscount >= {0} ", model.MinDiscount);
                            break;
                        case 5:
                            sbWhere.AppendFormat(" AND MinDiscount <= {0} ", model.MinDiscount);
                            break;
                        default:
                            break;
                    }
                }

                #endregion


                #region  自定义条件查询

                // Each custom field becomes a ModelID subquery, and the subqueries are nested so
                // that a goods row must match every field's value.
                if (fileds.Count > 0)
                {
                    //拼接条件
                    int i = 1;
                    string where = @"SELECT  `ModelID` FROM `tbl_custom_field_value` WHERE CompId = {0} AND CustomType ={1} AND CustomID = '{2}' AND ModelValue = '{3}' {4}";
                    foreach (var item in fileds)
                    {
                        // Every subquery ends with a literal " AND ModelID IN({0}) " placeholder
                        // that the next field's subquery will fill.
                        string sql = string.Format(where, this._WorkContext.CompID, CustomType, MySql.Data.MySqlClient.MySqlHelper.EscapeString(item.Key), MySql.Data.MySqlClient.MySqlHelper.EscapeString(item.Value ?? string.Empty), " AND ModelID IN({0}) ");
                        if (i == 1)
                        {
                            exsql = sql;
                        }
                        else
                        {
                            // Formatting the previous text with the new subquery drops it into the
                            // waiting placeholder. Example: fields A then B give
                            // "...CustomID='A'... AND ModelID IN( ...CustomID='B'... AND ModelID
                            // IN({0}) )".
                            exsql = string.Format(exsql, sql);
                        }
                        i++;
                    }
                    // The innermost subquery still holds an unused placeholder, which is removed
                    // here so the nested SQL is complete.
                    exsql = exsql.Replace("AND ModelID IN({0})", "");
                    exsql = string.Format(" AND Id in ( {0} )", exsql);
                }
                #endregion   
            }

           var sql1= string.Format(sqltemplate, sbWhere.ToString(), exsql);

            // The export reads through the read-only connection string, not the default helper.
            var list = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<GoodsInfoDto>(sql1);
            if (list != null)
            {
                List<ExportGoodsDto> ExportInfoDto = new List<ExportGoodsDto>();

                var ShopInfoService = new ShopInfoService(_WorkContext);
                // Shop and class lists are loaded once and then searched linearly for each
                // exported row; an unmatched ID yields an empty name.
                var shopinfoDtos = ShopInfoService.BaseList();

                var GoodsClassService = new GoodsClassService(_WorkContext);
                var classDtos = GoodsClassService.GoodsClassZtree();

                foreach (var item in list)
                {
                    var ShopName = "";
                    var shopinfoDto = shopinfoDtos.Where(x => x.Id == item.ShopID).FirstOrDefault();
                    var className = "";
                    if (shopinfoDto != null)
                        ShopName = shopinfoDto.ShopName;

                    var goodsClass = classDtos.Where(x => x.id == item.GoodsClass).FirstOrDefault();
                    if (goodsClass != null)
                    {
                        className = goodsClass.name;
                    }
                    ExportInfoDto.Add(new ExportGoodsDto()
                    {
                        GoodsCode = item.GoodsCode,
                        GoodsName = item.GoodsName,
                        NameCode = item.NameCode,
                        ClassName = className,
                        GoodsType = item.GoodsType == 1 ? "普通" : item.GoodsType == 3 ? "计时" : item.GoodsType == 4 ? "计次" : item.GoodsType == 5 ? "套餐" : "服务",
                        Price = item.Price.ToString("0.00"),
                        Specials = item.Specials.ToString("0.00"),
                        CreateTime = item.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"),
                        ShopName = ShopName

                    });
                }

                return ExportInfoDto;
            }
            return null;
        }
        /// <summary>
        /// 根据条件分页查询
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>      
        /// <param name="key"></param>
        public List<GoodsInfoDto> GetGoodsListByPaged(int page, int rows, out int total, GoodsAdvancedFilterDto filterDto, int IsGift, IDictionary<string, string> parameters, string key = "", int IsAdvancedFilter = 0)
        {

            #region 自定义字段
            // Custom fields for the gift or goods type are fetched first because they feed the
            // advanced filter and decide whether field values are loaded for the page.
            var customFieldService = new CustomFieldsService(_WorkContext);
            var customType = IsGift == 1 ? CustomTypeEnum.Gift : CustomTypeEnum.Goods;
            var customFields = customFieldService.GetCustomFields(customType, true, true);
            #endregion
            //门店设置共享
            var sysArguments = new SysArgumentService(this._WorkContext).GetCacheByCompID();
            var where = "";
            // IsAdvancedFilter selects the WHERE builder: 0 is the keyword or basic filter, 2 is
            // the goods-type filter, 3 is the low-stock filter, and any other value delegates to
            // GetAdvancedFilterConditions.
            if (IsAdvancedFilter == 0)
            {


                // A blank or whitespace keyword gives only the company, deleted and gift
                // conditions. Otherwise the trimmed key also matches secondary codes through
                // tbl_goods_secondarycode.
                if (string.IsNullOrEmpty(key.Trim()))
                {
                    where = string.Format(
             "CompID = {0} AND IsDelete = 0 AND IsGift = {1}", _WorkContext.CompID, IsGift);
                }
                else
                {
                    where = string.Format(
                    "CompID = {0} AND IsDelete = 0 AND IsGift = {1} AND ( GoodsCode = '{2}' OR NameCode = '{2}' OR  GoodsName LIKE '%{2}%' or Id in (select GoodsId from tbl_goods_secondarycode where SecondaryCode='{2}' and CompID = {0}))",
                    _WorkContext.CompID, IsGift, MySql.Data.MySqlClient.MySqlHelper.EscapeString(key.Trim()));
                }
                // The same non-shared branch-shop restriction as in the export, applied to the
                // keyword mode.
                if (sysArguments != null && sysArguments.GoodsIsSharedBetweenShop == 0)
                {
                    if (_WorkContext.ShopID != _WorkContext.MShopID)
                    {
                        where = where + string.Format(" AND (ShopID= '{0}' OR ShopID = '{1}')", _WorkContext.MShopID, _WorkContext.ShopID);
                    }

                }
            }
            else if (IsAdvancedFilter == 2)
            {
                where = string.Format("CompID = {0} AND IsDelete = 0 AND IsGift = {1} AND GoodsType in ({2})",
                         _WorkContext.CompID, IsGift, filterDto.GoodsType == 2 ? "2,3" : filterDto.GoodsType.ToString());
                // In this mode a filter type of 2 expands to "2,3", so 计时 goods are included with
                // 服务. Example: type 4 gives "GoodsType in (4)".
                if (sysArguments != null && sysArguments.GoodsIsSharedBetweenShop == 0)
                {
                    if (_WorkContext.ShopID != _WorkContext.MShopID)
                    {
                        where = where + string.Format(" AND (ShopID= '{0}' OR ShopID = '{1}')", _WorkContext.MShopID, _WorkContext.ShopID);
                    }

                }
            }
            else if (IsAdvancedFilter == 3)
            {
                where = string.Format("CompID = {0} AND IsDelete = 0 AND IsShelf = 1 AND IsGift = {1} AND Id in (SELECT GoodsID from tbl_goods_stock  where CompID={0} AND ShopID = {3} and StockNum<{2})",
                         _WorkContext.CompID, IsGift, filterDto.StockNum, _WorkContext.ShopID);

                // Mode 3 keeps on-shelf goods whose stock at the current shop is below
                // filterDto.StockNum. Example: StockNum 10 matches stock rows with StockNum<10.
                if (sysArguments != null && sysArguments.GoodsIsSharedBetweenShop == 0)
                {
                    if (_WorkContext.ShopID != _WorkContext.MShopID)
                    {
                        where = where + string.Format(" AND (ShopID= '{0}' OR ShopID = '{1}')", _WorkContext.MShopID, _WorkContext.ShopID);
                    }

                }
            }
            else {
                where = GetAdvancedFilterConditions(filterDto, IsGift, parameters, customFields);
            }


            where += " Order By CreateTime Desc";

            // ORDER BY is appended to the where text that GetPaged receives, and the total count
            // comes back through the out parameter.
            var list = _GarvetraDapperHelper.Instance.GetPaged<GoodsInfoDto>(page, rows, "tbl_goods", where, out total, "*");
            // Enrichment runs only for a non-empty page, so the comma-joined ID lists below never
            // produce an empty IN ().
            if (list.Count > 0)
            {
                if (customFields != null && customFields.Count > 0)
                {
                    // Loads the custom field values for all page IDs in one query instead of one
                    // query per goods.
                    string sql1 = string.Format(
                                  "select * from `tbl_custom_field_value` WHERE CompID= {0} and CustomType ={1} and ModelID IN ({2})", _WorkContext.CompID, (int)customType, list.Select(x => x.Id).ToList().Join(","));

                    List<CustomFieldValueDto> customFieldValues = _GarvetraDapperHelper.Instance.Get<CustomFieldValueDto>(sql1);
                    list.ForEach(item =>
                    {
                        // Values are matched to each goods in memory by ModelID. CustomID becomes
                        // FieldId, so callers can pair values with the custom field definitions.
                        var outModel = (from p in customFieldValues
                                        where p.ModelID == item.Id
                                        select new GoodsCustomField
                                        {
                                            FieldValue = p.ModelValue,
                                            FieldId = p.CustomID
                                        });
                        item.GoodsCustomField = outModel.ToList();
                    });
                }
                var goodsIds = list.Select(p => p.Id).ToList();
                // Online mall shelf records for the page's goods are fetched once and matched per
                // item in the loop.
                var mpMallShelvesGoods = _MPMallShelvesGoodsRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.GoodsID));

                //门店上下架状态
                var goodsIdsArr = list.Select(p => p.Id).ToList();
                List<GoodsShopSetting> goodsShopSetting = new List<GoodsShopSetting>();
                // Per-shop settings load only when the shop-setting module is enabled; otherwise
                // the list stays empty and the override branch never runs.
                if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                {
                    goodsShopSetting = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && goodsIdsArr.Contains(p.GoodsID));
                }

                foreach (var item in list)
                {
                    //商品上下架状态
                    item.ShelvesStatus = 0;
                    // ShelvesStatus stays 0 unless a mall shelf record exists for the goods.
                    var goodsShelves = mpMallShelvesGoods.FirstOrDefault(p => p.GoodsID == item.Id);
                    if (goodsShelves != null)
                    {
                        item.ShelvesStatus = goodsShelves.ShelvesStatus;
                    }
              

                    // For multi-spec goods the range spans the prices of non-deleted specs,
                    // costing one query per such item. Example: specs priced 12.5 and 20 give a
                    // min~max range; equal prices give one value from the first, lowest-priced
                    // spec.
                    if (item.SpecsType == 1)
                    {
                        var goodsSpecs = this._GoodsSpecsRepository.Get(x => x.CompID == _WorkContext.CompID && x.GoodsId == item.Id && x.IsDelete == 0).OrderBy(x => x.Price).ToList();
                        if (goodsSpecs != null && goodsSpecs.Count > 0)
                        {
                            if (goodsSpecs.Max(p => p.Price) > goodsSpecs.Min(p => p.Price))
                            {
                                item.PriceRange = goodsSpecs.Min(p => p.Price).RemoveZero() + "~" + goodsSpecs.Max(p => p.Price).RemoveZero();
                            }
                            else
                            {
                                item.PriceRange = goodsSpecs[0].Price.RemoveZero();
                            }
                        }
                    }

                    // Only goods owned by another shop that have a setting for the current shop
                    // take that shop's shelf status, and possibly its prices.
                    if (item.ShopID != _WorkContext.ShopID && goodsShopSetting.Any(p => p.GoodsID == item.Id))
                    {

                        var goodsSetting = goodsShopSetting.Where(p => p.GoodsID == item.Id).ToList();
                        // The first matched setting supplies both the offline shelf flag (IsShelf)
                        // and the online status.
                        item.IsShelf = goodsSetting.FirstOrDefault().IsOfflineShelf;
                        item.ShelvesStatus = goodsSetting.FirstOrDefault().IsOnLineShelf;

                        if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                        {
                            //门店销售价
                            if (item.SellingPriceType == 1)
                            {
                                item.Price = goodsSetting.FirstOrDefault().Price;
                                item.Specials = goodsSetting.FirstOrDefault().Specials;

                                // For multi-spec goods the range is recomputed over the matched
                                // setting rows, overwriting the spec-based range set above.
                                if (item.SpecsType == 1)
                                {
                                    if (goodsSetting.Max(p => p.Price) > goodsSetting.Min(p => p.Price))
                                    {
                                        item.PriceRange = goodsSetting.Min(p => p.Price).RemoveZero() + "~" + goodsSetting.Max(p => p.Price).RemoveZero();
                                    }
                                    else
                                    {
                                        item.PriceRange = goodsSetting.FirstOrDefault().Price.RemoveZero();
                                    }
                                }
                            }
                        }
                    }
                    // The label checks GoodsType 5, 4, 3 and 2 first, then multi-spec, then
                    // weighable, and otherwise 普通. Example: a weighable multi-spec item with
                    // GoodsType 1 is labelled 多规格.
                    if (item.GoodsType == 5)
                    {
                        item.GoodsTypeName = "套餐";
                    }
                    else if (item.GoodsType == 4)
                    {
                        item.GoodsTypeName = "计次";
                    }
                    else if (item.GoodsType == 3)
                    {
                        item.GoodsTypeName = "计时";
                    }
                    else if (item.GoodsType == 2)
                    {
                        item.GoodsTypeName = "服务";
                    }
                    else if (item.SpecsType == 1)
                    {
                        item.GoodsTypeName = "多规格";
                    }
                    else if (item.IsWeighable == 1)
                    {
                        item.GoodsTypeName = "称重";
                    }
                    else
                    {
                        item.GoodsTypeName = "普通";
                    }
                }
            }

            return list;
        }
    }
}
