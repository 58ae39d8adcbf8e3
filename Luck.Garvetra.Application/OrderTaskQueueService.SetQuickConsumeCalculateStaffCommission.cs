/*
 * Rebuilds the staff commission records for a quick-consume order. When staff are supplied, it
 * deletes the order's existing commission logs, builds one new log for each staff member found,
 * and saves them through the unit of work. Each log takes either the amount entered for that staff
 * member or amounts worked out from a plan matched on shop, member level and staff class, split by
 * payment code. When SysArguments.ManyStaffCommissionWay is 1, the largest log is divided evenly
 * among all logs before saving, and the commit result is returned.
 */
namespace Luck.Garvetra.Application
{
    using System.Collections.Generic;
    using System.Linq;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.DTO;
    using Luck.Common.Log4Net;
    using Luck.Common.Extensions;
    using Luck.Common.Utility;
    using System.Web.UI.WebControls;
    using Luck.Common.Pay;
    using Luck.Garvetra.Data;
    using Luck.Garvetra.Data.Enums;
    using Luck.Common.Redis;
    using Luck.Garvetra.CacheStrategy.Redis;
    using Dapper;
    using Luck.Common.Couponsync;

    /// <summary>
    ///  订单业务(常规技师垂钓订单)
    /// </summary>
    public partial class OrderTaskQueueService : BusinessService
    {
        /// <summary>
        /// Returns true without touching any records when inputStaffs is null or empty; otherwise
        /// it returns what _UnitOfWork.Commit returns. member.LevelID is read for every staff
        /// member found, so member must not be null then, and payments must not be null whenever a
        /// plan is matched and no amount was entered.
        /// </summary>
        public bool SetQuickConsumeCalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs,
            List<OrderPaymentDto> payments, MemCard member)
        {
            var result = true;
            //重新计算佣金
            if (inputStaffs != null && inputStaffs.Any())
            {
                var arrCommission = new StaffCommissionLogService(_WorkContext).GetCommissionReportList(model.BillCode);
                if (arrCommission != null && arrCommission.Any())
                {
                    foreach (var item in arrCommission)
                    {
                        // Old logs for this bill code are removed first, so recalculating does not
                        // leave them alongside the new ones.
                        _StaffCommissionLogRepository.Delete(item);
                    }
                }
                var commissions = new List<StaffCommissionLog>();
                var planService = new StaffCommissionPlanService(_WorkContext);
                foreach (var inputStaff in inputStaffs)
                {
                    //通过前端传过来的人员信息获取人员职位，用职位为依据从计划中找相匹配的计算模版
                    var staffInfo = new StaffInfoService(_WorkContext).GetByID(inputStaff.StaffId);
                    // Staff IDs with no StaffInfo record are skipped and get no log.
                    if (staffInfo != null)
                    {
                        var plans = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID(4);

                        var plan = new StaffCommissionPlanService(_WorkContext).GetPlanByCondition(plans, ComissionModel.全部, model.ShopID, member.LevelID, staffInfo.ClassId, "", "");

                        var commission = new StaffCommissionLog
                        {
                            Id = IdWorker.Current.nextId(),
                            GoodsID = string.Empty, //商品id
                            ClassID = staffInfo.ClassId,
                            LevelID = member.LevelID,
                            OrderCode = model.BillCode,
                            StaffID = staffInfo.Id,
                            ShopID = model.ShopID,
                            StaffType = 4
                        };
                        decimal money = 0, point = 0, other = 0, project = 0;
                        // An entered amount takes precedence over any plan and is stored only as
                        // Project, while Money, Point and Other stay 0.
                        if (inputStaff.CommissionMoney > 0)
                        {
                            project = inputStaff.CommissionMoney;
                        }
                        else if (plan != null)
                        {
                            // Payments with code 002 or 011 are summed as the base for Money.
                            if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                            {
                                money = planService.CaculateCommission(
                               payments.Where(p => p.PaymentCode == "002" || p.PaymentCode == "011").Sum(p => p.PayAmount), 1, plan.Money,
                               plan.MoneyUnit);
                            }
                            if (payments.Any(p => p.PaymentCode == "003"))
                            {
                                // Only the first payment with code 003 is used for Point, even if
                                // several exist.
                                point = planService.CaculateCommission(
                               payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount, 1, plan.Point, plan.PointUnit);
                            }
                            // Other covers every remaining payment code plus the order's coupon
                            // amount, so a coupon alone is enough to produce an Other value.
                            if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") ||
                                   model.CouponAmount > 0)
                            {
                                var otherPayAmount = payments.Where(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003").Sum(p => p.PayAmount);
                                other = planService.CaculateCommission(otherPayAmount + model.CouponAmount, 1, plan.Other, plan.OtherUnit);
                            }
                        }
                        commission.Money = money;
                        commission.Point = point;
                        commission.Other = other;
                        commission.Project = project;
                        commission.Create(_WorkContext.User);
                        // Assigned after Create, so the stored time is the order's creation time
                        // whatever Create may have set.
                        commission.CreateTime = model.CreateTime;
                        // This test counts all input staff, while the split below counts only the
                        // logs built, so the two can differ when staff are skipped.
                        if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs.Count > 1)
                        {
                            commission.Remark = string.Format("{0}{1}，备注：{2}", "快速消费", "平均计算", inputStaff.Remark);

                        }
                        else if (inputStaff.CommissionMoney > 0)
                        {
                            commission.Remark = string.Format("{0}{1}，备注：{2}", "快速消费", string.Empty, inputStaff.Remark);
                        }
                        else
                        {
                            // The middle part is empty when a plan was found.
                            commission.Remark = string.Format("{0}{1}，备注：{2}", "快速消费", plan == null ? "：未找到匹配模版" : "", inputStaff.Remark);

                        }

                        commissions.Add(commission);

                    }
                }
                if (SysArguments.ManyStaffCommissionWay == 1 && commissions.Count > 0)
                {
                    // Takes the log with the highest Money+Point+Project+Other and divides each of
                    // its parts by the number of logs. For example, 3 logs and a top log of Money
                    // 30, Project 0 give each log Money 10 (after Precision(5)) and Project 0.
                    // Every log, including ones with different amounts, is overwritten with these
                    // values.
                    var commission = commissions.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                    decimal money, point, other, project;
                    money = point = other = project = 0;
                    money = commission.Money > 0 ? (commission.Money / commissions.Count).Precision(5) : 0;
                    point = commission.Point > 0 ? (commission.Point / commissions.Count).Precision(5) : 0;
                    other = commission.Other > 0 ? (commission.Other / commissions.Count).Precision(5) : 0;
                    project = commission.Project > 0 ? (commission.Project / commissions.Count).Precision(5) : 0;
                    commissions.ForEach((p) =>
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
                    // Without averaging, each log is saved with its own amounts.
                    commissions.ForEach((p) =>
                    {
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
                result = _UnitOfWork.Commit();
            }
            return result;
        }
    }
}
