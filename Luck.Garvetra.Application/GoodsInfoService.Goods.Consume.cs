/*
 * Lists goods, combos or a member's count cards for picking during a consumption, as one paged
 * MySQL query whose shape inputDto.Type chooses. GetGoodsConsumeListPage first escapes the search
 * key, checks the optional class and works out which goods classes are on or off shelf for the
 * current shop. It ends early with an empty page when the class is invalid or no class is on
 * shelf. The switch then fills whereSql, strsql and strSql and leaves a derived table in goodsSql,
 * which a common step wraps with ordering, LIMIT and a found-rows count before GetPaged runs it.
 * The returned rows are then completed in memory: combo stock for types 2 and 4, expiry for type
 * 3, time-rule prices for type 6, and for every type shop prices, a zero floor on stock, the
 * parent class and a type name.
 */
using System;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Log4Net;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///商品相关查询业务逻辑
    /// </summary>
    public partial class GoodsInfoService : ServiceBase
    {
        /// <summary>
        /// 查询商品列表用于消费时选择
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<GoodsInfoConsumeAPIDto> GetGoodsConsumeListPage(int page, int rows, out int total, GoodsListFilterDto inputDto)
        {
            // joinSql is spliced right after the tbl_goods table (after the shop-setting join
            // where there is one) in the generated goods queries, and strSql right after the WHERE
            // text. strSql is set only in types 7 and 8, where it repeats the shelf test, and in
            // the type 4 fallback, where it carries a HAVING clause. The lower-case strsql
            // declared below is a different variable: it holds the per-goods stock subquery.
            string joinSql = string.Empty, strSql = string.Empty;
            // These company settings decide three things below: whether goods are shared between
            // shops (GoodsIsSharedBetweenShop), whether stock may go negative
            // (IsAallowNegativeInventory; 0 adds stock conditions), and how count cards are shared
            // across shops (IsCountShare, IsCountGiftShare).
            var sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID(false);//获取系统参数配置
            // Goods ids that are on shelf for this shop. They are filled only when the
            // goods.manager.goodsshopsetting module is enabled and the company has more than one
            // shop.
            List<string> ids = new List<string>();
            String strsql = String.Empty;
            string whereSql = String.Empty;
            string goodsSql = String.Empty;
            // The key goes through MySqlHelper.EscapeString because it is later placed inside
            // quoted SQL literals such as '{0}' and '%{0}%'. A null or empty key is kept as it is,
            // and the key filters below are added only when inputDto.Key is not empty.
            var key = string.IsNullOrEmpty(inputDto.Key) ? inputDto.Key : MySql.Data.MySqlClient.MySqlHelper.EscapeString(inputDto.Key);
            // The member id gets the same treatment. Only the type 3 count-card query uses it.
            var memId = string.IsNullOrEmpty(inputDto.MemID) ? inputDto.MemID : MySql.Data.MySqlClient.MySqlHelper.EscapeString(inputDto.MemID);

            // This shop count is used together with the goods.manager.goodsshopsetting module flag
            // in types 1, 4, 5, 6 and 9. With more than one shop, shelf state comes per shop from
            // GetOnShelfGoodsIds. Otherwise the goods' own IsShelf flag decides.
            var shopCount = new MySqlDapperRepository(_WorkContext.ConnectString).Single<int>(string.Format("select count(1) from tbl_shop where compid = {0}", _WorkContext.CompID));

            // lsts receives the class ids that are on shelf for the current shop, and lsts2 the
            // ids that are off shelf. Both are filled below from tbl_goods_class_shelves and
            // decide the cls strategy.
            List<string> lsts = new List<string>();
            List<string> lsts2 = new List<string>();
            // sbr collects an optional class filter that is appended to the tbl_goods_class
            // lookups later. It stays empty when no ClassID is given. Every fragment it can hold
            // starts with " AND", so a length above 1 means a class was chosen.
            var sbr = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(inputDto.ClassID))
            {
                // All classes of the company are loaded to validate ClassID. A class that does not
                // exist or is deleted ends the method at once with total 0 and an empty list.
                var classes = new GoodsClassService(_WorkContext).GetAll(false);

                //判断分类是否存在
                if (classes.Any(p => p.Id == inputDto.ClassID && p.IsDelete == 0))
                {
                    var gClass = classes.FirstOrDefault(p => p.Id == inputDto.ClassID && p.IsDelete == 0);

                    //如果是一级分类 查询其下所有的二级分类id集合
                    if (string.IsNullOrWhiteSpace(gClass.ParentID) || gClass.ParentID == "0")
                    {
                        sbr.AppendFormat(" AND (Id='{0}' or ParentID='{0}') ", inputDto.ClassID);
                    }
                    else
                    {
                        sbr.AppendFormat(" AND Id='{0}' ", inputDto.ClassID);
                    }
                }
                else
                {
                    total = 0;
                    return new List<GoodsInfoConsumeAPIDto>();
                }
            }
            // 店铺商品分类
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                lsts = new MySqlDapperRepository(_WorkContext.ConnectString)
                    .Get<string>(string.Format(
                        "SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID ={0} and ShopID='{1}' and IsShelf=1 and IsDelete=0",
                        _WorkContext.CompID, _WorkContext.ShopID));

                lsts2 = new MySqlDapperRepository(_WorkContext.ConnectString)
                    .Get<string>(string.Format(
                        "SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID ={0} and ShopID='{1}' and IsShelf=0 and IsDelete=0",
                        _WorkContext.CompID, _WorkContext.ShopID));
            }
            else
            {
                // A branch shop merges two sources: its own rows, plus main-shop rows for classes
                // the branch has no row for, so a branch row overrides the main shop's. Example:
                // the main shop has C1 on and C2 off, and the branch has C2 on. The union then
                // holds C2 on (branch) and C1 on (main), so lsts becomes {C2, C1} and lsts2 is
                // empty.
                lsts = new MySqlDapperRepository(_WorkContext.ConnectString)
                    .Get<string>(string.Format(
                        "SELECT ClsId FROM (SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={0} and ShopID='{2}' and IsDelete=0 union ALL SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={0} and ShopID='{1}' and IsDelete=0 AND ClsId not in (SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID = {0} and ShopID='{2}' and IsDelete=0)) t  WHERE t.IsShelf=1",
                        _WorkContext.CompID, _WorkContext.MShopID, _WorkContext.ShopID));

                // Same merge as above, keeping the off-shelf rows (IsShelf=0) instead.
                lsts2 = new MySqlDapperRepository(_WorkContext.ConnectString)
                    .Get<string>(string.Format(
                        "SELECT ClsId FROM (SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={0} and ShopID='{2}' and IsDelete=0 union ALL SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={0} and ShopID='{1}' and IsDelete=0 AND ClsId not in (SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID = {0} and ShopID='{2}' and IsDelete=0)) t  WHERE t.IsShelf=0",
                        _WorkContext.CompID, _WorkContext.MShopID, _WorkContext.ShopID));
            }
            // The two counts pick how the class filter is written in each goods query. cls 0 means
            // nothing is off shelf, so every undeleted class is allowed. cls 1 means on-shelf
            // classes are at least as many as off-shelf ones, so the shorter off list is excluded
            // with NOT IN. cls 2 means the on list is shorter, so it is included with IN. Example:
            // 12 on and 3 off give cls 1; 2 on and 5 off give cls 2.
            var count1 = lsts.Count;
            var count2 = lsts2.Count;
            var cls = 0;
            // With no on-shelf class, no goods can qualify, so an empty page with total 0 is
            // returned before any goods query runs.
            if (count1 == 0)
            {
                total = 0;
                return new List<GoodsInfoConsumeAPIDto>();
            }
            else
            {
                if (count2 == 0)
                {
                    cls = 0;
                }
                else if (count1 >= count2)
                {
                    cls = 1;
                }
                else
                {
                    cls = 2;
                }
            }
            // inputDto.Type chooses the query. Each branch leaves a derived table "(...) as temp"
            // in goodsSql, which the paging code after the switch wraps. whereSql is empty when a
            // branch starts, so branches that use += begin from their own first condition.
            switch (inputDto.Type)
            {
                case "1"://所有商品
                    // Type 1 lists all undeleted, non-gift goods of GoodsType 1 and 2 in the
                    // company. The alias t is tbl_goods in the final statement built further down.
                    whereSql = $" t.IsDelete=0 and t.IsGift=0 and t.GoodsType in(1,2) AND t.CompID=" + _WorkContext.CompID;

                    // When goods are not shared between shops, a branch sees goods owned by itself
                    // or by the main shop. The main shop gets no shop filter here.
                    if (sysArgumentsDto != null && sysArgumentsDto.GoodsIsSharedBetweenShop == 0)
                    {
                        if (_WorkContext.ShopID != _WorkContext.MShopID)
                            whereSql +=
                                $" and (t.ShopID='{_WorkContext.ShopID}' or t.ShopID='{_WorkContext.MShopID}')";
                    }
                    // The key matches an exact goods code, part of the name code or name, a
                    // secondary barcode in tbl_goods_secondarycode, or a specification number in
                    // tbl_goods_specs. The closing parenthesis is appended by the second
                    // statement, so the two parts must stay together.
                    if (!string.IsNullOrEmpty(inputDto.Key))
                    {
                        whereSql += string.Format(" AND (t.GoodsCode='{0}' OR t.NameCode like '%{0}%' OR t.GoodsName like '%{0}%' ",
                            key);
                        whereSql +=
                            $" OR t.Id=(select GoodsID from tbl_goods_secondarycode where SecondaryCode='{key}' and CompID={_WorkContext.CompID}) OR t.Id in (select GoodsID from tbl_goods_specs where SpecsNo = '{key}' and CompID = {_WorkContext.CompID}) )";
                    }
                    // With negative stock disallowed, type 2 goods pass without a stock test, but
                    // type 1 goods need StockNum > 0 from s. s is the stock subquery left-joined
                    // in goodsSql, so a goods with no positive stock row at this shop has NULL
                    // there and is dropped.
                    if (sysArgumentsDto.IsAallowNegativeInventory == 0)
                    {
                        //不允许 负库存消费 则 只可选择|称重商品不限制 商品和服务类型有库存限制
                        whereSql += " AND (t.GoodsType = 2 OR ( t.GoodsType = 1 AND s.StockNum > 0 )) ";
                    }
                    // cls 1 excludes the off-shelf classes. For example, lsts2 = [C2, C5] becomes
                    // " AND t.GoodsClass not in ('C2','C5')".
                    if (cls == 1)
                    {
                        var offShelfClassIds = lsts2.Join("','");
                        offShelfClassIds = "'" + offShelfClassIds + "'";
                        whereSql += string.Format(" AND t.GoodsClass not in ({0})", offShelfClassIds);

                        // When a class was chosen, the class ids matching sbr are looked up and
                        // added as an IN list. If that lookup returns nothing, only the off-shelf
                        // exclusion applies.
                        if (sbr.Length > 1)
                        {
                            var strclsitem = new MySqlDapperRepository(_WorkContext.ConnectString)
                                .Get<string>(string.Format(
                                    "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                    _WorkContext.CompID, sbr));
                            if (strclsitem != null && strclsitem.Any())
                            {
                                var itemclc = strclsitem.Join("','");
                                itemclc = "'" + itemclc + "'";
                                whereSql += string.Format(" AND t.GoodsClass in ({0})", itemclc);
                            }
                        }
                    }
                    else if (cls == 2)
                    {
                        // cls 2 queries the class table for ids that are both in the on-shelf list
                        // and match sbr. The chosen class and the shelf list are thus applied
                        // together through one IN list.
                        var onShelfClassIds = lsts.Join("','");
                        onShelfClassIds = "'" + onShelfClassIds + "'";
                        var matchedClassIds = new MySqlDapperRepository(_WorkContext.ConnectString)
                            .Get<string>(string.Format(
                                "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0 and Id in ({1}){2}",
                                _WorkContext.CompID, onShelfClassIds, sbr)).Join("','");
                        matchedClassIds = "'" + matchedClassIds + "'";
                        whereSql += string.Format(" AND t.GoodsClass in ({0})", matchedClassIds);
                    }
                    else
                    {
                        // cls 0 means nothing is off shelf, so every undeleted class of the
                        // company that matches sbr is allowed.
                        var ss = new MySqlDapperRepository(_WorkContext.ConnectString)
                            .Get<string>(string.Format("SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                _WorkContext.CompID, sbr)).Join("','");
                        ss = "'" + ss + "'";
                        whereSql += string.Format(" AND t.GoodsClass in ({0})", ss);
                    }

                    // With the module and several shops, shelf state is per shop and comes from
                    // GetOnShelfGoodsIds. An empty result appends " and false ", so the query
                    // returns no rows. Otherwise the goods' own IsShelf flag is required.
                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && shopCount > 1)
                    {
                        ids = GetOnShelfGoodsIds(sysArgumentsDto);
                        if (ids != null && ids.Any())
                        {
                            whereSql += string.Format(" and t.Id in('{0}') ", ids.Join("','"));
                        }
                        else
                        {
                            whereSql += " and false ";
                        }
                    }
                    else
                    {
                        whereSql += " and t.IsShelf = 1 ";
                    }

                    joinSql = "";
                    // The stock subquery gives one row per goods with the sum of this shop's
                    // positive stock rows. For example, rows of 5, -2 and 3 give 8. The
                    // negative-inventory condition above reads this sum through the alias s.
                    strsql =
                        $"select GoodsID,CompID,SUM(StockNum) as StockNum from tbl_goods_stock a where CompID={_WorkContext.CompID} and ShopID ='{_WorkContext.ShopID}' and StockNum>0 GROUP BY GoodsID";

                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && shopCount > 1)
                    {
                        // With the module and several shops, the goods are also left-joined to
                        // this shop's shop-setting data. The returned IsShelf is ss.IsOfflineShelf
                        // when a row joins, otherwise the goods' own flag.
                        goodsSql =
                            $"(SELECT t.Id,t.GoodsCode,t.GoodsName,t.GoodsClass,t.Price,t.Images,t.IsPoint,t.PointType,t.MinDiscount,t.IsDiscount,t.MeasureUnit,t.Specials,IFNULL(s.StockNum,0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID,IFNULL( ss.IsOfflineShelf, t.IsShelf ) AS IsShelf from tbl_goods t LEFT JOIN (select * from tbl_goods_shopsetting where CompID = {_WorkContext.CompID}  AND ShopID = '{_WorkContext.ShopID}' LIMIT 1) ss ON t.Id = ss.GoodsID {joinSql} LEFT JOIN ({strsql}) s on t.Id=s.GoodsID AND t.CompID=s.CompID where {whereSql} {strSql}) as temp";
                    }
                    else
                    {
                        goodsSql =
                            $"(SELECT t.Id,t.GoodsCode,t.GoodsName,t.GoodsClass,t.Price,t.Images,t.IsPoint,t.PointType,t.MinDiscount,t.IsDiscount,t.MeasureUnit,t.Specials,IFNULL(s.StockNum,0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID,t.IsShelf from tbl_goods t {joinSql} LEFT JOIN ({strsql}) s on t.Id=s.GoodsID AND t.CompID=s.CompID where {whereSql} {strSql}) as temp";
                    }
                    break;
                case "2"://商品 服务 套餐
                    joinSql = "";
                    // Type 2 lists the current shop's combos. comboGoodsWhere follows the same cls
                    // rules as type 1, but on alias g, the goods inside each combo.
                    var comboGoodsWhere = new StringBuilder();
                    if (cls == 1)
                    {
                        var offShelfClassIds = lsts2.Join("','");
                        offShelfClassIds = "'" + offShelfClassIds + "'";
                        comboGoodsWhere.AppendFormat(" AND g.GoodsClass not in ({0})", offShelfClassIds);

                        if (sbr.Length > 1)
                        {
                            var strclsitem = new MySqlDapperRepository(_WorkContext.ConnectString)
                                .Get<string>(string.Format(
                                    "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                    _WorkContext.CompID, sbr));
                            if (strclsitem != null && strclsitem.Any())
                            {
                                var itemclc = strclsitem.Join("','");
                                itemclc = "'" + itemclc + "'";
                                comboGoodsWhere.AppendFormat(" AND g.GoodsClass in ({0})", itemclc);
                            }
                        }
                    }
                    else if (cls == 2)
                    {
                        var onShelfClassIds = lsts.Join("','");
                        onShelfClassIds = "'" + onShelfClassIds + "'";
                        var matchedClassIds = new MySqlDapperRepository(_WorkContext.ConnectString)
                            .Get<string>(string.Format(
                                "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0 and Id in ({1}){2}",
                                _WorkContext.CompID, onShelfClassIds, sbr)).Join("','");
                        matchedClassIds = "'" + matchedClassIds + "'";
                        comboGoodsWhere.AppendFormat(" AND g.GoodsClass in ({0})", matchedClassIds);
                    }
                    else
                    {
                        var ss = new MySqlDapperRepository(_WorkContext.ConnectString)
                            .Get<string>(string.Format("SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                _WorkContext.CompID, sbr)).Join("','");
                        ss = "'" + ss + "'";
                        comboGoodsWhere.AppendFormat(" AND g.GoodsClass in ({0})", ss);
                    }
                    // A combo is left out when any of its detail goods is off shelf (g.IsShelf=0)
                    // and falls inside the class scope held in comboGoodsWhere. The outer
                    // conditions are unprefixed because the outer query reads only tbl_combo.
                    whereSql += String.Format(" IsDelete=0 AND CompID={0} AND ShopID='{1}' and Id not in (select d.ComboId from tbl_combo_detail d inner join tbl_goods g on g.Id=d.GoodsId and g.CompID=d.CompID {2} where d.CompID={0} and g.IsShelf=0 {3} group by d.ComboId) ",
                        _WorkContext.CompID, _WorkContext.ShopID, joinSql, comboGoodsWhere.ToString());
                    if (!string.IsNullOrEmpty(inputDto.Key))
                    {
                        // The key matches an exact combo code or part of the combo name.
                        whereSql += string.Format(" AND (ComboCode='{0}' OR ComboName like '%{0}%' )", key);
                    }
                    //商品 服务 套餐
                    goodsSql =
                        $"(SELECT Id,ComboCode as GoodsCode,ComboName as GoodsName,Price,IsPoint,Images,PointType,IsDiscount,MinDiscount,0 as StockNum, ComboDetail as MeasureUnit,5 as GoodsType,0 AS Sort,CreateTime,1 as IsLimit,0 as IsEnableGoodsFlavor,0 SellingPriceType,ShopID from tbl_combo where {whereSql} ) as temp ";
                    break;
                case "3"://商品 次卡
                    // Type 3 lists the member's count cards. Limited cards (IsLimit=1) need
                    // remaining uses (Number>0), while unlimited cards (IsLimit=0) pass at any
                    // Number.
                    whereSql += string.Format(" ((d.Number>0 and d.IsLimit=1) or d.IsLimit=0) AND d.MemID='{0}' AND d.CompID={1} AND d.IsDelete=0 ",
                        memId, _WorkContext.CompID);

                    // With shared goods and shared count cards, cards from every shop are usable.
                    // If gift cards are not shared, a card with TotalMoney 0 still has to come
                    // from this shop. In every other setting, including missing settings, only
                    // this shop's cards are listed.
                    if (sysArgumentsDto != null && sysArgumentsDto.GoodsIsSharedBetweenShop == 1 && sysArgumentsDto.IsCountShare == 1)
                    {
                        if (sysArgumentsDto.IsCountGiftShare == 0)
                        {
                            whereSql += $" and (d.TotalMoney>0 OR (d.TotalMoney=0 AND d.ShopID='{_WorkContext.ShopID}'))";
                        }
                    }
                    else
                    {
                        whereSql += $" and d.ShopID='{_WorkContext.ShopID}' ";
                    }

                    // The key matches the card's goods code, the goods' name code, part of the
                    // card's goods name, or a secondary barcode. Here t is tbl_goods joined to the
                    // card row.
                    if (!string.IsNullOrEmpty(inputDto.Key))
                    {
                        whereSql += string.Format(" AND (d.GoodsCode='{0}' OR t.NameCode='{0}' OR d.GoodsName like '%{0}%' ",
                            key);
                        whereSql += string.Format(" OR d.GoodsID=(select GoodsID from tbl_goods_secondarycode where SecondaryCode='{0}' and CompID={1}) )",
                            key, _WorkContext.CompID);
                    }
                    // Card data is mapped onto the goods shape: GoodsType is fixed at 4, StockNum
                    // is the remaining count, IsGiveCountCard is 1 when ItemPrice is 0, and
                    // PassDate keeps the first eight characters cast to an integer. Id is the
                    // goods id, so several cards of one goods share it; MemberCountCardID is the
                    // card's own id.
                    goodsSql =
                        $"(SELECT (CASE ItemPrice WHEN 0 THEN 1 ELSE 0 END ) IsGiveCountCard,4 as GoodsType,d.GoodsID as Id,d.GoodsCode,d.GoodsName,d.Number as StockNum,CAST(SUBSTR(d.PassDate,1,8) AS UNSIGNED) AS PassDate,d.BillCode as BatchCode,t.Images as Images,d.TotalNum,d.Id as MemberCountCardID,t.Sort,t.CreateTime,d.IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID from tbl_member_count_card d LEFT JOIN tbl_goods t on d.GoodsID=t.Id and d.CompID=t.CompID  LEFT JOIN tbl_goods_class c on t.GoodsClass=c.Id and t.CompID=c.CompID where {whereSql} ) as temp";
                    break;
                case "4"://条码查询商品
                    // Type 4 looks up one barcode. classWhere limits rows to the company, to the
                    // owning shops when goods are not shared, and to classes GoodsClassService
                    // marks IsShelf 1. This path does not use lsts, lsts2 or sbr. stockWhere is
                    // applied only to the combo branch of the fallback.
                    var classWhere = new StringBuilder();
                    classWhere.AppendFormat(@" and t.CompID={0}", _WorkContext.CompID);
                    var stockWhere = new StringBuilder();
                    stockWhere.AppendFormat(@" and CompID={0}", _WorkContext.CompID);
                    if (sysArgumentsDto != null && sysArgumentsDto.GoodsIsSharedBetweenShop == 0)
                    {
                        if (_WorkContext.ShopID != _WorkContext.MShopID)
                        {
                            classWhere.AppendFormat(" and (t.ShopID='{0}' or t.ShopID='{1}')", _WorkContext.ShopID, _WorkContext.MShopID);
                        }
                    }
                    // Fallback combos are limited to the current shop whether or not goods are
                    // shared.
                    stockWhere.AppendFormat(@" and (ShopID='{0}')", _WorkContext.ShopID);
                    var classIds = new GoodsClassService(_WorkContext).GetAll(false).Where(p => p.IsShelf == 1).Select(p => p.Id).ToList();
                    if (classIds != null && classIds.Any())
                    {
                        var clsids = classIds.Join("','");
                        classWhere.AppendFormat(@"  AND t.GoodsClass in ('{0}') ", clsids);
                    }

                    joinSql = "";

                    // Same per-shop shelf choice as type 1. whereSql is still empty here, so it
                    // holds only this " and ..." condition, which is appended after the other
                    // conditions in both queries below.
                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && shopCount > 1)
                    {
                        ids = GetOnShelfGoodsIds(sysArgumentsDto);
                        if (ids != null && ids.Any())
                        {
                            whereSql += string.Format(" and t.Id in('{0}') ", ids.Join("','"));
                        }
                        else
                        {
                            whereSql += " and false ";
                        }
                    }
                    else
                    {
                        whereSql += " and t.IsShelf = 1 ";
                    }

                    //商品
                    var sqlgoods = string.Format(
                        @"SELECT t.Id,t.GoodsCode,t.GoodsClass,t.GoodsName,gsp.Price,t.Images,t.IsPoint,t.PointType,t.IsDiscount,t.MinDiscount,t.MeasureUnit,gsp.Specials,IFNULL(gst.StockNum, 0) AS StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,gsp.SpecsDetail,gsp.Id SpecsID,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID  FROM tbl_goods t LEFT JOIN tbl_goods_specs gsp ON t.Id=gsp.GoodsID AND t.CompID=gsp.CompID LEFT JOIN tbl_goods_stock gst ON gsp.Id = gst.SpecsId AND gst.CompID = gst.CompID WHERE t.IsDelete = 0 AND t.IsGift = 0 AND gsp.IsEnable=0 and t.GoodsType in(1,2) and gsp.SpecsNo='{0}' AND gst.ShopID='{2}' {1} {3} {4}",
                        key, classWhere, _WorkContext.ShopID, joinSql, whereSql);
                    // First attempt: the key as a specification number. A matching spec row
                    // carries its own price, specials, SpecsID and that spec's stock at this shop.
                    // The statement runs immediately, and a result with a non-blank Id becomes the
                    // page. Otherwise the goods-code and combo fallback below is built.
                    var gmodel = new MySqlDapperRepository(_WorkContext.ConnectString).Single<GoodsInfoConsumeAPIDto>(sqlgoods);
                    if (gmodel == null || string.IsNullOrWhiteSpace(gmodel.Id))
                    {
                        // The fallback matches goods by exact code or secondary barcode, then
                        // UNION ALL adds combos whose ComboCode equals the key. UNION ALL pairs
                        // columns by position, so the combo branch lists 24 values in the goods
                        // branch's order, with GoodsType 5 and zero stock. A column added to one
                        // branch needs a matching one in the other.
                        strSql = "";
                        // In the fallback, stock is summed per goods after GROUP BY Id, so the
                        // negative-inventory rule becomes a HAVING clause. The effect matches type
                        // 1: type 1 goods need a positive total at this shop.
                        if (sysArgumentsDto.IsAallowNegativeInventory == 0)
                        {
                            //不允许 负库存消费 则 只可选择|称重商品不限制 商品和服务类型有库存限制
                            strSql = " HAVING (t.GoodsType =2 or (t.GoodsType=1 and IFNULL(SUM(s.StockNum), 0) > 0))";
                        }

                        //商品 or 套餐
                        goodsSql = string.Format(
                            @"(SELECT t.Id,t.GoodsCode,t.GoodsClass,t.GoodsName,t.Price,t.Images,t.IsPoint,t.PointType,t.IsDiscount,t.MinDiscount,t.MeasureUnit,t.Specials,IFNULL(SUM(s.StockNum),0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID  from tbl_goods t  LEFT JOIN tbl_goods_stock s on t.Id=s.GoodsID AND s.ShopID='" +
                            _WorkContext.ShopID +
                            "' and t.CompID=s.CompID where t.IsDelete=0  and t.IsGift=0 {5} {6} and t.GoodsType in(1,2) and (t.GoodsCode='{0}' OR t.Id=(select GoodsID from tbl_goods_secondarycode where SecondaryCode='{0}' and CompID={3})) {1} GROUP BY Id {4} UNION ALL SELECT Id,ComboCode,'',ComboName,Price,'',IsPoint,PointType,IsDiscount,MinDiscount,ComboDetail,0,0 as StockNum,5,0,0,'','',0 AS Sort,CreateTime,1,0,0,ShopID from tbl_combo where IsDelete=0 and ComboCode='{0}' {2}) as temp",
                            key, classWhere, stockWhere, _WorkContext.CompID, strSql, joinSql, whereSql);
                    }
                    else
                    {

                        // A specification match is wrapped unchanged as the derived table, so that
                        // spec's price and SpecsID reach the in-memory steps.
                        goodsSql = string.Format("({0}) as temp", sqlgoods);
                    }
                    break;
                case "5": //所有商品
                    // Type 5 lists single-spec, non-weighable goods of GoodsType 1 and 2. Unlike
                    // type 1, the name code must match exactly, spec numbers are not searched, and
                    // no shop-setting join is added to the select.
                    whereSql =
                        $" t.IsDelete=0 and t.IsGift=0 and t.IsWeighable=0 and t.SpecsType=0 and t.GoodsType in(1,2) AND t.CompID=" + _WorkContext.CompID;

                    if (sysArgumentsDto != null && sysArgumentsDto.GoodsIsSharedBetweenShop == 0)
                    {
                        if (_WorkContext.ShopID != _WorkContext.MShopID)
                            whereSql +=
                                $" and (t.ShopID='{_WorkContext.ShopID}' or t.ShopID='{_WorkContext.MShopID}')";
                    }
                    if (!string.IsNullOrEmpty(inputDto.Key))
                    {
                        whereSql +=
                            $" AND (t.GoodsCode='{key}' OR t.NameCode='{key}' OR t.GoodsName like '%{key}%' ";
                        whereSql +=
                            $" OR t.Id=(select GoodsID from tbl_goods_secondarycode where SecondaryCode='{key}' and CompID={_WorkContext.CompID}) )";
                    }
                    if (sysArgumentsDto.IsAallowNegativeInventory == 0)
                    {
                        //不允许 负库存消费 则 只可选择|称重商品不限制 商品和服务类型有库存限制|次卡
                        whereSql += " AND (t.GoodsType =2 OR ( t.GoodsType = 1 AND s.StockNum > 0 )) ";
                    }
                    if (cls == 1)
                    {
                        var offShelfClassIds = lsts2.Join("','");
                        offShelfClassIds = "'" + offShelfClassIds + "'";
                        whereSql += string.Format(" AND t.GoodsClass not in ({0})", offShelfClassIds);

                        if (sbr.Length > 1)
                        {
                            var strclsitem = new MySqlDapperRepository(_WorkContext.ConnectString)
                                .Get<string>(string.Format(
                                    "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                    _WorkContext.CompID, sbr));
                            if (strclsitem != null && strclsitem.Any())
                            {
                                var itemclc = strclsitem.Join("','");
                                itemclc = "'" + itemclc + "'";
                                whereSql += string.Format(" AND t.GoodsClass in ({0})", itemclc);
                            }
                        }
                    }
                    else if (cls == 2)
                    {
                        var onShelfClassIds = lsts.Join("','");
                        onShelfClassIds = "'" + onShelfClassIds + "'";
                        var matchedClassIds = new MySqlDapperRepository(_WorkContext.ConnectString)
                            .Get<string>(string.Format(
                                "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0 and Id in ({1}){2}",
                                _WorkContext.CompID, onShelfClassIds, sbr)).Join("','");
                        matchedClassIds = "'" + matchedClassIds + "'";
                        whereSql += string.Format(" AND t.GoodsClass in ({0})", matchedClassIds);
                    }
                    else
                    {
                        var ss = new MySqlDapperRepository(_WorkContext.ConnectString)
                            .Get<string>(string.Format("SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                _WorkContext.CompID, sbr)).Join("','");
                        ss = "'" + ss + "'";
                        whereSql += string.Format(" AND t.GoodsClass in ({0})", ss);
                    }

                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && shopCount > 1)
                    {
                        ids = GetOnShelfGoodsIds(sysArgumentsDto);
                        if (ids != null && ids.Any())
                        {
                            whereSql += string.Format(" and t.Id in('{0}') ", ids.Join("','"));
                        }
                        else
                        {
                            whereSql += " and false ";
                        }
                    }
                    else
                    {
                        whereSql += " and t.IsShelf = 1 ";
                    }

                    joinSql = "";
                    // Same positive-stock subquery as type 1. The returned IsShelf here is always
                    // the goods' own flag.
                    strsql =
                        $"select GoodsID,CompID,SUM(StockNum) as StockNum from tbl_goods_stock a where CompID={_WorkContext.CompID} and ShopID ='{_WorkContext.ShopID}' and StockNum>0 GROUP BY GoodsID";

                    goodsSql =
                        $"(SELECT t.Id,t.GoodsCode,t.GoodsName,t.GoodsClass,t.Price,t.Images,t.IsPoint,t.PointType,t.MinDiscount,t.IsDiscount,t.MeasureUnit,t.Specials,IFNULL(s.StockNum,0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID,t.IsShelf from tbl_goods t {joinSql} LEFT JOIN ({strsql}) s on t.Id=s.GoodsID AND t.CompID=s.CompID where {whereSql} {strSql}) as temp";
                    break;
                case "6"://普通商品
                    {
                        // Type 6 lists single-spec, non-weighable, non-gift goods without any
                        // GoodsType filter. Timed goods (GoodsType 3) are therefore included, and
                        // their prices are filled from time rules after the query.
                        whereSql +=
                            $" t.IsDelete=0 and t.IsGift=0 and t.IsWeighable=0 and t.SpecsType=0 AND t.CompID=" + _WorkContext.CompID;

                        if (sysArgumentsDto != null && sysArgumentsDto.GoodsIsSharedBetweenShop == 0)
                        {
                            if (_WorkContext.ShopID != _WorkContext.MShopID)
                                whereSql +=
                                    $" and (t.ShopID='{_WorkContext.ShopID}' or t.ShopID='{_WorkContext.MShopID}')";
                        }
                        if (!string.IsNullOrEmpty(inputDto.Key))
                        {
                            whereSql += string.Format(" AND (t.GoodsCode='{0}' OR t.NameCode like '%{0}%' OR t.GoodsName like '%{0}%' ",
                                key);
                            whereSql +=
                                $" OR t.Id=(select GoodsID from tbl_goods_secondarycode where SecondaryCode='{key}' and CompID={_WorkContext.CompID}) )";
                        }
                        // Here GoodsType 2 and 3 skip the stock test, and type 1 goods still need
                        // positive stock at this shop.
                        if (sysArgumentsDto.IsAallowNegativeInventory == 0)
                        {
                            //不允许 负库存消费 则 只可选择|称重商品不限制 商品和服务类型有库存限制|次卡
                            whereSql += " AND (t.GoodsType in(2,3) OR ( t.GoodsType = 1 AND s.StockNum > 0 )) ";
                        }
                        if (cls == 1)
                        {
                            var offShelfClassIds = lsts2.Join("','");
                            offShelfClassIds = "'" + offShelfClassIds + "'";
                            whereSql += string.Format(" AND t.GoodsClass not in ({0})", offShelfClassIds);

                            if (sbr.Length > 1)
                            {
                                var strclsitem = new MySqlDapperRepository(_WorkContext.ConnectString)
                                    .Get<string>(string.Format(
                                        "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                        _WorkContext.CompID, sbr));
                                if (strclsitem != null && strclsitem.Any())
                                {
                                    var itemclc = strclsitem.Join("','");
                                    itemclc = "'" + itemclc + "'";
                                    whereSql += string.Format(" AND t.GoodsClass in ({0})", itemclc);
                                }
                            }
                        }
                        else if (cls == 2)
                        {
                            var onShelfClassIds = lsts.Join("','");
                            onShelfClassIds = "'" + onShelfClassIds + "'";
                            var matchedClassIds = new MySqlDapperRepository(_WorkContext.ConnectString)
                                .Get<string>(string.Format(
                                    "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0 and Id in ({1}){2}",
                                    _WorkContext.CompID, onShelfClassIds, sbr)).Join("','");
                            matchedClassIds = "'" + matchedClassIds + "'";
                            whereSql += string.Format(" AND t.GoodsClass in ({0})", matchedClassIds);
                        }
                        else
                        {
                            var ss = new MySqlDapperRepository(_WorkContext.ConnectString)
                                .Get<string>(string.Format("SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                    _WorkContext.CompID, sbr)).Join("','");
                            ss = "'" + ss + "'";
                            whereSql += string.Format(" AND t.GoodsClass in ({0})", ss);
                        }

                        if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && shopCount > 1)
                        {
                            ids = GetOnShelfGoodsIds(sysArgumentsDto);
                            if (ids != null && ids.Any())
                            {
                                whereSql += string.Format(" and t.Id in('{0}') ", ids.Join("','"));
                            }
                            else
                            {
                                whereSql += " and false ";
                            }
                        }
                        else
                        {
                            whereSql += " and t.IsShelf = 1 ";
                        }

                        joinSql = "";
                        strsql =
                            $"select GoodsID,CompID,SUM(StockNum) as StockNum from tbl_goods_stock a where CompID={_WorkContext.CompID} and ShopID ='{_WorkContext.ShopID}' and StockNum>0 GROUP BY GoodsID";
                        // Same choice as type 1: the shop-setting join and per-shop IsShelf apply
                        // only with the module and several shops.
                        if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && shopCount > 1)
                        {
                            goodsSql =
                                $"(SELECT t.Id,t.GoodsCode,t.GoodsName,t.GoodsClass,t.Price,t.Images,t.IsPoint,t.PointType,t.MinDiscount,t.IsDiscount,t.MeasureUnit,t.Specials,IFNULL(s.StockNum,0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID, IFNULL( ss.IsOfflineShelf, t.IsShelf ) AS IsShelf from tbl_goods t LEFT JOIN (select * from tbl_goods_shopsetting where CompID = {_WorkContext.CompID}  AND ShopID = '{_WorkContext.ShopID}' LIMIT 1) ss ON t.Id = ss.GoodsID {joinSql} LEFT JOIN ({strsql}) s on t.Id=s.GoodsID AND t.CompID=s.CompID where {whereSql} {strSql}) as temp";
                        }
                        else
                        {
                            goodsSql =
                                $"(SELECT t.Id,t.GoodsCode,t.GoodsName,t.GoodsClass,t.Price,t.Images,t.IsPoint,t.PointType,t.MinDiscount,t.IsDiscount,t.MeasureUnit,t.Specials,IFNULL(s.StockNum,0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID,t.IsShelf from tbl_goods t {joinSql} LEFT JOIN ({strsql}) s on t.Id=s.GoodsID AND t.CompID=s.CompID where {whereSql} {strSql}) as temp";
                        }

                        break;
                    }
                case "7":
                case "8":
                    {
                        // Types 7 and 8 list gift goods (IsGift=2) already on shelf and never
                        // consult GetOnShelfGoodsIds. Type 7 searches by exact goods code only;
                        // type 8 also by exact name code and part of the name.
                        whereSql +=
                            $" t.IsDelete=0 and t.IsGift=2 and t.IsShelf=1 and t.IsWeighable=0 and t.SpecsType=0 AND t.CompID=" + _WorkContext.CompID;

                        if (sysArgumentsDto != null && sysArgumentsDto.GoodsIsSharedBetweenShop == 0)
                        {
                            if (_WorkContext.ShopID != _WorkContext.MShopID)
                                whereSql +=
                                    $" and (t.ShopID='{_WorkContext.ShopID}' or t.ShopID='{_WorkContext.MShopID}')";
                        }
                        if (!string.IsNullOrEmpty(inputDto.Key))
                        {
                            if (inputDto.Type == "7")
                            {
                                whereSql +=
                                    $" AND t.GoodsCode='{key}' ";

                            }
                            else
                            {
                                whereSql +=
                                    $" AND (t.GoodsCode='{key}' OR t.NameCode='{key}' OR t.GoodsName like '%{key}%') ";
                            }
                        }
                        if (sysArgumentsDto.IsAallowNegativeInventory == 0)
                        {
                            //不允许 负库存消费 则 只可选择|称重商品不限制 商品和服务类型有库存限制|次卡
                            whereSql += " AND (t.GoodsType =2 OR ( t.GoodsType = 1 AND s.StockNum > 0 )) ";
                        }
                        if (cls == 1)
                        {
                            var offShelfClassIds = lsts2.Join("','");
                            offShelfClassIds = "'" + offShelfClassIds + "'";
                            whereSql += string.Format(" AND t.GoodsClass not in ({0})", offShelfClassIds);

                            if (sbr.Length > 1)
                            {
                                var strclsitem = new MySqlDapperRepository(_WorkContext.ConnectString)
                                    .Get<string>(string.Format(
                                        "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                        _WorkContext.CompID, sbr));
                                if (strclsitem != null && strclsitem.Any())
                                {
                                    var itemclc = strclsitem.Join("','");
                                    itemclc = "'" + itemclc + "'";
                                    whereSql += string.Format(" AND t.GoodsClass in ({0})", itemclc);
                                }
                            }
                        }
                        else if (cls == 2)
                        {
                            var onShelfClassIds = lsts.Join("','");
                            onShelfClassIds = "'" + onShelfClassIds + "'";
                            var matchedClassIds = new MySqlDapperRepository(_WorkContext.ConnectString)
                                .Get<string>(string.Format(
                                    "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0 and Id in ({1}){2}",
                                    _WorkContext.CompID, onShelfClassIds, sbr)).Join("','");
                            matchedClassIds = "'" + matchedClassIds + "'";
                            whereSql += string.Format(" AND t.GoodsClass in ({0})", matchedClassIds);
                        }
                        else
                        {
                            var ss = new MySqlDapperRepository(_WorkContext.ConnectString)
                                .Get<string>(string.Format("SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                    _WorkContext.CompID, sbr)).Join("','");
                            ss = "'" + ss + "'";
                            whereSql += string.Format(" AND t.GoodsClass in ({0})", ss);
                        }

                        // strSql repeats the shelf test after the WHERE text of the final select.
                        strSql = " AND t.IsShelf=1";
                        joinSql = "";
                        strsql =
                            $"select GoodsID,CompID,SUM(StockNum) as StockNum from tbl_goods_stock a where CompID={_WorkContext.CompID} and ShopID ='{_WorkContext.ShopID}' and StockNum>0 GROUP BY GoodsID";
                        goodsSql =
                            $"(SELECT t.Id,t.GoodsCode,t.GoodsName,t.GoodsClass,t.Price,t.Images,t.IsPoint,t.PointType,t.MinDiscount,t.IsDiscount,t.MeasureUnit,t.Specials,IFNULL(s.StockNum,0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID,t.IsShelf from tbl_goods t {joinSql} LEFT JOIN ({strsql}) s on t.Id=s.GoodsID AND t.CompID=s.CompID where {whereSql} {strSql}) as temp";
                    }
                    break;
                case "9"://所有商品带套餐
                    // Type 9 lists single-spec, non-weighable, non-gift goods plus combos. The key
                    // matches only an exact goods code or a secondary barcode.
                    whereSql +=
                        $" t.IsDelete=0 and t.IsGift=0 and t.IsWeighable=0 and t.SpecsType=0 AND t.CompID=" + _WorkContext.CompID;

                    if (sysArgumentsDto != null && sysArgumentsDto.GoodsIsSharedBetweenShop == 0)
                    {
                        if (_WorkContext.ShopID != _WorkContext.MShopID)
                            whereSql +=
                                $" and (t.ShopID='{_WorkContext.ShopID}' or t.ShopID='{_WorkContext.MShopID}')";
                    }
                    if (!string.IsNullOrEmpty(inputDto.Key))
                    {
                        whereSql +=
                            $" AND (t.GoodsCode='{key}' ";
                        whereSql +=
                            $" OR t.Id=(select GoodsID from tbl_goods_secondarycode where SecondaryCode='{key}' and CompID={_WorkContext.CompID}) )";
                    }
                    if (sysArgumentsDto.IsAallowNegativeInventory == 0)
                    {
                        //不允许 负库存消费 则 只可选择|称重商品不限制 商品和服务类型有库存限制|次卡
                        whereSql += " AND (t.GoodsType in(2,3) OR ( t.GoodsType = 1 AND s.StockNum > 0 )) ";
                    }
                    if (cls == 1)
                    {
                        var offShelfClassIds = lsts2.Join("','");
                        offShelfClassIds = "'" + offShelfClassIds + "'";
                        whereSql += string.Format(" AND t.GoodsClass not in ({0})", offShelfClassIds);

                        if (sbr.Length > 1)
                        {
                            var strclsitem = new MySqlDapperRepository(_WorkContext.ConnectString)
                                .Get<string>(string.Format(
                                    "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                    _WorkContext.CompID, sbr));
                            if (strclsitem != null && strclsitem.Any())
                            {
                                var itemclc = strclsitem.Join("','");
                                itemclc = "'" + itemclc + "'";
                                whereSql += string.Format(" AND t.GoodsClass in ({0})", itemclc);
                            }
                        }
                    }
                    else if (cls == 2)
                    {
                        var onShelfClassIds = lsts.Join("','");
                        onShelfClassIds = "'" + onShelfClassIds + "'";
                        var matchedClassIds = new MySqlDapperRepository(_WorkContext.ConnectString)
                            .Get<string>(string.Format(
                                "SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0 and Id in ({1}){2}",
                                _WorkContext.CompID, onShelfClassIds, sbr)).Join("','");
                        matchedClassIds = "'" + matchedClassIds + "'";
                        whereSql += string.Format(" AND t.GoodsClass in ({0})", matchedClassIds);
                    }
                    else
                    {
                        var ss = new MySqlDapperRepository(_WorkContext.ConnectString)
                            .Get<string>(string.Format("SELECT Id FROM tbl_goods_class WHERE CompID ={0} and IsDelete=0{1}",
                                _WorkContext.CompID, sbr)).Join("','");
                        ss = "'" + ss + "'";
                        whereSql += string.Format(" AND t.GoodsClass in ({0})", ss);
                    }

                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && shopCount > 1)
                    {
                        ids = GetOnShelfGoodsIds(sysArgumentsDto);
                        if (ids != null && ids.Any())
                        {
                            whereSql += string.Format(" and t.Id in('{0}') ", ids.Join("','"));
                        }
                        else
                        {
                            whereSql += " and false ";
                        }
                    }
                    else
                    {
                        whereSql += " and t.IsShelf = 1 ";
                    }

                    joinSql = "";
                    strsql =
                        $"select GoodsID,CompID,SUM(StockNum) as StockNum from tbl_goods_stock a where CompID={_WorkContext.CompID} and ShopID ='{_WorkContext.ShopID}' and StockNum>0 GROUP BY GoodsID";

                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && shopCount > 1)
                    {
                        // UNION ALL adds the current shop's combos whose code equals key. Columns
                        // pair by position with the goods branch: 25 values, with GoodsType 5,
                        // zero stock and IsShelf 1. Both statements in this branch must change
                        // together.
                        goodsSql =
                            $"(SELECT t.Id,t.GoodsCode,t.GoodsName,t.GoodsClass,t.Price,t.Images,t.IsPoint,t.PointType,t.MinDiscount,t.IsDiscount,t.MeasureUnit,t.Specials,IFNULL(s.StockNum,0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID,IFNULL( ss.IsOfflineShelf, t.IsShelf ) AS IsShelf from tbl_goods t LEFT JOIN (select * from tbl_goods_shopsetting where CompID = {_WorkContext.CompID}  AND ShopID = '{_WorkContext.ShopID}' LIMIT 1) ss ON t.Id = ss.GoodsID {joinSql} LEFT JOIN ({strsql}) s on t.Id=s.GoodsID AND t.CompID=s.CompID where {whereSql} {strSql} UNION ALL SELECT Id,ComboCode,ComboName,'',Price,'',IsPoint,PointType,MinDiscount,IsDiscount,ComboDetail,0,0 AS StockNum,5,0,0,'','',0 AS Sort,CreateTime,1,0,0,ShopID,1 FROM tbl_combo WHERE IsDelete = 0 AND ComboCode = '{key}' AND CompID = {_WorkContext.CompID} AND(ShopID = '{_WorkContext.ShopID}')) as temp";
                    }
                    else
                    {
                        goodsSql =
                            $"(SELECT t.Id,t.GoodsCode,t.GoodsName,t.GoodsClass,t.Price,t.Images,t.IsPoint,t.PointType,t.MinDiscount,t.IsDiscount,t.MeasureUnit,t.Specials,IFNULL(s.StockNum,0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.Sort,t.CreateTime,1 as IsLimit,t.IsEnableGoodsFlavor,t.SellingPriceType,t.ShopID,t.IsShelf from tbl_goods t {joinSql} LEFT JOIN ({strsql}) s on t.Id=s.GoodsID AND t.CompID=s.CompID where {whereSql} {strSql} UNION ALL SELECT Id,ComboCode,ComboName,'',Price,'',IsPoint,PointType,MinDiscount,IsDiscount,ComboDetail,0,0 AS StockNum,5,0,0,'','',0 AS Sort,CreateTime,1,0,0,ShopID,1 FROM tbl_combo WHERE IsDelete = 0 AND ComboCode = '{key}' AND CompID = {_WorkContext.CompID} AND(ShopID = '{_WorkContext.ShopID}')) as temp";
                    }

                    break;
            }

            // SQL_CALC_FOUND_ROWS makes the second statement, FOUND_ROWS(), report how many rows
            // the first would return without its LIMIT. That full count, not the page size, is the
            // figure meant for total.
            const string sql = @"SELECT SQL_CALC_FOUND_ROWS *  FROM {0} {1}; SELECT FOUND_ROWS() as total;";
            var query = "";
            // SortFiled is spliced as a column name, so it is used only when it holds just
            // letters, digits or underscores. The offset is (page - 1) * rows, with page 0 treated
            // like page 1: page 3 with 20 rows gives LIMIT 40, 20. The last sort key is
            // MemberCountCardID for type 3, because there Id repeats across cards of one goods.
            if (!string.IsNullOrEmpty(inputDto.SortFiled) && Regex.IsMatch(inputDto.SortFiled, @"^[A-Za-z0-9_]+$"))
            {
                query = string.Format(@"ORDER BY {3} DESC,{2} DESC LIMIT {0}, {1}  ",
                (page == 0 ? 0 : (page - 1) * rows), rows, inputDto.Type == "3" ? "MemberCountCardID" : "Id", inputDto.SortFiled);
            }
            else
            {
                query = string.Format(@"ORDER BY `Sort` DESC,CreateTime DESC,{2} DESC LIMIT {0}, {1}  ",
                (page == 0 ? 0 : (page - 1) * rows), rows, inputDto.Type == "3" ? "MemberCountCardID" : "Id");
            }

            var sqlstr = string.Format(sql, goodsSql, query);
            // The complete SQL text is logged at info level before it runs.
            LoggerHelper.Info(sqlstr);
            total = 0;
            // One round trip runs both statements. The rows come back as the list and the
            // found-rows figure through total.
            var list = new MySqlDapperRepository(_WorkContext.ConnectString).GetPaged<GoodsInfoConsumeAPIDto>(sqlstr, out total);

            #region 套餐处理
            // Type 2 combo stock. Detail rows for the listed combos at this shop are loaded once,
            // then their component goods that are undeleted and on shelf, then this shop's stock
            // rows for the components of GoodsType 1.
            if (inputDto.Type == "2" && list != null)
            {
                var comboIds = list.Select(p => p.Id).ToArray();
                var combodetials = _ComboDetailRepository.Get(p => comboIds.Contains(p.ComboID) && p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID);
                var ids_combogoods = combodetials.Select(p => p.GoodsID);
                var combogoods = _GoodsInfoRepository.Get(p => ids_combogoods.Contains(p.Id) && p.CompID == _WorkContext.CompID && p.IsDelete == (int)YesOrNoEnum.NO && p.IsShelf == 1);
                var ids_NormalGoods = combogoods.Where(p => p.GoodsType == 1).Select(p => p.Id);
                var stocks = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && ids_NormalGoods.Contains(p.GoodsID));
                foreach (var item in list)
                {
                    var detail = combodetials.Where(p => p.ComboID == item.Id).ToList();
                    if (detail != null)
                    {
                        // A component that is not among combogoods, because it is deleted or off
                        // shelf, is shown with the ProjectGoods type.
                        item.ComboDetail = detail.Select(p => new GoodsDetailDto
                        {
                            GoodsCode = p.GoodsCode,
                            GoodsName = p.GoodsName,
                            Id = p.GoodsID,
                            Qty = p.Qty,
                            GoodsType = (int?)combogoods.FirstOrDefault(g => g.Id == p.GoodsID)?.GoodsType ?? (int)GoodsTypeEnum.ProjectGoods
                        }).ToList();
                        // The query placed the combo's ComboDetail column in MeasureUnit, so it is
                        // cleared once the structured ComboDetail list is built.
                        item.MeasureUnit = "";
                        int HasNormalGoods = 0;// 0 | 1 （0:不包含商品、1:包含商品）
                        decimal cstocknum = 0;//最多可消费数量
                        // The sellable count is the smallest stock/Qty over normal components.
                        // Example: A has stock 10 and Qty 3, giving 3.33; B has stock 5 and Qty 2,
                        // giving 2.5. The minimum, 2.5, is floored to 2.
                        foreach (var d in detail)
                        {
                            var goodinfo = combogoods.FirstOrDefault(p => p.Id == d.GoodsID);

                            // A missing, deleted or off-shelf component makes the combo
                            // unavailable. Stock becomes 0 and HasNormalGoods 1, so the combo does
                            // not get the 999 default.
                            if (goodinfo == null || string.IsNullOrWhiteSpace(goodinfo.Id) || goodinfo.IsShelf == (int)YesOrNoEnum.NO)
                            {
                                //下架商品
                                HasNormalGoods = 1;
                                cstocknum = 0;
                                break;
                            }

                            if (goodinfo.GoodsType == (int)GoodsTypeEnum.NormalGoods)
                            {
                                HasNormalGoods = 1;
                                var stock = stocks.FirstOrDefault(p => p.GoodsID == goodinfo.Id);
                                if (stock != null)
                                {
                                    if (stock.StockNum >= d.Qty)
                                    {
                                        // With stock at least Qty and a positive Qty, tnum is at
                                        // least 1. A cstocknum of 0 can therefore mean "not set
                                        // yet", and the first ratio is taken before the minimum is
                                        // kept. Missing stock or stock below Qty ends the loop
                                        // with 0.
                                        var tnum = stock.StockNum / Convert.ToDecimal(d.Qty);
                                        if (cstocknum == 0)
                                            cstocknum = tnum;
                                        else
                                        {
                                            if (cstocknum > tnum)
                                                cstocknum = tnum;
                                        }
                                    }
                                    else//子商品库存不足
                                    {
                                        cstocknum = 0;
                                        break;
                                    }
                                }
                                else
                                {
                                    cstocknum = 0;
                                    break;
                                }
                            }
                        }

                        // Combos with no normal-goods component are not limited by stock and
                        // report 999.
                        if (HasNormalGoods == 1)
                            item.StockNum = Math.Floor(cstocknum);
                        else
                        {
                            item.StockNum = 999;
                        }

                        item.HasNormalGoods = HasNormalGoods;
                    }
                }
            }
            #endregion

            #region 计算次卡
            // Type 3 flags expired cards after the query, because expiry is not filtered in SQL.
            if (inputDto.Type == "3" && list != null)
            {
                foreach (var item in list)
                {
                    var nowtime = DateTimeExtension.ToShortValue(DateTime.Now);
                    //处理是否过期
                    item.IsBeOverdue = (int)YesOrNoEnum.NO;
                    // A PassDate of 0 means the card never expires. nowtime from
                    // DateTimeExtension.ToShortValue is compared as a number with the card's
                    // integer date prefix.
                    if (item.PassDate != 0 && item.PassDate < nowtime)
                    {
                        item.IsBeOverdue = (int)YesOrNoEnum.YES;
                    }
                }
            }
            #endregion

            #region 计算套餐库存
            // Type 4 repeats the type 2 combo stock calculation, but only on rows with GoodsType
            // 5, which come from the combo branch of the fallback union.
            if (inputDto.Type == "4" && list != null)
            {
                var comboIds = list.Select(p => p.Id).ToArray();
                var combodetials = _ComboDetailRepository.Get(p => comboIds.Contains(p.ComboID) && p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID);
                var ids_combogoods = combodetials.Select(p => p.GoodsID);
                var combogoods = _GoodsInfoRepository.Get(p => ids_combogoods.Contains(p.Id) && p.CompID == _WorkContext.CompID && p.IsDelete == (int)YesOrNoEnum.NO && p.IsShelf == 1);
                var ids_NormalGoods = combogoods.Where(p => p.GoodsType == 1).Select(p => p.Id);
                var stocks = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && ids_NormalGoods.Contains(p.GoodsID));
                foreach (var item in list)
                {
                    if (item.GoodsType == 5)
                    {
                        var detail = combodetials.Where(p => p.ComboID == item.Id).ToList();
                        if (detail != null)
                        {
                            item.ComboDetail = detail.Select(p => new GoodsDetailDto
                            {
                                GoodsCode = p.GoodsCode,
                                GoodsName = p.GoodsName,
                                Id = p.GoodsID,
                                Qty = p.Qty,
                                GoodsType = (int?)combogoods.FirstOrDefault(g => g.Id == p.GoodsID)?.GoodsType ?? (int)GoodsTypeEnum.ProjectGoods
                            }).ToList();
                            item.MeasureUnit = "";
                            int HasNormalGoods = 0;// 0 | 1 （0:不包含商品、1:包含商品）
                            decimal cstocknum = 0;//最多可消费数量
                            foreach (var d in detail)
                            {
                                var goodinfo = combogoods.FirstOrDefault(p => p.Id == d.GoodsID);

                                if (goodinfo == null || string.IsNullOrWhiteSpace(goodinfo.Id) || goodinfo.IsShelf == (int)YesOrNoEnum.NO)
                                {
                                    //下架商品
                                    HasNormalGoods = 1;
                                    cstocknum = 0;
                                    break;
                                }

                                if (goodinfo.GoodsType == (int)GoodsTypeEnum.NormalGoods)
                                {
                                    HasNormalGoods = 1;
                                    var stock = stocks.FirstOrDefault(p => p.GoodsID == goodinfo.Id);
                                    if (stock != null)
                                    {
                                        if (stock.StockNum >= d.Qty)
                                        {
                                            var tnum = stock.StockNum / Convert.ToDecimal(d.Qty);
                                            if (cstocknum == 0)
                                                cstocknum = tnum;
                                            else
                                            {
                                                if (cstocknum > tnum)
                                                    cstocknum = tnum;
                                            }
                                        }
                                        else//子商品库存不足
                                        {
                                            cstocknum = 0;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        cstocknum = 0;
                                        break;
                                    }
                                }
                            }

                            if (HasNormalGoods == 1)
                                item.StockNum = Math.Floor(cstocknum);
                            else
                            {
                                item.StockNum = 999;
                            }

                            item.HasNormalGoods = HasNormalGoods;
                        }
                    }
                }
            }
            #endregion

            #region 计时商品价格
            // Type 6 prices timed goods (GoodsType 3) from their time rules. All rules of the
            // listed goods are loaded in one query.
            if (inputDto.Type == "6" && list != null)
            {
                if (list.Any(p => p.GoodsType == 3))
                {
                    var goodsids = list.Where(p => p.GoodsType == 3).Select(p => p.Id).ToList();

                    //计时摘牌
                    var timeRules = _GoodsTimeRuleRepository.Get(x => goodsids.Contains(x.GoodsID) && x.CompID == _WorkContext.CompID, null, true);
                    if (timeRules != null)
                    {
                        foreach (var item in list)
                        {
                            if (item.GoodsType == 3)
                            {
                                GoodsTimeRule rule = null;
                                //如果自定义自己门店价格
                                if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                                {
                                    if (item.SellingPriceType == (int)SellingPriceTypeEnum.Custom)
                                    {
                                        rule = timeRules.Find(p => p.GoodsID == item.Id && p.ShopID == _WorkContext.ShopID);
                                    }
                                }
                                //如果为空赋系统商品时间定价
                                if (rule == null)
                                {
                                    rule = timeRules.Find(p => p.GoodsID == item.Id && p.ShopID == item.ShopID);
                                }

                                if (rule != null)
                                {
                                    item.Price = rule.Price;    //4,1版本数量不能乘以单位价格
                                    // TimeGoodsStartPrice is set only when the rule has a start
                                    // price and its StartMinMinutes is 0.
                                    if (rule.StartPrice > 0 && rule.StartMinMinutes == 0)
                                    {
                                        item.TimeGoodsStartPrice = rule.StartPrice;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            #endregion

            #region 获取真实商品类型

            // The remaining steps apply to every type: shop-custom prices, a stock floor, the
            // parent class and a display type name.
            if (list != null && list.Count > 0)
            {
                // Classes of all rows are loaded in one query and matched in memory below.
                var goodsClassIds = list.Select(x => x.GoodsClass).ToList();
                var allgoodsClasses = _GoodsClassRepository.Get(x => goodsClassIds.Contains(x.Id) && x.CompID == _WorkContext.CompID, null, true);

                List<GoodsShopSetting> goodssettingList = null;
                // Shop-specific settings are read only with the module enabled, and only for rows
                // whose SellingPriceType is Custom, all in one query.
                if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                {
                    var sellings = list.Where(p => p.SellingPriceType == (int)SellingPriceTypeEnum.Custom).Select(p => p.Id).ToList();
                    if (sellings != null && sellings.Any())
                    {
                        goodssettingList = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID &&
                        sellings.Contains(p.GoodsID) && p.ShopID == _WorkContext.ShopID, null, true);
                    }
                }
                foreach (var item in list)
                {
                    //如果自定义自己门店价格
                    if (item.SellingPriceType == (int)SellingPriceTypeEnum.Custom)
                    {
                        if (goodssettingList != null && goodssettingList.Any(p=>p.GoodsID == item.Id))
                        {
                            // SpecsID is filled only by the type 4 specification match, and then
                            // the setting must match both goods and spec. Without such a setting
                            // the row keeps the query's price. Otherwise the goods' first setting
                            // is used; the Any check above makes sure one exists.
                            if (!string.IsNullOrWhiteSpace(item.SpecsID))
                            {
                                var setting = goodssettingList.FirstOrDefault(p => p.GoodsID == item.Id && p.SpecsID == item.SpecsID);
                                if (setting != null)
                                {
                                    item.Price = setting.Price;
                                    item.Specials = setting.Specials;
                                }
                            }
                            else
                            {
                                var setting = goodssettingList.FirstOrDefault(p => p.GoodsID == item.Id);
                                item.Price = setting.Price;
                                item.Specials = setting.Specials;
                            }
                        }
                    }


                    // Negative stock, possible through the spec stock join, the HAVING sum or
                    // combo data, is shown as 0.
                    if (item.StockNum < 0)//防止上架时候库存删没了
                    {
                        item.StockNum = 0;
                    }

                    // The parent id of the goods' class is copied so the caller can show the upper
                    // class level.
                    var gc = allgoodsClasses.Find(x => x.Id == item.GoodsClass);
                    if (gc != null)
                    {
                        item.ParentGoodsClassID = gc.ParentID;//显示商品二级分类
                    }

                    // The GoodsType checks come before the weighing and multi-spec flags. A
                    // weighable service therefore reads 服务, and only types 1 and 2 reach 称重, 多规格
                    // or 普通.
                    if (item.GoodsType == (int)GoodsTypeEnum.ProjectGoods)//服务
                    {
                        item.GoodsTypeName = "服务";
                    }
                    else if (item.GoodsType == (int)GoodsTypeEnum.TimeGoods)//时间商品
                    {
                        item.GoodsTypeName = "计时";
                    }
                    else if (item.GoodsType == (int)GoodsTypeEnum.ItemCardGoods)//计次商品
                    {
                        item.GoodsTypeName = "计次";
                    }
                    else if (item.GoodsType == (int)GoodsTypeEnum.ComboGoods)//套餐
                    {
                        item.GoodsTypeName = "套餐";
                    }
                    else if (item.IsWeighable == (int)YesOrNoEnum.YES)//称重
                    {
                        item.GoodsTypeName = "称重";
                    }
                    else if (item.SpecsType == (int)YesOrNoEnum.YES)
                    {
                        item.GoodsTypeName = "多规格";
                    }
                    else
                    {
                        item.GoodsTypeName = "普通";
                    }
                }
            }
            #endregion
            // Returns the completed page. total holds the found-rows count from GetPaged, or 0 on
            // the early exits above.
            return list;
        }


    }
}
