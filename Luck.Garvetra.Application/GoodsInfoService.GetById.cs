/*
 * Builds a detailed view of one goods record for the company in _WorkContext and offers smaller
 * lookups by id and a stock total. GetGoodsID reads the base record first and copies its fields
 * into a GoodsInfoDto. It may then load a per-shop price setting, which later replaces the price,
 * the billing rules and per-spec prices. After that it adds barcodes, custom field values, the
 * spec or stock list, flavors and shelf images, each from its own repository. Every query filters
 * on _WorkContext.CompID, so results depend on the current context's company and shop.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService : ServiceBase
    {
        public GoodsInfoDto GetGoodsID(string id,bool customField = false,string EditionType="0")
        {
            // Empty lists are created first so that a caller receiving the early return for a
            // missing id still gets a non-null GoodsCustomField.
            var model = new GoodsInfoDto();
            model.GoodsCustomField = new List<GoodsCustomField>();
             
            // Deleted records are excluded, so a deleted or unknown id returns the bare model with
            // only the empty list set.
            var goods = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id && p.IsDelete == 0, true);
            if (goods == null)
            { 
                return model;
            }

            // Stays null unless every condition below holds, and later sections treat null as "use
            // the goods-level values".
            GoodsShopPriceSettingDto goodsShipInfo = null;
            var softModuleJson = _WorkContext.SoftModuleJson;
            if (softModuleJson.Contains("goods.manager.goodsshopsetting"))
            {
                if (goods.SellingPriceType == 1)
                {
                    // The shop override applies only when the current shop is not the goods' own
                    // shop and is the MShopID shop, for goods with SellingPriceType 1.
                    if (_WorkContext.ShopID != goods.ShopID && _WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        var shopSettingServer = new GoodsShopSettingService(_WorkContext);


                        var goodshopsetting = shopSettingServer.FindGoodsShopSettingInfo(goods.Id, _WorkContext.ShopID);
                        // A status other than 1, or data that is not a GoodsShopPriceSettingDto
                        // (the as-cast then yields null), leaves goodsShipInfo null.
                        if (goodshopsetting != null && goodshopsetting.status == 1)
                        {
                            goodsShipInfo = goodshopsetting.data as GoodsShopPriceSettingDto; 
                        }
                    }
                }
            }

            model.Id = goods.Id;
            model.GoodsCode = goods.GoodsCode;
            model.GoodsName = goods.GoodsName;
            model.NameCode = goods.NameCode;
            model.GoodsClass = goods.GoodsClass;
            model.GoodsType = goods.GoodsType;
            model.Price = goods.Price;
            model.XPrice = goods.XPrice;
            model.Images = goods.Images;
            model.IsPoint = goods.IsPoint;
            model.PointType = goods.PointType;
            model.MinDiscount = goods.MinDiscount;
            model.IsDiscount = goods.IsDiscount;
            model.Remark = goods.Remark;
            model.IsGift = goods.IsGift;
            model.ExchangePoint = goods.ExchangePoint;
            model.MeasureUnit = goods.MeasureUnit;
            model.Specials = goods.Specials;
            model.ShopID = goods.ShopID;
            model.CreateTime = goods.CreateTime;
            model.IsShelf = goods.IsShelf;
            model.IsWeighable = goods.IsWeighable;
            model.NameCode = goods.NameCode;
            model.SpecsType = goods.SpecsType;
            model.SpecsName = goods.SpecsName;
            model.SpecsList = goods.SpecsList;
            model.Sort = goods.Sort;
            model.TotalNumber = goods.SalesCount;
            model.IsEnableGoodsFlavor = goods.IsEnableGoodsFlavor;
            model.SellingPriceType = goods.SellingPriceType;
            model.LowSellingPrice = goods.LowSellingPrice;
            model.MaxSellingPrice = goods.MaxSellingPrice;
            //商品要覆盖 // 0原价出售 1折扣出售 2变价出售
            if (goodsShipInfo!=null)
            {
                // Only with GoodsFlag 0 does the first shop price row overwrite the goods-level
                // Price and Specials; other flags keep the goods values here.
                if (goodsShipInfo.GoodsFlag==0)
                {
                    if (goodsShipInfo.GoodsShopPrice != null &&  goodsShipInfo.GoodsShopPrice.Any())
                    {
                        var dd = goodsShipInfo.GoodsShopPrice.FirstOrDefault();
                        model. Price = dd.Price;
                        model. Specials = dd.Specials;
                    }
                }
            }
             //云店出租计费规则
              if (goods.GoodsType == 3)
            {
                // A fresh rules object is created so that goods type 3 always has non-null
                // BillingRules, unless the override branch below replaces it.
                model.BillingRules = new TimeGoodsBillingRulesDto();
                // With no shop override, the rules come from the stored time rule, and
                // StartMinutes is divided by 60 only for EditionType "0"; for example, a stored
                // 120 becomes 2, while any other edition gets 120.
                if (goodsShipInfo == null)
                {
                    var goodstimerule = _GoodsTimeRuleRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goods.Id, true);
                    if (goodstimerule != null)
                    {
                        model.BillingRules.StartMinutes = goodstimerule.StartMinutes;
                        if (EditionType=="0")
                        {
                            model.BillingRules.StartMinutes = goodstimerule.StartMinutes/60;
                        }
                        model.BillingRules.StartPrice = goodstimerule.StartPrice;
                        model.BillingRules.StartMinMinutes = goodstimerule.StartMinMinutes;
                        model.BillingRules.ExceedMinutes = goodstimerule.ExceedMinutes;
                        model.BillingRules.ExceedPrice = goodstimerule.ExceedPrice;
                        model.BillingRules.ExceedMinMinutes = goodstimerule.ExceedMinMinutes;
                        model.BillingRules.Price = goodstimerule.Price;
                        model.BillingRules.SpecialTimeSlot = new List<SpecialTimeSlotDto>();
                        if (!string.IsNullOrWhiteSpace(goodstimerule.SpecialTimeSlot))
                        {
                            // SpecialTimeSlot is stored as JSON text, and a blank value keeps the
                            // empty list set just above.
                            model.BillingRules.SpecialTimeSlot = JsonConvert.DeserializeObject<List<SpecialTimeSlotDto>>(goodstimerule.SpecialTimeSlot);
                        }
                    }
                }
                else if(goodsShipInfo.GoodsShopPrice != null && goodsShipInfo.GoodsShopPrice.Any())
                {
                    // The first shop price row's BillingRules replaces the whole object, so
                    // whatever that row holds, including null, is returned as is.
                    model.BillingRules = goodsShipInfo.GoodsShopPrice.FirstOrDefault().BillingRules;
                }
                else
                {
                    // Reached when a shop override exists but has no price rows; the stored rule
                    // is used with StartMinutes always divided by 60, whatever EditionType is.
                    var goodstimerule = _GoodsTimeRuleRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goods.Id, true);
                    if (goodstimerule != null)
                    {
                        model.BillingRules.StartMinutes = goodstimerule.StartMinutes / 60; 
                        model.BillingRules.StartPrice = goodstimerule.StartPrice;
                        model.BillingRules.StartMinMinutes = goodstimerule.StartMinMinutes;
                        model.BillingRules.ExceedMinutes = goodstimerule.ExceedMinutes;
                        model.BillingRules.ExceedPrice = goodstimerule.ExceedPrice;
                        model.BillingRules.ExceedMinMinutes = goodstimerule.ExceedMinMinutes;
                        model.BillingRules.Price = goodstimerule.Price;
                        model.BillingRules.SpecialTimeSlot = new List<SpecialTimeSlotDto>();
                        if (!string.IsNullOrWhiteSpace(goodstimerule.SpecialTimeSlot))
                        {
                            model.BillingRules.SpecialTimeSlot = JsonConvert.DeserializeObject<List<SpecialTimeSlotDto>>(goodstimerule.SpecialTimeSlot);
                        }
                    }

                     
                }
            }
            //条码
            model.codeList = _GoodsSecondaryCodeRepository.GetAll().Where(m => m.CompID == _WorkContext.CompID && m.GoodsId == model.Id).ToList().Select(x =>
            {
                var code = new SecondaryCodeDto();
                {
                    code.Id = x.Id;
                    code.SecondaryCode = x.SecondaryCode;
                }
                return code;
            }).ToList();

            //自定义字段
            if (customField)
            {

                // The custom field type depends on whether IsGift is 1, and values are matched by
                // ModelID against the requested id.
                var customType = goods.IsGift == 1 ? 3 : 2;
                var customFields = _CustomFieldValueRepository.Get(p => p.CompID == _WorkContext.CompID
                                                                        && p.CustomType == customType
                                                                        && p.ModelID == id).Select(x =>
                                                                        {
                                                                            return new GoodsCustomField()
                                                                            {
                                                                                FieldId = x.CustomID,
                                                                                FieldValue = x.ModelValue
                                                                            };
                                                                        }).ToList();
                model.GoodsCustomField = customFields;
            }
            //sku列表
            model.AllSpecsList = new List<SpecsListDto>();


            // Goods with IsGift 1 take their stock from the first matching stock row, defaulting
            // to 0; AllSpecsList stays empty for them.
            if (goods.IsGift == 1)
            {
                var goodsStock = _GoodsStockRepository.Get(m => m.CompID == _WorkContext.CompID && m.GoodsID == model.Id, null, true);
                if (goodsStock != null && goodsStock.Any())
                {
                    model.StockNum = goodsStock.FirstOrDefault()?.StockNum ?? 0;
                }
            }
            else if (goods.IsGift == 0)
            {
                // Only non-deleted specs are listed; the query is deferred and runs again in the
                // foreach, while ids is captured once for the stock and detail lookups.
                var specsQuery = _GoodsSpecsRepository.GetAll().Where(m => m.GoodsId == model.Id && m.IsDelete == 0);
                var ids = specsQuery.Select(m => m.Id).ToList();
                //查询门店的库存
                var allSpecsStocklist = _GoodsStockRepository.Get(m => m.CompID == _WorkContext.CompID && ids.Contains(m.SpecsId), null, true);
                // All spec details are loaded in a single query and grouped per spec inside the
                // loop, which avoids one query per spec.
                var allGoodsSpecsDetaillist = _GoodsSpecsDetailRepository.GetAll().Where(m => ids.Contains(m.GoodsSpecsID)).ToList();

                foreach (var item in specsQuery)
                {
                    var spec = new SpecsListDto();
                    {
                        spec.Id = item.Id;
                        spec.SpecsNo = item.SpecsNo;
                        spec.XPrice = item.XPrice;
                        spec.Price = item.Price;
                        spec.Specials = item.Specials;
                        spec.IsEnable = item.IsEnable;
                        //修改成门店的价格
                        if (goodsShipInfo != null)
                        {

                            // A per-spec shop price row is matched by SpecsID and overrides Price,
                            // Specials and IsEnable whatever the GoodsFlag.
                            if (goodsShipInfo.GoodsShopPrice != null && goodsShipInfo.GoodsShopPrice.Any(p => p.SpecsID == item.Id))
                            {
                                var shopSpecs = goodsShipInfo.GoodsShopPrice.FirstOrDefault(p => p.SpecsID == item.Id);
                                spec.Price = shopSpecs.Price;
                                spec.Specials = shopSpecs.Specials;
                                spec.IsEnable = shopSpecs.IsEnableSpecs;
                            }
                             
                        }
                        // Details are ordered by SoftNum, and the first three fill slots 1 to 3;
                        // for example, a spec with two details gets slots 1 and 2, and slot 3
                        // keeps its default.
                        var goodsSpecsDetaillist = allGoodsSpecsDetaillist.Where(m => m.GoodsSpecsID == item.Id).OrderBy(m => m.SoftNum).ToList();
                        if (goodsSpecsDetaillist.Count > 0)
                        {
                            spec.SpecsKeyID1 = goodsSpecsDetaillist[0].SpecsKeyID;
                            spec.SpecsValueID1 = goodsSpecsDetaillist[0].SpecsValueID;
                        }
                        if (goodsSpecsDetaillist.Count > 1)
                        {
                            spec.SpecsKeyID2 = goodsSpecsDetaillist[1].SpecsKeyID;
                            spec.SpecsValueID2 = goodsSpecsDetaillist[1].SpecsValueID;
                        }
                        if (goodsSpecsDetaillist.Count > 2)
                        {
                            spec.SpecsKeyID3 = goodsSpecsDetaillist[2].SpecsKeyID;
                            spec.SpecsValueID3 = goodsSpecsDetaillist[2].SpecsValueID;
                        }

                        // StockNum here only marks whether a stock row exists for this spec and
                        // goods, as -1, or 0 when there is none; it carries no quantity.
                        spec.StockNum = 0;
                        if (allSpecsStocklist.FirstOrDefault(m => m.SpecsId == spec.Id && m.GoodsID == model.Id) != null)
                        {
                            spec.StockNum = -1;
                        }
                        // Because the query keeps only IsDelete 0, this is always the text form of
                        // 0.
                        spec.IsDelete = item.IsDelete.ToString();
                    }
                    model.AllSpecsList.Add(spec);
                }
            }

            //口味
            model.GoodsFlavorList = new List<GoodsFlavorDto>();
            // The flavor list is replaced only when the service returns a non-empty list, so a
            // null result still leaves an empty list.
            var goodsFlavorList = new GoodsFlavorService(_WorkContext).GetGoodsFlavorListByGoodsID(goods.Id);
            if (goodsFlavorList != null && goodsFlavorList.Any())
            {
                model.GoodsFlavorList = goodsFlavorList;
            }
            //图片
            var model1 = _MPMallShelvesGoodsInfoRepository.Find(x => x.GoodsID == goods.Id && x.CompID == goods.CompID);
            // When a mall shelf record exists, its non-blank images replace goods.Images, joined
            // with commas and with blanks skipped; for example, images 1 and 3 set give
            // "img1,img3".
            if (model1 != null)
            {
                var imgs = new List<string>();
                if (!string.IsNullOrWhiteSpace(model1.GoodImage1))
                    imgs.Add(model1.GoodImage1);
                if (!string.IsNullOrWhiteSpace(model1.GoodImage2))
                    imgs.Add(model1.GoodImage2);
                if (!string.IsNullOrWhiteSpace(model1.GoodImage3))
                    imgs.Add(model1.GoodImage3);
                if (!string.IsNullOrWhiteSpace(model1.GoodImage4))
                    imgs.Add(model1.GoodImage4);
                if (!string.IsNullOrWhiteSpace(model1.GoodImage5))
                    imgs.Add(model1.GoodImage5);
                model.Images = imgs.Join(",");
            }
            return model;
        }

        /// <summary>
        /// With isExistDelete true, deleted records are returned too; otherwise only IsDelete 0
        /// records match.
        /// </summary>
        public GoodsInfo GetByID(string id, bool isExistDelete = false)
        {
            return isExistDelete
                        ? _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id, true)
                        : _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id && p.IsDelete == 0, true);
        }

        public GoodsInfo FindByID (string id) {
            // Uses the repository's Find rather than Single, with the same company, id and
            // not-deleted filter as GetByID's default.
            return _GoodsInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id && p.IsDelete == 0);
        }

        public List<GoodsInfo> GetByIds(List<string> ids)
        {
            // Ids that are unknown, deleted or belong to another company are left out of the list.
            return _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && ids.Contains(p.Id) && p.IsDelete == 0, null, true);
        }

        /// <summary>
        /// 获取商品库存
        /// </summary>
        /// <param name="goodid"></param>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public decimal GetStockById(string goodid, string shopid)
        {
            // If the goods has any specs, stock is summed over the rows for those specs in the
            // given shop; otherwise it is summed over rows keyed by the goods id.
            decimal stock = 0;
            // Specs are not filtered on IsDelete here, so stock rows for every spec of the goods
            // are counted.
            var specsQuery = _GoodsSpecsRepository.GetAll().Where(m => m.GoodsId == goodid);
            if (specsQuery != null && specsQuery.Any())
            {
                var ids = specsQuery.Select(m => m.Id).ToList();
                // DefaultIfEmpty makes Sum return 0 when the shop has no matching rows; for
                // example, rows of 3 and 5 give 8.
                stock = _GoodsStockRepository.Get(m => m.CompID == _WorkContext.CompID && m.ShopID == shopid && ids.Contains(m.SpecsId))
                    .Select(it => it.StockNum).DefaultIfEmpty().Sum();
            }
            else
            {
                stock = _GoodsStockRepository.Get(m => m.CompID == _WorkContext.CompID && m.ShopID == shopid && m.GoodsID == goodid)
                    .Select(it => it.StockNum).DefaultIfEmpty().Sum();
            }
            // The shop is matched exactly, so a shop with no stock rows gives 0 instead of an
            // error.
            return stock;
        }
    }
}
