/*
 * Builds paged MySQL queries for three goods pickers, then fills in each returned row in memory.
 * The pickers are recharge-count goods or count combos, a general goods list with stock totals,
 * and a combo-goods selection list. Each method builds its WHERE text in a StringBuilder from
 * _WorkContext (CompID, ShopID, MShopID, SoftModuleJson), the cached system arguments and the
 * caller's filters. It formats that text into a "SELECT SQL_CALC_FOUND_ROWS … LIMIT; SELECT
 * FOUND_ROWS()" pair and hands it to GetPaged, which fills the out total and binds only @Key as a
 * parameter. Afterwards, rows get display type names, combo details, mall shelf status or
 * shop-specific prices.
 */
using Luck.Common;
using Luck.Common.Utility;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Dapper;
using Luck.Common.Core;
using System.Text.RegularExpressions;
using System.Web;
using System.Data.Common;
using Luck.Weixin.Application;
using System.Dynamic;
using Luck.Server.Application;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService : ServiceBase
    {
        /// <summary>
        /// Returns one page of either service goods (IsCombo other than "1") or count combos
        /// (IsCombo "1"). total reports the row count before paging and is set to 0 on every early
        /// return. The goods branch first works out which goods classes are shelved for this shop,
        /// then picks the cheaper way to express that class filter in SQL.
        /// </summary>
        public List<BaseCountGoodsAPIDto> GetRechargeCountGoodsListPage(int page, int rows, out int total, RechargeCountFilterDto inputDto)
        {
            string sql = string.Empty, sqlPage = string.Empty;
            StringBuilder sbSqlWhereGoods = new StringBuilder();
            var sysArgs = new SysArgumentService(_WorkContext).GetCacheByCompID();
            if (inputDto.IsCombo != "1")
            {
                #region 商品类

                List<string> ShelvesGoodsClass = new List<string>();
                List<string> NotShelvesGoodsClass = new List<string>();
                StringBuilder sbTree = new StringBuilder();
                // A ClassID filter puts a fragment into sbTree. That fragment is later appended to
                // tbl_goods_class lookups, not to the goods query itself.
                if (!string.IsNullOrEmpty(inputDto.ClassID))
                {
                    var goodsClassAll = new GoodsClassService(_WorkContext).GetAll();
                    // An unknown or soft-deleted ClassID yields an empty page rather than an
                    // unfiltered one.
                    if (goodsClassAll.Any(p => p.Id == inputDto.ClassID && p.IsDelete == 0))
                    {

                        var item = goodsClassAll.FirstOrDefault(p => p.Id == inputDto.ClassID && p.IsDelete == 0);
                        // A class with no parent (empty or "0") also matches its direct children,
                        // so picking a top-level class lists goods from it and its subclasses. A
                        // child class matches only itself.
                        if (string.IsNullOrWhiteSpace(item.ParentID) || item.ParentID == "0")//判断是大类
                        {
                            sbTree.Append($" AND (Id='{inputDto.ClassID}' or ParentID='{inputDto.ClassID}') ");
                        }
                        else
                        {
                            sbTree.Append($" AND Id='{inputDto.ClassID}' ");
                        }
                    }
                    else
                    {
                        total = 0;
                        return new List<BaseCountGoodsAPIDto>();
                    }
                }
                // The head shop (ShopID equals MShopID) reads only its own shelf rows.
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    ShelvesGoodsClass = new MySqlDapperRepository(_WorkContext.ConnectString).Get<string>($"SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsShelf=1 and IsDelete=0");
                    NotShelvesGoodsClass = new MySqlDapperRepository(_WorkContext.ConnectString).Get<string>($"SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsShelf=0 and IsDelete=0");
                }
                else
                {
                    // A branch shop takes its own shelf rows plus the head shop's rows for classes
                    // the branch has no row for. A branch row therefore overrides the head shop's
                    // setting, and the outer filter keeps the shelved (here) or unshelved (next
                    // line) class ids.
                    ShelvesGoodsClass = new MySqlDapperRepository(_WorkContext.ConnectString).Get<string>($@"SELECT ClsId FROM (SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsDelete=0 union ALL SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.MShopID}' and IsDelete=0 AND ClsId not in (SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID = {_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsDelete=0)) t  WHERE t.IsShelf=1 ");
                    NotShelvesGoodsClass = new MySqlDapperRepository(_WorkContext.ConnectString).Get<string>($@"SELECT ClsId FROM (SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsDelete=0 union ALL SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.MShopID}' and IsDelete=0 AND ClsId not in (SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID = {_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsDelete=0)) t  WHERE t.IsShelf=0 ");
                }
                int shelvesCount = ShelvesGoodsClass.Count;
                int notShelvesCount = NotShelvesGoodsClass.Count;
                int IsShelvesStatus = 0;
                // With no shelved class at all nothing can be listed, so the method returns an
                // empty page.
                if (shelvesCount == 0)
                {
                    total = 0;
                    return new List<BaseCountGoodsAPIDto>();
                }
                // IsShelvesStatus picks the shorter class list for the SQL. 0 means no class is
                // unshelved. 1 means shelved >= unshelved, so the unshelved ids are excluded with
                // NOT IN. 2 means unshelved outnumber shelved, so the shelved ids are included
                // with IN. Example: 8 shelved and 3 unshelved gives 1 (NOT IN over 3 ids); 2
                // shelved and 5 unshelved gives 2 (IN over 2 ids).
                if (notShelvesCount == 0)
                {
                    IsShelvesStatus = 0;
                }
                else if (shelvesCount >= notShelvesCount)
                {
                    IsShelvesStatus = 1;
                }
                else
                {
                    IsShelvesStatus = 2;
                }
                // Every goods row is returned with a constant GoodsType of 2, which is what routes
                // it to the price branch in the loop below. FOUND_ROWS() reports the count the
                // query would have had without LIMIT.
                sql = "SELECT SQL_CALC_FOUND_ROWS 2 as GoodsType,t.Id,t.GoodsCode,t.GoodsClass,t.GoodsName,t.Price,t.Images,t.IsPoint,t.PointType," +
                    "t.MinDiscount,t.IsDiscount,t.MeasureUnit,t.Specials,t.SpecsName,t.Sort,t.CreateTime,t.SellingPriceType from tbl_goods t WHERE {0} {1} ; " +
                    "SELECT FOUND_ROWS() as total;";
                // Offset is (page - 1) * rows, and page 0 is treated like page 1. Example: page 3
                // and rows 20 gives LIMIT 40, 20.
                sqlPage = string.Format("ORDER BY `Sort` DESC,CreateTime DESC " + " LIMIT {0}, {1}  ",
                    page == 0 ? 0 : (page - 1) * rows, rows);
                // Base filter: this company's undeleted, non-gift, shelved type-2 goods.
                sbSqlWhereGoods.AppendFormat(" t.CompID={0} AND t.IsDelete=0 and t.GoodsType=2 and t.IsGift=0 and t.IsShelf=1", _WorkContext.CompID);
                //跨店共享
                if (sysArgs != null && sysArgs.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)//跨店共享 并且不是总店
                {
                    sbSqlWhereGoods.AppendFormat($" and (t.ShopID='{_WorkContext.ShopID}' or t.ShopID='{_WorkContext.MShopID}')");
                }
                // With the shop-setting module enabled, the shelf rule comes from
                // GetOnShelfGoodsIds. An empty id list ends the call with an empty page instead of
                // dropping the filter.
                if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                {
                    //获取在架的商品ids
                    List<string> GoodsIds = GetOnShelfGoodsIds(sysArgs, 0);
                    if(GoodsIds != null && GoodsIds.Any())
                    {
                        sbSqlWhereGoods.Append($@" and t.Id in('{string.Join("','", GoodsIds)}') ");
                    }
                    else
                    {
                        total = 0;
                        return new List<BaseCountGoodsAPIDto>();
                    }
                }
                else
                {
                    sbSqlWhereGoods.Append($@" and t.IsShelf = 1 ");
                }

                if (IsShelvesStatus == 1)//在架多
                {
                    // The unshelved class ids are quoted and comma-joined into a literal list,
                    // e.g. a and b become 'a','b'.
                    var sqlWhereClasId = string.Join("','", NotShelvesGoodsClass);
                    sqlWhereClasId = "'" + sqlWhereClasId + "'";
                    sbSqlWhereGoods.AppendFormat(" AND t.GoodsClass not in ({0})", sqlWhereClasId);

                    // sbTree is only non-empty when a valid ClassID was given. Only then is the
                    // goods query narrowed further to the classes in that tree. If the lookup
                    // returns no ids, no extra clause is added.
                    if (sbTree.Length > 1)//满足树形关系才多查
                    {
                        var ClasIds = new MySqlDapperRepository(_WorkContext.ConnectString).Get<string>($@"SELECT Id FROM tbl_goods_class WHERE CompID ={_WorkContext.CompID} and IsDelete=0{sbTree.ToString()}");
                        if (ClasIds != null && ClasIds.Any())
                        {
                            var sqlWhereClasIdId = string.Join("','", ClasIds);
                            sqlWhereClasIdId = "'" + sqlWhereClasIdId + "'";
                            sbSqlWhereGoods.AppendFormat(" AND t.GoodsClass in ({0})", sqlWhereClasIdId);
                        }
                    }
                }
                else if (IsShelvesStatus == 2)//下架多
                {
                    // In this branch only shelved classes are allowed. They are intersected with
                    // the ClassID tree in the same lookup, so one IN list carries both rules.
                    var sqlWhereClasId = string.Join("','", ShelvesGoodsClass);
                    sqlWhereClasId = "'" + sqlWhereClasId + "'";
                    var ClasIds = new MySqlDapperRepository(_WorkContext.ConnectString).Get<string>($@"SELECT Id FROM tbl_goods_class WHERE CompID ={_WorkContext.CompID} and IsDelete=0 and Id in ({sqlWhereClasId}){sbTree.ToString()}");
                    var sqlWhereClasIdId = string.Join("','", ClasIds);
                    sqlWhereClasIdId = "'" + sqlWhereClasIdId + "'";
                    sbSqlWhereGoods.AppendFormat(" AND t.GoodsClass in ({0})", sqlWhereClasIdId);
                }
                else
                {
                    // Status 0 (nothing unshelved): the allowed classes are all undeleted classes
                    // of the company, narrowed by the ClassID tree when one was given.
                    var ClasIds = new MySqlDapperRepository(_WorkContext.ConnectString).Get<string>($@"SELECT Id FROM tbl_goods_class WHERE CompID ={_WorkContext.CompID} and IsDelete=0{sbTree.ToString()}");
                    var sqlWhereClasIdId = string.Join("','", ClasIds);
                    sqlWhereClasIdId = "'" + sqlWhereClasIdId + "'";
                    sbSqlWhereGoods.AppendFormat(" AND t.GoodsClass in ({0})", sqlWhereClasIdId);
                }

                // The key is bound as @Key, not concatenated. Type "1" matches exact GoodsCode or
                // NameCode, a name containing the key, or a goods id found through
                // tbl_goods_secondarycode. Any other Type matches only exact GoodsCode or the
                // secondary code.
                if (!string.IsNullOrEmpty(inputDto.Key))
                {
                    //1模糊搜索
                    if (inputDto.Type == "1")
                    {
                        sbSqlWhereGoods.Append(" AND (t.GoodsCode=@Key OR t.NameCode=@Key OR t.GoodsName like CONCAT('%',@Key,'%')");
                        sbSqlWhereGoods.AppendFormat(" OR t.Id=(select GoodsID from tbl_goods_secondarycode where SecondaryCode=@Key and CompId={0}) )", _WorkContext.CompID);
                    }
                    else
                    {
                        sbSqlWhereGoods.Append(" AND (t.GoodsCode=@Key ");
                        sbSqlWhereGoods.AppendFormat(" OR t.Id=(select GoodsID from tbl_goods_secondarycode where SecondaryCode=@Key and CompId={0}) )", _WorkContext.CompID);
                    }
                }
                #endregion
            }
            else
            {
                #region 套餐类
                // Combo rows come from tbl_count_combo with a constant GoodsType of 5 and zero
                // discount fields, so the loop below treats them as combos.
                sql = " select SQL_CALC_FOUND_ROWS 5 as GoodsType,Id,ComboCode as GoodsCode,ComboName as GoodsName,Price, " +
                    "ComboImg Images,IsPoint,PointType,0 as MinDiscount,0 as IsDiscount from tbl_count_combo where {0} {1}; SELECT FOUND_ROWS() as total;";
                // Combos are paged with the same offset rule as goods but ordered by ComboName.
                sqlPage = string.Format(" ORDER BY ComboName  " + " LIMIT {0}, {1}  ",
                   page == 0 ? 0 : (page - 1) * rows, rows);
                sbSqlWhereGoods.AppendFormat(" CompID={0} AND IsDelete=0 AND IsEnable=0 ", _WorkContext.CompID);

              
                if (!string.IsNullOrEmpty(inputDto.Key))
                {
                    // Type "1" matches exact code or a name containing the key; otherwise code or
                    // name must match exactly.
                    if (inputDto.Type == "1")
                    {
                        sbSqlWhereGoods.Append(" AND (ComboCode=@Key OR ComboName like CONCAT('%',@Key,'%') )");
                    }
                    else
                    {
                        sbSqlWhereGoods.Append(" AND (ComboCode=@Key OR ComboName = @Key )");
                    }
                }
                sbSqlWhereGoods.AppendFormat(" and ShopID='{0}'", _WorkContext.ShopID);
                #endregion
            }
            // The WHERE text fills {0} and the ORDER/LIMIT text fills {1} of whichever template
            // the branch chose.
            var sqlPrint = string.Format(sql, sbSqlWhereGoods.ToString(), sqlPage);
            // GetPaged runs the two-statement SQL and sets total from the FOUND_ROWS result, with
            // inputDto.Key supplied for @Key.
            List<BaseCountGoodsAPIDto> data = new MySqlDapperRepository(_WorkContext.ConnectString)
                   .GetPaged<BaseCountGoodsAPIDto>(sqlPrint, out total, new { Key = inputDto.Key });
            if (data != null && data.Any())
            {
                // Both lists start empty, so the goods branch can run the same loop without null
                // checks.
                List<GoodsInfo> GoodsInfos = new List<GoodsInfo>();
                List<CountComboDetail> CountComboDetails = new List<CountComboDetail>();
                //套餐
                if (inputDto.IsCombo == "1")
                {
                    // Details are fetched in one query for all combo ids on the page, then the
                    // goods in those details in a second query, instead of querying per row.
                    string[] ids = data.Where(p => p.GoodsType == 5).Select(p => p.Id).ToArray();
                    //获取套餐详情
                    CountComboDetails = _CountComboDetailRepository.Get(p => ids.Contains(p.ComboID) && p.CompID == _WorkContext.CompID);

                    string[] ids_combogoods = CountComboDetails.Select(p => p.GoodsID).ToArray();
                    GoodsInfos = _GoodsInfoRepository.Get(p => ids_combogoods.Contains(p.Id)
                    && p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsShelf == 1);
                }

                foreach (var item in data)
                {
                    // Every row gets a non-null ComboDetail list, which stays empty for goods
                    // rows.
                    item.ComboDetail = new List<CountGoodsDetailDto>();
                    //绑定套餐详情
                    if (item.GoodsType == 5)
                    {
                        var goodsCombo = CountComboDetails.Where(p => p.ComboID == item.Id);
                        if (goodsCombo != null && goodsCombo.Any())
                        {
                            foreach (var itm in goodsCombo)
                            {
                                var g = GoodsInfos.FirstOrDefault(p => p.Id == itm.GoodsID);
                                if (g != null && !string.IsNullOrWhiteSpace(g.Id))
                                {
                                    CountGoodsDetailDto dto = new CountGoodsDetailDto();
                                    dto.Id = g.Id;
                                    dto.GoodsCode = g.GoodsCode;
                                    dto.GoodsName = g.GoodsName;
                                    // The detail quantity is cast to decimal for the DTO;
                                    // EffectiveValue and EffectiveType are copied as they are.
                                    dto.Qty = (decimal)itm.Qty;
                                    dto.EffectiveValue = itm.EffectiveValue;
                                    dto.EffectiveType = itm.EffectiveType;
                                    item.ComboDetail.Add(dto);
                                }
                            }
                        }
                        item.GoodsTypeName = "套餐";
                    }
                    else if (item.GoodsType == 2)
                    {
                        item.GoodsTypeName = "服务";
                        // specials starts as the list Price and discounts as the row's Specials.
                        // With the shop-setting module on, the call may replace both through ref
                        // with shop-specific values before they are written back.
                        decimal specials = item.Price;
                        int isDiscount = 1;
                        decimal discounts = item.Specials;
                        if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                        {
                            new GoodsShopSettingService(_WorkContext).GetGoodsShopSettingInfoByShopID(item.Id, null, item.SellingPriceType,
                               ref specials, ref discounts, ref isDiscount, 1);
                        }
                        // Price receives the possibly adjusted selling price and Specials the
                        // possibly adjusted special value; without the module both keep their
                        // queried values.
                        item.Price = specials;
                        item.Specials = discounts;
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// 商品列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <param name="SortFiled">排序字段</param>
        /// <param name="isShowShelf">是否只查询上架商品--0是,1否(默认)</param>
        /// <param name="isShowTimeGoods">是否可查询计时商品--0否(默认),1是</param>
        /// <returns></returns>
        public GoodsInfoAPIShowDto GetGoodsListPage(int page, int rows, out int total, string key, string SortFiled, int isShowShelf = 1, int isShowTimeGoods = 0)
        {
            // Runs two queries on the read connection: an aggregate of stock value and quantity
            // for the current shop, then one page of goods with each goods' summed stock. Shelf
            // status from the mall table and a display type name are added per row afterwards.
            GoodsInfoAPIShowDto dataShow = new GoodsInfoAPIShowDto();
            var sysArgs = new SysArgumentService(_WorkContext).GetCacheByCompID();
            StringBuilder sbSqlTotal = new StringBuilder();
            // TotalPrice is the sum of StockNum * AveragePrice rounded to 2 places, and TotalNum
            // the summed quantity. IFNULL turns "no matching stock" into 0.
            sbSqlTotal.Append(" SELECT ROUND(IFNULL(SUM(s.StockNum * s.AveragePrice),0),2) AS TotalPrice,ROUND(IFNULL(SUM(s.StockNum),0),2) AS TotalNum FROM tbl_goods g ");
            // For multi-spec goods (SpecsType 1) only stock rows whose spec is undeleted count;
            // single-spec goods count all their stock rows.
            sbSqlTotal.Append(" LEFT JOIN tbl_goods_stock s ON g.Id = s.GoodsID AND g.CompID = s.CompID LEFT JOIN tbl_goods_specs p ON p.Id=s.SpecsId  and p.CompId=s.CompId WHERE g.IsDelete=0 AND ((g.SpecsType=1 AND p.IsDelete=0 ) or (g.SpecsType=0 AND 1=1)) and g.IsGift=0 ");
            sbSqlTotal.AppendFormat(" and g.CompID={0} and s.ShopID='{1}' ", _WorkContext.CompID, _WorkContext.ShopID);
            if (!string.IsNullOrEmpty(key))
            {
                sbSqlTotal.Append(" AND (g.GoodsName like CONCAT('%',@Key,'%')  OR g.GoodsCode=@Key)");
            }
            // isShowShelf 0 restricts to shelved goods; the default 1 includes unshelved goods
            // too.
            if (isShowShelf == 0)
            {
                sbSqlTotal.AppendFormat($@" AND g.IsShelf = 1 ");
            }
            using (var conn = new MySqlConnection(_WorkContext.ReadConnectString))
            {
                // The aggregate has no GROUP BY, so MySQL returns one row even when nothing
                // matches, and dataShow is populated before Goods is assigned below.
                dataShow = conn.QueryFirstOrDefault<GoodsInfoAPIShowDto>(sbSqlTotal.ToString(), new { Key = key });
            }

            //临时的表tbl
            StringBuilder sbSqlFrom = new StringBuilder();
            // The derived table g holds the filtered goods. The LEFT JOIN keeps goods without
            // stock rows, and IFNULL reports their StockNum as 0.
            sbSqlFrom.Append(" select g.*,IFNULL(s.StockNum,0) as StockNum from ");
            sbSqlFrom.Append(" (select Id,GoodsCode,GoodsName,GoodsClass,GoodsType,Price,Images,MeasureUnit,IsShelf,ShopID,IsWeighable,SpecsType,Sort,CreateTime from tbl_goods  ");
            sbSqlFrom.AppendFormat(" where CompID={0} AND IsDelete=0  and IsGift=0 ", _WorkContext.CompID);
            //跨店共享
            if (sysArgs != null && sysArgs.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)//跨店共享 并且不是总店
            {
                sbSqlFrom.AppendFormat($" and (ShopID='{_WorkContext.ShopID}' or ShopID='{_WorkContext.MShopID}')");
            }
            if (!string.IsNullOrEmpty(key))
            {
                sbSqlFrom.Append(" AND (GoodsName like CONCAT('%',@Key,'%')  OR GoodsCode=@Key)");
            }
            if (isShowShelf == 0)
            {
                sbSqlFrom.AppendFormat($@" AND IsShelf = 1 ");
            }
            // With the default isShowTimeGoods 0, goods of type 3 are left out.
            if (isShowTimeGoods == 0)
            { //去除计时商品
                sbSqlFrom.AppendFormat($@" AND GoodsType != 3 ");
            }
            // This ORDER BY sits inside the derived table; the final order comes from the outer
            // ORDER BY built below.
            sbSqlFrom.Append(" ORDER BY `Sort` DESC,CreateTime DESC ) g LEFT JOIN  ");
            // Stock is summed per goods for the current shop only, leaving out stock of deleted
            // specs on multi-spec goods, the same rule as the totals query.
            sbSqlFrom.Append(" (select SUM(IFNULL(gs.StockNum,0)) as StockNum,gs.GoodsID from tbl_goods_stock gs LEFT JOIN `tbl_goods` g2 ON g2.Id=gs.GoodsID and g2.CompId=gs.CompId LEFT JOIN tbl_goods_specs p ON p.Id=gs.SpecsId  and p.CompId=gs.CompId");
            sbSqlFrom.AppendFormat(" where gs.CompID={0} AND gs.ShopID='{1}' AND ((g2.SpecsType=1 AND p.IsDelete=0 ) or (g2.SpecsType=0 AND 1=1)) GROUP BY gs.GoodsID) s ON g.Id = s.GoodsID ", _WorkContext.CompID, _WorkContext.ShopID);
            string sqlWhere = string.Empty;
            // A caller sort column is used only if it consists of word characters, backticks, dots
            // and commas, and it is always sorted descending. Example: "StockNum" gives ORDER BY
            // StockNum desc LIMIT 0, 20 for page 1 and rows 20. Anything else falls back to Sort
            // then CreateTime, both descending.
            if (!string.IsNullOrEmpty(SortFiled) && Regex.IsMatch(SortFiled, @"^[\w`.,]+$"))
            {
                sqlWhere = string.Format("ORDER BY {2} desc  LIMIT {0}, {1}  ",
                 page == 0 ? 0 : (page - 1) * rows, rows, SortFiled);
            }
            else
            {
                sqlWhere = string.Format("ORDER BY `Sort` DESC,CreateTime desc  LIMIT {0}, {1}  ",
                  page == 0 ? 0 : (page - 1) * rows, rows);
            }
            // The whole query is wrapped once more so SQL_CALC_FOUND_ROWS counts the joined rows
            // before LIMIT.
            string sql = string.Format(" SELECT SQL_CALC_FOUND_ROWS * FROM  ({0}) tbl {1}; SELECT FOUND_ROWS() as total; ", sbSqlFrom.ToString(), sqlWhere);
            dataShow.Goods = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<GoodsInfoAPIDto>(sql, out total, new { Key = key });

            if (dataShow.Goods != null && dataShow.Goods.Any())
            {
                var goodsIds = dataShow.Goods.Select(p => p.Id).ToList();
                // Mall shelf rows for all goods on the page are loaded in one call and matched in
                // memory per goods.
                var mpMallShelvesGoodsList = _MPMallShelvesGoodsRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.GoodsID), null, true);
                foreach (var item in dataShow.Goods)
                {                
                    //商城上下架状态，0是下架，1是上架
                    item.ShelvesStatus = 0;
                    var goods = mpMallShelvesGoodsList.FirstOrDefault(p => p.GoodsID == item.Id);
                    if (goods != null)
                    {
                        item.ShelvesStatus = goods.ShelvesStatus;
                    }
                    // The type name is chosen in order: GoodsType 5, 4, 3, 2, then weighable, then
                    // multi-spec, else ordinary. A weighable goods of type 2 therefore gets the
                    // type 2 name.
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
                    else if (item.IsWeighable == 1)
                    {
                        item.GoodsTypeName = "称重";
                    }
                    else if (item.SpecsType == 1)
                    {
                        item.GoodsTypeName = "多规格";
                    }
                    else
                    {
                        item.GoodsTypeName = "普通";
                    }
                }
            }
            return dataShow;
        }
        /// <summary>
        /// 计次套餐商品选择moudal
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <param name="isShowShelf"></param>
        /// <returns></returns>
        public List<GoodsInfoAPIDto> GetComboGoodsListPage(int page, int rows, out int total, string key, int isShowShelf = 1)
        {
            // Lists goods that can go into a count combo, excluding weighable, multi-spec and
            // type-3 goods and gifts. Each goods carries its summed stock in the current shop and
            // is paged by GoodsName.
            List<GoodsInfoAPIDto> data = new List<GoodsInfoAPIDto>();
            var sysArgs = new SysArgumentService(_WorkContext).GetCacheByCompID();
            //临时的表tbl
            StringBuilder sbSqlFrom = new StringBuilder();
            // The same derived-table shape as GetGoodsListPage: goods missing from tbl_goods_stock
            // still appear, with StockNum 0.
            sbSqlFrom.Append(" select g.*,IFNULL(s.StockNum,0) as StockNum from ");
            sbSqlFrom.Append(" (select Id,GoodsCode,GoodsName,GoodsClass,GoodsType,Price,Images,MeasureUnit,IsShelf,ShopID from tbl_goods  ");
            sbSqlFrom.AppendFormat(" where CompID={0} AND IsDelete=0  and IsGift=0 and IsWeighable=0 and SpecsType=0 and GoodsType!=3 ", _WorkContext.CompID);
            //跨店共享
            if (sysArgs != null && sysArgs.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)//跨店共享 并且不是总店
            {
                sbSqlFrom.AppendFormat($" and (ShopID='{_WorkContext.ShopID}' or ShopID='{_WorkContext.MShopID}')");
            }
            if (!string.IsNullOrEmpty(key))
            {
                sbSqlFrom.Append(" AND (GoodsName like CONCAT('%',@Key,'%')  OR GoodsCode=@Key)");
            }
            // isShowShelf 0 lists only shelved goods; the default 1 lists both.
            if (isShowShelf == 0)
            {
                sbSqlFrom.AppendFormat($@" AND IsShelf = 1 ");
            }
            sbSqlFrom.Append(" ) g LEFT JOIN  ");
            // Stock is summed over all of the current shop's stock rows for each goods, with no
            // spec filter, since multi-spec goods are already excluded.
            sbSqlFrom.Append(" (select SUM(IFNULL(StockNum,0)) as StockNum,GoodsID from tbl_goods_stock ");
            sbSqlFrom.AppendFormat(" where CompID={0} AND ShopID='{1}' GROUP BY GoodsID) s ON g.Id = s.GoodsID ", _WorkContext.CompID, _WorkContext.ShopID);

            // Sorted by GoodsName descending, with the same offset rule where page 0 acts as page
            // 1.
            string sqlWhere = string.Format("ORDER BY GoodsName desc  LIMIT {0}, {1}  ",
                page == 0 ? 0 : (page - 1) * rows, rows);

            string sql = string.Format(" SELECT SQL_CALC_FOUND_ROWS * FROM  ({0}) tbl {1}; SELECT FOUND_ROWS() as total; ", sbSqlFrom.ToString(), sqlWhere);
            data = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<GoodsInfoAPIDto>(sql, out total, new { Key = key });
            // Each row gets a display type name from GoodsType first, then the weighable and
            // multi-spec flags, else the ordinary name.
            if (data != null)
            {
                foreach (var item in data)
                {
                    if (item.GoodsType == 2)
                    {
                        item.GoodsTypeName = "服务";
                    }
                    else if (item.GoodsType == 3)
                    {
                        item.GoodsTypeName = "计时";
                    }
                    else if (item.GoodsType == 4)
                    {
                        item.GoodsTypeName = "计次";
                    }
                    else if (item.GoodsType == 5)
                    {
                        item.GoodsTypeName = "套餐";
                    }
                    else if (item.IsWeighable == 1)
                    {
                        item.GoodsTypeName = "称重";
                    }
                    else if (item.SpecsType == 1)
                    {
                        item.GoodsTypeName = "多规格";
                    }
                    else
                    {
                        item.GoodsTypeName = "普通";
                    }
                }
            }
            return data;
        }
    }
}
