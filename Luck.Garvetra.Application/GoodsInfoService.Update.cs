/*
 * Saves an edit to an existing goods record and rewrites the records that hang off it. Update
 * loads the goods by id and applies the input DTO to it, keeping a few stored fields. It then
 * rewrites, in order: the mall image row, custom field values, reservation item prices for service
 * goods, SKU specs with optional initial purchase stock, secondary codes, flavors and their
 * values, and the time billing rule. When the caller is the main shop acting on another shop's
 * goods with per-shop pricing, new prices go to per-shop setting rows instead of the goods itself.
 * The goods is saved and _UnitOfWork.Commit is called once after all repository calls, and any
 * early validation return skips that call. After commit a log is written, and on success the combo
 * details and caches are refreshed.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Entities = Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService : ServiceBase
    {
        #region UPdate
                /// <summary>
                /// 更新记录
                /// </summary>
                /// <param name="inputDto"></param>
                /// <returns></returns>
        public ToResultJson Update(GoodsInfoInputDto inputDto)
        {
            // Company-wide snapshots of specs, secondary codes and combos, loaded once. They are
            // only read by the uniqueness checks on spec numbers and secondary codes further down.
            var specs = _GoodsSpecsRepository.GetAll(true);
            var secondaryCode = _GoodsSecondaryCodeRepository.GetAll(true);
            var combo = _ComboGoodsRepository.GetAll(true);

            // An unknown id returns status 0 with code "220205" before any entity is touched.
            var model = GetByID(inputDto.Id);
            if (model == null)
                return new ToResultJson(0, "220205");
            // The stored IsWeighable value is kept here so that InjectFrom below cannot change it;
            // it is written back onto the model after the explicit field copies.
            var hj = model.IsWeighable;

            // Deep copy of the goods as stored, taken before any input is applied. Later steps
            // read the original ShopID, Price and Specials from it, and it is written to the log
            // as the old state.
            var olmodel = model.DeepCopyByReflect();

            // A PC caller cannot change the selling price type or its range: the input is
            // overwritten with the stored values. The range check and the main-shop block near the
            // end therefore see the stored range for PC requests.
            if (_WorkContext.Source == LoginSource.PC)
            {
                inputDto.SellingPriceType = model.SellingPriceType;
                inputDto.MaxSellingPrice = model.MaxSellingPrice;
                inputDto.LowSellingPrice = model.LowSellingPrice;
            }

            // ValueInjecter copies every property whose name and type match from the DTO onto the
            // entity. Many fields are assigned again explicitly below, which either cleans them or
            // overrides what was injected.
            model.InjectFrom(inputDto);

            // oldName stays empty unless the goods name on the model differs from the input name
            // at this point. A non-empty value later makes the combo detail rows of this goods
            // take the saved name after a successful commit.
            string oldName = "";
            if (!model.GoodsName.Equals(inputDto.GoodsName))
            {
                oldName = inputDto.GoodsName;
            }

            // All four conditions must hold: the shop-setting module is enabled, the price type is
            // 1, the current shop is not the goods' original shop, and the current shop is the
            // main shop. When true, SKU prices stay unchanged on the goods and go into per-shop
            // settings, and the time rule update further down is skipped.
            bool isAddShopPrice = false;
            //如果是特权店铺的商品 并且勾选按单店铺设置售价 单前商品设置的店铺不是当前店铺
            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && inputDto.SellingPriceType == 1 && _WorkContext.ShopID != olmodel.ShopID && _WorkContext.ShopID == _WorkContext.MShopID)
            {
                isAddShopPrice = true;
            }

            // Collects a copy of each SKU carrying the newly posted prices. It is filled only when
            // isAddShopPrice is true, and is read by the price range check and by the per-shop
            // setting sync.
            List<GoodsSpecs> insGoodsSpecsList = new List<GoodsSpecs>();

            // Strips the characters [ ] @ % & ' " and backslash from the name; the name code
            // pattern also removes the forward slash. For example "Tea[1]" becomes "Tea1".
            model.GoodsName = Regex.Replace(inputDto.GoodsName, @"[\[\]\@\%\&\'\""\\]", "");
            model.NameCode = Regex.Replace(inputDto.NameCode, @"[\[\]\@\%\&\'\""\/\\/]", "");
            model.GoodsClass = inputDto.GoodsClass;
            model.Price = inputDto.Price;
            model.Specials = inputDto.Specials;
            model.XPrice = inputDto.XPrice;
            // Images is reset so that a blank input leaves the goods without a main image;
            // otherwise it becomes the first posted image.
            model.Images = "";
            // IsWeighable goes back to the value saved before injection, so this update never
            // changes it.
            model.IsWeighable = hj;

            // The mall shelf image row of this goods is always deleted and then rebuilt from the
            // posted comma-separated list. At most five images are kept. For example "a.jpg,b.jpg"
            // gives GoodImage1 a.jpg, GoodImage2 b.jpg, and a.jpg as the goods' main image.
            _MPMallShelvesGoodsInfoRepository.Delete(x => x.CompID == _WorkContext.CompID && x.GoodsID == model.Id);
            if (!string.IsNullOrWhiteSpace(inputDto.Images))
            {
                var images = inputDto.Images.Split(',');
                if (images.Length > 0)
                {
                    model.Images = images[0];
                    var goodsInfo = new MPMallShelvesGoodsInfo();
                    goodsInfo.Id = IdWorker.Current.nextId();
                    goodsInfo.GoodsID = model.Id;
                    if (images.Length > 0)
                    {
                        goodsInfo.GoodImage1 = images[0];
                    }
                    if (images.Length > 1)
                    {
                        goodsInfo.GoodImage2 = images[1];
                    }
                    if (images.Length > 2)
                    {
                        goodsInfo.GoodImage3 = images[2];
                    }
                    if (images.Length > 3)
                    {
                        goodsInfo.GoodImage4 = images[3];
                    }
                    if (images.Length > 4)
                    {
                        goodsInfo.GoodImage5 = images[4];
                    }
                    // The creation time is stored as a long through the ToLongValue extension, the
                    // same form used for the other timestamps in this method.
                    goodsInfo.CreateTime = DateTime.Now.ToLongValue();
                    goodsInfo.CreateUid = _WorkContext.UID;
                    goodsInfo.CompID = _WorkContext.CompID;
                    _MPMallShelvesGoodsInfoRepository.Create(goodsInfo);
                }
            }
            model.IsPoint = inputDto.IsPoint;
            model.PointType = inputDto.PointType;
            model.MinDiscount = inputDto.MinDiscount;
            model.IsDiscount = inputDto.IsDiscount;
            model.Remark = inputDto.Remark;
            model.ExchangePoint = inputDto.ExchangePoint;
            model.MeasureUnit = inputDto.MeasureUnit;
            // ShopID comes from the snapshot, so any shop id injected from the DTO is discarded.
            model.ShopID = olmodel.ShopID;
            model.Sort = inputDto.Sort;
            //不允许店铺修改配货的商品设置的店铺

            model.IsEnableGoodsFlavor = inputDto.IsEnableGoodsFlavor;

            // Modify is called with the current user before any of the related rows below are
            // written; the goods itself is saved only near the end.
            model.Modify(_WorkContext.User);

            //自定义字段值.
            int customType = model.IsGift == (int)ProductPropertyEnum.Gift ? (int)CustomFieldTypeEnum.CommodityInformationGift : (int)CustomFieldTypeEnum.CommodityInformationActual;
            // Only values of the custom type that matches the goods' gift flag are loaded. old1 is
            // their JSON form before changes, kept for the log.
            var customValues = _CustomFieldValueRepository.Get(p => p.CompID == this._WorkContext.CompID && p.ModelID == model.Id && p.CustomType == customType);
            var old1 = JsonConvert.SerializeObject(customValues);
            // Each posted field updates the stored value with the same CustomID or creates a new
            // one. Stored values whose CustomID is not posted are left as they are. CustomFields
            // must not be null, because foreach over null throws.
            foreach (var item in inputDto.CustomFields)
            {
                var customValue = customValues.FirstOrDefault(p => p.CustomID == item.CustomID);
                if (customValue == null)
                {
                    customValue = new CustomFieldValue
                    {
                        CompID = _WorkContext.CompID,
                        Id = IdWorker.Current.nextId(),
                        ModelID = model.Id,
                        ModelValue = item.ModelValue,
                        CustomID = item.CustomID
                    };
                    // CustomType is set only for the Gift and Goods flags; for any other IsGift
                    // value the new row keeps the type's default.
                    if (model.IsGift == (int)ProductPropertyEnum.Gift)
                    {
                        customValue.CustomType = (int)CustomFieldTypeEnum.CommodityInformationGift;
                    }
                    else if (model.IsGift == (int)ProductPropertyEnum.Goods)
                    {
                        customValue.CustomType = (int)CustomFieldTypeEnum.CommodityInformationActual;
                    }


                    customValue.SetTenantId(this._WorkContext.User);
                    _CustomFieldValueRepository.Create(customValue);
                }
                else
                {
                    customValue.ModelValue = item.ModelValue;
                    _CustomFieldValueRepository.Update(customValue);
                }
            }


            //2020-04-07 增加商品 预约项目价格设置 同步修改服务项目的价格
            if (model.GoodsType == (int)GoodsTypeEnum.Services)
            {
                // For service goods, every reservation item linked to this goods takes the goods'
                // new price and cleaned name. The cached reservation item list is then removed so
                // that it is reloaded with these values.
                var reservationItemService = new ReservationItemService(this._WorkContext);
                var list = reservationItemService.GetAll().Where(x => x.GoodsID == model.Id).ToList();
                if (list != null && list.Count > 0)
                {
                    foreach (var it in list)
                    {
                        it.Price = model.Price;
                        it.GoodsName = model.GoodsName;
                        _ReservationItemRepository.Update(it);
                    }
                    reservationItemService.RemoveCacheList();
                }
            }

            // Spec handling runs only for SpecsType 1 with a non-empty list; otherwise the stored
            // specs, details and spec lists are not touched.
            if (inputDto.SpecsType == 1 && inputDto.SpecsList != null && inputDto.SpecsList.Any())
            {
                #region 规格设置

                // Each non-empty spec number is checked against the goods' own code, other combos'
                // codes, other goods' codes, other goods' secondary codes, the secondary codes
                // posted in this request, and live specs of other goods. Every hit adds one line
                // to specsId, so a number that clashes twice is listed twice.
                var specsNoArr = inputDto.SpecsList.Select(x => x.SpecsNo).ToArray();
                var goodsInfos = GetAll();
                string specsId = string.Empty;
                foreach (var specsNo in specsNoArr)
                {
                    if (string.IsNullOrEmpty(specsNo))
                        continue;

                    if (specsNo == model.GoodsCode)
                    {
                        specsId += $"{specsNo} 货号已存在(商品编码)\n";
                    }

                    if (combo.Any(x => x.CompID == _WorkContext.CompID && x.ComboCode == specsNo && x.Id != model.Id))
                    {
                        specsId += $"{specsNo} 货号已存在(套餐编码)\n";
                    }

                    if (goodsInfos.Any(x => x.CompID == _WorkContext.CompID && x.GoodsCode == specsNo && x.Id != model.Id))
                    {
                        specsId += $"{specsNo} 货号已存在(商品编码)\n";
                    }

                    if (secondaryCode.Any(x => x.SecondaryCode == specsNo && x.CompID == _WorkContext.CompID && x.GoodsId != model.Id))
                    {
                        specsId += $"{specsNo} 货号已存在(副码)\n";
                    }

                    if (inputDto.codeList != null && inputDto.codeList.Any(x => x.SecondaryCode == specsNo))
                    {
                        specsId += $"{specsNo} 货号已存在(副码)\n";
                    }

                    if (specs.Any(x => x.CompID == this._WorkContext.CompID && x.SpecsNo == specsNo && x.GoodsId != model.Id && x.IsDelete == 0))
                    {
                        specsId += $"{specsNo} 货号已存在(货号)\n";
                    }
                }

                // All conflicts are reported together with code "220403" before any spec row is
                // changed.
                if (!string.IsNullOrWhiteSpace(specsId))
                {
                    return new ToResultJson(0, "220403", specsId);
                }

                List<GoodsSpecsListDto> resultList = new List<GoodsSpecsListDto>();
                // Loads this goods' specs with no IsDelete filter, so soft-deleted specs are
                // included and can be restored when their id is posted again. Keys and values are
                // loaded for the whole company and handed to BuildSpecs.
                List<GoodsSpecs> specsList = _GoodsSpecsRepository.Get(x => x.CompID == _WorkContext.CompID && x.GoodsId == model.Id);
                List<GoodsSpecsKey> specsKeyList = _GoodsSpecsKeyRepository.Get(z => z.CompID == _WorkContext.CompID);
                List<GoodsSpecsValue> specsValueList = _GoodsSpecsValueRepository.Get(z => z.CompID == _WorkContext.CompID);

                List<string> specsids = specsList.Select(x => x.Id).ToList();
                List<GoodsSpecsDetail> specsDetailList = _GoodsSpecsDetailRepository.Get(x => x.CompID == _WorkContext.CompID && specsids.Contains(x.GoodsSpecsID));
                //处理规格款式删除处理 将删除的规格出来删除
                foreach (var item in specsList)
                {
                    //修改前规格数据如果不在规格列表中,就删除规格数据.
                    if (!inputDto.SpecsList.Any(x => x.Id == item.Id))
                    {
                        // A stored spec whose id is missing from the posted list is soft-deleted,
                        // not removed.
                        item.IsDelete = 1;
                        _GoodsSpecsRepository.Update(item);
                    }
                }

                // The number of distinct spec keys in the stored details sets which level must be
                // filled in. With 3, the first item needs SpecsKeyID3 and every item needs
                // SpecsValueID3; with 2 or 1, the same applies to level 2 or 1. Only the highest
                // level is checked. A goods with no stored details skips the check. These returns
                // come after the soft-delete updates above.
                var specsKeyIdList = specsDetailList.Select(x => x.SpecsKeyID).Distinct().ToList();

                if (specsKeyIdList.Count == 3)
                {
                    if (string.IsNullOrWhiteSpace(inputDto.SpecsList[0].SpecsKeyID3))
                    {
                        return new ToResultJson(0, "220403", "请设置第三个规格");
                    }

                    foreach (var item in inputDto.SpecsList)
                    {
                        if (string.IsNullOrWhiteSpace(item.SpecsValueID3))
                        {
                            return new ToResultJson(0, "220403", "请设置第三个规格值");

                        }
                    }
                }
                else if (specsKeyIdList.Count == 2)
                {
                    if (string.IsNullOrWhiteSpace(inputDto.SpecsList[0].SpecsKeyID2))
                    {
                        return new ToResultJson(0, "220403", "请设置第二个规格");
                    }

                    foreach (var item in inputDto.SpecsList)
                    {
                        if (string.IsNullOrWhiteSpace(item.SpecsValueID2))
                        {
                            return new ToResultJson(0, "220403", "请设置第二个规格值");

                        }
                    }
                }
                else if (specsKeyIdList.Count == 1)
                {
                    if (string.IsNullOrWhiteSpace(inputDto.SpecsList[0].SpecsKeyID1))
                    {
                        return new ToResultJson(0, "220403", "请设置第一个规格");
                    }

                    foreach (var item in inputDto.SpecsList)
                    {
                        if (string.IsNullOrWhiteSpace(item.SpecsValueID1))
                        {
                            return new ToResultJson(0, "220403", "请设置第一个规格值");

                        }
                    }
                }

                //删除之前规格详细记录
                _GoodsSpecsDetailRepository.Delete(x => x.CompID == _WorkContext.CompID && specsids.Contains(x.GoodsSpecsID));
                //删除之前所有规格子集记录
                _GoodsSpecsListRepository.Delete(x => x.CompID == _WorkContext.CompID && x.GoodsID == model.Id);

                //将所有规格子集(商品编码对应的规格编码)，给其它门店同步。
                List<GoodsSpecsList> specsListList = new List<GoodsSpecsList>();
                // Each posted SKU reuses the stored spec with the same id or becomes a new spec.
                // oldSpecials and oldPrice start as the posted prices and are replaced by the
                // stored prices for an existing spec, so the main record can keep them in the
                // isAddShopPrice branch.
                foreach (var item in inputDto.SpecsList)
                {
                    decimal oldSpecials = item.Specials;
                    decimal oldPrice = item.Price;

                    GoodsSpecs goodsSpecs = new GoodsSpecs();

                    if (!string.IsNullOrEmpty(item.Id))
                    {
                        //修改商品定价时,可能更特权店铺的售价管理的规格售价不一致 需要保持一致 避免门店售价和平台售价不一致.
                        goodsSpecs = specsList.FirstOrDefault(x => x.Id == item.Id);
                    }

                    //对应规格对象不存在,就创建新的规格对象.
                    if (goodsSpecs == null || string.IsNullOrEmpty(goodsSpecs.Id))
                    {
                        // A new spec gets a generated id, this goods' id, the current time and the
                        // company id; an existing one keeps these.
                        goodsSpecs.Id = IdWorker.Current.nextId();
                        goodsSpecs.GoodsId = model.Id;
                        goodsSpecs.CreateTime = DateTime.Now.ToLongValue();
                        goodsSpecs.CompID = _WorkContext.CompID;
                    }
                    else
                    {
                        oldSpecials = goodsSpecs.Specials;
                        oldPrice = goodsSpecs.Price;
                    }
                    // The editable fields take the posted values. IsDelete is reset to 0, which
                    // also restores a spec that had been soft-deleted.
                    goodsSpecs.SpecsNo = item.SpecsNo;
                    goodsSpecs.XPrice = item.XPrice;
                    goodsSpecs.Price = item.Price;
                    goodsSpecs.Specials = item.Specials;
                    goodsSpecs.IsEnable = item.IsEnable;
                    goodsSpecs.IsDelete = 0;

                    // arrDetail, resultList and specsListList are handed to BuildSpecs for each
                    // filled level. Afterwards arrDetail becomes this SKU's SpecsDetail JSON,
                    // specsListList is bulk-created, and resultList becomes the goods' SpecsList
                    // JSON.
                    List<GoodsSpecsDetailDto> arrDetail = new List<GoodsSpecsDetailDto>();
                    //当第一级规格数据属性和属性值不会空时.
                    if (!string.IsNullOrEmpty(item.SpecsKeyID1) && !string.IsNullOrEmpty(item.SpecsValueID1))
                    {
                        // The second argument is the level, 1 to 3, matching the key and value ids
                        // passed with it.
                        BuildSpecs(model.Id, 1, goodsSpecs.Id, item.SpecsKeyID1, item.SpecsValueID1, specsKeyList, specsValueList, arrDetail, resultList, specsListList);
                    }
                    //当第二级规格数据属性和属性值不会空时.
                    if (!string.IsNullOrEmpty(item.SpecsKeyID2) && !string.IsNullOrEmpty(item.SpecsValueID2))
                    {
                        BuildSpecs(model.Id, 2, goodsSpecs.Id, item.SpecsKeyID2, item.SpecsValueID2, specsKeyList, specsValueList, arrDetail, resultList, specsListList);
                    }
                    //当第三级规格数据属性和属性值不会空时.
                    if (!string.IsNullOrEmpty(item.SpecsKeyID3) && !string.IsNullOrEmpty(item.SpecsValueID3))
                    {
                        BuildSpecs(model.Id, 3, goodsSpecs.Id, item.SpecsKeyID3, item.SpecsValueID3, specsKeyList, specsValueList, arrDetail, resultList, specsListList);
                    }
                    // When no level was filled, SpecsDetail is not assigned, so an existing spec
                    // keeps its stored detail JSON.
                    if (arrDetail.Count > 0)
                    {
                        // Removes later entries whose Id repeats an earlier one and keeps the
                        // first. j runs downward, so RemoveAt never shifts an entry that has not
                        // been checked yet. For example Ids [k1, k2, k1] become [k1, k2].
                        for (int i = 0; i < arrDetail.Count; i++)
                        {
                            for (int j = arrDetail.Count - 1; j > i; j--)
                            {
                                //判断如果有相等的属性，就移除重复的属性
                                if (arrDetail[i].Id == arrDetail[j].Id)
                                {
                                    arrDetail.RemoveAt(j);
                                }
                            }
                        }

                        goodsSpecs.SpecsDetail = JsonConvert.SerializeObject(arrDetail);
                    }


                    //同步特权店铺生成的SKU给其它门店
                    if (isAddShopPrice)
                    {
                        //复制一个SKU的值 进行同步给其它门店
                        GoodsSpecs specs2 = goodsSpecs.DeepCopyByReflect();
                        // The copy keeps the posted Price and Specials for the per-shop sync. A
                        // new SKU is stored with the posted prices. An existing SKU gets its
                        // stored prices back before its update, so on the main record only
                        // non-price fields change.
                        insGoodsSpecsList.Add(specs2);
                        //先创建特权店铺的SKU
                        if (string.IsNullOrWhiteSpace(item.Id))
                        {
                            _GoodsSpecsRepository.Create(goodsSpecs);
                        }
                        else
                        {
                            goodsSpecs.Specials = oldSpecials;
                            goodsSpecs.Price = oldPrice;
                            _GoodsSpecsRepository.Update(goodsSpecs);
                        }
                    }
                    else
                    {
                        //在修改时,如果规格对象的ID不为空,就修改规格对象.
                        if (!string.IsNullOrWhiteSpace(item.Id))
                            _GoodsSpecsRepository.Update(goodsSpecs);
                        else
                            _GoodsSpecsRepository.Create(goodsSpecs);
                    }

                    // A positive StockNum creates an initial purchase order, its detail row, a
                    // stock row if the current shop has none, and a stock change log. TotalMoney
                    // is the cost price times the quantity, for example 12.5 × 4 = 50.
                    if (item.StockNum > 0)
                    {

                        InventoryOrder order = new InventoryOrder();
                        order.Id = IdWorker.Current.nextId();
                        order.BillType = Convert.ToInt32(BillTypeEnum.PurchaseOrder);
                        // The bill code is built from the order id and the purchase order type;
                        // the batch code below is built from this bill code.
                        order.BillCode = SingleNumGenerator.AutoGenerateBillCode(order.Id, BillTypeEnum.PurchaseOrder);
                        order.SupplierID = item.SupplierId;
                        order.TotalMoney = item.XPrice * item.StockNum;
                        order.Number = item.StockNum;
                        order.Remark = "初始库存进货";
                        order.ShopID = _WorkContext.ShopID;
                        order.CompID = _WorkContext.CompID;
                        // Create is called with the current user on the order, the detail, a new
                        // stock row and the log before each is handed to its repository.
                        order.Create(_WorkContext.User);
                        _InventoryOrderRepository.Create(order);

                        InventoryOrderDetail orderDetail = new InventoryOrderDetail();
                        orderDetail.Id = IdWorker.Current.nextId();
                        orderDetail.ManType = (int)ManTypeEnum.Warehousing;
                        orderDetail.BillCode = order.BillCode;
                        orderDetail.BatchCode = SingleNumGenerator.AutoBatchNo(order.BillCode);
                        orderDetail.CompID = _WorkContext.CompID;
                        orderDetail.GoodsCode = model.GoodsCode;
                        orderDetail.GoodsID = model.Id;
                        orderDetail.GoodsName = model.GoodsName;
                        orderDetail.GoodsPrice = item.XPrice;
                        orderDetail.Number = item.StockNum;
                        orderDetail.ShopID = _WorkContext.ShopID;
                        // The detail takes its creation time from the order instead of computing a
                        // new one.
                        orderDetail.CreateTime = order.CreateTime;
                        orderDetail.SpecsId = goodsSpecs.Id;
                        orderDetail.Create(_WorkContext.User);
                        _InventoryOrderDetailRepository.Create(orderDetail);

                        // PredicateBuilder.True starts from an always-true filter, and And narrows
                        // it. With a SpecsId the stock row is looked up per SKU in the current
                        // shop; without one, per goods only.
                        var stockWhere = PredicateBuilder.True<GoodsStock>();
                        if (!string.IsNullOrWhiteSpace(orderDetail.SpecsId))
                        {
                            stockWhere = stockWhere.And(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == orderDetail.GoodsID && x.SpecsId == orderDetail.SpecsId);
                        }
                        else
                        {

                            stockWhere = stockWhere.And(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == orderDetail.GoodsID);
                        }

                        var stock = _GoodsStockRepository.Find(stockWhere);
                        // oldStockQty is never changed from 0, so the log records OldQty 0 and
                        // NewQty equal to the purchased quantity, for example 0 and 4 for a
                        // StockNum of 4.
                        decimal oldStockQty = 0;
                        if (stock == null)
                        {
                            // A new stock row starts at the purchased quantity, with the average
                            // price set to the SKU's cost price XPrice.
                            stock = new GoodsStock
                            {
                                CompID = _WorkContext.CompID,
                                Id = IdWorker.Current.nextId(),
                                AveragePrice = item.XPrice,
                                GoodsCode = orderDetail.GoodsCode,
                                GoodsID = orderDetail.GoodsID,
                                GoodsName = orderDetail.GoodsName,
                                ShopID = _WorkContext.ShopID,
                                SpecsId = goodsSpecs.Id,
                                StockNum = orderDetail.Number
                            };
                            stock.Create(_WorkContext.User);
                            // When a stock row for this SKU and shop already exists, no stock row
                            // is created or changed here; only the order, detail and log are
                            // written.
                            _GoodsStockRepository.Create(stock);
                        }

                        //增加商品库存变更记录
                        GoodsStockChangeLog _log = new GoodsStockChangeLog()
                        {
                            Id = IdWorker.Current.nextId(),
                            ActionType = (int)ActionTypeEnum.Purchase,
                            BatchCode = string.IsNullOrEmpty(orderDetail.BatchCode) ? "" : orderDetail.BatchCode,
                            BillCode = order.BillCode,
                            OldQty = oldStockQty,
                            ChangeQty = orderDetail.Number,
                            NewQty = (decimal)(oldStockQty + orderDetail.Number),
                            ChangeShopID = _WorkContext.ShopID,
                            ShopID = _WorkContext.ShopID,
                            Remark = I18n.T("商品进货入库", "zh_CN"),
                            CompID = _WorkContext.CompID,
                            SpecsId = goodsSpecs.Id,
                            GoodsID = orderDetail.GoodsID,
                            GoodsName = orderDetail.GoodsName,
                            GoodsCode = orderDetail.GoodsCode,
                        };
                        _log.Create(_WorkContext.User);
                        // Each SKU with initial stock gets exactly one change log entry, of the
                        // purchase type, tied to the same bill and batch codes as its order
                        // detail.
                        _GoodsStockChangeLogRepository.Create(_log);
                    }
                }

                //批量插入规格子集
                _GoodsSpecsListRepository.Create(specsListList);

                //最终Json规格选择器数据.
                if (resultList.Count > 0)
                {
                    // The same keep-first removal of repeated Ids as for arrDetail. The result is
                    // serialized into the goods' SpecsList; when nothing was built, SpecsList
                    // keeps its existing value.
                    for (int i = 0; i < resultList.Count; i++)
                    {
                        for (int j = resultList.Count - 1; j > i; j--)
                        {
                            //判断如果有相等的属性，就移除重复的属性
                            if (resultList[i].Id == resultList[j].Id)
                            {
                                resultList.RemoveAt(j);
                            }
                        }
                    }

                    model.SpecsList = JsonConvert.SerializeObject(resultList);
                }

                #endregion
            }

            // Each posted secondary code is checked against the goods' own code, other combos,
            // other goods' codes, other goods' secondary codes and live specs of other goods. The
            // first clash returns "220403" naming that code. If every code passes, all of this
            // goods' codes are deleted and the posted list is recreated.
            if (inputDto.codeList != null && inputDto.codeList.Any())
            {
                List<SecondaryCodeDto> codelist = inputDto.codeList;
                var goodsList = GetAll();
                GoodsSecondaryCode insert = null;
                foreach (var code in codelist)
                {
                    if (code.SecondaryCode == model.GoodsCode)
                    {
                        return new ToResultJson(0, "220403", $"{code.SecondaryCode} 副码已存在");
                    }
                    if (combo.Any(x => x.CompID == _WorkContext.CompID && x.ComboCode == code.SecondaryCode && x.Id != model.Id))
                    {
                        return new ToResultJson(0, "220403", $"{code.SecondaryCode} 副码已存在");
                    }

                    if (goodsList.Any(x => x.CompID == _WorkContext.CompID && x.GoodsCode == code.SecondaryCode && x.Id != model.Id))
                    {
                        return new ToResultJson(0, "220403", $"{code.SecondaryCode} 副码已存在");
                    }

                    if (secondaryCode.Any(x => x.SecondaryCode == code.SecondaryCode && x.CompID == _WorkContext.CompID && x.GoodsId != model.Id))
                    {
                        return new ToResultJson(0, "220403", $"{code.SecondaryCode} 副码已存在");
                    }
                    if (specs.Any(x => x.CompID == this._WorkContext.CompID && x.SpecsNo == code.SecondaryCode && x.GoodsId != model.Id && x.IsDelete == 0))
                    {
                        return new ToResultJson(0, "220403", $"{code.SecondaryCode} 副码已存在");
                    }
                }
                // The delete runs only after every posted code has passed its checks.
                _GoodsSecondaryCodeRepository.Delete(x => x.CompID == _WorkContext.CompID && x.GoodsId == model.Id);

                foreach (var dto in codelist)
                {
                    insert = new GoodsSecondaryCode();
                    insert.Id = IdWorker.Current.nextId();
                    insert.CompID = this._WorkContext.CompID;
                    insert.SecondaryCode = dto.SecondaryCode;
                    insert.GoodsId = model.Id;
                    _GoodsSecondaryCodeRepository.Create(insert);
                }
            }
            else
            {
                // A null or empty code list removes every secondary code of this goods.
                _GoodsSecondaryCodeRepository.Delete(x => x.CompID == _WorkContext.CompID && x.GoodsId == model.Id);
            }


            //商品口味
            if (model.IsEnableGoodsFlavor == (int)IsEnableSpecsEnum.Yes)
            {
                // When flavors are enabled the request must carry at least one flavor, otherwise
                // it returns "220804" before any flavor row is touched.
                if (inputDto.GoodsFlavorList == null || !inputDto.GoodsFlavorList.Any())
                {
                    return new ToResultJson(0, "220804");
                }
            }

            //获取修改门店前口味数据.
            GoodsFlavorService goodsFlavorservice = new GoodsFlavorService(_WorkContext);
            // The flavors as stored before this update, kept only for the log.
            var olds = goodsFlavorservice.GetGoodsFlavorListByGoodsID(model.Id);

            //当前商品原有的口味编号及口味值.
            var ownFlavorIds = _GoodsFlavorRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == model.Id && p.IsTemplate == (int)IsTemplateEnum.No).Select(p => p.Id).ToList();
            // Ids of this goods' own flavors (not templates) and their values, read before the
            // delete below, so that posted ids can be checked against them and reused.
            var ownFlavorValues = _GoodsFlavorValueRepository.Get(p => p.CompID == _WorkContext.CompID && ownFlavorIds.Contains(p.FlavorID));


            //删除老的商品口味
            _GoodsFlavorRepository.Delete(p => p.CompID == _WorkContext.CompID && p.GoodsID == model.Id && p.IsTemplate == (int)IsTemplateEnum.No);
            // Only non-template flavors are deleted above, so template flavor rows of this goods
            // stay untouched. An empty or null list leaves the goods with no own flavors.
            if (inputDto.GoodsFlavorList != null && inputDto.GoodsFlavorList.Any())
            {
                //检查商品是否有重复的口味.
                if (inputDto.GoodsFlavorList.GroupBy(p => p.FlavorName.Trim()).Where(p => p.Count() > 1).Any())
                {
                    // Names are compared after trimming, so "Spicy" and " Spicy " clash and return
                    // "220803" before any flavor is created.
                    return new ToResultJson(0, "220803");
                }

                //逐个创建商品口味
                foreach (var flavor in inputDto.GoodsFlavorList)
                {
                    //创建商品口味对象
                    Entities.GoodsFlavor goodsFlavor = new Entities.GoodsFlavor();

                    // A posted FlavorID is reused only when it is non-blank, not "0" and one of
                    // this goods' own flavors; any other id gets a newly generated one. The
                    // short-circuit keeps long.Parse from running on blank text or "0", though
                    // non-numeric text still throws.
                    if (!string.IsNullOrWhiteSpace(flavor.FlavorID) && flavor.FlavorID != "0" && ownFlavorIds.Contains(long.Parse(flavor.FlavorID)))
                    {
                        goodsFlavor.Id = long.Parse(flavor.FlavorID);
                    }
                    else
                    {
                        goodsFlavor.Id = IdWorker.Current.nextId().ToLong();
                    }

                    goodsFlavor.GoodsID = model.Id;
                    goodsFlavor.FlavorName = flavor.FlavorName;
                    goodsFlavor.SelectType = flavor.SelectType;
                    goodsFlavor.IsMustBeSelected = flavor.IsMustBeSelected;
                    goodsFlavor.MinSelectedItems = flavor.MinSelectedItems;
                    goodsFlavor.MaxSelectedItems = flavor.MaxSelectedItems;
                    goodsFlavor.IsTemplate = (int)IsTemplateEnum.No;
                    goodsFlavor.IsDelete = (int)IsDeleteEnum.No;
                    // The creator and creation time are copied from the goods, not taken from the
                    // current user and time.
                    goodsFlavor.CreateUid = model.CreateUid;
                    goodsFlavor.CreateTime = model.CreateTime;
                    goodsFlavor.ShopID = model.ShopID;
                    goodsFlavor.CompID = model.CompID;

                    // The flavor row is created before its item names are checked, so a duplicate
                    // item name returns "220801" after this call.
                    _GoodsFlavorRepository.Create(goodsFlavor);

                    //购物口味值集合
                    if (flavor.ItemList.GroupBy(p => p.ItemName.Trim()).Where(p => p.Count() > 1).Any())
                    {
                        return new ToResultJson(0, "220801");
                    }

                    if (!string.IsNullOrWhiteSpace(flavor.FlavorID))
                    {
                        // When the posted id is one of this goods' own flavors, its stored values
                        // are deleted so the posted items can replace them.
                        long flavoid = long.Parse(flavor.FlavorID);
                        if (ownFlavorIds.Contains(flavoid))
                        {
                            _GoodsFlavorValueRepository.Delete(p => p.CompID == this._WorkContext.CompID && p.FlavorID == flavoid);
                        }
                    }
                    List<GoodsFlavorValue> valueList = new List<GoodsFlavorValue>();
                    foreach (var value in flavor.ItemList)
                    {
                        GoodsFlavorValue goodsFlavorValue = new GoodsFlavorValue();
                        // A value id is reused only if the pre-delete snapshot has it under the
                        // same flavor id; values moved from another flavor get new ids.
                        if (!string.IsNullOrWhiteSpace(value.FlavorValueID) && value.FlavorValueID != "0" && ownFlavorValues.Any(p => p.Id == long.Parse(value.FlavorValueID) && p.FlavorID == goodsFlavor.Id))
                        {
                            goodsFlavorValue.Id = long.Parse(value.FlavorValueID);
                        }
                        else
                        {
                            goodsFlavorValue.Id = IdWorker.Current.nextId().ToLong();
                        }

                        goodsFlavorValue.FlavorID = goodsFlavor.Id;
                        goodsFlavorValue.ItemName = value.ItemName;
                        goodsFlavorValue.ItemPrice = value.ItemPrice;
                        goodsFlavorValue.IsSelected = value.IsSelected;
                        goodsFlavorValue.ShopID = goodsFlavor.ShopID;
                        goodsFlavorValue.CompID = goodsFlavor.CompID;

                        valueList.Add(goodsFlavorValue);
                    }

                    //批量插入商品口味的口味值.
                    _GoodsFlavorValueRepository.Create(valueList);
                }
            }

            // For time products outside the per-shop pricing path, the rule of the goods' own shop
            // is updated. A blank EditionType counts as "0". With "0" the start time is entered in
            // hours and converted to minutes, for example 2 becomes 120; otherwise it is stored as
            // posted.
            if (inputDto.GoodsType == (int)GoodsTypeEnum.TimeProduct && !isAddShopPrice)
            {
                //更新时间计费规则
                var rule = _GoodsTimeRuleRepository.Find(p => p.CompID == this._WorkContext.CompID && p.GoodsID == model.Id && p.ShopID == model.ShopID);
                if (string.IsNullOrWhiteSpace(inputDto.EditionType))
                {
                    inputDto.EditionType = "0";
                }
                //如果是计时版 需要将小时转为分钟
                if (inputDto.EditionType == "0")
                {
                    rule.StartMinutes = inputDto.BillingRules.StartMinutes * 60;
                }
                else
                {
                    rule.StartMinutes = inputDto.BillingRules.StartMinutes;
                }
                rule.StartPrice = inputDto.BillingRules.StartPrice;
                rule.StartMinMinutes = inputDto.BillingRules.StartMinMinutes;
                rule.ExceedMinutes = inputDto.BillingRules.ExceedMinutes;
                rule.ExceedPrice = inputDto.BillingRules.ExceedPrice;
                rule.ExceedMinMinutes = inputDto.BillingRules.ExceedMinMinutes;
                rule.Price = inputDto.BillingRules.Price;

                // SpecialTimeSlot is an empty string when no slots are posted, otherwise the slots
                // as JSON.
                rule.SpecialTimeSlot = "";
                if (inputDto.BillingRules.SpecialTimeSlot != null && inputDto.BillingRules.SpecialTimeSlot.Any())
                {
                    rule.SpecialTimeSlot = JsonConvert.SerializeObject(inputDto.BillingRules.SpecialTimeSlot);
                }
                _GoodsTimeRuleRepository.Update(rule);

                //同时设置商品定价为时间计费的平时定价 因为有些地方只循环商品
                model.Price = rule.Price;
            }
            #region 特权店铺绑定了店铺时并且按单店铺设置售价
            // A price range bound of 0 disables that side. For example with a low of 10 and a max
            // of 50, a price of 8 or a special price of 60 fails, and a special price of 0 is not
            // checked. For spec goods only the copies in insGoodsSpecsList are checked, and that
            // list is filled only when isAddShopPrice is true. A failure returns "009904" with the
            // range.
            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && inputDto.SellingPriceType == 1)
            {
                bool issq = false;
                //查询售价不在区间范围内的数据.
                if (inputDto.SpecsType == 1)
                {
                    //同步给其它门店的SKU
                    if (insGoodsSpecsList != null && insGoodsSpecsList.Any())
                    {
                        foreach (var sku in insGoodsSpecsList)
                        {
                            //价格不在区间内
                            if ((sku.Price < inputDto.LowSellingPrice && inputDto.LowSellingPrice > 0) || (sku.Price > inputDto.MaxSellingPrice && inputDto.MaxSellingPrice > 0))
                            {
                                issq = true;
                            }
                            //促销价不为空的时候
                            if (sku.Specials > 0)
                            {
                                //价格不在区间内
                                if ((sku.Specials < inputDto.LowSellingPrice && inputDto.LowSellingPrice > 0) || (sku.Specials > inputDto.MaxSellingPrice && inputDto.MaxSellingPrice > 0))
                                {
                                    issq = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    //时间商品的时间规则
                    if (inputDto.GoodsType == (int)GoodsTypeEnum.TimeProduct)
                    {
                        //价格不在区间内
                        if ((inputDto.BillingRules.Price < inputDto.LowSellingPrice && inputDto.LowSellingPrice > 0) || (inputDto.BillingRules.Price > inputDto.MaxSellingPrice && inputDto.MaxSellingPrice > 0))
                        {
                            issq = true;
                        }
                    }
                    else
                    {
                        //价格不在区间内
                        if ((inputDto.Price < inputDto.LowSellingPrice && inputDto.LowSellingPrice > 0) || (inputDto.Price > inputDto.MaxSellingPrice && inputDto.MaxSellingPrice > 0))
                        {
                            issq = true;
                        }

                        if (inputDto.Specials > 0)
                        {
                            //价格不在区间内
                            if ((inputDto.Specials < inputDto.LowSellingPrice && inputDto.LowSellingPrice > 0) || (inputDto.Specials > inputDto.MaxSellingPrice && inputDto.MaxSellingPrice > 0))
                            {
                                issq = true;
                            }
                        }
                    }
                }
                if (issq)
                {
                    return new ToResultJson(0, "009904", $"售价设置不在区间范围内[{inputDto.LowSellingPrice}-{inputDto.MaxSellingPrice}]");
                }
            }
            #endregion

            // rad gives every per-shop setting and rule written below the same timestamp. mp, when
            // found, supplies the online shelf status for new setting rows; otherwise they start
            // off-shelf online.
            if (isAddShopPrice)
            {
                var mp = _MPMallShelvesGoodsRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == model.Id);
                var rad = DateTime.Now;
                //添加同步到其它门店.
                if (model.SpecsType == 1)
                {
                    //规格商品
                    if (insGoodsSpecsList != null && insGoodsSpecsList.Any())
                    {
                        //查询其它门店的售价管理从表.
                        var tmpLists = _GoodsShopSettingRepository.Get(p => p.CompID == this._WorkContext.CompID && p.GoodsID == model.Id);
                        // For each shop that already has settings for this goods, every synced SKU
                        // without a row in that shop gets one with the posted prices. In the
                        // current shop, existing SKU rows are also updated. Shops with no setting
                        // rows for this goods get none. Example: shops S1 and S2 hold rows for SKU
                        // a; adding SKU b creates b rows in both.
                        if (tmpLists != null && tmpLists.Any())
                        {
                            foreach (var shopId in tmpLists.Select(p => p.ShopID).Distinct().ToList())
                            {
                                var shopSettings = tmpLists.Where(p => p.ShopID == shopId).ToList();
                                foreach (var isku in insGoodsSpecsList)
                                {
                                    if (!shopSettings.Any(p => p.SpecsID == isku.Id))
                                    {
                                        GoodsShopSetting tmp1 = new GoodsShopSetting
                                        {
                                            Id = IdWorker.Current.nextId().ToLong(),
                                            GoodsID = model.Id,
                                            SpecsID = isku.Id,
                                            Price = isku.Price,
                                            Specials = isku.Specials,
                                            IsEnableSpecs = isku.IsEnable,
                                            IsOfflineShelf = model.IsShelf,
                                            IsOnLineShelf = 0,
                                            GoodsShopID = model.ShopID,
                                            CreateUid = _WorkContext.UID,
                                            CreateTime = rad.ToLongValue(),
                                            ShopID = shopId,
                                            CompID = _WorkContext.CompID
                                        };
                                        if (mp != null)
                                        {
                                            tmp1.IsOnLineShelf = mp.ShelvesStatus;
                                        }
                                        _GoodsShopSettingRepository.Create(tmp1);
                                    }
                                    if (shopId == _WorkContext.ShopID)
                                    {
                                        var skuSetting = shopSettings.FirstOrDefault(p => p.SpecsID == isku.Id);
                                        if (skuSetting != null)
                                        {
                                            skuSetting.Price = isku.Price;
                                            skuSetting.Specials = isku.Specials;
                                            skuSetting.IsEnableSpecs = isku.IsEnable;
                                            skuSetting.ModifyTime = rad.ToLongValue();
                                            skuSetting.ModifyUid = _WorkContext.UID;
                                            _GoodsShopSettingRepository.Update(skuSetting);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                else
                {
                    // Time products without specs store the rule per current shop, creating it if
                    // missing. Here StartMinutes is always multiplied by 60, whatever the
                    // EditionType.
                    if (model.GoodsType == (int)GoodsTypeEnum.TimeProduct)
                    {
                        //更新时间计费规则
                        var rule = _GoodsTimeRuleRepository.Find(p => p.CompID == this._WorkContext.CompID && p.GoodsID == model.Id && p.ShopID == _WorkContext.ShopID);
                        if (rule == null || rule.Id == 0)
                        {
                            rule = new GoodsTimeRule();
                            rule.Id = IdWorker.Current.nextId().ToLong();
                            rule.GoodsID = model.Id;
                            rule.StartMinutes = inputDto.BillingRules.StartMinutes * 60;
                            rule.StartPrice = inputDto.BillingRules.StartPrice;
                            rule.StartMinMinutes = inputDto.BillingRules.StartMinMinutes;
                            rule.ExceedMinutes = inputDto.BillingRules.ExceedMinutes;
                            rule.ExceedPrice = inputDto.BillingRules.ExceedPrice;
                            rule.ExceedMinMinutes = inputDto.BillingRules.ExceedMinMinutes;
                            rule.Price = inputDto.BillingRules.Price;

                            rule.SpecialTimeSlot = "";
                            if (inputDto.BillingRules.SpecialTimeSlot != null && inputDto.BillingRules.SpecialTimeSlot.Any())
                            {
                                rule.SpecialTimeSlot = JsonConvert.SerializeObject(inputDto.BillingRules.SpecialTimeSlot);
                            }
                            rule.CreateUid = _WorkContext.UID;
                            rule.CreateTime = rad.ToLongValue();
                            rule.ShopID = _WorkContext.ShopID;
                            rule.CompID = _WorkContext.CompID;
                            _GoodsTimeRuleRepository.Create(rule);
                        }
                        else
                        {
                            rule.StartMinutes = inputDto.BillingRules.StartMinutes * 60;
                            rule.StartPrice = inputDto.BillingRules.StartPrice;
                            rule.StartMinMinutes = inputDto.BillingRules.StartMinMinutes;
                            rule.ExceedMinutes = inputDto.BillingRules.ExceedMinutes;
                            rule.ExceedPrice = inputDto.BillingRules.ExceedPrice;
                            rule.ExceedMinMinutes = inputDto.BillingRules.ExceedMinMinutes;
                            rule.Price = inputDto.BillingRules.Price;

                            rule.SpecialTimeSlot = "";
                            if (inputDto.BillingRules.SpecialTimeSlot != null && inputDto.BillingRules.SpecialTimeSlot.Any())
                            {
                                rule.SpecialTimeSlot = JsonConvert.SerializeObject(inputDto.BillingRules.SpecialTimeSlot);
                            }
                            _GoodsTimeRuleRepository.Update(rule);
                        }


                        // The current shop's setting takes the rule price. A new row starts with a
                        // special price of 0.
                        var shopSetting = _GoodsShopSettingRepository.Find(p => p.CompID == this._WorkContext.CompID && p.GoodsID == model.Id && p.ShopID == _WorkContext.ShopID);
                        if (shopSetting == null || shopSetting.Id == 0)
                        {
                            shopSetting = new GoodsShopSetting
                            {
                                Id = IdWorker.Current.nextId().ToLong(),
                                GoodsID = model.Id,
                                Price = rule.Price,
                                Specials = 0,
                                IsOfflineShelf = model.IsShelf,
                                IsOnLineShelf = 0,
                                GoodsShopID = model.ShopID,
                                CreateUid = _WorkContext.UID,
                                CreateTime = rad.ToLongValue(),
                                ShopID = _WorkContext.ShopID,
                                CompID = _WorkContext.CompID
                            };
                            if (mp != null)
                            {
                                shopSetting.IsOnLineShelf = mp.ShelvesStatus;
                            }
                            _GoodsShopSettingRepository.Create(shopSetting);
                        }
                        else
                        {
                            shopSetting.Price = rule.Price;
                            shopSetting.ModifyTime = rad.ToLongValue();
                            shopSetting.ModifyUid = _WorkContext.UID;
                            _GoodsShopSettingRepository.Update(shopSetting);
                        }
                    }
                    else
                    {
                        // Non-time goods without specs write the posted price and special price
                        // into the current shop's setting row, creating it when missing.
                        var shopSetting = _GoodsShopSettingRepository.Find(p => p.CompID == this._WorkContext.CompID && p.GoodsID == model.Id && p.ShopID == _WorkContext.ShopID);
                        if (shopSetting == null || shopSetting.Id == 0)
                        {
                            shopSetting = new GoodsShopSetting
                            {
                                Id = IdWorker.Current.nextId().ToLong(),
                                GoodsID = model.Id,
                                Price = model.Price,
                                Specials = model.Specials,
                                IsOfflineShelf = model.IsShelf,
                                IsOnLineShelf = 0,
                                GoodsShopID = model.ShopID,
                                CreateUid = _WorkContext.UID,
                                CreateTime = rad.ToLongValue(),
                                ShopID = _WorkContext.ShopID,
                                CompID = _WorkContext.CompID
                            };
                            if (mp != null)
                            {
                                shopSetting.IsOnLineShelf = mp.ShelvesStatus;
                            }
                            _GoodsShopSettingRepository.Create(shopSetting);
                        }
                        else
                        {
                            shopSetting.Price = model.Price;
                            shopSetting.Specials = model.Specials;
                            shopSetting.ModifyTime = rad.ToLongValue();
                            shopSetting.ModifyUid = _WorkContext.UID;
                            _GoodsShopSettingRepository.Update(shopSetting);

                        }

                        // The goods keeps its stored price and special price, so only the shop
                        // setting changes. For example, stored 20 and posted 25 leave the goods at
                        // 20 and the shop setting at 25.
                        model.Price = olmodel.Price;
                        model.Specials = olmodel.Specials;
                    }

                }
            }

            //总店才修改商品上传
            if (_WorkContext.ShopID == _WorkContext.MShopID && _WorkContext.Source != LoginSource.PC)
            {
                // Only a non-PC caller in the main shop sets the price type. The range is stored
                // only for ByStoreSetting and reset to 0 for any other type.
                model.SellingPriceType = inputDto.SellingPriceType;
                model.LowSellingPrice = 0;
                model.MaxSellingPrice = 0;
                if (model.SellingPriceType == (int)SellingPriceTypeEnum.ByStoreSetting)
                {
                    model.LowSellingPrice = inputDto.LowSellingPrice;
                    model.MaxSellingPrice = inputDto.MaxSellingPrice;
                }
            }

            // The goods is saved last, after all the related rows, and Commit is then called once
            // for everything queued in this method.
            _GoodsInfoRepository.Update(model);
            byte commitStatus = (byte)(_UnitOfWork.Commit() ? 1 : 0);
            // The old side of the log holds the snapshot, the custom values JSON, the pre-update
            // flavors and the posted billing rules; the new side holds the saved model and the
            // posted fields and flavors.
            var oldLogData = new { olmodel, old1, olds, inputDto.BillingRules };
            var newLogData = new { model, inputDto.CustomFields, inputDto.GoodsFlavorList };

            // The log is written whether or not the commit succeeded, with commitStatus recording
            // the result.
            CreateLog(oldLogData, newLogData, ActionsType.Update, I18n.T("商品管理"), $"商品修改:{model.GoodsName} : (编码) {model.GoodsCode}", commitStatus);

            if (commitStatus > 0)
            {
                // After a successful commit with a name change, combo detail rows of this goods
                // take the new name. They are committed separately, and the combo cache list is
                // cleared.
                if (!string.IsNullOrEmpty(oldName))
                {
                    //套餐明细（表）修改对应商品名称
                    var details = _ComboDetailRepository.Get(x => x.CompID == _WorkContext.CompID && x.GoodsID == model.Id);
                    if (details != null && details.Count() > 0)
                    {
                        foreach (var detail in details)
                        {
                            detail.GoodsName = model.GoodsName;
                            _ComboDetailRepository.Update(detail);
                        }
                        _UnitOfWork.Commit();
                        new ComboGoodsService(_WorkContext).RemoveCacheList();
                    }
                }

                // The secondary code cache is cleared only when the request carried codes.
                if (inputDto.codeList != null && inputDto.codeList.Any())
                {
                    new GoodsSecondaryCodeService(_WorkContext).RemoveCacheList();
                }
            }

            // A failed commit returns "009902"; success returns status 1 with "000000".
            if (commitStatus <= 0)
            {
                return new ToResultJson(0, "009902");
            }
            else
            {
                return new ToResultJson(1, "000000");
            }
        }

        #endregion

    }
}
