/*
 * Changes the kitchen status of one restaurant order in the current company and shop, chosen by
 * operateType: "1" accepts, "2" marks the meal served, "3" cancels and "4" rejects. It first loads
 * the restaurant order rorder, its parent order xorder and, when xorder has a RoomID, the room; a
 * missing record ends the call with an error before anything changes. Cancel and reject move
 * remaining quantities on the restaurant order details into RefundedQty, trim or delete the
 * matching rows on xorder, and can mark xorder revoked and free the room. Collective orders
 * (OrderFlag 2) link a master, whose Id equals its UnionOrderId, with sub-orders that carry that
 * Id, and master, sub-order and plain orders follow different steps. One _UnitOfWork.Commit at the
 * end decides the outcome, after which the room cache is cleared, accepted orders may be printed
 * and a change log is written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Garvetra.NPOI;
using Luck.Weixin.DTO;
using Luck.Server.Application;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///  服务
    /// </summary>
    public partial class RestaurantService : ServiceBase
    {
        /// <summary>
        /// 操作订单状态
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="operateType"></param>
        /// <returns></returns>
        public ToResultJson OperateRestaurantOrderStatus(string orderId, string operateType)
        {
            // The restaurant order must belong to the caller's company and shop; a row with Status
            // 5 is reported as missing just like an absent one, so no operation reaches it.
            var rorder = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.Id == orderId);
            if (rorder == null || rorder.Status == 5) return new ToResultJson(0, "009905", "订单信息不存在");

            // The parent order is looked up by rorder.OrderId and company only; its detail rows,
            // time-charged rows and revoke fields are what cancel and reject edit below.
            var xorder = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == rorder.OrderId);
            if (xorder == null) return new ToResultJson(0, "009905", "订单信息不存在");

            RoomInfo roominfo = null;
            // The room is loaded only for orders bound to one; a RoomID that points to a deleted
            // or missing room stops the call, while an order with no RoomID leaves roominfo null
            // and skips every room step later.
            if (!string.IsNullOrWhiteSpace(xorder.RoomID))
            {
                roominfo = _RoomInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == xorder.RoomID);
                if (roominfo == null || string.IsNullOrWhiteSpace(roominfo.Id)) return new ToResultJson(0, "009905", "房台信息不存在");
            }

            // Taken once so that every charging duration in this call is measured against the same
            // instant; RevokeTime also uses it wherever the code passes nowtime.
            DateTime nowtime = DateTime.Now;
            // rWorder is taken before any field of rorder is changed and is handed to CreateLog
            // together with the changed rorder at the end, so the log can hold both states.
            RestaurantOrderLog rWorder = rorder.DeepCopyByReflect();
            // The back-kitchen settings are read before the switch because DiningMode drives the
            // accept step and AutoReceivePrint decides printing after the commit.
            var config = new RestaurantService(_WorkContext).FindBackKitchenConfigInfo();
            string operateTypeDesc = ""; //1接单 2出餐 3撤单 4拒单
            // An operateType outside "1" to "4" matches no case: nothing is changed, Commit still
            // runs, and on success the message is "操作成功" with an empty prefix.
            switch (operateType)
            {
                case "1":
                    operateTypeDesc = "接单";
                    // Accept is allowed only from RestaurantStatus 0, so accepting the same order
                    // a second time returns 990302 without writing anything.
                    if (rorder.RestaurantStatus != 0) return new ToResultJson(0, "990302", "该订单状态不可进行接单操作");

                    rorder.RestaurantStatus = 1;
                    // With DiningMode 1 the order jumps straight from 0 to 2; since serving below
                    // requires status 1, such an order never goes through the serve step.
                    if (config.DiningMode == 1)
                        rorder.RestaurantStatus = 2;

                    _RestaurantOrderLogRepository.Update(rorder);
                    break;
                case "2":
                    operateTypeDesc = "出餐";
                    // Serve is allowed only from status 1, the value accept sets when DiningMode
                    // is not 1.
                    if (rorder.RestaurantStatus != 1) return new ToResultJson(0, "990302", "该订单状态不可进行出餐操作");

                    rorder.RestaurantStatus = 2;
                    _RestaurantOrderLogRepository.Update(rorder);
                    break;
                case "3":
                    //集合点餐撤单有主子单关系和子点单关系，点击撤销子点单：优先撤销子点单及所有子点单的子点单；点击撤销总主单：则优先撤销所有子点单及所有子点单的子点单，再撤销这个主订单）
                    operateTypeDesc = "撤单";
                    // Cancel is refused once the order is at 3 or 4 (the values cancel and reject
                    // set), and for collective orders also at 5, which the reject step gives a
                    // master whose sub-orders still hold quantity; a plain order at 5 can still be
                    // cancelled.
                    if (rorder.RestaurantStatus == 3 || rorder.RestaurantStatus == 4 || (rorder.OrderFlag == 2 && rorder.RestaurantStatus == 5)) return new ToResultJson(0, "990302", "该订单状态不可进行撤单操作");

                    // A parent order with IsResting 1 blocks cancelling altogether; this result
                    // carries only the code 990301 and no message text.
                    if (xorder.IsResting == 1)
                        return new ToResultJson(0, "990301");//【已结账的包桌订单，不能放弃餐品】

                    // OrderFlag 2 marks a collective order; for cancel, the else branch further
                    // down treats every other order the same way a collective sub-order is treated
                    // here.
                    if (rorder.OrderFlag == 2)
                    {
                        //集合点餐
                        if (rorder.Id == rorder.UnionOrderId)
                        {
                            // Because the master's UnionOrderId is its own Id, this query returns
                            // the master together with every sub-order not at 3 or 4 and not
                            // Status 5, so cancelling the master cancels the whole group.
                            var primaryOrderList =
                            _RestaurantOrderLogRepository.Get(
                                p =>
                                    p.CompID == _WorkContext.CompID && p.UnionOrderId == rorder.Id &&
                                    p.RestaurantStatus != 3 && p.RestaurantStatus != 4 &&
                                    p.Status != 5);
                            if (primaryOrderList != null)
                            {
                                foreach (var primaryorder in primaryOrderList)
                                {
                                    // Every row in the group is set to 3 before the details are
                                    // touched, so the group is cancelled even if no detail line
                                    // has quantity left.
                                    primaryorder.RestaurantStatus = 3;
                                    _RestaurantOrderLogRepository.Update(primaryorder);
                                }
                                // The Ids of the whole group, master included, select the detail
                                // lines refunded below.
                                var orderIds = primaryOrderList.Select(p => p.Id).ToList();
                                // Only detail lines with quantity above zero are read; lines
                                // already fully refunded are left as they are.
                                var details = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && orderIds.Contains(p.RestaurantOrderId) && p.Quanity > decimal.Zero);
                                if (details != null)
                                {
                                    // The time-charged rows for the whole parent order are read
                                    // once and searched per item below instead of being queried
                                    // for each timed item.
                                    var ordertimeddetails = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);
                                    foreach (var item in details)
                                    {
                                        // The whole remaining quantity moves to RefundedQty:
                                        // Quanity 3 with RefundedQty 1 becomes Quanity 0 and
                                        // RefundedQty 4.
                                        item.RefundedQty += item.Quanity;
                                        item.Quanity = decimal.Zero;
                                        // GoodsType 3 items are time-charged: they are matched to
                                        // their time row through OrderDetailID and get a charging
                                        // duration written on them.
                                        if (item.GoodsType == 3 && ordertimeddetails != null)
                                        {
                                            // The time row's Id is numeric while OrderDetailID is
                                            // a string, so the match compares the Id's string
                                            // form.
                                            var orderdet = ordertimeddetails.Find(p => p.Id.ToString() == item.OrderDetailID);
                                            if (orderdet != null)
                                            {
                                                // Both ends go through the same ToLongValue,
                                                // NumberToDate and DateTime.Parse chain, so the
                                                // stored numeric start time and the current time are
                                                // parsed in one format before subtracting.
                                                var start =
                                                    DateTime.Parse(orderdet.StartTime.ToString().NumberToDate());
                                                var end =
                                                    DateTime.Parse(nowtime.ToLongValue().ToString().NumberToDate());
                                                // The (int) cast drops partial minutes: 59 minutes
                                                // 50 seconds counts as 59 and stays in the
                                                // under-an-hour branch.
                                                var min = (decimal)(int)(end - start).TotalMinutes;
                                                string chargingDuration = "";//计费时长
                                                // Under an hour the text is the minute count alone,
                                                // for example 45 gives "45分钟".
                                                if (min < 60)
                                                {
                                                    chargingDuration = min + "分钟";
                                                }
                                                else
                                                {
                                                    // From an hour up the text splits into hours and
                                                    // leftover minutes: 85 gives hour 1 and minute 25,
                                                    // "1小时25分钟"; 120 gives hour 2 and minute 0, and the
                                                    // zero minutes are left out, "2小时".
                                                    decimal hour = Math.Floor(min / 60);
                                                    decimal minute = Math.Floor(min % 60);
                                                    chargingDuration = hour + "小时" + (minute > 0 ? minute + "分钟" : "");
                                                }
                                                item.ChargingDuration = chargingDuration;

                                                //计时商品整单撤单退剩余计时时间不退金额
                                                item.Price = decimal.Zero;
                                                item.TotalMoney = decimal.Zero;
                                            }
                                        }
                                        // Each fetched line is saved whether or not it is timed,
                                        // so every one of them ends with Quanity 0.
                                        _RestaurantOrderDetailRepository.Update(item);
                                    }

                                    // Non-timed lines point at order detail rows by string Id,
                                    // timed lines at time rows by numeric Id; the two lists feed
                                    // the two deletes below.
                                    var orderDetailIds = details.Where(p => p.GoodsType != 3).Select(p => p.OrderDetailID).ToList();
                                    // long.Parse throws for a timed line whose OrderDetailID is
                                    // not a number, which ends the call before Commit is reached.
                                    var orderTimDetailIds = details.Where(p => p.GoodsType == 3).Select(p => long.Parse(p.OrderDetailID)).ToList();
                                    if (orderDetailIds != null && orderDetailIds.Any())
                                    {
                                        // On a master cancel the matching order detail rows are
                                        // deleted outright, whatever their quantity, unlike the
                                        // sub-order path, which reduces them line by line.
                                        _OrderDetailRepository.Delete(
                                            p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                                 orderDetailIds.Contains(p.Id));
                                    }
                                    if (orderTimDetailIds != null && orderTimDetailIds.Any())
                                    {
                                        _OrderGoodsTimeDetailRepository.Delete(
                                            p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                                 orderTimDetailIds.Contains(p.Id));
                                    }
                                    // A master cancel revokes the parent order whenever the detail
                                    // query returns a list, even an empty one.
                                    xorder.RevokeState = 1;
                                    xorder.RevokeRemark = "点餐订单整单撤单";
                                    xorder.RevokeTime = nowtime.ToLongValue();
                                    xorder.RevokeUid = _WorkContext.UID;
                                    _OrderLogRepository.Update(xorder);
                                }
                            }
                        }
                        else
                        {
                            // A sub-order cancel changes only this order first; whether the parent
                            // order is revoked depends on what the other restaurant orders still
                            // hold.
                            rorder.RestaurantStatus = 3;
                            _RestaurantOrderLogRepository.Update(rorder);
                            // Only this order's lines with quantity above zero are processed.
                            var details = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.RestaurantOrderId == rorder.Id && p.Quanity > decimal.Zero);
                            // Declared outside the detail block because the sibling check further
                            // down runs even when the detail query returns null.
                            List<RestaurantOrderLog> otherOrders = null;
                            if (details != null)
                            {
                                var orderDetailIds = details.Where(p => p.GoodsType != 3).Select(p => p.OrderDetailID).ToList();
                                var orderTimDetailIds = details.Where(p => p.GoodsType == 3).Select(p => long.Parse(p.OrderDetailID)).ToList();
                                if (orderDetailIds != null && orderDetailIds.Any())
                                {
                                    // The matching order detail rows are read and trimmed before
                                    // the loop further down sets each item's Quanity to 0, because
                                    // the trimming needs the quantity still on each item.
                                    var orderdetail = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id && orderDetailIds.Contains(p.Id));
                                    var filterdetails = details.Where(p => p.GoodsType != 3).ToList();
                                    foreach (var itm in filterdetails)
                                    {
                                        // Lines without a matching order detail row are skipped
                                        // here but are still refunded in the loop below.
                                        var od = orderdetail.FirstOrDefault(p => p.Id == itm.OrderDetailID);
                                        if (od != null)
                                        {
                                            // A row whose refundable quantity is used up by this
                                            // cancel is deleted; otherwise it shrinks. Example:
                                            // Number 5, RefundableQty 5, Quanity 2, DiscountPrice
                                            // 12 leaves Number 3, RefundableQty 3, TotalMoney 36;
                                            // RefundableQty 2 with Quanity 2 deletes the row.
                                            if (od.RefundableQty - itm.Quanity <= decimal.Zero)
                                            {
                                                _OrderDetailRepository.Delete(od);
                                            }
                                            else
                                            {
                                                od.Number = od.Number - itm.Quanity;
                                                // RefundableQty is reset to the new Number rather
                                                // than reduced on its own, and TotalMoney is
                                                // recomputed from DiscountPrice.
                                                od.RefundableQty = od.Number;
                                                od.TotalMoney = od.Number * od.DiscountPrice;
                                                _OrderDetailRepository.Update(od);
                                            }
                                        }

                                    }
                                }
                                // Time rows of the cancelled timed items are removed by their
                                // numeric Id, limited to this parent order.
                                if (orderTimDetailIds != null && orderTimDetailIds.Any())
                                {
                                    _OrderGoodsTimeDetailRepository.Delete(
                                        p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                             orderTimDetailIds.Contains(p.Id));
                                }

                                // Durations below are written only for timed items whose row this
                                // read returns.
                                var ordertimedetails = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);
                                // This loop has to stay after the trimming above: it zeroes
                                // Quanity, which the trimming reads.
                                foreach (var item in details)
                                {
                                    item.RefundedQty += item.Quanity;
                                    item.Quanity = decimal.Zero;
                                    if (item.GoodsType == 3 && ordertimedetails != null)
                                    {
                                        var orderdet = ordertimedetails.Find(p => p.Id.ToString() == item.OrderDetailID);
                                        if (orderdet != null)
                                        {
                                            var start =
                                                DateTime.Parse(orderdet.StartTime.ToString().NumberToDate());
                                            var end =
                                                DateTime.Parse(nowtime.ToLongValue().ToString().NumberToDate());
                                            var min = (decimal)(int)(end - start).TotalMinutes;
                                            string chargingDuration = "";//计费时长
                                            if (min < 60)
                                            {
                                                chargingDuration = min + "分钟";
                                            }
                                            else
                                            {
                                                decimal hour = Math.Floor(min / 60);
                                                decimal minute = Math.Floor(min % 60);
                                                chargingDuration = hour + "小时" + (minute > 0 ? minute + "分钟" : "");
                                            }
                                            item.ChargingDuration = chargingDuration;

                                            //计时商品整单撤单退剩余计时时间不退金额
                                            item.Price = decimal.Zero;
                                            item.TotalMoney = decimal.Zero;
                                        }
                                    }
                                    _RestaurantOrderDetailRepository.Update(item);
                                }
                            }
                            // The other restaurant orders on the same parent order are found by
                            // OrderId, not UnionOrderId, leaving out those at 3 or 4 or with
                            // Status 5.
                            otherOrders = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.Id != rorder.Id && p.RestaurantStatus != 3 && p.RestaurantStatus != 4 && p.Status != 5 && p.OrderId == xorder.Id);
                            if (otherOrders != null)
                            {
                                var otherorderIds = otherOrders.Select(p => p.Id).ToList();
                                // If none of those orders has a line with quantity left, they are
                                // all set to 3 and the parent order is revoked; with an empty list
                                // no line can match, so cancelling the last live order revokes the
                                // parent.
                                if (!_RestaurantOrderDetailRepository.Contains(p => p.CompID == _WorkContext.CompID && otherorderIds.Contains(p.RestaurantOrderId) && p.Quanity > decimal.Zero))
                                {
                                    foreach (var otherOrder in otherOrders)
                                    {
                                        otherOrder.RestaurantStatus = 3;
                                        _RestaurantOrderLogRepository.Update(otherOrder);
                                    }
                                    xorder.RevokeState = 1;
                                    xorder.RevokeRemark = "点餐订单整单撤单";
                                    // Here RevokeTime is read from the clock at this point rather
                                    // than from nowtime.
                                    xorder.RevokeTime = DateTime.Now.ToLongValue();
                                    xorder.RevokeUid = _WorkContext.UID;
                                    _OrderLogRepository.Update(xorder);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Plain orders follow the same steps as a collective sub-order: cancel
                        // this order, trim or delete its order detail rows, refund its lines, then
                        // revoke the parent when no other order holds quantity.
                        rorder.RestaurantStatus = 3;
                        _RestaurantOrderLogRepository.Update(rorder);
                        var details = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.RestaurantOrderId == rorder.Id && p.Quanity > decimal.Zero);
                        if (details != null)
                        {
                            var orderDetailIds = details.Where(p => p.GoodsType != 3).Select(p => p.OrderDetailID).ToList();
                            var orderTimDetailIds = details.Where(p => p.GoodsType == 3).Select(p => long.Parse(p.OrderDetailID)).ToList();
                            if (orderDetailIds != null && orderDetailIds.Any())
                            {
                                var orderdetail = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id && orderDetailIds.Contains(p.Id));
                                var filterdetails = details.Where(p => p.GoodsType != 3).ToList();
                                foreach (var itm in filterdetails)
                                {
                                    var od = orderdetail.FirstOrDefault(p => p.Id == itm.OrderDetailID);
                                    if (od != null)
                                    {
                                        if (od.RefundableQty - itm.Quanity <= decimal.Zero)
                                        {
                                            _OrderDetailRepository.Delete(od);
                                        }
                                        else
                                        {
                                            od.Number = od.Number - itm.Quanity;
                                            od.RefundableQty = od.Number;
                                            od.TotalMoney = od.Number * od.DiscountPrice;
                                            _OrderDetailRepository.Update(od);
                                        }
                                    }

                                }
                            }
                            if (orderTimDetailIds != null && orderTimDetailIds.Any())
                            {
                                _OrderGoodsTimeDetailRepository.Delete(
                                    p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                         orderTimDetailIds.Contains(p.Id));
                            }

                            var ordertimedetails = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);
                            // As in the sub-order path, Quanity is zeroed only after the trimming
                            // above has used it.
                            foreach (var item in details)
                            {
                                item.RefundedQty += item.Quanity;
                                item.Quanity = decimal.Zero;
                                if (item.GoodsType == 3 && ordertimedetails != null)
                                {
                                    var orderdet = ordertimedetails.Find(p => p.Id.ToString() == item.OrderDetailID);
                                    if (orderdet != null)
                                    {
                                        var start =
                                            DateTime.Parse(orderdet.StartTime.ToString().NumberToDate());
                                        var end =
                                            DateTime.Parse(nowtime.ToLongValue().ToString().NumberToDate());
                                        var min = (decimal)(int)(end - start).TotalMinutes;
                                        string chargingDuration = "";//计费时长
                                        if (min < 60)
                                        {
                                            chargingDuration = min + "分钟";
                                        }
                                        else
                                        {
                                            decimal hour = Math.Floor(min / 60);
                                            decimal minute = Math.Floor(min % 60);
                                            chargingDuration = hour + "小时" + (minute > 0 ? minute + "分钟" : "");
                                        }
                                        item.ChargingDuration = chargingDuration;

                                        //计时商品整单撤单退剩余计时时间不退金额
                                        item.Price = decimal.Zero;
                                        item.TotalMoney = decimal.Zero;
                                    }
                                }
                                _RestaurantOrderDetailRepository.Update(item);
                            }
                        }
                        // Same sibling check as for sub-orders: every live restaurant order on the
                        // parent order other than this one.
                        var otherOrders = _RestaurantOrderLogRepository.Get(
                                p => p.CompID == _WorkContext.CompID && p.Id != rorder.Id &&
                                     p.RestaurantStatus != 3 && p.RestaurantStatus != 4 && p.Status != 5 &&
                                     p.OrderId == xorder.Id);
                        if (otherOrders != null)
                        {
                            var otherorderIds = otherOrders.Select(p => p.Id).ToList();
                            if (!_RestaurantOrderDetailRepository.Contains(p => p.CompID == _WorkContext.CompID && otherorderIds.Contains(p.RestaurantOrderId) && p.Quanity > decimal.Zero))
                            {
                                foreach (var otherOrder in otherOrders)
                                {
                                    otherOrder.RestaurantStatus = 3;
                                    _RestaurantOrderLogRepository.Update(otherOrder);
                                }
                                xorder.RevokeState = 1;
                                xorder.RevokeRemark = "点餐订单整单撤单";
                                xorder.RevokeTime = DateTime.Now.ToLongValue();
                                xorder.RevokeUid = _WorkContext.UID;
                                _OrderLogRepository.Update(xorder);
                            }
                        }
                    }

                    // The room is freed only when the parent order carries RevokeState 1 at this
                    // point and a room was loaded at the start.
                    if (xorder.RevokeState == 1 && roominfo != null)
                    {
                        // Another order in the same company, shop and room with IsResting 3 or 4,
                        // OpenType 2 and RevokeState 0 keeps the room occupied; the parent order
                        // itself is left out of the check.
                        if (!_OrderLogRepository.GetAll().Any(p => p.CompID == _WorkContext.CompID && p.ShopID == xorder.ShopID && (p.IsResting == 3 || p.IsResting == 4) && p.OpenType == 2 && p.RoomID == xorder.RoomID && p.Id != xorder.Id && p.RevokeState == 0))
                        {
                            // After a successful Commit below, the room cache is cleared because
                            // roominfo is set.
                            roominfo.RoomStatus = (int)RoomStatus.空闲;
                            _RoomInfoRepository.Update(roominfo);
                        }
                    }

                    break;
                case "4":
                    operateTypeDesc = "拒单";
                    //集合点餐拒单有主子单关系和子点单关系，点击拒单子点单：优先拒单子点单及所有子点单的子点单；点击拒单总主单：则优先拒单所有子点单及所有子点单的子点单，再拒单这个主订单）
                    if (rorder.RestaurantStatus != 0 && rorder.RestaurantStatus != 5)
                        return new ToResultJson(0, "990302", "该订单状态不可进行拒单操作");

                    if (rorder.OrderFlag == 2)
                    {
                        //集合点餐
                        if (rorder.Id == rorder.UnionOrderId)
                        {
                            // A master reject refunds only the master's own lines, unlike a master
                            // cancel, which takes in the whole group.
                            var details = _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.CompID == _WorkContext.CompID && p.RestaurantOrderId == rorder.Id && p.Quanity > decimal.Zero);
                            if (details != null)
                            {
                                // The time rows are read once for the whole parent order and
                                // searched for each timed item.
                                var ordertimedetails = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);
                                foreach (var item in details)
                                {
                                    item.RefundedQty += item.Quanity;
                                    item.Quanity = decimal.Zero;
                                    if (item.GoodsType == 3 && ordertimedetails != null)
                                    {
                                        var orderdet = ordertimedetails.Find(p => p.Id.ToString() == item.OrderDetailID);
                                        if (orderdet != null)
                                        {
                                            var start =
                                                DateTime.Parse(orderdet.StartTime.ToString().NumberToDate());
                                            var end =
                                                DateTime.Parse(nowtime.ToLongValue().ToString().NumberToDate());
                                            var min = (decimal)(int)(end - start).TotalMinutes;
                                            string chargingDuration = "";//计费时长
                                            if (min < 60)
                                            {
                                                chargingDuration = min + "分钟";
                                            }
                                            else
                                            {
                                                decimal hour = Math.Floor(min / 60);
                                                decimal minute = Math.Floor(min % 60);
                                                chargingDuration = hour + "小时" + (minute > 0 ? minute + "分钟" : "");
                                            }
                                            item.ChargingDuration = chargingDuration;

                                            // Reject, unlike cancel, is allowed when IsResting is
                                            // 1; then the timed item keeps its price and total and
                                            // only the duration is written.
                                            if (xorder.IsResting != 1)
                                            {
                                                //计时商品整单撤单退剩余计时时间不退金额
                                                item.Price = decimal.Zero;
                                                item.TotalMoney = decimal.Zero;
                                            }
                                        }
                                    }
                                    _RestaurantOrderDetailRepository.Update(item);
                                }
                            }
                            // Sub-orders of this master that are still live; the master itself is
                            // left out here.
                            var otherOrders =
                                _RestaurantOrderLogRepository.Get(
                                    p =>
                                        p.CompID == _WorkContext.CompID &&
                                         p.UnionOrderId == rorder.Id && p.Id != rorder.Id &&
                                         p.RestaurantStatus != 3 && p.RestaurantStatus != 4 && p.Status != 5);
                            // With no live sub-orders the master goes to 4.
                            if (otherOrders == null || !otherOrders.Any())
                            {
                                rorder.RestaurantStatus = 4;
                                _RestaurantOrderLogRepository.Update(rorder);
                            }
                            else
                            {
                                var orderIds = otherOrders.Select(p => p.Id).ToList();
                                // If the live sub-orders have no quantity left the master goes to
                                // 4, otherwise to 5; a master with one sub-order still holding 2
                                // portions ends at 5, which keeps it open for a later reject and
                                // blocks cancel.
                                if (!_RestaurantOrderDetailRepository.Contains(p => p.CompID == _WorkContext.CompID && orderIds.Contains(p.RestaurantOrderId) && p.Quanity > decimal.Zero))
                                {
                                    rorder.RestaurantStatus = 4;
                                }
                                else
                                {
                                    rorder.RestaurantStatus = 5;
                                }
                                _RestaurantOrderLogRepository.Update(rorder);
                            }
                            // With IsResting above 1 the order detail and time rows of the
                            // refunded lines are deleted; with 0 or 1 they stay on the parent
                            // order.
                            if (xorder.IsResting > 1)
                            {
                                var orderdetailIds = details.Where(p => p.GoodsType != 3).Select(p => p.OrderDetailID).ToList();
                                var orderTimDetailIds = details.Where(p => p.GoodsType == 3).Select(p => long.Parse(p.OrderDetailID)).ToList();
                                if (orderdetailIds != null && orderdetailIds.Any())
                                {
                                    _OrderDetailRepository.Delete(
                                        p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                             orderdetailIds.Contains(p.Id));
                                }
                                if (orderTimDetailIds != null && orderTimDetailIds.Any())
                                {
                                    _OrderGoodsTimeDetailRepository.Delete(
                                        p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                             orderTimDetailIds.Contains(p.Id));
                                }
                                // The parent order is revoked only when the master reached 4, that
                                // is when no live sub-order holds quantity.
                                if (rorder.RestaurantStatus == 4)
                                {
                                    xorder.RevokeState = 1;
                                    xorder.RevokeRemark = "点餐订单主单拒单";
                                    xorder.RevokeTime = nowtime.ToLongValue();
                                    xorder.RevokeUid = _WorkContext.UID;
                                    _OrderLogRepository.Update(xorder);
                                }
                            }
                        }
                        else
                        {
                            // A sub-order reject refunds this sub-order's lines and then decides
                            // from its siblings whether the master is closed too.
                            var details = _RestaurantOrderDetailRepository.Get(x => x.CompID == _WorkContext.CompID && x.RestaurantOrderId == rorder.Id && x.Quanity > decimal.Zero);

                            if (details != null)
                            {
                                var ordertimedetails = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);
                                foreach (var item in details)
                                {
                                    item.RefundedQty += item.Quanity;
                                    item.Quanity = decimal.Zero;
                                    if (item.GoodsType == 3 && ordertimedetails != null)
                                    {
                                        var orderdet = ordertimedetails.Find(p => p.Id.ToString() == item.OrderDetailID);
                                        if (orderdet != null)
                                        {
                                            var start =
                                                DateTime.Parse(orderdet.StartTime.ToString().NumberToDate());
                                            var end =
                                                DateTime.Parse(nowtime.ToLongValue().ToString().NumberToDate());
                                            var min = (decimal)(int)(end - start).TotalMinutes;
                                            string chargingDuration = "";//计费时长
                                            if (min < 60)
                                            {
                                                chargingDuration = min + "分钟";
                                            }
                                            else
                                            {
                                                decimal hour = Math.Floor(min / 60);
                                                decimal minute = Math.Floor(min % 60);
                                                chargingDuration = hour + "小时" + (minute > 0 ? minute + "分钟" : "");
                                            }
                                            item.ChargingDuration = chargingDuration;

                                            if (xorder.IsResting != 1)
                                            {
                                                item.Price = decimal.Zero;
                                                item.TotalMoney = decimal.Zero;
                                            }
                                        }

                                    }
                                    _RestaurantOrderDetailRepository.Update(item);
                                }
                            }
                            // The sub-order always ends at 4, with or without refundable lines.
                            rorder.RestaurantStatus = 4;
                            _RestaurantOrderLogRepository.Update(rorder);

                            // The master is found through this order's UnionOrderId.
                            var mainorder = _RestaurantOrderLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == rorder.UnionOrderId);
                            // The master's own UnionOrderId equals its Id, so unless the master is
                            // already at 3, 4 or 5 it is part of this list, and its own remaining
                            // quantity also keeps it open.
                            var otherOrders = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.UnionOrderId == mainorder.Id && p.Id != rorder.Id && p.RestaurantStatus != 3 && p.RestaurantStatus != 4 && p.RestaurantStatus != 5 && p.Status != 5);
                            if (otherOrders != null && otherOrders.Any())
                            {
                                var orderIds = otherOrders.Select(p => p.Id).ToList();
                                // While any of those orders still has quantity, the master keeps
                                // its current status.
                                if (
                                    _RestaurantOrderDetailRepository.Contains(
                                        p => p.CompID == _WorkContext.CompID && orderIds.Contains(p.RestaurantOrderId) && p.Quanity > decimal.Zero))
                                {

                                }
                                else
                                {
                                    // With nothing left on the siblings the master is set to 3,
                                    // the cancel value, not to 4.
                                    mainorder.RestaurantStatus = 3;
                                    _RestaurantOrderLogRepository.Update(mainorder);
                                }
                            }
                            else
                            {
                                // With no live siblings at all the master is closed the same way.
                                mainorder.RestaurantStatus = 3;
                                _RestaurantOrderLogRepository.Update(mainorder);
                            }
                            // As on the master path, order rows are deleted only with IsResting
                            // above 1, and the parent order is revoked only when the master now
                            // stands at 3.
                            if (xorder.IsResting > 1)
                            {
                                var orderdetailIds = details.Where(p => p.GoodsType != 3).Select(p => p.OrderDetailID).ToList();
                                var orderTimDetailIds = details.Where(p => p.GoodsType == 3).Select(p => long.Parse(p.OrderDetailID)).ToList();
                                if (orderdetailIds != null && orderdetailIds.Any())
                                {
                                    _OrderDetailRepository.Delete(
                                        p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                             orderdetailIds.Contains(p.Id));
                                }
                                if (orderTimDetailIds != null && orderTimDetailIds.Any())
                                {
                                    _OrderGoodsTimeDetailRepository.Delete(
                                        p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                             orderTimDetailIds.Contains(p.Id));
                                }
                                if (mainorder.RestaurantStatus == 3)
                                {
                                    xorder.RevokeState = 1;
                                    xorder.RevokeRemark = "点餐订单加菜单拒单";
                                    xorder.RevokeTime = nowtime.ToLongValue();
                                    xorder.RevokeUid = _WorkContext.UID;
                                    _OrderLogRepository.Update(xorder);
                                }
                            }
                        }
                        // This room step sits inside the collective branch, so it runs after both
                        // the master and the sub-order reject.
                        if (xorder.RevokeState == 1 && roominfo != null)
                        {
                            // Same table-release rule as on cancel: the room goes back to free (0)
                            // only when no other live order of that kind occupies it.
                            if (!_OrderLogRepository.GetAll().Any(p => p.CompID == _WorkContext.CompID && p.ShopID == xorder.ShopID && (p.IsResting == 3 || p.IsResting == 4) && p.OpenType == 2 && p.RoomID == xorder.RoomID && p.Id != xorder.Id && p.RevokeState == 0))
                            {
                                roominfo.RoomStatus = (int)RoomStatus.空闲;
                                _RoomInfoRepository.Update(roominfo);
                            }
                        }
                    }
                    else
                    {
                        // A plain order reject refunds its lines like the collective paths, but
                        // for timed items it only writes the duration and never clears Price or
                        // TotalMoney.
                        var details = _RestaurantOrderDetailRepository.Get(x => x.CompID == _WorkContext.CompID && x.RestaurantOrderId == rorder.Id && x.Quanity > decimal.Zero);
                        if (details != null)
                        {
                            var ordertimedetails = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id);
                            foreach (var item in details)
                            {
                                item.RefundedQty += item.Quanity;
                                item.Quanity = decimal.Zero;
                                if (item.GoodsType == 3 && ordertimedetails != null)
                                {
                                    var orderdet = ordertimedetails.Find(p => p.Id.ToString() == item.OrderDetailID);
                                    if (orderdet != null)
                                    {
                                        var start =
                                            DateTime.Parse(orderdet.StartTime.ToString().NumberToDate());
                                        var end =
                                            DateTime.Parse(nowtime.ToLongValue().ToString().NumberToDate());
                                        var min = (decimal)(int)(end - start).TotalMinutes;
                                        string chargingDuration = "";//计费时长
                                        if (min < 60)
                                        {
                                            chargingDuration = min + "分钟";
                                        }
                                        else
                                        {
                                            decimal hour = Math.Floor(min / 60);
                                            decimal minute = Math.Floor(min % 60);
                                            chargingDuration = hour + "小时" + (minute > 0 ? minute + "分钟" : "");
                                        }
                                        item.ChargingDuration = chargingDuration;
                                    }
                                }
                                _RestaurantOrderDetailRepository.Update(item);
                            }
                        }
                        // The plain order always ends at 4.
                        rorder.RestaurantStatus = 4;
                        _RestaurantOrderLogRepository.Update(rorder);


                        // With IsResting above 1 the order rows of the refunded lines are deleted,
                        // and the parent order is revoked when no other live restaurant order on
                        // it holds quantity.
                        if (xorder.IsResting > 1)
                        {
                            var orderdetailIds = details.Where(p => p.GoodsType != 3).Select(p => p.OrderDetailID).ToList();
                            var orderTimDetailIds = details.Where(p => p.GoodsType == 3).Select(p => long.Parse(p.OrderDetailID)).ToList();
                            if (orderdetailIds != null && orderdetailIds.Any())
                            {
                                _OrderDetailRepository.Delete(
                                    p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                         orderdetailIds.Contains(p.Id));
                            }
                            if (orderTimDetailIds != null && orderTimDetailIds.Any())
                            {
                                _OrderGoodsTimeDetailRepository.Delete(
                                    p => p.CompID == _WorkContext.CompID && p.OrderID == xorder.Id &&
                                         orderTimDetailIds.Contains(p.Id));
                            }
                            var remainOrders = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.Id != rorder.Id && p.RestaurantStatus != 3 && p.RestaurantStatus != 4 && p.Status != 5 && p.OrderId == xorder.Id);
                            // A null result becomes an empty list, so with no other live orders
                            // nothing can match and the parent is revoked.
                            var remainOrderIds = remainOrders == null ? new List<string>() : remainOrders.Select(p => p.Id).ToList();
                            if (rorder.RestaurantStatus == 4 && !_RestaurantOrderDetailRepository.Contains(p => p.CompID == _WorkContext.CompID && remainOrderIds.Contains(p.RestaurantOrderId) && p.Quanity > decimal.Zero))
                            {
                                xorder.RevokeState = 1;
                                xorder.RevokeRemark = "点餐订单主单拒单";
                                xorder.RevokeTime = nowtime.ToLongValue();
                                xorder.RevokeUid = _WorkContext.UID;
                                _OrderLogRepository.Update(xorder);
                            }
                        }
                        // Same room release as in the other branches; with IsResting 0 or 1 this
                        // path does not revoke the parent, so the room stays as it was unless
                        // RevokeState was already 1.
                        if (xorder.RevokeState == 1 && roominfo != null)
                        {
                            if (!_OrderLogRepository.GetAll().Any(p => p.CompID == _WorkContext.CompID && p.ShopID == xorder.ShopID && (p.IsResting == 3 || p.IsResting == 4) && p.OpenType == 2 && p.RoomID == xorder.RoomID && p.Id != xorder.Id && p.RevokeState == 0))
                            {
                                roominfo.RoomStatus = (int)RoomStatus.空闲;
                                _RoomInfoRepository.Update(roominfo);
                            }
                        }
                    }
                    break;
            }

            // Every early return above leaves before this point, so only an operation that passed
            // its checks reaches Commit; the status is 1 when Commit returns true and 0 otherwise.
            ToResultJson result = new ToResultJson();
            result.status = _UnitOfWork.Commit() == true ? 1 : 0;
            if (result.status == 1)
            {
                // The room list cache is cleared whenever the order is bound to a room, not only
                // when the room status changed.
                if (roominfo != null && !string.IsNullOrWhiteSpace(roominfo.Id))
                {
                    new RoomInfoService(_WorkContext).RemoveCacheList();
                }
                result = new ToResultJson(1, "000000", operateTypeDesc + "操作成功");
                // Auto-printing happens only for accept, only after a successful commit, and only
                // when AutoReceivePrint is 1.
                if (operateType == "1" && config.AutoReceivePrint == 1)//开启自动接单
                {
                    try
                    {
                        // A printing failure is logged and swallowed, so the committed accept
                        // still reports success.
                        new RestaurantBackKitchenPrintService(_WorkContext).RestaurantBackKitchenPrint(rorder.Id);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error($"点餐接单打印小票异常：OrderID-{rorder.Id}", ex);
                    }
                }
            }
            else
            {
                // On a failed commit the message is the operation name followed by "操作失败", with
                // code 009902.
                result = new ToResultJson(0, "009902", operateTypeDesc + "操作失败");
            }

            //operateType操作类型：1接单 2出餐 3撤单 4拒单
            CreateLog(rWorder, rorder, ActionsType.Modify, "操作点餐订单".T(), result.msg, (byte)result.status);
            return result;
        }
    }
}
