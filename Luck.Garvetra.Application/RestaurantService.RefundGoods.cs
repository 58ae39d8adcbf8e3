using System;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public partial class RestaurantService
    {
        /// <summary>
        /// 订单退菜: a quantity of one dish of a table's order is given up before the bill is
        /// settled. The dish keeps the quantity given up in RefundedQty; its restaurant order's
        /// total and count go down by it; the line of the sales order the dish stands on shrinks by
        /// it (and goes when nothing is left of it), and so do the sales order's totals. A timed
        /// dish is given up whole: its timing line goes. A settled order (IsResting 1) and a
        /// cancelled or rejected order are refused, as is more than the dish still holds.
        /// </summary>
        public ToResultJson OperateRestaurantOrderRefundGoods(string orderDetailId, int refundQty)
        {
            var dish = _RestaurantOrderDetailRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderDetailId);
            if (dish == null)
            {
                return new ToResultJson(0, "009905", "订单详情信息不存在");
            }
            var rorder = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == dish.RestaurantOrderId);
            if (rorder == null || rorder.Status == 5)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            var xorder = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == rorder.OrderId);
            if (xorder == null)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            if (xorder.IsResting == 1)
            {
                return new ToResultJson(0, "990301");
            }
            if (rorder.RestaurantStatus == 3 || rorder.RestaurantStatus == 4)
            {
                return new ToResultJson(0, "990302", "该订单状态不可进行退菜操作");
            }
            decimal qty = dish.GoodsType == 3 ? dish.Quanity : refundQty;
            if (qty <= decimal.Zero || qty > dish.Quanity)
            {
                return new ToResultJson(0, "009904", "退菜数量超过可退数量");
            }
            RestaurantOrderDetail oldDish = dish.DeepCopyByReflect();
            dish.Quanity -= qty;
            dish.RefundedQty += qty;
            _RestaurantOrderDetailRepository.Update(dish);
            rorder.TotalMoney -= qty * dish.Price;
            rorder.TotalNum -= qty;
            _RestaurantOrderLogRepository.Update(rorder);
            if (dish.GoodsType == 3)
            {
                long timedId;
                if (long.TryParse(dish.OrderDetailID, out timedId))
                {
                    _OrderGoodsTimeDetailRepository.Delete(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id && p.Id == timedId);
                }
            }
            else
            {
                var lineId = dish.OrderDetailID;
                var line = _OrderDetailRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id && p.Id == lineId);
                if (line != null)
                {
                    if (line.RefundableQty - qty <= decimal.Zero)
                    {
                        _OrderDetailRepository.Delete(line);
                    }
                    else
                    {
                        line.Number -= qty;
                        line.RefundableQty = line.Number;
                        line.TotalMoney = line.Number * line.DiscountPrice;
                        _OrderDetailRepository.Update(line);
                    }
                    xorder.TotalMoney -= qty * line.DiscountPrice;
                    xorder.DiscountMoney -= qty * line.DiscountPrice;
                    xorder.TotalNum -= qty;
                    _OrderLogRepository.Update(xorder);
                }
            }
            var result = _UnitOfWork.Commit() ? new ToResultJson(1, "000000", "退菜操作成功") : new ToResultJson(0, "009902", "退菜操作失败");
            CreateLog(oldDish, dish, ActionsType.Modify, "餐饮退菜".T(), result.msg, (byte)result.status);
            return result;
        }
    }
}
