/*
 * Builds SKU-level specification views of one goods item for the current company and shop.
 * GetGoodsSpecesInfo loads every non-deleted spec of a goods item with this shop's stock, applies
 * any shop-specific price and enable overrides, and flattens up to three key/value detail rows per
 * spec into numbered slots. GetSpecListById does the same for a single spec and takes its prices
 * from GoodsShopSettingService through ref arguments. setItem shapes spec details into a tree of
 * up to three levels keyed by spec key and value. Its callers must add level 1 before level 2, and
 * level 2 before level 3.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService: ServiceBase
    {
        /// <summary>
        /// Turns any value into text, with null becoming an empty string, and escapes it with
        /// MySqlHelper.EscapeString. The queries below apply it to GoodsID and SpecsID, which they
        /// place between single quotes.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return MySqlHelper.EscapeString(Convert.ToString(value) ?? string.Empty);
        }

        /// <summary>
        /// Adds one detail to a tree of at most three levels and returns the same list instance it
        /// was given. SoftNum 1 adds a top-level node. SoftNum 2 adds a child under every top-level
        /// node whose key and value match item1. SoftNum 3 adds a grandchild under item2 inside
        /// item1. Any other SoftNum leaves the list unchanged. At every level, a node whose key and
        /// value already exist is skipped, so the first detail seen keeps its GoodsSpecsID, price
        /// and stock.
        /// </summary>
        private List<GoodsSpecsPriceStockNumAPINewDto> setItem(List<GoodsSpecsPriceStockNumAPINewDto> list, GoodsSpecsDetailDto item, GoodsSpecs specs, List<GoodsStock> gsInfoAll, GoodsSpecsDetailDto item1 = null, GoodsSpecsDetailDto item2 = null)
        {
            // For this level, item1 and item2 are not read, so they may be null.
            if (item.SoftNum==1)
            {
                if(!list.Any(it => it.SpecsKeyID == item.SpecsKeyID && it.SpecsValueID == item.SpecsValueID))
                {
                    // The first stock row for this spec is used, and a missing row or negative
                    // stock gives 0. For example, StockNum -3 becomes 0. Price and Specials always
                    // come from the specs argument, not from the detail.
                    GoodsStock gs = gsInfoAll.FirstOrDefault(p => p.SpecsId == item.GoodsSpecsID);
                    list.Add(new GoodsSpecsPriceStockNumAPINewDto
                    {
                        GoodsSpecsID = item.GoodsSpecsID,
                        SpecsKeyID = item.SpecsKeyID,
                        SpecsKeyName = item.SpecsKeyName,
                        SpecsValueID = item.SpecsValueID,
                        SpecsValueName = item.SpecsValueName,
                        SoftNum =item.SoftNum,
                        MainInfo=new GoodsSpecsPriceStockNumAPIDto
                        {
                            Price = specs.Price,
                            Specials = specs.Specials,
                            SpecsID = item.GoodsSpecsID,
                            StockNum = gs != null ? (gs.StockNum > 0 ? gs.StockNum : 0) : 0
                        },
                        Item= null
                    });
                }
            }
            else if(item.SoftNum==2)
            {
                // This level reads item1, so item1 must not be null here. If no top-level node
                // matches, nothing is added.
                list.ForEach(temp => {
                    if(temp.SpecsKeyID==item1.SpecsKeyID && temp.SpecsValueID == item1.SpecsValueID)
                    {
                        if(temp.Item==null)
                        {
                            // The child list is created only when the first child arrives, so leaf
                            // nodes keep Item as null.
                            temp.Item = new List<GoodsSpecsPriceStockNumAPINewDto>();
                        }
                        if(!temp.Item.Any(it => it.SpecsKeyID == item.SpecsKeyID && it.SpecsValueID == item.SpecsValueID))
                        {
                            GoodsStock gs = gsInfoAll.FirstOrDefault(p => p.SpecsId == item.GoodsSpecsID);
                            temp.Item.Add(new GoodsSpecsPriceStockNumAPINewDto
                            {
                                GoodsSpecsID = item.GoodsSpecsID,
                                SpecsKeyID = item.SpecsKeyID,
                                SpecsKeyName = item.SpecsKeyName,
                                SpecsValueID = item.SpecsValueID,
                                SpecsValueName = item.SpecsValueName,
                                SoftNum = item.SoftNum,
                                MainInfo = new GoodsSpecsPriceStockNumAPIDto
                                {
                                    Price = specs.Price,
                                    Specials = specs.Specials,
                                    SpecsID = item.GoodsSpecsID,
                                    StockNum = gs != null ? (gs.StockNum > 0 ? gs.StockNum : 0) : 0
                                },
                                Item = null
                            });
                        }
                    }
                });
            }
            else if (item.SoftNum == 3)
            {
                list.ForEach(temp => {
                    if (temp.SpecsKeyID == item1.SpecsKeyID && temp.SpecsValueID == item1.SpecsValueID)
                    {
                        // Reading temp.Item requires that a SoftNum 2 call has already created the
                        // child list of the matching top-level node. A top-level node that has no
                        // children yet fails here. This level also reads item2.
                        temp.Item.ForEach(it => {
                            if(it.SpecsKeyID==item2.SpecsKeyID && it.SpecsValueID == item2.SpecsValueID)
                            {
                                if (it.Item == null)
                                {
                                    // The grandchild list is created here on first use, just as at
                                    // level 2.
                                    it.Item = new List<GoodsSpecsPriceStockNumAPINewDto>();
                                }
                                if (!it.Item.Any(p => p.SpecsKeyID == item.SpecsKeyID && p.SpecsValueID == item.SpecsValueID))
                                {
                                    GoodsStock gs = gsInfoAll.FirstOrDefault(p => p.SpecsId == item.GoodsSpecsID);
                                    it.Item.Add(new GoodsSpecsPriceStockNumAPINewDto
                                    {
                                        GoodsSpecsID = item.GoodsSpecsID,
                                        SpecsKeyID = item.SpecsKeyID,
                                        SpecsKeyName = item.SpecsKeyName,
                                        SpecsValueID = item.SpecsValueID,
                                        SpecsValueName = item.SpecsValueName,
                                        SoftNum = item.SoftNum,
                                        MainInfo = new GoodsSpecsPriceStockNumAPIDto
                                        {
                                            Price = specs.Price,
                                            Specials = specs.Specials,
                                            SpecsID = item.GoodsSpecsID,
                                            StockNum = gs != null ? (gs.StockNum > 0 ? gs.StockNum : 0) : 0
                                        },
                                        Item = null
                                    });
                                }
                            }
                        });
                    }
                });
            }
            // The list passed in is changed in place, so the return value and the argument refer
            // to the same list.
            return list;
        }

        /// <summary>
        /// 根据商品编号获取商品规格信息
        /// </summary>
        /// <param name="inputDto">商品ID</param>
        public List<GoodsSpecsInfoDto> GetGoodsSpecesInfo(GoodsSpecsInfoAPIInputNewDto inputDto)
        {
            // The LEFT JOIN keeps specs that have no stock row for this shop, and IFNULL reports
            // their stock as 0. The join also matches GoodsID and CompID, so the stock row belongs
            // to the same goods item and company. Rows come back ordered by spec Id.
            string sql = string.Format("SELECT s.Id,s.GoodsID,s.SpecsNo,s.XPrice,s.Price,s.Specials,s.IsEnable,IFNULL( k.StockNum,0) StockNum FROM tbl_goods_specs s LEFT JOIN tbl_goods_stock k ON s.Id=k.SpecsId AND k.GoodsID=s.GoodsID AND s.CompID=k.CompID AND k.ShopID='{2}' WHERE s.GoodsID='{0}' AND s.IsDelete=0 AND s.CompID={1} ORDER BY s.Id ", 
                EscapeSql(inputDto.GoodsID),_WorkContext.CompID,_WorkContext.ShopID);
            // The result can be null. In that case the method skips all enrichment and returns
            // null.
            List<GoodsSpecsInfoDto> _GoodsSpecsInfoList = this._GarvetraWrriteDapperHelper.Instance.Get<GoodsSpecsInfoDto>(sql);
            if (_GoodsSpecsInfoList!=null)
            {
                // Detail rows for every non-deleted spec of the goods item are read in one query.
                // They are ordered by spec and then by SoftNum. Because of the LEFT JOINs,
                // SpecsName or SpecsValue may be null when the key or value row is missing.
                sql = string.Format("SELECT d.GoodsSpecsID,d.SpecsKeyID,d.SpecsValueID,k.SpecsName,v.SpecsValue,d.SoftNum FROM tbl_goods_specs_detail d LEFT JOIN tbl_goods_specs_key k ON d.SpecsKeyID=k.Id AND d.CompID=k.CompID LEFT JOIN tbl_goods_specs_value v ON d.SpecsValueID=v.Id AND d.CompID=v.CompID WHERE d.CompID={1} AND d.GoodsSpecsID IN(SELECT Id FROM tbl_goods_specs WHERE GoodsID='{0}' AND IsDelete=0 AND CompID={1}) ORDER BY d.GoodsSpecsID,d.SoftNum", EscapeSql(inputDto.GoodsID),_WorkContext.CompID);
                List<SpecsDetailDto> _SpecsDetailList = this._GarvetraWrriteDapperHelper.Instance.Get<SpecsDetailDto>(sql);

                List<GoodsShopSetting> gsInfo = null;
                // Shop overrides are loaded only when the module string occurs anywhere inside
                // SoftModuleJson, since this is a substring test. Otherwise gsInfo stays null and
                // stored prices are kept.
                if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                {
                    List<string> goodsIdList = new List<string>();
                    goodsIdList.Add(inputDto.GoodsID);
                    //单品专属设置
                    gsInfo = new GoodsShopSettingService(_WorkContext).GetGoodsShopSettingListByShopID(goodsIdList);
                }
                foreach (GoodsSpecsInfoDto item in _GoodsSpecsInfoList)
                {
                    // When several settings share this SpecsID, the first one wins. It replaces
                    // Price and Specials, and its IsEnableSpecs replaces IsEnable.
                    if (gsInfo != null && gsInfo.Any() && gsInfo.Any(p => p.SpecsID == item.Id))
                    {
                        GoodsShopSetting gssdItem = gsInfo.FirstOrDefault(p => p.SpecsID == item.Id);
                        item.Price = gssdItem.Price;
                        item.Specials = gssdItem.Specials;
                        item.IsEnable = gssdItem.IsEnableSpecs;
                    }
                    // Stock is clamped after the override step, so a value such as -2 is reported
                    // as 0.
                    if (item.StockNum < 0)
                    {
                        item.StockNum = 0;
                    }
                    // Each spec scans the whole detail list. The cost grows with the number of
                    // specs times the number of detail rows.
                    List<SpecsDetailDto> specsDetaiList = _SpecsDetailList.Where(x => x.GoodsSpecsID == item.Id).ToList();
                    if (specsDetaiList != null && specsDetaiList.Count > 0)
                    {
                        foreach (SpecsDetailDto subItem in specsDetaiList)
                        {
                            // SoftNum picks which of the three slots to fill, and any other value
                            // is ignored. If two rows of one spec share a SoftNum, the later row
                            // overwrites the earlier one.
                            switch (subItem.SoftNum)
                            {
                                case 1:
                                    item.SpecsKey1 = subItem.SpecsKeyID;
                                    item.SpecsKeyName1 = subItem.SpecsName;
                                    item.SpecsValue1 = subItem.SpecsValueID;
                                    item.SpecsValueName1 = subItem.SpecsValue;
                                    break;
                                case 2:
                                    item.SpecsKey2 = subItem.SpecsKeyID;
                                    item.SpecsKeyName2 = subItem.SpecsName;
                                    item.SpecsValue2 = subItem.SpecsValueID;
                                    item.SpecsValueName2 = subItem.SpecsValue;
                                    break;
                                case 3:
                                    item.SpecsKey3 = subItem.SpecsKeyID;
                                    item.SpecsKeyName3 = subItem.SpecsName;
                                    item.SpecsValue3 = subItem.SpecsValueID;
                                    item.SpecsValueName3 = subItem.SpecsValue;
                                    break;
                            }
                        }
                    }
                }
            }
            return _GoodsSpecsInfoList;
        }

        /// <summary>
        /// 根据规格ID获取详情信息
        /// </summary>
        public GoodsSpecsInfoDto GetSpecListById(GoodsSpecsInfoAPIInputNewDto inputDto)
        {
            // This join filters stock by the current shop, so StockNum comes from this shop's
            // stock row and is left null-backed when none exists; it is not clamped like the
            // list method.
            var _GoodsSpecsInfoDto = _GarvetraDapperHelper.Instance.Single<GoodsSpecsInfoDto>(string.Format("SELECT s.Id,s.GoodsID,s.SpecsNo,s.XPrice,s.Price,s.Specials,s.IsEnable,k.StockNum FROM tbl_goods_specs s LEFT JOIN tbl_goods_stock k ON s.Id=k.SpecsId AND k.GoodsID=s.GoodsID AND s.CompID=k.CompID AND k.ShopID='{2}' WHERE s.Id='{0}' AND s.IsDelete=0 AND s.CompID={1}",
                EscapeSql(inputDto.SpecsID), _WorkContext.CompID, _WorkContext.ShopID));
            // When no spec matches the Id, company and non-deleted filter, null is returned with
            // no further lookups.
            if (_GoodsSpecsInfoDto != null)
            {
                // The goods item is looked up by the GoodsID stored on the spec. If it is not
                // found, the spec's own Price and Specials are kept.
                GoodsInfo goodsInfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == _GoodsSpecsInfoDto.GoodsID, true);

                if (goodsInfo != null)
                {
                    // These start from the spec's stored values and are passed by ref. After the
                    // call, Price and Specials hold whatever GoodsShopSettingService leaves in
                    // them. retailUDCode starts at 1 and is not copied back to the DTO.
                    decimal retailPrice = _GoodsSpecsInfoDto.Price;
                    int retailUDCode = 1;
                    decimal retailSpecials = _GoodsSpecsInfoDto.Specials;

                    new GoodsShopSettingService(_WorkContext).GetGoodsShopSettingInfoByShopID(_GoodsSpecsInfoDto.GoodsID, _GoodsSpecsInfoDto.Id, goodsInfo.SellingPriceType, ref retailPrice, ref retailSpecials, ref retailUDCode, 0);

                    _GoodsSpecsInfoDto.Price = retailPrice;          // 零售价
                    _GoodsSpecsInfoDto.Specials = retailSpecials;
                }

                // Only the detail rows of this one spec are read, with no ORDER BY. If two rows
                // share a SoftNum, the slot ends up holding whichever row the database returns
                // last.
                string sql = string.Format("SELECT d.GoodsSpecsID,d.SpecsKeyID,d.SpecsValueID,k.SpecsName,v.SpecsValue,d.SoftNum FROM tbl_goods_specs_detail d LEFT JOIN tbl_goods_specs_key k ON d.SpecsKeyID=k.Id AND d.CompID=k.CompID LEFT JOIN tbl_goods_specs_value v ON d.SpecsValueID=v.Id AND d.CompID=v.CompID WHERE d.GoodsSpecsID='{0}' AND d.CompID={1}", 
                    EscapeSql(inputDto.SpecsID), _WorkContext.CompID);
                List<SpecsDetailDto> specsDetaiList = _GarvetraWrriteDapperHelper.Instance.Get<SpecsDetailDto>(sql);
                if(specsDetaiList!=null && specsDetaiList.Count>0)
                {
                    foreach (SpecsDetailDto subItem in specsDetaiList)
                    {
                        switch (subItem.SoftNum)
                        {
                            case 1:
                                _GoodsSpecsInfoDto.SpecsKey1 = subItem.SpecsKeyID;
                                _GoodsSpecsInfoDto.SpecsKeyName1 = subItem.SpecsName;
                                _GoodsSpecsInfoDto.SpecsValue1 = subItem.SpecsValueID;
                                _GoodsSpecsInfoDto.SpecsValueName1 = subItem.SpecsValue;
                                break;
                            case 2:
                                _GoodsSpecsInfoDto.SpecsKey2 = subItem.SpecsKeyID;
                                _GoodsSpecsInfoDto.SpecsKeyName2 = subItem.SpecsName;
                                _GoodsSpecsInfoDto.SpecsValue2 = subItem.SpecsValueID;
                                _GoodsSpecsInfoDto.SpecsValueName2 = subItem.SpecsValue;
                                break;
                            case 3:
                                _GoodsSpecsInfoDto.SpecsKey3 = subItem.SpecsKeyID;
                                _GoodsSpecsInfoDto.SpecsKeyName3 = subItem.SpecsName;
                                _GoodsSpecsInfoDto.SpecsValue3 = subItem.SpecsValueID;
                                _GoodsSpecsInfoDto.SpecsValueName3 = subItem.SpecsValue;
                                break;
                        }
                    }
                }
            }
            // The result is null when the spec was not found. Otherwise it carries the adjusted
            // prices and the filled key/value slots.
            return _GoodsSpecsInfoDto;
        }
    }
}
