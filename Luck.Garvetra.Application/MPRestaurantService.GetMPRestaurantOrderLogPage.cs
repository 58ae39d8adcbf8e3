/*
 * Builds one page of restaurant orders for a single customer openId in the current company and
 * shop, filtered by a status tab, using raw MySQL with paging. It then loads order details, goods,
 * flavor records and timing records in a few batch queries and attaches them to each order in
 * memory. A timed item is priced from its stored discount money once the order is completed, and
 * otherwise from a charge computed up to the current moment, with a readable duration. Each
 * order's TotalMoney is recomputed from all of its items before the item list is cut down.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Microsoft.JScript;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Luck.Server.Application;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.LogStrategy.MySql;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 嗨付餐厅
    /// </summary>
    public partial class MPRestaurantService : BusinessService
    {
        /// <summary>
        /// 嗨付餐厅-获取订单列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="openId"></param>
        /// <param name="status"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MPRestaurantOrderLogOutDto> GetMPRestaurantOrderLogPage(int page, int rows, string openId, string status, out int total)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(@" SELECT rol.Id as OrderId,rol.CreateTime,rol.RestaurantStatus,rol.DeskNo,rol.CallNo,rol.UnionOrderId,rol.OrderID as XFOrderID, ");
            sb.Append(@" rol.BillCode,rol.TotalMoney,rol.Status,rol.OrderFlag,rol.ShopID,s.ShopName,s.LinkMobile");
            sb.Append(@" FROM tbl_restaurant_order_log rol left join tbl_shop s on rol.CompID=s.CompID and rol.ShopID=s.Id ");
            // Rows with OrderFlag 0 or 1 always qualify; an OrderFlag 2 row qualifies only when
            // Status is 4 and it is its own union head (UnionOrderId equals Id), so a single row
            // stands for the whole union group.
            sb.Append(@" where ((rol.OrderFlag in(0,1)) or (rol.OrderFlag=2 and rol.Status =4 and rol.UnionOrderId=rol.Id)) ");
            sb.Append(@" and rol.IsDelete=0 and rol.CompID=@CompID and rol.ShopID=@ShopID and rol.OpenID=@OpenID ");

            // Any status other than "1" to "4", including null, adds no extra filter, so every
            // order passing the base clause is listed.
            if (status == "1")//全部
            {
                sb.Append(@" and (rol.Status=0 or rol.Status=1) and rol.RestaurantStatus!=3 and rol.RestaurantStatus!=4");
            }
            else if (status == "2")//待制作
            {
                // OrderFlag 0 and 1 rows must have Status exactly 4 here; OrderFlag 2 rows already
                // passed Status 4 in the base clause.
                sb.Append(@" and (rol.RestaurantStatus=0 and rol.Status<5 and ((rol.OrderFlag in(0,1) and rol.Status=4) or rol.OrderFlag=2)) ");
            }
            else if (status == "3")//已制作
            {
                sb.Append(@" and rol.RestaurantStatus=1 and rol.Status<5");
            }
            else if (status == "4")//已完成
            {
                sb.Append(@" and rol.RestaurantStatus=2 and rol.Status=4");
            }
            sb.Append(@" ORDER BY rol.CreateTime desc  ");
            // Offset is (page-1)*rows, with page 0 treated like page 1; for example, page 3 with
            // 10 rows gives LIMIT 20, 10.
            var query = string.Format(@" LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS makes the second statement's FOUND_ROWS() return the match count
            // ignoring LIMIT, which is the value the paged call exposes as total.
            var sql = string.Format(@" SELECT SQL_CALC_FOUND_ROWS * FROM  ({0}) tbl {1}; SELECT FOUND_ROWS() as total; ", sb.ToString(), query);
            total = 0;
            var dto = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPRestaurantOrderLogOutDto>(sql, out total, new { CompID = _WorkContext.CompID, ShopID = _WorkContext.ShopID, OpenID = openId });
            // An empty page returns a fresh empty list instead of null.
            if (dto == null || !dto.Any())
            {
                return new List<MPRestaurantOrderLogOutDto>();
            }
            var orderIds = dto.Select(p => p.OrderId).ToList();
            // Union ids come only from Mixture rows, so a single detail query fetches items that
            // match either an order's own id or its union id.
            var unionIds = dto.Where(p => p.OrderFlag == (int)OrderFlagEnums.Mixture).Select(p => p.UnionOrderId).ToList();
            var orderDetail = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && (orderIds.Contains(p.RestaurantOrderId) || unionIds.Contains(p.RestaurantUnionOrderId)));
            var goodsIds = orderDetail.Select(p => p.GoodsID).ToArray();
            var goodsInfo = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id));
            var xforderIds = dto.Select(p => p.XFOrderID).ToList();
            var goodsFlavor = _OrderDetailGoodsFlavorRepository.Get(p => p.CompID == _WorkContext.CompID && xforderIds.Contains(p.OrderID), null, false);
            List<OrderGoodsTimeDetail> timeDetail = null;
            List<GoodsTimeRule> timeGoodsRule = null;
            // Timing data is loaded only when some detail is a timed good; otherwise timeDetail
            // stays null, and the loop's null check skips all timing logic.
            if (orderDetail.Any(p => p.GoodsType == (int)GoodsTypeEnums.Time))
            {
                // OrderDetailID is a string and must parse as a long here, or long.Parse throws.
                var tdetailIds = orderDetail.Where(p => p.GoodsType == (int)GoodsTypeEnums.Time).Select(p => long.Parse(p.OrderDetailID)).ToList();
                timeDetail = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && xforderIds.Contains(p.OrderID) && tdetailIds.Contains(p.Id));
                var timgoodsIds = orderDetail.Where(p => p.GoodsType == (int)GoodsTypeEnums.Time).Select(p => p.GoodsID).ToList();
                timeGoodsRule = _GoodsTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID && timgoodsIds.Contains(p.GoodsID));
            }
            var OrderLogService = new OrderLogService(_WorkContext);
            // A single captured instant prices every running timer on the page and also ends its
            // duration.
            var nowTime = DateTime.Now;
            foreach (var item in dto)
            {
                //订单详情
                List<RestaurantOrderDetail> detailItems = new List<RestaurantOrderDetail>();
                // For a Mixture order, the items of every order in its union are gathered; other
                // orders use only their own items.
                if (item.OrderFlag == (int)OrderFlagEnums.Mixture)
                {
                    detailItems = orderDetail.Where(p => p.RestaurantUnionOrderId == item.UnionOrderId).ToList();
                }
                else
                {
                    detailItems = orderDetail.Where(p => p.RestaurantOrderId == item.OrderId).ToList();
                }
                item.Items = new List<MPRestaurantOrderDetailOutDto>();
                if (detailItems != null && detailItems.Any())
                {
                    foreach (var itm in detailItems)
                    {
                        var goods = goodsInfo.FirstOrDefault(p => p.Id == itm.GoodsID);
                        var detailDto = new MPRestaurantOrderDetailOutDto()
                        {
                            Id = itm.Id,
                            RestaurantOrderId = itm.RestaurantOrderId,
                            RestaurantUnionOrderId = itm.RestaurantUnionOrderId,
                            Images = itm.GoodsImg,
                            GoodsID = itm.GoodsID,
                            GoodsName = itm.GoodsName,
                            GoodsType = itm.GoodsType,
                            Quanity = itm.Quanity,
                            Price = itm.Price,
                            TotalMoney = itm.TotalMoney,
                            SpecsName = goods == null || goods.SpecsName == null ? "" : goods.SpecsName,
                            ChargingDuration = "",
                        };
                        //计时费用
                        if (goods != null && goods.GoodsType == (int)GoodsTypeEnums.Time && timeDetail != null)
                        {
                            // The timing record is matched by comparing its numeric Id as text
                            // with the detail's OrderDetailID.
                            var timeItem = timeDetail.FirstOrDefault(p => p.Id.ToString() == itm.OrderDetailID);
                            if (timeItem != null)
                            {
                                detailDto.Quanity = 1;//计时商品数量设置为 1
                                // A completed order shows the stored DiscountMoney; an unfinished
                                // one is recalculated up to nowTime.
                                if (item.Status == (int)CashierOrderStatusEnums.Completed)
                                {
                                    detailDto.Price = timeItem.DiscountMoney;
                                    detailDto.TotalMoney = timeItem.DiscountMoney;
                                }
                                else
                                {
                                    // By default the rule for the goods' own shop applies; when
                                    // SoftModuleJson contains "goods.manager.goodsshopsetting" and
                                    // a rule exists for the order's shop, that shop's rule
                                    // replaces it.
                                    var timeGoodsRuleItem = timeGoodsRule.Find(x => x.GoodsID == goods.Id && x.ShopID == goods.ShopID);
                                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting")
                                        && timeGoodsRule.Any(x => x.GoodsID == goods.Id && x.ShopID == item.ShopID))
                                    {
                                        timeGoodsRuleItem = timeGoodsRule.Find(x => x.GoodsID == goods.Id && x.ShopID == item.ShopID);
                                    }
                                    var timeOrder = OrderLogService.CalculateTimeGoodsTimingAmount(timeItem.Id, timeItem.StartTime, nowTime.ToLongValue(), timeGoodsRuleItem, 0);
                                    detailDto.Price = timeOrder.TotalMoney;
                                    detailDto.TotalMoney = timeOrder.TotalMoney;
                                    // EndTime is set to nowTime so the duration below runs to the
                                    // same instant used for pricing.
                                    timeItem.EndTime = nowTime.ToLongValue();
                                }
                                // StartTime and EndTime are numeric timestamps, turned into date
                                // strings by NumberToDate and then parsed back.
                                DateTime stime = DateTime.Parse(timeItem.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                DateTime etime = DateTime.Parse(timeItem.EndTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                // Whole minutes only, with any fraction dropped: 135 minutes gives
                                // "2小时15分钟", 120 gives "2小时", and 45 gives "45分钟".
                                decimal totalMin = (int)(etime.Subtract(stime).TotalMinutes);
                                var chargingDuration = "";
                                if (totalMin < 60)
                                {
                                    chargingDuration = totalMin.ToString() + "分钟";
                                }
                                else
                                {
                                    decimal hoursInMinutes = Math.Floor(totalMin / 60);
                                    decimal minutes = Math.Floor(totalMin % 60);
                                    chargingDuration = hoursInMinutes.ToString() + "小时" + (minutes > 0 ? minutes.ToString() + "分钟" : "");
                                }

                                detailDto.ChargingDuration = chargingDuration;
                            }
                            else
                            {
                                // With no matching timing record, the duration text already stored
                                // on the detail is shown unchanged.
                                detailDto.ChargingDuration = itm.ChargingDuration;
                            }
                        }
                        //商品小料
                        if (goodsFlavor != null && goodsFlavor.Any()
                            && goodsFlavor.Any(x => x.OrderDetailID == itm.OrderDetailID))
                        {
                            // Only the first flavor record for the detail is used, and its flavor
                            // text replaces the goods' SpecsName.
                            var flavorItem = goodsFlavor.Find(x => x.OrderDetailID == itm.OrderDetailID);
                            if (flavorItem != null)
                            {
                                detailDto.SpecsName = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(flavorItem.GoodsFlavorJson, true);
                            }
                        }
                        item.Items.Add(detailDto);
                    }
                }
                // The total is summed over all items before truncation as Quanity × Price, so a
                // timed item counts once at its computed price; an order with no items totals 0.
                item.TotalMoney = item.Items.Select(o => o.Quanity * o.Price).DefaultIfEmpty(0).Sum();
                // Only the first two items are returned, while TotalMoney still covers every item.
                item.Items = item.Items.Take(2).ToList();
            }
            return dto;
        }
    }
}
