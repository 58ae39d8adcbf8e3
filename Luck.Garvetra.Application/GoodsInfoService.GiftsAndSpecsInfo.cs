/*
 * Serves the second-device queries for gift goods and goods specifications, as one part of the
 * goods info service. GetGiftInfoPage builds a MySQL WHERE clause step by step from the company,
 * the gift and shelf flags, shop visibility, per-shop class shelving and an optional keyword. It
 * then runs one paged query that also counts all matching rows. GetGoodsSpecsInfo resolves a set
 * of spec key/value pairs to one spec combination and returns its price and its stock in the
 * current shop. GetGoodsSpecsInfoNew hands every enabled spec of a goods item to setItem. All of
 * them take the company and shop from _WorkContext, and unknown goods or specs give an empty page
 * or a ToResultJson with status 0 and an error code.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application {

    public partial class GoodsInfoService : ServiceBase {

        /// <summary>
        /// 【二号机】获取礼品列表（分页）
        /// </summary>
        public List<GiftInfoAPIDto> GetGiftInfoPage(int page, int rows, out int total, GiftListFilterDto inputDto) {
            // sb collects the WHERE clause for tbl_goods (alias t) as plain text. sqlParam stays
            // null unless a keyword is given, and the query then runs without parameters.
            StringBuilder sb = new StringBuilder();
            var sql = string.Empty;
            object sqlParam = null;
            // These system arguments decide whether goods are shared between shops. If they are
            // null, the shop restriction below is skipped.
            var sysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID();

            // 只取礼品商品 + 上架 + 门店可见(这里就包含了门卡专用限定了)
            sb.Append(" t.IsDelete=0 and t.IsGift=1 and t.IsShelf=1 AND t.CompID=" + _WorkContext.CompID);
            // When sharing is off and the caller is a branch (ShopID differs from MShopID), only
            // goods of that branch or of the main shop stay visible. The main shop itself sees all
            // goods of the company.
            if (sysArguments != null && sysArguments.GoodsIsSharedBetweenShop == 0 &&
                    _WorkContext.ShopID != _WorkContext.MShopID) {
                sb.AppendFormat($" and (t.ShopID='{_WorkContext.ShopID}' or t.ShopID='{_WorkContext.MShopID}')");
            }

            #region 处理商品分类上架列表
            // appClsIds holds class IDs shelved for this shop and merchantClsIds holds unshelved
            // ones. sbGoodsClass holds an optional filter on tbl_goods_class, which is used
            // further down.
            List<string> appClsIds = new List<string>();
            List<string> merchantClsIds = new List<string>();
            StringBuilder sbGoodsClass = new StringBuilder();
            if (!string.IsNullOrEmpty(inputDto.ClassID)) {
                var clsInfo = new GoodsClassService(_WorkContext).GetAll();
                // A ClassID that is unknown or deleted ends the search with an empty page and
                // total 0.
                if (clsInfo.Any(p => p.Id == inputDto.ClassID && p.IsDelete == 0)) {
                    //判断是一级分类还上级分类
                    var clsModel = clsInfo.FirstOrDefault(p => p.Id == inputDto.ClassID && p.IsDelete == 0);
                    // A class with no parent (empty, whitespace or "0") is top level, so the
                    // filter also takes its direct children through ParentID. A child class
                    // matches only itself.
                    if (string.IsNullOrWhiteSpace(clsModel.ParentID) || clsModel.ParentID == "0") {
                        sbGoodsClass.AppendFormat($" AND (Id='{inputDto.ClassID}' or ParentID='{inputDto.ClassID}') ");
                    }
                    else {
                        sbGoodsClass.AppendFormat($" AND Id='{inputDto.ClassID}' ");
                    }
                }
                else {
                    total = 0;
                    return new List<GiftInfoAPIDto>();
                }
            }
            //按门店查询
            if (_WorkContext.ShopID == _WorkContext.MShopID) {//总店查询
                // The main shop reads its shelf settings only from its own rows.
                appClsIds =
                    new MySqlDapperRepository(_WorkContext.ConnectString)
                        .Get<string>($"SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsShelf=1 and IsDelete=0");
                merchantClsIds =
                    new MySqlDapperRepository(_WorkContext.ConnectString)
                        .Get<string>($"SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsShelf=0 and IsDelete=0");
            }
            else {//连锁门店查询
                // A branch takes its own rows plus main-shop rows only for classes it has no row
                // for, so its own setting overrides the main shop. For example, if the main shop
                // shelves A and B and the branch has a row unshelving B, the result is A shelved
                // and B unshelved.
                appClsIds =
                    new MySqlDapperRepository(_WorkContext.ConnectString)
                        .Get<string>($@"SELECT ClsId FROM (SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsDelete=0 union ALL 
SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.MShopID}' and IsDelete=0 AND 
ClsId not in (SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID = {_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsDelete=0)) t  WHERE t.IsShelf=1");
                merchantClsIds =
                     new MySqlDapperRepository(_WorkContext.ConnectString)
                         .Get<string>($@"SELECT ClsId FROM (SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsDelete=0 union ALL 
SELECT IsShelf,ClsId FROM tbl_goods_class_shelves WHERE CompID ={_WorkContext.CompID} and ShopID='{_WorkContext.MShopID}' and IsDelete=0 AND 
ClsId not in (SELECT ClsId FROM tbl_goods_class_shelves WHERE CompID = {_WorkContext.CompID} and ShopID='{_WorkContext.ShopID}' and IsDelete=0)) t  WHERE t.IsShelf=0");
            }

            var appCount = appClsIds.Count;
            var merchantCount = merchantClsIds.Count;
            // sqlType picks the class condition: 0 when nothing is unshelved, 1 (exclude the
            // unshelved through NOT IN) when shelved >= unshelved, and 2 (include the shelved
            // through IN) otherwise. For example, 5 shelved and 2 unshelved give 1, while 2
            // shelved and 5 unshelved give 2.
            var sqlType = 0;
            // With no shelved class, no gift can be shown, so an empty page is returned.
            if (appCount == 0) {
                total = 0;
                return new List<GiftInfoAPIDto>();
            }
            else {
                if (merchantCount == 0) {
                    sqlType = 0;
                }
                else {
                    if (appCount >= merchantCount) {
                        sqlType = 1;
                    }
                    else {
                        sqlType = 2;
                    }
                }
            }

            //商品通用的查询条件
            if (sqlType == 1) {
                //分类不在商户库列表
                var strIds = string.Join("','", merchantClsIds);
                // The IDs become a quoted SQL list, so ["a","b"] becomes 'a','b'.
                strIds = "'" + strIds + "'";
                sb.AppendFormat($" AND t.GoodsClass not in ({strIds})");
                // sbGoodsClass has text only when a ClassID filter was built. Goods are then
                // narrowed to the IDs of that class and its children.
                if (sbGoodsClass.Length > 1) {
                    var chillClsIds = new MySqlDapperRepository(_WorkContext.ConnectString)
                        .Get<string>($"SELECT Id FROM tbl_goods_class WHERE CompID ={_WorkContext.CompID} and IsDelete=0{sbGoodsClass.ToString()}");
                    if (chillClsIds != null && chillClsIds.Any()) {
                        var strChileIds = string.Join("','", chillClsIds);
                        strChileIds = "'" + strChileIds + "'";
                        sb.AppendFormat($" AND t.GoodsClass in ({strChileIds})");
                    }
                }
            }
            else if (sqlType == 2) {
                //分类在渠道商品列表里面
                var strIds = string.Join("','", appClsIds);
                strIds = "'" + strIds + "'";
                // The shelved IDs are read again through tbl_goods_class, so deleted classes drop
                // out and the optional class filter applies.
                var clsIds =
                    new MySqlDapperRepository(_WorkContext.ConnectString)
                        .Get<string>($"SELECT Id FROM tbl_goods_class WHERE CompID ={_WorkContext.CompID} and IsDelete=0 and Id in ({strIds}){sbGoodsClass.ToString()}");
                var strIds2 = string.Join("','", clsIds);
                strIds2 = "'" + strIds2 + "'";
                sb.AppendFormat($" AND t.GoodsClass in ({strIds2})");
            }
            else {
                //取渠道列表可显示的所有分类
                var chillClsIds =
                    new MySqlDapperRepository(_WorkContext.ConnectString)
                        .Get<string>($"SELECT Id FROM tbl_goods_class WHERE CompID ={_WorkContext.CompID} and IsDelete=0{sbGoodsClass.ToString()}");
                var strChileIds = string.Join("','", chillClsIds);
                strChileIds = "'" + strChileIds + "'";
                sb.AppendFormat($" AND t.GoodsClass in ({strChileIds})");
            }


            #endregion

            // Type "1" searches the goods code, the name code or part of the name, and any other
            // Type matches GoodsCode exactly. The key reaches SQL only as the parameters @Key and
            // @KeyLike.
            if (!string.IsNullOrEmpty(inputDto.Key)) {
                if (inputDto.Type == "1") {
                    sb.Append(" AND (t.GoodsCode=@Key OR t.NameCode=@Key OR t.GoodsName like @KeyLike )");
                }

                else {
                    sb.Append(" AND (t.GoodsCode=@Key )");
                }
                sqlParam = new { Key = inputDto.Key, KeyLike = "%" + inputDto.Key + "%" };
            }

            // Stock is summed over the current shop's tbl_goods_stock rows, and the LEFT JOIN
            // keeps goods with no stock row at 0. HAVING keeps GoodsType 2 whatever its stock and
            // GoodsType 1 only with positive stock, so any other GoodsType is dropped.
            sql = $"(SELECT t.Id,t.GoodsCode,t.GoodsName,t.ExchangePoint,t.Images,t.GoodsClass,IFNULL(SUM(s.StockNum),0) as StockNum,t.GoodsType,t.Sort,t.CreateTime from tbl_goods t LEFT JOIN tbl_goods_stock s on t.Id=s.GoodsID AND s.ShopID={_WorkContext.ShopID} and t.CompID=s.CompID where {sb.ToString()} GROUP BY Id HAVING (t.GoodsType =2 or (t.GoodsType=1 and IFNULL(SUM(s.StockNum), 0) > 0))) as temp";

            // SQL_CALC_FOUND_ROWS with FOUND_ROWS() makes MySQL return the row count without the
            // LIMIT as a second result named total.
            string sqlPaged = "SELECT SQL_CALC_FOUND_ROWS * FROM  {0}  {1} ; SELECT FOUND_ROWS() as total;";
            // page counts from 1, and page 0 also gives offset 0. For example, page 3 with 10 rows
            // gives LIMIT 20, 10.
            var sqlOrder = $"ORDER BY `Sort` DESC,CreateTime DESC LIMIT {(page==0?0: (page - 1) * rows)}, {rows}  ";

            sql = string.Format(sqlPaged, sql, sqlOrder);
            total = 0;

            // GetPaged gets both statements and fills total through its out parameter.
            return new MySqlDapperRepository(_WorkContext.ConnectString).GetPaged<GiftInfoAPIDto>(sql, out total, sqlParam);
        }

        /// <summary>
        /// 获取商品规格的当前价格及当前库存（通规格组合的ID）
        /// 对外（二号机）接口
        /// </summary>
        public ToResultJson GetGoodsSpecsInfo(GoodsSpecsInfoAPIInputDto inputDto) {
            // Only non-deleted, non-weighable goods of this company with SpecsType 1 are looked
            // up. Any other goods get code 220105.
            if (!_GoodsInfoRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.GoodsID && p.IsDelete == 0 && p.IsWeighable == 0 && p.SpecsType == 1)) {
                return new ToResultJson(0, "220105");
            }

            var specs = _GoodsSpecsRepository.Get(p => p.GoodsId == inputDto.GoodsID && p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            var specIds = specs.Select(p => p.Id);
            // Detail rows are grouped by spec ID, so each group is the set of key/value pairs of
            // one combination.
            var specsDetailGroups = _GoodsSpecsDetailRepository.Get(p => specIds.Contains(p.GoodsSpecsID) && p.CompID == _WorkContext.CompID).GroupBy(g => g.GoodsSpecsID);

            var spId = string.Empty;
            foreach (var specsDetailGroup in specsDetailGroups) {
                // A combination must have as many pairs as the request. The first group with a
                // different count ends the call with 220406, even if a later group would match.
                if (inputDto.GoodsSpecsKVList == null || inputDto.GoodsSpecsKVList.Count != specsDetailGroup.Count()) {
                    return new ToResultJson(0, "220406", "商品规格数量不一致");
                }

                // Each requested pair must be found in the group, in any order. For example,
                // {color:red, size:L} matches a group with rows (size,L) and (color,red). A
                // request with more than three pairs hits no case and never matches.
                switch (inputDto.GoodsSpecsKVList.Count) {

                    case 1:
                        if (specsDetailGroup.Any(p => p.SpecsKeyID == inputDto.GoodsSpecsKVList[0].SpecsKeyID && p.SpecsValueID == inputDto.GoodsSpecsKVList[0].SpecsValueID)) {
                            spId = specsDetailGroup.Key;
                        }

                        break;

                    case 2:
                        if (specsDetailGroup.Any(p => p.SpecsKeyID == inputDto.GoodsSpecsKVList[0].SpecsKeyID && p.SpecsValueID == inputDto.GoodsSpecsKVList[0].SpecsValueID) &&
                            specsDetailGroup.Any(p => p.SpecsKeyID == inputDto.GoodsSpecsKVList[1].SpecsKeyID && p.SpecsValueID == inputDto.GoodsSpecsKVList[1].SpecsValueID)) {
                            spId = specsDetailGroup.Key;
                        }

                        break;

                    case 3:
                        if (specsDetailGroup.Any(p => p.SpecsKeyID == inputDto.GoodsSpecsKVList[0].SpecsKeyID && p.SpecsValueID == inputDto.GoodsSpecsKVList[0].SpecsValueID)) {
                            if (specsDetailGroup.Any(p => p.SpecsKeyID == inputDto.GoodsSpecsKVList[1].SpecsKeyID && p.SpecsValueID == inputDto.GoodsSpecsKVList[1].SpecsValueID)) {
                                if (specsDetailGroup.Any(p => p.SpecsKeyID == inputDto.GoodsSpecsKVList[2].SpecsKeyID && p.SpecsValueID == inputDto.GoodsSpecsKVList[2].SpecsValueID)) {
                                    spId = specsDetailGroup.Key;
                                }
                            }
                        }

                        break;
                }
                // The loop stops at the first combination that matches.
                if (!string.IsNullOrEmpty(spId)) {
                    break;
                }
            }

            // Code 009902 means no combination matched the requested pairs.
            if (string.IsNullOrEmpty(spId)) {
                return new ToResultJson(0, "009902");
            }

            // 读取商品库存
            var stock = _GoodsStockRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == inputDto.GoodsID && p.SpecsId == spId && p.ShopID == _WorkContext.ShopID);

            // The matched ID must also be in the spec list loaded above, which leaves out deleted
            // specs.
            var specsModel = specs.FirstOrDefault(p => p.CompID == _WorkContext.CompID && p.Id == spId);
            if (specsModel == null) {
                return new ToResultJson(0, "009902");
            }
            // A missing stock row reads as 0, and negative stock is reported as 0, so -3 becomes
            // 0.
            decimal ss = 0.0000M;
            if (stock != null) {
                ss = stock.StockNum;
            }

            GoodsSpecsPriceStockNumAPIDto viewEntity = new GoodsSpecsPriceStockNumAPIDto() {
                Price = specsModel.Price,
                Specials = specsModel.Specials,
                SpecsID = spId,
                StockNum = ss > 0 ? ss : 0
            };

            // Status 1 with code 000000 marks success.
            return new ToResultJson() {
                status = 1,
                code = "000000",
                data = viewEntity
            };
        }

        public ToResultJson GetGoodsSpecsInfoNew(GoodsSpecsInfoAPIInputNewDto inputDto) {
            if (!_GoodsInfoRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.GoodsID && p.IsDelete == 0 && p.IsWeighable == 0 && p.SpecsType == 1)) {
                return new ToResultJson(0, "220105");
            }

            // Only specs with IsEnable == 0 are loaded here, and the request carries no key/value
            // pairs to match.
            var specs = _GoodsSpecsRepository.Get(p => p.GoodsId == inputDto.GoodsID && p.IsEnable == 0&& p.CompID == _WorkContext.CompID && p.IsDelete == 0);


            List<GoodsSpecsPriceStockNumAPINewDto> retval = new List<GoodsSpecsPriceStockNumAPINewDto>();
            if (specs != null && specs.Any()) {
                var spids = specs.Select(it => it.Id).ToList();
                // Stock rows of all these specs in the current shop are loaded in one query and
                // passed to setItem, rather than read once per spec.
                var stocklist = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == inputDto.GoodsID && spids.Contains(p.SpecsId) && p.ShopID == _WorkContext.ShopID);
                foreach (var spitem in specs) {
                    if (!string.IsNullOrWhiteSpace(spitem.SpecsDetail)) {
                        // SpecsDetail is stored as text on the spec and converted into
                        // GoodsSpecsDetailDto entries. Specs with blank details or no entries are
                        // skipped.
                        var dtolist = spitem.SpecsDetail.ToList<GoodsSpecsDetailDto>();
                        if (dtolist != null && dtolist.Any()) {
                            // SoftNum 1, 2 and 3 mark the levels, and only the first entry of each
                            // level is used.
                            var soft1 = dtolist.FirstOrDefault(it => it.SoftNum == 1);
                            var soft2 = dtolist.FirstOrDefault(it => it.SoftNum == 2);
                            var soft3 = dtolist.FirstOrDefault(it => it.SoftNum == 3);
                            if (soft1 != null) {
                              
                                // setItem gets the output list, the level entry, the spec and the
                                // stock list. For levels 2 and 3 it also gets the entries of the
                                // lower levels, which may be null when a level is missing.
                                setItem(retval, soft1, spitem, stocklist);
                            }
                            if (soft2 != null) {
                                setItem(retval, soft2, spitem, stocklist, soft1);
                            }
                            if (soft3 != null) {
                                setItem(retval, soft3, spitem, stocklist, soft1,soft2);
                            }
                        }
                    }
                }
            }
            

            // Success is returned even when no spec produced an item.
            return new ToResultJson() {
                status = 1,
                code = "000000",
                data = retval
            };
        }
    }
}
