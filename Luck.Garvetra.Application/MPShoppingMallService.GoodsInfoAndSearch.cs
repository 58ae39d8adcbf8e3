/*
 * Serves the mini-program shop's product pages: goods detail, the price and stock of a chosen
 * variant, name search over shelved goods and gifts, paged evaluations, and adding to the cart.
 * Prices start from the goods' or variant's own Price and Specials. These are passed by ref
 * through GoodsShopSettingService.GetGoodsShopSettingInfoByShopID for the current shop. When both
 * an openId and an appId are supplied, the result then goes through
 * WxMemberService.GetMemDiscountPrice with the member level's class discount rules. Raw SQL is
 * built by string formatting, with text values passed through EscapeSqlValue and a pivot column
 * name through EscapeSqlIdentifier.
 */
using Luck.Garvetra.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Omu.ValueInjecter;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微信小程序商城
    /// </summary>
    public partial class MPShoppingMallService : BusinessService
    {
        /// <summary>
        /// 查询商品信息
        /// </summary>
        public ToResultJson GetGoodsInfo(string goodsId, string openId, string appId)
        {
            var resultJson = new ToResultJson();
            // Only goods of the current company that are not soft-deleted (IsDelete 0) are found.
            // A null result or a blank Id returns code 009905.
            var goodsInfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsId && p.IsDelete == 0, true);
            if (goodsInfo == null || string.IsNullOrWhiteSpace(goodsInfo.Id))
            {
                return new ToResultJson(0, "009905", "商品信息不存在");
            }
            // A shelf row with ShelvesStatus 1 marks the goods as on sale, and goodstatus drops to
            // 0 without one. The shop-setting call below receives goodstatus by ref, so the
            // off-shelf check at 44 uses whatever value that call leaves.
            var mpGoodsInfo = _MPMallShelvesGoodsRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShelvesStatus == 1);
            //是否在售
            int goodstatus = 1;
            if (mpGoodsInfo == null || string.IsNullOrWhiteSpace(mpGoodsInfo.Id))
            {
                goodstatus = 0;
            }
            var price = goodsInfo.Price;
            var specials = goodsInfo.Specials;
            //查询网店商品价格
            var _GoodsShopSettingService = new GoodsShopSettingService(_WorkContext);
            // A null variant id asks for the goods-level shop price. price, specials and
            // goodstatus may all be overwritten.
            _GoodsShopSettingService.GetGoodsShopSettingInfoByShopID(goodsInfo.Id, null, goodsInfo.SellingPriceType, ref price, ref specials, ref goodstatus);

            if (goodstatus == 0)
            {
                return new ToResultJson(0, "300040", string.Format("商品[{0}]已下架", goodsInfo.GoodsName));
            }

            // The gallery and detail images come from this record, which is read without a
            // shelf-status filter. They are copied only when the record exists, and otherwise the
            // image fields stay unset.
            var mpGoodsInfoEach = _MPMallShelvesGoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsInfo.Id);
            decimal StockNum;
            StockNum = 0;
            // Stock is the sum over every stock row for this goods in the current shop, and a
            // negative total is reported as 0. For example, rows of 5 and -8 sum to -3, which
            // becomes 0. A null list leaves the value at 0.
            var GoodsStoneList = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShopID == _WorkContext.MShopID);
            if (GoodsStoneList != null)
            {
                StockNum = GoodsStoneList.Sum(p => p.StockNum);
                if(StockNum < 0) 
                {
                    StockNum = 0;
                }
            }
            // Most fields are copied straight from the goods. Price and Specials take the
            // shop-adjusted values instead.
            var model = new MPGoodsInfoDto();
            model.Id = goodsInfo.Id;
            model.GoodsCode = goodsInfo.GoodsCode;
            model.GoodsName = goodsInfo.GoodsName;
            model.GoodsClass = goodsInfo.GoodsClass;
            model.Price = price;
            model.Images = goodsInfo.Images;
            model.IsPoint = goodsInfo.IsPoint;
            model.PointType = goodsInfo.PointType;
            model.MinDiscount = goodsInfo.MinDiscount;
            model.IsDiscount = goodsInfo.IsDiscount;
            model.MeasureUnit = goodsInfo.MeasureUnit;
            model.Specials = specials;
            model.GoodsType = goodsInfo.GoodsType;
            model.IsWeighable = goodsInfo.IsWeighable;
            model.SpecsType = goodsInfo.SpecsType;
            model.SpecsList = goodsInfo.SpecsList;
            model.SpecsName = goodsInfo.SpecsName;
            model.StockNum = StockNum;
            model.SalesVolume = goodsInfo.SalesCount;
            model.Remark = goodsInfo .Remark;
            if (mpGoodsInfoEach != null && !string.IsNullOrWhiteSpace(mpGoodsInfoEach.Id))
            {
                model.GoodImage1 = mpGoodsInfoEach.GoodImage1;
                model.GoodImage2 = mpGoodsInfoEach.GoodImage2;
                model.GoodImage3 = mpGoodsInfoEach.GoodImage3;
                model.GoodImage4 = mpGoodsInfoEach.GoodImage4;
                model.GoodImage5 = mpGoodsInfoEach.GoodImage5;
                model.DetailImage1 = mpGoodsInfoEach.DetailImage1;
                model.DetailImage2 = mpGoodsInfoEach.DetailImage2;
                model.DetailImage3 = mpGoodsInfoEach.DetailImage3;
                model.DetailImage4 = mpGoodsInfoEach.DetailImage4;
                model.DetailImage5 = mpGoodsInfoEach.DetailImage5;
            }
            //处理特价
            if (!string.IsNullOrWhiteSpace(openId) && !string.IsNullOrWhiteSpace(appId))
            {
                // The member pricing branch runs only when both openId and appId are non-blank.
                // Anonymous callers take the else branch at 154.
                var _WxMemberService = new WxMemberService(_WorkContext);
                var memberLevelMod = _WxMemberService.GetMPMemberLevel(openId, appId);
                var classList = new List<ClassDiscountRulesModel>();
                // The rules string is converted only when it is non-blank and not the literal text
                // "null". Otherwise classList stays an empty list, and the discount call still
                // runs with it.
                if (memberLevelMod != null && !string.IsNullOrWhiteSpace(memberLevelMod.ClassDiscountRules) && memberLevelMod.ClassDiscountRules != "null")
                {
                    classList = memberLevelMod.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
                }
                //分类处理
                if (model.SpecsType == 0)
                {
                    // Goods without variants (SpecsType 0) get their member price from the
                    // goods-level Price and Specials. Without a member level, Specials is set
                    // equal to Price, so no special price shows.
                    if (memberLevelMod != null)
                    {
                        model.Specials = _WxMemberService.GetMemDiscountPrice(classList, memberLevelMod, model.GoodsClass, model.Price, model.IsDiscount, model.Specials, model.MinDiscount);
                    }
                    else
                    {
                        model.Specials = model.Price;
                    }
                }
                else
                {
                    //规格处理
                    var specsList = _GoodsSpecsRepository.Get(p => p.GoodsId == model.Id && p.CompID == _WorkContext.CompID && p.IsDelete == 0);
                    // These defaults apply when the goods has no live variant: the goods price
                    // with a special of 0.
                    decimal goodsSpecsPrice = model.Price;
                    decimal goodsSpecsSpecials;
                    goodsSpecsSpecials = 0;


                    if (specsList.Any())
                    {
                        // The cheapest variant is chosen by its own unadjusted Price, and the shop
                        // setting is applied only to that variant. For example, with variants at
                        // 30 and 25, the 25 variant is picked even if shop settings would price
                        // the other one lower.
                        var specsEntity = specsList.OrderBy(p => p.Price).FirstOrDefault();
                        price = specsEntity.Price;
                        // goodstatus is reset so this ref call starts from "on sale" rather than
                        // the goods-level result.
                        goodstatus = 1;
                        specials = specsEntity.Specials;

                        _GoodsShopSettingService.GetGoodsShopSettingInfoByShopID(model.Id, specsEntity.Id, goodsInfo.SellingPriceType, ref price, ref specials, ref goodstatus);
                        // model.Price becomes the shop-adjusted price of the cheapest variant. The
                        // member discount below is computed from that price and that variant's
                        // special.
                        model.Price = price;
                        goodsSpecsPrice = price;
                        goodsSpecsSpecials = specials;
                    }


                    if (memberLevelMod != null)
                    {
                        model.Specials = _WxMemberService.GetMemDiscountPrice(classList, memberLevelMod, model.GoodsClass, goodsSpecsPrice, model.IsDiscount, goodsSpecsSpecials, model.MinDiscount);
                    }
                    else
                    {
                        model.Specials = goodsSpecsPrice;
                    }
                }
            }
            else
            {
                // Goods with specifications still show the cheapest variant's shop price, as above.
                var specsEntity = model.SpecsType == 0 ? null : _GoodsSpecsRepository.Get(p => p.GoodsId == model.Id && p.CompID == _WorkContext.CompID && p.IsDelete == 0).OrderBy(p => p.Price).FirstOrDefault();
                // specsEntity is null for goods without variants or when no undeleted variant
                // exists. In that case the goods-level shop price set earlier stays.
                if (specsEntity != null)
                {
                    price = specsEntity.Price;
                    specials = specsEntity.Specials;
                    _GoodsShopSettingService.GetGoodsShopSettingInfoByShopID(model.Id, specsEntity.Id, goodsInfo.SellingPriceType, ref price, ref specials, ref goodstatus);
                    model.Price = price;
                }
                // Anonymous callers always get a Specials value of 0, so only Price carries a
                // value for them.
                model.Specials = 0;
            }

            // On success the result holds the model together with the ImageDomain app setting,
            // which defaults to an empty string when unset.
            resultJson.status = 1;
            resultJson.code = "000000";
            resultJson.data = new
            {
                goodsInfo = model,
                imageDomain = Configs.AppSettingsValue("ImageDomain", "")
            };
            return resultJson;
        }



        /// <summary>
        /// 小程序评论日志
        /// </summary>
        public List<MPEvaluateLogDto> GetMPEvaluateLogPage(int page, int rows, string goodsId, string openId, out int total)
        {
            // The inner query left-joins each evaluation to its mini-program member (AppType 1)
            // and then to the member card. Evaluations without a matching member are still
            // returned, with null MemID, CardName and Avatar.
            var sbwhere = new StringBuilder();
            sbwhere.Append(" select el.Id,el.Content,el.OverallScore,el.ServiceAttitude,el.LogisticsService,  ");
            sbwhere.Append(" el.CreateTime,el.EvaluateImgs,mc.Id MemID,mc.CardName,mc.Avatar from mp_evaluate_log el ");
            sbwhere.Append(" LEFT JOIN wx_member wm ON el.OpenID=wm.OpenID AND el.CompID=wm.CompID and wm.AppType=1 ");
            sbwhere.Append(" LEFT JOIN tbl_member_card mc ON wm.MemID=mc.Id and wm.CompID=mc.CompID  ");
            sbwhere.AppendFormat(" where el.CompID={0} and el.GoodsID='{1}' ", _WorkContext.CompID, EscapeSqlValue(goodsId));
            // Rows with State 0 are visible to everyone, while State 1 rows are shown only to the
            // caller who wrote them. A null openId formats as an empty string, so such a caller
            // sees only State 0 rows unless an evaluation has a blank OpenID.
            sbwhere.AppendFormat(" and (el.State=0 or (el.State=1 and el.OpenID='{0}')) ", EscapeSqlValue(openId));
            // Pages count from 1, and page 0 is treated like page 1. For example, page 3 with 10
            // rows gives LIMIT 20,10.
            string pageWhere = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS lets the following FOUND_ROWS() return the count before LIMIT.
            // Both statements are sent in one batch so the count belongs to the same query, and
            // GetPaged returns it through total.
            string sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sbwhere.ToString() + ") tbl " + pageWhere + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            var _ZeusMySqlRepository = new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString);
            return _ZeusMySqlRepository.GetPaged<MPEvaluateLogDto>(sql, out total);
        }

        /// <summary>
        /// 查询商品规格商品详情
        /// </summary>
        public ToResultJson GetGoodsSpecsInfo(MPGoodsSpecsInfoInputDto inputDto)
        {
            // Only non-weighable goods with variants (SpecsType 1) qualify here, so other goods
            // get 009905 even if they exist.
            var goodsInfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.GoodsID && p.IsDelete == 0 && p.IsWeighable == 0 && p.SpecsType == 1);
            if (goodsInfo == null || string.IsNullOrWhiteSpace(goodsInfo.Id))
            {
                return new ToResultJson(0, "009905", "商品信息不存在");
            }
            // This counts the distinct spec keys the goods uses, such as colour and size giving 2.
            // The caller must send exactly one key/value pair per key. A null list or a different
            // count is rejected before any variant lookup.
            var sql = string.Format(@" select COUNT(0) from (select distinct SpecsKeyID from tbl_goods_specs_list where CompID={0} and GoodsID='{1}') tbl ", _WorkContext.CompID, EscapeSqlValue(goodsInfo.Id));
            var _ZeusMySqlRepository = new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString);
            var count = _ZeusMySqlRepository.Single<int>(sql);
            if (inputDto.GoodsSpecsKVList == null || inputDto.GoodsSpecsKVList.Count != count)
            {
                return new ToResultJson(0, "009905", "商品规格数量不一致");
            }
            var sb = new StringBuilder();
            // Stock is summed over the variant's stock rows only when IsEnable is 0. Otherwise it
            // reports 0, and a variant with no stock rows gets 0 through IFNULL.
            sb.Append(@" select gsp.Id SpecsID,gsp.Price,gsp.Specials,CASE gsp.IsEnable WHEN 0 THEN  IFNULL(SUM(gst.StockNum), 0) ELSE 0 END StockNum  ");
            sb.AppendFormat(@" from tbl_goods_specs gsp LEFT JOIN tbl_goods_stock gst ON gsp.Id=gst.SpecsId and gsp.GoodsID=gst.GoodsID and gsp.CompID=gst.CompID AND gst.ShopID = '{0}' ", EscapeSqlValue(_WorkContext.MShopID));
            // The gst.ShopID test sits in the join, not in WHERE. A variant with no stock row in
            // the current shop is therefore kept and reports 0 stock.
            sb.AppendFormat(" where gsp.GoodsID='{0}' and gsp.CompID={1} and gsp.IsDelete=0 ", EscapeSqlValue(goodsInfo.Id), _WorkContext.CompID);
            // The subquery pivots tbl_goods_specs_detail into one row per GoodsSpecsID, with one
            // column per requested key holding that key's value id. For example, detail rows
            // (K1,V1) and (K2,V3) for one variant become `K1`=V1, `K2`=V3. Other keys yield ''
            // inside the CASE, and max keeps the real value.
            sb.Append(" and gsp.Id in(select GoodsSpecsID from (SELECT GoodsSpecsID,CompID ");
            var specKeyIDList = new List<string>();
            foreach (var item in inputDto.GoodsSpecsKVList)
            {
                // Each requested key becomes a column named after the key id. The loop at 227
                // refers to these same names in backticks.
                sb.AppendFormat(" ,max(case SpecsKeyID WHEN '{0}' THEN SpecsValueID ELSE '' end)as '{0}' ", EscapeSqlValue(item.SpecsKeyID));
                specKeyIDList.Add("'" + EscapeSqlValue(item.SpecsKeyID) + "'");
            }
            // The quoted key ids are joined with commas to form the IN list, which limits the
            // pivot to the requested keys.
            var specKeyIDStr = specKeyIDList.Join(",");
            sb.AppendFormat(" FROM tbl_goods_specs_detail where CompID={0} and SpecsKeyID in ({1}) GROUP BY GoodsSpecsID,CompID ) gsd where gsd.CompID={0} ", _WorkContext.CompID, specKeyIDStr);
            foreach (var item in inputDto.GoodsSpecsKVList)
            {
                // Each requested value must equal its key's pivot column. Only a variant matching
                // every pair passes the IN filter.
                sb.AppendFormat(" and gsd.`{0}`='{1}' ", EscapeSqlIdentifier(item.SpecsKeyID), EscapeSqlValue(item.SpecsValueID));
            }
            sb.Append(")");
            // No match for the combination yields null and the 009905 "variant not found" reply.
            // Negative stock is then clamped to 0.
            var dataModel = _ZeusMySqlRepository.Single<GoodsSpecsPriceStockNumAPIDto>(sb.ToString());
            if (dataModel == null)
            {
                return new ToResultJson(0, "009905", "规格商品信息不存在");
            }
            if (dataModel.StockNum < 0)
            {
                dataModel.StockNum = 0;
            }
            var price = dataModel.Price;
            var goodstatus = 1;
            var specials = dataModel.Specials;
            var _GoodsShopSettingService = new GoodsShopSettingService(_WorkContext);
            // The variant id is passed so the shop setting can apply variant-level pricing.
            // goodstatus is set by the call but not checked afterwards in this method.
            _GoodsShopSettingService.GetGoodsShopSettingInfoByShopID(goodsInfo.Id, dataModel.SpecsID, goodsInfo.SellingPriceType, ref price, ref specials, ref goodstatus);
            dataModel.Price = price;
            dataModel.Specials = specials;


            //处理特价
            if (!string.IsNullOrWhiteSpace(inputDto.OpenID) && !string.IsNullOrWhiteSpace(inputDto.AppID))
            {
                // The member discount uses the goods' class, IsDiscount and MinDiscount with the
                // variant's shop price and special. Without a member level, Specials equals Price.
                // Without openId and appId, the shop-adjusted special is kept, unlike in
                // GetGoodsInfo, which zeroes it.
                var _WxMemberService = new WxMemberService(_WorkContext);
                var memberLevelMod = _WxMemberService.GetMPMemberLevel(inputDto.OpenID, inputDto.AppID);
                var classList = new List<ClassDiscountRulesModel>();
                if (memberLevelMod != null && !string.IsNullOrWhiteSpace(memberLevelMod.ClassDiscountRules) && memberLevelMod.ClassDiscountRules != "null")
                {
                    classList = memberLevelMod.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
                }
                //规格处理
                if (memberLevelMod != null)
                {
                    dataModel.Specials = _WxMemberService.GetMemDiscountPrice(classList, memberLevelMod, goodsInfo.GoodsClass, dataModel.Price, goodsInfo.IsDiscount, dataModel.Specials, goodsInfo.MinDiscount);
                }
                else
                {
                    dataModel.Specials = dataModel.Price;
                }
            }
            return new ToResultJson
            {
                status = 1,
                code = "000000",
                data = dataModel
            };
        }

        /// <summary>
        /// 查询商品搜索列表
        /// </summary>
        public List<GoodsSearchInfoDto> GetGoodsSearchList(string searchName)
        {
            var sql = new StringBuilder();
            // The query returns one row per matching goods name, and SearchNum counts the shelf
            // rows sharing that name. Because the WHERE clause tests gs columns, shelf rows with
            // no joined goods drop out despite the left join.
            sql.Append(" select gs.GoodsName,COUNT(0) SearchNum from mp_mall_shelves_goods sg left join tbl_goods gs on sg.GoodsID=gs.Id and sg.CompID=gs.CompID ");
            sql.Append(" where sg.ShelvesStatus=1 and gs.IsDelete=0 and gs.GoodsType in(1,2) and gs.IsWeighable=0 ");
            sql.AppendFormat(" and gs.IsGift=0 and sg.CompID={0} and gs.ShopID='{1}' ", _WorkContext.CompID, EscapeSqlValue(_WorkContext.MShopID));
            // The term is matched anywhere in the name. A null searchName formats as empty, giving
            // '%%', which matches every listed name.
            sql.AppendFormat(" and gs.GoodsName like'%{0}%' GROUP BY gs.GoodsName ", EscapeSqlValue(searchName));
            var _ZeusMySqlRepository = new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString);
            var mpGoodsInfoList = _ZeusMySqlRepository.Get<GoodsSearchInfoDto>(sql.ToString());
            // The result is never null; an empty list is returned instead.
            if (mpGoodsInfoList == null || !mpGoodsInfoList.Any())
            {
                return new List<GoodsSearchInfoDto>();
            }
            return mpGoodsInfoList;

        }

        /// <summary>
        /// 查询赠品搜索列表
        /// </summary>
        public List<GoodsSearchInfoDto> GetGiftSearchList(string searchName)
        {
            var sql = new StringBuilder();
            // This uses the same query as the goods search, but keeps only gifts (IsGift 1).
            sql.Append(" select gs.GoodsName,COUNT(0) SearchNum from mp_mall_shelves_goods sg left join tbl_goods gs on sg.GoodsID=gs.Id and sg.CompID=gs.CompID ");
            sql.Append(" where sg.ShelvesStatus=1 and gs.IsDelete=0 and gs.GoodsType in(1,2) and gs.IsWeighable=0 ");
            sql.AppendFormat(" and gs.IsGift=1 and sg.CompID={0} and gs.ShopID='{1}' ", _WorkContext.CompID, EscapeSqlValue(_WorkContext.MShopID));
            sql.AppendFormat(" and gs.GoodsName like'%{0}%' GROUP BY gs.GoodsName ", EscapeSqlValue(searchName));

            var _ZeusMySqlRepository = new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString);
            var mpGoodsInfoList = _ZeusMySqlRepository.Get<GoodsSearchInfoDto>(sql.ToString());
            // The result is never null; an empty list is returned instead.
            if (mpGoodsInfoList == null || !mpGoodsInfoList.Any())
            {
                return new List<GoodsSearchInfoDto>();
            }
            return mpGoodsInfoList;

        }

        /// <summary>
        /// 添加购物车
        /// </summary>
        public ToResultJson AddShoppingCart(MPShoppingCartInputDto inputDto)
        {
            var resultJson = new ToResultJson();
            // Goods must exist and not be soft-deleted, and must have a shelf row with
            // ShelvesStatus 1. Shop-level status is not consulted here.
            var goodsInfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.GoodsID && p.IsDelete == 0);
            if (goodsInfo == null || string.IsNullOrWhiteSpace(goodsInfo.Id))
            {
                return new ToResultJson(0, "009905", "商品信息不存在");
            }
            var mpGoodsInfo = _MPMallShelvesGoodsRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShelvesStatus == 1);
            if (mpGoodsInfo == null || string.IsNullOrWhiteSpace(mpGoodsInfo.Id))
            {
                return new ToResultJson(0, "009905", "商品已下架");
            }
            // Goods with variants need a SpecsID. For goods without variants, whatever SpecsID was
            // sent is stored as given.
            if (goodsInfo.SpecsType == 1 && string.IsNullOrWhiteSpace(inputDto.SpecsID))
            {
                return new ToResultJson(0, "009901", "商品规格ID不能为空");
            }
            var model = new MPShoppingCart();
            // InjectFrom copies the properties that share names with the input. The Id is then
            // freshly generated and CompID is taken from the context instead of the input.
            model.InjectFrom(inputDto);
            model.Id = IdWorker.Current.nextId().ToString();
            model.CompID = _WorkContext.CompID;
            //查询该商品该规格是否存在
            var shoppingCartInfo = _MPShoppingCartRepository.Single(p => p.GoodsID == model.GoodsID && p.SpecsID == model.SpecsID && p.OpenID == model.OpenID);
            if (shoppingCartInfo != null && !string.IsNullOrWhiteSpace(shoppingCartInfo.Id))
            {
                shoppingCartInfo.Number = shoppingCartInfo.Number += model.Number;
                _MPShoppingCartRepository.Update(shoppingCartInfo);
            }
            else
            {
                _MPShoppingCartRepository.Create(model);
            }
            // status reflects the commit, but cart totals are computed and returned either way.
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            var shoppingCartList = GetShoppingCartList(inputDto.OpenID, inputDto.AppID);
            var carNumber = shoppingCartList.Sum(p => p.Number);
            // The amount uses specials unless their total is 0 or less, in which case it falls
            // back to prices for every line. For example, lines of 2×(special 0, price 10) and
            // 1×(special 0, price 5) give 25.
            var carAmont = shoppingCartList.Sum(p => p.Number * p.Specials);
            if (carAmont <= 0) 
            {
                carAmont = shoppingCartList.Sum(p => p.Number * p.Price);
            }
            resultJson.data = new
            {
                carNumber = carNumber,
                carAmont = carAmont
            };
            if (resultJson.status == 1)
            {
                resultJson.code = "000000";
                resultJson.msg = "添加购物车成功";
            }
            else
            {
                resultJson.code = "009902";
                resultJson.msg = "添加购物车失败";
            }
            return resultJson;
        }

        /// <summary>
        /// A null value stays null, and string.Format then writes it as empty text. Any other value
        /// is escaped by MySqlHelper.EscapeString for use inside single-quoted literals.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Backticks are doubled, as MySQL requires inside a backtick-quoted identifier. A null
        /// value stays null.
        /// </summary>
        private static string EscapeSqlIdentifier(string value)
        {
            return value == null ? null : value.Replace("`", "``");
        }
    }
}
