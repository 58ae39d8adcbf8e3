/*
 * Records kitchen-ticket print requests for restaurant orders and gathers the data a kitchen
 * ticket is printed from. RestaurantBackKitchenPrint loads the restaurant order for the current
 * company, refuses it when nothing printable remains, and inserts a not-yet-printed log row.
 * CreateRestaurantTicketMsg reloads the order, merges it with its order log, payments, dish rows,
 * flavors, combo components and goods classes, and then calls GetRestaurantTicketTemplateMsg to
 * fill in the shop's kitchen template. AddBackKitchenPrintLog only builds a log entity in memory
 * and does not save it. Every query is MySQL text built with string.Format, and the caller's order
 * id goes through EscapeSqlValue first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Extensions;
using Luck.Garvetra.Data;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 餐厅后厨打印
    /// </summary>
    public class RestaurantBackKitchenPrintService : ServiceBase
    {
        /// <summary>
        /// Helper on the read-log connection string, built once per service instance.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// Helper on the main connection string; every query and insert in this class goes through
        /// this one.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperWriteHelper;


        public RestaurantBackKitchenPrintService(ChainWorkContext workContext) : base(workContext)
        {
            // Both helpers take their connection strings from the work context, so a service
            // instance stays tied to the context it was created with.
            this._GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, this._WorkContext.ReadLogConnectString);
            this._GarvetraDapperWriteHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, this._WorkContext.ConnectString);
        }

        /// <summary>
        /// SQL字符串值转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Null is returned as null. Otherwise each backslash is doubled, then each single
            // quote is doubled, so a value like O'Neil\x becomes O''Neil\\x before it is placed
            // inside a quoted literal.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 添加点餐打印小票记录
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public RestaurantBackKitchenPrintLog AddBackKitchenPrintLog(RestaurantOrderLog order)
        {
            // The entity gets a fresh IdWorker id, PrintType OrderSubmit and the not-printed
            // state. Its creator and company come from the order itself, not from the work context
            // as in RestaurantBackKitchenPrint.
            var model = new RestaurantBackKitchenPrintLog()
            {
                Id = Luck.Garvetra.Core.IdWorker.Current.nextId().ToLong(),
                OrderID = order.OrderId,
                RestaurantOrderId = order.Id,
                RestaurantUnionOrderId = order.UnionOrderId,
                PrintType = (int)BackKitchenPrintType.OrderSubmit,
                PrintState = (int)RestaurantBackKitchenPrintState.notprint,
                OrderOperatorID = order.CreateUid,
                CreateUid = order.CreateUid,
                CreateTime = DateTime.Now.ToLongValue(),
                ShopID = order.ShopID,
                CompID = order.CompID
            };

            return model;
        }

        #region 点餐打印小票相关
        /// <summary>
        /// 后厨打印小票
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson RestaurantBackKitchenPrint(string orderId,string type = "0")
        {
            // The lookup is limited to the context's CompID, so an id that belongs to another
            // company is treated as not found.
            var order = _GarvetraDapperWriteHelper.Instance.Single<RestaurantOrderLog>(string.Format("select * from tbl_restaurant_order_log where Id='{0}' and CompID={1} ", EscapeSqlValue(orderId),_WorkContext.CompID));
            if (order == null)
            {
                var logstr = string.Format("扫码点餐打印--点餐订单信息不存在,orderId={0},compId={1}", orderId, _WorkContext.CompID);
                LoggerHelper.Redis(logstr);
                return new ToResultJson(0, "009905", "点餐订单信息不存在");
            }
            //已退完的订单不用打印菜品
            if (type == ((int)BackKitchenPrintType.OrderSubmit).ToStrOrDefault())
            {
                var details = _GarvetraDapperWriteHelper.Instance.Get<RestaurantOrderDetail>(string.Format("select * from tbl_restaurant_order_detail where RestaurantOrderId='{0}' and CompID={1} ", order.Id, _WorkContext.CompID));
                // Only rows with a positive quantity count as printable. An order with no detail
                // rows at all is refused the same way as one whose dishes were all returned.
                if (!details.Where(p => p.Quanity > 0).Any())
                {
                    var logstr = string.Format("扫码点餐打印--该订单商品已退完,orderId={0},compId={1}", orderId, _WorkContext.CompID);
                    LoggerHelper.Redis(logstr);
                    return new ToResultJson(0, "990305", "该订单商品已退完");
                }
            }
            else if (type == ((int)BackKitchenPrintType.AddMenu).ToStrOrDefault())
            {
                // For add-on prints the order status is checked instead of the dish quantities.
                // Refund and SKCancel both get the same refused response.
                if (order.RestaurantStatus == (int)RestaurantOrderStatus.Refund || order.RestaurantStatus == (int)RestaurantOrderStatus.SKCancel)
                {
                    var logstr = string.Format("扫码点餐打印--该订单商品已退完,orderId={0},compId={1}", orderId, _WorkContext.CompID);
                    LoggerHelper.Redis(logstr);
                    return new ToResultJson(0, "990305", "该订单商品已退完");
                }
            }
            var result = new ToResultJson(1, "000000", "操作成功");
            // The stored PrintType is the caller's type string parsed to an int. CreateUid is the
            // current user, while OrderOperatorID stays the order's creator.
            var sql = SqlDbTool.GetInsertSql(new RestaurantBackKitchenPrintLog()
            {
                Id = Luck.Garvetra.Core.IdWorker.Current.nextId().ToLong(),
                OrderID = order.OrderId,
                RestaurantOrderId = order.Id,
                RestaurantUnionOrderId = order.UnionOrderId,
                PrintType = type.ToInt(),
                PrintState = (int)RestaurantBackKitchenPrintState.notprint,
                OrderOperatorID = order.CreateUid,
                CreateUid = _WorkContext.UID,
                CreateTime = DateTime.Now.ToLongValue(),
                ShopID = order.ShopID,
                CompID = _WorkContext.CompID
            }, "tbl_restaurant_backkitchen_printlog", "*", true);
            var list = new List<string>();
            list.Add(sql);
            //添加点餐后厨打印小票记录
            if (_GarvetraDapperWriteHelper.Instance.Execute(list) <= 0)
            {
                var logstr = string.Format("扫码点餐打印--添加点餐后厨打印小票记录失败,sql={0}", sql);
                LoggerHelper.Redis(logstr);
                result = new ToResultJson(0, "009901");
            }
            return result;
        }

        /// <summary>
        /// 获取点餐打印消息
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public TicketMsgDto CreateRestaurantTicketMsg(string orderId, int type)
        {
            // Returns null when the order is missing, so callers must check for null before using
            // the result.
            var order = _GarvetraDapperWriteHelper.Instance.Single<RestaurantOrderLog>(string.Format("select * from tbl_restaurant_order_log where Id='{0}' and CompID={1} ", EscapeSqlValue(orderId), _WorkContext.CompID));
            if (order == null)
            {
                return null;
            }
            var result = new TicketMsgDto();

            //获取订单信息
            var orderlog = _GarvetraDapperWriteHelper.Instance.Single<OrderLog>(string.Format("select * from tbl_order_log where Id='{0}' and CompID={1} ", order.OrderId, _WorkContext.CompID));

            var orderModel = new OrderLogPrintOutputDto()
            {
                Type = type == 2 ? (int)BackKitchenPrintType.OrderSubmit : -1,
                BillCode = order.BillCode,
                ShopName = _WorkContext.ShopName,
                OrderMain = order.UnionOrderId != order.Id && order.OrderFlag==(int)OrderFlag.加菜 ? (int)AddMenuFlag.加菜信息 : (int)AddMenuFlag.订单信息,
                ActivityAmount = orderlog != null ? orderlog.ActivityAmount : 0,
                CouponAmount = orderlog != null ? orderlog.CouponAmount : 0,
                SingleAmount = orderlog != null ? orderlog.SingleAmount : 0,
                ZeroAmount = orderlog != null ? orderlog.ZeroAmount : 0,
                Remark = order.Remark,
            };
            if (orderlog != null)
            {
                orderModel.IsResting = orderlog.IsResting;
            }
            if (orderModel.OrderMain != (int)AddMenuFlag.订单信息)
            {
                orderModel.ShopName += "(加菜单)";
            }
            //获取支付类型
            var payments = _GarvetraDapperWriteHelper.Instance.Get<OrderPayment>(string.Format("select * from tbl_order_payment where OrderID='{0}' and CompID={1} ", order.OrderId, _WorkContext.CompID));
            // Payments whose code has no match in this list are left off the ticket.
            var paytypes = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            var orderpayments = new List<OrderPaymentPrintOutputDto>();
            foreach (var item in payments)
            {
                var paytype = paytypes.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                if (paytype != null)
                {
                    var name = paytype.PaymentName;
                    //暂不区分微信线上下支付
                    if (paytype.PaymentCode == "002" || paytype.PaymentCode == "003")
                    {
                        if (!name.Contains("支付"))
                        {
                            name += "支付";
                        }
                    }
                    orderpayments.Add(new OrderPaymentPrintOutputDto()
                    {
                        PaymentName = name,
                        PayAmount = item.PayAmount.RemoveZeroNum(),
                        PayContent = item.PayContent
                    });
                }
            }
            orderModel.Payments = orderpayments;
            result.order = orderModel;

            var detailsql = "";
            // Type 1 selects only the add-on rows in the union group, excluding rows whose own
            // order is the group head. Type 2 selects the order's own rows for base or 退菜 orders
            // and the whole union group for 加菜 orders. Any other type selects the order's own
            // rows. Every variant keeps only positive quantities under the same OrderID.
            if (type == 1)
            {
                detailsql = string.Format(@" select * from tbl_restaurant_order_detail where Quanity>0 and RestaurantOrderId!=RestaurantUnionOrderId and RestaurantUnionOrderId='{0}' and CompID={1} and OrderID='{2}' ", order.UnionOrderId, _WorkContext.CompID, order.OrderId);
            }
            else if (type == 2)
            {
                if (order.OrderFlag == (int)OrderFlag.BaseOrder || order.OrderFlag == (int)OrderFlag.退菜)
                {
                    detailsql = string.Format(@" select * from tbl_restaurant_order_detail where Quanity>0 and RestaurantOrderId='{0}' and CompID={1} and OrderID='{2}' ", order.Id, _WorkContext.CompID, order.OrderId);
                }
                else if (order.OrderFlag == (int)OrderFlag.加菜)
                {
                    detailsql = string.Format(@" select * from tbl_restaurant_order_detail where Quanity>0 and RestaurantUnionOrderId='{0}' and CompID={1} and OrderID='{2}' ", order.UnionOrderId, _WorkContext.CompID, order.OrderId);
                }
            }
            else
            {
                detailsql = string.Format(@" select * from tbl_restaurant_order_detail where Quanity>0 and RestaurantOrderId='{0}' and CompID={1} and OrderID='{2}' ", order.Id, _WorkContext.CompID, order.OrderId);
            }
            //获取订单菜品
            var orderdetails = new List<RestaurantOrderDetail>();
            // With type 2 and any other order flag the SQL stays empty, so the ticket gets no
            // dishes.
            if (!string.IsNullOrWhiteSpace(detailsql))
            {
                orderdetails = _GarvetraDapperWriteHelper.Instance.Get<RestaurantOrderDetail>(detailsql);
            }

            var details = new List<OrderDetailPrintOutputDto>();
            if (orderdetails != null && orderdetails.Any())
            {
                // Flavors are loaded once for the whole OrderID and matched to dish rows in memory
                // by OrderDetailID.
                var orderflavors = _GarvetraDapperWriteHelper.Instance.Get<OrderDetailGoodsFlavor>(string.Format("select * from tbl_order_detail_goodsflavor where OrderID='{0}' and CompID={1} ", order.OrderId, _WorkContext.CompID));
                //获取套餐下的商品
                var comboGoodsDetails = new List<ComboGoodsDetail>();
                var combogoodsids = orderdetails.Where(p => p.GoodsType == (int)GoodsType.Combo).Select(p => p.GoodsID).Distinct().ToList();
                if (combogoodsids != null && combogoodsids.Any())
                {
                    // Join with "','" and the surrounding quotes produce an IN list; ids X and Y
                    // become 'X','Y'.
                    var ids = combogoodsids.Join("','");
                    comboGoodsDetails = _GarvetraDapperWriteHelper.Instance.Get<ComboGoodsDetail>(string.Format("select * from tbl_combo_detail where CompID={0} and ComboID in('{1}')", _WorkContext.CompID, ids));
                }
                //获取非组合商品
                var goodsids = orderdetails.Where(p => p.GoodsType != (int)GoodsType.Combo).Select(p => p.GoodsID).ToList();
                //获取套餐下的商品
                if (goodsids == null)
                {
                    goodsids = new List<string>();
                }
                if (comboGoodsDetails != null && comboGoodsDetails.Any())
                {
                    var comgoodsids = comboGoodsDetails.Select(p => p.GoodsID).ToList();
                    if (comgoodsids != null && comgoodsids.Any())
                    {
                        goodsids.AddRange(comgoodsids);
                    }
                }
                goodsids = goodsids.Distinct().ToList();
                var goodsInfos = new List<GoodsInfo>();
                if (goodsids != null && goodsids.Any())
                {
                    var ids = goodsids.Join("','");
                    goodsInfos = _GarvetraDapperWriteHelper.Instance.Get<GoodsInfo>(string.Format("select * from tbl_goods where CompID={0} and Id in('{1}')", _WorkContext.CompID, ids));
                }

                //数据组合
                foreach (var item in orderdetails)
                {
                    //组合菜品
                    if (item.GoodsType == (int)GoodsType.Combo)
                    {
                        // A combo with no rows in tbl_combo_detail adds no ticket lines at all.
                        if (comboGoodsDetails.Any(p => p.ComboID == item.GoodsID))
                        {
                            foreach (var itm in comboGoodsDetails.Where(p => p.ComboID == item.GoodsID).ToList())
                            {
                                // Each combo component becomes its own line. Number is the ordered
                                // quantity times the component quantity, so 2 combos holding 3 of
                                // a component print 6. Price and total are the combo's own, so
                                // each component line repeats the combo total, for example 2 × 50
                                // = 100. Combo lines get no flavor text.
                                var detail = new OrderDetailPrintOutputDto()
                                {
                                    GoodsCode = itm.GoodsCode,
                                    GoodsName = itm.GoodsName,
                                    GoodsType = (int)GoodsType.Combo,
                                    Number = item.Quanity * itm.Qty,
                                    DiscountPrice = item.Price,
                                    TotalMoney = item.Quanity * item.Price,
                                    IsLimit = 1,
                                };
                                var goods = goodsInfos.FirstOrDefault(p => p.Id == itm.GoodsID);
                                if (goods != null)
                                {
                                    detail.GoodsClassID = goods.GoodsClass;
                                }
                                details.Add(detail);
                            }
                        }
                    }
                    else
                    {
                        var detail = new OrderDetailPrintOutputDto()
                        {
                            GoodsCode = item.GoodsCode,
                            GoodsName = item.GoodsName,
                            GoodsType = item.GoodsType,
                            Number = item.Quanity,
                            DiscountPrice = item.Price,
                            TotalMoney = item.Quanity * item.Price,
                            IsLimit = 1,
                        };
                        detail.GoodsFlavorStr = "";
                        // Only the first flavor record for the dish row is used, and its JSON is
                        // turned into text by GoodsFlavorService.
                        var flavor = orderflavors.Find(p => p.OrderDetailID == item.OrderDetailID);
                        if (flavor != null)
                        {
                            detail.GoodsFlavorStr = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(flavor.GoodsFlavorJson);
                        }
                        //菜品口味拼接
                        if (!string.IsNullOrWhiteSpace(detail.GoodsFlavorStr))
                        {
                            // A non-blank flavor is appended in parentheses, so Noodles with
                            // flavor text spicy prints as Noodles(spicy).
                            detail.GoodsName = detail.GoodsName + "(" + detail.GoodsFlavorStr + ")";
                        }
                        var goods = goodsInfos.FirstOrDefault(p => p.Id == item.GoodsID);
                        // GoodsClassID stays unset when the goods row is not found.
                        if (goods != null)
                        {
                            detail.GoodsClassID = goods.GoodsClass;
                        }
                        details.Add(detail);
                    }
                }
            }
            // When no dish rows were found, details is an empty list, not null.
            result.details = details;
            result.template = GetRestaurantTicketTemplateMsg(order);
            return result;
        }


        /// <summary>
        /// 获取点餐小票模版构造
        /// </summary>
        /// <returns></returns>
        public TicketBackKitchenTemplateConfig GetRestaurantTicketTemplateMsg(RestaurantOrderLog model)
        {
            //获取打印模版
            var ticket = new ShopPrintTemplateService(_WorkContext);
            // The shop's kitchen template comes from the print template service for the current
            // shop.
            var template = ticket.GetByShopID();
            //防止为空
            var result = new TicketBackKitchenTemplateConfig();

            //获取小票模版
            var resttemplate = template.TicketBackKitchenTemplate;
            //获取已开启的
            var enabledHeaders = resttemplate.header.Where(p => p.enable == 1);
            // Where is lazy and is enumerated again by Any, the foreach and ToList. The edits
            // still carry over because TicketField is a class, so each pass yields the same
            // template instances.
            if (enabledHeaders != null && enabledHeaders.Any())
            {
                foreach (var item in enabledHeaders)
                {
                    if (item.key == "ShopName")
                    {
                        //extend1 扩展标识(加菜打印标识)
                        var extend1 = model.UnionOrderId != model.Id && model.OrderFlag == (int)OrderFlag.加菜 ? (int)AddMenuFlag.加菜信息 : (int)AddMenuFlag.订单信息;
                        item.value = _WorkContext.ShopName;
                        if (extend1 != (int)AddMenuFlag.订单信息)
                        {
                            item.value += "(加菜单)";
                        }
                    }
                }
                result.header = enabledHeaders.ToList();
            }
            else
            {
                result.header = new List<TicketField>();
            }
            //获取已开启的
            var toptemplate = resttemplate.top.Where(p => p.enable == 1).ToList();
            if (toptemplate != null && toptemplate.Any())
            {
                foreach (var item in toptemplate)
                {
                    switch (item.key)
                    {
                        case "DeskNo":
                            // When both are set the call number wins, since it is applied second;
                            // it replaces both the value and the label. When neither is set the
                            // field keeps its template value.
                            if (!string.IsNullOrWhiteSpace(model.DeskNo))
                            {
                                item.value = model.DeskNo;
                                item.name = "台号";
                            }
                            if (!string.IsNullOrWhiteSpace(model.CallNo))
                            {
                                item.value = model.CallNo;
                                item.name = "叫号";
                            }
                            break;
                        case "BillCode":
                            item.value = model.BillCode;
                            break;
                        case "CreateTime":
                            // The stored long creation time is formatted as yyyy-MM-dd HH:mm:ss.
                            item.value = model.CreateTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss");
                            break;
                        default:
                            break;
                    }

                }
                result.top = toptemplate.ToList();
            }
            else
            {
                result.top = new List<TicketField>();
            }
            // Centre fields are copied from the template without an enable filter, and only when
            // the new config has none.
            if (result.centre == null || !result.centre.Any())
            {
                result.centre = resttemplate.centre;
            }
            //获取已开启的
            if (resttemplate.bottom.Any(p => p.enable == 1))
            {
                // Only enabled bottom fields are returned; of these, only Remark is filled from
                // the order.
                var bottomtemplate = resttemplate.bottom.Where(p => p.enable == 1).ToList();
                foreach (var item in bottomtemplate)
                {
                    //备注
                    if (item.key == "Remark")
                    {
                        item.value = model.Remark;
                    }
                }
                result.bottom = bottomtemplate;
            }
            else
            {
                result.bottom = new List<TicketField>();
            }
            //系统信息，所有消息都必须返回
            if (_WorkContext.AgentTag == "welrelix")
            {
                // The support line is set only for this agent tag; for any other tag, support
                // keeps whatever the new config holds by default.
                result.support = new TicketField()
                {
                    value = "技术支持：示例收银系统",
                    enable = 1,
                };
            }

            // Every section is either the filtered template list or an empty list, never null,
            // except centre and support, which pass through as described above.
            return result;

        }


        #endregion

    }
}
