using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 场地退款付款方式: what refunding a venue bill's sessions gives back (what they were paid,
        /// after their discount and coupon), split over the order's payments in their shares (the
        /// last takes what rounding leaves).
        /// </summary>
        public ToResultJson GetVenueRefundPayments(VenueRefundBillDto inputDto)
        {
            OrderLog order;
            List<OrderVenueDetail> sessions;
            var refused = FindVenueRefund(inputDto, out order, out sessions);
            if (refused != null)
            {
                return refused;
            }
            return RefundShares(order.Id, sessions.Sum(p => p.TotalMoney));
        }

        /// <summary>
        /// 场地服务退款: a refund order (its bill code, the venue bill's as its source) of the
        /// sessions refunded, each refund back the way it was paid: online ways through the order's
        /// channel, balance (002) and gift balance (011) to the member, points (003) at the offset
        /// rate, other ways only booked. The refunds must add up to what the sessions were paid;
        /// the points they earned are taken back and they can no longer be refunded.
        /// </summary>
        public ToResultJson SaveVenueRefund(VenueRefundBillDto inputDto)
        {
            if (SysArguments.IsEnableRevokePwd == 1 && inputDto.RevokePwd != SecureHelper.Decrypt(SysArguments.RevokePwd))
            {
                return new ToResultJson(0, "300018");
            }
            OrderLog order;
            List<OrderVenueDetail> sessions;
            var refused = FindVenueRefund(inputDto, out order, out sessions);
            if (refused != null)
            {
                return refused;
            }
            decimal value = sessions.Sum(p => p.TotalMoney);
            var refunds = inputDto.RefundPayments != null && inputDto.RefundPayments.Any()
                ? inputDto.RefundPayments
                : new List<OrderRefundPayInputDto> { new OrderRefundPayInputDto { PaymentCode = inputDto.PaymentCode, PayAmount = value } };
            if (refunds.Sum(p => p.PayAmount) != value)
            {
                return new ToResultJson(0, "300005");
            }
            MemCard member;
            MemberAccount account;
            refused = RefundAccount(order, refunds, out member, out account);
            if (refused != null)
            {
                return refused;
            }

            var refundOrder = NewRefundOrder(order, (int)OrderTypeEnum.VenueRefund, inputDto.Source, value, sessions.Count);

            refused = RefundPayments(order.Id, refundOrder, account, refunds, false, I18n.T("场地退款退还余额"), I18n.T("场地退款退还积分"));
            if (refused != null)
            {
                return refused;
            }

            foreach (var session in sessions)
            {
                var line = new OrderVenueDetail();
                line.InjectFrom(session);
                line.Id = IdWorker.Current.nextId();
                line.OrderID = refundOrder.Id;
                line.OrderCode = refundOrder.BillCode;
                line.RefundableQty = 0;
                line.CreateTime = refundOrder.CreateTime;
                _OrderVenueDetailRepository.Create(line);
                session.RefundableQty = 0;
                session.IsPay = 0;
                _OrderVenueDetailRepository.Update(session);
            }
            refundOrder.TotalPoint = sessions.Sum(p => p.Point);
            refundOrder.Profit = sessions.Sum(p => p.Profit);
            if (member.CardID != "0000" && refundOrder.TotalPoint > 0)
            {
                UpdateMemberPoint(refundOrder, account, PointChangeTypeEnum.Returned, refundOrder.TotalPoint * -1, I18n.T("场地退款扣减积分"));
            }
            if (!SaveRefundOrder(refundOrder, account, refunds, I18n.T("场地服务退款")))
            {
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(1, "000000") { extend = refundOrder.BillCode, data = CreateTicketMsg(refundOrder) };
        }

        /// <summary>
        /// The venue bill refunded (Id) and its sessions still refundable: those named in OrderID
        /// (ids joined by commas; none: all of them), of the venue named when one is.
        /// </summary>
        private ToResultJson FindVenueRefund(VenueRefundBillDto inputDto, out OrderLog order, out List<OrderVenueDetail> sessions)
        {
            sessions = null;
            var orderId = inputDto.Id;
            order = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId && p.OrderType == (int)OrderTypeEnum.VenueConsume);
            if (order == null)
            {
                return new ToResultJson(0, "300006");
            }
            if (order.RevokeState == 1)
            {
                return new ToResultJson(0, "300007");
            }
            var ids = (inputDto.OrderID ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var venueId = inputDto.VenueID;
            sessions = _OrderVenueDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.RefundableQty > 0).ToList()
                .Where(p => (!ids.Any() || ids.Contains(p.Id)) && (string.IsNullOrEmpty(venueId) || p.VenueID == venueId)).ToList();
            if (!sessions.Any())
            {
                return new ToResultJson(0, "000001", I18n.T("没有可退款的场地"));
            }
            return null;
        }
    }
}
