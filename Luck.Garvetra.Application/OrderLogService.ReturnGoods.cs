/*
 * Returns a quantity of one sales line and refunds it. FindReturnLine picks the line and checks
 * the quantity. GetRefundPayments proposes how that line's value splits over the sale's payments,
 * and ReturnGoods books the return. ReturnGoods calls RefundAccount, NewRefundOrder and
 * RefundPayments, then writes the return line, takes back points and gives back count-card times
 * or stock. It ends in SaveRefundOrder, whose Commit is the only commit call on this path. One
 * MemberAccount object is carried through: the money, point and count changes modify it, and
 * SaveRefundOrder lowers its total bought, copies its balance and points onto the refund order and
 * updates it.
 */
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
        /// RefundPayments treats these codes, and also 021, as ways refunded through the channel of
        /// the original payment with the same code.
        /// </summary>
        private static readonly string[] ReturnOnlineCodes = { "010", "020", "200", "300" };

        /// <summary>
        /// 退货付款方式: what a return of a line's quantity gives back, split over the order's
        /// payments in their shares (the last takes what rounding leaves): the line's paid value
        /// (after its discount and coupon) for the quantity returned.
        /// </summary>
        public ToResultJson GetRefundPayments(ReturnGoodsPayMentDto inputDto)
        {
            OrderLog order;
            OrderDetail source;
            // Both this proposal and ReturnGoods use the same lookup, so a quantity refused here
            // is refused there too.
            var refused = FindReturnLine(inputDto.OrderID, inputDto.OrderDetailID, inputDto.GoodsID, inputDto.Number, out order, out source);
            if (refused != null)
            {
                return refused;
            }
            // Pro rata on the line's net value. For example, TotalMoney 100, DiscountAmount 10 and
            // CouponAmount 5 give 85; returning 1 of 3 gives 85 * 1 / 3 = 28.33. A line with
            // Number 0 yields 0 rather than dividing by zero.
            decimal value = source.Number == 0 ? 0 : Math.Round((source.TotalMoney - source.DiscountAmount - source.CouponAmount) * inputDto.Number / source.Number, 2);
            return RefundShares(order.Id, value);
        }

        /// <summary>
        /// A refund of value split over the order's payments in their shares (the last takes what
        /// rounding leaves), each with its payment's name; value in extend.
        /// </summary>
        private ToResultJson RefundShares(string orderId, decimal value)
        {
            // Only payments with a positive amount are kept, so paid is above zero whenever the
            // loop below runs. With no such payments the list comes back empty while extend still
            // carries value.
            var payments = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.OrderStatus == 0 && p.PayAmount > 0).ToList();
            var names = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            decimal paid = payments.Sum(p => p.PayAmount);
            var list = new List<OrderRefundPayInputDto>();
            decimal given = 0;
            for (int i = 0; i < payments.Count; i++)
            {
                // Rounded shares, with the remainder going to the last payment. For example, value
                // 10 over three payments of 1 each gives 3.33, 3.33 and 10 - 6.66 = 3.34, so the
                // shares always add up to value exactly.
                decimal share = i == payments.Count - 1 ? value - given : Math.Round(value * payments[i].PayAmount / paid, 2);
                given += share;
                var code = payments[i].PaymentCode;
                list.Add(new OrderRefundPayInputDto
                {
                    PaymentCode = code,
                    PaymentName = names.Where(p => p.PaymentCode == code).Select(p => p.PaymentName).FirstOrDefault() ?? code,
                    PayAmount = share,
                    PayContent = payments[i].PayContent
                });
            }
            return new ToResultJson(1, "000000", "", list) { extend = value };
        }

        /// <summary>
        /// 退货 (the revoke password asked when the company sets one).
        /// </summary>
        public ToResultJson SaveReturnGoodsOrder(ReturnGoodsBillDto inputDto)
        {
            return ReturnGoods(inputDto, true);
        }

        /// <summary>
        /// A return of a line's quantity: a return order (its own bill code, the sales order's as
        /// its source) with the line returned and one payment a refund: online ways back through
        /// the order's channel, balance (002), gift balance (011) and oil accounts (006-008) back to
        /// the member, points (003) back at the offset rate, other ways only booked. The points the
        /// quantity earned are taken back, count-card times and stock come back, and the sales line
        /// can be returned that much less. The refunds must add up to the amount returned.
        /// </summary>
        internal ToResultJson ReturnGoods(ReturnGoodsBillDto inputDto, bool checkRevokePwd)
        {
            // The password check happens only when the caller asks for it and the company has it
            // enabled; the stored password is decrypted before the plain comparison.
            if (checkRevokePwd && SysArguments.IsEnableRevokePwd == 1 && inputDto.RevokePwd != SecureHelper.Decrypt(SysArguments.RevokePwd))
            {
                return new ToResultJson(0, "300018");
            }
            OrderLog order;
            OrderDetail source;
            var refused = FindReturnLine(inputDto.OrderID, inputDto.OrderDetailID, inputDto.GoodsID, inputDto.Number, out order, out source);
            if (refused != null)
            {
                return refused;
            }
            // Without a refund list, the whole TotalMoney is refunded in the single PaymentCode
            // given.
            var refunds = inputDto.RefundPayments != null && inputDto.RefundPayments.Any()
                ? inputDto.RefundPayments
                : new List<OrderRefundPayInputDto> { new OrderRefundPayInputDto { PaymentCode = inputDto.PaymentCode, PayAmount = inputDto.TotalMoney } };
            // The decimal comparison is exact, so a split such as 3.33 + 3.33 + 3.34 must reach
            // TotalMoney to the cent.
            if (refunds.Sum(p => p.PayAmount) != inputDto.TotalMoney)
            {
                return new ToResultJson(0, "300005");
            }
            MemCard member;
            MemberAccount account;
            // The member and account are resolved before any order or payment object is built, so
            // a refused guest or a missing account stops the return early.
            refused = RefundAccount(order, refunds, out member, out account);
            if (refused != null)
            {
                return refused;
            }

            // TotalMoney and Number of the return become the refund order's total, amount due and
            // quantity.
            var returnOrder = NewRefundOrder(order, (int)OrderTypeEnum.ReturnGoods, inputDto.Source, inputDto.TotalMoney, inputDto.Number);
            returnOrder.RoomID = order.RoomID;
            returnOrder.OpenID = order.OpenID;

            // Passing true lets the oil account codes be refunded to the member's accounts as
            // well.
            refused = RefundPayments(order.Id, returnOrder, account, refunds, true, I18n.T("会员退货退还余额"), I18n.T("会员退货退还积分"));
            if (refused != null)
            {
                return refused;
            }

            var detail = new OrderDetail();
            // The return line starts as a copy of the sales line; the fields that follow override
            // its identity, order link, quantity and money.
            detail.InjectFrom(source);
            detail.Id = IdWorker.Current.nextId();
            detail.OrderID = returnOrder.Id;
            detail.OrderCode = returnOrder.BillCode;
            detail.CreateTime = returnOrder.CreateTime;
            detail.Number = inputDto.Number;
            detail.TotalMoney = inputDto.TotalMoney;
            // The refunded amount goes into TotalMoney as it is, so the discount and coupon
            // already inside it are zeroed rather than taken off again.
            detail.DiscountAmount = 0;
            detail.CouponAmount = 0;
            // A return line can never itself be returned.
            detail.RefundableQty = 0;
            // Points are taken back pro rata and rounded to the configured precision. For example,
            // 30 points on 3 units with 1 returned gives 10.
            detail.Point = source.Number == 0 ? 0 : CommonUtil.Precision(source.Point * inputDto.Number / source.Number, SysArguments.PointPrecision);
            detail.Profit = source.Number == 0 ? 0 : source.Profit * inputDto.Number / source.Number;
            _OrderDetailRepository.Create(detail);
            // Lowering the sales line's RefundableQty makes FindReturnLine refuse any later return
            // beyond what is left.
            source.RefundableQty -= inputDto.Number;
            _OrderDetailRepository.Update(source);
            returnOrder.TotalPoint = detail.Point;
            returnOrder.Profit = detail.Profit;
            // Only a member card other than "0000" with a positive point share loses points. The
            // amount is passed negated.
            if (member.CardID != "0000" && detail.Point > 0)
            {
                UpdateMemberPoint(returnOrder, account, PointChangeTypeEnum.Returned, detail.Point * -1, I18n.T("会员退货扣减积分"));
            }

            if (source.GoodsType == (int)OrderDetailGoodsTypeEnum.CountCard)
            {
                var sourceBill = order.BillCode;
                var goodsId = source.GoodsID;
                // Finds the count card the sale used: the first goods-consume count change logged
                // under the sales bill for this goods.
                var used = _MemberCountChangeLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == sourceBill && p.GoodsID == goodsId && p.ChangeType == (int)CountChangeTypeEnum.GoodsConsume).FirstOrDefault();
                var countId = used == null ? null : used.CountID;
                var card = countId == null ? null : _MemberCountCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == countId);
                if (card != null)
                {
                    var back = new MemberCountChangeLog
                    {
                        Id = IdWorker.Current.nextId(),
                        BillCode = returnOrder.BillCode,
                        MemID = card.MemID,
                        CountID = card.Id,
                        GoodsID = card.GoodsID,
                        ChangeType = (int)CountChangeTypeEnum.ReturnGoods,
                        ChangeCount = inputDto.Number,
                        StartCount = card.Number,
                        EndCount = card.Number,
                        ChangeInfo = I18n.T("会员退货退还次数"),
                        ShopID = returnOrder.ShopID
                    };
                    // Only a card with IsLimit 1 gets its times back, and the account's remaining
                    // count rises with it. Otherwise the change is still logged, with StartCount
                    // equal to EndCount.
                    if (card.IsLimit == 1)
                    {
                        card.Number += inputDto.Number;
                        back.EndCount = card.Number;
                        account.RemainingCount += inputDto.Number;
                        _MemberCountCardRepository.Update(card);
                    }
                    back.Create(_WorkContext.User);
                    _MemberCountChangeLogRepository.Create(back);
                }
            }
            else if (source.GoodsType == (int)OrderDetailGoodsTypeEnum.Ordinary)
            {
                var shopId = order.ShopID;
                var goodsId = source.GoodsID;
                // A blank specification becomes null, and then the query matches that goods' stock
                // row in the shop whatever its SpecsId.
                var specsId = string.IsNullOrWhiteSpace(source.SpecsId) ? null : source.SpecsId;
                var stock = _GoodsStockRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == shopId && p.GoodsID == goodsId && (specsId == null || p.SpecsId == specsId));
                if (stock != null)
                {
                    var log = new GoodsStockChangeLog
                    {
                        Id = IdWorker.Current.nextId(),
                        BillCode = returnOrder.BillCode,
                        BatchCode = "0",
                        ActionType = (int)StockChangeTypeEnum.ReturnGoodsInto,
                        GoodsID = source.GoodsID,
                        GoodsCode = source.GoodsCode,
                        GoodsName = source.GoodsName,
                        OldQty = stock.StockNum,
                        ChangeQty = inputDto.Number,
                        NewQty = stock.StockNum + inputDto.Number,
                        ShopID = shopId,
                        ChangeShopID = shopId,
                        SpecsId = specsId,
                        Remark = I18n.T("会员退货入库")
                    };
                    // Stock rises by the returned quantity. For example, 5 in stock with 2
                    // returned gives OldQty 5 and NewQty 7. When no stock row exists, nothing is
                    // written.
                    stock.StockNum = log.NewQty;
                    log.Create(_WorkContext.User);
                    _GoodsStockChangeLogRepository.Create(log);
                    _GoodsStockRepository.Update(stock);
                }
            }

            // Every object created or changed above goes through this commit. A failed commit is
            // answered with 009902.
            if (!SaveRefundOrder(returnOrder, account, refunds, I18n.T("会员退货")))
            {
                return new ToResultJson(0, "009902");
            }
            // extend always holds the return bill code. data is a summary with the stored payments
            // when the API version is 1 or more, otherwise a ticket.
            return new ToResultJson(1, "000000")
            {
                extend = returnOrder.BillCode,
                data = inputDto.APIVersionNumber > 0
                    ? (object)new ConsumeResultDto { OrderID = returnOrder.Id, BillCode = returnOrder.BillCode, OrderType = returnOrder.OrderType, CreateTime = returnOrder.CreateTime, TotalMoney = returnOrder.TotalMoney, Payments = GetCustomOrderPaymentList(returnOrder.Id), APIVersionNumber = inputDto.APIVersionNumber }
                    : CreateTicketMsg(returnOrder)
            };
        }

        /// <summary>
        /// A completed refund order of the order (its own return bill code, the order's as its
        /// source) for the member the order is of.
        /// </summary>
        private OrderLog NewRefundOrder(OrderLog order, int orderType, int source, decimal total, decimal number)
        {
            var refundOrder = new OrderLog();
            // Create runs before the Id is set, and the bill code below is generated from that Id,
            // so the Id must be assigned first.
            refundOrder.Create(_WorkContext.User);
            refundOrder.Id = IdWorker.Current.nextId();
            refundOrder.CompID = _WorkContext.CompID;
            refundOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(refundOrder.Id, BillTypeEnum.OrderLogReturn);
            refundOrder.SourceBillCode = order.BillCode;
            refundOrder.OrderType = orderType;
            refundOrder.MemID = order.MemID;
            // The shop of the current context takes precedence; the sales order's shop is used
            // only when the context has none.
            refundOrder.ShopID = _WorkContext.ShopID ?? order.ShopID;
            refundOrder.Source = source;
            refundOrder.IsResting = OrderLog.IsRestingEnum.无;
            refundOrder.Status = (int)OrderStatusEnum.Completed;
            refundOrder.TotalMoney = total;
            // With DiscountMoney equal to TotalMoney, the refund order shows nothing taken off its
            // total.
            refundOrder.DiscountMoney = total;
            refundOrder.TotalNum = number;
            return refundOrder;
        }

        /// <summary>
        /// The refund order written with the account (its total bought less what went back other
        /// than in points) and committed, logged, and handed to the payment service; false when
        /// the commit failed.
        /// </summary>
        private bool SaveRefundOrder(OrderLog refundOrder, MemberAccount account, List<OrderRefundPayInputDto> refunds, string logText)
        {
            // Refunds paid back in points do not reduce the total bought, and the result never
            // goes below zero. For example, TotalBuy 50 with refunds of 30 in code 002 and 40 in
            // another way gives max(0, -20) = 0.
            account.TotalBuy = Math.Max(0, account.TotalBuy - refunds.Where(p => p.PaymentCode != "003").Sum(p => p.PayAmount));
            // The balance and points are copied after RefundPayments and the point changes have
            // modified the account, so the order shows them as they stand after the refund.
            refundOrder.CurrentMoney = account.Money;
            refundOrder.CurrentPoint = account.Point;
            _MemberAccountRepository.Update(account);
            _OrderLogRepository.Create(refundOrder);
            int status = _UnitOfWork.Commit() ? 1 : 0;
            // The action log is written whether or not the commit succeeded, with 1 or 0 as its
            // status.
            CreateLog(null, refundOrder, ActionsType.Insert, logText, "", (byte)status);
            if (status != 1)
            {
                return false;
            }
            // Reached only after a successful commit.
            new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(refundOrder.Id, refundOrder.BillCode, refundOrder.OrderType, refundOrder.Source);
            return true;
        }

        /// <summary>
        /// The member and account a refund of the order goes back to; a guest is refused a refund to
        /// balance or points.
        /// </summary>
        private ToResultJson RefundAccount(OrderLog order, List<OrderRefundPayInputDto> refunds, out MemCard member, out MemberAccount account)
        {
            var memId = order.MemID;
            member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            // The account is looked up only when the member exists, so this single null check
            // answers both a missing member and a missing account.
            account = member == null ? null : _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            if (account == null)
            {
                return new ToResultJson(0, "300002");
            }
            // The card "0000" may be refunded only in ways other than 002, 003 and 011.
            if (member.CardID == "0000" && refunds.Any(p => p.PaymentCode == "002" || p.PaymentCode == "003" || p.PaymentCode == "011"))
            {
                return new ToResultJson(0, "300039");
            }
            return null;
        }

        /// <summary>
        /// Each refund back the way it was paid: online ways through the order's channel, balance
        /// (002), gift balance (011) and, when oilsAccounts, the oil accounts (006-008) to the
        /// member, points (003) at the offset rate, other ways only booked; each written as a
        /// payment of the refund order.
        /// </summary>
        private ToResultJson RefundPayments(string orderId, OrderLog refundOrder, MemberAccount account, List<OrderRefundPayInputDto> refunds, bool oilsAccounts, string moneyText, string pointText)
        {
            // The original order's payments with OrderStatus 0, used to find the channel payment a
            // refund goes back through.
            var paid = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.OrderStatus == 0).ToList();
            // Refunds of zero or less are skipped entirely and are not even booked as payments.
            foreach (var refund in refunds.Where(p => p.PayAmount > 0))
            {
                var code = refund.PaymentCode;
                if (ReturnOnlineCodes.Contains(code) || code == "021")
                {
                    // The refund is matched by payment code and, when the refund names a
                    // PayContent, by that too. The first match is used.
                    var online = paid.FirstOrDefault(p => p.PaymentCode == code && (string.IsNullOrEmpty(refund.PayContent) || p.PayContent == refund.PayContent));
                    if (online == null)
                    {
                        return new ToResultJson(0, "300904");
                    }
                    var merchant = new ShopMerchantCodeService(_WorkContext).GetRefundMerchatInfo(online.PayContent);
                    // The channel is sent the amount in hundredths as an integer string; for
                    // example, 28.33 becomes "2833". A channel status other than 1 refuses the
                    // return, with the channel's message.
                    var channel = Refund(merchant, online.PayContent, Convert.ToInt32(refund.PayAmount * 100).ToString(), online.PaymentCode, online.CreateTime);
                    if (channel.status != 1)
                    {
                        return new ToResultJson(0, "300907", channel.msg);
                    }
                    // The matched payment's PayContent is copied onto the refund, so the booked
                    // payment below records which payment was refunded.
                    refund.PayContent = online.PayContent;
                }
                else if (code == "002" || code == "011" || (oilsAccounts && OilsAccountPayCodes.Contains(code)))
                {
                    // Account types are 4 for 011, 1 to 3 for 006 to 008, and 0 otherwise, which
                    // is code 002 here.
                    int accountType = code == "011" ? 4 : code == "006" ? 1 : code == "007" ? 2 : code == "008" ? 3 : 0;
                    UpdateMemberMoney(refundOrder, account, MoneyChangeTypeEnum.Returned, refund.PayAmount, moneyText, false, accountType);
                }
                else if (code == "003")
                {
                    // A zero offset rate is refused before it could be used as a divisor.
                    if (SysArguments.PointOffsetCashPrecent == 0.00M)
                    {
                        return new ToResultJson(0, "300057");
                    }
                    // Points returned are the amount divided by the offset rate, rounded to the
                    // point precision. For example, 10 at a rate of 0.01 gives 1000 points.
                    UpdateMemberPoint(refundOrder, account, PointChangeTypeEnum.Returned, CommonUtil.Precision(refund.PayAmount / SysArguments.PointOffsetCashPrecent, SysArguments.PointPrecision), pointText);
                }
                // Every positive refund is booked as a payment of the refund order, whichever
                // branch handled it.
                var payment = new OrderPayment
                {
                    Id = IdWorker.Current.nextId(),
                    OrderID = refundOrder.Id,
                    OrderType = refundOrder.OrderType,
                    OrderTime = refundOrder.CreateTime,
                    OrderStatus = 0,
                    PaymentCode = code,
                    PayAmount = refund.PayAmount,
                    PayContent = refund.PayContent,
                    ShopID = refundOrder.ShopID,
                    MemID = refundOrder.MemID,
                    CompID = _WorkContext.CompID
                };
                payment.Create(_WorkContext.User);
                _OrderPaymentRepository.Create(payment);
            }
            return null;
        }

        /// <summary>
        /// The sales line a return is of (by its id, else the order's line of that goods with the
        /// most left to return), refused when the order is unknown or revoked or the quantity is
        /// more than can still be returned.
        /// </summary>
        private ToResultJson FindReturnLine(string orderId, string orderDetailId, string goodsId, decimal number, out OrderLog order, out OrderDetail source)
        {
            source = null;
            // The order must belong to the current company; an unknown id is refused with 300006.
            order = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            if (order == null)
            {
                return new ToResultJson(0, "300006");
            }
            if (order.RevokeState == 1)
            {
                return new ToResultJson(0, "300007");
            }
            // An explicit detail id is tried first, limited to this order. When it is blank or not
            // found, the lookup falls back to the goods id.
            source = string.IsNullOrWhiteSpace(orderDetailId) ? null
                : _OrderDetailRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.Id == orderDetailId);
            if (source == null)
            {
                // Among the order's lines of that goods, the one with the most quantity left to
                // return is chosen.
                source = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.GoodsID == goodsId)
                    .OrderByDescending(p => p.RefundableQty).FirstOrDefault();
            }
            // Refuses a missing line, a quantity of zero or less, and a quantity above what is
            // left. For example, RefundableQty 2 with 3 asked is refused.
            if (source == null || number <= 0 || source.RefundableQty < number)
            {
                return new ToResultJson(0, "000001", I18n.T("退货数量超过可退数量"));
            }
            return null;
        }
    }
}
