#region << 文 件 说 明 >>

/*----------------------------------------------------------------
 * 创建时间：2023-01-10
 * 文件说明：油品订单表服务类
*/

#endregion

using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>油品订单表服务类</summary>
    public partial class OilsOrderService : BusinessService
    {
        /// <summary>
        /// Computes and stores per-staff commission records for each detail line of a fuel order.
        /// The payment list is turned into three shares of the order's payable amount: code 002,
        /// code 003, and everything else. For each line and each entered staff member, a commission
        /// plan is matched and turned into Money, Point, Other or Project amounts, unless a manual
        /// amount was entered. In averaging mode, each line's records are then made equal before
        /// being written to _StaffCommissionLogRepository.
        /// </summary>
        public void CalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<OilsOrderDetailInputDto> inputDetails, List<OrderPaymentDto> payments, MemCard member)
        {
            //门店消费销售员提成=（现金支付+ 会员卡支付）*销售提点+会员卡积分抵扣 * 积分抵扣比例 * 销售提点）+ 其他支付 * 销售员提成比例
            //非门店销售员提成=（现金支付+ 会员卡支付）*销售提点+会员卡积分抵扣 * 积分抵扣比例 * 销售提点）+ 其他支付 * 销售员提成比例 * 销售员-业绩共享比例

            var planList = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID((int)ComissionModel.油品);
            // The services and the plan list are built once here and reused for every detail line
            // and staff member.
            StaffInfoService _StaffInfoService = new StaffInfoService(_WorkContext);
            StaffCommissionPlanService _CommissionPlanService = new StaffCommissionPlanService(_WorkContext);

            //主卡余额比例
            decimal moneyPrencent = default;
            //积分抵扣比例
            decimal pointPrencent = default;
            //其他支付比例
            decimal otherPrencent = default;

            // The payable base is DiscountMoney less activity, zero, single and coupon amounts. If
            // it is zero or negative, all three shares stay 0, so plan-based payment commissions
            // work out from a zero amount.
            if (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount > 0)
            {
                if (payments.Any(p => p.PaymentCode == "002"))
                {
                    // Example: base 200 and a 002 payment of 120 gives 0.6, rounded to 5 decimals.
                    // Only the first 002 payment is used.
                    moneyPrencent = CommonUtil.Precision((payments.FirstOrDefault(p => p.PaymentCode == "002").PayAmount) / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 5);
                }
                if (payments.Any(p => p.PaymentCode == "003"))
                {
                    pointPrencent = CommonUtil.Precision((payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount) / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 5);
                }
                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "003"))
                {
                    // Other takes the remainder, for example 1 - 0.6 - 0.25 = 0.15. It stays 0
                    // when every payment is 002 or 003.
                    otherPrencent = 1 - moneyPrencent - pointPrencent;
                }
            }

            // The log list is created fresh for each detail line and written within the same
            // iteration. If inputStaffs is null, nothing is stored for that line.
            inputDetails.ForEach(o =>
            {
                var logs = new List<StaffCommissionLog>();
                if (inputStaffs != null)
                {
                    foreach (var inputStaff in inputStaffs)
                    {
                        var staffInfo = _StaffInfoService.GetByID(inputStaff.StaffId);
                        var commissionLog = new StaffCommissionLog()
                        {
                            Id = IdWorker.Current.nextId(),
                            GoodsID = o.GoodsID,
                            ClassID = staffInfo.ClassId,
                            LevelID = member.LevelID,
                            OrderCode = model.BillCode,
                            StaffID = staffInfo.Id,
                            ShopID = model.ShopID,
                            SpecsId = o.SpecsId,
                            StaffType = (int)ComissionModel.油品,
                        };
                        //显示成交商品名称
                        var title = "";
                        title = I18n.T("油品消费");
                        // The good's class ID is an extra key for plan matching, together with the
                        // good's own ID.
                        var currentOils = _OilsGoodsRepository.Single(p => p.OilGoodID == o.GoodsID && p.CompID == _WorkContext.CompID && p.State == (int)OilsGoodState.Enable);
                        var goodClassId = currentOils.ClassID;

                        // The plan is chosen by commission type, shop, member level, staff class,
                        // good and good class, and may be null.
                        var currentPlan = _CommissionPlanService.GetPlanByCondition(planList, (ComissionModel)commissionLog.StaffType, model.ShopID, member.LevelID, staffInfo.ClassId, o.GoodsID, goodClassId);

                        // Line amount after line discounts. For example, 300 - 20 - 10 = 270. With
                        // a 0.6 share of 002 payments, 162 is passed to CaculateCommission along
                        // with the quantity and the plan's rate and unit.
                        var amount = (o.TotalMoney - o.DiscountAmount - o.CouponAmount);
                        decimal money = default;
                        decimal point = default;
                        decimal other = default;
                        decimal project = default;
                        //手输优先
                        if (inputStaff.CommissionMoney > 0M)
                        {
                            // A manual amount takes precedence over any plan and is stored only as
                            // Project. Money, Point and Other stay 0.
                            project = inputStaff.CommissionMoney;
                        }
                        else if (currentPlan != null)
                        {
                            switch (currentPlan.ComissionType)
                            {
                                // Each payment kind is priced separately by applying its share of
                                // the line amount to its own rate and unit.
                                case (int)ComissionPlanType.PaymentWay:
                                    if (payments.Any(p => p.PaymentCode == "002"))//使用主卡余额是
                                    {
                                        money = _CommissionPlanService.CaculateCommission((amount * moneyPrencent), o.Number, currentPlan.Money, currentPlan.MoneyUnit);
                                    }
                                    if (payments.Any(p => p.PaymentCode == "003"))//使用积分抵扣是
                                    {
                                        point = _CommissionPlanService.CaculateCommission((amount * pointPrencent), o.Number, currentPlan.Point, currentPlan.PointUnit);
                                    }
                                    // This branch also runs when the line has a coupon. The amount
                                    // is still scaled by otherPrencent, which is 0 unless a
                                    // payment other than 002 or 003 exists.
                                    if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "003") || o.CouponAmount > 0)//使用其他支付方式时
                                    {
                                        other = _CommissionPlanService.CaculateCommission((amount * otherPrencent), o.Number, currentPlan.Other, currentPlan.OtherUnit);
                                    }
                                    break;
                                case (int)ComissionPlanType.Project:
                                    project = _CommissionPlanService.CaculateProjectCommission(amount, o.Number, currentPlan.Project, currentPlan.ProjectUnit, null);
                                    break;
                            }
                        }
                        commissionLog.Money = money;
                        commissionLog.Point = point;
                        commissionLog.Other = other;
                        commissionLog.Project = project;
                        commissionLog.Create(_WorkContext.User);
                        // This tests the number of entered staff, not the number of records built.
                        // So a single staff member gets the ordinary remark even in averaging
                        // mode.
                        if (SysArguments.ManyStaffCommissionWay == (int)StaffCommissionWay.Averagely && inputStaffs != null && inputStaffs.Count > 1)
                        {
                            commissionLog.Remark = $"{title}{"平均计算"}，备注：{inputStaff.Remark}";
                            logs.Add(commissionLog);
                        }
                        else
                        {
                            if (inputStaff.CommissionMoney > 0M)
                            {
                                commissionLog.Remark = $"{title}{string.Empty}，备注：{inputStaff.Remark}";
                            }
                            else
                            {
                                // Records without a matching plan keep zero amounts, and their
                                // remark notes that no template matched.
                                commissionLog.Remark = $"{title}{(currentPlan != null ? "" : "：未找到匹配模版")}，备注：{inputStaff.Remark}";
                            }
                            logs.Add(commissionLog);
                        }
                    }
                }
                // This runs whenever averaging is on and at least one record exists. A single
                // record is simply divided by 1.
                if (SysArguments.ManyStaffCommissionWay == (int)StaffCommissionWay.Averagely && logs.Count > 0)
                {
                    // The record with the largest total is the source for everyone. Because logs
                    // is non-empty, this is never null.
                    var log = logs.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                    // Only positive parts are divided, to 6 decimals. For example, Money 30 across
                    // 3 records gives 10 each. A zero or negative part becomes 0.
                    log.Money = log.Money > 0 ? CommonUtil.Precision(log.Money / logs.Count, 6) : 0M;
                    log.Point = log.Point > 0 ? CommonUtil.Precision(log.Point / logs.Count, 6) : 0M;
                    log.Other = log.Other > 0 ? CommonUtil.Precision(log.Other / logs.Count, 6) : 0M;
                    log.Project = log.Project > 0 ? CommonUtil.Precision(log.Project / logs.Count, 6) : 0M;
                    // Every record, including the source, receives the same divided amounts and an
                    // extra prefix on its remark before being stored.
                    logs.ForEach(p =>
                    {
                        p.Money = log.Money;
                        p.Point = log.Point;
                        p.Other = log.Other;
                        p.Project = log.Project;
                        p.Remark = $"{"油品消费"}{"平均分配"}，备注：{p.Remark}";
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
                else
                {
                    if (logs.Count > 0)
                    {
                        logs.ForEach(p =>
                        {
                            _StaffCommissionLogRepository.Create(p);
                        });
                    }
                }
            });
        }
    }
}
