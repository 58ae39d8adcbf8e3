/*
 * Books a self-pay order from the mini program, or first tops up the member under a recharge
 * activity and then pays that order from the balance. MPIndependentPayOrder runs the shared
 * consume pipeline. BeginConsumeSave builds the ConsumeSave state s, the shop and operator may be
 * overridden, points are set, and payments, activities and coupons are applied before
 * EndConsumeSave commits. Only after a successful save does the self-pay record decide on a ticket
 * (thermal printer push or cloud printing) and a voice announcement. MPIndependentPayByMarketing
 * runs the top-up, rewrites the bill's payments and calls MPIndependentPayOrder with IsSupplement
 * set to 1.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 小程序自助付款: an amount paid by the customer at the shop's self-pay code, booked to the
        /// shop and operator of that code, earning points at the member's level rate; the code's
        /// device prints the ticket and announces the payment when it is set to.
        /// </summary>
        public ToResultJson MPIndependentPayOrder(MPIndependentPayOrderDto inputDto, int IsSupplement = 0)
        {
            ConsumeSave s;
            // BeginConsumeSave checks the input and fills s; any non-null result is a refusal that
            // is returned unchanged, and nothing below may read s in that case.
            var refused = BeginConsumeSave(inputDto.Order, inputDto, inputDto.MemberPwd, null,
                (int)OrderTypeEnum.MPIndependentPay, BillTypeEnum.MPIndependentPay, IsSupplement, out s);
            if (refused != null)
            {
                return refused;
            }
            var model = s.Order;
            // An empty ShopId or Masterid keeps the shop and operator that BeginConsumeSave put on
            // the order.
            if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                model.ShopID = inputDto.ShopId;
            }
            if (!string.IsNullOrWhiteSpace(inputDto.Masterid))
            {
                model.CreateUid = inputDto.Masterid;
            }
            // The amount still to pay is DiscountMoney minus the four deductions on the order at
            // this point, e.g. 100 − 5 activity − 10 coupon − 0.5 zero − 0 single = 84.5; it feeds
            // both the points and the printed ticket's amount.
            decimal payable = model.DiscountMoney - model.ActivityAmount - model.CouponAmount - model.ZeroAmount - model.SingleAmount;
            // Points only for a card whose CardID is not "0000" and which has a level: payable ×
            // s.Percent × PointPercent, e.g. 84.5 × 1 × 0.01 = 0.845 before rounding to
            // SysArguments.PointPrecision.
            if (s.Member.CardID != "0000" && s.Level != null)
            {
                model.TotalPoint = CommonUtil.Precision(payable * s.Percent * s.Level.PointPercent, SysArguments.PointPrecision);
            }
            // The ?? chain stops at the first refusal, so activities are not applied when payment
            // is refused, and coupons are not applied when activities are refused.
            refused = PayConsumeOrder(s) ?? UseConsumeActivities(s, inputDto.Activities, (int)ActTypeEnum.消费) ?? UseConsumeConpons(s, inputDto.Conpons);
            if (refused != null)
            {
                return refused;
            }
            var result = EndConsumeSave(s, 0, "HYKSXFTZ");
            // Printing and announcing happen only for a committed order (status 1) that names a
            // self-pay code; a refused save returns without touching devices.
            if (result.status == 1 && !string.IsNullOrWhiteSpace(inputDto.SelfpayId))
            {
                // The self-pay code must belong to the current company and not be deleted; an
                // unknown id skips both the ticket and the announcement.
                var selfPay = _SelfPayRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.SelfpayId && p.IsDelete == 0);
                if (selfPay != null && selfPay.IsOpenTicket == 1)
                {
                    if (selfPay.EquipmentType == (int)OilsDeviceTypeEnum.ThermalPrinter)
                    {
                        // A device that is not the shop's own (FuelDeviceEnum.Other) with an
                        // OtherUserID set sends the push to that user; otherwise it goes to the
                        // order's operator.
                        var uid = selfPay.IsOwnEqu == (int)FuelDeviceEnum.Other && !string.IsNullOrEmpty(selfPay.OtherUserID) ? selfPay.OtherUserID : model.CreateUid;
                        OrderExecutePush(model.CompID, uid, result.data, payable, model.Id);
                    }
                    else if (selfPay.EquipmentType == (int)OilsDeviceTypeEnum.BaiWang && !string.IsNullOrWhiteSpace(selfPay.EquipmentID))
                    {
                        // A BaiWang device is only used when it has an EquipmentID.
                        SelfHelpConsumeCloudPrinting(selfPay.EquipmentID, result.data, Luck.Utils.Printer.TicketTypeEnum.SelfPay);
                    }
                }
                // The announcement does not depend on IsOpenTicket; it only needs a broadcast
                // device id.
                if (selfPay != null && !string.IsNullOrWhiteSpace(selfPay.BroadcastEquipmentID))
                {
                    ConsumeVoiceAnnouncements(model.Id, model.ShopID, "", selfPay.BroadcastEquipmentID);
                }
            }
            return result;
        }

        /// <summary>
        /// 小程序自助付款（充值活动）: the customer first tops up the online amount (PayMoney) under
        /// the recharge activity named (TopupId), with its gifts, then pays the bill from the
        /// balance: the bill's online payment becomes a balance payment of what is left to pay.
        /// </summary>
        public ToResultJson MPIndependentPayByMarketing(MPIndependentPayPublicOrderDto inputDto)
        {
            var bill = inputDto.PayDetail;
            // A missing bill or order is refused before any top-up is written.
            if (bill == null || bill.Order == null)
            {
                return new ToResultJson(0, "300006");
            }
            // The member id comes from the bill's order, or else from the request, and is written
            // back so the later consume save uses the same member.
            var memId = string.IsNullOrWhiteSpace(bill.Order.MemID) ? inputDto.MemID : bill.Order.MemID;
            if (string.IsNullOrWhiteSpace(memId))
            {
                return new ToResultJson(0, "300001");
            }
            bill.Order.MemID = memId;
            var payments = bill.Payments ?? new List<OrderPaymentDto>();
            // The online payments are those whose code is in ConsumeOnlinePayCodes or equals
            // PayType; these fund the top-up instead of the bill.
            var online = payments.Where(p => ConsumeOnlinePayCodes.Contains(p.PaymentCode) || p.PaymentCode == inputDto.PayType).ToList();
            var topUp = new TopupBillDto
            {
                Order = new TopUpOrderDto { MemID = memId, TotalMoney = inputDto.PayMoney, RealMoney = inputDto.PayMoney, CreateTime = bill.Order.CreateTime, Source = bill.Order.Source },
                Payments = online,
                Staffs = bill.Staffs ?? new List<OrderStaffCommissionDto>(),
                Activitys = new List<OrderActivityLogDto> { new OrderActivityLogDto { ActivityId = inputDto.TopupId } }
            };
            // The top-up runs and is checked first; the bill is only paid when it returns status
            // 1.
            var topUpResult = new TopUpOrderService(_WorkContext).TopUp(topUp, 1);
            if (topUpResult.status != 1)
            {
                return topUpResult;
            }
            // The payments left on the bill are every payment that was not moved to the top-up.
            var rest = payments.Where(p => !online.Contains(p)).ToList();
            decimal payable = bill.Order.DiscountMoney - bill.Order.ActivityAmount - bill.Order.CouponAmount - bill.Order.ZeroAmount - bill.Order.SingleAmount;
            // The balance covers whatever the remaining payments leave, e.g. payable 84.5 with 20
            // in other payments adds a "002" line of 64.5; if the other payments already cover it,
            // nothing is added.
            decimal fromBalance = payable - rest.Sum(p => p.PayAmount);
            if (fromBalance > 0)
            {
                rest.Add(new OrderPaymentDto { PaymentCode = "002", PayAmount = fromBalance, CreateTime = bill.Order.CreateTime });
            }
            bill.Payments = rest;
            return MPIndependentPayOrder(bill, 1);
        }
    }
}
