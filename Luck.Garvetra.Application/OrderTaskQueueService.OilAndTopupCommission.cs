/*
 * Builds staff commission logs for oil-consumption orders and for member top-up orders, and saves
 * each log through _StaffCommissionLogRepository. For oil orders, the order's payments are first
 * turned into three shares of the net order amount. Each detail line's net amount is then weighted
 * by those shares and priced against a commission plan matched to the shop, member level, staff
 * class and goods, unless the staff row carries a manual CommissionMoney. Top-ups give each staff
 * one Other amount taken from the order total. When SysArguments.ManyStaffCommissionWay is 1, one
 * log's amounts are divided evenly across all the logs before they are saved.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public partial class OrderTaskQueueService: BusinessService
    {
        public void OilConsumeCalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<OilsOrderDetailInputDto> inputDetails, List<OrderPaymentDto> payments, MemCard member)
        {
            // The plan list is loaded once for the oil-consumption model and reused for every
            // detail line and staff.
            var staffPlanList = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID((int)ComissionModel.OillsConsume);
            var _StaffInfoService = new StaffInfoService(_WorkContext);
            var _CommissionPlanService = new StaffCommissionPlanService(_WorkContext);
            //需要考虑一卡通自助机支付的情况
            // 007支付宝/008微信/011抖音支付
            var PaymentCodeArr = "002,006,007,008,011".Split(',').ToArray();
            // The three shares stay 0 unless the net amount below is positive, and then every
            // weighted commission in case 0 gets a zero base.
            var moneyPrencent = 0m;//支出金额占总金额比
            var pointPrencent = 0m;//积分扣除占总金额比
            var otherPrencent = 0m;//其他支付
            if (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount
                    - model.CouponAmount > 0)
            {
                if (payments.Any(p => PaymentCodeArr.Contains(p.PaymentCode)))
                {
                    // Sums all payments whose code is in PaymentCodeArr and divides by the net
                    // amount, rounded to 5 places. Example: net 100 and 60 paid with those codes
                    // gives 0.6.
                    moneyPrencent = (payments.Where(p => PaymentCodeArr.Contains(p.PaymentCode)).Sum(p => p.PayAmount)
                                    / (model.DiscountMoney
                                    - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount)).Precision(5);
                }
                if (payments.Any(p => p.PaymentCode == "003"))
                {
                    // Only the first payment with code 003 is counted. Example: net 100 and 30
                    // paid with code 003 gives 0.3.
                    pointPrencent = (payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount
                                    / (model.DiscountMoney
                                    - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount)).Precision(5);
                }

                if (payments.Any(p => !PaymentCodeArr.Contains(p.PaymentCode) && p.PaymentCode != "003"))
                {
                    // The other share is the remainder, not a sum of the other payments. With 0.6
                    // and 0.3 above it is 0.1.
                    otherPrencent = 1 - moneyPrencent - pointPrencent;
                }
            }

            // 5.记录提成
            inputDetails.ForEach(o =>
            {
                // A new list is made for each detail line, so averaging across staff happens per
                // goods line, never across the whole order.
                var tempLogs = new List<StaffCommissionLog>();
                // With no staff list, tempLogs stays empty and nothing is written for this line.
                if (inputStaffs != null)
                    foreach (var item in inputStaffs)
                    {
                        var staff = _StaffInfoService.GetByID(item.StaffId);

                        var commissionEntity = new StaffCommissionLog()
                        {
                            Id = IdWorker.Current.nextId(false),
                            GoodsID = o.GoodsID,
                            ClassID = staff.ClassId,
                            LevelID = member.LevelID,
                            OrderCode = model.BillCode,
                            StaffID = staff.Id,
                            ShopID = model.ShopID,
                            SpecsId = o.SpecsId,
                        };
                        var remark = "";
                        commissionEntity.StaffType = (int)ComissionModel.OillsConsume;
                        remark = I18n.T("油品消费");
                        //获取油品计费类操作
                        string goodClassID = _OilsGoodsRepository.Single(p => p.OilGoodID == o.GoodsID && p.CompID == _WorkContext.CompID && p.State == (int)StateEnum.Normal)?.ClassID ?? string.Empty;
                        var plan = _CommissionPlanService.GetPlanByCondition(staffPlanList
                            , (ComissionModel)commissionEntity.StaffType, model.ShopID, member.LevelID
                            , staff.ClassId, o.GoodsID, goodClassID);

                        #region MyRegion

                        // This is the line's net amount. Example: TotalMoney 200, DiscountAmount
                        // 20 and CouponAmount 10 give 170.
                        var project = o.TotalMoney - o.DiscountAmount - o.CouponAmount;
                        var money = 0m;
                        var point = 0m;
                        var other = 0m;
                        var projectCommission = 0m;

                        // A positive manual amount wins over any plan and goes into Project only,
                        // leaving Money, Point and Other at 0.
                        if (item.CommissionMoney > 0m)
                        {
                            projectCommission = item.CommissionMoney;
                        }
                        else
                        {
                            if (plan != null)
                            {
                                switch (plan.ComissionType)
                                {
                                    // Type 0 prices each payment share separately, using the
                                    // plan's Money, Point and Other rates and units.
                                    case 0:
                                        if (payments.Any(p => PaymentCodeArr.Contains(p.PaymentCode)))
                                        {
                                            money = _CommissionPlanService.CaculateCommission(project
                                                * moneyPrencent, o.Number, plan.Money, plan.MoneyUnit);
                                        }
                                        if (payments.Any(p => p.PaymentCode == "003"))
                                        {
                                            point = _CommissionPlanService.CaculateCommission(project
                                                * pointPrencent, o.Number, plan.Point, plan.PointUnit);
                                        }
                                        // A coupon on the line also triggers this branch. When
                                        // there is no other payment, otherPrencent is 0 and the
                                        // base passed in is 0.
                                        if (payments.Any(p => !PaymentCodeArr.Contains(p.PaymentCode)
                                        && p.PaymentCode != "003") || o.CouponAmount > 0m)
                                        {
                                            other = _CommissionPlanService.CaculateCommission(project
                                                * otherPrencent, o.Number, plan.Other, plan.OtherUnit);
                                        }
                                        break;

                                    // Type 1 prices the whole net amount as one project
                                    // commission, ignoring the payment shares.
                                    case 1:
                                        projectCommission = _CommissionPlanService.CaculateProjectCommission(project, o.Number, plan.Project, plan.ProjectUnit);
                                        break;

                                    // Any other plan type leaves all four amounts at 0.
                                    default:
                                        break;
                                }
                            }
                        }

                        commissionEntity.Money = money;
                        commissionEntity.Point = point;
                        commissionEntity.Other = other;
                        commissionEntity.Project = projectCommission;

                        commissionEntity.Create(_WorkContext.User);
                        // Assigned after Create so that the order's time, not the processing time,
                        // stays on the log.
                        commissionEntity.CreateTime = model.CreateTime;
                        // The averaging note is used only when averaging is on and more than one
                        // staff is listed. Otherwise the remark marks either a manual amount or a
                        // missing plan.
                        if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs != null && inputStaffs.Count > 1)
                        {
                            commissionEntity.Remark = $"{remark}{"平均计算"}，备注：{item.Remark}";
                        }
                        else
                        {
                            if (item.CommissionMoney > 0m)
                            {
                                commissionEntity.Remark = $"{remark}{string.Empty }，备注：{item.Remark}";
                            }
                            else
                            {
                                commissionEntity.Remark = $"{remark}{(plan == null ? "：未找到匹配模版" : "")}，备注：{item.Remark}";
                            }
                        }

                        tempLogs.Add(commissionEntity);

                        #endregion
                    }
                // Averaging runs even for a single staff, where it only rounds the amounts to 6
                // places.
                if (SysArguments.ManyStaffCommissionWay == 1 && tempLogs.Count > 0)
                {
                    // The log with the largest total is chosen, and its four components are shared
                    // out. The other logs' amounts are discarded, not added in.
                    var maxLog = tempLogs.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                    decimal money = 0m;
                    decimal point = 0m;
                    decimal other = 0m;
                    decimal project = 0m;
                    var staffCount = tempLogs.Count;
                    // Example: three staff and a top log with Money 30 and Other 6 give every log
                    // Money 10 and Other 2. Components that are zero or negative become 0.
                    money = maxLog.Money > 0 ? (maxLog.Money / staffCount).Precision(6) : 0;
                    point = maxLog.Point > 0 ? (maxLog.Point / staffCount).Precision(6) : 0;
                    other = maxLog.Other > 0 ? (maxLog.Other / staffCount).Precision(6) : 0;
                    project = maxLog.Project > 0 ? (maxLog.Project / staffCount).Precision(6) : 0;
                    tempLogs.ForEach(p =>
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
                    // Without averaging, each log keeps its own computed amounts.
                    if (tempLogs.Count > 0)
                    {
                        tempLogs.ForEach(p =>
                        {
                            _StaffCommissionLogRepository.Create(p);
                        });
                    }
                }
            });
        }

        public void TopupCalculateStaffCommission(TopUpOrder model, List<OrderStaffCommissionDto> inputStaffs, MemCard member)
        {
            var staffLogs = new List<StaffCommissionLog>();
            // A top-up has no goods lines, so each staff yields exactly one log.
            foreach (var item in inputStaffs)
            {
                var staff = new StaffInfoService(_WorkContext).GetByID(item.StaffId);
                // The plan list and the plan are matched by shop, member level and staff class
                // only, with no goods.
                var staffPlanList = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID((int)ComissionModel.RechargePresent);
                var plan = new StaffCommissionPlanService(_WorkContext).GetPlanByCondition(staffPlanList
                   , ComissionModel.RechargePresent, model.ShopID, member.LevelID, staff.ClassId);

                decimal otherCommission = 0m;
                if (item.CommissionMoney > 0m)
                {
                    otherCommission = item.CommissionMoney;
                }
                else
                {
                    if (plan != null)
                    {
                        // The order's TotalMoney is priced with quantity 1 against the plan's
                        // Other rate and unit. It becomes the only non-zero amount on the log.
                        otherCommission = new StaffCommissionPlanService(_WorkContext).CaculateCommission(model.TotalMoney,
                                    1, plan.Other, plan.OtherUnit);
                    }
                }

                var entity = new StaffCommissionLog();
                #region MyRegion
                entity.Create(_WorkContext.User);
                entity.Id = IdWorker.Current.nextId(false);
                entity.GoodsID = "";
                entity.Money = 0;
                entity.Point = 0;
                entity.Other = 0;
                entity.Project = 0;
                entity.OrderCode = model.BillCode;
                entity.ClassID = staff.ClassId;
                entity.StaffType = (int)ComissionModel.RechargePresent;
                // Remark rules match the oil method, with the top-up label.
                if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs != null && inputStaffs.Count > 1)
                {
                    entity.Remark = $"{"会员充值"}{"平均计算"}，备注：{item.Remark}";
                }
                else
                {
                    if (item.CommissionMoney > 0m)
                    {
                        entity.Remark = $"{"会员充值"}{string.Empty }，备注：{item.Remark}";
                    }
                    else
                    {
                        entity.Remark = $"{"会员充值"}{(plan == null ? "：未找到匹配模版" : "")}，备注：{item.Remark}";
                    }
                }
                // These reassignments repeat the zeros set above. Other receives the computed
                // commission.
                entity.Money = 0;
                entity.Point = 0;
                entity.Other = otherCommission;
                entity.Project = 0;

                entity.CompID = model.CompID;
                // Creator and time come from the top-up order and are set after Create, so they
                // are the values that stay on the log.
                entity.CreateUid = model.CreateUid;
                entity.CreateTime = model.CreateTime;
                // This overwrites the company ID taken from the order, so the work context's
                // company is what gets saved.
                entity.CompID = _WorkContext.CompID;
                entity.GoodsID = string.Empty;
                entity.StaffID = staff.Id;
                entity.LevelID = member.LevelID;
                entity.ShopID = model.ShopID;

                #endregion
                staffLogs.Add(entity);
            }
            // Same averaging as the oil method, but rounded to 5 places instead of 6.
            if (SysArguments.ManyStaffCommissionWay == 1 && staffLogs.Count > 0)
            {
                // Because top-up logs only carry Other, this picks the staff with the largest
                // Other. Example: 20 split over four staff gives 5 each.
                var maxLog = staffLogs.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                decimal money = 0m;
                decimal point = 0m;
                decimal other = 0m;
                decimal project = 0m;
                money = maxLog.Money > 0 ? (maxLog.Money / staffLogs.Count).Precision(5) : 0;
                point = maxLog.Point > 0 ? (maxLog.Point / staffLogs.Count).Precision(5) : 0;
                other = maxLog.Other > 0 ? (maxLog.Other / staffLogs.Count).Precision(5) : 0;
                project = maxLog.Project > 0 ? (maxLog.Project / staffLogs.Count).Precision(5) : 0;
                staffLogs.ForEach(p =>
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
                // Without averaging, every staff log is saved with its own Other amount.
                staffLogs.ForEach(p =>
                {
                    _StaffCommissionLogRepository.Create(p);
                });
            }
        }

    }
}
