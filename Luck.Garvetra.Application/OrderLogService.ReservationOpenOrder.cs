/*
 * Turns an open reservation into a resting order to be settled later, and finds that order again.
 * SaveReservationOpenOrder reads the reservation's opening info through ReservationOrderService
 * and builds a consume input from it. It then passes that input through BeginConsumeSave,
 * AddConsumeDetails and EndUnpaidConsumeSave, marking the reservation consumed before the save is
 * ended. GetReservationOpenOrder finds the order by the reservation's bill code, which both share.
 */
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
    public partial class OrderLogService
    {
        /// <summary>
        /// 预约开单: a reservation still open (status 0 or 3) becomes a resting order to be settled
        /// at the checkout, as the reservation's opening reads it (ReservationOrderService
        /// .FindReservationOpenOrderInfo): its member, serving staff or room and its lines (a
        /// count-card line keeps its card). The order takes the reservation's bill code, which
        /// its deposits name, and its deposit amount; the reservation is then consumed (status 5,
        /// VerifiDate now).
        /// </summary>
        public ToResultJson SaveReservationOpenOrder(string reservationOrderId, int apiVersion)
        {
            var opened = new ReservationOrderService(_WorkContext).FindReservationOpenOrderInfo(reservationOrderId);
            // A status other than 1 is the lookup's own refusal, such as a reservation that is not
            // open, and is handed back unchanged.
            if (opened.status != 1)
            {
                return opened;
            }
            var info = (ReservationOpenOrderInfoOutDto)opened.data;
            // The entity is read again because the opening info is a DTO; it supplies the bill
            // code and remark, and it is the row marked consumed below.
            var reservation = _ReservationOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == reservationOrderId);
            var staffs = string.IsNullOrWhiteSpace(info.OpenStaffID) ? new List<OrderStaffCommissionDto>()
                : new List<OrderStaffCommissionDto> { new OrderStaffCommissionDto { StaffId = info.OpenStaffID } };
            // Each reservation line becomes one unit. Its total adds the timed goods' start price
            // to the price: a price of 30 with a start price of 10 gives a TotalMoney of 40, while
            // DiscountPrice stays 30. Only a timing line starts its clock now; every other line
            // gets 0.
            var details = (info.Details ?? new List<ReservationOrderItemInfoOutDto>()).Select(p => new ConsumeOrderDetailInputDto
            {
                GoodsID = p.Id,
                GoodsCode = p.GoodsCode,
                GoodsName = p.GoodsName,
                GoodsType = p.IsCardCount ? (int)OrderDetailGoodsTypeEnum.CountCard : p.GoodsType,
                MemberCountCardID = p.MemberCountCardID,
                Number = 1,
                DiscountPrice = p.Price,
                TotalMoney = p.Price + p.TimeGoodsStartPrice,
                StartTime = p.GoodsType == (int)OrderDetailGoodsTypeEnum.Timing ? DateTime.Now.ToLongValue() : 0
            }).ToList();
            // TotalMoney and DiscountMoney both take this sum, so no discount is applied when the
            // order is opened.
            decimal total = details.Sum(p => p.TotalMoney);
            var order = new ConsumeOrderInputDto
            {
                MemID = info.MemberInfo == null ? null : info.MemberInfo.Id,
                BillCode = reservation.BillCode,
                TotalMoney = total,
                DiscountMoney = total,
                OpenStaffID = info.OpenStaffID,
                RoomID = string.IsNullOrWhiteSpace(info.RoomID) ? null : info.RoomID,
                Remark = reservation.Remark
            };
            ConsumeSave s;
            // No member password or DaughterID is passed; the opening staff, if any, goes in as
            // the only commission staff. A non-null return is a refusal that stops the save before
            // any line is added.
            var refused = BeginConsumeSave(order, new ConsumeBillBaseDto { Staffs = staffs }, null, null,
                (int)OrderTypeEnum.GoodsConsume, BillTypeEnum.OrderLog, 0, out s, true);
            if (refused != null)
            {
                return refused;
            }
            s.TakeGoods = false;
            var countCardUseIds = new List<string>();
            // A refusal here returns before the reservation is touched, so it stays open.
            refused = AddConsumeDetails(s, details, ref countCardUseIds, false);
            if (refused != null)
            {
                return refused;
            }
            // The deposit is copied after the lines are added, so the line totals do not include
            // it.
            s.Order.AdvanceChargeAmount = info.AdvanceChargeAmount;
            reservation.Status = 5;
            // The verify time is taken from the order's create time, so the reservation and the
            // order share one timestamp.
            reservation.VerifiDate = s.Order.CreateTime;
            _ReservationOrderRepository.Update(reservation);
            var result = EndUnpaidConsumeSave(s);
            // Callers passing an apiVersion above 0 get a ConsumeResultDto with an empty payments
            // list, since the order is left unpaid. Version 0 keeps what EndUnpaidConsumeSave
            // returned.
            if (result.status == 1 && apiVersion > 0)
            {
                var model = s.Order;
                result.data = new ConsumeResultDto { OrderID = model.Id, BillCode = model.BillCode, OrderType = model.OrderType, CreateTime = model.CreateTime, TotalMoney = model.TotalMoney, Payments = new List<OrderPaymentPrintOutputDto>(), APIVersionNumber = apiVersion };
            }
            return result;
        }

        /// <summary>
        /// The resting order a reservation was opened as (it carries the reservation's bill code),
        /// with its member, lines and payments, to be settled.
        /// </summary>
        public ToResultJson GetReservationOpenOrder(string reservationOrderId)
        {
            var reservation = _ReservationOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == reservationOrderId);
            if (reservation == null)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            var billCode = reservation.BillCode;
            // Several orders may carry the same bill code. Revoked ones are skipped, and the
            // newest by CreateTime is taken.
            var order = _OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == billCode && p.RevokeState == 0)
                .OrderByDescending(p => p.CreateTime).FirstOrDefault();
            if (order == null)
            {
                return new ToResultJson(0, "300006");
            }
            return GetRestingConsumeOrder(order.Id);
        }
    }
}
