/*
 * Handles restaurant orders for the current company and shop: it lists them a page at a time and
 * moves one order through its kitchen steps. The list method builds a MySQL filter from the search
 * input and reads one page plus a total row count through the Dapper helper. It then recomputes
 * each row's amount from its detail lines. The status method loads the order, changes stock when
 * an order is accepted or cancelled, and sets the new kitchen and payment status. For a paid order
 * being cancelled it calls the refund, then commits everything through the shared unit of work and
 * writes an order log.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Garvetra.Domain;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.Domain.Repository;
    using Luck.Garvetra.Core;
    using Luck.Server.Application;
    using Luck.Garvetra.DTO.Restaurant;
    using System.Collections.Generic;
    using System.Linq;
    using Luck.Garvetra.DTO;
    using MySql.Data.MySqlClient;
    using System.Data;
    
    public partial class RestaurantOrderDetailService : BusinessService
	{
        
        /// <summary>
        /// All three repositories are built on the unit of work's write and read contexts, so their
        /// changes are saved by the same _UnitOfWork.Commit call.
        /// </summary>
        private readonly IRestaurantOrderDetailRepository _IRestaurantOrderDetailRepository;
        private readonly IOrderLogRepository _IOrderLogRepository;
        private readonly IGoodsInfoRepository _IGoodsInfoRepository;
        
        public RestaurantOrderDetailService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _IRestaurantOrderDetailRepository = new RestaurantOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IOrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IGoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取餐饮订单列表
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson GetRestaurantOrderLogPage(SearchRestaurantOrderLogPageDto inputDto)
        {
            //数据
            var strWhere = new System.Text.StringBuilder();

            // These three conditions are always present, so every later clause can start with
            // "and".
            strWhere.Append(" a.ShopId=@ShopId ");
            strWhere.Append(" and a.CompID=@CompID ");
            strWhere.Append(" and a.Isdelete=0 ");

            // A negative RestaurantStatus means no kitchen-status filter, and only the
            // OrderFlag/Status combinations and exclusions below apply.
            if (inputDto.RestaurantStatus >= 0)
            {
                // Filter value 3 selects rows whose RestaurantStatus is 3 or 4 or whose Status is
                // 6 to 9, and skips the OrderFlag/Status combinations used by the other branch.
                if (inputDto.RestaurantStatus == 3)
                {
                    strWhere.AppendFormat(" AND (a.RestaurantStatus in (3,4) or a.Status in (6,7,8,9)) ");
                }
                else
                {
                    // Any other non-negative value must match RestaurantStatus exactly. The value
                    // is an integer, so it is formatted straight into the SQL.
                    strWhere.AppendFormat(" AND a.RestaurantStatus={0} ", inputDto.RestaurantStatus);
                    strWhere.Append(" and ((a.OrderFlag=0&&a.Status=4) or (a.OrderFlag=1&&(a.Status=1 or a.Status=4)) or a.OrderFlag=2) ");

                    //状态为已支付
                    strWhere.Append(" and a.Status<>5 and a.RestaurantStatus<>3 and a.RestaurantStatus<>4 ");
                }
            }
            else
            {
                strWhere.Append(" and ((a.OrderFlag=0&&a.Status=4) or (a.OrderFlag=1&&(a.Status=1 or a.Status=4)) or a.OrderFlag=2) ");

                //状态为已支付
                strWhere.Append(" and a.Status<>5 and a.RestaurantStatus<>3 and a.RestaurantStatus<>4 ");
            }

            // Key is matched exactly against CallNo and DeskNo and as a substring against BillCode
            // and OrderCode.
            if (!string.IsNullOrWhiteSpace(inputDto.Key))
            {
                strWhere.Append(" AND (a.CallNo=@Key or a.DeskNo=@Key or a.BillCode like @KeyLike or a.OrderCode like @KeyLike) ");
            }

            // The offset is (Page - 1) * PageSize. For example, Page 3 with PageSize 20 gives
            // LIMIT 40,20. Page 0 or below starts at offset 0.
            var Limit = string.Format(" LIMIT {0},{1}  ", inputDto.Page <= 0 ? 0 : (inputDto.Page - 1) * inputDto.PageSize, inputDto.PageSize);
            // The two statements run together. SQL_CALC_FOUND_ROWS lets the following SELECT
            // FOUND_ROWS() return the count the first query would have had without LIMIT, which is
            // the total for paging.
            var sql = string.Format(@"select SQL_CALC_FOUND_ROWS a.Id OrderId,a.BillCode,a.TotalMoney,a.Status,a.DeskNo,a.CallNo,a.RestaurantStatus,a.CreateTime,a.OrderFlag from tbl_restaurant_order_log a 
                                        where {0} order by a.CreateTime desc {1};SELECT FOUND_ROWS() as total;", strWhere.ToString(), Limit);

            // KeyLike wraps Key in % signs for the LIKE clauses, while Key itself is used for the
            // exact matches.
            var parameters = new
            {
                ShopId = _WorkContext.ShopID,
                CompID = _WorkContext.CompID,
                Key = inputDto.Key,
                KeyLike = "%" + inputDto.Key + "%"
            };

            int totalCount = 0;
            // GetPaged receives both statements and the parameter object and fills totalCount
            // through its out argument.
            var List = _GarvetraDapperHelper.Instance.GetPaged<RestaurantOrderLogDto>(sql, out totalCount, parameters);
            if (List != null && List.Any())
            {
                foreach (var item in List)
                {
                    item.TotalMoney = _IRestaurantOrderDetailRepository.GetAll(true).Where(it => it.RestaurantOrderId == item.OrderId).Select(it => it.Quanity * it.Price).DefaultIfEmpty().Sum();
                }
            }

            return new ToResultJson
            {
                code = "000000",
                data = new { Rows = List, Total = totalCount },
                msg = "操作成功",
                status = 1
            };
        }

        /// <summary>
        /// 餐饮状态更新
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="optType">1 接单 2 备餐 3 派送 4 取餐 5 撤单</param>
        /// <returns></returns>
        public ToResultJson RestaurantOrderOptStatus(string orderId, string optType, out RestaurantOrderLog orderLog)
        {
            // The order is found only within the caller's company and shop. A null result falls
            // through to the "信息不存在" reply at the end.
            var model = _RestaurantOrderLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.Id == orderId);
            // orderLog is assigned before any branch, so the caller receives the loaded order (or
            // null) even on the early error returns.
            orderLog = model;

            var result = new ToResultJson();

            if (model != null)
            {
                // The status is captured before the optType branches change model.Status. Both the
                // stock return and the refund check below depend on the value from before this
                // call.
                var previousStatus = model.Status;

                #region 接单 扣除库存
                ///接单 扣除库存
                if (optType == "1")
                {
                    // Change logs and stock rows are only collected inside the loop. They are
                    // handed to the repositories after every line has passed its checks.
                    var goodsStockChangeLogList = new List<GoodsStockChangeLog>();
                    var goodsStockinfo = new List<GoodsStock>();
                    var errMsg = string.Empty;

                    //菜品库存扣除
                    var orderDetailList = _IRestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.RestaurantOrderId == model.Id);

                    if (orderDetailList != null && orderDetailList.Any())
                    {
                        // Only lines with GoodsType 1 touch stock. Other detail lines are ignored
                        // by this stock step.
                        var goodsIds = orderDetailList.Where(it => it.GoodsType == 1).Select(it => it.GoodsID).ToList();

                        if (goodsIds != null && goodsIds.Any())
                        {
                            // A single query loads the stock rows of all those goods for this
                            // shop. Each line then looks up its row in that list.
                            var goodsStockList = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && goodsIds.Contains(p.GoodsID), null, false);

                            foreach (var detail in orderDetailList.Where(it => it.GoodsType == 1))
                            {
                                // When the same GoodsID appears on several lines, each line
                                // uses its own quantity and they share the same stock row.
                                var item = detail.GoodsID;

                                GoodsStock stock = null;
                                if (goodsStockList != null && goodsStockList.Any())
                                {
                                    stock = goodsStockList.FirstOrDefault(p => p.GoodsID == item);
                                }

                                // A line whose goods have no stock row in this shop stops the
                                // loop. Lines already processed are not written because of the
                                // early return below.
                                if (stock == null)
                                {
                                    errMsg = detail.GoodsName + "在该店无库存";
                                    break;
                                }

                                // The check runs against the in-memory StockNum, which earlier
                                // lines for the same goods have already lowered. With stock 5 and
                                // two lines of 3, the first line leaves 2 and the second fails
                                // with "库存不足".
                                if (stock.StockNum < detail.Quanity)
                                {
                                    errMsg = detail.GoodsName + "在该店库存不足";
                                    break;
                                }

                                // OldQty records the stock before this line's deduction, so a run
                                // of logs for one goods chains from one line's NewQty to the next
                                // line's OldQty.
                                var goodsStockChangeLog = new GoodsStockChangeLog
                                {
                                    Id = IdWorker.Current.nextId(),
                                    BillCode = orderId,
                                    ActionType = (int)StockChangeType.点餐出库,
                                    GoodsID = item,
                                    GoodsCode = detail.GoodsCode,
                                    GoodsName = detail.GoodsName,
                                    BatchCode = "0",
                                    ShopID = stock.ShopID,
                                    ChangeShopID = _WorkContext.ShopID,
                                    Remark = I18n.T("点餐出库", "zh_CN"),
                                    OldQty = stock.StockNum,
                                    ChangeQty = detail.Quanity,
                                    SpecsId = ""
                                };

                                // NewQty is stock minus the line quantity, for example 10 - 3 = 7.
                                // That value is also written back to the stock row.
                                goodsStockChangeLog.NewQty = stock.StockNum - detail.Quanity;
                                stock.StockNum = goodsStockChangeLog.NewQty;
                                goodsStockChangeLog.Create(_WorkContext.User);

                                goodsStockChangeLogList.Add(goodsStockChangeLog);
                                // A stock row shared by several lines is added once per line, so
                                // it is passed to Update more than once with its final value.
                                goodsStockinfo.Add(stock);
                            }
                        }
                    }

                    // On a stock error the method returns code 000001 before any status change,
                    // repository write or commit.
                    if (!string.IsNullOrWhiteSpace(errMsg))
                    {
                        var resultNo = new ToResultJson
                        {
                            code = "000001",
                            msg = errMsg,
                            status = 0
                        };

                        return resultNo;
                    }

                    //写记录
                    if (goodsStockChangeLogList != null && goodsStockChangeLogList.Any())
                    {
                        // No Commit happens here. The logs and stock updates are saved by the
                        // Commit that follows the status update further down.
                        _GoodsStockChangeLogRepository.Create(goodsStockChangeLogList);
                    }

                    if (goodsStockinfo != null && goodsStockinfo.Any())
                    {
                        foreach (var item in goodsStockinfo)
                        {
                            _GoodsStockRepository.Update(item);
                        }
                    }
                }
                #endregion

                #region 定状态 赋值状态
                //接单
                if (optType == "1")
                {
                    // Accepting an order sets 制作中 first. The config lookup below can replace it
                    // with 备餐中.
                    model.RestaurantStatus = (int)RestaurantOrderStatus.制作中;

                    //按堂食或非堂食读取配置
                    RestaurantConfig restaurantConfigInfo = null;
                    // An order with a DeskNo reads config 1, and an order without one reads config
                    // 0.
                    if (!string.IsNullOrWhiteSpace(model.DeskNo))
                    {
                        restaurantConfigInfo = new RestaurantConfigService(_WorkContext).FindRestaurantConfigInfo(1);
                    }
                    else
                    {
                        restaurantConfigInfo = new RestaurantConfigService(_WorkContext).FindRestaurantConfigInfo(0);
                    }

                    //备餐配置打开
                    if (restaurantConfigInfo.DiningMode == 1)
                    {
                        model.RestaurantStatus = (int)RestaurantOrderStatus.备餐中;
                    }
                }
                else if (optType == "2")
                {
                    model.RestaurantStatus = (int)RestaurantOrderStatus.备餐中;
                }
                else if (optType == "3")
                {
                    model.RestaurantStatus = (int)RestaurantOrderStatus.派送中;
                    // A paid order is completed only when it is not merged into another order,
                    // meaning UnionOrderId is empty or equals its own Id.
                    if (model.Status == (int)OrderStatus.已付款 && (model.Id == model.UnionOrderId || string.IsNullOrWhiteSpace(model.UnionOrderId)))
                    {
                        model.Status = (int)OrderStatus.已完成;
                    }
                }
                //取餐
                else if (optType == "4")
                {
                    model.RestaurantStatus = (int)RestaurantOrderStatus.已取餐;
                    // Picking up follows the same rule as delivery: only a paid, non-merged order
                    // moves to 已完成.
                    if (model.Status == (int)OrderStatus.已付款 && (model.Id == model.UnionOrderId || string.IsNullOrWhiteSpace(model.UnionOrderId)))
                    {
                        model.Status = (int)OrderStatus.已完成;
                    }
                }
                //撤单
                else if (optType == "5")
                {
                    //如果合单 讲统一订单的关闭其他订单
                    model.Status = (int)OrderStatus.已取消;

                    // Every other order in the company whose UnionOrderId points at this order is
                    // cancelled as well. The stock return below covers only this order's own
                    // detail lines.
                    var orderUnionList = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.UnionOrderId == model.Id && p.Id != model.Id);
                    foreach (var item in orderUnionList)
                    {
                        //如果是合单 通过订单
                        item.Status = (int)OrderStatus.已取消;
                        _RestaurantOrderLogRepository.Update(item);
                    }
                }
                #endregion

                #region 撤单与取消 库存扣回
                // Stock is returned on cancel, step 5, when the order had been accepted and was not
                // already 已取消.
                if (optType == "5" && previousStatus != (int)OrderStatus.已取消 && (model.RestaurantStatus == (int)RestaurantOrderStatus.制作中 || model.RestaurantStatus == (int)RestaurantOrderStatus.备餐中 || model.RestaurantStatus == (int)RestaurantOrderStatus.派送中 || model.RestaurantStatus == (int)RestaurantOrderStatus.已取餐))
                {
                    if (model.Status == (int)OrderStatus.已取消)
                    {
                        var goodsStockChangeLogList = new List<GoodsStockChangeLog>();
                        var goodsStockinfo = new List<GoodsStock>();
                        var errMsg = string.Empty;

                        //菜品库存扣除
                        var orderDetailList = _IRestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.RestaurantOrderId == model.Id);

                        if (orderDetailList != null && orderDetailList.Any())
                        {
                            var goodsIds = orderDetailList.Where(it => it.GoodsType == 1).Select(it => it.GoodsID).ToList();

                            if (goodsIds != null && goodsIds.Any())
                            {
                                var goodsStockList = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && goodsIds.Contains(p.GoodsID), null, false);

                                foreach (var detail in orderDetailList.Where(it => it.GoodsType == 1))
                                {
                                    var item = detail.GoodsID;

                                    GoodsStock stock = null;
                                    if (goodsStockList != null && goodsStockList.Any())
                                    {
                                        stock = goodsStockList.FirstOrDefault(p => p.GoodsID == item);
                                    }

                                    // A line whose goods have no stock row stops the return for
                                    // the whole order. There is no shortage check because stock is
                                    // only increased.
                                    if (stock == null)
                                    {
                                        errMsg = detail.GoodsName + "在该店无库存";
                                        break;
                                    }

                                    var goodsStockChangeLog = new GoodsStockChangeLog
                                    {
                                        Id = IdWorker.Current.nextId(),
                                        BillCode = orderId,
                                        ActionType = (int)StockChangeType.点餐入库,
                                        GoodsID = item,
                                        GoodsCode = detail.GoodsCode,
                                        GoodsName = detail.GoodsName,
                                        BatchCode = "0",
                                        ShopID = stock.ShopID,
                                        ChangeShopID = _WorkContext.ShopID,
                                        Remark = I18n.T("点餐撤单入库", "zh_CN"),
                                        OldQty = stock.StockNum,
                                        ChangeQty = detail.Quanity,
                                        SpecsId = ""
                                    };

                                    // NewQty adds the line quantity back, for example 7 + 3 = 10.
                                    // The change log is tagged 点餐入库.
                                    goodsStockChangeLog.NewQty = stock.StockNum + detail.Quanity;
                                    stock.StockNum = goodsStockChangeLog.NewQty;
                                    goodsStockChangeLog.Create(_WorkContext.User);

                                    goodsStockChangeLogList.Add(goodsStockChangeLog);
                                    goodsStockinfo.Add(stock);
                                }
                            }
                        }

                        // A failed return replies with code 000001 before the refund and the
                        // commit, so the order stays uncancelled in storage.
                        if (!string.IsNullOrWhiteSpace(errMsg))
                        {
                            var resultNo = new ToResultJson
                            {
                                code = "000001",
                                msg = errMsg,
                                status = 0
                            };

                            return resultNo;
                        }

                        //写记录
                        if (goodsStockChangeLogList != null && goodsStockChangeLogList.Any())
                        {
                            _GoodsStockChangeLogRepository.Create(goodsStockChangeLogList);
                        }

                        if (goodsStockinfo != null && goodsStockinfo.Any())
                        {
                            foreach (var item in goodsStockinfo)
                            {
                                _GoodsStockRepository.Update(item);
                            }
                        }
                    }
                }
                #endregion

                // A paid order that is being cancelled calls the refund first, and a failed refund
                // returns before anything is committed.
                if (optType == "5" && previousStatus == (int)OrderStatus.已付款)
                {
                    // The refund is keyed by the order's OpenID and OrderId. A result with status
                    // 0 is returned as is, and the staged stock and status changes are not
                    // committed.
                    result = RestaurantCancelOrderRefund(model.OpenID, model.OrderId);

                    if (result.status == 0)
                    {
                        return result;
                    }
                }

                _RestaurantOrderLogRepository.Update(model);
                // One Commit saves the order status, the merged orders, the stock rows and the
                // change logs. Success gives status 1 with code 000000, and failure gives status 0
                // with code 009902.
                result = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");

                // The log is written after the commit whatever its outcome, and it records the
                // commit's status as a byte.
                CreateLog(orderLog, model, ActionsType.修改, I18n.T("餐饮状态", "zh_CN"), I18n.T("餐饮状态", "zh_CN"), (byte)result.status);
            }
            else
            {
                // No order matched the id in this company and shop, so nothing is changed or
                // logged.
                result = new ToResultJson
                {
                    code = "000001",
                    msg = "信息不存在",
                    status = 0
                };
            }

            return result;
        }
    }
}
