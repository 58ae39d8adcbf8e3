using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The restaurant's checkouts: a table's order (the resting sales order the table's dishes
    /// stand on) settled at the cashier, and a scan-to-order bill paid in the mini program.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// 餐厅商品消费: the table's resting order (Order.OrderID) settled as a goods consume; its
        /// restaurant orders are closed (8), its timed dishes end, and the table (RoomID) is free
        /// once no other open order sits on it (the room cache is dropped once saved).
        /// </summary>
        public ToResultJson SaveRestaurantGoodsConsume(RestaurantGoodsConsumeBillDto inputDto, ref List<string> countCardUseIds, int IsSupplement = 0)
        {
            if (inputDto.Details == null || !inputDto.Details.Any())
            {
                return new ToResultJson(0, "300049");
            }
            if (countCardUseIds == null)
            {
                countCardUseIds = new List<string>();
            }
            ConsumeSave s;
            var refused = BeginConsumeSave(inputDto.Order, inputDto, inputDto.MemberPwd, inputDto.DaughterID,
                (int)OrderTypeEnum.GoodsConsume, BillTypeEnum.OrderLog, IsSupplement, out s);
            if (refused != null)
            {
                return refused;
            }
            if (s.Resting != null && s.Resting.OrderType > 0)
            {
                s.Order.OrderType = s.Resting.OrderType;
                s.Order.OpenType = s.Resting.OpenType;
            }
            refused = AddConsumeDetails(s, inputDto.Details, ref countCardUseIds)
                ?? PayConsumeOrder(s) ?? UseConsumeActivities(s, inputDto.Activities, (int)ActTypeEnum.消费) ?? UseConsumeConpons(s, inputDto.Conpons);
            if (refused != null)
            {
                return refused;
            }
            SettleRestaurantOrders(s, (int)StatusTypeEnum.closed);
            FreeRestaurantRoom(s.Order);
            var result = EndConsumeSave(s, inputDto.APIVersionNumber, "HYCPXFTZ");
            if (result.status == 1)
            {
                new RoomInfoService(_WorkContext).RemoveCacheList();
                UploadConsumeReceipt(s.Order, inputDto.IotReceiptSend, inputDto.IotAlipayUID, inputDto.IotDeviceID, inputDto.IotFtoken, s.Payments);
            }
            return result;
        }

        /// <summary>
        /// 扫码点餐支付: the mini program's bill for a restaurant order (Order.OrderId). An order
        /// already placed is settled (its sales order's dishes replaced by the bill's); an order paid
        /// before it is placed is created here with its dishes, waiting for the kitchen
        /// (RestaurantStatus 0) under the next call number. The restaurant orders take the bill's
        /// status.
        /// </summary>
        internal ToResultJson SaveRestaurantAccountBill(MPRestaurantConsumeBillDto inputDto)
        {
            if (inputDto.Order == null || inputDto.Details == null || !inputDto.Details.Any())
            {
                return new ToResultJson(0, "300049");
            }
            var restaurantId = inputDto.Order.OrderId;
            var rorder = string.IsNullOrWhiteSpace(restaurantId) ? null : _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == restaurantId);
            if (rorder != null && !string.IsNullOrWhiteSpace(rorder.OrderId))
            {
                inputDto.Order.OrderID = rorder.OrderId;
            }
            if (!string.IsNullOrWhiteSpace(inputDto.ShopID))
            {
                _WorkContext.ShopID = inputDto.ShopID;
            }
            ConsumeSave s;
            var refused = BeginConsumeSave(inputDto.Order, inputDto, null, null,
                (int)OrderTypeEnum.Restaurant, BillTypeEnum.MPRestaurantPay, 1, out s);
            if (refused != null)
            {
                return refused;
            }
            var model = s.Order;
            model.OpenID = inputDto.Order.OpenID;
            model.RoomID = string.IsNullOrWhiteSpace(model.RoomID) ? inputDto.Order.DeskNo : model.RoomID;
            var countCardUseIds = new List<string>();
            refused = AddConsumeDetails(s, inputDto.Details, ref countCardUseIds, false)
                ?? PayConsumeOrder(s) ?? UseConsumeActivities(s, inputDto.Activities, (int)ActTypeEnum.消费) ?? UseConsumeConpons(s, inputDto.Conpons);
            if (refused != null)
            {
                ReleaseCountCards(countCardUseIds);
                return refused;
            }
            bool isNew = rorder == null;
            if (isNew)
            {
                rorder = new RestaurantOrderLog
                {
                    Id = string.IsNullOrWhiteSpace(restaurantId) ? IdWorker.Current.nextId() : restaurantId,
                    BillCode = GetRestaurantQRCodeNumber(),
                    CallNo = GetRestaurantCallNo(),
                    OrderFlag = 1,
                    MemID = model.MemID,
                    TotalNum = model.TotalNum,
                    TotalMoney = model.DiscountMoney,
                    Remark = model.Remark,
                    ShopID = model.ShopID,
                    OpenID = inputDto.Order.OpenID,
                    OrderOpenID = inputDto.Order.OpenID,
                    DeskNo = inputDto.Order.DeskNo,
                    RoomID = model.RoomID,
                    RestaurantStatus = 0,
                    IsSourceApplet = 1
                };
                rorder.Create(_WorkContext.User);
                rorder.CreateTime = model.CreateTime;
                rorder.UnionOrderId = rorder.Id;
                // the caller prints the ticket of the restaurant order it names: a new one is handed back
                inputDto.Order.OrderId = rorder.Id;
                _RestaurantOrderLogRepository.Create(rorder);
                foreach (var detail in s.Details)
                {
                    var line = new RestaurantOrderDetail
                    {
                        Id = IdWorker.Current.nextId(),
                        OrderID = model.Id,
                        OrderCode = model.BillCode,
                        OrderDetailID = detail.Id,
                        Price = detail.DiscountPrice,
                        TotalMoney = detail.TotalMoney,
                        Point = detail.Point,
                        CompID = model.CompID,
                        DiscountAmount = detail.DiscountAmount,
                        CouponAmount = detail.CouponAmount,
                        Quanity = detail.Number,
                        MemID = model.MemID,
                        SpecsID = detail.SpecsId,
                        GoodsID = detail.GoodsID,
                        GoodsType = detail.GoodsType,
                        GoodsCode = detail.GoodsCode,
                        GoodsName = detail.GoodsName,
                        Profit = detail.Profit,
                        IsPoint = detail.IsPoint,
                        PointPercent = detail.PointPercent,
                        IsPay = 1,
                        ShopID = model.ShopID,
                        CreateTime = model.CreateTime,
                        AddFoodTime = model.CreateTime,
                        Openid = inputDto.Order.OpenID,
                        NickName = inputDto.Order.NickName,
                        DeskNo = inputDto.Order.DeskNo,
                        RoomID = model.RoomID,
                        RestaurantOrderId = rorder.Id,
                        RestaurantUnionOrderId = rorder.Id
                    };
                    _RestaurantOrderDetailRepository.Create(line);
                }
            }
            rorder.OrderId = model.Id;
            rorder.OrderCode = model.BillCode;
            rorder.Status = inputDto.Order.Status;
            if (!isNew)
            {
                _RestaurantOrderLogRepository.Update(rorder);
            }
            SettleRestaurantOrders(s, inputDto.Order.Status);
            var result = EndConsumeSave(s, inputDto.APIVersionNumber, "HYCPXFTZ");
            ReleaseCountCards(countCardUseIds);
            return result;
        }

        /// <summary>
        /// The restaurant orders standing on the settled sales order take its bill code and the
        /// status given, their dishes are paid, and its timed dishes end now (charged at the bill's
        /// amount for the line).
        /// </summary>
        private void SettleRestaurantOrders(ConsumeSave s, int status)
        {
            var model = s.Order;
            foreach (var rorder in _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderId == model.Id).ToList())
            {
                rorder.Status = status;
                rorder.OrderCode = model.BillCode;
                _RestaurantOrderLogRepository.Update(rorder);
            }
            foreach (var dish in _RestaurantOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.IsPay != 1).ToList())
            {
                dish.IsPay = 1;
                dish.OrderCode = model.BillCode;
                _RestaurantOrderDetailRepository.Update(dish);
            }
            foreach (var timed in _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id && p.EndTime == 0).ToList())
            {
                var line = s.InputDetails.FirstOrDefault(p => p.GoodsType == (int)OrderDetailGoodsTypeEnum.Timing
                    && (p.IndustryObjectID == timed.Id.ToString() || p.ClockStopGoodsTimeDetailID == timed.Id.ToString()));
                timed.EndTime = line != null && line.EndTime > 0 ? line.EndTime : model.CreateTime;
                if (line != null)
                {
                    timed.DiscountMoney = line.TotalMoney - line.DiscountAmount - line.CouponAmount;
                }
                timed.OrderCreateTime = model.CreateTime;
                _OrderGoodsTimeDetailRepository.Update(timed);
            }
        }

        /// <summary>
        /// The table of a settled order is free again (0) unless another open table order of the
        /// shop still sits on it.
        /// </summary>
        private void FreeRestaurantRoom(OrderLog model)
        {
            if (string.IsNullOrWhiteSpace(model.RoomID))
            {
                return;
            }
            var roomId = model.RoomID;
            var room = _RoomInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == roomId);
            if (room != null && !_OrderLogRepository.GetAll().Any(p => p.CompID == _WorkContext.CompID && p.ShopID == model.ShopID && p.RoomID == roomId
                && p.Id != model.Id && p.IsResting != 1 && p.RevokeState == 0))
            {
                room.RoomStatus = (int)RoomStatus.空闲;
                room.ModifyTime = DateTime.Now.ToLongValue();
                room.ModifyUid = _WorkContext.UID;
                _RoomInfoRepository.Update(room);
            }
        }
    }
}
