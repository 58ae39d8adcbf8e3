/*
 * Records stock movements for the caller's company and shop: purchase receipts, transfers between
 * shops, stock counts and returns. Each public operation builds an InventoryOrder header and one
 * InventoryOrderDetail per requested line. For each line it adjusts or creates the matching
 * GoodsStock row and writes a GoodsStockChangeLog entry with old, changed and new quantities. All
 * repositories share one unit of work, and each operation ends with a single _UnitOfWork.Commit
 * followed by an operation log through CreateLog. Checks run inside the per-line loop, so a
 * failing line returns an error before Commit is reached.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Common.Core;
    using Luck.Common.Extensions;
    using Luck.Common.Utility;
    using Luck.Server.Application;
    using Luck.Garvetra.CacheStrategy.Redis;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Data.Enums;
    using Luck.Garvetra.Domain;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.Domain.Repository;
    using Luck.Garvetra.DTO;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Luck.Server.DTO;
    /// <summary>
    /// 库存
    /// </summary>
    public class InventoryService : ServiceBase
    {
        /// <summary>
        /// The six repositories are created per service instance and all wrap _UnitOfWork.Context
        /// and _UnitOfWork.ReadContext. Changes staged through any of them belong to the one Commit
        /// call each operation makes at its end.
        /// </summary>
        private IInventoryOrderRepository _InventoryOrderRepository = null;
        private IInventoryOrderDetailRepository _InventoryOrderDetailRepository = null;
        private IGoodsStockRepository _GoodsStockRepository = null;
        private IGoodsStockChangeLogRepository _GoodsStockChangeLogRepository = null;
        private IGoodsInfoRepository _GoodsInfoRepository = null;
        private IGoodsSpecsRepository _GoodsSpecsRepository = null;

        /// <summary>
        /// _UnitOfWork and _WorkContext are read here as already set by the base constructor, which
        /// runs before this body; every repository below takes both contexts from that unit of
        /// work.
        /// </summary>
        public InventoryService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            _InventoryOrderRepository = new InventoryOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            _InventoryOrderDetailRepository = new InventoryOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            _GoodsStockChangeLogRepository = new GoodsStockChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 商品进货入库
        /// </summary>
        public ToResultJson StockIn(StockInDto model, List<StockInGoodListDto> goodsList)
        {
            // The duplicate-request key hashes the serialized model together with CompID and UID.
            // goodsList is not part of it, so two submissions by the same user with the same
            // header share one key even if their goods lines differ.
            var cachekey = SecureHelper.MD532(string.Format("{0}&CompID={1}&UserID={2}", JsonConvert.SerializeObject(model), _WorkContext.CompID, _WorkContext.UID));
            // StringNX stores the key only when it is absent, with 10 as its lifetime argument. A
            // false result means an equal request still holds the key, and the method answers
            // 009906 without reading or writing any inventory data.
            if (!LuckCache.CacheInstance.StringNX(cachekey, "1", 10))
            {//如果存在，说明上一波请求没处理完成
                return new ToResultJson(0, "009906");
            }

            // The supplier check runs before any id or bill code is generated, so an unknown
            // SupplierNo returns 230101 with nothing staged.
            SupplierInfoService sis = new SupplierInfoService(_WorkContext);
            if (!sis.ExistSupplier(model.SupplierNo))
            {
                return new ToResultJson(0, "230101");
            }
            
            var order = new InventoryOrder();
            var detailList = new List<InventoryOrderDetail>();
            order.Id = IdWorker.Current.nextId();
            order.BillType = (int)BillTypeEnum.PurchaseInWare;
            // The bill code is generated from the connection string and the purchase bill type.
            // Every detail below reuses it, and each detail's batch number is derived from it.
            order.BillCode = SingleNumGenerator.GetGenerateBillCodeByAuto(_WorkContext.ConnectString, BillTypeEnum.PurchaseInWare);
            order.SupplierID = model.SupplierNo;
            // Header totals are taken as sent from each line's Money and Qty; they are not
            // recomputed from Price times Qty.
            order.TotalMoney = goodsList.Sum(x => x.Money);
            order.Number = goodsList.Sum(x => x.Qty);
            order.Remark = model.Remark;
            order.ShopID = _WorkContext.ShopID;
            order.CompID = _WorkContext.CompID;
            foreach (var item in goodsList)
            {
                // Details are built before any line is checked. The request's item.Id becomes
                // GoodsID, and Qty becomes Number, which drives all stock arithmetic below.
                detailList.Add(new InventoryOrderDetail
                {
                    Id = IdWorker.Current.nextId(),
                    ManType = (int)ManTypeEnum.PurchaseInWare,
                    BillCode = order.BillCode,
                    BatchCode = SingleNumGenerator.AutoBatchNo(order.BillCode),//批次号
                    CompID = _WorkContext.CompID,
                    GoodsCode = item.GoodsCode,
                    GoodsID = item.Id,
                    GoodsName = item.GoodsName,
                    GoodsPrice = item.Price,
                    Number = item.Qty,
                    ShopID = _WorkContext.ShopID,
                    SpecsId = item.SpecsId,//规格
                });
            }
            // The header is staged before its lines are validated, so a later failure returns
            // after staging but before Commit is reached.
            order.Create(_WorkContext.User);
            _InventoryOrderRepository.Create(order);


            foreach (var item in detailList)
            {
                // Each detail copies the CreateTime the header carries after order.Create, so all
                // lines of one bill share a timestamp. This assignment has to stay after the
                // header's Create call.
                item.CreateTime = order.CreateTime;
                item.Create(_WorkContext.User);
                _InventoryOrderDetailRepository.Create(item);


                // Company settings are fetched once per line. When they come back null, the else
                // branch applies and goods are matched by company only.
                var dto = new SysArgumentService(_WorkContext).GetCacheByCompID();
                // Narrow case: goods are not shared between shops and the caller is not the head
                // shop (MShopID), so the goods row must belong to the caller's shop or to the head
                // shop. Example: ShopID 5 and MShopID 1 accept goods rows of shop 5 or 1; a row of
                // shop 7 is reported as missing.
                if (dto != null && dto.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
                {//不是总部并且不是共享
				
                    var goodsInfo = _GoodsInfoRepository.Find(x => x.CompID == _WorkContext.CompID && (x.ShopID == _WorkContext.ShopID || x.ShopID == _WorkContext.MShopID) && x.Id == item.GoodsID);
                    if (goodsInfo == null)
                    {
                        return new ToResultJson() { status = 0, msg = I18n.T("您要进货的商品 [" + item.GoodsName + "] 不存在或已删除") };
                    }
                    // A goods row that exists but is soft-deleted (IsDelete 1) gets its own
                    // message. As with every failure here, the return skips Commit.
                    if (goodsInfo.IsDelete == 1)
                    {
                        return new ToResultJson() { status = 0, msg = I18n.T("您要进货的商品 [" + item.GoodsName + "] 已删除") };
                    }
                }
                else
                {
                    // Shared goods, or a head-shop caller: any goods row of the company with this
                    // id is accepted, whatever shop it belongs to.
                    var goodsInfo = _GoodsInfoRepository.Find(x => x.CompID == _WorkContext.CompID && x.Id == item.GoodsID);
                    if (goodsInfo == null)
                    {
                        return new ToResultJson() { status = 0, msg = I18n.T("您要进货的商品 [" + item.GoodsName + "] 不存在或已删除") };
                    }
                    if (goodsInfo.IsDelete == 1)
                    {
                        return new ToResultJson() { status = 0, msg = I18n.T("您要进货的商品 [" + item.GoodsName + "] 已删除") };
                    }
                }

                // With a SpecsId, the line must name a live spec (IsDelete 0) of this very goods,
                // and stock is tracked per goods-and-spec pair.
                if (!string.IsNullOrWhiteSpace(item.SpecsId)) {
                    var specslist = _GoodsSpecsRepository.Get(x => x.CompID == _WorkContext.CompID && x.GoodsId == item.GoodsID && x.IsDelete == 0 && x.Id == item.SpecsId, null, true);
                    if (specslist == null || specslist.Count < 1)
                    {
                        return new ToResultJson() { status = 0, msg = I18n.T("您要进货的商品 [" + item.GoodsName + "] 不存在或已删除") };
                    }

                    // The stock row key is company, caller's shop, goods and spec. No row means
                    // this shop has never held this variant.
                    var goodsStock = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == item.GoodsID && x.SpecsId == item.SpecsId);

                    var oldQty = 0M;
                    if (goodsStock == null)
                    {
                        // On a first receipt the row starts at the line's quantity with the
                        // purchase price as its average. oldQty stays 0, so the log shows 0 →
                        // Number.
                        goodsStock = new GoodsStock
                        {
                            Id = IdWorker.Current.nextId(),
                            AveragePrice = item.GoodsPrice,
                            GoodsCode = item.GoodsCode,
                            GoodsID = item.GoodsID,
                            GoodsName = item.GoodsName,
                            ShopID = _WorkContext.ShopID,
                            StockNum = item.Number,
                            CompID = _WorkContext.CompID,
                            SpecsId = item.SpecsId,
                        };
                        goodsStock.Create(_WorkContext.User);
                        _GoodsStockRepository.Create(goodsStock);
                    }
                    else
                    {
                        oldQty = goodsStock.StockNum;
                        // Moving weighted average: value on hand plus value received, divided by
                        // the new quantity. Example: 10 on hand at 5 plus 20 bought at 8 gives
                        // Amount 50 + 160 = 210 over 30 units, so 7 before Precision(0) is
                        // applied.
                        var Amount = (oldQty * goodsStock.AveragePrice + item.GoodsPrice * item.Number);
                        goodsStock.StockNum = oldQty + item.Number;
                        decimal newCostPrice = 0;
                        // A resulting quantity of zero leaves the average at 0 instead of dividing
                        // by zero. Math.Abs keeps the sign of Amount when stock was negative: -5
                        // at 10 plus 3 at 12 gives -50 + 36 = -14 over 2, so -7.
                        if (oldQty + item.Number != 0)
                        {
                            newCostPrice = (Amount / Math.Abs(oldQty + item.Number)).Precision(0);
                        }
                        goodsStock.AveragePrice = newCostPrice;
                        goodsStock.Modify(_WorkContext.User);
                        _GoodsStockRepository.Update(goodsStock);
                    }

                    //写入日志
                    var log = new GoodsStockChangeLog
                    {
                        ActionType = (int)ChangeTypeEnum.StockWarningIn,
                        Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                        BatchCode = string.IsNullOrEmpty(item.BatchCode) ? "" : item.BatchCode,
                        BillCode = order.BillCode,
                        OldQty = oldQty,//原数量
                        ChangeQty = item.Number,//变化数量
                        NewQty = oldQty + item.Number,//变为数量
                        ChangeShopID = _WorkContext.ShopID,
                        ShopID = _WorkContext.ShopID,
                        Remark = I18n.T("商品进货入库"),
                        CompID = _WorkContext.CompID,
                        GoodsID = item.GoodsID,
                        GoodsName = item.GoodsName,
                        GoodsCode = item.GoodsCode,
                        SpecsId = item.SpecsId,
                    };
                    // The log stores OldQty, ChangeQty and NewQty = OldQty + ChangeQty for the
                    // caller's shop. It uses the detail's generated batch number, or an empty
                    // string when there is none.
                    log.Create(_WorkContext.User);
                    _GoodsStockChangeLogRepository.Create(log);
                }
                else
                {
                    // Without a SpecsId this lookup does not filter on SpecsId at all. It can
                    // therefore match any stock row of this goods in the shop, including a
                    // per-spec row.
                    var goodsStock = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == item.GoodsID);
                    var oldQty = 0M;
                    if (goodsStock == null)
                    {
                        // This mirrors the spec branch. A new row stores the line's SpecsId as
                        // sent, which here is null, empty or whitespace.
                        goodsStock = new GoodsStock
                        {
                            Id = IdWorker.Current.nextId(),
                            AveragePrice = item.GoodsPrice,
                            GoodsCode = item.GoodsCode,
                            GoodsID = item.GoodsID,
                            GoodsName = item.GoodsName,
                            ShopID = _WorkContext.ShopID,
                            StockNum = item.Number,
                            CompID = _WorkContext.CompID,
                            SpecsId = item.SpecsId,
                        };
                        goodsStock.Create(_WorkContext.User);
                        _GoodsStockRepository.Create(goodsStock);
                    }
                    else
                    {
                        oldQty = goodsStock.StockNum;
                        // Same weighted-average rule as the spec branch, including the
                        // zero-quantity fallback to an average of 0.
                        var Amount = (oldQty * goodsStock.AveragePrice + item.GoodsPrice * item.Number);
                        goodsStock.StockNum = oldQty + item.Number;
                        decimal newCostPrice = 0;
                        if (oldQty + item.Number != 0)
                        {
                            newCostPrice = (Amount / Math.Abs(oldQty + item.Number)).Precision(0);
                        }
                        goodsStock.AveragePrice = newCostPrice;
                        goodsStock.Modify(_WorkContext.User);
                        _GoodsStockRepository.Update(goodsStock);
                    }

                    //写入日志
                    var log = new GoodsStockChangeLog
                    {
                        ActionType = (int)ChangeTypeEnum.StockWarningIn,
                        Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                        BatchCode = string.IsNullOrEmpty(item.BatchCode) ? "" : item.BatchCode,
                        BillCode = order.BillCode,
                        OldQty = oldQty,//原数量
                        ChangeQty = item.Number,//变化数量
                        NewQty = oldQty + item.Number,//变为数量
                        ChangeShopID = _WorkContext.ShopID,
                        ShopID = _WorkContext.ShopID,
                        Remark = I18n.T("商品进货入库"),
                        CompID = _WorkContext.CompID,
                        GoodsID = item.GoodsID,
                        GoodsName = item.GoodsName,
                        GoodsCode = item.GoodsCode,
                        SpecsId = item.SpecsId,
                    };
                    log.Create(_WorkContext.User);
                    _GoodsStockChangeLogRepository.Create(log);
                }

            }

            // Commit runs once for the whole bill, after every line has passed. Its boolean drives
            // both the operation log flag (1 or 0) and the response.
            var result = _UnitOfWork.Commit();
            var logresult = (result == true ? 1 : 0);
            // CreateLog is called whether or not Commit succeeded; the outcome goes in as a byte
            // flag.
            CreateLog(model, null, ActionsType.Add, I18n.T("商品进货"), "", (byte)logresult);
            if (result)
            {
                // 000000 reports success; 009902 below reports a commit that returned false.
                return new ToResultJson() { status = 1, msg = "000000" };
            }
            return new ToResultJson() { status = 0, msg = "009902" };
        }

        /// <summary>
        /// 商品调拨
        /// </summary>
        public ToResultJson StockTransfer(AppropriationDto model, List<StockInGoodListDto> goodsList)
        {
            // Same duplicate guard as in StockIn: the hash of the serialized transfer header,
            // CompID and UID, held through StringNX with a lifetime argument of 10.
            var cachekey = SecureHelper.MD532(string.Format("{0}&CompID={1}&UserID={2}", JsonConvert.SerializeObject(model), _WorkContext.CompID, _WorkContext.UID));
            if (!LuckCache.CacheInstance.StringNX(cachekey, "1", 10))
            {//如果存在，说明上一波请求没处理完成
                return new ToResultJson(0, "009906");
            }

            // Goods always leave the caller's shop and go to model.ShopId. The header records both
            // ends, and the detail rows are stamped with the receiving shop.
            var outShop = _WorkContext.ShopID;
            var inShop = model.ShopId;
            var order = new InventoryOrder();
            var detailList = new List<InventoryOrderDetail>();
            order.Id = IdWorker.Current.nextId();
            order.BillType = (int)BillTypeEnum.AssignGoods;
            order.BillCode = SingleNumGenerator.GetGenerateBillCodeByAuto(_WorkContext.ConnectString, BillTypeEnum.AssignGoods);
            // Transfers have no supplier, so SupplierID is an empty string instead of being left
            // unset.
            order.SupplierID = "";
            order.TotalMoney = goodsList.Sum(x => x.Money);
            order.Number = goodsList.Sum(x => x.Qty);
            order.OutShop = outShop;
            order.InShop = inShop;
            order.Remark = model.Remark;
            order.ShopID = _WorkContext.ShopID;
            order.CompID = _WorkContext.CompID;
            // CreateTime is set explicitly from DateTime.Now as a long value, so the details built
            // in the loop below can copy it before the header's Create call runs.
            order.CreateTime = DateTimeExtension.ToLongValue(DateTime.Now);
            foreach (var item in goodsList)
            {
                // BatchCode is empty for transfers, so both logs below also fall back to an empty
                // batch.
                detailList.Add(new InventoryOrderDetail
                {
                    Id = IdWorker.Current.nextId(),
                    ManType = (int)ManTypeEnum.AssignGoods,
                    BillCode = order.BillCode,
                    BatchCode = "",
                    CompID = _WorkContext.CompID,
                    GoodsCode = item.GoodsCode,
                    GoodsID = item.Id,
                    GoodsName = item.GoodsName,
                    GoodsPrice = item.Price,
                    SpecsId = item.SpecsId,//规格
                    Number = item.Qty,
                    ShopID = order.InShop,
                    CreateTime = order.CreateTime
                });
            }
            order.Create(_WorkContext.User);
            _InventoryOrderRepository.Create(order);

            foreach (var item in detailList)
            {
                // Each detail is staged before its own checks run, so a failing line returns with
                // earlier lines and this detail staged but not committed.
                item.Create(_WorkContext.User);
                _InventoryOrderDetailRepository.Create(item);

                //移除出库门店
                Luck.Garvetra.Domain.Entities.GoodsStock goodsStockOut;
                // Sending-side lookup: with a spec, the exact goods-and-spec row in the caller's
                // shop; without one, any row of the goods in that shop.
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                    goodsStockOut = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == item.GoodsID && x.SpecsId == item.SpecsId);
                }
                else
                {
                    goodsStockOut = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == item.GoodsID);
                }
                var goodsName = item.GoodsName;
                // A spec line must resolve to a spec of this goods. Its description is appended to
                // the name in parentheses, so every later message names the exact variant.
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                    var specs = _GoodsSpecsRepository.Single(x => x.CompID == _WorkContext.CompID && x.GoodsId == item.GoodsID && x.Id == item.SpecsId, true);
                    if (specs == null)
                    {
                        return new ToResultJson() { status = 0, msg = I18n.T("您要调拨的商品 [" + goodsName + "] 有规格记录，但是没有规格详情！") };
                    }
                    goodsName = goodsName + "(" + new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(specs.SpecsDetail) + ")";
                }
                // Checks run in this order: missing sending stock, then a non-positive quantity,
                // then a shortage. Example: 4 on hand and 5 requested fails the third check; 4
                // requested passes and leaves 0.
                if (goodsStockOut == null)
                {
                    return new ToResultJson() { status = 0, msg = I18n.T("您要调拨的商品 [" + goodsName + "] 没有入库记录") };
                }
                if (item.Number <= 0)
                {
                    return new ToResultJson() { status = 0, msg = I18n.T("您要调拨的商品 [" + goodsName + "] 数量要大于0") };
                }
                if (goodsStockOut.StockNum < item.Number)
                {
                    return new ToResultJson() { status = 0, msg = I18n.T("您要调拨的商品 [" + goodsName + "] 库存不足") };
                }
                var oldQty = goodsStockOut.StockNum;
                // Sending stock drops by the transferred amount. Its average price is left as it
                // was, and only Update is called on it, not Modify.
                goodsStockOut.StockNum = oldQty - item.Number;
                _GoodsStockRepository.Update(goodsStockOut);
                

                var logOut = new GoodsStockChangeLog
                {
                    ActionType = (int)ChangeTypeEnum.TransferOut,
                    Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                    BatchCode = string.IsNullOrEmpty(item.BatchCode) ? "" : item.BatchCode,
                    BillCode = order.BillCode,
                    OldQty = oldQty,//原数量
                    ChangeQty = item.Number,//变化数量
                    NewQty = oldQty - item.Number,//变为数量
                    ChangeShopID = outShop,
                    ShopID = _WorkContext.ShopID,
                    SpecsId = item.SpecsId,
                    Remark = I18n.T("商品调拨出库"),
                    CompID = _WorkContext.CompID,
                    GoodsID = item.GoodsID,
                    GoodsName = item.GoodsName,
                    GoodsCode = item.GoodsCode,
                };
                // The outgoing log has ChangeShopID set to the sending shop, with NewQty = OldQty
                // − ChangeQty.
                logOut.Create(_WorkContext.User);
                _GoodsStockChangeLogRepository.Create(logOut);


                //移动入库门店
                Luck.Garvetra.Domain.Entities.GoodsStock goodsStockIn;
                // The receiving side repeats the same spec or no-spec lookup, keyed on inShop
                // instead of the caller's shop.
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                    goodsStockIn = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == inShop && x.GoodsID == item.GoodsID && x.SpecsId == item.SpecsId);
                }
                else
                {
                    goodsStockIn = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == inShop && x.GoodsID == item.GoodsID);
                }

                var oldQtyIn = 0M;
                // A receiving shop with no row gets one holding the transferred quantity, priced
                // at the line's GoodsPrice; oldQtyIn stays 0 for its log.
                if (goodsStockIn == null)
                {
                    goodsStockIn = new Luck.Garvetra.Domain.Entities.GoodsStock
                    {
                        Id = IdWorker.Current.nextId(),
                        AveragePrice = item.GoodsPrice,
                        GoodsCode = item.GoodsCode,
                        GoodsID = item.GoodsID,
                        GoodsName = item.GoodsName,
                        ShopID = inShop,
                        SpecsId = item.SpecsId,
                        StockNum = item.Number,
                        CompID = _WorkContext.CompID,
                    };
                    goodsStockIn.Create(_WorkContext.User);
                    _GoodsStockRepository.Create(goodsStockIn);
                }
                else
                {
                    oldQtyIn = goodsStockIn.StockNum;
                    // The receiving average values the incoming units at the request's GoodsPrice,
                    // not at the sending shop's average. Example: 6 on hand at 10 plus 4 at 15
                    // gives 60 + 60 = 120 over 10, so 12 before Precision(0).
                    var Amount = (oldQtyIn * goodsStockIn.AveragePrice + item.GoodsPrice * item.Number);
                    goodsStockIn.StockNum = oldQtyIn + item.Number;
                    decimal newCostPrice = 0;
                    if (oldQtyIn + item.Number != 0)
                    {
                        newCostPrice = (Amount / Math.Abs(oldQtyIn + item.Number)).Precision(0);
                    }
                    goodsStockIn.AveragePrice = newCostPrice;
                    goodsStockIn.Modify(_WorkContext.User);
                    _GoodsStockRepository.Update(goodsStockIn);
                }

                //移动入库门店日志
                var logIn = new GoodsStockChangeLog
                {
                    ActionType = (int)ChangeTypeEnum.TransferIn,
                    Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                    BatchCode = string.IsNullOrEmpty(item.BatchCode) ? "" : item.BatchCode,
                    BillCode = order.BillCode,
                    OldQty = oldQtyIn,//原数量
                    ChangeQty = item.Number,//变化数量
                    NewQty = oldQtyIn + item.Number,//变为数量
                    ChangeShopID = inShop,
                    SpecsId = item.SpecsId,
                    ShopID = _WorkContext.ShopID,
                    Remark = I18n.T("商品调拨入库"),
                    CompID = _WorkContext.CompID,
                    GoodsID = item.GoodsID,
                    GoodsName = item.GoodsName,
                    GoodsCode = item.GoodsCode,
                };
                // The incoming log has ChangeShopID set to the receiving shop, while ShopID stays
                // the caller's shop. Both logs of one transfer are therefore filed under the
                // sending shop.
                logIn.Create(_WorkContext.User);
                _GoodsStockChangeLogRepository.Create(logIn);

            }

            // One Commit covers the header, every detail, both stock rows per line and both logs
            // per line.
            var result = _UnitOfWork.Commit();
            var logresult = (result == true ? 1 : 0);
            CreateLog(model, null, ActionsType.Add, I18n.T("商品调拨"), "", (byte)logresult);
            if (result)
            {
                return new ToResultJson() { status = 1, msg = "000000" };
            }
            return new ToResultJson() { status = 0, msg = "009902" };
        }

        /// <summary>
        /// 商品盘点
        /// </summary>
        public ToResultJson ProfitLoss(ProfitDto model, List<StockInGoodListDto> goodsList)
        {
            // Same duplicate guard as the other operations, keyed on the count header, company and
            // user.
            var cachekey = SecureHelper.MD532(string.Format("{0}&CompID={1}&UserID={2}", JsonConvert.SerializeObject(model), _WorkContext.CompID, _WorkContext.UID));
            if (!LuckCache.CacheInstance.StringNX(cachekey, "1", 10))
            {//如果存在，说明上一波请求没处理完成
                return new ToResultJson(0, "009906");
            }

            // Three headers are prepared up front: one for losses, one for overflows and one for
            // lines whose count matches. Each line is routed to exactly one of them by comparing
            // counted and recorded quantity. Their Number and TotalMoney start at 0 and grow in
            // the loop.
            var lossOrder = new InventoryOrder
            {
                Id = IdWorker.Current.nextId(),
                BillType = (int)BillTypeEnum.InventoryAdjustments,
                BillCode = SingleNumGenerator.GetGenerateBillCodeByAuto(_WorkContext.ConnectString, BillTypeEnum.InventoryAdjustments),
                SupplierID = "",
                TotalMoney = 0,
                Number = 0,
                OutShop = _WorkContext.ShopID,
                InShop = _WorkContext.ShopID,
                Remark = model.Remark,
                ShopID = _WorkContext.ShopID,
                CompID = _WorkContext.CompID
            };

            // Create runs on each header now, so details built in the loop can copy its
            // CreateTime. Each header goes through Create again just before it is saved at the
            // end.
            lossOrder.Create(_WorkContext.User);


            var overflowOrder = new InventoryOrder
            {
                Id = IdWorker.Current.nextId(),
                BillType = (int)BillTypeEnum.OverflowAdjustments,
                BillCode = SingleNumGenerator.GetGenerateBillCodeByAuto(_WorkContext.ConnectString, BillTypeEnum.OverflowAdjustments),
                SupplierID = "",
                TotalMoney = 0,
                Number = 0,
                OutShop = _WorkContext.ShopID,
                InShop = _WorkContext.ShopID,
                Remark = model.Remark,
                ShopID = _WorkContext.ShopID,
                CompID = _WorkContext.CompID
            };

            overflowOrder.Create(_WorkContext.User);


            var normalOrder = new InventoryOrder
            {
                Id = IdWorker.Current.nextId(),
                BillType = (int)BillTypeEnum.ProfitAndLossNormally,
                BillCode = SingleNumGenerator.GetGenerateBillCodeByAuto(_WorkContext.ConnectString, BillTypeEnum.ProfitAndLossNormally),
                SupplierID = "",
                TotalMoney = 0,
                Number = 0,
                OutShop = _WorkContext.ShopID,
                InShop = _WorkContext.ShopID,
                Remark = model.Remark,
                ShopID = _WorkContext.ShopID,
                CompID = _WorkContext.CompID
            };

            normalOrder.Create(_WorkContext.User);

            // These hold the current line's loss or overflow quantity and money only; they are
            // overwritten per line, and the running totals live on the headers.
            decimal overflowMoney = 0;
            decimal lossOverflow = 0;
            decimal lossMoney = 0;
            decimal lossNumber = 0;

            foreach (var item in goodsList)
            {
                // Goods must exist for the company and not be soft-deleted. Unlike StockIn, there
                // is no shop or sharing check here.
                var goodInfo = _GoodsInfoRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == item.Id, true);

                if (goodInfo == null)
                {
                    return new ToResultJson() { status = 0, msg = I18n.T("您要盘点的商品 [" + item.GoodsName + "] 不存在") };
                }
                
                if (goodInfo.IsDelete == 1)
                {
                    return new ToResultJson() { status = 0, msg = I18n.T("您要盘点的商品 [" + item.GoodsName + "] 已删除") };
                }

                Luck.Garvetra.Domain.Entities.GoodsStock goodsStock;
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                    // This spec check matches the spec id and IsDelete 0 within the company, but
                    // not the goods id.
                    var list = _GoodsSpecsRepository.Get(x => x.CompID == _WorkContext.CompID && x.IsDelete == 0 && x.Id == item.SpecsId, null, true);
                    if (list == null || list.Count < 1)
                    {
                        return new ToResultJson() { status = 0, msg = I18n.T("您要盘点的商品 [" + item.GoodsName + "] 不存在或已删除") };
                    }

                    goodsStock = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == item.Id && x.SpecsId == item.SpecsId);

                }
                else
                {
                    goodsStock = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == item.Id);
                }
                // For spec lines, the spec description is added in parentheses so messages name
                // the exact variant counted.
                var goodsName = item.GoodsName;
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                    var specs = _GoodsSpecsRepository.Single(x => x.CompID == _WorkContext.CompID && x.Id == item.SpecsId, true);
                    goodsName = goodsName + "(" + new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(specs.SpecsDetail) + ")";
                }
                
                // A line with no stock row in the caller's shop is rejected; a count never creates
                // stock rows.
                if (goodsStock == null)
                {
                    return new ToResultJson() { status = 0, msg = I18n.T("您要盘点的商品 [" + goodsName + "] 没有入库记录") };
                }
                // item.Qty is the counted quantity and becomes the new recorded quantity in
                // whichever branch applies.
                var oldQty = goodsStock.StockNum;
                // Loss branch. Example: 10 recorded, 7 counted at price 4 gives lossNumber 3 and
                // lossMoney 12, both added to lossOrder. Stock becomes 7, and the log reads Old
                // 10, Change 3, New 7.
                if (oldQty > item.Qty)
                {
                    lossMoney = (oldQty - item.Qty) * item.Price;
                    lossNumber = (oldQty - item.Qty);
                    lossOrder.Number = lossOrder.Number + lossNumber;
                    lossOrder.TotalMoney = lossOrder.TotalMoney + lossMoney;
                    var detailLoss = new InventoryOrderDetail
                    {
                        Id = IdWorker.Current.nextId(),
                        ManType = (int)ManTypeEnum.InventoryAdjustments,
                        BillCode = lossOrder.BillCode,
                        BatchCode = "",
                        CompID = _WorkContext.CompID,
                        GoodsCode = item.GoodsCode,
                        GoodsID = item.Id,
                        GoodsName = item.GoodsName,
                        GoodsPrice = item.Price,
                        Number = lossNumber,
                        ShopID = _WorkContext.ShopID,
                        SpecsId = item.SpecsId,
                        CreateTime = lossOrder.CreateTime,
                        Remark = lossOrder.Remark
                    };

                    // The stock row is overwritten with the counted quantity; its average price is
                    // not touched by a count.
                    goodsStock.StockNum = item.Qty;
                    goodsStock.Modify(_WorkContext.User);
                    _GoodsStockRepository.Update(goodsStock);
                    detailLoss.Create(_WorkContext.User);
                    _InventoryOrderDetailRepository.Create(detailLoss);

                    var logLoss = new GoodsStockChangeLog
                    {
                        ActionType = (int)ChangeTypeEnum.InventoryDefol,
                        Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                        BatchCode = detailLoss.BatchCode,
                        BillCode = lossOrder.BillCode,
                        OldQty = oldQty,//原数量
                        ChangeQty = oldQty - item.Qty,//变化数量
                        NewQty = item.Qty,//变为数量
                        ChangeShopID = _WorkContext.ShopID,
                        ShopID = _WorkContext.ShopID,
                        Remark = I18n.T("商品报损"),
                        SpecsId = item.SpecsId,
                        CompID = _WorkContext.CompID,
                        GoodsID = detailLoss.GoodsID,
                        GoodsName = item.GoodsName,
                        GoodsCode = item.GoodsCode,
                    };
                    logLoss.Create(_WorkContext.User);
                    _GoodsStockChangeLogRepository.Create(logLoss);
                }
                // Overflow mirrors the loss branch. Example: 7 recorded, 10 counted at 4 adds 3
                // units and 12 money to overflowOrder, and the log reads Old 7, Change 3, New 10.
                if (oldQty < item.Qty)
                {
                    overflowMoney = (item.Qty - oldQty) * item.Price;
                    lossOverflow = (item.Qty - oldQty);
                    overflowOrder.Number = overflowOrder.Number + lossOverflow;
                    overflowOrder.TotalMoney = overflowOrder.TotalMoney + overflowMoney;

                    var detailOverflow = new InventoryOrderDetail
                    {
                        Id = IdWorker.Current.nextId(),
                        ManType = (int)ManTypeEnum.OverflowAdjustments,
                        BillCode = overflowOrder.BillCode,
                        BatchCode = "",
                        CompID = _WorkContext.CompID,
                        GoodsCode = item.GoodsCode,
                        GoodsID = item.Id,
                        GoodsName = item.GoodsName,
                        GoodsPrice = item.Price,
                        SpecsId = item.SpecsId,
                        Number = lossOverflow,
                        ShopID = _WorkContext.ShopID,
                        CreateTime = overflowOrder.CreateTime,
                        Remark = overflowOrder.Remark
                    };

                    goodsStock.StockNum = item.Qty;
                    goodsStock.Modify(_WorkContext.User);
                    _GoodsStockRepository.Update(goodsStock);
                    detailOverflow.Create(_WorkContext.User);
                    _InventoryOrderDetailRepository.Create(detailOverflow);
                    var logOverFlow = new GoodsStockChangeLog
                    {
                        ActionType = (int)ChangeTypeEnum.InventoryHappyTreasure,
                        Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                        BatchCode = detailOverflow.BatchCode,
                        BillCode = overflowOrder.BillCode,
                        OldQty = oldQty,//原数量
                        ChangeQty = item.Qty - oldQty,//变化数量
                        NewQty = item.Qty,//变为数量
                        ChangeShopID = _WorkContext.ShopID,
                        ShopID = _WorkContext.ShopID,
                        SpecsId = item.SpecsId,
                        Remark = I18n.T("商品报溢"),
                        CompID = _WorkContext.CompID,
                        GoodsID = detailOverflow.GoodsID,
                        GoodsName = item.GoodsName,
                        GoodsCode = item.GoodsCode,
                    };
                    logOverFlow.Create(_WorkContext.User);
                    _GoodsStockChangeLogRepository.Create(logOverFlow);
                }
                // A matching count still produces a detail with Number 0 and a log with ChangeQty
                // 0 under normalOrder, so every counted line leaves a record. Stock is not updated
                // in this case.
                if (oldQty == item.Qty)
                {

                    var detailNormal = new InventoryOrderDetail
                    {
                        Id = IdWorker.Current.nextId(),
                        ManType = (int)ManTypeEnum.ProfitAndLossNormally,
                        BillCode = normalOrder.BillCode,
                        BatchCode = "",
                        CompID = _WorkContext.CompID,
                        GoodsCode = item.GoodsCode,
                        GoodsID = item.Id,
                        GoodsName = item.GoodsName,
                        GoodsPrice = item.Price,
                        SpecsId = item.SpecsId,
                        Number = 0,
                        ShopID = _WorkContext.ShopID,
                        CreateTime = normalOrder.CreateTime,
                        Remark = normalOrder.Remark
                    };

                    detailNormal.Create(_WorkContext.User);
                    _InventoryOrderDetailRepository.Create(detailNormal);
                    var logNormal = new GoodsStockChangeLog
                    {
                        ActionType = (int)ChangeTypeEnum.StockWarningInventoryNormal,
                        Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                        BatchCode = detailNormal.BatchCode,
                        BillCode = normalOrder.BillCode,
                        OldQty = oldQty,//原数量
                        ChangeQty = 0,//变化数量
                        NewQty = item.Qty,//变为数量
                        ChangeShopID = _WorkContext.ShopID,
                        ShopID = _WorkContext.ShopID,
                        SpecsId = item.SpecsId,
                        Remark = I18n.T("商品调拨正常"),
                        CompID = _WorkContext.CompID,
                        GoodsID = detailNormal.GoodsID,
                        GoodsName = item.GoodsName,
                        GoodsCode = item.GoodsCode,
                    };
                    logNormal.Create(_WorkContext.User);
                    _GoodsStockChangeLogRepository.Create(logNormal);
                }
            }

            // All three headers are saved even when no line fell into their group; such a header
            // carries Number 0 and TotalMoney 0.
            overflowOrder.Create(_WorkContext.User);
            _InventoryOrderRepository.Create(overflowOrder);
            lossOrder.Create(_WorkContext.User);
            _InventoryOrderRepository.Create(lossOrder);
            normalOrder.Create(_WorkContext.User);
            _InventoryOrderRepository.Create(normalOrder);
            // One Commit covers all three headers, every detail, stock update and log; the
            // response codes match the other operations.
            var result = _UnitOfWork.Commit();
            var logresult = (result == true ? 1 : 0);
            CreateLog(model, null, ActionsType.Add, I18n.T("商品盘点"), "", (byte)logresult);
            if (result)
            {
                return new ToResultJson() { status = 1, msg = "000000" };
            }
            return new ToResultJson() { status = 0, msg = "009902" };
        }

        /// <summary>
        /// 商品退货
        /// </summary>
        public ToResultJson ReturnStock(ProfitDto model, List<StockInGoodListDto> goodsList)
        {
            // Returns have no duplicate-request guard. Header totals come straight from the
            // request's Money and Qty, and the header is staged before any line is checked.
            var returnOrder = new InventoryOrder
            {
                Id = IdWorker.Current.nextId(),
                BillType = (int)BillTypeEnum.ReturnGoods,
                BillCode = SingleNumGenerator.GetGenerateBillCodeByAuto(_WorkContext.ConnectString, BillTypeEnum.ReturnGoods),
                SupplierID = "",
                TotalMoney = goodsList.Sum(x => x.Money),
                Number = goodsList.Sum(x => x.Qty),
                OutShop = _WorkContext.ShopID,
                InShop = _WorkContext.ShopID,
                Remark = model.Remark,
                ShopID = _WorkContext.ShopID,
                CompID = _WorkContext.CompID
            };

            returnOrder.Create(_WorkContext.User);
            _InventoryOrderRepository.Create(returnOrder);


            foreach (var item in goodsList)
            {
                Luck.Garvetra.Domain.Entities.GoodsStock goodsStock;
                // The stock lookup uses the same spec or no-spec rule as the transfer's sending
                // side, in the caller's shop.
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                    goodsStock = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == item.Id && x.SpecsId == item.SpecsId);
                }
                else
                {
                    goodsStock = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == item.Id);
                }
                var goodName = item.GoodsName;
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                    var specs = _GoodsSpecsRepository.Single(x => x.CompID == _WorkContext.CompID && x.Id == item.SpecsId, true);
                    goodName = goodName + "(" + new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(specs.SpecsDetail) + ")";
                }
                // Checks run in this order: missing stock row, non-positive quantity, then
                // quantity above stock. Example: 3 on hand and 5 returned is rejected; returning 3
                // leaves 0.
                if (goodsStock == null)
                {
                    return new ToResultJson() { status = 0, msg = I18n.T("您要退货的商品 [" + goodName + "] 没有入库记录") };
                }
                if (item.Qty <= 0)
                {
                    return new ToResultJson() { status = 0, msg = I18n.T("您要退货的商品 [" + goodName + "] 数量要大于0") };
                }
                // Unlike ProfitLoss, the goods table is not consulted here; the stock row alone
                // proves the goods are held.
                var oldQty = goodsStock.StockNum;
                if (oldQty < item.Qty)
                {
                    return new ToResultJson() { status = 0, msg = I18n.T("您要退货的商品 [" + goodName + "] 数量大于库存") };
                }
                var detail = new InventoryOrderDetail
                {
                    Id = IdWorker.Current.nextId(),
                    ManType = (int)ManTypeEnum.ReturnGoods,
                    BillCode = returnOrder.BillCode,
                    BatchCode = "",
                    CompID = _WorkContext.CompID,
                    GoodsCode = item.GoodsCode,
                    GoodsID = item.Id,
                    GoodsName = item.GoodsName,
                    GoodsPrice = item.Price,
                    Number = item.Qty,
                    SpecsId = item.SpecsId,
                    ShopID = _WorkContext.ShopID,
                    CreateTime = returnOrder.CreateTime,
                    Remark = returnOrder.Remark
                };


                // Stock is reduced by the returned quantity, and its average price is left
                // unchanged.
                goodsStock.StockNum = oldQty - item.Qty;
                goodsStock.Modify(_WorkContext.User);
                _GoodsStockRepository.Update(goodsStock);

                detail.Create(_WorkContext.User);
                _InventoryOrderDetailRepository.Create(detail);

                var log = new GoodsStockChangeLog
                {
                    ActionType = (int)ChangeTypeEnum.ReturnOut,
                    Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                    BatchCode = "",
                    BillCode = returnOrder.BillCode,
                    OldQty = oldQty,//原数量
                    ChangeQty = item.Qty,//变化数量
                    NewQty = oldQty - item.Qty,//变为数量
                    ChangeShopID = _WorkContext.ShopID,
                    ShopID = _WorkContext.ShopID,
                    SpecsId = item.SpecsId,
                    Remark = I18n.T("商品退货"),
                    CompID = _WorkContext.CompID,
                    GoodsID = detail.GoodsID,
                    GoodsName = item.GoodsName,
                    GoodsCode = item.GoodsCode,
                };
                // The return log has an empty batch, with NewQty = OldQty − ChangeQty, in the
                // caller's shop.
                log.Create(_WorkContext.User);
                _GoodsStockChangeLogRepository.Create(log);


            }

            // One Commit covers the return header and every line's detail, stock update and log;
            // CreateLog then records the outcome.
            var result = _UnitOfWork.Commit();
            var logresult = (result == true ? 1 : 0);
            CreateLog(model, null, ActionsType.Add, I18n.T("商品退货"), "", (byte)logresult);
            if (result)
            {
                return new ToResultJson() { status = 1, msg = "000000" };
            }
            return new ToResultJson() { status = 0, msg = "009902" };
        }

        #region  进销存报表
        /// <summary>
        /// 商品入库/出库明细表
        /// </summary>
        public void GetStockInOrOutDetailByPaged()
        {
        }
        /// <summary>
        /// 商品调拨明细表
        /// </summary>
        public void GetStockTransferDetailByPaged()
        {

        }
        /// <summary>
        /// 商品盘点统计表
        /// </summary>
        public void GetStockTakingDetailByPaged()
        {

        }
        /// <summary>
        /// 进销存月统计表
        /// </summary>
        public void GetStockTakingStatisticalByPaged()
        {

        }
        #endregion

        /// <summary>
        /// 进销存明细表
        /// </summary>
        public void GetStockTransferStatisticalByPaged()
        {
        }

    }


}
