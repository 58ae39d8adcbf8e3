/*
 * Books a count-recharge order for a member card. It loads the card, its account and its level,
 * then checks the order date, payments, detail lines, promotional activities and coupons. From
 * these it builds the order, its detail rows, payment rows, activity logs and coupon logs, and
 * adjusts balance, gift balance and points on the account. The card (_memList) and the account
 * (memList) are changed in memory along the way and written once near the end, with the order,
 * before _UnitOfWork.Commit decides success. Every failed check returns status 0 with a code
 * before that commit. After a successful commit it sends SMS, WeChat and coupon-sync notices and
 * builds the response; the order upload at the end runs whatever the commit outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Common.Log4Net;
using Luck.Weixin.DTO;
using Luck.Common.Couponsync;
using Newtonsoft.Json;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class RechargeCountOrderService : BusinessService
    {
        /// <summary>
        /// Returns status 1 with code "000000" and the new BillCode in extend on success, or status
        /// 0 with a code on any rejected check. IsSupplement only changes which payment codes are
        /// accepted: 1 accepts every configured custom payment type, and any other value uses the
        /// enabled-payment list. inputDto.Order, inputDto.Details and inputDto.Payments drive the
        /// whole flow. Payments may arrive null and is replaced by an empty list before use.
        /// </summary>
        public ToResultJson RechargeCount(RechargeCountBillDto inputDto, int IsSupplement = 0)
        {
            // The card must belong to the current company, not be deleted and match the order's
            // MemID. Every later lookup keys off this object's Id, LevelID and CardID.
            var _memList = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == inputDto.Order.MemID);
            if (_memList == null)
            {
                return new ToResultJson(0, "300001");
            }

            // A card whose State is 1 is refused before any amounts are checked.
            if (_memList.State == 1)
            {
                return new ToResultJson(0, "300031");
            }

            // updateTime is the real "now" and is reused later as the verify time sent to the
            // coupon sync. currentTime is the order's business time: a CreateTime of 0 means "use
            // now", while any other value keeps the client's CreateTime, for example for
            // back-dated entries.
            long updateTime = DateTime.Now.ToLongValue();
            long currentTime = 0;
            if (inputDto.Order.CreateTime == 0)
            {
                currentTime = updateTime;
            }
            else
            {
                currentTime = inputDto.Order.CreateTime;
            }

            // The long timestamp goes through its string form to a DateTime, falling back to
            // DateTime.Now if it cannot be parsed. The short date value derived here is what card
            // expiry, activity date ranges and coupon OutDate are all compared against, so they
            // use the order's date and not today's.
            DateTime date = currentTime.ToString().ToDate().ToDateTime(DateTime.Now);
            long currentDate = date.ToShortValue();

            // A PassDate of 0 means the card has no expiry. Otherwise a card that expired before
            // the order date is refused, even if it is still valid today.
            if (_memList.PassDate != 0 && _memList.PassDate < currentDate)
            {
                return new ToResultJson(0, "300137");
            }

            _memList.DeepCopyByReflect();

            // The account row holds Money, GiveMoney, Point, TotalBuy and the count totals. It is
            // the object that every later balance and point helper receives and mutates.
            var memList = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == _memList.Id);
            if (memList == null)
            {
                return new ToResultJson(0, "300002");
            }

            // The password check only applies when the system argument is on and at least one
            // payment uses code "002" or "003". MemberPwd is MD5-hashed and compared with the
            // stored PassWord as is, so a null or empty password only passes if the stored hash
            // matches its hash.
            var _needCheckPayType = new List<string> { "002", "003" };
            if (SysArguments.IsEnableSecurityPwd == 1)
            {
                if (inputDto.Payments != null && inputDto.Payments.Any(p => _needCheckPayType.Contains(p.PaymentCode)))
                {
                    if (SecureHelper.MD5(inputDto.MemberPwd) != _memList.PassWord)
                    {
                        return new ToResultJson(0, "300045");
                    }
                }
            }

            // The level must exist and not be deleted, because its PointPercent is the fallback
            // multiplier for earned points on each detail line.
            var memlevel = _MemberLevelRepository.Single(p => p.Id == _memList.LevelID && p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            if (memlevel == null)
            {
                return new ToResultJson(0, "300101");
            }

            if (inputDto.Payments == null)
            {
                inputDto.Payments = new List<OrderPaymentDto>();
            }
            //判断支付方式
            if (inputDto.Order.DiscountMoney - (inputDto.Order.CouponAmount + inputDto.Order.SingleAmount + inputDto.Order.ZeroAmount + inputDto.Order.ActivityAmount) > 0.00M)
            {
                if (inputDto.Payments == null || !inputDto.Payments.Any())
                {
                    return new ToResultJson(0, "300019");
                }
            }

            // Exact equality is required between DiscountMoney and all reductions plus all payment
            // amounts. Example: DiscountMoney 100 with CouponAmount 10, ZeroAmount 0.5,
            // ActivityAmount 5 and SingleAmount 0 needs payments summing to exactly 84.5.
            decimal paymentSum = inputDto.Payments.Sum(p => p.PayAmount);
            //这里只判断优惠后的金额=支付方式金额之和
            if (inputDto.Order.DiscountMoney != inputDto.Order.CouponAmount + inputDto.Order.SingleAmount + inputDto.Order.ZeroAmount + inputDto.Order.ActivityAmount + paymentSum)
            {
                return new ToResultJson(0, "300032");
            }

            // At most one payment may use any of these five codes. Two different codes from the
            // set, or the same code twice, are both rejected.
            var onlinePayType = new List<string> { "010", "020", "021", "200", "300" };
            if (inputDto.Payments.Where(p => onlinePayType.Contains(p.PaymentCode)).Count() > 1)
            {
                return new ToResultJson(0, "300059");
            }

            // payOnType is the whitelist that every payment code must appear in. For normal orders
            // it comes from the enabled-payment argument list. "011" is always added whenever that
            // list is not empty, and if any one of the five codes is enabled, all five are added.
            // An empty enabled list adds nothing, so any non-empty payment list is then rejected
            // with 300058.
            var payOnType = new List<string>();
            if (IsSupplement == 1)//会员充次补录单据时，支付方式不是实时计算
            {
                payOnType = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true)
                    .Select(p => p.PaymentCode).ToList();
            }
            else
            {
                payOnType = new SysArgumentService(_WorkContext).PayOnList().Select(p => p.code).ToList();
                if (payOnType != null && payOnType.Any())
                {
                    payOnType.Add("011");
                    if (payOnType.Any(x => x == "010" || x == "020" || x == "021" || x == "200" || x == "300"))
                    {
                        if (!payOnType.Exists(it => it == "010"))
                        {
                            payOnType.Add("010");
                        }

                        if (!payOnType.Exists(it => it == "020"))
                        {
                            payOnType.Add("020");
                        }

                        if (!payOnType.Exists(it => it == "021"))
                        {
                            payOnType.Add("021");
                        }

                        if (!payOnType.Exists(it => it == "200"))
                        {
                            payOnType.Add("200");
                        }

                        if (!payOnType.Exists(it => it == "300"))
                        {
                            payOnType.Add("300");
                        }
                    }
                }
            }

            // Checked per payment row, so one unlisted code rejects the whole order.
            if (inputDto.Payments.Any(p => !payOnType.Contains(p.PaymentCode)))
            {
                return new ToResultJson(0, "300058");
            }

            // Each payment using one of the five codes must carry a PayContent, which the next
            // check treats as a trade number.
            if (inputDto.Payments.Any(p => (p.PaymentCode == "010" || p.PaymentCode == "020" || p.PaymentCode == "021" || p.PaymentCode == "200" || p.PaymentCode == "300")))
            {
                if (inputDto.Payments.Any(p => (p.PaymentCode == "010" || p.PaymentCode == "020" || p.PaymentCode == "021" || p.PaymentCode == "200" || p.PaymentCode == "300") && string.IsNullOrEmpty(p.PayContent)))
                {
                    return new ToResultJson(0, "300058");
                }
            }

            // This set also includes "004". Any PayContent from these rows that already exists on
            // a stored OrderPayment rejects the order, so one trade number cannot be booked twice.
            var onlinePaymentType = new[] { "010", "020", "004", "021", "200", "300" };
            if (inputDto.Payments.Any(p => onlinePaymentType.Contains(p.PaymentCode)))
            {
                var strOnlinePay = inputDto.Payments.Where(p => onlinePaymentType.Contains(p.PaymentCode)).ToList();
                if (strOnlinePay.Any())
                {
                    var strTradeNos = strOnlinePay.Select(p => p.PayContent);
                    if (_OrderPaymentRepository.Contains(p => strTradeNos.Contains(p.PayContent)))
                    {
                        return new ToResultJson(0, "990113");
                    }
                }
            }

            // percent scales each line's money for profit and earned points. It stays 1 unless a
            // positive "003" payment exists.
            decimal percent = decimal.One;

            // Order fields are copied from the input DTO by matching names. ShopID, the creator
            // fields, a fresh Id and a BillCode built from that Id then overwrite them, so client
            // values for these are ignored.
            var model = new RechargeCountOrder();
            model.InjectFrom(inputDto.Order);
            model.ShopID = _WorkContext.ShopID;
            model.Create(_WorkContext.User);
            model.Id = IdWorker.Current.nextId();
            model.BillCode = SingleNumGenerator.AutoGenerateBillCode(model.Id, BillTypeEnum.RechargeCountOrder);

            // An order with no detail lines is refused here, after the Id and BillCode were
            // generated but before anything is written.
            if (!inputDto.Details.Any())
            {
                return new ToResultJson(0, "300049");
            }

            // Only the first "003" payment counts. Its share of the amount still owed is rounded
            // to two places and subtracted from 1. Example: a 30 payment against DiscountMoney 100
            // with no reductions gives 1 - 0.30 = 0.70, so every line's real money is counted at
            // 70%.
            if (inputDto.Payments.Any(p => p.PaymentCode == "003"))//计算比例
            {
                var card = inputDto.Payments.FirstOrDefault(p => p.PaymentCode == "003");
                if (card.PayAmount > 0.00M)
                {
                    percent = decimal.One - decimal.Round(card.PayAmount / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 2);
                }
            }

            // These lists collect the results of the detail loop. details feeds the order totals
            // and the coupon goods filter, and memberCountCardList is filled through
            // CreateMemberCount and gives the total count added to the account.
            var details = new List<RechargeCountDetail>();
            var memberCountCardList = new List<MemberCountCard>();
            var memberCountChangeLogList = new List<MemberCountChangeLog>();
            foreach (var item in inputDto.Details)
            {
                var detail = new RechargeCountDetail();
                detail.Id = IdWorker.Current.nextId();
                detail.Create(_WorkContext.User);
                GoodsInfo gInfo = null;
                CountComboInfo comboInfo = null;

                // IsLimit is 1 when the line has a positive Number and 0 otherwise; combo lines
                // are forced to 1 below whatever their Number.
                if (item.Number > decimal.Zero)
                {
                    detail.IsLimit = 1;
                }
                else
                {
                    detail.IsLimit = 0;
                }

                // IsCombo 0 looks up a single goods item, which must not be a gift item. Any other
                // value looks up a count combo. Either lookup failing rejects the whole order with
                // a separate code.
                if (item.IsCombo == 0)//单次
                {
                    gInfo = _GoodsInfoRepository.Single(p => p.Id == item.GoodsID && p.CompID == _WorkContext.CompID && p.IsGift == 0);
                    if (gInfo == null)
                    {
                        return new ToResultJson(0, "300061");
                    }
                    detail.GoodsID = gInfo.Id;
                    detail.GoodsCode = gInfo.GoodsCode;
                    detail.GoodsName = gInfo.GoodsName;
                    detail.IsCombo = 0;
                    detail.IsPoint = gInfo.IsPoint;
                    detail.PointPercent = gInfo.PointType;
                    // Only single goods get a PurchasePrice here, taken from XPrice. It is
                    // subtracted from the line's real money to get Profit.
                    detail.PurchasePrice = gInfo.XPrice;
                }
                else                  //套餐
                {
                    comboInfo = _CountComboInfoRepository.Single(p => p.Id == item.GoodsID && p.CompID == _WorkContext.CompID);
                    if (comboInfo == null)
                    {
                        return new ToResultJson(0, "300062");
                    }
                    detail.GoodsID = comboInfo.Id;
                    detail.GoodsCode = comboInfo.ComboCode;
                    detail.GoodsName = comboInfo.ComboName;
                    detail.IsCombo = 1;
                    detail.IsPoint = comboInfo.IsPoint;
                    detail.PointPercent = comboInfo.PointType;
                    detail.IsLimit = 1;


                    // ComboDetail stores the combo's detail rows as JSON, or an empty string when
                    // the combo has none. This keeps the combo's contents at order time on the
                    // detail row.
                    detail.ComboDetail = "";
                    var comboList = _CountComboDetailRepository.Get(p => p.CompID == _WorkContext.CompID
                    && p.ComboID == comboInfo.Id, null, true);
                    if (comboList != null && comboList.Any())
                    {
                        detail.ComboDetail = JsonConvert.SerializeObject(comboList);
                    }
                }

                // Amounts come straight from the input line. Only OrderID, BillCode and CompID are
                // tied to the order built above.
                detail.DiscountPrice = item.DiscountPrice;
                detail.PassDate = item.PassDate;
                detail.OrderID = model.Id;
                detail.Number = item.Number;
                detail.BillCode = model.BillCode;
                detail.DiscountAmount = item.DiscountAmount;
                detail.CouponAmount = item.CouponAmount;
                detail.CompID = model.CompID;
                detail.TotalMoney = item.TotalMoney;

                // Real money is the line total less its discount and coupon amounts, times
                // percent. Example: TotalMoney 200, DiscountAmount 20, CouponAmount 0 and percent
                // 0.70 give 126. Profit is this minus PurchasePrice.
                var realMoney = (detail.TotalMoney - detail.DiscountAmount - detail.CouponAmount) * percent;
                detail.Profit = realMoney - detail.PurchasePrice;

                // Points are only earned when the card's CardID is not "0000" and the goods or
                // combo has IsPoint 1. A PointPercent of 0 means proportional points: real money
                // times the level's PointPercent, so 126 × 0.01 = 1.26. Any other value is a fixed
                // amount per unit: 5 × Number 3 = 15.
                if (_memList.CardID != "0000")
                {
                    if (detail.IsPoint == 1)
                    {
                        if (detail.PointPercent == 0.00M)
                        {
                            detail.Point = realMoney * memlevel.PointPercent;
                        }
                        else
                        {
                            detail.Point = detail.PointPercent * detail.Number;
                        }
                    }
                }

                // Staff rows sent with the line are stamped with the new detail Id. Order-level
                // staff are then copied onto every line, skipping any StaffId the line already
                // has, so each line ends up with the union of both lists.
                foreach (var staff in item.Staffs ?? new List<OrderStaffCommissionDto>())
                {
                    staff.OrderDetailID = detail.Id;
                }

                if (inputDto.Staffs != null && inputDto.Staffs.Any())
                {
                    if (item.Staffs == null) item.Staffs = new List<OrderStaffCommissionDto>();
                    foreach (var staff in inputDto.Staffs)//主单员工得到明细中
                    {
                        if (!item.Staffs.Any(p => p.StaffId == staff.StaffId))
                        {
                            item.Staffs.Add(new OrderStaffCommissionDto
                            {
                                StaffId = staff.StaffId,
                                OrderDetailID = detail.Id,
                                Remark = staff.Remark
                            });
                        }
                    }
                }

                item.OrderDetailID = detail.Id;
                // The merged staff list is stored as JSON on the detail. item.OrderDetailID is set
                // so that the serialized details passed to the task queue and commission
                // calculation can be matched to their detail rows.
                detail.Staff = JsonConvert.SerializeObject(item.Staffs);

                // CreateMemberCount receives the order, the detail and, for combos, the combo. It
                // adds to the two lists passed by reference. A status other than 1 aborts the
                // order with its own result, and in that case the detail is not added to details.
                var memberCount = CreateMemberCount(model, detail, comboInfo, ref memberCountCardList, ref memberCountChangeLogList);
                if (memberCount.status != 1)
                {
                    return memberCount;
                }

                details.Add(detail);
                _RechargeCountDetailRepository.Create(detail);
            }

            // Order totals come from the finished lines. TotalPoint is rounded to the configured
            // point precision, TotalNum sums line Numbers, and TotalCount sums the Number of the
            // member count cards created. That count is added to both the lifetime and the
            // remaining count on the account.
            model.TotalPoint = CommonUtil.Precision(details.Sum(p => p.Point), SysArguments.PointPrecision);
            model.TotalNum = details.Sum(p => p.Number);
            model.TotalCount = memberCountCardList.Sum(p => p.Number);

            memList.TotalCount += model.TotalCount;
            memList.RemainingCount += model.TotalCount;

            model.Profit = details.Sum(p => p.Profit);

            // isOnline is true when either lookup on the payments reports a pending online order.
            // When it is true, the staff requirement and the balance, point and coupon-quota
            // sufficiency checks below are skipped.
            bool isOnline = GetHasOrderTodo(inputDto.Payments);
            if (!isOnline)
            {
                isOnline = GetHasOrderTemp(inputDto.Payments);
            }

            if (!isOnline)
            {
                if (SysArguments.IsRechargeCountMandatoryStaff == 1)//充次录单是否强制必须选员工（现金或线下支付收款时）
                {
                    // When staff are mandatory, the order needs at least one staff either on some
                    // line or at order level. The lambda also replaces null Staffs with empty
                    // lists on the lines it visits, and Any stops at the first line that has
                    // staff.
                    if (!inputDto.Details.Any(p =>
                        {
                            if (p.Staffs == null)
                            {
                                p.Staffs = new List<OrderStaffCommissionDto>();
                            }

                            return p.Staffs.Any();
                        }))
                    {
                        if (inputDto.Staffs == null || !inputDto.Staffs.Any())
                        {
                            return new ToResultJson(0, "990130");
                        }
                    }
                }
            }

            // Only the first positive "002" payment is read as c_amount and the first positive
            // "011" payment as g_amount. Offline, c_amount may not exceed the account's Money and
            // g_amount may not exceed its GiveMoney; both failures share code 300033.
            if (inputDto.Payments.Any(p => (p.PaymentCode == "002" || p.PaymentCode == "011") && (p.PayAmount > 0.00m)))
            {
                decimal c_amount = 0;

                var p1 = inputDto.Payments.FirstOrDefault(p => p.PaymentCode == "002" && (p.PayAmount > 0.00m));
                if (p1 != null)
                {
                    c_amount = p1.PayAmount;
                }

                decimal g_amount = 0;
                var p2 = inputDto.Payments.FirstOrDefault(p => p.PaymentCode == "011" && (p.PayAmount > 0.00m));
                if (p2 != null)
                {
                    g_amount = p2.PayAmount;
                }

                if (!isOnline)
                {
                    if (c_amount > decimal.Zero && c_amount > memList.Money)
                    {
                        return new ToResultJson(0, "300033");
                    }

                    if (g_amount > decimal.Zero && g_amount > memList.GiveMoney)
                    {
                        return new ToResultJson(0, "300033");
                    }
                }

                // The daily limit is checked against the combined amount of both codes, even when
                // the order is online.
                var a = DailyMoneyUseLimit(_memList.Id, c_amount + g_amount);
                if (a.status == 0)
                {
                    return a;
                }

                string remark = I18n.T("会员余额支付扣减余额", "zh_CN");
                if (!string.IsNullOrEmpty(model.Remark))
                {
                    remark += " 备注：" + model.Remark;
                }

                // The two amounts are deducted as separate Consume changes. The trailing 4 only
                // differs on the "011" call, which is the one tied to GiveMoney above.
                if (c_amount > decimal.Zero)
                {
                    UpdateMemberMoneyByRechargeCount(model, memList, MoneyChangeTypeEnum.Consume, c_amount, remark, isOnline);
                }

                if (g_amount > decimal.Zero)
                {
                    UpdateMemberMoneyByRechargeCount(model, memList, MoneyChangeTypeEnum.Consume, g_amount, remark, isOnline, 4);
                }
            }

            // A "003" payment is converted to points by dividing by PointOffsetCashPrecent and
            // rounding to PointPrecision; for example 10 / 0.01 = 1000 points. A divisor of 0 is
            // refused before the division. Offline orders also need enough points on the account.
            if (inputDto.Payments.Any(p => p.PaymentCode == "003"))
            {
                var card = inputDto.Payments.FirstOrDefault(p => p.PaymentCode == "003");

                decimal point = 0.00M;//扣除的积分
                if (SysArguments.PointOffsetCashPrecent == 0.00M)
                {
                    return new ToResultJson(0, "300057");
                }

                point = CommonUtil.Precision(card.PayAmount / SysArguments.PointOffsetCashPrecent, SysArguments.PointPrecision);

                if (point > memList.Point && !isOnline)
                {
                    return new ToResultJson(0, "300034");
                }

                // The points spent are passed as a negative amount, and the points earned from the
                // lines are credited separately on the next call, so both changes are recorded
                // even when one of them is zero.
                UpdateMemberPointByRechargeCount(model, memList, PointChangeTypeEnum.UsedPint, point * -1.00M, I18n.T("会员积分支付扣减积分", "zh_CN"), isOnline);
            }

            UpdateMemberPointByRechargeCount(model, memList, PointChangeTypeEnum.Normal, model.TotalPoint, I18n.T("会员充次获得积分", "zh_CN"));


            // TotalBuy grows by everything paid except "003" payments.
            memList.TotalBuy += inputDto.Payments.Where(p => p.PaymentCode != "003").Sum(p => p.PayAmount);

            // One OrderPayment row is written per input payment, including zero amounts. Its
            // CreateTime is the order's business time, not the time of writing.
            foreach (var item in inputDto.Payments)
            {
                var payment = new OrderPayment();
                payment.InjectFrom(item);
                payment.Create(_WorkContext.User);
                payment.Id = IdWorker.Current.nextId();
                payment.OrderType = (int)OrderTypeEnum.RechargeCountOrder;
                payment.OrderStatus = 0;
                payment.OrderID = model.Id;
                payment.ShopID = model.ShopID;
                payment.MemID = memList.MemID;
                payment.CompID = _WorkContext.CompID;
                payment.CreateTime = model.CreateTime;
                _OrderPaymentRepository.Create(payment);
            }

            // These lists are filled by GiveConpon for activities that give coupons.
            // listCounponMsg feeds the WeChat coupon message after commit, and listCounpon is used
            // to return cached coupon quantities if the commit fails.
            var listCounpon = new List<object>();
            var listCounponMsg = new List<object>();
            if (inputDto.Activities != null && inputDto.Activities.Any())
            {
                var useActivityIds = new List<string>();
                // Each requested activity must be an enabled, undeleted ActType 1 activity of this
                // company that allows the current shop (LimitShopWay 1 or the shop in LimitShop)
                // and the card's level (LimitLevelWay 1 or the level in LimitLevel). The first one
                // that fails rejects the order.
                foreach (var item in inputDto.Activities)
                {
                    if (_ActivityRepository.Contains(p => p.CompID == _WorkContext.CompID && p.ActType == 1
                         && p.IsEnable == 1 && p.IsDelete == 0 && p.Id == item.ActId
                         && (p.LimitShopWay == 1 || p.LimitShop.IndexOf(_WorkContext.ShopID) > -1)
                         && (p.LimitLevelWay == 1 || p.LimitLevel.IndexOf(_memList.LevelID) > -1)))
                    {
                        useActivityIds.Add(item.ActId);
                    }
                    else
                    {
                        return new ToResultJson(0, "300036");
                    }
                }

                // The activities are loaded again by Id and re-checked on enable and delete state,
                // shop and level. Each check lists every failing activity name in its message,
                // joined with a full-width comma.
                var acts = _ActivityRepository.Get(p => p.CompID == _WorkContext.CompID && useActivityIds.Contains(p.Id));
                if (acts.Any(p => (p.ActType == 1 && p.IsEnable == 0) || p.IsDelete == 1))
                {
                    return new ToResultJson(0, "300030",
                       string.Format("优惠活动[{0}]不满足使用条件",
                       acts.Where(p => ((p.ActType == 1 && p.IsEnable == 0) || p.IsDelete == 1)).Select(p => p.ActName).ToList().ListToString("，")));
                }

                if (acts.Any(p => p.LimitShopWay == 2 && p.LimitShop.IndexOf(_WorkContext.ShopID) == -1))
                {
                    return new ToResultJson(0, "300042", string.Format("优惠活动[{0}]指定门店不包含当前门店",
                        acts.Where(p => p.LimitShopWay == 2 && p.LimitShop.IndexOf(_WorkContext.ShopID) == -1).Select(p => p.ActName).ToList().ListToString("，")));
                }

                if (acts.Any(p => p.LimitLevelWay == 2 && p.LimitLevel.IndexOf(_memList.LevelID) == -1))
                {
                    return new ToResultJson(0, "300043", string.Format("优惠活动[{0}]指定等级不包含当前会员等级",
                        acts.Where(p => p.LimitLevelWay == 2 && p.LimitLevel.IndexOf(_memList.LevelID) == -1).Select(p => p.ActName).ToList().ListToString("，")));
                }

                // ValidType 4 activities are refused for CardID "0000", and only one may be used.
                // BirthdayActivityRule 1 and 2 both refuse to combine it with any other type, each
                // with its own code. The order date's month and day must match the card's birthday
                // fields.
                if (acts.Any(p => p.ValidType == 4))//只可指定生日，其他不允许有
                {
                    if (_memList.CardID == "0000")
                    {
                        return new ToResultJson(0, "300040");
                    }

                    if (acts.Where(p => p.ValidType == 4).Count() > 1)
                    {
                        return new ToResultJson(0, "300029");
                    }

                    if (SysArguments.BirthdayActivityRule == 1)
                    {
                        if (acts.Any(p => p.ValidType == 4))
                        {
                            if (acts.Where(p => p.ValidType != 4).Count() > 0)
                            {
                                return new ToResultJson(0, "300026");
                            }
                        }
                    }

                    if (SysArguments.BirthdayActivityRule == 2)
                    {
                        if (acts.Any(p => p.ValidType != 4))
                        {
                            if (acts.Where(p => p.ValidType == 4).Count() > 0)
                            {
                                return new ToResultJson(0, "300027");
                            }
                        }
                    }

                    int day = date.Day;
                    int month = date.Month;
                    if (_memList.BirthdayMonth != month || _memList.BirthdayDay != day)
                    {
                        return new ToResultJson(0, "300025");
                    }
                }

                // Only one activity of another ValidType may be used. It must cover the order date
                // with ActStartDate and ActEndDate, which are inclusive at both ends.
                if (acts.Any(p => p.ValidType != 4))
                {
                    if (acts.Where(p => p.ValidType != 4).Count() > 1)
                    {
                        return new ToResultJson(0, "300028");
                    }

                    if (acts.Any(p => p.ActEndDate < currentDate || p.ActStartDate > currentDate))
                    {
                        return new ToResultJson(0, "300038",
                            string.Format("优惠活动[{0}]不在有效期内", acts.Where(p => p.ActEndDate < currentDate || p.ActStartDate > currentDate)
                            .Select(p => p.ActName).ToList().ListToString("，")));
                    }

                    // For ValidType 2, ValidDays is a comma list of DayOfWeek numbers, where
                    // Sunday is "0". For ValidType 3 it lists days of the month. For example,
                    // ValidDays "1,15" only accepts orders dated the 1st or the 15th.
                    string currentDayOfWeek = ((int)date.DayOfWeek).ToString();
                    if (acts.Any(p => p.ValidType == 2 && !p.ValidDays.Split(',').Contains(currentDayOfWeek)))
                    {
                        return new ToResultJson(0, "300038",
                            string.Format("优惠活动[{0}]不在有效期内", acts.Where(p => p.ValidType == 2 && !p.ValidDays.Split(',').Contains(currentDayOfWeek))
                            .Select(p => p.ActName).ToList().ListToString("，")));
                    }

                    string currentDay = date.Day.ToString();
                    if (acts.Any(p => p.ValidType == 3 && !p.ValidDays.Split(',').Contains(currentDay)))
                    {
                        return new ToResultJson(0, "300038",
                            string.Format("优惠活动[{0}]不在有效期内", acts.Where(p => p.ValidType == 3 && !p.ValidDays.Split(',').Contains(currentDay))
                            .Select(p => p.ActName).ToList().ListToString("，")));
                    }
                }

                // One ActivityLog is written per accepted activity, with ReduceAmount 0. Gifts are
                // only given when CardID is not "0000", but the log is written either way.
                foreach (var act in acts)
                {
                    ActivityLog actLog = new ActivityLog();
                    actLog.Id = IdWorker.Current.nextId();
                    actLog.BillCode = model.BillCode;
                    actLog.OrderID = model.Id;
                    actLog.OrderType = (int)OrderTypeEnum.RechargeCountOrder;
                    actLog.ActId = act.Id;
                    actLog.ActType = act.ActType;
                    actLog.MemID = model.MemID;
                    actLog.ShopID = model.ShopID;
                    actLog.ReduceAmount = 0.00M;
                    if (_memList.CardID != "0000")
                    {
                        if (act.IsGiveMoney == 1)
                        {
                            // With doubling on, the gift scales by how many whole LimitUsedAmount
                            // units fit into DiscountMoney. For example, DiscountMoney 250,
                            // LimitUsedAmount 100 and GiveMoney 10 give Math.Floor(2.5) × 10 = 20.
                            // The doubled value is written back onto the activity object in
                            // memory. Gift points follow the same rule.
                            if (act.ActIsDouble == 1)
                            {
                                act.GiveMoney = Math.Floor(model.DiscountMoney / act.LimitUsedAmount) * act.GiveMoney;
                            }

                            UpdateMemberMoneyByRechargeCount(model, memList, MoneyChangeTypeEnum.ActGift, act.GiveMoney, I18n.T("会员消费有礼赠送余额", "zh_CN"));
                        }

                        if (act.IsGivePoint == 1)
                        {
                            if (act.PointIsDouble == 1)
                            {
                                act.GivePoint = Math.Floor(model.DiscountMoney / act.LimitUsedAmount) * act.GivePoint;
                            }

                            UpdateMemberPointByRechargeCount(model, memList, PointChangeTypeEnum.ActGift, act.GivePoint, I18n.T("会员消费有礼赠送积分", "zh_CN"));
                        }

                        if (act.IsGiveConpon == 1)
                        {
                            GiveConpon(act, _memList, actLog, ref listCounpon, ref listCounponMsg);
                        }
                    }

                    actLog.Create(_WorkContext.User);
                    _ActivityLogRepository.Create(actLog);
                }
            }

            List<LuckCouponsyncResponse> couponsyncResponseList = new List<LuckCouponsyncResponse>();
            if (inputDto.Conpons != null && inputDto.Conpons.Any())
            {
                // If multiple coupons are not allowed, more than one coupon entry is rejected
                // before any coupon lookup.
                if (SysArguments.IsAllowUseManyConpon == 0 && inputDto.Conpons.Count > 1)
                {
                    return new ToResultJson(0, "300139");
                }

                var useConponSendIds = new List<string>();
                // Each coupon must be a send log of this company, not transferred, and either
                // unassigned (MemID "0") or assigned to the order's member. Offline it must also
                // not have State 1. Offline, a Category 1 coupon whose remaining Quota is below
                // the amount this order takes from it is rejected.
                foreach (var item in inputDto.Conpons)
                {
                    if (_ConponSendLogRepository.Contains(p => p.CompID == _WorkContext.CompID
                     && p.Id == item.ConponSendId
                         && (p.MemID == "0"
                         || p.MemID == model.MemID)//这里应该要等于这个单据的会员id，并不是当前扫码人的
                         && (isOnline == true
                         || (isOnline == false && p.State != 1))
                         && p.IsTransferred == 0))//未转赠才使用优惠券
                    {
                        if (!isOnline)//线上单到后要减优惠券
                        {
                            if (_ConponSendLogRepository.Contains(p => p.CompID == _WorkContext.CompID
                                                                     && p.Id == item.ConponSendId
                                                                     && (p.MemID == "0"
                                                                         || p.MemID == model.MemID)//这里应该要等于这个单据的会员id，并不是当前扫码人的
                                                                    && p.Category == 1
                                                                     && p.Quota < item.CouponAmount
                                                                     && p.IsTransferred == 0))// 未转赠才使用优惠券
                            {
                                return new ToResultJson(0, "300147", string.Format("电子优惠券号[{0}]可抵扣额度不足", item.ConponCode));
                            }
                        }

                        useConponSendIds.Add(item.ConponSendId);
                    }
                    else
                    {
                        return new ToResultJson(0, "300140", string.Format("电子优惠券号[{0}]不存在", item.ConponCode));
                    }
                }

                // These checks run on the send logs: at most one Category 2 coupon, Category 2 may
                // not be combined with Category 1, and no coupon may be past its OutDate relative
                // to the order date.
                var limitConpons = _ConponSendLogRepository.Get(p => p.CompID == _WorkContext.CompID
                    && useConponSendIds.Contains(p.Id) && p.IsTransferred == 0);// 未转赠才可使用优惠券
                if (limitConpons.Where(p => p.Category == 2).Count() > 1)
                {
                    return new ToResultJson(0, "300138");
                }

                if (limitConpons.Any(p => p.Category == 2))
                {
                    if (limitConpons.Any(p => p.Category == 1))
                    {
                        return new ToResultJson(0, "300136");//优惠券不能和折扣券共用
                    }
                }

                if (limitConpons.Any(p => p.OutDate < currentDate))
                {
                    return new ToResultJson(0, "300141",
                        string.Format("电子优惠券号[{0}]不在有效期内", limitConpons.Where(p => p.OutDate < currentDate).Select(p => p.ConponCode).ToList().ListToString("，")));
                }

                // These checks then run on the coupon definitions behind the send logs: none may
                // be deleted, only Category 1 and 2 are accepted, and the threshold WithUseAmount
                // is compared with the amount after the other reductions but before any coupon
                // amount.
                var conponIds = limitConpons.Select(p => p.ConponID).ToList();
                var conpons = _ConponInfoRepository.Get(p => p.CompID == _WorkContext.CompID && conponIds.Contains(p.Id));

                if (conpons.Any(p => p.IsDelete == 1))
                {
                    return new ToResultJson(0, "300146",
                        string.Format("电子优惠券[{0}]可用状态异常", conpons.Where(p => p.IsDelete == 1).Select(p => p.Title).ToList().ListToString("，")));
                }

                if (conpons.Any(p => p.Category != 1 && p.Category != 2))
                {
                    return new ToResultJson(0, "300144",
                        string.Format("电子优惠券[{0}]类型不支持消费", conpons.Where(p => p.Category != 1 && p.Category != 2).Select(p => p.Title).ToList().ListToString("，")));
                }

                decimal discountMoney = model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount;
                if (conpons.Any(conpon => discountMoney < conpon.WithUseAmount))
                {
                    return new ToResultJson(0, "300143",
                      string.Format("电子优惠券[{0}]不满足使用门槛", conpons.Where(p => discountMoney < p.WithUseAmount)
                      .Select(p => p.Title).ToList().ListToString("，")));
                }

                // If IsAllowWriteOff is 1, BillType 13 or 14 is accepted. Otherwise only BillType
                // 14 passes, and any other value rejects the order listing the coupon titles.
                if (conpons.Any(p => SysArguments.IsAllowWriteOff == 1 ? p.BillType != 13 && p.BillType != 14 : true && p.BillType != 14))
                {
                    return new ToResultJson(0, "300142",
                     string.Format("电子优惠券[{0}]存在限制条件不能使用", conpons.Where(p => SysArguments.IsAllowWriteOff == 1 ? p.BillType != 13 && p.BillType != 14 : true && p.BillType != 14)
                     .Select(p => p.Title).ToList().ListToString("，")));
                }

                // With IsLimitUse on, and for CardID other than "0000", past uses of this coupon
                // by the member since the window start are counted. The start is today moved back
                // LimitUseDays - 1 days, with the short date value scaled by 1000000 before it is
                // compared with CreateTime. Uses so far may not exceed LimitUseCount minus the
                // uses in this order: with a limit of 3 and 2 in this order, at most 1 earlier use
                // is allowed.
                foreach (var conpon in conpons)
                {
                    if (conpon.IsLimitUse == 1)
                    {
                        if (_memList.CardID != "0000")
                        {
                            long starttime = DateTime.Now.AddDays(1 - conpon.LimitUseDays).ToShortValue() * 1000000;
                            if (_ConponUseLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.CreateTime >= starttime && p.ConponID == conpon.Id
                            && p.MemID == _memList.Id).Count() > conpon.LimitUseCount - limitConpons.Where(p => p.ConponID == conpon.Id).Count())
                            {
                                return new ToResultJson(0, "300145", string.Format("电子优惠券[{0}]超出限用张数", conpon.Title));
                            }
                        }
                    }

                    // Lines are eligible for a coupon when LimitGoodsWay is 1 (all goods), 2
                    // (GoodsID in LimitGoods) or 3 (GoodsID not in LimitGoods). A coupon with no
                    // eligible line is refused. For UseType 2 the threshold applies to the
                    // eligible lines' total less discount, not to the whole order.
                    var conpondetails = new List<OrderDetailConponDataDto>();
                    foreach (var item in details)
                    {
                        if (conpon.LimitGoodsWay == 1 ||
                            (conpon.LimitGoodsWay == 2 && conpon.LimitGoods.Contains(item.GoodsID)) ||
                            (conpon.LimitGoodsWay == 3 && !conpon.LimitGoods.Contains(item.GoodsID)))
                        {
                            conpondetails.Add(new OrderDetailConponDataDto
                            {
                                GoodsID = item.GoodsID,
                                GoodsCode = item.GoodsCode,
                                GoodsName = item.GoodsName,
                                GoodsType = (int)GoodsTypeEnum.Count,
                                CouponAmount = item.CouponAmount,
                                DiscountMoney = item.TotalMoney - item.DiscountAmount
                            });
                        }
                    }

                    if (!conpondetails.Any())
                    {
                        return new ToResultJson(0, "300143",
                            string.Format("电子优惠券[{0}]不满足使用条件", conpon.Title));
                    }

                    if (conpon.UseType == 2)
                    {
                        if (conpondetails.Sum(p => p.DiscountMoney) < conpon.WithUseAmount)
                        {
                            return new ToResultJson(0, "300143",
                                string.Format("电子优惠券[{0}]不满足使用门槛", conpon.Title));
                        }
                    }
                }

                // log maps each send log Id to its coupon definition so that UsedCount changes
                // made while writing are saved once per key after the loop.
                var log = new Dictionary<string, ConponInfo>();
                foreach (var item in inputDto.Conpons)
                {
                    var sendLog = _ConponSendLogRepository.Single(p => p.CompID == _WorkContext.CompID
                     && p.Id == item.ConponSendId
                         && (p.MemID == "0"
                         || p.MemID == model.MemID)
                       && p.IsTransferred == 0);// 未转赠才可使用优惠券

                    ConponInfo conpon;
                    if (log.Keys.Contains(sendLog.Id))
                    {
                        conpon = log[sendLog.Id];
                    }
                    else
                    {
                        conpon = conpons.FirstOrDefault(p => p.Id == sendLog.ConponID);
                    }

                    ConponUseLog conponUseLog = new ConponUseLog();
                    conponUseLog.Id = IdWorker.Current.nextId();
                    conponUseLog.BillCode = model.BillCode;
                    conponUseLog.OrderID = model.Id;
                    conponUseLog.MemID = model.MemID;
                    conponUseLog.ShopID = model.ShopID;
                    conponUseLog.ConponID = sendLog.ConponID;
                    conponUseLog.ConponSendID = sendLog.Id;
                    conponUseLog.Create(_WorkContext.User);
                    // A Category 2 coupon is used up at once: State 1, UsedCount + 1, and the log
                    // records the full Quota.
                    if (conpon.Category == 2)
                    {
                        sendLog.State = 1;
                        sendLog.UseTime = model.CreateTime;
                        conpon.UsedCount++;
                        conponUseLog.ConponQuota = sendLog.Quota;
                    }

                    // A Category 1 coupon records this order's amount. Offline it is taken off
                    // Quota; online the Quota stays unchanged here. Example: Quota 50, amount 20
                    // leaves 30. If the coupon can be used many times the send log becomes State
                    // 2; otherwise, or when Quota reaches 0 or below, it becomes State 1 and
                    // UsedCount + 1.
                    if (conpon.Category == 1)
                    {
                        sendLog.UseTime = model.CreateTime;
                        conponUseLog.ConponQuota = item.CouponAmount;
                        if (!isOnline)
                        {
                            sendLog.Quota -= item.CouponAmount;
                        }

                        if (sendLog.Quota > decimal.Zero)
                        {
                            if (conpon.IsAllowManyTimesUse == 0)
                            {
                                sendLog.State = 1;
                                conpon.UsedCount++;
                            }
                            else
                            {
                                sendLog.State = 2;
                            }
                        }
                        else
                        {
                            sendLog.State = 1;
                            conpon.UsedCount++;
                        }
                    }

                    // An unassigned coupon becomes bound to this card once used, except for CardID
                    // "0000".
                    if (sendLog.MemID == "0")
                    {
                        if (_memList.CardID != "0000")
                        {
                            sendLog.MemID = _memList.Id;
                        }
                    }

                    _ConponUseLogRepository.Create(conponUseLog);
                    _ConponSendLogRepository.Update(sendLog);

                    // Coupons whose code is longer than 8 characters are queued for the external
                    // sync. Amounts go out in cents through Convert.ToInt32, so 12.34 becomes
                    // 1234. The sync itself is only sent after a successful commit.
                    if (sendLog.ConponCode.Length > 8)//ConponCode长度大于8，要通知第三方
                    {
                        LuckCouponsyncResponse item1 = new LuckCouponsyncResponse();
                        item1.compid = _WorkContext.CompID;
                        item1.couponlog_id = sendLog.Id;
                        item1.coupon_no = sendLog.ConponCode;
                        item1.verify_datetime = updateTime.ToString();
                        item1.order_no = model.BillCode;
                        item1.total_money = Convert.ToInt32(model.TotalMoney * 100);
                        item1.discount_money = Convert.ToInt32(model.DiscountMoney * 100);
                        item1.coupon_amount = Convert.ToInt32(item.CouponAmount * 100);
                        couponsyncResponseList.Add(item1);
                    }

                    if (!log.Keys.Contains(sendLog.Id))
                    {
                        log.Add(sendLog.Id, conpon);
                    }
                    else
                    {
                        log[sendLog.Id] = conpon;
                    }
                }

                foreach (var key in log.Keys)
                {
                    _ConponInfoRepository.Update(log[key]);
                }
            }

            // Upgrade and card-ticket write-off run after all balance and point changes, so
            // CurrentMoney and CurrentPoint on the order capture the final account state. The
            // card, the account and the order are then written together.
            MemberUpgrade(_memList, memList);

            CardTicketWriteOff(model);

            model.CurrentMoney = memList.Money;
            model.CurrentPoint = memList.Point;
            _MemCardRepository.Update(_memList);
            _MemberAccountRepository.Update(memList);
            _RechargeCountOrderRepository.Create(model);

            // An OrderTaskAsync of "1" stores a queue row with JSON snapshots of the order, lines,
            // staff, payments, card and account, plus the level Id, for later processing. Any
            // other value runs the same processing inline, passing the card and account.
            string orderTaskAsync = Configs.AppSettingsValue("OrderTaskAsync", "");
            var listCardLog = new List<MemCard>();
            var listAccLog = new List<MemberAccount>();
            if (orderTaskAsync == "1")
            {
                MemCard memCardData = new MemCard();
                memCardData.InjectFrom(_memList);
                memCardData.Remark = string.Empty;
                var item = new OrderTaskQueue()
                {
                    Id = IdWorker.Current.nextId(),
                    OrderType = (int)OrderTypeEnum.RechargeCountOrder,
                    OrderInfo = JsonConvert.SerializeObject(model),
                    OrderDetailInfo = JsonConvert.SerializeObject(inputDto.Details),
                    StaffData = JsonConvert.SerializeObject(inputDto.Staffs),
                    CompID = model.CompID,
                    CompCode = _WorkContext.CompCode,
                    CreateTime = model.CreateTime,
                    State = (int)OrderTaskQueueStateEnum.Wait,
                    PayMentInfo = JsonConvert.SerializeObject(inputDto.Payments),//账单的支付方式修改的时候会用到
                    MemberInfo = JsonConvert.SerializeObject(_memList),
                    MemberAccountInfo = JsonConvert.SerializeObject(memList),
                    MasterID = model.CreateUid,
                    ShopID = model.ShopID,
                    MemLevelInfo = memlevel.Id,  //积分会用到会员等级
                };
                _IOrderTaskQueueRepository.Create(item);
            }
            else
            {
                new OrderTaskQueueService(_WorkContext).OrderLogicDealwithAsync(
                    (int)OrderTypeEnum.RechargeCountOrder,
                    null, null, model, null, null, null,
                    inputDto.Staffs, inputDto.Details, inputDto.Payments,
                    _memList, memList,
                    ref listCardLog, ref listAccLog);
            }

            //提成计算
            new OrderTaskQueueService(_WorkContext).ConsumeCalculateStaffCommissionSynchro(
              (int)OrderTypeEnum.RechargeCountOrder,
              null, null, model, null, null, null,
              inputDto.Staffs, inputDto.Details, inputDto.Payments,
              _memList);

            // Commit decides the final status. Everything above only stages the order's work, and
            // a failed commit replaces the result with 009902.
            ToResultJson result = new ToResultJson(1, "000000");
            result.status = _UnitOfWork.Commit() ? (int)OptResultType.Success : (int)OptResultType.Error;
            if (result.status == (int)OptResultType.Success)
            {
                result.extend = model.BillCode;
                RemoveCacheList();

                new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(model.Id, model.BillCode, (int)OrderTypeEnum.RechargeCountOrder, model.Source);

                // The coupon sync only runs when the agent account matches the given name and
                // coupons were queued. A sync that fails is logged to Redis, and an exception is
                // logged as an error, so a failed sync never changes the committed result.
                if (couponsyncResponseList != null && couponsyncResponseList.Any() && !string.IsNullOrWhiteSpace(_WorkContext.AgentAccount) && _WorkContext.AgentAccount == "fengfu")
                {
                    try
                    {
                        foreach (var item in couponsyncResponseList)
                        {
                            LuckCouponsyncResult result1 = LuckCouponsync.LuckCounponSync(item);
                            if (result1.status != 1)
                            {
                                LoggerHelper.Redis("优惠券核销通知第三方--接口失败：" + result1.msg + ",参数:" + JsonConvert.SerializeObject(item));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("优惠券核销通知第三方--接口失败：" + ex.Message + ",参数:" + JsonConvert.SerializeObject(couponsyncResponseList), null);
                    }
                }

                // SMS needs a valid mobile and system SMS on. The second SMS is sent when the
                // card's LevelID now differs from the level loaded at the start, which happens
                // after an upgrade changed it during this call.
                if (!string.IsNullOrEmpty(_memList.Mobile) && _memList.Mobile.IsMobile())
                {
                    //发送短信
                    if (SysArguments.IsSystemSMS == 1)
                    {
                        SMSSend(model, _memList, memList, "HYXCTZ");

                        if (_memList.LevelID != memlevel.Id)
                        {
                            SMSSend(model, _memList, memlevel, "HYSJJTZ");
                        }
                    }
                }


                // Card package points are only updated when OrderTaskAsync is exactly "0". An
                // empty or missing setting runs the inline processing above but skips this step.
                if (orderTaskAsync == "0")
                {
                    //小票后面送的积分
                    UpdateCardPackagePoint(model, _memList, memList);
                }

                //微信模板消息
                if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                {
                    // WeChat messages need both app Ids configured and an openid for the member.
                    // For the agent auth type, the company template found first must be found
                    // again through the agent service, and is only used if that second lookup also
                    // returns an enabled template.
                    string openid = new WxMemberService(_WorkContext).GetOpenID(_memList.Id, _WorkContext.AuthorizerAppID);
                    if (!string.IsNullOrWhiteSpace(openid))
                    {
                        var wxService = new WxPushMsgTemplateService(_WorkContext);
                        var memTempData = wxService.GetTemplateMsg(_WorkContext.CompID, "HYXCTZ");
                        var isFindByCompID = false;
                        if (!string.IsNullOrWhiteSpace(memTempData.Id) && memTempData.State == 1)
                        {
                            //模板消息判断逻辑
                            isFindByCompID = true;
                            if (_WorkContext.AuthType == (int)WxAgentOrCustomEnum.Agent)
                            {
                                memTempData = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYXCTZ", _WorkContext.CompID);
                                if (!string.IsNullOrWhiteSpace(memTempData.Id) && memTempData.State == 1)
                                {
                                    isFindByCompID = true;
                                }
                                else
                                {
                                    isFindByCompID = false;
                                }
                            }
                        }

                        if (isFindByCompID)
                        {
                            // One template message is sent per entry built from the detail lines.
                            // A failure is logged and the loop continues.
                            var dataList = GetRechargeCountListInfo(details, _memList);
                            foreach (var dataModel in dataList)
                            {
                                ErrorMessage r = wxService.GetWaChartNew(model, "HYXCTZ", _memList, openid, memTempData.Token, memTempData.TempCode, dataModel);
                                if (!r.IsSuccess)
                                {
                                    LoggerHelper.Redis("模板消息HYMMXGTZ发送失败token:" + memTempData.Token + ",code:" + r.errcode + ",msg:" + r.ChineseMessage);
                                }
                            }
                        }

                        // The category template follows the same two-step lookup. When the company
                        // lookup returns null, the agent lookup alone can enable it.
                        try
                        {
                            var memcatordeTempData = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("JCCZTZ");
                            var isCatordefindByCompID = false;
                            if (memcatordeTempData != null)
                            {
                                if (!string.IsNullOrWhiteSpace(memcatordeTempData.id) && memcatordeTempData.state == 1)
                                {
                                    isCatordefindByCompID = true;
                                    if (_WorkContext.AuthType == (int)WxAgentOrCustomEnum.Agent)
                                    {
                                        var temp = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("JCCZTZ", _WorkContext.CompID);
                                        if (temp != null && !string.IsNullOrWhiteSpace(temp.id) && temp.state == 1)
                                        {
                                            isCatordefindByCompID = true;
                                        }
                                        else
                                        {
                                            isCatordefindByCompID = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (_WorkContext.AuthType == (int)WxAgentOrCustomEnum.Agent)
                                {
                                    memcatordeTempData = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("JCCZTZ", _WorkContext.CompID);
                                    if (memcatordeTempData != null && !string.IsNullOrWhiteSpace(memcatordeTempData.id) && memcatordeTempData.state == 1)
                                    {
                                        isCatordefindByCompID = true;
                                    }
                                    else
                                    {
                                        isCatordefindByCompID = false;
                                    }
                                }
                            }

                            if (isCatordefindByCompID)
                            {
                                var memberlevvelModel = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == _memList.LevelID && p.IsDelete == 0, true);
                                var payInfoList = new List<string>();
                                var paymentTypes = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
                                // Payment text lists only positive payments whose code is found
                                // among the custom payment types, with the amount formatted to two
                                // places.
                                foreach (var pay in inputDto.Payments)
                                {
                                    if (pay.PayAmount <= 0.00M)
                                    {
                                        continue;
                                    }

                                    var paymentType = paymentTypes.Where(x => x.PaymentCode == pay.PaymentCode).FirstOrDefault();
                                    if (paymentType != null && !string.IsNullOrEmpty(paymentType.PaymentCode))
                                    {
                                        payInfoList.Add(I18n.T(paymentType.PaymentName + "支付" + pay.PayAmount.ToString("#0.00") + "元", "zh_CN"));
                                    }
                                }

                                var cardModel = new SendCategoryTemplateDto
                                {
                                    CardName = _memList.CardName,
                                    Sex = _memList.Sex == 0 ? "女" : _memList.Sex == 1 ? "男" : "保密",
                                    CardID = _memList.CardID,
                                    EndCardID = _memList.CardID.Length > 3 ? _memList.CardID.Substring(_memList.CardID.Length - 3) : _memList.CardID,
                                    PlateNumber = _memList.PlateNumber,
                                    LevelName = memberlevvelModel == null ? "" : memberlevvelModel.LevelName,
                                    Money = model.CurrentMoney,
                                    Point = model.CurrentPoint,
                                    CreateTime = model.CreateTime,
                                    ShopName = _WorkContext.ShopName,
                                    ConsumptionTotalMoney = model.TotalMoney,//消费总额
                                    ConsumptionRealMoney = model.DiscountMoney - (model.CouponAmount + model.SingleAmount + model.ZeroAmount + model.ActivityAmount),
                                    PreferentialMoney = model.TotalMoney - (model.DiscountMoney - (model.CouponAmount + model.SingleAmount + model.ZeroAmount + model.ActivityAmount)),
                                    GetPoint = model.TotalPoint,
                                    PayInfo = payInfoList.Join("；"),
                                    TopProject = GetWxTemplateRechangeCountDetail(model, false),
                                    TopProjectAndCount = GetWxTemplateRechangeCountDetail(model, true),
                                    TopCount = GetTopUpRechangeCount(model, true),
                                    ProjectLifespan = GetTopUpRechangeCount(model, false),
                                    OrderCode = model.BillCode,//订单号
                                    Id = model.Id
                                };
                                var r = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(cardModel, openid, _WorkContext.OriginalAppID, "JCCZTZ", memcatordeTempData.temp_code);
                                if (!r.IsSuccess)
                                {
                                    LoggerHelper.Redis("模板消息JCCZTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + r.errcode + ",msg:" + r.ChineseMessage + ",订单号：" + model.BillCode + "企业ID：" + _WorkContext.CompID);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Error(string.Format("类目消息模板发送失败：{0}", ex.Message), ex);
                        }
                    }
                }

                // The coupon notice for coupons given by activities is sent whether or not a
                // WeChat openid was found.
                new BusinessService(_WorkContext).SendWxCategoryTemplateForConpon(listCounponMsg, _memList);

                // Clients sending a positive APIVersionNumber get the structured order summary
                // with its payment list; older clients get the ticket message.
                if (inputDto.APIVersionNumber > 0)
                {
                    result.data = new ConsumeResultDto()
                    {
                        OrderID = model.Id,
                        BillCode = model.BillCode,
                        OrderType = (int)OrderTypeEnum.RechargeCountOrder,
                        CreateTime = model.CreateTime,
                        TotalMoney = model.TotalMoney,
                        Payments = GetCustomOrderPaymentList(model.Id)
                    };
                }
                else
                {
                    result.data = CreateRechargeCountTicketMsg(model);
                }

                // Voice announcement errors are logged and do not change the result.
                try
                {
                    ConsumeVoiceAnnouncements(model.Id, model.ShopID);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error(string.Format("会员充次播报异常：OrderID-{0}", model.Id), ex);
                }
            }
            else
            {
                result = new ToResultJson(0, "009902");//提交失败
                try
                {
                    // On a failed commit, each coupon given by activities returns its Qty to the
                    // cached counter for that coupon. The counter is popped, waiting one second at
                    // a time until a value appears, parsed, increased by Qty and pushed back.
                    // Parse failures count as 0.
                    if (listCounpon != null && listCounpon.Any())
                    {
                        foreach (dynamic item in listCounpon)
                        {
                            var resultMsg = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                            while (string.IsNullOrWhiteSpace(resultMsg))
                            {
                                Thread.Sleep(1000);
                                resultMsg = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                            }

                            int num1 = 0;
                            int.TryParse(resultMsg, out num1);

                            int num2 = 0;
                            int.TryParse(item.Qty.ToString(), out num2);
                            var resultNum = num1 + num2;
                            LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID), resultNum);
                        }
                    }
                }
                catch (Exception e)
                {
                    LoggerHelper.Error("会员充次--提交失败 加回优惠券组:" + e.Message, e);
                }
            }

            // The upload runs after both the success and the failure branch and uses only the
            // first payment's code. Any exception is logged without changing the result.
            try
            {
                //订单上报
                if (inputDto.IotReceiptSend == "1")
                {
                    var aliresult = AlipayOrderUpload.OrderUploadToAlipay(model.Id, _WorkContext.ShopName, inputDto.Order.TotalMoney, inputDto.Order.DiscountMoney, inputDto.Order.TotalMoney - inputDto.Order.DiscountMoney,
                       model.CreateTime, inputDto.Payments[0].PaymentCode,
                       inputDto.IotAlipayUID, inputDto.IotDeviceID, inputDto.IotFtoken);
                    if (aliresult.Code == "10000")
                    {
                        LoggerHelper.Info("会员充次--订单上报成功，订单号:" + model.Id + "。");
                    }
                    else
                    {
                        LoggerHelper.Info("会员充次--订单上报失败，订单号:" + model.Id + "，错误原因：" + aliresult.SubMsg + "，错误码：" + aliresult.SubCode + "。");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info("会员充次--订单上报代码报错，订单号:" + model.Id + "，报错原因：" + ex.ToString() + "。");
            }

            return result;
        }

    }
}
