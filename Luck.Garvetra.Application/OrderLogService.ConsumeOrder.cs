/*
 * Provides the shared steps from which the consume saves of OrderLogService build a checkout.
 * BeginConsumeSave checks the member, account, payments and password, builds the order head, and
 * returns a ConsumeSave that every later step reads and fills. AddConsumeDetails, PayConsumeOrder,
 * UseConsumeActivities and UseConsumeConpons stage rows in the repositories; EndConsumeSave or
 * EndUnpaidConsumeSave then writes the order and commits the unit of work. Each step returns null
 * to continue or the refusal to hand back. Count-card cache holds go back to the caller in
 * countCardUseIds for release. Notices, coupon syncs and receipt uploads run after the commit and
 * only log their failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Luck.Common.Couponsync;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The steps every checkout save of this service takes, in the order the saves call them (as
    /// the count-card recharge and the oil top-up consume take theirs): the member and its account,
    /// the checks of the payments, the order's head, its goods lines, the balance and point
    /// payments, the activities and coupons used, and the commit with its notices. Every row is
    /// staged in this service's unit of work, so a refusal part way leaves nothing written.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// Online payment codes for a consume save. A bill may carry at most one of them, each
        /// needs a trade number in PayContent, and a company that enables any one of them may use
        /// them all.
        /// </summary>
        private static readonly string[] ConsumeOnlinePayCodes = { "010", "020", "021", "200", "300" };

        /// <summary>
        /// What one checkout save carries from step to step.
        /// </summary>
        private class ConsumeSave
        {
            public OrderLog Order;
            /// <summary>
            /// The resting order being settled, or null. Its id and bill code are copied onto
            /// Order, and WriteConsumeOrder uses it to decide between create, update and replace.
            /// </summary>
            public OrderLog Resting;
            public MemCard Member;
            public MemberAccount Account;
            public MemberLevel Level;
            public MemberDaughterCard DaughterCard;
            /// <summary>
            /// Set from GetHasOrderTodo, then GetHasOrderTemp, on the payments. When true,
            /// PayConsumeOrder skips the balance and point sufficiency checks and UseConsumeConpons
            /// leaves voucher quota untouched.
            /// </summary>
            public bool IsOnline;
            /// <summary>
            /// Share of each line's money that earns points and counts as profit. It stays 1 unless
            /// points paid part of the bill.
            /// </summary>
            public decimal Percent = decimal.One;
            /// <summary>
            /// When false, count-card lines spend no times and goods lines take no stock.
            /// </summary>
            public bool TakeGoods = true;
            public List<OrderPaymentDto> Payments;
            public List<OrderStaffCommissionDto> Staffs;
            public List<ConsumeOrderDetailInputDto> InputDetails = new List<ConsumeOrderDetailInputDto>();
            public List<VenueOrderDetailInputDto> VenueDetails;
            public List<OilsOrderDetailInputDto> OilsDetails;
            public List<OrderDetail> Details = new List<OrderDetail>();
            /// <summary>
            /// Coupons given by the activities, read back as ConponID and Qty when a failed commit
            /// returns their stock. ConponMsgs holds the WeChat messages about them that are sent
            /// after the commit.
            /// </summary>
            public List<object> Conpons = new List<object>();
            public List<object> ConponMsgs = new List<object>();
            public List<LuckCouponsyncResponse> CouponSyncs = new List<LuckCouponsyncResponse>();
        }

        /// <summary>
        /// The member, its account and level, the payments' checks and the order's head (an
        /// unpaid order, one a customer pays later, is not checked against its payments). A bill
        /// with no member is booked to the company's guest card ("0000"), which may pay neither
        /// with balance nor with points. Returns the refusal, or null when the bill may go on.
        /// </summary>
        private ToResultJson BeginConsumeSave(ConsumeOrderInputDto input, ConsumeBillBaseDto bill, string memberPwd, string daughterId,
            int orderType, BillTypeEnum billType, int IsSupplement, out ConsumeSave save, bool unpaid = false, decimal postage = 0)
        {
            save = null;
            if (input == null)
            {
                return new ToResultJson(0, "300006");
            }
            // A CreateTime of 0 means now. Integer division by 1 000 000 drops the last six digits
            // of the time value, leaving the day value that PassDate, activity dates and coupon
            // dates are compared with.
            long currentTime = input.CreateTime == 0 ? DateTime.Now.ToLongValue() : input.CreateTime;
            long currentDate = currentTime / 1000000;

            MemCard member;
            if (string.IsNullOrWhiteSpace(input.MemID))
            {
                // A bill with no member goes to the guest card, CardID "0000". The guest card
                // skips the lock and expiry checks and need not have a level.
                member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID == "0000");
            }
            else
            {
                member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == input.MemID);
            }
            if (member == null)
            {
                return new ToResultJson(0, "300001");
            }
            bool isGuest = member.CardID == "0000";
            if (!isGuest && member.State == 1)
            {
                return new ToResultJson(0, "300031");
            }
            if (!isGuest && member.PassDate != 0 && member.PassDate < currentDate)
            {
                return new ToResultJson(0, "300137");
            }
            var memberId = member.Id;
            // Even the guest card needs an account row, because EndConsumeSave reads its balance
            // and point totals onto the order and updates it.
            var account = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memberId);
            if (account == null)
            {
                return new ToResultJson(0, "300002");
            }
            var levelId = member.LevelID;
            var level = _MemberLevelRepository.Single(p => p.Id == levelId && p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            if (level == null && !isGuest)
            {
                return new ToResultJson(0, "300101");
            }

            var payments = bill.Payments ?? new List<OrderPaymentDto>();
            bill.Payments = payments;
            // Money the payments must cover. For example, DiscountMoney 100 less coupon 10, single
            // 5, zero 0.5 and activity 4.5 leaves 80.
            decimal payable = input.DiscountMoney - (input.CouponAmount + input.SingleAmount + input.ZeroAmount + input.ActivityAmount);
            if (payable > 0.00M && !payments.Any() && !unpaid)
            {
                return new ToResultJson(0, "300019");
            }
            //优惠后的金额=支付方式金额之和
            if (payable != payments.Sum(p => p.PayAmount) && payable + postage != payments.Sum(p => p.PayAmount) && !unpaid)
            {
                // Refused when the payment sum equals neither payable nor payable plus postage.
                // With payable 80 and postage 6, sums of 80 and 86 both pass. An unpaid order
                // skips both this check and the empty-payments check.
                return new ToResultJson(0, "300032");
            }
            if (payments.Count(p => ConsumeOnlinePayCodes.Contains(p.PaymentCode)) > 1)
            {
                return new ToResultJson(0, "300059");
            }
            // A supplement checks codes against every custom payment type of the company, while a
            // live save checks only the enabled payment list. "011" is always accepted, and
            // enabling any online code accepts all of them.
            var payOnType = IsSupplement == 1
                ? new CustomPaymentTypeService(_WorkContext).AllPaymentList(true).Select(p => p.PaymentCode).ToList()
                : (new SysArgumentService(_WorkContext).PayOnList() ?? new List<PaymentConfigDto>()).Select(p => p.code).ToList();
            payOnType.Add("011");
            if (payOnType.Any(p => ConsumeOnlinePayCodes.Contains(p)))
            {
                payOnType.AddRange(ConsumeOnlinePayCodes);
            }
            if (payments.Any(p => !payOnType.Contains(p.PaymentCode)))
            {
                return new ToResultJson(0, "300058");
            }
            if (payments.Any(p => ConsumeOnlinePayCodes.Contains(p.PaymentCode) && string.IsNullOrEmpty(p.PayContent)))
            {
                return new ToResultJson(0, "300058");
            }
            var tradeNos = payments.Where(p => ConsumeOnlinePayCodes.Contains(p.PaymentCode) || p.PaymentCode == "004").Select(p => p.PayContent).ToList();
            // Online and "004" payments carry a trade number. If any payment row of the company
            // already has one of these numbers, the bill is refused, so the same paid bill cannot
            // be written twice.
            if (tradeNos.Any() && _OrderPaymentRepository.Contains(p => p.CompID == _WorkContext.CompID && tradeNos.Contains(p.PayContent)))
            {
                return new ToResultJson(0, "990113");
            }
            // A positive balance, point or gift-balance payment needs a real member. If the
            // company enables the security password, a live save compares the MD5 of the given
            // password (empty when null) with the stored hash; a supplement skips this.
            if (payments.Any(p => (p.PaymentCode == "002" || p.PaymentCode == "003" || p.PaymentCode == "011") && p.PayAmount > 0.00M))
            {
                if (isGuest)
                {
                    return new ToResultJson(0, "300039");
                }
                if (SysArguments.IsEnableSecurityPwd == 1 && IsSupplement == 0 && SecureHelper.MD5(memberPwd ?? "") != member.PassWord)
                {
                    return new ToResultJson(0, "300045");
                }
            }

            MemberDaughterCard daughterCard = null;
            if (!string.IsNullOrWhiteSpace(daughterId))
            {
                // A sub-card is looked up only under this member. Its quota is checked and lowered
                // later, in PayConsumeOrder.
                daughterCard = _MemberDaughterCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == daughterId && p.MemId == memberId);
                if (daughterCard == null)
                {
                    return new ToResultJson(0, "210010", I18n.T("子卡信息不存在"));
                }
            }

            var model = new OrderLog();
            // Fields are copied from the input by matching names, then the fields this save owns
            // are overwritten. The input's bill code is kept if given; otherwise one is generated
            // from the new id and bill type.
            model.InjectFrom(input);
            model.Create(_WorkContext.User);
            model.Id = IdWorker.Current.nextId();
            if (string.IsNullOrWhiteSpace(model.BillCode))
            {
                model.BillCode = SingleNumGenerator.AutoGenerateBillCode(model.Id, billType);
            }
            model.CompID = _WorkContext.CompID;
            model.CreateTime = currentTime;
            model.ShopID = _WorkContext.ShopID;
            model.MemID = member.Id;
            model.OrderType = orderType;
            // The order is first written as settled and completed. EndUnpaidConsumeSave changes
            // IsResting and Status for an order paid later.
            model.IsResting = OrderLog.IsRestingEnum.无;
            model.Status = (int)OrderStatusEnum.Completed;
            model.PlateNumber = member.PlateNumber;
            model.DaughterID = daughterCard == null ? null : daughterCard.Id;
            model.TotalPoint = 0;
            //挂单结账：挂单的订单号、单号不变，原明细由本次明细替换
            OrderLog resting = null;
            if (!string.IsNullOrWhiteSpace(input.OrderID))
            {
                // Settling a resting order: a match (IsResting other than 1) lends its id and bill
                // code and fills the fields the input left null or 0. Its old lines are deleted in
                // the same unit of work because AddConsumeDetails writes all lines anew. An id
                // with no match simply saves a new order.
                resting = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == input.OrderID && p.IsResting != 1);
                if (resting != null)
                {
                    model.Id = resting.Id;
                    model.BillCode = resting.BillCode;
                    model.RoomID = model.RoomID ?? resting.RoomID;
                    model.OpenStaffID = model.OpenStaffID ?? resting.OpenStaffID;
                    model.OpenType = model.OpenType == 0 ? resting.OpenType : model.OpenType;
                    model.HandCode = model.HandCode ?? resting.HandCode;
                    model.WaterBillCode = model.WaterBillCode ?? resting.WaterBillCode;
                    model.OpenID = model.OpenID ?? resting.OpenID;
                    model.Remark = model.Remark ?? resting.Remark;
                    model.AdvanceChargeAmount = resting.AdvanceChargeAmount;
                    _OrderDetailRepository.Delete(p => p.CompID == _WorkContext.CompID && p.OrderID == resting.Id);
                }
            }

            bool isOnline = GetHasOrderTodo(payments);
            if (!isOnline)
            {
                isOnline = GetHasOrderTemp(payments);
            }
            save = new ConsumeSave
            {
                Order = model,
                Resting = resting,
                Member = member,
                Account = account,
                Level = level,
                DaughterCard = daughterCard,
                IsOnline = isOnline,
                Payments = payments,
                Staffs = bill.Staffs ?? new List<OrderStaffCommissionDto>()
            };
            //积分支付部分不再得积分：按比例计算
            var pointPay = payments.Where(p => p.PaymentCode == "003").Sum(p => p.PayAmount);
            // Points spent earn no points. If 30 of a payable 100 is paid in points, 30/100 rounds
            // to 0.30 and Percent becomes 0.70. Without a point payment, or with nothing payable,
            // Percent stays 1.
            if (pointPay > 0.00M && payable > 0.00M)
            {
                save.Percent = decimal.One - decimal.Round(pointPay / payable, 2);
            }
            return null;
        }

        /// <summary>
        /// The goods lines: one order detail a line, priced and pointed by its goods; a count-card
        /// line takes its times off the member's card (held in the cache while the bill is saved,
        /// the hold handed back in countCardUseIds), a goods line its quantity off the shop's stock
        /// (neither for an order that is not settled yet).
        /// </summary>
        private ToResultJson AddConsumeDetails(ConsumeSave s, List<ConsumeOrderDetailInputDto> inputDetails, ref List<string> countCardUseIds, bool checkStock = true)
        {
            var model = s.Order;
            foreach (var item in inputDetails ?? new List<ConsumeOrderDetailInputDto>())
            {
                var detail = new OrderDetail();
                detail.InjectFrom(item);
                detail.Id = IdWorker.Current.nextId();
                detail.Create(_WorkContext.User);
                detail.CompID = model.CompID;
                detail.CreateTime = model.CreateTime;
                detail.OrderID = model.Id;
                detail.OrderCode = model.BillCode;
                // Every line starts fully refundable, written off and without points. The input
                // line gets the new detail id and is kept in InputDetails for the commission and
                // task steps.
                detail.RefundableQty = item.Number;
                detail.IsWriteOff = 1;
                detail.Point = 0;
                item.OrderDetailID = detail.Id;
                // the line's own staff are paid on this line (their commission logs point at it)
                if (item.Staffs != null) item.Staffs.ForEach(p => p.OrderDetailID = detail.Id);

                // A count-card line needs no goods lookup or pricing. It only spends times from
                // the member's card, and only while TakeGoods is on.
                if (item.GoodsType == (int)OrderDetailGoodsTypeEnum.CountCard)
                {
                    var counted = s.TakeGoods ? UseMemberCountCard(s, item, ref countCardUseIds) : null;
                    if (counted != null)
                    {
                        return counted;
                    }
                }
                else
                {
                    var goods = _GoodsInfoRepository.Single(p => p.Id == item.GoodsID && p.CompID == _WorkContext.CompID);
                    if (goods == null)
                    {
                        return new ToResultJson(0, "300061");
                    }
                    detail.GoodsCode = goods.GoodsCode;
                    detail.GoodsName = string.IsNullOrWhiteSpace(item.GoodsName) ? goods.GoodsName : item.GoodsName;
                    detail.Price = goods.Price;
                    detail.PurchasePrice = goods.XPrice;
                    detail.Unit = goods.MeasureUnit;
                    detail.IsPoint = goods.IsPoint;
                    detail.PointPercent = goods.PointType;

                    // Money actually paid on the line is (TotalMoney − discount − coupon) ×
                    // Percent. For example, 100 with 10 off and Percent 0.70 gives 63; profit then
                    // subtracts purchase price times quantity.
                    var realMoney = (item.TotalMoney - item.DiscountAmount - item.CouponAmount) * s.Percent;
                    detail.Profit = realMoney - detail.PurchasePrice * item.Number;
                    if (s.Member.CardID != "0000" && detail.IsPoint == 1 && s.Level != null)
                    {
                        // Guest cards and goods without IsPoint earn nothing. A goods PointType of
                        // 0 applies the level's rate to the paid money (63 × 0.1 gives 6.3
                        // points). Any other value is fixed points per unit (2 per unit × 3 units
                        // gives 6).
                        detail.Point = detail.PointPercent == 0.00M ? realMoney * s.Level.PointPercent : detail.PointPercent * item.Number;
                    }
                    // Only ordinary goods take stock; other non-count-card types skip it.
                    if (item.GoodsType == (int)OrderDetailGoodsTypeEnum.Ordinary && s.TakeGoods)
                    {
                        var stocked = TakeGoodsStock(model, item, checkStock);
                        if (stocked != null)
                        {
                            return stocked;
                        }
                    }
                }

                // Bill-level staff are copied onto every line that does not already name them, so
                // each line's Staff JSON carries its full commission list.
                if (s.Staffs.Any())
                {
                    if (item.Staffs == null) item.Staffs = new List<OrderStaffCommissionDto>();
                    foreach (var staff in s.Staffs.Where(p => !item.Staffs.Any(x => x.StaffId == p.StaffId)).ToList())
                    {
                        item.Staffs.Add(new OrderStaffCommissionDto { StaffId = staff.StaffId, OrderDetailID = detail.Id, Remark = staff.Remark });
                    }
                }
                detail.Staff = JsonConvert.SerializeObject(item.Staffs ?? new List<OrderStaffCommissionDto>());
                s.Details.Add(detail);
                s.InputDetails.Add(item);
                _OrderDetailRepository.Create(detail);
            }
            model.TotalNum = s.Details.Sum(p => p.Number);
            model.Profit = s.Details.Sum(p => p.Profit);
            // Line points are summed and then rounded to the company's point precision.
            model.TotalPoint = CommonUtil.Precision(s.Details.Sum(p => p.Point), SysArguments.PointPrecision);
            return null;
        }

        /// <summary>
        /// A count-card line: the member's card is held (MemberCountCardID:{CompCode}:{id}) so that
        /// two checkouts cannot spend it at once, then its times go down by the line's number and a
        /// change log is written.
        /// </summary>
        private ToResultJson UseMemberCountCard(ConsumeSave s, ConsumeOrderDetailInputDto item, ref List<string> countCardUseIds)
        {
            var cardId = item.MemberCountCardID;
            var memberId = s.Member.Id;
            var card = string.IsNullOrWhiteSpace(cardId) ? null : _MemberCountCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == cardId && p.MemID == memberId && p.IsDelete == 0);
            if (card == null)
            {
                return new ToResultJson(0, "300046");
            }
            // The cache hold is set only the first time a card appears in this bill, so two lines
            // on one card do not block each other. If another checkout already holds the card, the
            // bill is refused. A hold taken here stays in countCardUseIds even when a later check
            // refuses, so the caller can delete it.
            if (!countCardUseIds.Contains(cardId))
            {
                if (!LuckCache.CacheInstance.StringSetNE(string.Format("MemberCountCardID:{0}:{1}", _WorkContext.CompCode, cardId), cardId))
                {
                    return new ToResultJson(0, "300409");
                }
                countCardUseIds.Add(cardId);
            }
            if (card.PassDate != 0 && card.PassDate < s.Order.CreateTime / 1000000)
            {
                return new ToResultJson(0, "300137");
            }
            // Only a limited card (IsLimit 1) must have enough times. An unlimited card is logged
            // with equal start and end counts and nothing taken.
            if (card.IsLimit == 1 && card.Number < item.Number)
            {
                return new ToResultJson(0, "300046");
            }
            var log = new MemberCountChangeLog
            {
                Id = IdWorker.Current.nextId(),
                BillCode = s.Order.BillCode,
                MemID = memberId,
                CountID = card.Id,
                GoodsID = card.GoodsID,
                StartCount = card.Number,
                ChangeCount = item.Number,
                EndCount = card.Number,
                ChangeType = (int)CountChangeTypeEnum.GoodsConsume,
                ChangeInfo = I18n.T("会员计次消费扣减次数"),
                ShopID = s.Order.ShopID
            };
            if (card.IsLimit == 1)
            {
                card.Number -= item.Number;
                log.EndCount = card.Number;
                // The account's total remaining count falls with the card's own count.
                s.Account.RemainingCount -= item.Number;
            }
            log.Create(_WorkContext.User);
            log.CreateTime = s.Order.CreateTime;
            _MemberCountCardRepository.Update(card);
            _MemberCountChangeLogRepository.Create(log);
            return null;
        }

        /// <summary>
        /// A goods line out of the shop's stock (of its specification when it has one), with the
        /// stock log; short stock is refused unless the company allows negative inventory.
        /// </summary>
        private ToResultJson TakeGoodsStock(OrderLog model, ConsumeOrderDetailInputDto item, bool checkStock)
        {
            var goodsId = item.GoodsID;
            var specsId = string.IsNullOrWhiteSpace(item.SpecsId) ? null : item.SpecsId;
            var shopId = model.ShopID;
            // With no spec id, any stock row of the goods in this shop matches.
            var stock = _GoodsStockRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsId && p.ShopID == shopId
                && (specsId == null || p.SpecsId == specsId));
            // A caller passing checkStock false lets stock go negative, just as the company's
            // negative-inventory setting does.
            bool allowNegative = SysArguments.IsAallowNegativeInventory == 1 || !checkStock;
            if (stock == null)
            {
                if (!allowNegative)
                {
                    return new ToResultJson(0, "300209");
                }
                // With no stock row and negatives allowed, a row is created at 0, so the log shows
                // 0 going to −quantity.
                stock = new GoodsStock { Id = IdWorker.Current.nextId(), GoodsID = goodsId, GoodsCode = item.GoodsCode, GoodsName = item.GoodsName, ShopID = shopId, SpecsId = specsId, StockNum = 0 };
                stock.Create(_WorkContext.User);
                _GoodsStockRepository.Create(stock);
            }
            else if (stock.StockNum < item.Number && !allowNegative)
            {
                return new ToResultJson(0, "330007", string.Format(I18n.T("商品[{0}]库存不足"), item.GoodsName));
            }
            else
            {
                _GoodsStockRepository.Update(stock);
            }
            var log = new GoodsStockChangeLog
            {
                Id = IdWorker.Current.nextId(),
                BillCode = model.BillCode,
                BatchCode = "0",
                ActionType = (int)StockChangeTypeEnum.GoodsConsumeOut,
                GoodsID = goodsId,
                GoodsCode = item.GoodsCode,
                GoodsName = item.GoodsName,
                OldQty = stock.StockNum,
                ChangeQty = item.Number,
                NewQty = stock.StockNum - item.Number,
                ShopID = shopId,
                ChangeShopID = shopId,
                SpecsId = specsId,
                Remark = I18n.T("商品消费出库")
            };
            // The new quantity is worked out once in the log and copied onto the stock: 5 in stock
            // with 2 sold logs 5 → 3.
            stock.StockNum = log.NewQty;
            log.Create(_WorkContext.User);
            _GoodsStockChangeLogRepository.Create(log);
            return null;
        }

        /// <summary>
        /// The payments: balance (002) and gift balance (011) off the account, points (003) off the
        /// points at the company's offset rate, each with its log; the points the order earns; and
        /// one payment row a payment. An online bill's balance was taken with its temporary order,
        /// so it is only logged here.
        /// </summary>
        private ToResultJson PayConsumeOrder(ConsumeSave s)
        {
            var model = s.Order;
            var account = s.Account;
            decimal cash = s.Payments.Where(p => p.PaymentCode == "002" && p.PayAmount > 0.00M).Sum(p => p.PayAmount);
            decimal give = s.Payments.Where(p => p.PaymentCode == "011" && p.PayAmount > 0.00M).Sum(p => p.PayAmount);
            if (cash > 0.00M || give > 0.00M)
            {
                // An online bill skips the sufficiency check. Otherwise, cash must fit the balance
                // and gift money must fit the gift balance, each on its own.
                if (!s.IsOnline && (cash > account.Money || give > account.GiveMoney))
                {
                    return new ToResultJson(0, "300033");
                }
                // A sub-card with a quota limit must cover cash and gift balance together.
                if (s.DaughterCard != null && s.DaughterCard.IsLimitQuota == 1 && cash + give > s.DaughterCard.SurplusQuota)
                {
                    return new ToResultJson(0, "210013", I18n.T("子卡扣减金额不足"));
                }
                // The member's daily balance limit is checked on the combined amount, and its
                // refusal is returned as is.
                var limit = DailyMoneyUseLimit(s.Member.Id, cash + give);
                if (limit.status == 0)
                {
                    return limit;
                }
                string remark = I18n.T("会员余额支付扣减余额");
                if (!string.IsNullOrEmpty(model.Remark))
                {
                    remark += " 备注：" + model.Remark;
                }
                UpdateMemberMoney(model, account, MoneyChangeTypeEnum.消费扣减, cash, remark, s.IsOnline);
                // Gift balance goes through the same writer with account 4, the given account in
                // MemberAccountTypeEnum.
                UpdateMemberMoney(model, account, MoneyChangeTypeEnum.消费扣减, give, remark, s.IsOnline, 4);
                if (s.DaughterCard != null)
                {
                    UpdateMemberDaughterCardQuota(model, s.DaughterCard, 0, cash + give, I18n.T("子卡消费扣减"));
                }
            }
            decimal pointPay = s.Payments.Where(p => p.PaymentCode == "003" && p.PayAmount > 0.00M).Sum(p => p.PayAmount);
            if (pointPay > 0.00M)
            {
                // A zero offset rate is refused before the division below.
                if (SysArguments.PointOffsetCashPrecent == 0.00M)
                {
                    return new ToResultJson(0, "300057");
                }
                // Points needed are money divided by the offset rate, rounded to point precision.
                // For example, 10 paid at a rate of 0.01 needs 1000 points.
                decimal point = CommonUtil.Precision(pointPay / SysArguments.PointOffsetCashPrecent, SysArguments.PointPrecision);
                if (point > account.Point && !s.IsOnline)
                {
                    return new ToResultJson(0, "300034");
                }
                UpdateMemberPoint(model, account, PointChangeTypeEnum.UsedPint, point * -1.00M, I18n.T("会员积分支付扣减积分"), s.IsOnline);
            }
            if (s.Member.CardID != "0000")
            {
                // Non-guest members are credited the order's TotalPoint. TotalBuy adds every
                // payment except points.
                UpdateMemberPoint(model, account, PointChangeTypeEnum.Normal, model.TotalPoint,
                    I18n.T(string.Format("会员{0}获得积分", LuckEnumUtil.ConvertToDesc((OrderTypeEnum)model.OrderType))));
                account.TotalBuy += s.Payments.Where(p => p.PaymentCode != "003").Sum(p => p.PayAmount);
                account.LastBuy = model.CreateTime;
            }

            foreach (var item in s.Payments)
            {
                var payment = new OrderPayment();
                payment.InjectFrom(item);
                payment.Create(_WorkContext.User);
                payment.Id = IdWorker.Current.nextId();
                payment.CompID = _WorkContext.CompID;
                payment.OrderType = model.OrderType;
                payment.OrderStatus = (int)OrderPaymentStatus.Pay;
                payment.OrderID = model.Id;
                payment.OrderTime = model.CreateTime;
                payment.ShopID = model.ShopID;
                payment.MemID = s.Member.Id;
                // Each payment row keeps the payment's own time when given, and the order time
                // otherwise.
                payment.CreateTime = item.CreateTime > 0 ? item.CreateTime : model.CreateTime;
                _OrderPaymentRepository.Create(payment);
            }
            return null;
        }

        /// <summary>
        /// The consume activities the bill names (of the given activity types): each must be on,
        /// of this shop and level and within its dates (a birthday one on the member's birthday,
        /// one of each kind at most); each writes its activity log and gives its money, points and
        /// coupons to a member card.
        /// </summary>
        private ToResultJson UseConsumeActivities(ConsumeSave s, List<OrderUseActivityDto> activities, params int[] actTypes)
        {
            if (activities == null || !activities.Any())
            {
                return null;
            }
            var model = s.Order;
            var member = s.Member;
            var actIds = activities.Select(p => p.ActId).ToList();
            // Only enabled, undeleted activities of the given types are kept, so a named activity
            // of another type is reported as missing.
            var acts = _ActivityRepository.Get(p => p.CompID == _WorkContext.CompID && actIds.Contains(p.Id) && p.IsDelete == 0 && p.IsEnable == 1, null, true)
                .Where(p => actTypes.Contains(p.ActType)).ToList();
            var missing = activities.FirstOrDefault(p => !acts.Any(a => a.Id == p.ActId));
            if (missing != null)
            {
                return new ToResultJson(0, "300036", string.Format("优惠活动[{0}]不存在", missing.ActName));
            }
            // The bill's DiscountMoney must reach each activity's LimitUsedAmount.
            var unmet = acts.Where(p => p.LimitUsedAmount > model.DiscountMoney).ToList();
            if (unmet.Any())
            {
                return new ToResultJson(0, "300030", string.Format("优惠活动[{0}]不满足使用条件", unmet.Select(p => p.ActName).ToList().ListToString("，")));
            }
            // Shop and level limits match the id as a substring of the stored LimitShop or
            // LimitLevel string.
            var otherShop = acts.Where(p => p.LimitShopWay == 2 && (p.LimitShop ?? "").IndexOf(model.ShopID) == -1).ToList();
            if (otherShop.Any())
            {
                return new ToResultJson(0, "300042", string.Format("优惠活动[{0}]指定门店不包含当前门店", otherShop.Select(p => p.ActName).ToList().ListToString("，")));
            }
            var otherLevel = acts.Where(p => p.LimitLevelWay == 2 && (p.LimitLevel ?? "").IndexOf(member.LevelID ?? "") == -1).ToList();
            if (otherLevel.Any())
            {
                return new ToResultJson(0, "300043", string.Format("优惠活动[{0}]指定等级不包含当前会员等级", otherLevel.Select(p => p.ActName).ToList().ListToString("，")));
            }
            DateTime date = model.CreateTime.ToDateTimeByLong();
            var birthday = acts.Where(p => p.ValidType == (int)ActValidTypeEnum.DateRangeBirthday).ToList();
            // Birthday activities: never for the guest card, at most one, and only when the order
            // day matches the member's birthday month and day.
            if (birthday.Any())
            {
                if (member.CardID == "0000")
                {
                    return new ToResultJson(0, "300040");
                }
                if (birthday.Count > 1)
                {
                    return new ToResultJson(0, "300029");
                }
                if (member.BirthdayMonth != date.Month || member.BirthdayDay != date.Day)
                {
                    return new ToResultJson(0, "300025");
                }
            }
            var normal = acts.Where(p => p.ValidType != (int)ActValidTypeEnum.DateRangeBirthday).ToList();
            if (normal.Count > 1)
            {
                return new ToResultJson(0, "300028");
            }
            // A birthday activity and a normal one may be used together only when
            // BirthdayActivityRule is 3.
            if (birthday.Any() && normal.Any() && SysArguments.BirthdayActivityRule != 3)
            {
                return new ToResultJson(0, "300026");
            }
            long currentDate = model.CreateTime / 1000000;
            // Normal activities must fall within their start and end days. ValidType 2 also needs
            // the weekday number (DayOfWeek, Sunday 0) in ValidDays, and 3 needs the day of the
            // month. Birthday activities skip this check.
            var outOfDate = normal.Where(p => p.ActEndDate < currentDate || p.ActStartDate > currentDate
                || (p.ValidType == 2 && !(p.ValidDays ?? "").Split(',').Contains(((int)date.DayOfWeek).ToString()))
                || (p.ValidType == 3 && !(p.ValidDays ?? "").Split(',').Contains(date.Day.ToString()))).ToList();
            if (outOfDate.Any())
            {
                return new ToResultJson(0, "300038", string.Format("优惠活动[{0}]不在有效期内", outOfDate.Select(p => p.ActName).ToList().ListToString("，")));
            }

            foreach (var act in acts)
            {
                var actLog = new ActivityLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = model.BillCode,
                    OrderID = model.Id,
                    OrderType = model.OrderType,
                    ActId = act.Id,
                    ActType = act.ActType,
                    MemID = model.MemID,
                    ShopID = model.ShopID,
                    ReduceAmount = activities.Where(p => p.ActId == act.Id).Sum(p => p.ActivityAmount)
                };
                // The guest card still gets activity logs but receives no money, points or
                // coupons.
                if (member.CardID != "0000")
                {
                    if (act.IsGiveMoney == 1)
                    {
                        // Doubling multiplies the gift by whole multiples of the threshold. For
                        // example, 250 spent over a 100 threshold with a gift of 5 gives
                        // floor(2.5) × 5 = 10.
                        actLog.GiveMoney = act.ActIsDouble == 1 && act.LimitUsedAmount > 0.00M ? Math.Floor(model.DiscountMoney / act.LimitUsedAmount) * act.GiveMoney : act.GiveMoney;
                        UpdateMemberMoney(model, s.Account, MoneyChangeTypeEnum.ActGift, actLog.GiveMoney, I18n.T("会员消费有礼赠送余额"));
                    }
                    if (act.IsGivePoint == 1)
                    {
                        actLog.GivePoint = act.PointIsDouble == 1 && act.LimitUsedAmount > 0.00M ? Math.Floor(model.DiscountMoney / act.LimitUsedAmount) * act.GivePoint : act.GivePoint;
                        UpdateMemberPoint(model, s.Account, PointChangeTypeEnum.ActivityGive, actLog.GivePoint, I18n.T("会员消费有礼赠送积分"));
                    }
                    if (act.IsGiveConpon == 1)
                    {
                        GiveConpon(act, member, actLog, ref s.Conpons, ref s.ConponMsgs);
                    }
                }
                actLog.Create(_WorkContext.User);
                _ActivityLogRepository.Create(actLog);
            }
            return null;
        }

        /// <summary>
        /// The checks of the coupons a bill names: each must be the member's (or unowned), not
        /// handed on, in date, not deleted, a voucher (1) or a discount coupon (2) within its
        /// threshold, its goods and its use limit. Hands back their send logs and coupons.
        /// </summary>
        private ToResultJson CheckConsumeConpons(OrderLog model, MemCard member, List<OrderDetail> details, bool isOnline, List<OrderUseConponDto> conpons,
            out List<ConponSendLog> sendLogs, out List<ConponInfo> infos)
        {
            sendLogs = null;
            infos = null;
            // When the company forbids several coupons, a bill may name only one.
            if (SysArguments.IsAllowUseManyConpon == 0 && conpons.Count > 1)
            {
                return new ToResultJson(0, "300139");
            }
            var sendIds = conpons.Select(p => p.ConponSendId).ToList();
            var memberId = model.MemID;
            // Send logs must be unowned (MemID "0") or this member's and not transferred. Ids not
            // found are refused in the loop below.
            sendLogs = _ConponSendLogRepository.Get(p => p.CompID == _WorkContext.CompID && sendIds.Contains(p.Id)
                && (p.MemID == "0" || p.MemID == memberId) && p.IsTransferred == 0, null, false).ToList();
            foreach (var item in conpons)
            {
                var sendLog = sendLogs.FirstOrDefault(p => p.Id == item.ConponSendId);
                // Offline, a used send log (State 1) is refused and a voucher needs quota for the
                // amount. Online bills skip both checks.
                if (sendLog == null || (!isOnline && sendLog.State == 1))
                {
                    return new ToResultJson(0, "300140", string.Format("电子优惠券号[{0}]不存在", item.ConponCode));
                }
                if (!isOnline && sendLog.Category == 1 && sendLog.Quota < item.CouponAmount)
                {
                    return new ToResultJson(0, "300147", string.Format("电子优惠券号[{0}]可抵扣额度不足", item.ConponCode));
                }
            }
            // At most one discount coupon, and never mixed with vouchers.
            if (sendLogs.Count(p => p.Category == 2) > 1)
            {
                return new ToResultJson(0, "300138");
            }
            if (sendLogs.Any(p => p.Category == 2) && sendLogs.Any(p => p.Category == 1))
            {
                return new ToResultJson(0, "300136");
            }
            long currentDate = model.CreateTime / 1000000;
            if (sendLogs.Any(p => p.OutDate < currentDate))
            {
                return new ToResultJson(0, "300141", string.Format("电子优惠券号[{0}]不在有效期内", sendLogs.Where(p => p.OutDate < currentDate).Select(p => p.ConponCode).ToList().ListToString("，")));
            }
            var conponIds = sendLogs.Select(p => p.ConponID).Distinct().ToList();
            infos = _ConponInfoRepository.Get(p => p.CompID == _WorkContext.CompID && conponIds.Contains(p.Id), null, false).ToList();
            // Every coupon behind the send logs must exist and be undeleted.
            if (infos.Count != conponIds.Count || infos.Any(p => p.IsDelete == 1))
            {
                return new ToResultJson(0, "300146", string.Format("电子优惠券[{0}]可用状态异常", infos.Where(p => p.IsDelete == 1).Select(p => p.Title).ToList().ListToString("，")));
            }
            // An oil bill also takes the oil coupon (6), a voucher like 1 (OilsOrderService's own oil checkout).
            Func<ConponInfo, bool> notUsable = p => p.Category != 1 && p.Category != 2 && !(p.Category == (int)ConponCategoryEnum.油品优惠券 && model.OrderType == (int)OrderTypeEnum.OilsConsume);
            if (infos.Any(notUsable))
            {
                return new ToResultJson(0, "300144", string.Format("电子优惠券[{0}]类型不支持消费", infos.Where(notUsable).Select(p => p.Title).ToList().ListToString("，")));
            }
            // The threshold base is DiscountMoney less the activity, zero and single reductions;
            // coupon amounts are not taken off.
            decimal discountMoney = model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount;
            foreach (var conpon in infos)
            {
                if (discountMoney < conpon.WithUseAmount)
                {
                    return new ToResultJson(0, "300143", string.Format("电子优惠券[{0}]不满足使用门槛", conpon.Title));
                }
                if (conpon.IsLimitUse == 1 && member.CardID != "0000")
                {
                    // The limit window runs from the start of the day LimitUseDays − 1 days back.
                    // With 1 day it is today, with 7 days it covers today and the six days before.
                    long startTime = DateTime.Now.AddDays(1 - conpon.LimitUseDays).ToShortValue() * 1000000;
                    var conponId = conpon.Id;
                    var memId = member.Id;
                    if (_ConponUseLogRepository.GetAll().Count(p => p.CompID == _WorkContext.CompID && p.CreateTime >= startTime && p.ConponID == conponId && p.MemID == memId)
                        > conpon.LimitUseCount - sendLogs.Count(p => p.ConponID == conponId))
                    {
                        return new ToResultJson(0, "300145", string.Format("电子优惠券[{0}]超出限用张数", conpon.Title));
                    }
                }
                if (details.Any())
                {
                    // LimitGoodsWay 1 covers all lines, 2 the listed goods, 3 all but the listed
                    // goods, matched as substrings of LimitGoods. For UseType 2 the threshold is
                    // checked against those lines only.
                    var goodsMoney = details.Where(p => conpon.LimitGoodsWay == 1
                        || (conpon.LimitGoodsWay == 2 && (conpon.LimitGoods ?? "").Contains(p.GoodsID))
                        || (conpon.LimitGoodsWay == 3 && !(conpon.LimitGoods ?? "").Contains(p.GoodsID))).ToList();
                    if (!goodsMoney.Any())
                    {
                        return new ToResultJson(0, "300143", string.Format("电子优惠券[{0}]不满足使用条件", conpon.Title));
                    }
                    if (conpon.UseType == 2 && goodsMoney.Sum(p => p.TotalMoney - p.DiscountAmount) < conpon.WithUseAmount)
                    {
                        return new ToResultJson(0, "300143", string.Format("电子优惠券[{0}]不满足使用门槛", conpon.Title));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The coupons the bill uses, once checked: a discount coupon is used up; a voucher loses
        /// the amount used and stays usable while quota is left if it may be used many times.
        /// </summary>
        private ToResultJson UseConsumeConpons(ConsumeSave s, List<OrderUseConponDto> conpons)
        {
            if (conpons == null || !conpons.Any())
            {
                return null;
            }
            var model = s.Order;
            var member = s.Member;
            List<ConponSendLog> sendLogs;
            List<ConponInfo> infos;
            var refused = CheckConsumeConpons(model, member, s.Details, s.IsOnline, conpons, out sendLogs, out infos);
            if (refused != null)
            {
                return refused;
            }

            foreach (var item in conpons)
            {
                var sendLog = sendLogs.First(p => p.Id == item.ConponSendId);
                var conpon = infos.First(p => p.Id == sendLog.ConponID);
                var useLog = new ConponUseLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = model.BillCode,
                    OrderID = model.Id,
                    MemID = model.MemID,
                    ShopID = model.ShopID,
                    ConponID = sendLog.ConponID,
                    ConponSendID = sendLog.Id
                };
                useLog.Create(_WorkContext.User);
                sendLog.UseTime = model.CreateTime;
                if (conpon.Category == 2)
                {
                    // A discount coupon is used up, and its whole quota is recorded on the use
                    // log.
                    sendLog.State = 1;
                    conpon.UsedCount++;
                    useLog.ConponQuota = sendLog.Quota;
                }
                else
                {
                    // A voucher records the amount used. Offline, its quota falls, for example 50
                    // − 20 leaves 30. With quota left and many uses allowed it becomes State 2;
                    // otherwise it is used up and its coupon's UsedCount rises.
                    useLog.ConponQuota = item.CouponAmount;
                    if (!s.IsOnline)
                    {
                        sendLog.Quota -= item.CouponAmount;
                    }
                    if (sendLog.Quota > decimal.Zero && conpon.IsAllowManyTimesUse != 0)
                    {
                        sendLog.State = 2;
                    }
                    else
                    {
                        sendLog.State = 1;
                        conpon.UsedCount++;
                    }
                }
                // An unowned coupon used by a real member becomes that member's.
                if (sendLog.MemID == "0" && member.CardID != "0000")
                {
                    sendLog.MemID = member.Id;
                }
                _ConponUseLogRepository.Create(useLog);
                _ConponSendLogRepository.Update(sendLog);
                // Amounts for the sync are in cents: 12.34 becomes 1234. The sync is sent only
                // after the commit.
                if (sendLog.ConponCode != null && sendLog.ConponCode.Length > 8)//ConponCode长度大于8，要通知第三方
                {
                    s.CouponSyncs.Add(new LuckCouponsyncResponse
                    {
                        compid = _WorkContext.CompID,
                        couponlog_id = sendLog.Id,
                        coupon_no = sendLog.ConponCode,
                        verify_datetime = model.CreateTime.ToString(),
                        order_no = model.BillCode,
                        total_money = Convert.ToInt32(model.TotalMoney * 100),
                        discount_money = Convert.ToInt32(model.DiscountMoney * 100),
                        coupon_amount = Convert.ToInt32(item.CouponAmount * 100)
                    });
                }
            }
            // Coupon rows are updated once each after the loop, since several send logs may raise
            // one coupon's UsedCount.
            foreach (var conpon in infos)
            {
                _ConponInfoRepository.Update(conpon);
            }
            return null;
        }

        /// <summary>
        /// The end of a save: the member's level, card-package tickets, the order with the balance
        /// and points it leaves, the order's task (queued, or done at once: tags, draws, referrers,
        /// reminders), the staff commission, the commit, and after it the notices (SMS, WeChat),
        /// the payment-code record and the answer: the order's ticket, or for a client of API
        /// version 1 or more the order's summary. extend holds the bill code.
        /// </summary>
        private ToResultJson EndConsumeSave(ConsumeSave s, int apiVersion, string smsKey)
        {
            var model = s.Order;
            var member = s.Member;
            var account = s.Account;
            // The level before the upgrade, kept so a level change can trigger the SMS after the
            // commit.
            var oldLevelId = member.LevelID;
            if (member.CardID != "0000")
            {
                MemberUpgrade(member, account);
            }
            CardTicketWriteOff(model);
            // The order records the balance and points left after every earlier step has changed
            // the account.
            model.CurrentMoney = account.Money;
            model.CurrentPoint = account.Point;
            _MemCardRepository.Update(member);
            _MemberAccountRepository.Update(account);
            WriteConsumeOrder(s);

            // With OrderTaskAsync "1" the order's follow-up work is queued as a row in the same
            // commit; otherwise it runs now, inside this unit of work.
            string orderTaskAsync = Configs.AppSettingsValue("OrderTaskAsync", "");
            var refererList = new List<MemCard>();
            var refererAccountList = new List<MemberAccount>();
            if (orderTaskAsync == "1")
            {
                var memberData = new MemCard();
                // The queued member copy has Remark emptied.
                memberData.InjectFrom(member);
                memberData.Remark = string.Empty;
                _IOrderTaskQueueRepository.Create(new OrderTaskQueue
                {
                    Id = IdWorker.Current.nextId(),
                    OrderType = model.OrderType,
                    OrderInfo = JsonConvert.SerializeObject(model),
                    OrderDetailInfo = JsonConvert.SerializeObject((object)s.VenueDetails ?? (object)s.OilsDetails ?? s.InputDetails),
                    StaffData = JsonConvert.SerializeObject(s.Staffs),
                    CompID = model.CompID,
                    CompCode = _WorkContext.CompCode,
                    CreateTime = model.CreateTime,
                    State = (int)OrderTaskQueueStateEnum.Wait,
                    PayMentInfo = JsonConvert.SerializeObject(s.Payments),
                    MemberInfo = JsonConvert.SerializeObject(memberData),
                    MemberAccountInfo = JsonConvert.SerializeObject(account),
                    MasterID = model.CreateUid,
                    ShopID = model.ShopID,
                    MemLevelInfo = member.LevelID
                });
            }
            else
            {
                new OrderTaskQueueService(_WorkContext).OrderLogicDealwithAsync(model.OrderType, model, null, null, s.InputDetails, s.VenueDetails, s.OilsDetails,
                    s.Staffs, null, s.Payments, member, account, ref refererList, ref refererAccountList);
            }
            //提成计算
            new OrderTaskQueueService(_WorkContext).ConsumeCalculateStaffCommissionSynchro(model.OrderType, model, null, null, s.InputDetails, s.VenueDetails, s.OilsDetails,
                s.Staffs, null, s.Payments, member);

            var result = new ToResultJson(1, "000000");
            // A failed commit writes none of the staged rows and returns the activity coupons to
            // their cache stock. Everything from here on runs only after a successful commit.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                ReturnConsumeConponStock(s);
                return new ToResultJson(0, "009902");
            }
            result.extend = model.BillCode;
            RemoveCacheList();
            new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(model.Id, model.BillCode, model.OrderType, model.Source);
            try
            {
                // SMS needs a real member with a valid mobile and company SMS enabled. A
                // count-card line or a level change each send their own message.
                if (member.CardID != "0000" && !string.IsNullOrEmpty(member.Mobile) && member.Mobile.IsMobile() && SysArguments.IsSystemSMS == 1)
                {
                    if (!string.IsNullOrEmpty(smsKey))
                    {
                        SMSSend(model, member, account, smsKey, s.DaughterCard);
                    }
                    if (s.Details.Any(p => p.GoodsType == (int)OrderDetailGoodsTypeEnum.CountCard))
                    {
                        SMSSend(model, member, account, "HYJCXFTZ", s.DaughterCard);
                    }
                    if (member.LevelID != oldLevelId && s.Level != null)
                    {
                        SMSSend(model, member, _MemberLevelRepository.Single(p => p.Id == member.LevelID), "HYSJJTZ");
                    }
                }
                if (member.CardID != "0000")
                {
                    WxPushMsg(model, member, account, "XFCGTZ", s.DaughterCard);
                    new BusinessService(_WorkContext).SendWxCategoryTemplateForConpon(s.ConponMsgs, member);
                    UpdateCardPackagePoint(model, member, account);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("消费通知发送失败：{0}", model.BillCode), ex);
            }
            // The coupon sync runs only for the agent account named here, and its failures are
            // only logged.
            if (s.CouponSyncs.Any() && _WorkContext.AgentAccount == "fengfu")
            {
                foreach (var item in s.CouponSyncs)
                {
                    var sync = LuckCouponsync.LuckCounponSync(item);
                    if (sync.status != 1)
                    {
                        LoggerHelper.Redis("优惠券核销通知第三方--接口失败：" + sync.msg + ",参数:" + JsonConvert.SerializeObject(item));
                    }
                }
            }
            // Clients of API version 1 or more get the order summary; older clients get the ticket
            // text.
            if (apiVersion > 0)
            {
                result.data = new ConsumeResultDto
                {
                    OrderID = model.Id,
                    BillCode = model.BillCode,
                    OrderType = model.OrderType,
                    CreateTime = model.CreateTime,
                    TotalMoney = model.TotalMoney,
                    Payments = GetCustomOrderPaymentList(model.Id),
                    APIVersionNumber = apiVersion
                };
            }
            else
            {
                result.data = CreateTicketMsg(model);
            }
            try
            {
                // A failed voice announcement is logged and does not change the answer.
                ConsumeVoiceAnnouncements(model.Id, model.ShopID);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("消费播报异常：OrderID-{0}", model.Id), ex);
            }
            return result;
        }

        /// <summary>
        /// The order itself: a new one is created; a resting one settled keeps its id and bill code
        /// and takes the new time, which is part of the order's key, so its row is replaced (or
        /// updated when the time is the same).
        /// </summary>
        private void WriteConsumeOrder(ConsumeSave s)
        {
            var model = s.Order;
            if (s.Resting == null)
            {
                _OrderLogRepository.Create(model);
            }
            else if (s.Resting.CreateTime == model.CreateTime)
            {
                // The resting entity takes the model's fields and is updated in place, keeping its
                // row.
                s.Resting.InjectFrom(model);
                _OrderLogRepository.Update(s.Resting);
            }
            else
            {
                _OrderLogRepository.Delete(s.Resting);
                _OrderLogRepository.Create(model);
            }
        }

        /// <summary>
        /// An order placed to be paid later (a mall order before its payment): written as resting
        /// (IsResting 0) with its lines and nothing taken from the member; the answer carries its
        /// id and bill code for the payment to name.
        /// </summary>
        private ToResultJson EndUnpaidConsumeSave(ConsumeSave s, int isResting = OrderLog.IsRestingEnum.挂单)
        {
            var model = s.Order;
            // The order is written as resting and unpaid with whatever earlier steps staged. No
            // account, member or payment writes are made here.
            model.IsResting = isResting;
            model.Status = (int)OrderStatusEnum.Unpaid;
            WriteConsumeOrder(s);
            if (!_UnitOfWork.Commit())
            {
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(1, "000000")
            {
                data = new { OrderID = model.Id, model.BillCode, model.TotalMoney, model.DiscountMoney, model.Postage },
                extend = model.BillCode
            };
        }

        /// <summary>
        /// A failed commit puts the coupons the activities took from their stock back
        /// (SendConponMQ:{CompCode}:{ConponID}), as the count-card recharge does.
        /// </summary>
        private void ReturnConsumeConponStock(ConsumeSave s)
        {
            try
            {
                // Each coupon is read dynamically as ConponID and Qty. The stock count is popped
                // from the left of its cache list, retried every second while empty, and pushed
                // back on the right plus Qty, so 7 in stock with 2 returned pushes 9. Unparsable
                // values count as 0.
                foreach (dynamic item in s.Conpons)
                {
                    string key = string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID);
                    var stock = LuckCache.CacheInstance.ListLeftPop(key);
                    while (string.IsNullOrWhiteSpace(stock))
                    {
                        Thread.Sleep(1000);
                        stock = LuckCache.CacheInstance.ListLeftPop(key);
                    }
                    int num1, num2;
                    int.TryParse(stock, out num1);
                    int.TryParse(item.Qty.ToString(), out num2);
                    LuckCache.CacheInstance.ListRightPush(key, num1 + num2);
                }
            }
            catch (Exception e)
            {
                // A failure here is only logged; the refusal already decided is returned as is.
                LoggerHelper.Error("消费--提交失败 加回优惠券组:" + e.Message, e);
            }
        }

        /// <summary>
        /// 订单上报: a bill taken on an IoT device (IotReceiptSend "1") is reported to Alipay after
        /// its commit; a failure is only logged.
        /// </summary>
        private void UploadConsumeReceipt(OrderLog model, string iotReceiptSend, string alipayUid, string deviceId, string ftoken, List<OrderPaymentDto> payments)
        {
            try
            {
                if (iotReceiptSend == "1" && payments != null && payments.Any())
                {
                    // Only the first payment's code is sent. The third amount passed is TotalMoney
                    // − DiscountMoney.
                    var aliresult = AlipayOrderUpload.OrderUploadToAlipay(model.Id, _WorkContext.ShopName, model.TotalMoney, model.DiscountMoney, model.TotalMoney - model.DiscountMoney,
                        model.CreateTime, payments[0].PaymentCode, alipayUid, deviceId, ftoken);
                    // Response code "10000" is logged as success; any other code is logged with
                    // its sub-message.
                    LoggerHelper.Info("消费--订单上报" + (aliresult.Code == "10000" ? "成功" : "失败：" + aliresult.SubMsg) + "，订单号:" + model.Id);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("消费--订单上报代码报错，订单号:" + model.Id + "，报错原因：" + ex.ToString());
            }
        }
    }
}
