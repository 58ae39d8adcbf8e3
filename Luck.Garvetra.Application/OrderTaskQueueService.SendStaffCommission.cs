/*
 * Builds one staff commission log for each staff member on an order line, then either saves it or
 * hands it back to the caller. First it works out what share of the line's net amount (total minus
 * discount and coupon) goodsPayments paid by 现金 and by 电子钱包, with the remainder going to 积分支付.
 * Next it merges inputStaffs into d.Staffs and matches a plan for each staff from the company's
 * goods-consume plans. It then splits amount-based commission across those three shares. When
 * SysArguments.ManyStaffCommissionWay is 1, every log's amounts are replaced by an average before
 * the save-or-return step.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;

using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class OrderTaskQueueService : BusinessService
    {
        /// <summary>
        /// Changes the caller's d.Staffs and may append to staffCommissionLogs. The plan list comes
        /// from a new StaffCommissionPlanService, while matching and calculation go through
        /// _CommissionPlanService. inputStaffs is enumerated before any null check, so a null list
        /// throws here.
        /// </summary>
        public void SendStaffCommission(VenueOrderDetailInputDto d, StaffCommissionPlanService _CommissionPlanService, List<OrderPaymentDto> payments, List<OrderStaffCommissionDto> inputStaffs, MemCard member, OrderLog model, List<OrderPaymentDto> goodsPayments, List<StaffCommissionLog> staffCommissionLogs)
        {
            List<StaffCommissionPlan> list = new StaffCommissionPlanService(_WorkContext).GetGoodsConsumePlanByCompID();
            StaffInfoService staffIFService = new StaffInfoService(_WorkContext);
            var commissionLogs = new List<StaffCommissionLog>();
            // c, walletRate and o are fractions of the net amount. For example, with TotalMoney
            // 100, DiscountAmount 10 and CouponAmount 0 the net is 90. Cash payments of 45 give c
            // = 0.5, wallet payments of 27 give walletRate = 0.3, and o = 1 - 0.5 - 0.3 = 0.2.
            var c = decimal.Zero;
            var walletRate = decimal.Zero;
            var o = decimal.Zero;

            // When the net amount is zero or negative, all three rates stay zero, so any
            // amount-based commission later gets a zero base.
            if ((d.TotalMoney - d.DiscountAmount - d.CouponAmount) > decimal.Zero)
            {
                if (goodsPayments.Any(x => x.PayWay == ((int)PayWayEnum.现金)))
                {
                    c = (d.TotalMoney - d.DiscountAmount - d.CouponAmount) == decimal.Zero ? decimal.Zero : (goodsPayments.Where(x => x.PayWay == ((int)PayWayEnum.现金)).Sum(x => x.PayMoney) / (d.TotalMoney - d.DiscountAmount - d.CouponAmount)).Precision(4);
                }
                if (goodsPayments.Any(x => x.PayWay == ((int)PayWayEnum.电子钱包)))
                {
                    walletRate = (d.TotalMoney - d.DiscountAmount - d.CouponAmount) == decimal.Zero ? decimal.Zero : (goodsPayments.Where(x => x.PayWay == ((int)PayWayEnum.电子钱包)).Sum(x => x.PayMoney) / (d.TotalMoney - d.DiscountAmount - d.CouponAmount)).Precision(4);
                }
                // o is only set when a 积分支付 payment exists; otherwise it stays zero even if a
                // coupon was used.
                if (goodsPayments.Any(x => x.PayWay == ((int)PayWayEnum.积分支付)))
                {
                    o = decimal.One - c - walletRate;
                }
            }

            if (d.Staffs == null)
            {
                d.Staffs = new List<OrderStaffCommissionDto>();
            }
            // Adds each input staff whose StaffId is not yet on the line, copying its manual
            // CommissionMoney and Remark. A repeated StaffId in inputStaffs is skipped after its
            // first copy.
            foreach (var item in inputStaffs)
            {
                if (!d.Staffs.Any(p => p.StaffId == item.StaffId))
                {
                    d.Staffs.Add(new OrderStaffCommissionDto()
                    {
                        StaffId = item.StaffId,
                        CommissionMoney = item.CommissionMoney,
                        Remark = item.Remark,
                        OrderDetailID = d.OrderDetailID
                    });
                }
            }
            if (d.Staffs != null && d.Staffs.Any())
            {
                foreach (var s in d.Staffs)
                {
                    // A staff ID that GetByID cannot resolve produces no log at all.
                    StaffInfoOutputDto staff = staffIFService.GetByID(s.StaffId);
                    if (staff != null)
                    {
                        var CommissionLog = new StaffCommissionLog
                        {
                            Id = IdWorker.Current.nextId(),
                            GoodsID = d.GoodsID,
                            ClassID = staff.ClassId,
                            LevelID = member.LevelID,
                            OrderCode = model.BillCode,
                            StaffID = staff.Id,
                            ShopID = model.ShopID,
                            OrderDetailID = s.OrderDetailID
                        };
                        string remark = "";
                        // The goods type decides both the commission model used for plan matching
                        // and the localized label that starts the remark. Any type other than 计次商品
                        // or 套餐商品 falls to the 商品零售提成 model.
                        switch (d.GoodsType)
                        {
                            case (byte)OrderDetailGoodsTypeEnum.计次商品:
                                CommissionLog.StaffType = (byte)ComissionModel.计次项目消费提成;
                                remark = I18n.T("计次消费");
                                break;
                            case (byte)OrderDetailGoodsTypeEnum.套餐商品:
                                CommissionLog.StaffType = (byte)ComissionModel.项目套餐消费提成;
                                remark = I18n.T("套餐消费");
                                break;
                            default:
                                CommissionLog.StaffType = (byte)ComissionModel.商品零售提成;
                                remark = I18n.T("商品消费");
                                break;
                        }
                        string goodsClass = "";
                        // 套餐商品 lines keep an empty goods class for plan matching; other types read
                        // the class of the goods record in the current company.
                        if (d.GoodsType != (byte)OrderDetailGoodsTypeEnum.套餐商品)
                        {
                            goodsClass = _GoodsInfoRepository.Single(p => p.Id == d.GoodsID && p.CompID == _WorkContext.CompID).GoodsClass;
                        }

                        // Matches a plan by commission model, shop, member level, staff class,
                        // goods and goods class; null means no plan fits.
                        var commissionPlan = _CommissionPlanService.GetPlanByCondition(list, (ComissionModel)CommissionLog.StaffType, model.ShopID, member.LevelID, staff.ClassId, d.GoodsID, goodsClass);

                        var money = (d.TotalMoney - d.DiscountAmount - d.CouponAmount);
                        var commissionByMoney = decimal.Zero;
                        var commissionByPoint = decimal.Zero;
                        var commissionByOther = decimal.Zero;
                        var commissionByProject = decimal.Zero;

                        // A positive manual CommissionMoney is taken as the project commission,
                        // and the plan is not consulted for any amount.
                        if (s.CommissionMoney > decimal.Zero)
                        {
                            commissionByProject = s.CommissionMoney;
                        }
                        else
                        {
                            if (commissionPlan != null)
                            {
                                switch (d.GoodsType)
                                {
                                    case (byte)OrderDetailGoodsTypeEnum.计次商品:
                                        // 计次商品 lines always use the project calculation with a
                                        // zero base amount and config value 1, whatever the plan's
                                        // ComissionType.
                                        commissionByProject = _CommissionPlanService.CaculateProjectCommission(decimal.Zero, d.Number, commissionPlan.Project, comissionGuideConfigModel: 1);
                                        break;
                                    case (byte)OrderDetailGoodsTypeEnum.套餐商品:
                                        switch (commissionPlan.ComissionType)
                                        {
                                            case (byte)CommissionCalculationType.按金额计算法则:
                                                // The cash, wallet and other parts each apply their
                                                // own plan rate and unit to the net amount scaled by
                                                // that share. With net 90 and c = 0.5, the cash part
                                                // is calculated on 45. These presence checks read
                                                // payments, while the shares came from
                                                // goodsPayments.
                                                if (payments.Any(x => x.PayWay == ((int)PayWayEnum.现金)))
                                                {
                                                    commissionByMoney = _CommissionPlanService.CaculateCommission(money * c, d.Number, commissionPlan.Money, commissionPlan.MoneyUnit);
                                                }

                                                if (payments.Any(x => x.PayWay == ((int)PayWayEnum.电子钱包)))
                                                {
                                                    commissionByPoint = _CommissionPlanService.CaculateCommission(money * walletRate, d.Number, commissionPlan.Point, commissionPlan.PointUnit);
                                                }

                                                // A coupon alone also triggers the other part, but
                                                // its base is money * o, which is zero when no 积分支付
                                                // payment set o.
                                                if (payments.Any(x => x.PayWay == ((int)PayWayEnum.积分支付)) || d.CouponAmount > decimal.Zero)
                                                {
                                                    commissionByOther = _CommissionPlanService.CaculateCommission(money * o, d.Number, commissionPlan.Other, commissionPlan.OtherUnit);

                                                }
                                                break;
                                            case (byte)CommissionCalculationType.按次计算法则:
                                                // The per-count rule passes the full net amount
                                                // together with the plan's ProjectUnit as the config
                                                // value.
                                                commissionByProject = _CommissionPlanService.CaculateProjectCommission(money, d.Number, commissionPlan.Project, comissionGuideConfigModel: commissionPlan.ProjectUnit);
                                                break;
                                            default:
                                                break;
                                        }
                                        break;
                                    default:
                                        // Same calculation as the 套餐商品 branch, applied to every
                                        // remaining goods type.
                                        switch (commissionPlan.ComissionType)
                                        {
                                            case (byte)CommissionCalculationType.按金额计算法则:
                                                if (payments.Any(x => x.PayWay == ((int)PayWayEnum.现金)))
                                                {
                                                    commissionByMoney = _CommissionPlanService.CaculateCommission(money * c, d.Number, commissionPlan.Money, commissionPlan.MoneyUnit);
                                                }

                                                if (payments.Any(x => x.PayWay == ((int)PayWayEnum.电子钱包)))
                                                {
                                                    commissionByPoint = _CommissionPlanService.CaculateCommission(money * walletRate, d.Number, commissionPlan.Point, commissionPlan.PointUnit);
                                                }

                                                if (payments.Any(x => x.PayWay == ((int)PayWayEnum.积分支付)) || d.CouponAmount > decimal.Zero)
                                                {
                                                    commissionByOther = _CommissionPlanService.CaculateCommission(money * o, d.Number, commissionPlan.Other, commissionPlan.OtherUnit);

                                                }
                                                break;
                                            case (byte)CommissionCalculationType.按次计算法则:
                                                commissionByProject = _CommissionPlanService.CaculateProjectCommission(money, d.Number, commissionPlan.Project, comissionGuideConfigModel: commissionPlan.ProjectUnit);
                                                break;
                                            default:
                                                break;
                                        }
                                        break;
                                }

                            }
                        }

                        // Parts that were not calculated stay zero, so a log with no plan and no
                        // manual amount is still written with all amounts zero.
                        CommissionLog.Money = commissionByMoney;
                        CommissionLog.Point = commissionByPoint;
                        CommissionLog.Other = commissionByOther;

                        CommissionLog.Project = commissionByProject;



                        // CreateTime is assigned after Create, so the log carries the order's time
                        // whatever Create sets.
                        CommissionLog.Create(_WorkContext.User);
                        CommissionLog.CreateTime = model.CreateTime;

                        // The remark is chosen in order: averaging mode with more than one input
                        // staff, then a manual amount, then input staff without a plan, then other
                        // staff without a plan. In the last two cases a suffix is added only when
                        // commissionPlan is null.
                        if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs.Count > 1)
                        {
                            CommissionLog.Remark = $"{remark}{("平均计算")}，备注：{s.Remark}";

                        }
                        else if (s.CommissionMoney > decimal.Zero)
                        {
                            CommissionLog.Remark = $"{remark}{(string.Empty)}，备注：{s.Remark}";
                        }
                        else
                        {
                            if (inputStaffs != null && inputStaffs.Any(x => x.StaffId == staff.Id))
                            {

                                CommissionLog.Remark = $"{remark}{(commissionPlan != null ? string.Empty : ("：手动提成"))}，备注：{s.Remark}";
                            }
                            else
                            {
                                CommissionLog.Remark = $"{remark}{(commissionPlan != null ? string.Empty : ("：未找到匹配模版"))}，备注：{s.Remark}";
                            }
                        }

                        commissionLogs.Add(CommissionLog);


                    }

                }

                // Averaging takes the log with the largest Money and divides each of its four
                // amounts by the number of logs. For example, with 3 logs whose top Money is 30
                // and Point 12, every log gets Money 10 and Point 4. Point, Other and Project come
                // from that same log, not from each column's maximum. This runs even for a single
                // log, which is divided by 1.
                if (SysArguments.ManyStaffCommissionWay == 1 && commissionLogs.Count > 0)
                {
                    var entity = commissionLogs.OrderByDescending(p => p.Money).FirstOrDefault();
                    var money = decimal.Zero;
                    var point = decimal.Zero;
                    var other = decimal.Zero;
                    var project = decimal.Zero;

                    money = entity.Money > decimal.Zero ? (entity.Money / commissionLogs.Count).Precision(5) : decimal.Zero;
                    point = entity.Point > decimal.Zero ? (entity.Point / commissionLogs.Count).Precision(5) : decimal.Zero;
                    other = entity.Other > decimal.Zero ? (entity.Other / commissionLogs.Count).Precision(5) : decimal.Zero;
                    project = entity.Project > decimal.Zero ? (entity.Project / commissionLogs.Count).Precision(5) : decimal.Zero;

                    commissionLogs.ForEach(p =>
                    {

                        p.Money = money;
                        p.Point = point;
                        p.Other = other;
                        p.Project = project;

                        // A log whose staff has a positive CommissionMoney in inputStaffs is not
                        // saved here but returned through staffCommissionLogs. Every other log,
                        // including staff with manual amounts that came only from d.Staffs, is
                        // created right away.
                        if (inputStaffs == null || !inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > decimal.Zero))
                        {
                            _StaffCommissionLogRepository.Create(p);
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

                        // Same save-or-return split as the averaging branch, leaving each log's
                        // own calculated amounts unchanged.
                        if (inputStaffs == null || !inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > decimal.Zero))
                        {
                            _StaffCommissionLogRepository.Create(p);
                        }
                        else
                        {
                            staffCommissionLogs.Add(p);
                        }

                    });
                }
            }
        }
    }
}
