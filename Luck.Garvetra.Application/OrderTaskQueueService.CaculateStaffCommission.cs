/*
 * Turns an order's detail lines into staff commission records and saves them through the staff
 * commission log repository. For each line, CaculateStaffCommission works out what share of the
 * order's net amount was paid in money, in points and otherwise, and adds the order-level staff
 * from the inputStaffs field to the line's own staff. It then finds a commission plan for each
 * staff member and computes money, point, other and project amounts. With ManyStaffCommissionWay
 * set to 1, a line's records are replaced by an equal split. Records of staff with a manual amount
 * in inputStaffs are held until every line is done and then share that amount; all others are
 * saved at once, and inputStaffs is only read here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Data.Enums;
using System.Linq.Expressions;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 订单任务队列服务
    /// </summary>
    public partial class OrderTaskQueueService : BusinessService
    {
        /// <summary>
        /// The staff the order names for commission (read by CaculateStaffCommission).
        /// </summary>
        private List<OrderStaffCommissionDto> inputStaffs = new List<OrderStaffCommissionDto>();

        /// <summary>
        /// Each access builds a new StaffCommissionPlanService on the current work context, so the
        /// plan lookup and each commission calculation below use separate instances.
        /// </summary>
        private StaffCommissionPlanService _CommissionPlanService => new StaffCommissionPlanService(_WorkContext);

        #region 计算员工提成-订单水吧执行
        /// <summary>
        /// 计算员工提成-订单水吧执行
        /// </summary>
        public void CaculateStaffCommission(OrderInputDto model, MemberInfoOutputDto member, List<OrderPaymentDto> payments)
        {
            // An order with no detail lines produces no records, and payments and member are not
            // read.
            if (model.Details.IsNotEmpty())
            {
                //提成日志
                List<StaffCommissionLog> staffCommissionLogs = new List<StaffCommissionLog>();
                // Only cash, Alipay, WeChat Pay and UnionPay payments are kept here, and the
                // money ratio below is worked out from this list.
                var goodsPayments = payments.Where(p => p.PayType == (int)PayTypeEnum.Cash || p.PayType == (int)PayTypeEnum.Alipay || p.PayType == (int)PayTypeEnum.WeiXinPay || p.PayType == (int)PayTypeEnum.UnionPay).ToList();
                // Net of the whole order, summed over every line as total minus discount minus
                // coupon; it is the denominator of all three ratios, so they are shares of the
                // whole order, not of one line.
                var orderNetMoney = model.Details.Sum(x => x.TotalMoney - x.DiscountAmount - x.CouponAmount);
                model.Details.ForEach(d =>
                {
                    // The plan list is reloaded for every detail line and handed to
                    // GetPlanByCondition, which picks the matching plan from it.
                    var plans = new StaffCommissionPlanService(_WorkContext).GetGoodsConsumePlanByCompID();
                    var staffService = new StaffInfoService(_WorkContext);
                    // Holds this line's records only, so the averaging step further down splits
                    // within one line, not across the order.
                    List<StaffCommissionLog> commissionLogs = new List<StaffCommissionLog>();
                    #region 订单金额比例
                    // All three ratios stay 0 when this line's net or the order's net is 0 or
                    // less, and any Money-type commission below is then calculated on a base of 0.
                    decimal goodsMoneyRatio = 0;
                    decimal givePointRatio = 0;
                    decimal otherRatio = 0;
                    //订单金额大于0，则计算比例
                    if (d.TotalMoney - d.DiscountAmount - d.CouponAmount > 0 && orderNetMoney > 0)
                    {
                        // This test matches the same payment types as goodsPayments, so it passes
                        // whenever that list has any entry.
                        if (goodsPayments.Any(p => p.PayType == (int)PayTypeEnum.Cash || p.PayType == (int)PayTypeEnum.Alipay || p.PayType == (int)PayTypeEnum.WeiXinPay || p.PayType == (int)PayTypeEnum.UnionPay))
                        {
                            // This is the share of the order's net amount that was paid in money.
                            // For example, if the detail lines net to 100 in total and 60 of
                            // that was paid, the ratio is 0.6000
                            // (rounded to 4 places). The result is not capped at 1 when payments
                            // exceed the net.
                            goodsMoneyRatio = CommonUtil.Precision(goodsPayments.Where(p => p.PayType == (int)PayTypeEnum.Cash || p.PayType == (int)PayTypeEnum.Alipay || p.PayType == (int)PayTypeEnum.WeiXinPay || p.PayType == (int)PayTypeEnum.UnionPay).Sum(p => p.Amount) / orderNetMoney, 4);
                        }
                        if (payments.Any(p => p.PayType == (int)PayTypeEnum.Point))
                        {
                            // Point share of the order net, for example 20 paid in points on a net
                            // of 100 gives 0.2000.
                            givePointRatio = CommonUtil.Precision(payments.Where(p => p.PayType == (int)PayTypeEnum.Point).Sum(p => p.Amount) / orderNetMoney, 4);
                        }
                        if (payments.Any(p => p.PayType == (int)PayTypeEnum.OfflineService))
                        {
                            // The other share is whatever the money and point shares leave, for
                            // example 1 - 0.6 - 0.2 = 0.2; it is set only when an OfflineService
                            // payment exists, so a coupon alone leaves it at 0.
                            otherRatio = 1 - goodsMoneyRatio - givePointRatio;
                        }
                    }

                    #endregion
                    
                    if (d.Staffs == null)
                    {
                        // A line with no staff list gets an empty one so the order-level staff can
                        // still be added to it.
                        d.Staffs = new List<OrderStaffCommissionDto>();
                    }
                    foreach (var item in inputStaffs)
                    {
                        // Order-level staff are added only when the line does not already list
                        // them, matched by StaffId, so no staff member is counted twice on one
                        // line.
                        if (!d.Staffs.Any(p => p.StaffId == item.StaffId))
                        {
                            // The copy sets only StaffId, Remark and this line's OrderDetailID, so
                            // its CommissionMoney stays at its default and the manual branch below
                            // does not apply to it; its plan-based amounts later serve as weights
                            // when the manual amount is spread.
                            d.Staffs.Add(new OrderStaffCommissionDto { StaffId = item.StaffId, Remark = item.Remark, OrderDetailID = d.OrderDetailID });
                        }
                    }
                    if (d.Staffs != null && d.Staffs.Any())
                    {
                        foreach (var s in d.Staffs)
                        {
                            //获取员工信息
                            StaffInfoOutputDto staff = staffService.GetByID(s.StaffId);
                            // Staff that GetByID does not resolve get no record and so are left
                            // out of the averaging count.
                            if (staff != null)
                            {
                                // member.LevelID is read here, so member must not be null once a
                                // line has staff; the record's OrderDetailID comes from the staff
                                // entry, not from the line.
                                var staffCommission = new StaffCommissionLog() { Id = IdWorker.Current.nextId(), GoodsID = d.GoodsID, ClassID = staff.ClassId, LevelID = member.LevelID, OrderCode = model.BillCode, StaffID = staff.Id, ShopID = model.ShopID, OrderDetailID = s.OrderDetailID };
                                string typeName = "";
                                // The goods type picks the commission model: count-card lines,
                                // package lines, and every other type as a goods sale; typeName
                                // only feeds the remark.
                                switch ((OrderDetailGoodsTypeEnum)d.GoodsType)
                                {
                                    case OrderDetailGoodsTypeEnum.CountClass:
                                        staffCommission.StaffType = (int)ComissionModel.CountCard;
                                        typeName = I18n.T("计次消费");
                                        break;
                                    case OrderDetailGoodsTypeEnum.Package:
                                        staffCommission.StaffType = (int)ComissionModel.ProductPackage;
                                        typeName = I18n.T("套餐消费");
                                        break;
                                    default:
                                        staffCommission.StaffType = (int)ComissionModel.GoodsSale;
                                        typeName = I18n.T("商品消费");
                                        break;
                                }
                                string gClassId = "";
                                // Package lines keep an empty goods class; other lines read the
                                // goods by ID within the current company and pass its class to
                                // plan matching.
                                if (d.GoodsType != (int)OrderDetailGoodsTypeEnum.Package)
                                {
                                    gClassId = _GoodsInfoRepository.Single(p => p.Id == d.GoodsID && p.CompID == _WorkContext.CompID).GoodsClass;
                                }

                                //根据提成类型、门店ID、会员等级ID、员工分类ID、商品ID或商品分类ID获取提成方案
                                var plan = _CommissionPlanService.GetPlanByCondition(plans, (ComissionModel)staffCommission.StaffType, model.ShopID, member.LevelID, staff.ClassId, d.GoodsID, gClassId);

                                //计算小计金额
                                var itemTotalMoney = d.TotalMoney - d.DiscountAmount - d.CouponAmount;
                                // All four amounts stay 0 when there is no manual amount and no
                                // matching plan.
                                decimal money = 0, point = 0, other = 0, project = 0;

                                // A manual amount on the line's own staff entry becomes the
                                // project amount as it stands, and no plan is used.
                                if (s.CommissionMoney > 0)//手动设置提成金额
                                {
                                    project = s.CommissionMoney;
                                }
                                else
                                {
                                    if (plan != null)
                                    {
                                        switch ((OrderDetailGoodsTypeEnum)d.GoodsType)
                                        {
                                            case OrderDetailGoodsTypeEnum.CountClass:
                                                // Count-card lines always use the plan's project
                                                // rate per count with d.Number as the count and 0 as
                                                // the money base, whatever the plan's ComissionType.
                                                project = _CommissionPlanService.CaculateProjectCommission(0, d.Number, plan.Project, (int)ProjectUnitEnum.Count);
                                                break;
                                            case OrderDetailGoodsTypeEnum.Package:
                                                // A Money plan splits the line's net by the three
                                                // ratios; a Project plan works on the whole net; any
                                                // other type leaves all amounts at 0.
                                                switch (plan.ComissionType)
                                                {
                                                    case (int)ComissionTypeEnum.Money:
                                                        if (payments.Any(p => (PayTypeEnum)p.PayType == PayTypeEnum.Cash || (PayTypeEnum)p.PayType == PayTypeEnum.Alipay || (PayTypeEnum)p.PayType == PayTypeEnum.WeiXinPay || (PayTypeEnum)p.PayType == PayTypeEnum.UnionPay))
                                                        {
                                                            // The money base is the line net times the money
                                                            // ratio, for example a line net of 50 with ratio 0.6
                                                            // gives 30, passed with the quantity and the plan's
                                                            // money rate and unit.
                                                            money = _CommissionPlanService.CaculateCommission(itemTotalMoney * goodsMoneyRatio, d.Number, plan.Money, plan.MoneyUnit);
                                                        }
                                                        if (payments.Any(p => (PayTypeEnum)p.PayType == PayTypeEnum.Point))
                                                        {
                                                            point = _CommissionPlanService.CaculateCommission(itemTotalMoney * givePointRatio, d.Number, plan.Point, plan.PointUnit);
                                                        }
                                                        // The other commission runs when an offline service
                                                        // payment exists or the line used a coupon.
                                                        if (payments.Any(p => (PayTypeEnum)p.PayType == PayTypeEnum.OfflineService) || d.CouponAmount > 0)
                                                        {
                                                            other = _CommissionPlanService.CaculateCommission(itemTotalMoney * otherRatio, d.Number, plan.Other, plan.OtherUnit);
                                                        }
                                                        break;
                                                    case (int)ComissionTypeEnum.Project:
                                                        // Project commission uses the line's full net rather
                                                        // than a paid share.
                                                        project = _CommissionPlanService.CaculateProjectCommission(itemTotalMoney, d.Number, plan.Project, plan.ProjectUnit);
                                                        break;
                                                    default: break;
                                                }
                                                break;
                                            default:
                                                // Lines that are neither count-card nor package
                                                // follow the same Money and Project rules as
                                                // packages.
                                                switch (plan.ComissionType)
                                                {
                                                    case (int)ComissionTypeEnum.Money:
                                                        if (payments.Any(p => (PayTypeEnum)p.PayType == PayTypeEnum.Cash || (PayTypeEnum)p.PayType == PayTypeEnum.Alipay || (PayTypeEnum)p.PayType == PayTypeEnum.WeiXinPay || (PayTypeEnum)p.PayType == PayTypeEnum.UnionPay))
                                                        {
                                                            money = _CommissionPlanService.CaculateCommission(itemTotalMoney * goodsMoneyRatio, d.Number, plan.Money, plan.MoneyUnit);
                                                        }
                                                        if (payments.Any(p => (PayTypeEnum)p.PayType == PayTypeEnum.Point))
                                                        {
                                                            point = _CommissionPlanService.CaculateCommission(itemTotalMoney * givePointRatio, d.Number, plan.Point, plan.PointUnit);
                                                        }
                                                        if (payments.Any(p => (PayTypeEnum)p.PayType == PayTypeEnum.OfflineService) || d.CouponAmount > 0)
                                                        {
                                                            other = _CommissionPlanService.CaculateCommission(itemTotalMoney * otherRatio, d.Number, plan.Other, plan.OtherUnit);
                                                        }
                                                        break;
                                                    case (int)ComissionTypeEnum.Project:
                                                        project = _CommissionPlanService.CaculateProjectCommission(itemTotalMoney, d.Number, plan.Project, plan.ProjectUnit);
                                                        break;
                                                    default: break;
                                                }
                                                break;
                                        }
                                    }
                                }


                                staffCommission.Money = money;
                                staffCommission.Point = point;
                                staffCommission.Other = other;
                                staffCommission.Project = project;
                                staffCommission.Create(_WorkContext.User);
                                // Assigned after Create, so the record keeps the order's creation
                                // time.
                                staffCommission.CreateTime = model.CreateTime;
                                // This remark choice counts the order-level staff, while the
                                // averaging below depends on the setting and on the number of
                                // records made for this line.
                                if (base.SysArguments.ManyStaffCommissionWay == 1 && this.inputStaffs.Count > 1)
                                {
                                    staffCommission.Remark = $"{typeName}平均计算，备注：{s.Remark}";
                                }
                                else if (s.CommissionMoney > 0)//自己设置提成
                                {
                                    staffCommission.Remark = $"{typeName}{string.Empty}，备注：{s.Remark}";
                                }
                                else
                                {
                                    // With no manual amount on this entry and no plan, the remark
                                    // says manual commission when any order-level staff has a
                                    // manual amount or rate, and otherwise that no matching
                                    // template was found.
                                    if (this.inputStaffs != null && this.inputStaffs.Any(p => (p.CommissionMoney > 0 || p.CommissionRate > 0)))
                                    {
                                        staffCommission.Remark = $"{typeName}{(plan != null ? "" : "：手动提成")}，备注：{s.Remark}";
                                    }
                                    else
                                    {
                                        staffCommission.Remark = $"{typeName}{(plan != null ? "" : "：未找到匹配模版")}，备注：{s.Remark}";
                                    }
                                }
                                commissionLogs.Add(staffCommission);

                            }
                        }
                        if (base.SysArguments.ManyStaffCommissionWay == 1 && commissionLogs.Count > 0)
                        {
                            // The record with the highest Money is the source of all four averaged
                            // amounts; the other records' own amounts are discarded.
                            var maxCommission = commissionLogs.OrderByDescending(p => p.Money).FirstOrDefault();
                            decimal money = 0, point = 0, other = 0, project = 0;
                            // Each amount is divided by the number of records and rounded to 5
                            // places, for example a highest Money of 30 over 3 records gives 10;
                            // amounts of 0 or less become 0.
                            money = maxCommission.Money > 0 ? CommonUtil.Precision(maxCommission.Money / commissionLogs.Count, 5) : 0;
                            point = maxCommission.Point > 0 ? CommonUtil.Precision(maxCommission.Point / commissionLogs.Count, 5) : 0;
                            other = maxCommission.Other > 0 ? CommonUtil.Precision(maxCommission.Other / commissionLogs.Count, 5) : 0;
                            project = maxCommission.Project > 0 ? CommonUtil.Precision(maxCommission.Project / commissionLogs.Count, 5) : 0;
                            // Every record on the line receives the same four values.
                            commissionLogs.ForEach(p =>
                            {
                                p.Money = money;
                                p.Point = point;
                                p.Other = other;
                                p.Project = project;
                                // Records of staff who hold a manual amount in inputStaffs are
                                // held back for the final spread; all others are saved now.
                                if (this.inputStaffs == null || !this.inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                                {
                                    base._StaffCommissionLogRepository.Create(p);
                                }
                                else
                                {
                                    staffCommissionLogs.Add(p);
                                }
                            });
                        }
                        else
                        {
                            commissionLogs.ForEach(p =>
                            {
                                // Without averaging, each record keeps its own amounts but is held
                                // back or saved by the same rule.
                                if (this.inputStaffs == null || !this.inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                                {
                                    base._StaffCommissionLogRepository.Create(p);
                                }
                                else
                                {
                                    staffCommissionLogs.Add(p);
                                }
                            });
                        }
                    }
                });
                // Each held-back staff member's manual amount is spread over their records as
                // Project, by each record's share of their calculated total (evenly when that is
                // 0); the last record takes the remainder. The records are then saved.
                foreach (var item in this.inputStaffs.Where(p => p.CommissionMoney > 0))
                {
                    // A staff member's held records are gathered across every line of the order.
                    var logs = staffCommissionLogs.Where(p => p.StaffID == item.StaffId).ToList();
                    // The sum of each record's four calculated amounts is the weight used to split
                    // the manual amount.
                    var totalMoney = logs.Sum(p => p.Money + p.Point + p.Other + p.Project);
                    decimal given = 0;
                    for (int i = 0; i < logs.Count; i++)
                    {
                        // For example, a manual amount of 50 over records totalling 30 and 10
                        // gives the first 50 × 30 / 40 = 37.5 and the last 50 − 37.5 = 12.5, so
                        // the shares add up exactly to the manual amount despite rounding; with a
                        // total of 0 each gets 25.
                        var share = i == logs.Count - 1 ? item.CommissionMoney - given : CommonUtil.Precision(totalMoney == 0 ? item.CommissionMoney / logs.Count : item.CommissionMoney * (logs[i].Money + logs[i].Point + logs[i].Other + logs[i].Project) / totalMoney, 5);
                        given += share;
                        // The calculated money, point and other amounts are cleared, so the whole
                        // manual amount ends up as Project.
                        logs[i].Money = logs[i].Point = logs[i].Other = 0;
                        logs[i].Project = share;
                    }
                }
                // Held records are saved only after every line has been processed and their
                // amounts replaced.
                staffCommissionLogs.ForEach(p => base._StaffCommissionLogRepository.Create(p));
            }
        }
        #endregion
    }
}
