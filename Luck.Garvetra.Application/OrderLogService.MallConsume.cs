/*
 * Saves the three online mall orders through one shared flow. BeginMallConsume reuses a placed
 * order found by bill code and starts the consume save, unpaid when the bill has no payments. It
 * then sets status, logistics, postage and OpenID and adds goods lines that are not yet written
 * off. Each public method next records its receiving way (group buying also records its group
 * rows). EndMallConsume then either saves the order as unpaid or applies payments and coupons and
 * commits. The ConsumeSave object s carries the state between these steps, so it may only be used
 * after BeginMallConsume returns null.
 */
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
    /// <summary>
    /// The online mall orders (the official account's mall, the mini program's mall and its group
    /// buying): an order may be placed before it is paid (no payments, status 0), and its payment
    /// then settles the same order (its bill code). Their goods lines wait to be written off on
    /// delivery or pick-up; their stock is taken when they are paid, without a stock check.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// 微商城消费: the official account mall's order, with its receiving way to the consignee.
        /// </summary>
        public ToResultJson SaveWxMallConsumeOrder(WxGoodsConsumeBillDto inputDto)
        {
            var order = inputDto.Order;
            ConsumeSave s;
            var refused = BeginMallConsume(order, inputDto, inputDto.Details, inputDto.MemberPwd, (int)OrderTypeEnum.WxMallConsume, BillTypeEnum.WxMall,
                order.Status, order.LogisticsWay, order.Postage, null, out s);
            if (refused != null)
            {
                return refused;
            }
            // A receiving way is written only when a consignee is named and this order has none
            // yet, so paying an already placed order does not add a second row.
            if (!string.IsNullOrWhiteSpace(order.ConsigneeID) && !_wx_mall_order_receiving_wayRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OrderID == s.Order.Id))
            {
                _wx_mall_order_receiving_wayRepository.Create(new WxMallOrderReceivingWay
                {
                    Id = IdWorker.Current.nextId(),
                    OrderID = s.Order.Id,
                    BillCode = s.Order.BillCode,
                    ConsigneeID = order.ConsigneeID,
                    CompID = _WorkContext.CompID
                });
            }
            return EndMallConsume(s, inputDto, inputDto.APIVersionNumber);
        }

        /// <summary>
        /// 小程序商城消费: the mini program mall's order (placed from the cart, whose bought rows
        /// then leave the cart, or bought at once; paid later), with its receiving way.
        /// </summary>
        public ToResultJson SaveMPMallConsumeOrder(MPGoodsConsumeBillDto inputDto, List<MPShoppingCart> shoppingCarts = null)
        {
            var order = inputDto.Order;
            ConsumeSave s;
            var refused = BeginMallConsume(order, inputDto, inputDto.Details, inputDto.MemberPwd, (int)OrderTypeEnum.MpConsume, BillTypeEnum.MpMall,
                order.Status, order.LogisticsWay, order.Postage, order.OpenID, out s);
            if (refused != null)
            {
                return refused;
            }
            // AddMPReceivingWay checks for an existing row itself, so calling it again when the
            // placed order is paid adds nothing.
            AddMPReceivingWay(s.Order, order.LogisticsWay, order.ConsigneeID, inputDto.ConsigneeInfo, order.WriteOffStartTime, order.WriteOffEndTime, order.DeliveryStartTime, order.DeliveryEndTime);
            // The bought cart rows are deleted by id within the company once the order has been
            // built, whether or not it is paid, and before EndMallConsume runs.
            if (shoppingCarts != null && shoppingCarts.Any())
            {
                var cartIds = shoppingCarts.Select(p => p.Id).ToList();
                _MPShoppingCartRepository.Delete(p => p.CompID == _WorkContext.CompID && cartIds.Contains(p.Id));
            }
            return EndMallConsume(s, inputDto, inputDto.APIVersionNumber);
        }

        /// <summary>
        /// 小程序拼团消费: a group-buying order; once paid the buyer joins the group named, or opens
        /// a group of the setting's size as its leader; a group that reaches its size succeeds.
        /// </summary>
        public ToResultJson SaveMpConsumeOrder(MpGroupConsumeBillDto inputDto)
        {
            var order = inputDto.Order;
            ConsumeSave s;
            var refused = BeginMallConsume(order, inputDto, inputDto.Details, inputDto.MemberPwd, (int)OrderTypeEnum.MpGroup, BillTypeEnum.MpGroup,
                order.Status, order.LogisticsWay, order.Postage, inputDto.OpenID, out s);
            if (refused != null)
            {
                return refused;
            }
            AddMPReceivingWay(s.Order, order.LogisticsWay, order.ConsigneeID, inputDto.ConsigneeInfo, order.WriteOffStartTime, order.WriteOffEndTime, order.DeliveryStartTime, order.DeliveryEndTime);
            var group = inputDto.GroupBuyingLog;
            // Only a paid order (s has payments) joins or opens a group; an order placed without
            // payment records no group rows.
            if (group != null && s.Payments.Any())
            {
                var settingId = group.GroupSettingID;
                var setting = _MpGroupBuyingSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == settingId);
                if (setting == null)
                {
                    return new ToResultJson(0, "300030");
                }
                // The group's goods count is the sum of Number over all lines of the order.
                var number = s.Details.Sum(p => p.Number);
                MpGroupBuyingGroupLog groupLog = null;
                // A GroupID that is given and found joins that group; an empty or unknown GroupID
                // opens a new group with this buyer as leader.
                if (!string.IsNullOrWhiteSpace(group.GroupID))
                {
                    var groupId = group.GroupID;
                    groupLog = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == groupId);
                }
                var isTroupe = groupLog == null;
                if (isTroupe)
                {
                    groupLog = new MpGroupBuyingGroupLog
                    {
                        Id = IdWorker.Current.nextId(),
                        GroupSettingID = setting.Id,
                        GoodsID = setting.GoodsID,
                        GoodsNumber = number,
                        GroupNumber = setting.GroupNumber,
                        CreateTime = s.Order.CreateTime,
                        GroupState = 0,
                        GroupEffectiveTime = setting.GroupEffectiveTime,
                        CompID = _WorkContext.CompID,
                        ActivityName = setting.ActivityName,
                        MemberNumber = 0
                    };
                }
                // The buyer is counted before the size check, e.g. a new group goes from 0 to 1,
                // and joining a 2-of-3 group makes 3 ≥ 3, so it succeeds with this order's time.
                groupLog.MemberNumber++;
                if (groupLog.MemberNumber >= groupLog.GroupNumber)
                {
                    groupLog.GroupState = 1;
                    groupLog.GroupTime = s.Order.CreateTime;
                }
                if (isTroupe)
                {
                    _MpGroupBuyingGroupLogRepository.Create(groupLog);
                }
                else
                {
                    _MpGroupBuyingGroupLogRepository.Update(groupLog);
                }
                // The leader is the group's IsTroupe = 1 log; for a new group, or when no leader
                // log is found, the buyer's own OpenID is stored as the leader's.
                var troupe = isTroupe ? null : _MpGroupBuyingLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.GroupID == groupLog.Id && p.IsTroupe == 1);
                _MpGroupBuyingLogRepository.Create(new MpGroupBuyingLog
                {
                    Id = IdWorker.Current.nextId(),
                    GroupID = groupLog.Id,
                    GroupSettingID = setting.Id,
                    GoodsID = string.IsNullOrWhiteSpace(group.GoodsID) ? setting.GoodsID : group.GoodsID,
                    GoodsNumber = number,
                    OpenID = string.IsNullOrWhiteSpace(group.OpenID) ? inputDto.OpenID : group.OpenID,
                    TroupeOpenID = troupe == null ? (string.IsNullOrWhiteSpace(group.OpenID) ? inputDto.OpenID : group.OpenID) : troupe.OpenID,
                    IsTroupe = (byte)(isTroupe ? 1 : 0),
                    CreateTime = s.Order.CreateTime,
                    CompID = _WorkContext.CompID,
                    State = 1,
                    BillCode = s.Order.BillCode
                });
            }
            return EndMallConsume(s, inputDto, inputDto.APIVersionNumber);
        }

        /// <summary>
        /// Shared start of every mall order: it returns null with s ready, or a refusal with s not
        /// to be used.
        /// </summary>
        private ToResultJson BeginMallConsume(ConsumeOrderInputDto order, ConsumeBillBaseDto bill, List<ConsumeOrderDetailInputDto> details, string memberPwd,
            int orderType, BillTypeEnum billType, int status, int logisticsWay, decimal postage, string openId, out ConsumeSave s)
        {
            s = null;
            // An order with no lines is refused before any lookup.
            if (order == null || details == null || !details.Any())
            {
                return new ToResultJson(0, "300049");
            }
            //先下单后支付：支付的是同一单号的待付订单
            if (string.IsNullOrWhiteSpace(order.OrderID) && !string.IsNullOrWhiteSpace(order.BillCode))
            {
                var placed = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == order.BillCode && p.IsResting != 1);
                if (placed != null)
                {
                    order.OrderID = placed.Id;
                }
            }
            // "Unpaid" means Payments is null or empty; this flag and the postage go to
            // BeginConsumeSave, with the supplement flag always 1 here.
            bool unpaid = bill.Payments == null || !bill.Payments.Any();
            var refused = BeginConsumeSave(order, bill, memberPwd, null, orderType, billType, 1, out s, unpaid, postage);
            if (refused != null)
            {
                return refused;
            }
            // Status, logistics and postage are set after BeginConsumeSave, so they override
            // whatever it put on the order.
            s.Order.Status = status;
            s.Order.LogisticsWay = logisticsWay;
            s.Order.Postage = postage;
            if (!string.IsNullOrWhiteSpace(openId))
            {
                s.Order.OpenID = openId;
            }
            // Goods are taken only when the order carries payments; a placement without payment
            // leaves TakeGoods false.
            s.TakeGoods = !unpaid;
            var countCardUseIds = new List<string>();
            // ReleaseCountCards runs before the refusal check, so the count-card ids gathered by
            // AddConsumeDetails are released on both the refused and the accepted path.
            refused = AddConsumeDetails(s, details, ref countCardUseIds, false);
            ReleaseCountCards(countCardUseIds);
            if (refused != null)
            {
                return refused;
            }
            // Every line starts out not written off, whatever AddConsumeDetails set.
            foreach (var detail in s.Details)
            {
                detail.IsWriteOff = 0;
            }
            return null;
        }

        private ToResultJson EndMallConsume(ConsumeSave s, ConsumeBillBaseDto bill, int apiVersion)
        {
            // An order without payments ends as an unpaid save; no coupons are applied to it.
            if (!s.Payments.Any())
            {
                return EndUnpaidConsumeSave(s);
            }
            // Mall orders apply payments and then coupons, with no activity step, and commit with
            // the "HYCPXFTZ" template code.
            var refused = PayConsumeOrder(s) ?? UseConsumeConpons(s, bill.Conpons);
            if (refused != null)
            {
                return refused;
            }
            return EndConsumeSave(s, apiVersion, "HYCPXFTZ");
        }

        /// <summary>
        /// The mini program order's receiving way: the consignee's address (given, or the one named
        /// by ConsigneeID), the logistics way, and the pick-up and delivery windows.
        /// </summary>
        private void AddMPReceivingWay(OrderLog model, int logisticsWay, string consigneeId, MPConsigneeAddress consignee,
            string writeOffStart, string writeOffEnd, string deliveryStart, string deliveryEnd)
        {
            var orderId = model.Id;
            // One receiving way per order: an existing row means nothing is written.
            if (_MPMallOrderReceivingWayRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId))
            {
                return;
            }
            // An address passed in wins; ConsigneeID is looked up within the company only when no
            // address is given, and an unknown id leaves the address fields empty.
            if (consignee == null && !string.IsNullOrWhiteSpace(consigneeId))
            {
                consignee = _MPConsigneeAddressRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == consigneeId);
            }
            var way = new MPMallOrderReceivingWay();
            if (consignee != null)
            {
                // InjectFrom copies the address's matching properties first, so the Id, OrderID
                // and other fields set below overwrite any that were copied.
                way.InjectFrom(consignee);
            }
            way.Id = IdWorker.Current.nextId();
            way.OrderID = model.Id;
            way.BillCode = model.BillCode;
            way.LogisticsWay = logisticsWay;
            way.CompID = _WorkContext.CompID;
            // Each window bound goes through ParseOrderTime, so an empty or unreadable value is
            // stored as 0.
            way.WriteOffStartTime = ParseOrderTime(writeOffStart);
            way.WriteOffEndTime = ParseOrderTime(writeOffEnd);
            way.CityExpressStartTime = ParseOrderTime(deliveryStart);
            way.CityExpressEndTime = ParseOrderTime(deliveryEnd);
            _MPMallOrderReceivingWayRepository.Create(way);
        }

        /// <summary>
        /// Turns a time given as text into a long: empty gives 0, a whole number such as "123" is
        /// returned as it is, and other text is parsed as a DateTime and converted with
        /// ToLongValue, or gives 0 when it is not a date.
        /// </summary>
        private static long ParseOrderTime(string value)
        {
            DateTime time;
            long number;
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }
            if (long.TryParse(value, out number))
            {
                return number;
            }
            return DateTime.TryParse(value, out time) ? time.ToLongValue() : 0;
        }
    }
}
