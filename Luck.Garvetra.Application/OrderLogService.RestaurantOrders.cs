/*
 * Takes a table's orders at the cashier and reads back their rounds of dishes.
 * SaveRestaurantRestingOrder opens or extends the table's sales order through BeginOpenOrder and
 * AddOpenOrderLines. It takes given-up quantities off the sales lines, their dishes and those
 * dishes' rounds, then sends the added dishes as a new round through AddRestaurantRound before
 * EndOpenOrder saves. Timed dishes are pointed at their timing rows only after that save, because
 * the rows' ids exist only then. GetRoomRestingOrderDetailList and GetRestaurantOrder load rounds
 * and dishes and shape them through ToRestaurantOrderItems.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The restaurant orders (tbl_restaurant_order_log) of a table taken at the cashier: the table's
    /// sales order stands ordered (IsResting 3) until its bill, and each round of dishes sent to the
    /// kitchen is a restaurant order of the collective kind (OrderFlag 2: the first round is the
    /// main one, the later rounds point at it through UnionOrderId), waiting to be accepted.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// 保存餐厅点单方案: a table's new order (its lines: Details) or, for the table's order named
        /// (Order.OrderID), the dishes operated this time: added ones (OperateType 1) join its lines,
        /// given up ones (OperateType 2, naming the line by OrderDetailID) leave them and their
        /// dishes. The dishes added go to the kitchen as a new round.
        /// </summary>
        public ToResultJson SaveRestaurantRestingOrder(RestaurantRestingOrderDto inputDto)
        {
            if (inputDto == null || inputDto.Order == null)
            {
                return new ToResultJson(0, "300006");
            }
            // With no OrderID, this is a new order whose lines come from Details. An existing
            // order uses only OperateDetails, split by OperateType (1 added, 2 given up); items of
            // any other type are ignored.
            bool isNew = string.IsNullOrWhiteSpace(inputDto.Order.OrderID);
            var operated = inputDto.OperateDetails ?? new List<RestaurantRestingOrderDetailDto>();
            // Cast requires each operated item to be an OpenDetailInputDto.
            var added = isNew ? (inputDto.Details ?? new List<OpenDetailInputDto>()) : operated.Where(p => p.OperateType == 1).Cast<OpenDetailInputDto>().ToList();
            var givenUp = isNew ? new List<RestaurantRestingOrderDetailDto>() : operated.Where(p => p.OperateType == 2).ToList();
            // A call that neither adds nor gives up anything is refused.
            if (!added.Any() && !givenUp.Any())
            {
                return new ToResultJson(0, "300049");
            }
            ConsumeSave s;
            RoomInfo room;
            Dictionary<OpenDetailInputDto, OrderGoodsTimeDetail> timedRows = null;
            // AddOpenOrderLines runs only if BeginOpenOrder accepted. timedRows maps each added
            // timed input to the timing row it is given.
            var refused = BeginOpenOrder(inputDto.Order, false, out s, out room) ?? AddOpenOrderLines(s, added, false, out timedRows);
            if (refused != null)
            {
                return refused;
            }
            var model = s.Order;
            if (s.Resting != null)
            {
                // The order's TotalNum is raised by the resting order's count, then lowered below
                // for each dish given up.
                model.TotalNum += s.Resting.TotalNum;
            }
            foreach (var item in givenUp)
            {
                var lineId = item.OrderDetailID;
                var line = _OrderDetailRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.Id == lineId);
                // The quantity given up must be above 0 and at most the line's RefundableQty. For
                // example, with 3 refundable, giving up 4 is refused.
                if (line == null || item.Number <= 0 || item.Number > line.RefundableQty)
                {
                    return new ToResultJson(0, "009904", "退菜数量超过可退数量");
                }
                // Giving up the whole refundable quantity deletes the line. Otherwise the line
                // shrinks and its total is recomputed: 3 at 12 with 1 given up leaves 2, totalling
                // 24.
                if (line.RefundableQty - item.Number <= decimal.Zero)
                {
                    _OrderDetailRepository.Delete(line);
                }
                else
                {
                    line.Number -= item.Number;
                    line.RefundableQty = line.Number;
                    line.TotalMoney = line.Number * line.DiscountPrice;
                    _OrderDetailRepository.Update(line);
                }
                model.TotalNum -= item.Number;
                decimal left = item.Number;
                // The line's dishes are drawn down newest first until the quantity is used up.
                // Giving up 3 from a newest dish of 2 and an older dish of 2 leaves 0 and 1; the
                // given-up amounts are kept in RefundedQty.
                foreach (var dish in _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderDetailID == lineId && p.Quanity > 0).OrderByDescending(p => p.CreateTime).ToList())
                {
                    decimal qty = System.Math.Min(left, dish.Quanity);
                    dish.Quanity -= qty;
                    dish.RefundedQty += qty;
                    left -= qty;
                    _RestaurantOrderDetailRepository.Update(dish);
                    var roundId = dish.RestaurantOrderId;
                    var round = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == roundId);
                    if (round != null)
                    {
                        // The dish's round loses the quantity taken and that quantity times the
                        // dish price.
                        round.TotalMoney -= qty * dish.Price;
                        round.TotalNum -= qty;
                        _RestaurantOrderLogRepository.Update(round);
                    }
                    if (left <= 0)
                    {
                        break;
                    }
                }
            }
            // A round goes to the kitchen only when something was added; a call that only gives
            // dishes up sends none.
            var timedDishes = added.Any() ? AddRestaurantRound(s, room, added, timedRows) : new Dictionary<RestaurantOrderDetail, OrderGoodsTimeDetail>();
            // An IsResting above 1 from the caller is kept; otherwise the order stands as 已下单.
            var result = EndOpenOrder(s, room, inputDto.Order.IsResting > 1 ? inputDto.Order.IsResting : (int)OrderRestState.已下单);
            if (result.status == 1 && timedDishes.Any())
            {
                //计时菜品指向保存后的计时明细
                foreach (var pair in timedDishes)
                {
                    // The timing rows get their ids only when EndOpenOrder saves, so the dishes
                    // are updated afterwards and committed a second time.
                    pair.Key.OrderDetailID = pair.Value.Id.ToString();
                    _RestaurantOrderDetailRepository.Update(pair.Key);
                }
                _UnitOfWork.Commit();
            }
            return result;
        }

        /// <summary>
        /// A round of dishes for the kitchen: a restaurant order (new, to be accepted) under the
        /// table's main round and call number, one dish per line added; a timed dish is handed back
        /// with its timing line, to point at it once saved.
        /// </summary>
        private Dictionary<RestaurantOrderDetail, OrderGoodsTimeDetail> AddRestaurantRound(ConsumeSave s, RoomInfo room, List<OpenDetailInputDto> added, Dictionary<OpenDetailInputDto, OrderGoodsTimeDetail> timedRows)
        {
            var timedDishes = new Dictionary<RestaurantOrderDetail, OrderGoodsTimeDetail>();
            var model = s.Order;
            // The main round is the one on this sales order, not in status 5, whose Id equals its
            // UnionOrderId.
            var main = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderId == model.Id && p.Status != 5 && p.Id == p.UnionOrderId).FirstOrDefault();
            var round = new RestaurantOrderLog
            {
                Id = IdWorker.Current.nextId(),
                BillCode = GetRestaurantQRCodeNumber(),
                CallNo = main == null ? GetRestaurantCallNo() : main.CallNo,
                OrderFlag = (int)DBEnums.OrderFlag.Multi,
                MemID = model.MemID,
                Remark = model.Remark,
                ShopID = model.ShopID,
                DeskNo = room == null ? model.HandCode : room.RoomName,
                RoomID = model.RoomID,
                RestaurantStatus = 0,
                Status = 0,
                OrderId = model.Id,
                OrderCode = model.BillCode
            };
            round.Create(_WorkContext.User);
            // The first round is its own union; each later round points at the main one and shares
            // its call number.
            round.UnionOrderId = main == null ? round.Id : main.Id;
            foreach (var item in added)
            {
                // The sales line matched by OrderDetailID supplies the code, name, points and
                // profit; without a match, the input values or 0 are used.
                var line = s.Details.FirstOrDefault(p => p.Id == item.OrderDetailID);
                // A dish of GoodsType 3 counts a quantity of 1, whatever Number says.
                var dish = new RestaurantOrderDetail
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = model.CompID,
                    OrderID = model.Id,
                    OrderCode = model.BillCode,
                    OrderDetailID = line == null ? null : line.Id,
                    GoodsID = item.GoodsID,
                    GoodsType = item.GoodsType,
                    GoodsCode = line == null ? item.GoodsCode : line.GoodsCode,
                    GoodsName = line == null ? item.GoodsName : line.GoodsName,
                    SpecsID = item.SpecsId,
                    Price = item.DiscountPrice,
                    TotalMoney = item.TotalMoney,
                    DiscountAmount = item.DiscountAmount,
                    Quanity = item.GoodsType == 3 ? 1 : item.Number,
                    Point = line == null ? 0 : line.Point,
                    Profit = line == null ? 0 : line.Profit,
                    IsPoint = line == null ? 0 : line.IsPoint,
                    PointPercent = line == null ? 0 : line.PointPercent,
                    MemID = model.MemID,
                    ShopID = model.ShopID,
                    CreateTime = round.CreateTime,
                    AddFoodTime = round.CreateTime,
                    DeskNo = round.DeskNo,
                    RoomID = model.RoomID,
                    RestaurantOrderId = round.Id,
                    RestaurantUnionOrderId = round.UnionOrderId
                };
                // Round totals add quantity times price for each dish: 2 at 18 adds 2 to the count
                // and 36 to the money.
                round.TotalNum += dish.Quanity;
                round.TotalMoney += dish.Quanity * dish.Price;
                if (timedRows.ContainsKey(item))
                {
                    timedDishes[dish] = timedRows[item];
                }
                _RestaurantOrderDetailRepository.Create(dish);
            }
            // The round is created after its dishes, once its totals are summed.
            _RestaurantOrderLogRepository.Create(round);
            return timedDishes;
        }

        /// <summary>
        /// 获取房台订单的点单记录: the rounds of dishes of a table's order, oldest first, each with its
        /// dishes.
        /// </summary>
        public ToResultJson GetRoomRestingOrderDetailList(string orderId)
        {
            if (!_OrderLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Id == orderId))
            {
                return new ToResultJson(0, "300006");
            }
            // Rounds come oldest first, with status 5 left out. All the order's dishes are loaded
            // and grouped by round later, so a dish whose round is left out is not shown.
            var rounds = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderId == orderId && p.Status != 5).OrderBy(p => p.CreateTime).ToList();
            var dishes = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId).ToList();
            return new ToResultJson(1, "000000", "", ToRestaurantOrderItems(rounds, dishes));
        }
        /// <summary>
        /// 获取订单详情: a restaurant order of the company (not deleted, status 5) with its dishes;
        /// its total is what its dishes still hold (quantity times price).
        /// </summary>
        public ToResultJson GetRestaurantOrder(string orderId)
        {
            var rorder = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            // A restaurant order in status 5 is answered as not found.
            if (rorder == null || rorder.Status == 5)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            var dishes = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.RestaurantOrderId == orderId).ToList();
            // Only one order is passed in, so First takes its single item.
            return new ToResultJson(1, "000000", "", ToRestaurantOrderItems(new List<RestaurantOrderLog> { rorder }, dishes).First());
        }

        /// <summary>
        /// Each restaurant order with its dishes, the goods' pictures, classes and price rules
        /// beside each dish.
        /// </summary>
        private List<RestaurantOrderItemDto> ToRestaurantOrderItems(List<RestaurantOrderLog> rorders, List<RestaurantOrderDetail> dishes)
        {
            // Goods are loaded once for all dishes, not once per dish.
            var goodsIds = dishes.Select(p => p.GoodsID).Distinct().ToList();
            var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id)).ToList();
            return rorders.Select(r =>
            {
                var items = dishes.Where(p => p.RestaurantOrderId == r.Id).Select(p =>
                {
                    var item = new RestaurantOrderDetailDto();
                    // InjectFrom copies the dish's properties that match by name onto the DTO.
                    item.InjectFrom(p);
                    var info = goods.FirstOrDefault(g => g.Id == p.GoodsID);
                    // A dish whose goods are no longer found keeps default values for the goods
                    // fields.
                    if (info != null)
                    {
                        item.Images = info.Images;
                        item.GoodsClass = info.GoodsClass;
                        item.PointType = info.PointType;
                        item.MinDiscount = info.MinDiscount;
                        item.IsDiscount = info.IsDiscount;
                        item.Specials = info.Specials;
                        item.SpecsType = info.SpecsType;
                        item.UnitPrice = info.Price;
                    }
                    return item;
                }).ToList();
                // TotalPrice is recomputed from the quantities left, so dishes given up no longer
                // count toward it.
                return new RestaurantOrderItemDto
                {
                    CreateTime = r.CreateTime,
                    Status = r.Status,
                    RestaurantStatus = r.RestaurantStatus,
                    TotalPrice = items.Sum(p => p.Quanity * p.Price),
                    Items = items
                };
            }).ToList();
        }
    }
}
