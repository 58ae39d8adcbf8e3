/*
 * Follows up a finished order by dispatching on its integer order type. One entry point builds
 * staff commission records for the matching order kind. The other entry point runs only for cards
 * whose CardID is not "0000", and it adds automatic member tags, luck-draw activities and referer
 * handling. It then evaluates marketing remind rules for the member and for each referer. Both
 * entry points call the type-specific helpers first and end with a single _UnitOfWork.Commit().
 * The quick-consume helper collects one StaffCommissionLog per staff member, and it can make the
 * amounts equal across staff before creating them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OrderTaskQueueService : BusinessService
    {
        /// <summary>
        /// Forwards the work context to the base service; _WorkContext is later handed to every
        /// helper service created in these methods.
        /// </summary>
        public OrderTaskQueueService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
        }

        /// <summary>
        /// 计算员工提成
        /// </summary>
        public void ConsumeCalculateStaffCommissionSynchro(int orderType, OrderLog orderInfo, TopUpOrder topUpOrder, RechargeCountOrder rechargeCountOrder, List<ConsumeOrderDetailInputDto> inputDetails,
            List<VenueOrderDetailInputDto> inputVenueDetails, List<OilsOrderDetailInputDto> inputOilsDetails, List<OrderStaffCommissionDto> staffs, List<MemRechargeCountDetailDto> inputCountDetails, List<OrderPaymentDto> Payments,
            MemCard member)
        {
            // Order types not listed here produce no commission records, but the commit at the end
            // still runs.
            switch (orderType)
            {
                case (int)OrderTypeEnum.Quick:
                case (int)OrderTypeEnum.OnlineQuick:
                case (int)OrderTypeEnum.LightningQuick:
                    {
                        // Quick, Oil and Topup orders skip their helper when staffs is null or
                        // empty. Consume, Venue and RechargeCount pass staffs to their helper
                        // unchecked.
                        if (staffs != null && staffs.Any())
                            QuickConsumeCalculateStaffCommission(orderInfo, staffs, Payments, member);
                        break;
                    }
                case (int)OrderTypeEnum.Consume:
                case (int)OrderTypeEnum.OnlineConsume:
                case (int)OrderTypeEnum.LightningConsume:
                    {
                        GoodsConsumeCalculateStaffCommission(orderInfo, staffs, inputDetails, Payments, member);
                        break;
                    }
                case (int)OrderTypeEnum.Venue:
                    {
                        VenueConsumeCalculateStaffCommission(orderInfo, staffs, inputVenueDetails, Payments, member);
                        break;
                    }
                case (int)OrderTypeEnum.Oil:
                    {
                        if (staffs != null && staffs.Any())
                            OilConsumeCalculateStaffCommission(orderInfo, staffs, inputOilsDetails, Payments, member);
                        break;
                    }
                case (int)OrderTypeEnum.Topup:
                    {
                        if (staffs != null && staffs.Any())
                            TopupCalculateStaffCommission(topUpOrder, staffs, member);
                    }
                    break;
                case (int)OrderTypeEnum.RechargeCount:
                    {
                        // Recharge-count commissions use rechargeCountOrder and the count details
                        // instead of the order log.
                        RechargeCountCalculateStaffCommission(rechargeCountOrder, staffs, inputCountDetails, Payments, member);
                        break;
                    }
            }
            // Runs whatever the order type, so it also commits when no case matched.
            _UnitOfWork.Commit();
        }

        /// <summary>
        /// 订单逻辑处理
        /// </summary>
        public void OrderLogicDealwithAsync(int orderType, OrderLog orderInfo, TopUpOrder topUpOrder, RechargeCountOrder rechargeCountOrder, List<ConsumeOrderDetailInputDto> inputDetails,
            List<VenueOrderDetailInputDto> inputVenueDetails, List<OilsOrderDetailInputDto> inputOilsDetails, List<OrderStaffCommissionDto> staffs, List<MemRechargeCountDetailDto> inputCountDetails, List<OrderPaymentDto> Payments,
            MemCard member, MemberAccount memberAccount,ref List<MemCard> RefererList,ref List<MemberAccount> RefererAccountList)
        {
            if (member.CardID != "0000")
            {
                List<MemberTag> tags = new List<MemberTag>();

                switch (orderType)
                {
                    case (int)OrderTypeEnum.Quick://快速消费
                    case (int)OrderTypeEnum.OnlineQuick:
                    case (int)OrderTypeEnum.LightningQuick:
                        {
                            // For consumption-style orders a tag is set only when IsResting equals
                            // StaffRestingStatusEnum.Yes, and the call passes true with the
                            // order's DiscountMoney.
                            if (orderInfo.IsResting == (int)StaffRestingStatusEnum.Yes)
                                AutoSetMemberTag(member, memberAccount, true, orderInfo.DiscountMoney, ref tags);
                            break;
                        }
                    case (int)OrderTypeEnum.Consume:
                    case (int)OrderTypeEnum.LightningConsume://闪电消费
                    // Order types absent from this switch, such as OnlineConsume, add no tags.
                    case (int)OrderTypeEnum.Coupon: //卡券商品
                    case (int)OrderTypeEnum.Package:
                    case (int)OrderTypeEnum.Mall:
                    case (int)OrderTypeEnum.GroupBuy:
                    case (int)OrderTypeEnum.TopupConsume:
                        {
                            if (orderInfo.IsResting == (int)StaffRestingStatusEnum.Yes)
                                AutoSetMemberTag(member, memberAccount, true, orderInfo.DiscountMoney, ref tags);
                                break;
                            }
                    case (int)OrderTypeEnum.Topup://充钱
                        {
                            // Top-ups always call AutoSetMemberTag, with false and an amount of 0,
                            // whatever IsResting holds.
                            AutoSetMemberTag(member, memberAccount, false, 0, ref tags);
                            break;
                        }
                    case (int)OrderTypeEnum.Venue://场地
                        {
                            if (orderInfo.IsResting == (int)StaffRestingStatusEnum.Yes)
                                AutoSetMemberTag(member, memberAccount, true, orderInfo.DiscountMoney, ref tags);
                            break;
                        }
                    case (int)OrderTypeEnum.Oil://油品
                        {
                            if (orderInfo.IsResting == (int)StaffRestingStatusEnum.Yes)
                                AutoSetMemberTag(member, memberAccount, true, orderInfo.DiscountMoney, ref tags);
                            break;
                        }
                }
                // Each tag gathered by the switch above is created through the repository.
                foreach (MemberTag tag in tags)
                {
                    _MemberTagRepository.Create(tag);
                }
            }
            if (member.CardID != "0000")
            {
                switch (orderType)
                {
                    case (int)OrderTypeEnum.Quick:           //快速消费
                    case (int)OrderTypeEnum.Consume:
                    case (int)OrderTypeEnum.OnlineQuick:
                    case (int)OrderTypeEnum.Venue:           //场地预约
                    case (int)OrderTypeEnum.Coupon:        //卡券商品
                    case (int)OrderTypeEnum.Package:
                    case (int)OrderTypeEnum.Mall:
                    case (int)OrderTypeEnum.GroupBuy:
                    case (int)OrderTypeEnum.LightningConsume://闪电消费
                        {
                            // These order types trigger only a consume-type luck draw, sized by
                            // the order's DiscountMoney.
                            AutoSetActivitysLuckDraws(member, (int)LuckDrawTypeEnum.Consume, orderInfo.DiscountMoney);
                            break;
                        }
                    case (int)OrderTypeEnum.Oil:  //油品
                    case (int)OrderTypeEnum.TopupConsume:
                    case (int)OrderTypeEnum.LightningQuick:
                        {
                            // A top-up draw is added first only when a topUpOrder exists with a
                            // positive TotalMoney, and the consume draw follows every time.
                            // Example: TotalMoney 100 and DiscountMoney 30 give two calls, Topup
                            // 100 then Consume 30; a null topUpOrder gives only the Consume 30
                            // call.
                            if (topUpOrder != null && topUpOrder.TotalMoney > 0)
                                AutoSetActivitysLuckDraws(member, (int)LuckDrawTypeEnum.Topup, topUpOrder.TotalMoney);
                            AutoSetActivitysLuckDraws(member, (int)LuckDrawTypeEnum.Consume, orderInfo.DiscountMoney);
                            break;
                        }
                    case (int)OrderTypeEnum.Topup:           //充钱
                        {
                            // Here topUpOrder must be non-null, because its TotalMoney is read
                            // without a check.
                            AutoSetActivitysLuckDraws(member, (int)LuckDrawTypeEnum.Topup, topUpOrder.TotalMoney);
                            break;
                        }
                }
            }
            if (member.CardID != "0000")
            {
                switch (orderType)
                {
                    case (int)OrderTypeEnum.Quick:         //快速消费
                    case (int)OrderTypeEnum.Consume:
                    case (int)OrderTypeEnum.OnlineQuick:
                    case (int)OrderTypeEnum.Venue:           //场地预约
                    case (int)OrderTypeEnum.Coupon:        //卡券商品
                    case (int)OrderTypeEnum.LightningConsume://闪电消费
                    case (int)OrderTypeEnum.Oil:  //油品
                    case (int)OrderTypeEnum.Package:
                    case (int)OrderTypeEnum.Mall:
                    case (int)OrderTypeEnum.GroupBuy:
                    case (int)OrderTypeEnum.TopupConsume:
                    case (int)OrderTypeEnum.LightningQuick:
                        {
                            DealWithRefererSetup(orderInfo, member, Payments.Where(p => p.PaymentCode != "003").Sum(p => p.PayAmount), ref RefererList, ref RefererAccountList);
                            break;
                        }
                }
            }
            MarketingRemindService _remindService = new MarketingRemindService(this._WorkContext);
            // Thresholds are taken from the member's current account totals, together with the
            // amounts of this order.
            RuleRemindThresholdDto valueList = new RuleRemindThresholdDto();
            valueList.Point = memberAccount.Point;

            valueList.Money = memberAccount.Money;
            valueList.TotalBuy = memberAccount.TotalBuy;
            valueList.TotalPay = memberAccount.TotalPay;
            valueList.TotalPoint = memberAccount.TotalPoint;
            // ConsumeMoney and RechargeMoney fall back to 0 when their order object is null.
            valueList.ConsumeMoney = orderInfo != null ? orderInfo.DiscountMoney : 0;
            valueList.RechargeMoney = topUpOrder != null ? topUpOrder.TotalMoney : 0;
            // Goods IDs come from the consume details if there are any, otherwise from the venue
            // details, otherwise the value is empty. Oil details are never used here. Example:
            // GoodsIDs A and B give "A,B".
            if (inputDetails != null && inputDetails.Any())
            {
                valueList.ConsumeGoodsID = inputDetails.Select(p =>p.GoodsID).Join(",");
            }
            else if (inputVenueDetails != null && inputVenueDetails.Any())
            {
                valueList.ConsumeGoodsID = inputVenueDetails.Select(p => p.GoodsID).Join(",");
            }
            else
            {
                valueList.ConsumeGoodsID = "";
            }
            _remindService.HandleRuleRemindRewardLog(member, valueList);
            if (RefererList!=null&& RefererList.Any())
            {
                foreach (var item in RefererList)
                {
                    // Each referer's account is matched on MemID equal to the referer's Id, and
                    // only its Point is passed on as a threshold value.
                    var acc = RefererAccountList
                        .Where(p=>p.MemID==item.Id)
                        .FirstOrDefault();
                    var refererValueList = new RuleRemindThresholdDto()
                    {
                        Point=acc.Point
                    };
                    _remindService.HandleRuleRemindRewardLog(item, refererValueList);
                }
            }
            // Commits the tags, draws and remind results produced above.
            _UnitOfWork.Commit();
        }
        /// <summary>
        /// 快速消费 提成处理
        /// </summary>
        public void QuickConsumeCalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<OrderPaymentDto> payments, MemCard member)
        {
            // A null or empty staff list creates nothing.
            if (inputStaffs != null && inputStaffs.Any())
            {
                // The logs are collected first and created only after the loop, because the
                // averaging mode needs every log before it can set amounts.
                var staffCommissionLog = new List<StaffCommissionLog>();

                var planService = new StaffCommissionPlanService(_WorkContext);
                foreach (var staff in inputStaffs)
                {
                    var staffInfo = new StaffInfoService(_WorkContext).GetByID(staff.StaffId);

                    // The plan list is looked up by the integer value of
                    // ComissionModel.QuickConsume. It is then matched on shop, member level and
                    // staff class, with empty strings for the last two criteria.
                    var planList = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID((int)ComissionModel.QuickConsume);
                    var planInfo = new StaffCommissionPlanService(_WorkContext).GetPlanByCondition(planList,
                         ComissionModel.QuickConsume, model.ShopID, member.LevelID, staffInfo.ClassId, "", "");
                    var log = new StaffCommissionLog
                    {
                        Id = IdWorker.Current.nextId(),
                        GoodsID = "",
                        ClassID = staffInfo.ClassId,
                        LevelID = member.LevelID,
                        OrderCode = model.BillCode,
                        StaffID = staffInfo.Id,
                        ShopID = model.ShopID,
                        StaffType = (int)ComissionStaffType.QuickConsume,
                    };
                    decimal money = 0;
                    decimal point = 0;
                    decimal other = 0;
                    decimal project = 0;
                    // A manual CommissionMoney above zero takes priority and goes into Project,
                    // and the plan is ignored. Without a manual amount and without a matching
                    // plan, all four amounts stay 0.
                    if (staff.CommissionMoney > 0)
                    {
                        project = staff.CommissionMoney;
                    }
                    else if (planInfo != null)
                    {
                        // Payments with codes "002" and "011" are summed into the base for the
                        // plan's Money rate and unit.
                        if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                        {
                            money = planService.CaculateCommission(payments.Where(p => p.PaymentCode == "002" || p.PaymentCode == "011").Sum(p => p.PayAmount), 1, planInfo.Money, planInfo.MoneyUnit);
                        }
                        if (payments.Any(p => p.PaymentCode == "003"))
                        {
                            // Only the first "003" payment is used as the base for the Point rate.
                            point = planService.CaculateCommission(payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount, 1, planInfo.Point, planInfo.PointUnit);
                        }
                        // All other payment codes, plus model.CouponAmount, form the base for the
                        // Other rate. Example: "002"=60, "011"=40, "003"=10, "004"=20 and a coupon
                        // of 5 give bases of 100, 10 and 25.
                        if (payments.Any(p => p.PaymentCode != "002"
                        && p.PaymentCode != "011"
                        && p.PaymentCode != "003") || model.CouponAmount > 0)
                        {
                            decimal sumMoney = payments.Where(p => p.PaymentCode != "002"
                            && p.PaymentCode != "011"
                            && p.PaymentCode != "003").Sum(p => p.PayAmount);
                            other = planService.CaculateCommission(sumMoney + model.CouponAmount, 1, planInfo.Other, planInfo.OtherUnit);
                        }
                    }

                    log.Money = money;
                    log.Point = point;
                    log.Other = other;
                    log.Project = project;
                    log.Create(this._WorkContext.User);

                    // Assigned after log.Create(...), so the order's CreateTime replaces any time
                    // set by that call.
                    log.CreateTime = model.CreateTime;
                    if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs.Count > 1)
                    {
                        log.Remark = string.Format("{0}{1}，备注：{2}", "快速消费", "平均计算", staff.Remark);
                    }
                    else
                    {
                        // The remark notes a missing plan only when no manual amount was given and
                        // no plan matched.
                        log.Remark = string.Format("{0}{1}，备注：{2}", "快速消费", staff.CommissionMoney > 0 ? string.Empty : (planInfo != null ? "" : "：未找到匹配模版"), staff.Remark);
                    }
                    staffCommissionLog.Add(log);
                }
                if (SysArguments.ManyStaffCommissionWay == 1 && staffCommissionLog.Count > 0)
                {
                    // In averaging mode the log with the largest total of its four amounts is
                    // chosen. Each positive part of that log is divided by the log count, and the
                    // result is given to every staff member, so the amounts computed for the other
                    // logs are replaced. Example: three staff with a highest Money of 30 give each
                    // staff member Money 30/3 = 10 before Precision(5).
                    var scl = staffCommissionLog.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                    decimal money = 0;
                    decimal point = 0;
                    decimal other = 0;
                    decimal project = 0;
                    money = scl.Money > 0 ? (scl.Money / staffCommissionLog.Count).Precision(5) : 0;
                    point = scl.Point > 0 ? (scl.Point / staffCommissionLog.Count).Precision(5) : 0;
                    other = scl.Other > 0 ? (scl.Other / staffCommissionLog.Count).Precision(5) : 0;
                    project = scl.Project > 0 ? (scl.Project / staffCommissionLog.Count).Precision(5) : 0;
                    staffCommissionLog.ForEach(p =>
                    {
                        p.Money = money;
                        p.Point = point;
                        p.Other = other;
                        p.Project = project;
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
                else
                {
                    // Outside averaging mode, each log is created with its own computed amounts.
                    staffCommissionLog.ForEach(p =>
                    {
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
            }
        }
    }
}
