using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO.Restaurant;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The restaurant orders (tbl_restaurant_order_log) of a table read at the cashier: each with
    /// its dishes and the goods they are.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// 获取订单详情: a restaurant order of the company (not deleted, status 5) with its dishes;
        /// its total is what its dishes still hold (quantity times price).
        /// </summary>
        public ToResultJson GetRestaurantOrder(string orderId)
        {
            var rorder = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            if (rorder == null || rorder.Status == 5)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            var dishes = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.RestaurantOrderId == orderId).ToList();
            return new ToResultJson(1, "000000", "", ToRestaurantOrderItems(new List<RestaurantOrderLog> { rorder }, dishes).First());
        }

        /// <summary>
        /// Each restaurant order with its dishes, the goods' pictures, classes and price rules
        /// beside each dish.
        /// </summary>
        private List<RestaurantOrderItemDto> ToRestaurantOrderItems(List<RestaurantOrderLog> rorders, List<RestaurantOrderDetail> dishes)
        {
            var goodsIds = dishes.Select(p => p.GoodsID).Distinct().ToList();
            var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id)).ToList();
            return rorders.Select(r =>
            {
                var items = dishes.Where(p => p.RestaurantOrderId == r.Id).Select(p =>
                {
                    var item = new RestaurantOrderDetailDto();
                    item.InjectFrom(p);
                    var info = goods.FirstOrDefault(g => g.Id == p.GoodsID);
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
