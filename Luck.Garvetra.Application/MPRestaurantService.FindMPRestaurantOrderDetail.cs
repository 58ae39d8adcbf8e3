/*
 * Builds the detail view of one restaurant order for the current company. It loads the restaurant
 * order row and its parent order log. It then fills one DTO with the main order's items, the items
 * of each add-on order in the same order log, the refunded items and, when the order log's
 * IsResting is 1, its payments and discount and gift text. Timed goods (GoodsType 3) are priced
 * live: pending clock stops are first auto-recovered through OrderLogService, then the amount is
 * recomputed up to the current minute. Item money adds up into MainOrderMoney, each add-on's
 * AddFoodMoney and TotalMoney; refunded items are listed but never added to a total.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Luck.Garvetra.Application
{
    public partial class MPRestaurantService : BusinessService
    {
        /// <summary>
        /// Returns code 1 with the filled DTO on success, or code 0 with error 009905 and an "order
        /// information does not exist" message when a lookup fails.
        /// </summary>
        public ToResultJson FindMPRestaurantOrderDetail(string orderId)
        {
            // Every query in this method is scoped by _WorkContext.CompID, so an order id from
            // another company is treated as not found.
            var rorder = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            if (rorder == null)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // A restaurant order with OrderFlag 2 can be viewed only when it is its own
            // UnionOrderId, so only that order of the group opens the combined view.
            if (rorder.OrderFlag == 2 && rorder.Id != rorder.UnionOrderId)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // The restaurant order points to an order log through OrderId. Time details, dish
            // rows, clock stops and payments are all keyed by that order log's Id, not by the
            // restaurant order's Id.
            OrderLog xorder = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == rorder.OrderId);
            if (xorder == null)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // All five lists start empty, so the caller gets empty lists rather than null when a
            // section has nothing to show.
            var dto = new MPRestaurantOrderDetailLookDto();
            dto.OrderDetailList = new List<MPRestaurantOrderDetailOutDto>();
            dto.OtherOrderDetailList = new List<MPRestaurantOrderAddDetailOutDto>();
            dto.ReturnOrderDetailList = new List<MPRestaurantOrderDetailOutDto>();
            dto.ActInfo = new List<OrderActivityDto>();
            dto.Payments = new List<OrderPayOutputDto>();

            //自动恢复超时的计时暂停数据
            DateTime queryTime = DateTime.Now;
            // The pause recovery must run before GetClockStopList. Otherwise the pause list read
            // below could still hold pauses that have already expired.
            DateTime dbTime = DateTime.Now;
            // The current time is formatted with the seconds fixed at 00 and passed to the
            // recovery call as its time condition.
            string payTimecondition = dbTime.ToString("yyyMMddHHmm00");
            OrderLogService orderLogService = new OrderLogService(_WorkContext);
            orderLogService.AutoRecoveryyClockStop(orderId, payTimecondition);
            var clockStopList = orderLogService.GetClockStopList(xorder.Id);

            dto.RestaurantOrderID = rorder.Id;
            dto.OrderFlag = rorder.OrderFlag;
            dto.RestaurantStatus = rorder.RestaurantStatus;
            dto.Status = rorder.Status;
            dto.CreateTime = rorder.CreateTime;
            dto.BillCode = rorder.BillCode;
            dto.DeskNo = rorder.RoomID;
            dto.DeskName = rorder.DeskNo;
            dto.CallNo = rorder.CallNo;
            dto.Remark = rorder.Remark;
            dto.OpenID = rorder.OpenID;
            // The three money fields start at zero and are only raised by the main-item and add-on
            // sums below. They stay 0 when there are no items, and ActualPayMoney is set only when
            // IsResting is 1.
            dto.TotalMoney = 0;
            dto.MainOrderMoney = 0;
            dto.ActualPayMoney = 0;
            //商品时段信息
            var gttimes = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);
            List<string> timgoodsIds = gttimes.Select(p => p.GoodsID).ToList();
            // Price rules are loaded only for goods that have a time-detail row, so a timed item
            // without such a row never needs a rule.
            var rules = _GoodsTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID && timgoodsIds.Contains(p.GoodsID));
            var dishlist = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);

            List<string> ptGoodsIds = dishlist.Where(p => p.GoodsType == 1).Select(p => p.GoodsID).ToList(); //非餐饮及时都需要取商品信息
            // All goods of the company are loaded. The timed branches search this full set, while
            // spec and flavour lookups use gisinfos, which holds only the goods of the GoodsType 1
            // dish rows.
            var gis = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID);
            var gisinfos = gis.Where(p => ptGoodsIds.Contains(p.Id)); //非计时信息

            // Spec ids are gathered only from rows that have one, so blank SpecsID values do not
            // go into the spec query.
            List<string> specsIds = dishlist.Where(p => !string.IsNullOrWhiteSpace(p.SpecsID)).Select(p => p.SpecsID).ToList();
            var specsList = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && specsIds.Contains(p.Id));
            var tastList = _OrderDetailGoodsFlavorRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);

            //获取本单及追单子订单记录
            var alldcorders = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderId == xorder.Id);
            List<string> alldcorderIds = alldcorders.Select(p => p.Id).ToList();
            var allrestDetails =
                _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id && alldcorderIds.Contains(p.RestaurantOrderId));

            // The clock is read again and the seconds are dropped by formatting them as 00 and
            // parsing back. For example 14:37:52 becomes 14:37:00, so live timing always counts
            // whole minutes.
            dbTime = DateTime.Now;
            var now = Convert.ToDateTime(dbTime.ToString("yyyy-MM-dd HH:mm:00"));
            // Only rows of the requested restaurant order with a positive quantity become main
            // items. A fully refunded row (quantity 0) appears only in the refund list.
            var resDetails = allrestDetails.Where(p => p.RestaurantOrderId == rorder.Id && p.Quanity > 0);
            if (resDetails != null)
            {
                foreach (var item in resDetails)
                {
                    var info = new MPRestaurantOrderDetailOutDto
                    {
                        Id = item.Id,
                        GoodsID = item.GoodsID,
                        GoodsType = item.GoodsType,
                        GoodsName = item.GoodsName,
                        Price = item.Price,
                        TotalMoney = item.TotalMoney,
                        SpecsName = "",
                        Quanity = item.Quanity,
                        Images = item.GoodsImg
                    };
                    // Timed items get quantity 1, and their price and duration are worked out from
                    // the matching time-detail row. long.Parse needs OrderDetailID to be numeric,
                    // or it throws FormatException.
                    if (item.GoodsType == 3 && gttimes != null)
                    {
                        var tdetail = gttimes.FirstOrDefault(p => p.Id == long.Parse(item.OrderDetailID));
                        if (tdetail != null)
                        {
                            info.Quanity = 1;
                            // When IsResting is 1, the stored DiscountMoney is the price. The
                            // duration is the whole minutes between the stored start and end, with
                            // any fraction dropped.
                            if (xorder.IsResting == 1)
                            {
                                info.Price = tdetail.DiscountMoney;
                                info.TotalMoney = tdetail.DiscountMoney;
                                info.ChargingDuration = ((int)DateTime.Parse(tdetail.EndTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"))
                                    .Subtract(DateTime.Parse(tdetail.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"))).TotalMinutes).ToString();
                            }
                            else
                            {
                                var goodsinfo = gis.FirstOrDefault(p => p.Id == item.GoodsID);
                                if (goodsinfo != null)
                                {
                                    GoodsTimeRule gs = null;
                                    // The shop-specific rule is used only when the company's
                                    // module list has the goods shop setting and the goods uses
                                    // SellingPriceType 1. In every other case, or when no rule
                                    // exists for the order's shop, the rule of the goods' own shop
                                    // is used.
                                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting")
                                        && goodsinfo.SellingPriceType == 1)
                                    {
                                        gs = rules.Find(p => p.GoodsID == item.GoodsID && p.ShopID == xorder.ShopID);
                                    }
                                    if (gs == null)
                                    {
                                        gs = rules.Find(p => p.GoodsID == item.GoodsID && p.ShopID == goodsinfo.ShopID);
                                    }
                                    info.Price = gs.Price;
                                    // The end time of this in-memory time-detail row is set to the
                                    // current minute. The pause checks below may then pull it
                                    // back.
                                    tdetail.EndTime = now.ToLongValue();
                                    List<ClockStopRecordLog> telist = new List<ClockStopRecordLog>();
                                    if (clockStopList != null && clockStopList.Count > 0)
                                    {
                                        // Only pauses on this time-detail row that began at or
                                        // after its start are counted.
                                        telist = clockStopList.Where(s => s.GoodsTimeDetailID == tdetail.Id.ToString() && s.StartTime >= tdetail.StartTime).ToList();
                                    }
                                    // Two limits are measured from the start minute:
                                    // startDBTimeHalf is StartMinMinutes later and startDBTimeOne
                                    // is StartMinutes later.
                                    var startDBTime = DateTime.Parse(tdetail.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                                    long startDBTimeHalf = startDBTime.AddMinutes((double)gs.StartMinMinutes).ToLongValue();
                                    startDBTime = DateTime.Parse(tdetail.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:00"));
                                    long startDBTimeOne = startDBTime.AddMinutes((double)gs.StartMinutes).ToLongValue();
                                    // When a pause that is not overdue has started, the end time
                                    // depends on where now falls. Example: start 10:00,
                                    // StartMinMinutes 30, StartMinutes 60, pause at 10:20. If now
                                    // is 11:10, the end is 11:00. If now is 10:45, the end stays
                                    // 10:45. If now is 10:25, the end goes back to 10:20, when the
                                    // pause began.
                                    if (telist.Any(s => s.IsOverdue == 0 && s.StartTime <= tdetail.EndTime))
                                    {
                                        var tel = telist.Where(s => s.IsOverdue == 0).FirstOrDefault();
                                        if (tel != null && tel.StartTime <= tdetail.EndTime && tdetail.EndTime > tel.StartTime)
                                        {
                                            if (now.ToLongValue() >= startDBTimeOne && tel.StartTime <= startDBTimeOne)
                                            {
                                                tdetail.EndTime = startDBTimeOne;
                                            }
                                            else if (now.ToLongValue() >= startDBTimeHalf && now.ToLongValue() < startDBTimeOne && tel.StartTime <= startDBTimeOne)
                                            {
                                                tdetail.EndTime = now.ToLongValue();
                                            }
                                            else
                                            {
                                                tdetail.EndTime = tel.StartTime;
                                            }
                                        }
                                    }
                                    // The amount and minutes come from OrderLogService with the
                                    // adjusted end time and the pause list. Price and TotalMoney
                                    // both take that amount, since a timed item counts as quantity
                                    // 1.
                                    var tmpRtn = orderLogService.CalculateClockStopTimeGoodsTimingAmount(tdetail.Id, tdetail.StartTime, tdetail.EndTime, gs, telist);
                                    info.Price = tmpRtn.TotalMoney;
                                    info.TotalMoney = tmpRtn.TotalMoney;
                                    info.ChargingDuration = tmpRtn.TotalMinutes.ToString();

                                }
                            }
                            // The minute count is turned into readable text. For example 45 gives
                            // "45分钟", 120 gives "2小时" and 135 gives "2小时15分钟"; the minutes part is
                            // left out when it is zero.
                            var m = decimal.Parse(info.ChargingDuration);
                            var chargingDuration = "";
                            if (m < 60)
                            {
                                chargingDuration = m + "分钟";
                            }
                            else
                            {
                                var h = Math.Floor(m / 60);
                                var d = Math.Floor(m % 60);
                                chargingDuration = h + "小时" + (d > 0 ? d + "分钟" : "");
                            }
                            info.ChargingDuration = chargingDuration;
                        }
                        else
                        {
                            // A timed row with no matching time-detail row keeps the duration text
                            // stored on the dish row, and its stored price.
                            info.ChargingDuration = item.ChargingDuration;
                        }
                    }
                    else
                    {
                        // For other goods, SpecsName starts from the goods' own spec name. A
                        // chosen spec detail replaces it for goods with SpecsType 1 and a SpecsID;
                        // otherwise the ordered flavour text replaces it when one exists.
                        var goodsinfo = gisinfos.FirstOrDefault(g => g.Id == item.GoodsID);
                        if (goodsinfo != null)
                        {
                            if (!string.IsNullOrWhiteSpace(goodsinfo.SpecsName))
                            {
                                info.SpecsName = goodsinfo.SpecsName;
                            }
                            if (goodsinfo.SpecsType == 1 && !string.IsNullOrWhiteSpace(item.SpecsID))
                            {
                                var spec = specsList.FirstOrDefault(s => s.Id == item.SpecsID);
                                if (spec != null)
                                {
                                    info.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                                }
                            }
                            else
                            {
                                var taste = tastList.Find(p => p.OrderDetailID == item.OrderDetailID);
                                if (taste != null)
                                {
                                    info.SpecsName = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(taste.GoodsFlavorJson, false);
                                }
                            }
                        }
                    }
                    dto.OrderDetailList.Add(info);
                }
                // MainOrderMoney is the sum of the main items' TotalMoney after the timed prices
                // have been recomputed.
                dto.MainOrderMoney = dto.OrderDetailList.Sum(p => p.TotalMoney);
                dto.TotalMoney += dto.MainOrderMoney;
            }
            // Add-on orders are listed only for an OrderFlag 2 order. Add-on orders with
            // RestaurantStatus 3 or 4 are skipped, and so are those with no detail rows of
            // positive quantity.
            if (rorder.OrderFlag == 2 && alldcorders.Any(p => p.Id != rorder.Id && p.RestaurantStatus != 3 && p.RestaurantStatus != 4))
            {
                foreach (var add in alldcorders.Where(p => p.Id != rorder.Id && p.RestaurantStatus != 3 && p.RestaurantStatus != 4).ToList())
                {
                    var arr = allrestDetails.Where(p => p.RestaurantOrderId == add.Id && p.Quanity > 0);
                    if (arr != null && arr.Any())
                    {
                        var one = new MPRestaurantOrderAddDetailOutDto();
                        one.AddFoodTime = add.CreateTime;
                        one.RestaurantStatus = add.RestaurantStatus;
                        one.Status = add.Status;
                        one.Items = new List<MPRestaurantOrderDetailOutDto>();
                        foreach (var itm in arr)
                        {
                            var info = new MPRestaurantOrderDetailOutDto
                            {
                                Id = itm.Id,
                                GoodsID = itm.GoodsID,
                                GoodsType = itm.GoodsType,
                                GoodsName = itm.GoodsName,
                                Price = itm.Price,
                                TotalMoney = itm.TotalMoney,
                                SpecsName = "",
                                Quanity = itm.Quanity,
                                Images = itm.GoodsImg
                            };
                            if (itm.GoodsType == 3 && gttimes != null)
                            {
                                var tdetail = gttimes.FirstOrDefault(p => p.Id == long.Parse(itm.OrderDetailID));
                                if (tdetail != null)
                                {
                                    info.Quanity = 1;
                                    // When IsResting is 1, add-on timed items take the stored
                                    // DiscountMoney and keep the stored EndTime. That EndTime sets
                                    // the duration computed below.
                                    if (xorder.IsResting == 1)
                                    {
                                        info.Price = tdetail.DiscountMoney;
                                        info.TotalMoney = tdetail.DiscountMoney;
                                    }
                                    else
                                    {
                                        var goodsinfo = gis.FirstOrDefault(p => p.Id == itm.GoodsID);
                                        if (goodsinfo != null)
                                        {
                                            GoodsTimeRule gs = null;
                                            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting")
                                                && goodsinfo.SellingPriceType == 1)
                                            {
                                                gs = rules.Find(p => p.GoodsID == itm.GoodsID && p.ShopID == xorder.ShopID);
                                            }
                                            if (gs == null)
                                            {
                                                gs = rules.Find(p => p.GoodsID == itm.GoodsID && p.ShopID == goodsinfo.ShopID);
                                            }
                                            // Unlike the main items, add-on timed items are priced
                                            // without the pause list, from their start to
                                            // queryTime. queryTime was read at the top of the
                                            // method and keeps its seconds. EndTime is then set to
                                            // the same moment so the duration matches the amount.
                                            var tmpRtn = orderLogService.CalculateTimeGoodsTimingAmount(tdetail.Id, tdetail.StartTime, queryTime.ToLongValue(), gs);
                                            info.Price = tmpRtn.TotalMoney;
                                            info.TotalMoney = tmpRtn.TotalMoney;
                                            tdetail.EndTime = queryTime.ToLongValue();
                                        }
                                    }
                                    var startDBTime = DateTime.Parse(tdetail.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                    var endDBTime = DateTime.Parse(tdetail.EndTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                    // The duration is truncated to whole minutes, then formatted
                                    // the same way as for the main items.
                                    var cm = (decimal)(int)endDBTime.Subtract(startDBTime).TotalMinutes;
                                    var chargingDuration = "";
                                    if (cm < 60)
                                    {
                                        chargingDuration = cm + "分钟";
                                    }
                                    else
                                    {
                                        var h = Math.Floor(cm / 60);
                                        var d = Math.Floor(cm % 60);
                                        chargingDuration = h + "小时" + (d > 0 ? d + "分钟" : "");
                                    }
                                    info.ChargingDuration = chargingDuration;
                                }
                                else
                                {
                                    info.ChargingDuration = itm.ChargingDuration;
                                }
                            }
                            else
                            {
                                var goodsinfo = gisinfos.FirstOrDefault(g => g.Id == itm.GoodsID);
                                if (goodsinfo != null)
                                {
                                    if (!string.IsNullOrWhiteSpace(goodsinfo.SpecsName))
                                    {
                                        info.SpecsName = goodsinfo.SpecsName;
                                    }
                                    if (goodsinfo.SpecsType == 1 && !string.IsNullOrWhiteSpace(itm.SpecsID))
                                    {
                                        var spec = specsList.FirstOrDefault(s => s.Id == itm.SpecsID);
                                        if (spec != null)
                                        {
                                            info.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                                        }
                                    }
                                    else
                                    {
                                        var taste = tastList.Find(p => p.OrderDetailID == itm.OrderDetailID);
                                        if (taste != null)
                                        {
                                            info.SpecsName = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(taste.GoodsFlavorJson, false);
                                        }
                                    }
                                }
                            }
                            one.Items.Add(info);
                        }
                        // Each add-on's total is added to TotalMoney, so TotalMoney equals
                        // MainOrderMoney plus every listed add-on's AddFoodMoney.
                        one.AddFoodMoney = one.Items.Sum(p => p.TotalMoney);
                        dto.TotalMoney += one.AddFoodMoney;
                        dto.OtherOrderDetailList.Add(one);
                    }
                }
            }
            // Refunds are gathered across the main order and every add-on order, whatever their
            // status. Quantity shows RefundedQty, but Price and TotalMoney are the row's stored
            // values.
            if (allrestDetails.Any(p => p.RefundedQty > 0))
            {
                foreach (var item in allrestDetails.Where(p => p.RefundedQty > 0).ToList())
                {
                    var info = new MPRestaurantOrderDetailOutDto
                    {
                        Id = item.Id,
                        GoodsID = item.GoodsID,
                        GoodsType = item.GoodsType,
                        GoodsName = item.GoodsName,
                        Price = item.Price,
                        TotalMoney = item.TotalMoney,
                        SpecsName = "",
                        Quanity = item.RefundedQty,
                        Images = item.GoodsImg
                    };
                    // Refunded timed items show quantity 1 and their stored duration text, with no
                    // live recalculation.
                    if (item.GoodsType == 3)
                    {
                        info.ChargingDuration = item.ChargingDuration;
                        info.Quanity = 1;
                    }
                    else
                    {
                        var goodsinfo = gisinfos.FirstOrDefault(g => g.Id == item.GoodsID);
                        if (goodsinfo != null)
                        {
                            if (!string.IsNullOrWhiteSpace(goodsinfo.SpecsName))
                            {
                                info.SpecsName = goodsinfo.SpecsName;
                            }
                            if (goodsinfo.SpecsType == 1 && !string.IsNullOrWhiteSpace(item.SpecsID))
                            {
                                var spec = specsList.FirstOrDefault(s => s.Id == item.SpecsID);
                                if (spec != null)
                                {
                                    info.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                                }
                            }
                            else
                            {
                                var taste = tastList.Find(p => p.OrderDetailID == item.OrderDetailID);
                                if (taste != null)
                                {
                                    info.SpecsName = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(taste.GoodsFlavorJson, false);
                                }
                            }
                        }
                    }
                    dto.ReturnOrderDetailList.Add(info);
                }
            }
            // Payments, pay time and activity text are filled only when IsResting is 1. Otherwise
            // Payments and ActInfo stay the empty lists set at the start, and ActualPayMoney stays
            // 0.
            if (xorder.IsResting == 1)
            {
                dto.Payments = (new OrderLogService(_WorkContext).GetConsumeOrderPayments(xorder.Id));
                dto.ActualPayMoney = dto.Payments.Sum(p => p.PayAmount);
                // PayTime is the CreateTime of the order's payment row, or 0 when none is found.
                dto.PayTime = _OrderPaymentRepository.Single(it => it.OrderID == xorder.Id && it.CompID == _WorkContext.CompID, false)?.CreateTime ?? 0;
                //订单活动信息
                List<OrderActivityDto> acts = new List<OrderActivityDto>();
                OrderActivityDto oa = new OrderActivityDto();
                StringBuilder sb = new StringBuilder();
                oa.ActTypeName = "优惠信息";
                // The discount entry appears only when the four discount amounts add up to more
                // than zero. Example: ActivityAmount 5 and ZeroAmount 0.3 give
                // "优惠￥5.30(活动优惠￥5.00抹零优惠￥0.30)"; the parts inside the brackets have no separator.
                decimal prodis = xorder.CouponAmount + xorder.ZeroAmount + xorder.SingleAmount + xorder.ActivityAmount;
                if (prodis > 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.AppendFormat("优惠￥{0}", prodis.ToString("f2"));
                    sb.Append("(");
                    if (xorder.ActivityAmount > 0)
                    {
                        sb.AppendFormat("活动优惠￥{0}", xorder.ActivityAmount.ToString("f2"));
                    }
                    if (xorder.CouponAmount > 0)
                    {
                        sb.AppendFormat("电子券优惠￥{0}", xorder.CouponAmount.ToString("f2"));
                    }
                    if (xorder.ZeroAmount > 0)
                    {
                        sb.AppendFormat("抹零优惠￥{0}", xorder.ZeroAmount.ToString("f2"));
                    }
                    if (xorder.SingleAmount > 0)
                    {
                        sb.AppendFormat("整单优惠￥{0}", xorder.SingleAmount.ToString("f2"));
                    }
                    sb.Append(")");
                    oa.ActMsg = sb.ToString();
                    acts.Add(oa);
                }
                // A second entry collects gifts: gifted balance, gifted points and coupons from
                // activities. Its parts are joined with commas.
                oa = new OrderActivityDto();
                sb = new StringBuilder();
                oa.ActTypeName = "优惠活动";
                if (_MoneyLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == xorder.BillCode && p.ChangeType == 6)) //赠送余额
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.AppendFormat("赠送余额{0}元", _MoneyLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == xorder.BillCode && p.ChangeType == 6).Sum(p => p.ChangeMoney).RemoveZeroNum());
                }
                if (_PointLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.BillCode == xorder.BillCode && p.PointType == 8)) //赠送积分
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.AppendFormat("赠送积分{0}分", _PointLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == xorder.BillCode && p.PointType == 8).Sum(p => p.ChangePoint).RemoveZeroNum());
                }
                var oldActLogs = _ActivityLogRepository.Get(p => p.BillCode == xorder.BillCode && p.CompID == _WorkContext.CompID);
                if (oldActLogs.Any())
                {
                    // Each activity log of this bill code is checked against its activity. Only
                    // activities with IsGiveConpon 1 add coupon text.
                    foreach (var actlog in oldActLogs)
                    {
                        var actInfo = _ActivityRepository.Single(p => p.Id == actlog.ActId && p.CompID == _WorkContext.CompID);
                        if (actInfo != null && actInfo.IsGiveConpon == 1)//活动赠送电子券
                        {
                            //如果是可转增模式，扣除已转送的过滤掉
                            var sedList = _ConponSendLogRepository.Get(p => p.CompID == actInfo.CompID && p.ActivityUseId == actlog.Id && p.IsTransferred == 0);
                            // Coupons are grouped by coupon id and shown as the title followed by
                            // a count. Three sends of one coupon become one "Title3张" part, and a
                            // coupon id that resolves to null is left out.
                            foreach (var cs in sedList.GroupBy(g => g.ConponID))
                            {
                                var conpon = new ConponService(_WorkContext).GetByID(cs.Key);
                                if (conpon != null)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append(",");
                                    }
                                    sb.AppendFormat("{0}{1}张", conpon.Title, cs.Count());
                                }
                            }
                        }
                    }
                }
                oa.ActMsg = sb.ToString();
                // The gift entry is added only when at least one part was written, so ActInfo may
                // hold zero, one or two entries.
                if (oa.ActMsg.Length > 0)
                {
                    acts.Add(oa);
                }
                dto.ActInfo = acts;
            }
            // Success uses code 1 and status 000000 with an empty message.
            return new ToResultJson(1, "000000", "", dto);
        }
    }
}
