/*
 * Turns a recharge-count order into staff commission log records. The order's payments are first
 * split into ratio shares for codes "002"/"011", code "003" and every other code. Each order
 * detail then gets the order-level staff merged into its own staff list, and every staff on it
 * gets one log priced either from a manual amount or from the matched commission plan. Logs of
 * staff without a manual amount are saved per detail right away. Logs of staff with a manual
 * amount are held back, and after all details that amount is spread over them as project
 * commission before they are saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Common.Utility;

namespace Luck.Garvetra.Application
{
    public partial class OrderTaskQueueService : BusinessService
    {

        /// <summary>
        /// 充次计算提成
        /// </summary>
        /// <param name="model"></param>
        /// <param name="inputStaffs"></param>
        /// <param name="inputDetails"></param>
        /// <param name="payments"></param>
        /// <param name="member"></param>
        public void RechargeCountCalculateStaffCommission(RechargeCountOrder model, List<OrderStaffCommissionDto> inputStaffs, List<MemRechargeCountDetailDto> inputDetails, List<OrderPaymentDto> payments, MemCard member)
        {
            // The plan list is loaded once and reused for every plan match below through
            // GetPlanByCondition.
            var planList = new StaffCommissionPlanService(_WorkContext).GetRechargeCountPlanByCompID();
            StaffInfoService _StaffInfoService = new StaffInfoService(_WorkContext);
            StaffCommissionPlanService _CommissionPlanService = new StaffCommissionPlanService(_WorkContext);

            //计算分成比例
            decimal moneyPrencent = 0;
            decimal pointPrencent = 0;
            decimal otherPrencent = 0;

            // The base is the discounted amount less activity, zero, single and coupon amounts; if
            // it is not positive all three shares stay 0. Example: base 200, "002" pays 130, "003"
            // pays 50, another code pays 20 gives moneyPrencent 0.65 and pointPrencent 0.25.
            if ((model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount) > 0)
            {
                if (payments.Any(p => (p.PaymentCode == "002" || p.PaymentCode == "011")))
                    moneyPrencent = (payments.Where(p => (p.PaymentCode == "002" || p.PaymentCode == "011")).Sum(p => p.PayAmount) / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount)).Precision(4);
                if (payments.Any(p => p.PaymentCode == "003"))
                    pointPrencent = (payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount)).Precision(4);
                // The other share is the remainder, not a ratio of its own payments: in the
                // example above it is 1 - 0.65 - 0.25 = 0.10.
                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003"))
                    otherPrencent = 1 - moneyPrencent - pointPrencent;
            }
            var staffCommissionLogs = new List<StaffCommissionLog>();
            inputDetails.ForEach(o =>
            {
                // A quantity of 0 is treated as 1 and written back to the detail DTO before the
                // commission calls use it.
                o.Number = o.Number == 0M ? 1M : o.Number;
                var logs = new List<StaffCommissionLog>();
                if (inputStaffs != null && inputStaffs.Any())
                {
                    if (o.Staffs == null)
                        o.Staffs = new List<OrderStaffCommissionDto>();
                    // Order-level staff already on the detail keep their own entry. Added entries
                    // copy only StaffId and Remark, so any manual amount for them is later read
                    // from inputStaffs by staff id.
                    foreach (var item in inputStaffs)
                    {
                        if (!o.Staffs.Any(p => p.StaffId == item.StaffId))
                        {
                            o.Staffs.Add(new OrderStaffCommissionDto { StaffId = item.StaffId, Remark = item.Remark, OrderDetailID = o.OrderDetailID });
                        }
                    }
                }
                if (o.Staffs != null && o.Staffs.Any())
                {
                    foreach (var staff in o.Staffs)
                    {
                        //如果手动设置了提成都将忽略提成模版（默认）
                        var staffEntity = _StaffInfoService.GetByID(staff.StaffId);
                        var log = new StaffCommissionLog();
                        log.Id = IdWorker.Current.nextId();
                        log.GoodsID = o.GoodsID;
                        log.ClassID = staffEntity.ClassId;
                        log.LevelID = member.LevelID;
                        log.OrderCode = model.BillCode;
                        log.StaffID = staffEntity.Id;
                        log.ShopID = model.ShopID;
                        log.OrderDetailID = staff.OrderDetailID;
                        var goodsClass = "";
                        var job = I18n.T("会员充次", "zh_CN");
                        // Combo lines use commission model 9 with an empty goods class; other
                        // lines use model 3 and look up the goods' class so the plan can match on
                        // it.
                        if (o.IsCombo == 1)
                        {
                            log.StaffType = 9;
                        }
                        else
                        {
                            log.StaffType = 3;
                            goodsClass = _GoodsInfoRepository.Single(p => p.Id == o.GoodsID && p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsGift == 0).GoodsClass;
                        }

                        // StaffType doubles as the ComissionModel used to pick a plan, together
                        // with shop, member level, staff class, goods and goods class.
                        var matchedGoodsPlan = _CommissionPlanService.GetPlanByCondition(planList,
                            (ComissionModel)log.StaffType, model.ShopID, member.LevelID, staffEntity.ClassId, o.GoodsID, goodsClass);
                        // The detail's own payable amount; proportional commission applies the
                        // order-level payment shares to this value.
                        var pay = o.TotalMoney - o.DiscountAmount - o.CouponAmount;
                        decimal money = 0, point = 0, other = 0, project = 0;
                        // A manual amount on the detail's staff entry bypasses the plan and is
                        // stored as project commission.
                        if (staff.CommissionMoney > 0)
                        {
                            project = staff.CommissionMoney;
                        }
                        else if (matchedGoodsPlan != null)
                        {
                            switch (matchedGoodsPlan.ComissionType)
                            {
                                case ((byte)CommissionType.Proportion):
                                    if (payments.Any(p => (p.PaymentCode == "002" || p.PaymentCode == "011")))
                                        money = _CommissionPlanService.CaculateCommission(pay * moneyPrencent, o.Number, matchedGoodsPlan.Money, matchedGoodsPlan.MoneyUnit);
                                    if (payments.Any(p => p.PaymentCode == "003"))
                                        point = _CommissionPlanService.CaculateCommission(pay * pointPrencent, o.Number, matchedGoodsPlan.Point, matchedGoodsPlan.PointUnit);
                                    // The other part is also computed when the line has a coupon
                                    // amount, even if no other payment code is present.
                                    if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || o.CouponAmount > 0)
                                        other = _CommissionPlanService.CaculateCommission(pay * otherPrencent, o.Number, matchedGoodsPlan.Other, matchedGoodsPlan.OtherUnit);
                                    break;
                                case ((byte)CommissionType.Project):
                                    // Project-type plans use the whole payable amount, not the
                                    // payment shares.
                                    project = _CommissionPlanService.CaculateProjectCommission(pay, o.Number, matchedGoodsPlan.Project, matchedGoodsPlan.ProjectUnit);
                                    break;
                            }
                        }

                        log.Money = money;
                        log.Point = point;
                        log.Other = other;
                        log.Project = project;
                        log.Create(_WorkContext.User);
                        log.CreateTime = model.CreateTime;
                        // Remark choice: averaged mode with several order-level staff, then a
                        // manual amount on this entry, then a note that no plan matched, worded as
                        // manual when any order-level staff has a manual amount.
                        if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs != null && inputStaffs.Count > 1)
                        {
                            log.Remark = string.Format("{0}{1}，备注：{2}", job, "平均计算", staff.Remark);
                        }
                        else if (staff.CommissionMoney > 0)
                        {
                            log.Remark = string.Format("{0}{1}，备注：{2}", job, string.Empty, staff.Remark);
                        }
                        else
                        {
                            if (inputStaffs != null && inputStaffs.Any(p => p.CommissionMoney > 0))
                            {
                                log.Remark = string.Format("{0}{1}，备注：{2}", job, matchedGoodsPlan != null ? "" : "：手动提成", staff.Remark);
                            }
                            else
                                log.Remark = string.Format("{0}{1}，备注：{2}", job, matchedGoodsPlan != null ? "" : "：未找到匹配模版", staff.Remark);
                        }
                        logs.Add(log);

                    }
                    // In averaged mode the log with the highest total is taken and each of its
                    // parts is divided by the log count, and every log gets those values. Example:
                    // logs totalling 30 and 10 with the first as Money 30 give each staff Money
                    // 15.
                    if (SysArguments.ManyStaffCommissionWay == 1 && logs.Count > 0)
                    {
                        var tc = logs.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                        decimal money = 0;
                        decimal point = 0;
                        decimal other = 0;
                        decimal project = 0;
                        money = tc.Money > 0 ? CommonUtil.Precision(tc.Money / logs.Count, 5) : 0;
                        point = tc.Point > 0 ? CommonUtil.Precision(tc.Point / logs.Count, 5) : 0;
                        other = tc.Other > 0 ? CommonUtil.Precision(tc.Other / logs.Count, 5) : 0;
                        project = tc.Project > 0 ? CommonUtil.Precision(tc.Project / logs.Count, 5) : 0;

                        logs.ForEach(p =>
                        {
                            p.Money = money;
                            p.Point = point;
                            p.Other = other;
                            p.Project = project;

                            //混合计算金额类型提成不算在内
                            if (inputStaffs != null && inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                                staffCommissionLogs.Add(p);
                            else
                                _StaffCommissionLogRepository.Create(p);
                        });
                        // This return only leaves the lambda for the current detail, so the loop
                        // moves on to the next detail and skips the non-averaged save below.
                        return;
                    }
                    // Logs of staff who have a manual amount at order level are deferred for
                    // redistribution; all others are saved now.
                    logs.ForEach(p =>
                    {
                        //混合计算金额类型提成不算在内
                        if (inputStaffs != null && inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                            staffCommissionLogs.Add(p);
                        else
                            _StaffCommissionLogRepository.Create(p);
                    });
                }
            });
            //将设置金额的提成计算为项目类型
            if (inputStaffs != null)
            {
                // Each order-level manual amount replaces that staff's deferred logs, so their
                // Project parts across all details add up to exactly the manual amount.
                if (inputStaffs.Any(p => p.CommissionMoney > 0))
                {
                    foreach (var item in inputStaffs.Where(p => p.CommissionMoney > 0))
                    {
                        // index counts this staff's logs as they are visited so the last one can
                        // take the rounding remainder.
                        var index = 0;
                        if (item.CommissionMoney > 0)
                        {
                            var totalMoney = staffCommissionLogs.Where(p => p.StaffID == item.StaffId).Sum(p => p.Money + p.Point + p.Other + p.Project);
                            var number = staffCommissionLogs.Where(p => p.StaffID == item.StaffId).Count();

                            if (totalMoney == 0)
                            {
                                // With no computed commission the amount is split evenly: 100 over
                                // 3 logs gives Precision(5) of 33.33333 for the first two and 100
                                // - 66.66666 = 33.33334 for the last.
                                decimal pjz = (item.CommissionMoney / number).Precision(5);

                                staffCommissionLogs.ForEach(p =>
                                {
                                    if (p.StaffID == item.StaffId)
                                    {
                                        index++;
                                        p.Money = 0;
                                        p.Project = 0;
                                        p.Other = 0;
                                        if (index == number)
                                        {
                                            p.Project = item.CommissionMoney - pjz * (number - 1);
                                        }
                                        else
                                            p.Project = pjz;
                                    }
                                });

                            }
                            else
                            {
                                // Otherwise the split follows each log's computed total: 100 over
                                // logs worth 30 and 10 (total 40) gives 75 to the first and 100 -
                                // 75 = 25 to the last. Money, Point and Other are zeroed after the
                                // ratio is read.
                                decimal totalCommission = 0;

                                staffCommissionLogs.ForEach(p =>
                                {
                                    if (p.StaffID == item.StaffId)
                                    {
                                        index++;
                                        if (index == number)
                                        {
                                            p.Project = item.CommissionMoney - totalCommission;
                                        }
                                        else
                                        {
                                            p.Project = (item.CommissionMoney * (p.Money + p.Point + p.Other + p.Project) / totalMoney).Precision(5);
                                            totalCommission += p.Project;
                                        }
                                        p.Money = 0;
                                        p.Point = 0;
                                        p.Other = 0;
                                    }
                                });
                            }
                        }
                    }

                    // Deferred logs are saved only after every manual amount has been
                    // redistributed over them.
                    staffCommissionLogs.ForEach(p =>
                    {
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
            }
        }
    }
}
