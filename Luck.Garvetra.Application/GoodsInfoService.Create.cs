/*
 * Creates a new goods record for the current company and shop, after checking that its code is not
 * already used as a goods code, combo code, spec number or secondary code. Create stages every
 * related row through the repositories: mall image and shelf rows, custom field values, purchase
 * orders with stock updates and change logs, spec rows, secondary codes, flavors and timed-billing
 * rules. The validation returns happen before the unit-of-work commit near the end, so any return
 * with code 0 skips that commit. After the commit, the method writes an operation log and clears
 * the secondary-code cache when codes were supplied. It then returns "000000" on success, or a
 * numeric error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

using Luck.Common.Extensions;
using Luck.Common.Utility;

using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

using Omu.ValueInjecter;


namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 商品管理
    /// </summary>
    public partial class GoodsInfoService : ServiceBase
    {

        #region 添加商品 - Create(GoodsInfoInputDto 输入数据对象)

        /// <summary>
        ///添加商品
        /// </summary>
        /// <param name="inputDto">商品数据</param>
        /// <returns></returns>
        public ToResultJson Create(GoodsInfoInputDto inputDto)
        {
            // Code uniqueness is checked within the current company against undeleted goods, then
            // combos, then spec numbers, then secondary codes. The first conflict found is
            // returned with code "220204".
            var oldGoods = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsCode == inputDto.GoodsCode && p.IsDelete == 0);
            if (oldGoods != null)
            {
                var gsCodeStr = "";
                // Picks the Chinese label for the conflict message from the existing row's IsGift
                // value. A value of 1 gives 礼品, 2 gives 赠品, and any other value gives 商品.
                switch (oldGoods.IsGift)
                {
                    case 1:
                        gsCodeStr = "礼品";
                        break;
                    case 2:
                        gsCodeStr = "赠品";
                        break;
                    default:
                        gsCodeStr = "商品";
                        break;
                }
                return new ToResultJson(0, "220204", string.Format("该编号已经被【{0}】【{1}】的编号占用", gsCodeStr, oldGoods.GoodsName));
            }
            var comboInfo = _ComboGoodsRepository.GetAll(true).FirstOrDefault(x => x.ComboCode == inputDto.GoodsCode && x.CompID == _WorkContext.CompID && x.IsDelete == 0);
            if (comboInfo != null)
            {
                return new ToResultJson(0, "220204", string.Format("该编号已经被【套餐】【{0}】的编号占用", comboInfo.ComboName));
            }
            //验证商品编号与货号是否存在商品货号
            var specs = _GoodsSpecsRepository.GetAll(true);
            var specInfo = specs.FirstOrDefault(x => x.CompID == _WorkContext.CompID && x.SpecsNo == inputDto.GoodsCode && x.IsDelete == 0);
            if (specInfo != null)
            {
                // A spec number only counts as a conflict when the goods it belongs to still
                // exists and is not deleted. A spec whose parent goods is gone lets the code
                // through.
                var goodsRes = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == specInfo.GoodsId && p.IsDelete == 0);
                if (goodsRes != null)
                {
                    return new ToResultJson(0, "220204", "商品编号和货号重复");
                }
            }
            var codes = _GoodsSecondaryCodeRepository.GetAll(true);
            // Unlike the goods, combo and spec checks above, this secondary-code test filters only
            // by company and code.
            if (codes.Any(x => x.CompID == _WorkContext.CompID && x.SecondaryCode == inputDto.GoodsCode))
            {
                return new ToResultJson(0, "220204", "商品编号和副码重复");
            }
            var combos = _ComboGoodsRepository.GetAll(true);
            // InjectFrom copies the input's same-named properties onto the entity first. The
            // explicit assignments that follow then override or fill specific fields.
            var model = new GoodsInfo();
            model.InjectFrom(inputDto);
            // Ids come from IdWorker. The same model.Id is reused below as the foreign key for
            // images, custom fields, specs, stock, codes and flavors, so it must be set before any
            // of them.
            model.Id = IdWorker.Current.nextId();
            model.GoodsCode = inputDto.GoodsCode;
            // Strips the characters [ ] @ % & ' " and backslash from the name, so "Tea[Big]"
            // becomes "TeaBig". Regex.Replace throws ArgumentNullException if GoodsName is null.
            model.GoodsName = Regex.Replace(inputDto.GoodsName, @"[\[\]\@\%\&\'\""\\]", "");
            // Same stripping for NameCode, with forward slash also removed. For example, "a/b"
            // becomes "ab".
            model.NameCode = Regex.Replace(inputDto.NameCode, @"[\[\]\@\%\&\'\""\/\\\/]", "");
            model.GoodsClass = inputDto.GoodsClass;
            model.GoodsType = inputDto.GoodsType;
            model.Price = inputDto.Price;
            model.XPrice = inputDto.XPrice;
            // Images defaults to an empty string and is replaced only when the input carries image
            // paths.
            model.Images = "";
            _MPMallShelvesGoodsInfoRepository.Delete(x => x.CompID == _WorkContext.CompID && x.GoodsID == model.Id);
            if (!string.IsNullOrWhiteSpace(inputDto.Images))
            {
                // Images is a comma-separated list. The first entry becomes the goods' main image,
                // and the first five fill GoodImage1 to GoodImage5; any further entries are
                // ignored. For example, "a.jpg,b.jpg" sets GoodImage1 = a.jpg and GoodImage2 =
                // b.jpg and leaves the other three unset.
                var img = inputDto.Images.Split(',');
                if (img.Length > 0)
                {
                    model.Images = img[0];

                    var mpMallGoods = new MPMallShelvesGoodsInfo();
                    mpMallGoods.Id = IdWorker.Current.nextId();
                    mpMallGoods.GoodsID = model.Id;
                    if (img.Length >= 1)
                    {
                        mpMallGoods.GoodImage1 = img[0];
                    }
                    if (img.Length >= 2)
                    {
                        mpMallGoods.GoodImage2 = img[1];
                    }
                    if (img.Length >= 3)
                    {
                        mpMallGoods.GoodImage3 = img[2];
                    }
                    if (img.Length >= 4)
                    {
                        mpMallGoods.GoodImage4 = img[3];
                    }
                    if (img.Length >= 5)
                    {
                        mpMallGoods.GoodImage5 = img[4];
                    }
                    mpMallGoods.CreateTime = DateTime.Now.ToLongValue();
                    mpMallGoods.CreateUid = _WorkContext.UID;
                    mpMallGoods.CompID = _WorkContext.CompID;
                    _MPMallShelvesGoodsInfoRepository.Create(mpMallGoods);

                }
            }
            model.IsPoint = inputDto.IsPoint;
            model.PointType = inputDto.PointType;
            model.MinDiscount = inputDto.MinDiscount;
            model.IsDiscount = inputDto.IsDiscount;
            model.Remark = inputDto.Remark;
            model.IsGift = inputDto.IsGift;
            model.ExchangePoint = inputDto.ExchangePoint;
            model.MeasureUnit = inputDto.MeasureUnit;
            model.Specials = inputDto.Specials;
            // New goods are always created with IsShelf = 1 and tied to the caller's shop,
            // whatever the input says.
            model.IsShelf = 1;
            model.ShopID = _WorkContext.ShopID;
            model.Sort = inputDto.Sort;
            model.IsEnableGoodsFlavor = inputDto.IsEnableGoodsFlavor;
            // Create and SetTenantId stamp creator and tenant data from the current user. Flavor
            // and time-rule rows later copy CreateUid, CreateTime, ShopID and CompID from the
            // model, so these must run first.
            model.Create(_WorkContext.User);
            model.SetTenantId(_WorkContext.User);

            // CustomFields must not be null, because foreach over a null collection throws
            // NullReferenceException. Each value gets its own id and is linked to the goods
            // through ModelID.
            foreach (var customFieldValueInput in inputDto.CustomFields)
            {
                var customField = new CustomFieldValue();
                customField.InjectFrom(customFieldValueInput);
                customField.Id = IdWorker.Current.nextId();
                customField.ModelID = model.Id;
                customField.CompID = _WorkContext.CompID;
                customField.SetTenantId(_WorkContext.User);
                _CustomFieldValueRepository.Create(customField);
            }

            // SpecsType 0 takes the single-spec path, where stock is tracked against the goods as
            // a whole. Any other value uses SpecsList instead, and only when that list is
            // non-empty.
            if (inputDto.SpecsType == 0)
            {
                // Opening stock is only recorded when StockNum is positive. Zero or a negative
                // number creates no purchase order, stock row or log.
                if (inputDto.StockNum > 0) //添加库存 进货单操作
                {
                    var supplierService = new SupplierInfoService(_WorkContext);
                    // The supplier only has to exist when opening stock is entered. Otherwise
                    // "230101" is returned before the goods row is staged.
                    var isExistSupplier = supplierService.ExistSupplier(inputDto.SupplierId);
                    if (!isExistSupplier)
                    {
                        return new ToResultJson(0, "230101");
                    }

                    // A purchase order with BillType 0 is built whose bill code comes from its own
                    // id and the 进货单 bill type. TotalMoney uses XPrice rather than Price, for
                    // example 12.5 × 4 units = 50.
                    var order = new InventoryOrder();
                    order.Id = IdWorker.Current.nextId();
                    order.BillType = 0;
                    order.BillCode = SingleNumGenerator.AutoGenerateBillCode(order.Id, BillTypeEnum.进货单);
                    order.SupplierID = inputDto.SupplierId;
                    order.TotalMoney = model.XPrice * inputDto.StockNum;
                    order.Number = inputDto.StockNum;
                    order.ShopID = _WorkContext.ShopID;
                    order.CompID = _WorkContext.CompID;
                    order.Create(_WorkContext.User);
                    _InventoryOrderRepository.Create(order);

                    var detail = new InventoryOrderDetail();
                    detail.Id = IdWorker.Current.nextId();
                    detail.ManType = 0;
                    detail.BillCode = order.BillCode;
                    // The batch code is derived from the order's bill code. The stock change log
                    // below copies both codes so it can be traced back to this order.
                    detail.BatchCode = SingleNumGenerator.AutoBatchNo(order.BillCode);
                    detail.CompID = _WorkContext.CompID;
                    detail.GoodsCode = model.GoodsCode;
                    detail.GoodsID = model.Id;
                    detail.GoodsName = model.GoodsName;
                    detail.GoodsPrice = model.XPrice;
                    detail.Number = inputDto.StockNum;
                    detail.ShopID = _WorkContext.ShopID;
                    detail.CreateTime = order.CreateTime;
                    detail.Create(_WorkContext.User);
                    _InventoryOrderDetailRepository.Create(detail);

                    // The stock row is looked up per company, shop and goods, and narrowed by
                    // SpecsId only when the detail carries one.
                    Expression<Func<GoodsStock, bool>> goodsFilter;
                    if (!string.IsNullOrWhiteSpace(detail.SpecsId))
                    {
                        goodsFilter = (x) => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == detail.GoodsID && x.SpecsId == detail.SpecsId;
                    }
                    else
                    {
                        goodsFilter = (x) => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == detail.GoodsID;
                    }
                    var goodsStock = _GoodsStockRepository.Find(goodsFilter);
                    // totalStock stays 0 when no stock row exists, so the change log then records
                    // OldQty 0 and NewQty equal to the received quantity.
                    var totalStock = 0m;  //总库存
                    if (goodsStock == null)
                    {
                        goodsStock = new GoodsStock()
                        {
                            CompID = _WorkContext.CompID
                        };
                        goodsStock.Id = IdWorker.Current.nextId();
                        // A new stock row starts with the purchase price as its average cost and
                        // the received quantity as its stock.
                        goodsStock.AveragePrice = detail.GoodsPrice;
                        goodsStock.GoodsCode = detail.GoodsCode;
                        goodsStock.GoodsID = detail.GoodsID;
                        goodsStock.GoodsName = detail.GoodsName;
                        goodsStock.ShopID = _WorkContext.ShopID;
                        goodsStock.StockNum = detail.Number;
                        goodsStock.Create(_WorkContext.User);
                        _GoodsStockRepository.Create(goodsStock);
                    }
                    else
                    {
                        totalStock = goodsStock.StockNum;  //总库存
                        // Merges the incoming goods into a weighted average cost. For example, 10
                        // units at 5 plus 20 units at 8 gives totalPrice 210 and stock 30. 210 /
                        // 30 = 7 is then passed through CommonUtil.Precision with 0.
                        var totalPrice = totalStock * goodsStock.AveragePrice + detail.GoodsPrice * detail.Number;
                        goodsStock.StockNum = totalStock + detail.Number;
                        var averagePrice = CommonUtil.Precision((totalPrice / (totalStock + detail.Number)), 0);
                        goodsStock.AveragePrice = averagePrice;
                        goodsStock.Modify(_WorkContext.User);
                        _GoodsStockRepository.Update(goodsStock);
                    }
                    // The change log uses ActionType 1 and records the quantity before, the change
                    // and the result. For example, Old 10 + Change 20 gives New 30. A null batch
                    // code is stored as an empty string.
                    var changeLog = new GoodsStockChangeLog()
                    {
                        ActionType = 1,
                        BatchCode = string.IsNullOrEmpty(detail.BatchCode) ? "" : detail.BatchCode,
                        BillCode = order.BillCode,
                        OldQty = totalStock,
                        ChangeQty = detail.Number,
                        NewQty = totalStock + detail.Number,

                        ChangeShopID = _WorkContext.ShopID,
                        ShopID = _WorkContext.ShopID,

                        Remark = I18n.T("商品进货入库"),
                    };
                    changeLog.Id = IdWorker.Current.nextId();
                    changeLog.CompID = _WorkContext.CompID;
                    changeLog.GoodsID = detail.GoodsID;
                    changeLog.GoodsName = detail.GoodsName;
                    changeLog.GoodsCode = detail.GoodsCode;
                    changeLog.Create(_WorkContext.User);
                    _GoodsStockChangeLogRepository.Create(changeLog);
                }
            }
            else if (inputDto.SpecsList != null && inputDto.SpecsList.Count > 0)
            {
                var goodsSpecsLists = new List<GoodsSpecsListDto>();
                // Loads all of the company's spec keys and values once, so each BuildSpecs call
                // can look up ids without querying again.
                var goodsSpecsKeys = _GoodsSpecsKeyRepository.Get(z => z.CompID == _WorkContext.CompID);
                var goodsSpecsValues = _GoodsSpecsValueRepository.Get(z => z.CompID == _WorkContext.CompID);
                // Collects every requested spec number so each one can be checked against existing
                // codes before any spec row is written.
                var codel = inputDto.SpecsList.Select(x => x.SpecsNo).ToArray();
                var goods = GetAll(false);
                string parentCode = string.Empty;
                if (codel != null && codel.Length > 0)
                {
                    // Unlike the secondary-code loop further down, this loop does not stop at the
                    // first conflict. It appends one line per conflict for every non-empty spec
                    // number, so the caller sees all clashes at once. Empty spec numbers are
                    // skipped.
                    foreach (var item in codel)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            if (item == model.GoodsCode)
                            {
                                parentCode += $"{item} 货号已存在(商品编码)" + "\n";
                            }

                            if (combos.Any(x => x.CompID == _WorkContext.CompID && x.ComboCode == item))
                            {
                                parentCode += $"{item} 货号已存在(套餐编码)" + "\n";
                            }
                            if (goods.Any(x => x.CompID == _WorkContext.CompID && x.GoodsCode == item))
                            {
                                parentCode += $"{item} 货号已存在(商品编码)" + "\n";
                            }
                            if (codes.Any(x => x.SecondaryCode == item && x.CompID == _WorkContext.CompID))
                            {
                                parentCode += $"{item} 货号已存在(商品副码)" + "\n";
                            }
                            // Spec numbers are also compared with the secondary codes submitted in
                            // this same request, not only with stored ones.
                            if (inputDto.codeList != null && inputDto.codeList.Any(x => x.SecondaryCode == item))
                            {
                                parentCode += $"{item} 货号已存在(商品副码)" + "\n";
                            }
                            if (specs.Any(x => x.CompID == _WorkContext.CompID && x.SpecsNo == item && x.IsDelete == 0))
                            {
                                parentCode += $"{item} 货号已存在(货号)" + "\n";
                            }
                        }
                    }
                }
                // Any collected conflict text is returned with code "220403", before any
                // GoodsSpecs row is staged.
                if (!string.IsNullOrWhiteSpace(parentCode))
                {
                    return new ToResultJson(0, "220403", parentCode);
                }
                var goodsSpecsList = new List<GoodsSpecsList>();
                foreach (var spec in inputDto.SpecsList)
                {
                    // Each incoming spec row becomes a GoodsSpecs entity with a fresh id, linked
                    // to the new goods and stamped with the current time.
                    var specs2 = new GoodsSpecs();
                    specs2.Id = IdWorker.Current.nextId();
                    // Blocks the request thread for one millisecond for every spec row, so a long
                    // SpecsList adds at least that many milliseconds to the call.
                    System.Threading.Thread.Sleep(1);
                    specs2.GoodsId = model.Id;
                    specs2.SpecsNo = spec.SpecsNo; ;
                    specs2.XPrice = spec.XPrice;
                    specs2.Price = spec.Price;
                    specs2.Specials = spec.Specials;
                    specs2.IsDelete = 0;
                    specs2.CreateTime = DateTime.Now.ToLongValue();
                    specs2.IsEnable = spec.IsEnable;
                    specs2.CompID = _WorkContext.CompID;
                    // The per-spec detail list collects entries from up to three key/value slots.
                    // It is serialized into SpecsDetail only if at least one slot was filled.
                    var goodsSpecsDetailList = new List<GoodsSpecsDetailDto>();
                    // Each slot is processed only when both its key id and its value id are
                    // non-empty. BuildSpecs receives the slot number (1 to 3), the new spec id,
                    // the preloaded keys and values, and the three lists that are later serialized
                    // or saved.
                    if (!string.IsNullOrEmpty(spec.SpecsKeyID1) && !string.IsNullOrEmpty(spec.SpecsValueID1))
                    {
                        BuildSpecs(model.Id, 1, specs2.Id, spec.SpecsKeyID1, spec.SpecsValueID1, goodsSpecsKeys, goodsSpecsValues, goodsSpecsDetailList, goodsSpecsLists, goodsSpecsList);

                    };
                    if (!string.IsNullOrEmpty(spec.SpecsKeyID2) && !string.IsNullOrEmpty(spec.SpecsValueID2))
                    {
                        BuildSpecs(model.Id, 2, specs2.Id, spec.SpecsKeyID2, spec.SpecsValueID2, goodsSpecsKeys, goodsSpecsValues, goodsSpecsDetailList, goodsSpecsLists, goodsSpecsList);
                    };
                    if (!string.IsNullOrEmpty(spec.SpecsKeyID3) && !string.IsNullOrEmpty(spec.SpecsValueID3))
                    {
                        BuildSpecs(model.Id, 3, specs2.Id, spec.SpecsKeyID3, spec.SpecsValueID3, goodsSpecsKeys, goodsSpecsValues, goodsSpecsDetailList, goodsSpecsLists, goodsSpecsList);
                    };
                    if (goodsSpecsDetailList.Count > 0)
                    {
                        specs2.SpecsDetail = Newtonsoft.Json.JsonConvert.SerializeObject(goodsSpecsDetailList);
                    }
                    // Whether the spec row goes through Update or Create depends on the incoming
                    // row carrying an Id. specs2 itself carries the fresh id generated above.
                    if (!string.IsNullOrWhiteSpace(spec.Id))
                    {
                        _GoodsSpecsRepository.Update(specs2);
                    }
                    else
                    {
                        _GoodsSpecsRepository.Create(specs2);
                    }
                    // Per-spec opening stock follows the same order → detail → stock → log
                    // sequence as the single-spec path. The differences are that it uses the
                    // spec's own supplier and purchase price, and the stock row and log carry this
                    // spec's id.
                    if (spec.StockNum > 0)
                    {
                        var order = new InventoryOrder();
                        order.Id = IdWorker.Current.nextId();
                        order.BillType = 0;
                        order.BillCode = SingleNumGenerator.AutoGenerateBillCode(order.Id, BillTypeEnum.进货单);
                        order.SupplierID = spec.SupplierId;
                        order.TotalMoney = spec.XPrice * spec.StockNum;
                        order.Number = spec.StockNum;
                        order.ShopID = _WorkContext.ShopID;
                        order.CompID = _WorkContext.CompID;
                        order.Create(_WorkContext.User);
                        _InventoryOrderRepository.Create(order);

                        var detail = new InventoryOrderDetail();
                        detail.Id = IdWorker.Current.nextId();
                        detail.ManType = 0;
                        detail.BillCode = order.BillCode;
                        detail.BatchCode = SingleNumGenerator.AutoBatchNo(order.BillCode);
                        detail.CompID = _WorkContext.CompID;
                        detail.GoodsCode = model.GoodsCode;
                        detail.GoodsID = model.Id;
                        detail.GoodsName = model.GoodsName;
                        detail.GoodsPrice = spec.XPrice;
                        detail.Number = spec.StockNum;
                        detail.ShopID = _WorkContext.ShopID;
                        detail.CreateTime = order.CreateTime;
                        // Setting SpecsId here makes the lookup below match the stock row for this
                        // exact spec rather than the goods as a whole.
                        detail.SpecsId = specs2.Id;
                        detail.Create(_WorkContext.User);
                        _InventoryOrderDetailRepository.Create(detail);

                        Expression<Func<GoodsStock, bool>> goodsFilter;
                        if (!string.IsNullOrWhiteSpace(detail.SpecsId))
                        {
                            goodsFilter = (x) => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == detail.GoodsID && x.SpecsId == detail.SpecsId;
                        }
                        else
                        {
                            goodsFilter = (x) => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == detail.GoodsID;
                        }
                        var goodsStock = _GoodsStockRepository.Find(goodsFilter);
                        var totalStock = 0m;  //总库存
                        if (goodsStock == null)
                        {
                            goodsStock = new GoodsStock()
                            {
                                CompID = _WorkContext.CompID
                            };
                            goodsStock.Id = IdWorker.Current.nextId();
                            // A new per-spec stock row starts at this spec's purchase price and is
                            // keyed by the new spec id.
                            goodsStock.AveragePrice = spec.XPrice;
                            goodsStock.GoodsCode = detail.GoodsCode;
                            goodsStock.GoodsID = detail.GoodsID;
                            goodsStock.GoodsName = detail.GoodsName;
                            goodsStock.ShopID = _WorkContext.ShopID;
                            goodsStock.SpecsId = specs2.Id;
                            goodsStock.StockNum = detail.Number;
                            goodsStock.Create(_WorkContext.User);
                            _GoodsStockRepository.Create(goodsStock);
                        }
                        else
                        {
                            totalStock = goodsStock.StockNum;  //总库存
                            // Same weighted average as the single-spec path. For example, 5 units
                            // at 10 plus 5 units at 20 gives 150 / 10 = 15 before the Precision
                            // call.
                            var totalPrice = totalStock * goodsStock.AveragePrice + detail.GoodsPrice * detail.Number;
                            goodsStock.StockNum = totalStock + detail.Number;
                            var averagePrice = CommonUtil.Precision((totalPrice / (totalStock + detail.Number)), 0);
                            goodsStock.AveragePrice = averagePrice;
                            goodsStock.Modify(_WorkContext.User);
                            _GoodsStockRepository.Update(goodsStock);
                        }
                        var changeLog = new GoodsStockChangeLog()
                        {
                            ActionType = 1,
                            BatchCode = string.IsNullOrEmpty(detail.BatchCode) ? "" : detail.BatchCode,
                            BillCode = order.BillCode,
                            OldQty = totalStock,
                            ChangeQty = detail.Number,
                            NewQty = totalStock + detail.Number,
                            ChangeShopID = _WorkContext.ShopID,
                            ShopID = _WorkContext.ShopID,
                            Remark = I18n.T("商品进货入库"),
                        };
                        changeLog.Id = IdWorker.Current.nextId();
                        changeLog.CompID = _WorkContext.CompID;
                        changeLog.SpecsId = specs2.Id;
                        changeLog.GoodsID = detail.GoodsID;
                        changeLog.GoodsName = detail.GoodsName;
                        changeLog.GoodsCode = detail.GoodsCode;
                        changeLog.Create(_WorkContext.User);
                        _GoodsStockChangeLogRepository.Create(changeLog);
                    }
                }
                // The spec list rows gathered by every BuildSpecs call are saved in a single
                // Create call after the loop.
                _GoodsSpecsListRepository.Create(goodsSpecsList);
                if (goodsSpecsLists.Count > 0)
                {
                    // The model's SpecsList JSON is written before the goods row is created below,
                    // so the stored goods carries it.
                    model.SpecsList = Newtonsoft.Json.JsonConvert.SerializeObject(goodsSpecsLists);
                }
            }
            if (inputDto.codeList != null && inputDto.codeList.Count > 0)
            {
                var codeList = inputDto.codeList; //副码
                // Secondary codes are checked one at a time and created as they pass. The loop
                // stops at the first conflict, and codes accepted before that point have already
                // been staged with Create.
                var goods = GetAll(false);
                GoodsSecondaryCode code = null;
                string parentCode = string.Empty;
                foreach (var item in codeList)
                {

                    // A secondary code may not equal the new goods code, a combo code, an existing
                    // goods code, an existing secondary code or an undeleted spec number in the
                    // company. Only the first failing check's message is kept.
                    if (item.SecondaryCode == model.GoodsCode)
                    {
                        parentCode = $"{item.SecondaryCode} 副码已存在(商品编码)";
                        break;
                    }
                    if (combos.Any(x => x.CompID == _WorkContext.CompID && x.ComboCode == item.SecondaryCode))
                    {
                        parentCode = $"{item.SecondaryCode} 副码已存在(套餐编码)";
                        break;
                    }

                    if (goods.Any(x => x.CompID == _WorkContext.CompID && x.GoodsCode == item.SecondaryCode))
                    {
                        parentCode = $"{item.SecondaryCode} 副码已存在(商品编码)";
                        break;
                    }
                    if (codes.Any(x => x.SecondaryCode == item.SecondaryCode && x.CompID == _WorkContext.CompID))
                    {
                        parentCode = $"{item.SecondaryCode} 副码已存在(商品副码)";
                        break;
                    }
                    if (specs.Any(x => x.CompID == _WorkContext.CompID && x.SpecsNo == item.SecondaryCode && x.IsDelete == 0))
                    {
                        parentCode = $"{item.SecondaryCode} 副码已存在(货号)";
                        break;
                    }
                    code = new GoodsSecondaryCode
                    {
                        Id = IdWorker.Current.nextId(),
                        CompID = _WorkContext.CompID,
                        SecondaryCode = item.SecondaryCode,
                        GoodsId = model.Id
                    };
                    _GoodsSecondaryCodeRepository.Create(code);
                }
                // A conflict is reported with code "220403" only after the loop ends, using the
                // single message set at the break.
                if (!string.IsNullOrWhiteSpace(parentCode))
                {
                    return new ToResultJson(0, "220403", parentCode);
                }
            }

            // When flavors are enabled, at least one flavor group is required; otherwise "220804"
            // is returned.
            if (model.IsEnableGoodsFlavor == 1)
            {
                if (inputDto.GoodsFlavorList == null || inputDto.GoodsFlavorList.Count() == 0)
                {
                    return new ToResultJson(0, "220804");
                }
            }
            if (inputDto.GoodsFlavorList != null && inputDto.GoodsFlavorList.Count() > 0)
            {
                // Flavor group names are compared after trimming, so "Spicy" and "Spicy " count as
                // duplicates and return "220803". A null FlavorName throws here.
                var hasGoodsFlavorList = inputDto.GoodsFlavorList.GroupBy(p => p.FlavorName.Trim()).Where(p => p.Count() > 1);
                if (hasGoodsFlavorList.Count() > 0)
                {
                    return new ToResultJson(0, "220803");
                }

                foreach (var goodsFlavor in inputDto.GoodsFlavorList)
                {
                    var goodsFlavorInfo = new GoodsFlavor();
                    // Flavor rows copy creator, time, shop and company from the model. This is why
                    // model.Create and SetTenantId must run before this loop.
                    goodsFlavorInfo.Id = IdWorker.Current.nextId().ToLong();
                    goodsFlavorInfo.GoodsID = model.Id;
                    goodsFlavorInfo.FlavorName = goodsFlavor.FlavorName;
                    goodsFlavorInfo.SelectType = goodsFlavor.SelectType;
                    goodsFlavorInfo.IsMustBeSelected = goodsFlavor.IsMustBeSelected;
                    goodsFlavorInfo.MinSelectedItems = goodsFlavor.MinSelectedItems;
                    goodsFlavorInfo.MaxSelectedItems = goodsFlavor.MaxSelectedItems;
                    goodsFlavorInfo.IsTemplate = 0;
                    goodsFlavorInfo.IsDelete = 0;
                    goodsFlavorInfo.CreateUid = model.CreateUid;
                    goodsFlavorInfo.CreateTime = model.CreateTime;
                    goodsFlavorInfo.ShopID = model.ShopID;
                    goodsFlavorInfo.CompID = model.CompID;
                    _GoodsFlavorRepository.Create(goodsFlavorInfo);

                    // Duplicate option names inside one group, compared after trimming, return
                    // "220801". By then the group row itself has already been staged with Create.
                    // ItemList must not be null.
                    var hasFlavorValueList = goodsFlavor.ItemList.GroupBy(p => p.ItemName.Trim()).Where(p => p.Count() > 1);
                    if (hasFlavorValueList.Count() > 0)
                    {
                        return new ToResultJson(0, "220801");
                    }
                    var flavorValueList = new List<GoodsFlavorValue>();
                    foreach (var goodsFlavorValue in goodsFlavor.ItemList)
                    {
                        var goodsFlavorValueInfo = new GoodsFlavorValue();
                        goodsFlavorValueInfo.Id = IdWorker.Current.nextId().ToLong();
                        goodsFlavorValueInfo.FlavorID = goodsFlavorInfo.Id;
                        goodsFlavorValueInfo.ItemName = goodsFlavorValue.ItemName;
                        goodsFlavorValueInfo.ItemPrice = goodsFlavorValue.ItemPrice;
                        goodsFlavorValueInfo.IsSelected = goodsFlavorValue.IsSelected;
                        goodsFlavorValueInfo.ShopID = goodsFlavorInfo.ShopID;
                        goodsFlavorValueInfo.CompID = goodsFlavorInfo.CompID;
                        flavorValueList.Add(goodsFlavorValueInfo);
                    }
                    // All option values of one group are saved together in a single Create call.
                    _GoodsFlavorValueRepository.Create(flavorValueList);
                }
            }

            // GoodsType 3 gets one timing rule linked to the goods.
            if (inputDto.GoodsType == 3)//计时商品
            {
                var goodsTimeRule = new GoodsTimeRule();
                goodsTimeRule.Id = IdWorker.Current.nextId().ToLong();
                goodsTimeRule.GoodsID = model.Id;
                //设置计时商品计时规则
                if (string.IsNullOrWhiteSpace(inputDto.EditionType))
                {
                    // An empty EditionType is treated as "0" and written back onto the input
                    // object.
                    inputDto.EditionType = "0";
                }
                if (inputDto.EditionType == "0")
                {
                    // With EditionType "0" the free duration is multiplied by 60, so 2 becomes
                    // 120. Any other EditionType stores the value unchanged. BillingRules must not
                    // be null for timed goods.
                    goodsTimeRule.StartMinutes = inputDto.BillingRules.StartMinutes * 60; //免费时长
                }
                else
                {
                    goodsTimeRule.StartMinutes = inputDto.BillingRules.StartMinutes; //免费时长
                }

                goodsTimeRule.StartPrice = inputDto.BillingRules.StartPrice; //免费时长的价格
                goodsTimeRule.StartMinMinutes = inputDto.BillingRules.StartMinMinutes; //最低收费时长
                goodsTimeRule.ExceedMinutes = inputDto.BillingRules.ExceedMinutes; //计费单位
                goodsTimeRule.ExceedPrice = inputDto.BillingRules.ExceedPrice; //超时价格
                goodsTimeRule.ExceedMinMinutes = inputDto.BillingRules.ExceedMinMinutes; //最低消费时长
                goodsTimeRule.Price = inputDto.BillingRules.Price; //单价
                goodsTimeRule.SpecialTimeSlot = "";
                // Special time slots are stored as JSON only when present; otherwise they are
                // stored as an empty string.
                if (inputDto.BillingRules.SpecialTimeSlot != null && inputDto.BillingRules.SpecialTimeSlot.Any())
                {
                    goodsTimeRule.SpecialTimeSlot = Newtonsoft.Json.JsonConvert.SerializeObject(inputDto.BillingRules.SpecialTimeSlot);
                }
                goodsTimeRule.CreateUid = model.CreateUid;
                goodsTimeRule.CreateTime = model.CreateTime;
                goodsTimeRule.ShopID = model.ShopID;
                goodsTimeRule.CompID = model.CompID;
                _GoodsTimeRuleRepository.Create(goodsTimeRule);
                // The goods price is overwritten by the rule's unit price, so for timed goods the
                // input's Price has no effect on the stored row.
                model.Price = goodsTimeRule.Price;
            }

            // The selling price type and limits are applied only when the current shop equals
            // MShopID. The limits are reset to 0 unless SellingPriceType is 1, in which case the
            // input's low and max prices are used. Other shops keep the values set earlier in this
            // method.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                model.SellingPriceType = inputDto.SellingPriceType;
                model.LowSellingPrice = 0m;
                model.MaxSellingPrice = 0m;
                if (model.SellingPriceType == 1)
                {
                    model.LowSellingPrice = inputDto.LowSellingPrice;
                    model.MaxSellingPrice = inputDto.MaxSellingPrice;
                }
            }

            // The goods row is staged last among the goods data, so SpecsList, Price and the
            // selling price fields set above are all included.
            _GoodsInfoRepository.Create(model);

            // Every goods type except 3 gets a mall shelf row with ShelvesStatus 1,
            // FreightTemplate 1 and zero fixed freight.
            if (model.GoodsType != 3)
            {
                var mpGoods = new MPMallShelvesGoods();
                mpGoods.Id = IdWorker.Current.nextId();
                mpGoods.ShelvesStatus = 1;
                mpGoods.FreightTemplate = 1;
                mpGoods.FixedFreight = 0m;
                mpGoods.GoodsID = model.Id;
                mpGoods.CreateTime = DateTime.Now.ToLongValue();
                mpGoods.CreateUid = _WorkContext.UID;
                mpGoods.CompID = _WorkContext.CompID;
                _MPMallShelvesGoodsRepository.Create(mpGoods);
            }

            // Commit turns the staged rows into a 1 or 0 flag, which is passed to the log and
            // decides the final result.
            var commit = _UnitOfWork.Commit() ? 1 : 0;

            // The operation log stores the model, custom fields, flavors and billing rules, and
            // carries the commit flag as a byte. It is written whether or not the commit
            // succeeded.
            CreateLog(null, new
            {
                data = model,
                customFieldValueDtos = inputDto.CustomFields,
                goodsFlavors = inputDto.GoodsFlavorList,
                BillingRules = inputDto.BillingRules
            }, ActionsType.Add, I18n.T("商品管理"), "添加商品", Convert.ToByte(commit));
            //副码缓存更新
            if (inputDto.codeList != null && inputDto.codeList.Count > 0)
            {
                // The secondary-code cache is cleared whenever codes were submitted, even if the
                // commit failed.
                var goodsSecondaryCodeService = new GoodsSecondaryCodeService(_WorkContext);
                goodsSecondaryCodeService.RemoveCacheList();
            }
            // A failed commit returns "009902"; a successful one returns status 1 with "000000".
            if (commit <= 0)
            {
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(1, "000000");
        }
        #endregion
    }
}
