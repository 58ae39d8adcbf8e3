using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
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
        /// 挂单: a goods bill put aside to be settled later (by a goods consume naming it in
        /// Order.OrderID): its lines are kept, nothing is paid, no stock or count card is taken. A
        /// resting order named again has its lines replaced. The answer is its rest ticket (or,
        /// for a client of API version 1 or more, its summary).
        /// </summary>
        public ToResultJson SaveRestingConsumeOrder(RestingConsumeBillDto inputDto)
        {
            if (inputDto.Order == null || inputDto.Details == null || !inputDto.Details.Any())
            {
                return new ToResultJson(0, "300049");
            }
            var order = new ConsumeOrderInputDto();
            order.InjectFrom(inputDto.Order);
            ConsumeSave s;
            var refused = BeginConsumeSave(order, new ConsumeBillBaseDto(), null, inputDto.DaughterID,
                (int)OrderTypeEnum.GoodsConsume, BillTypeEnum.OrderLog, 0, out s, true);
            if (refused != null)
            {
                return refused;
            }
            s.TakeGoods = false;
            var countCardUseIds = new List<string>();
            refused = AddConsumeDetails(s, inputDto.Details, ref countCardUseIds, false);
            if (refused != null)
            {
                return refused;
            }
            var model = s.Order;
            model.HandCode = inputDto.Order.HandCode;
            model.AdvanceChargeAmount = inputDto.Order.AdvanceChargeAmount;
            var result = EndUnpaidConsumeSave(s, inputDto.Order.IsResting == OrderLog.IsRestingEnum.无 ? OrderLog.IsRestingEnum.挂单 : inputDto.Order.IsResting);
            if (result.status == 1)
            {
                var saved = model;
                result.data = inputDto.APIVersionNumber > 0
                    ? (object)new ConsumeResultDto { OrderID = saved.Id, BillCode = saved.BillCode, OrderType = saved.OrderType, CreateTime = saved.CreateTime, TotalMoney = saved.TotalMoney, Payments = new List<OrderPaymentPrintOutputDto>(), APIVersionNumber = inputDto.APIVersionNumber }
                    : CreateTicketMsg(saved, true);
            }
            return result;
        }

        /// <summary>
        /// 服务端计算优惠券金额: the amounts the chosen coupons take off a bill, once checked as the
        /// checkout checks them. A discount coupon (2) takes off what its rate (its quota) leaves of
        /// each line it may be used on; a voucher (1) takes its quota, at most what its lines still
        /// owe, line by line. Without lines both work on the amount left to pay. The bill comes back
        /// with each coupon's, each line's and the order's coupon amount.
        /// </summary>
        public ToResultJson CalculateConponAmountV2(CalculateConsumeBillDto inputDto)
        {
            if (inputDto.Order == null)
            {
                return new ToResultJson(0, "300006");
            }
            if (inputDto.Conpons == null || !inputDto.Conpons.Any())
            {
                return new ToResultJson(0, "300102");
            }
            var memId = inputDto.Order.MemID;
            var member = string.IsNullOrWhiteSpace(memId)
                ? _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID == "0000")
                : _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == memId);
            if (member == null)
            {
                return new ToResultJson(0, "300001");
            }
            if (member.CardID != "0000" && member.State == 1)
            {
                return new ToResultJson(0, "300031");
            }
            var model = new OrderLog();
            model.InjectFrom(inputDto.Order);
            model.MemID = member.Id;
            model.CreateTime = DateTime.Now.ToLongValue();
            var lines = (inputDto.Details ?? new List<ConsumeOrderDetailInputDto>()).Select(p => new OrderDetail
            {
                GoodsID = p.GoodsID,
                TotalMoney = p.TotalMoney,
                DiscountAmount = p.DiscountAmount
            }).ToList();
            List<ConponSendLog> sendLogs;
            List<ConponInfo> infos;
            var refused = CheckConsumeConpons(model, member, lines, false, inputDto.Conpons, out sendLogs, out infos);
            if (refused != null)
            {
                return refused;
            }

            var details = inputDto.Details ?? new List<ConsumeOrderDetailInputDto>();
            var owed = details.Select(p => p.TotalMoney - p.DiscountAmount).ToList();
            decimal left = model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount;
            //折扣券先算，代金券按到期先后抵扣
            foreach (var item in inputDto.Conpons.OrderBy(p => sendLogs.First(x => x.Id == p.ConponSendId).Category == 2 ? 0 : 1)
                .ThenBy(p => sendLogs.First(x => x.Id == p.ConponSendId).EndTime))
            {
                var sendLog = sendLogs.First(p => p.Id == item.ConponSendId);
                var conpon = infos.First(p => p.Id == sendLog.ConponID);
                decimal amount = 0;
                if (!details.Any())
                {
                    amount = conpon.Category == 2 ? left - Math.Round(left * sendLog.Quota, 2) : Math.Min(sendLog.Quota, left);
                    left -= amount;
                }
                else
                {
                    decimal quota = sendLog.Quota;
                    for (int i = 0; i < details.Count; i++)
                    {
                        var goodsId = details[i].GoodsID ?? "";
                        bool usable = conpon.LimitGoodsWay == 1
                            || (conpon.LimitGoodsWay == 2 && (conpon.LimitGoods ?? "").Split(',').Contains(goodsId))
                            || (conpon.LimitGoodsWay == 3 && !(conpon.LimitGoods ?? "").Split(',').Contains(goodsId));
                        if (!usable || owed[i] <= 0)
                        {
                            continue;
                        }
                        decimal off = conpon.Category == 2 ? owed[i] - Math.Round(owed[i] * sendLog.Quota, 2) : Math.Min(quota, owed[i]);
                        quota -= conpon.Category == 2 ? 0 : off;
                        owed[i] -= off;
                        amount += off;
                    }
                }
                item.CouponAmount = amount;
                item.Category = conpon.Category;
                item.DiscountValue = sendLog.Quota;
            }
            for (int i = 0; i < details.Count; i++)
            {
                details[i].CouponAmount = details[i].TotalMoney - details[i].DiscountAmount - owed[i];
            }
            inputDto.Order.CouponAmount = inputDto.Conpons.Sum(p => p.CouponAmount);
            return new ToResultJson(1, "000000") { data = inputDto };
        }
    }
}
