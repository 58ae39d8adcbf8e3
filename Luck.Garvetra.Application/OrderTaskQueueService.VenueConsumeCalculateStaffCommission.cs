/*
 * Recomputes the staff commission records for one venue consumption order. Records already stored
 * under the bill code are deleted first. Each staff member on the timed items (GoodsType 3) then
 * gets one new record, which is saved through _StaffCommissionLogRepository. A matched commission
 * plan sets each record's amounts from a payment base, unless the staff entry carries a fixed
 * CommissionMoney. When SysArguments.ManyStaffCommissionWay is 1, every record is given the same
 * average amounts. Items of other types then have the payments rescaled to their share and written
 * into their PayContent text.
 */
namespace Luck.Garvetra.Application
{
    using Dapper;
    using Jiguang.JPush.Model;
    using Jiguang.JPush;
    using Luck.Common.Core;
    using Luck.Common.Extensions;
    using Luck.Common.Redis;
    using Luck.Common.Utility;
    using Luck.Server.Application;
    using Luck.Server.Domain;
    using Luck.Server.DTO;
    using Luck.TuyaIoT;
    using Luck.Utils.Printer;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Data;
    using Luck.Garvetra.Data.Enums;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.DTO;
    using Luck.Garvetra.SMS;
    using Luck.Weixin.Application;
    using MySql.Data.MySqlClient;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Transactions;
    using System.Web.Configuration;

    public partial class OrderTaskQueueService : BusinessService
    {
        
        
        /// <summary>
        /// 场地消费订单佣金计算
        /// </summary>
        /// <param name="model">订单</param>
        /// <param name="inputStaffs">点钟员工</param>
        /// <param name="inputDetails">消费记录</param>
        /// <param name="payments">支付记录</param>
        /// <param name="member">会员</param>
        public void VenueConsumeCalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<VenueOrderDetailInputDto> inputDetails, List<OrderPaymentDto> payments, MemCard member)
        {
            // Records already generated for this bill code are removed before anything is rebuilt,
            // so running the calculation again for the same order replaces its commission rows
            // instead of adding a second set.
            var staffCommissionLogList = new StaffCommissionLogService(_WorkContext).GetCommissionReportList(model.BillCode);
            if (staffCommissionLogList != null && staffCommissionLogList.Any())
            {
                foreach (var staffCommissionLog in staffCommissionLogList)
                {
                    //删除该订单已生成的佣金记录
                    _StaffCommissionLogRepository.Delete(staffCommissionLog);
                }
            }
            // Collects the timed-item records so that the even-split rule below can look at all of
            // them before any is saved.
            var staffCommissionLogs = new List<StaffCommissionLog>();//生成的佣金记录
            var _CommissionPlanService = new StaffCommissionPlanService(_WorkContext);//计算模版服务
            // Starts at 0 and, when the timed items are marked paid, takes the sum of the stored
            // payment rows for the venue. It is subtracted from the timed total when scaling the
            // current payments, and from the order amount when scaling them for the other goods.
            var discountMoney = default(decimal);
            #region 计算点钟员工佣金
            if (inputDetails != null)
            {
                // Timed items are the details with GoodsType 3; the rest of this section only runs
                // when at least one exists.
                var chargingGoods = inputDetails.Where(p => p.GoodsType == 3).ToList();
                if (chargingGoods.Count > 0)
                {
                    //一笔计时消费的订单金额总合
                    decimal totalMoney = chargingGoods.Sum(p => p.TotalMoney);
                    //一笔计时消费的订单会员折扣优惠总合
                    decimal discountMoneyAmount = chargingGoods.Sum(p => p.DiscountAmount);
                    //一笔计时消费的订单优惠券优惠总合
                    decimal couponMoneyAmount = chargingGoods.Sum(p => p.CouponAmount);
                    //一笔计时消费的订单实付金额总合
                    decimal payMoney = totalMoney - discountMoneyAmount - couponMoneyAmount;
                    List<OrderPayment> payAmounts = new List<OrderPayment>();
                    List<OrderPaymentDto> inputPayments = new List<OrderPaymentDto>();
                    // Only the first timed item decides whether earlier payments exist, and its
                    // IndustryObjectID selects the venue whose unfinished payment rows
                    // (OrderStatus 0) are loaded for this company.
                    if (chargingGoods[0].IsPay == 1)
                    {
                        payAmounts = _GarvetraDapperHelper.Instance.Get<OrderPayment>($"SELECT * FROM `tbl_order_payment` WHERE `CompID` = {_WorkContext.CompID} AND `IndustryObjectID` = '{MySqlHelper.EscapeString(chargingGoods[0].IndustryObjectID ?? string.Empty)}' AND `OrderStatus` = 0");//一笔计时消费的订单支付记录
                        discountMoney = payAmounts.Sum(p => p.PayAmount);
                    }
                    // When the earlier payments already cover the timed total, no current payment
                    // is added, and the base holds only the stored rows appended below.
                    if (totalMoney - discountMoney > 0)
                    {
                        foreach (var item in payments)
                        {
                            // Each payment is cut to the timed share of the order. For example,
                            // totalMoney 100, discountMoney 40, model.DiscountMoney 200 and a 150
                            // payment give 60 / 200 * 150 = 45. The scaled amounts go into copies,
                            // so the objects in payments keep their original amounts.
                            inputPayments.Add(new OrderPaymentDto
                            {
                                PaymentCode = item.PaymentCode,
                                PaymentName = item.PaymentName,
                                PayAmount = item.PayAmount > 0 ? (totalMoney - discountMoney) / model.DiscountMoney * item.PayAmount : 0,
                                PayContent = item.PayContent,
                                CreateTime = item.CreateTime,
                            });
                        }
                    }
                    // Stored payments are appended at their full amounts, so the commission base
                    // holds both the earlier and the current part of the timed charge.
                    foreach (var item in payAmounts)
                    {
                        OrderPaymentDto payModel = new OrderPaymentDto();
                        payModel.PaymentCode = item.PaymentCode;
                        payModel.PayAmount = item.PayAmount;
                        payModel.PayContent = item.PayContent;
                        payModel.CreateTime = item.CreateTime;
                        inputPayments.Add(payModel);
                    }
                    // Loads the plan list once, so that each staff member's plan lookup below only
                    // filters this list.
                    var commissionPlans = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID(10);//获取门店计算模版
                    var venueInfo = new VenueInfoService(_WorkContext).GetCacheList().Find(p => p.Id == chargingGoods[0].IndustryObjectID);//点钟商品
                    // Leaves the whole method, so the other goods below are skipped as well, after
                    // the old records have already been deleted.
                    if (venueInfo == null)
                    {
                        return;
                    }
                    if (inputStaffs != null)
                    {
                        foreach (var inputStaff in inputStaffs)
                        {
                            // Staff entries whose id does not resolve are skipped and get no
                            // record.
                            var staff = new StaffInfoService(_WorkContext).GetByID(inputStaff.StaffId);//佣金对应员工
                            if (staff == null)
                            {
                                continue;
                            }
                            // The plan is chosen from the list loaded above, using the
                            // operation-revenue model, the order's shop, the member's level, the
                            // staff class, and the venue and its region; it may come back null.
                            var commissionPlan = new StaffCommissionPlanService(_WorkContext).GetPlanByCondition(commissionPlans, ComissionModel.OperationRevenue, model.ShopID, member.LevelID, staff.ClassId, venueInfo.Id, venueInfo.RegionID);//获取会员对应计算模版
                            var staffCommissionLog = new StaffCommissionLog//佣金记录实体生成
                            {
                                Id = IdWorker.Current.nextId(),
                                GoodsID = "",
                                ClassID = staff.ClassId,
                                LevelID = member.LevelID,
                                OrderCode = model.BillCode,
                                StaffID = staff.Id,
                                ShopID = model.ShopID,
                                StaffType = 10,
                            };
                            // The four amounts start at zero, so a record with neither a fixed
                            // amount nor a plan is still saved with zero commission.
                            decimal money = 0, point = 0, other = 0, project = 0;
                            // A fixed amount entered for the staff member goes straight into
                            // Project and takes precedence over any plan.
                            if (inputStaff.CommissionMoney > 0)//如果佣金金额不为0
                            {
                                project = inputStaff.CommissionMoney;
                            }
                            else if (commissionPlan != null)
                            {
                                switch (commissionPlan.ComissionType)
                                {
                                    // With plan type 0, the base is split by payment code. Codes
                                    // 002 and 011 use the Money rate and code 003 uses the Point
                                    // rate. All other codes, plus the coupon total, use the Other
                                    // rate.
                                    case 0:
                                        if (inputPayments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                        {
                                            money = _CommissionPlanService.CaculateCommission(inputPayments.Where(p => p.PaymentCode == "002" || p.PaymentCode == "011").Sum(p => p.PayAmount), 1, commissionPlan.Money, commissionPlan.MoneyUnit);
                                        }
                                        if (inputPayments.Any(p => p.PaymentCode == "003"))
                                        {
                                            point = _CommissionPlanService.CaculateCommission(inputPayments.Where(p => p.PaymentCode == "003").Sum(p => p.PayAmount), 1, commissionPlan.Point, commissionPlan.PointUnit);
                                        }
                                        // The coupon total is part of the Other base even when no
                                        // payment has another code. For example, payments only
                                        // under 002 and a coupon of 10 still give Other a base of
                                        // 10.
                                        if (inputPayments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || couponMoneyAmount > 0)
                                        {
                                            decimal totalOther = inputPayments.Where(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003").Sum(p => p.PayAmount);//其他实际支付金额
                                            other = _CommissionPlanService.CaculateCommission(totalOther + couponMoneyAmount, 1, commissionPlan.Other, commissionPlan.OtherUnit);
                                        }
                                        break;
                                    // With plan type 1, the project rate is applied to payMoney,
                                    // the timed total less member discounts and coupons,
                                    // regardless of how it was paid.
                                    case 1:
                                        project = _CommissionPlanService.CaculateProjectCommission(payMoney, 1, commissionPlan.Project, commissionPlan.ProjectUnit);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            staffCommissionLog.Money = money;
                            staffCommissionLog.Point = point;
                            staffCommissionLog.Other = other;
                            staffCommissionLog.Project = project;


                            // CreateTime is assigned after Create so that each record keeps the
                            // order's time.
                            staffCommissionLog.Create(_WorkContext.User);
                            staffCommissionLog.CreateTime = model.CreateTime;
                            // The remark records the even-split mode when it is on and several
                            // staff share the order. Otherwise it is blank for a fixed amount, or
                            // says no matching plan was found when commissionPlan is null.
                            if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs.Count > 1)
                            {
                                staffCommissionLog.Remark = string.Format("{0}{1}，备注：{2}", "场地消费", "平均计算", inputStaff.Remark);
                            }
                            else
                            {
                                if (inputStaff.CommissionMoney > 0)
                                {
                                    staffCommissionLog.Remark = string.Format("{0}{1}，备注：{2}", "场地消费", string.Empty, inputStaff.Remark);
                                }
                                else
                                {
                                    staffCommissionLog.Remark = string.Format("{0}{1}，备注：{2}", "场地消费", commissionPlan != null ? "" : "：未找到匹配模版", inputStaff.Remark);
                                }
                            }
                            staffCommissionLogs.Add(staffCommissionLog);
                        }
                    }
                    // In even-split mode, the record with the largest total is divided by the
                    // number of records, and every record gets those same four amounts. For
                    // example, three records whose largest holds Money 30 and Project 0 each end
                    // up with Money 30 / 3 = 10 and Project 0.
                    if (SysArguments.ManyStaffCommissionWay == 1 && staffCommissionLogs.Count > 0)
                    {
                        var staffCommissionLog = staffCommissionLogs.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                        var money = default(decimal);
                        var point = default(decimal);
                        var other = default(decimal);
                        var project = default(decimal);

                        // Each component is divided separately and only when it is positive, so a
                        // zero or negative component becomes 0 on all records.
                        money = staffCommissionLog.Money > 0 ? Luck.Common.Utility.CommonUtil.Precision(staffCommissionLog.Money / staffCommissionLogs.Count, 5) : 0;
                        point = staffCommissionLog.Point > 0 ? Luck.Common.Utility.CommonUtil.Precision(staffCommissionLog.Point / staffCommissionLogs.Count, 5) : 0;
                        other = staffCommissionLog.Other > 0 ? Luck.Common.Utility.CommonUtil.Precision(staffCommissionLog.Other / staffCommissionLogs.Count, 5) : 0;
                        project = staffCommissionLog.Project > 0 ? Luck.Common.Utility.CommonUtil.Precision(staffCommissionLog.Project / staffCommissionLogs.Count, 5) : 0;
                        staffCommissionLogs.ForEach(p =>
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
                        // Without even-split mode, each record is saved with the amounts it was
                        // given above.
                        staffCommissionLogs.ForEach(p =>
                        {
                            _StaffCommissionLogRepository.Create(p);
                        });
                    }
                }

                #endregion

                #region 计算项目商品佣金
                var staffCommissionLogs1 = new List<StaffCommissionLog>();
                // The other goods are all details whose GoodsType is not 3. This part runs whether
                // or not there were timed items.
                var goodsList = inputDetails.Where(p => p.GoodsType != 3).ToList();
                var goodsPayAmounts = new List<OrderPaymentDto>();
                if (goodsList.Count > 0)
                {
                    foreach (var pay in payments)
                    {
                        // Each payment is scaled by the goods total over what remains of the order
                        // after the earlier venue payments. For example, goods 50, order 200,
                        // already paid 40 and a 160 payment give 50 / 160 * 160 = 50. The payment
                        // starts from its original value.
                        pay.PayAmount = goodsList.Sum(p => p.TotalMoney) == 0 ? 0 : goodsList.Sum(p => p.TotalMoney) / (model.DiscountMoney - discountMoney) * pay.PayAmount; //项目商品实际支付金额
                        goodsPayAmounts.Add(pay);
                    }
                }
                // Every goods item gets the name and scaled amount of each payment appended to its
                // PayContent, so two items and one payment give both items the same suffix. Each
                // payment's Remark is overwritten per item and ends with the last item's BillCode.
                goodsList.ForEach(p =>
                {
                    foreach (var pay in goodsPayAmounts)
                    {
                        pay.Remark = p.BillCode.ToString();
                        p.PayContent += string.Format("，{0}，{1}元", pay.PaymentName, pay.PayAmount);
                    }
                });
                if (inputStaffs != null)
                    if (inputStaffs.Any(p => p.CommissionMoney > 0))
                    {
                        foreach (var item in inputStaffs.Where(p => p.CommissionMoney > 0))
                        {
                            int number = 0; decimal totalMoney = 0;
                            // Fixed amounts are spread over this staff member's records in
                            // staffCommissionLogs1, using its existing totals as weights.
                            if (item.CommissionMoney > 0 && staffCommissionLogs1.Any())
                            {
                                totalMoney = staffCommissionLogs1.Where(p => p.StaffID == item.StaffId).Sum(p => p.Money + p.Point + p.Other + p.Project);
                                number = staffCommissionLogs1.Where(p => p.StaffID == item.StaffId).Count();
                                //佣金记录为空计算平均值
                                if (totalMoney == 0)
                                {
                                    //单个佣金
                                    var pjz = Luck.Common.Utility.CommonUtil.Precision(item.CommissionMoney / number, 5);
                                    int index = 0;
                                    staffCommissionLogs1.ForEach(p =>
                                    {
                                        if (p.StaffID == item.StaffId)
                                        {
                                            index++;
                                            p.Money = 0;
                                            p.Project = 0;
                                            p.Other = 0;
                                            if (index == number)
                                            {
                                                // The remainder absorbs any difference left by
                                                // Precision in pjz.
                                                p.Project = item.CommissionMoney - pjz * (number - 1);
                                            }
                                            else
                                            {
                                                p.Project = pjz;
                                            }
                                        }
                                    });
                                }
                                else
                                {
                                    int index = 0;
                                    decimal totalCommission = 0;
                                    staffCommissionLogs1.ForEach(p =>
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
                                                // Each record except the last gets CommissionMoney
                                                // times its share of totalMoney, and the last takes
                                                // what is left. For example, 90 over records worth
                                                // 20 and 40 gives 90 * 20 / 60 = 30, then 90 - 30 =
                                                // 60.
                                                p.Project = Luck.Common.Utility.CommonUtil.Precision(item.CommissionMoney * (p.Money + p.Point + p.Other + p.Project) / totalMoney, 5);
                                                totalCommission += p.Project;
                                            }
                                            // The components are cleared only after the share is
                                            // computed, because the line above reads them as the
                                            // record's weight.
                                            p.Money = 0;
                                            p.Point = 0;
                                            p.Other = 0;
                                        }
                                    });
                                }
                            }
                        }
                        // Stamps the creating user and the order's time on the goods records, with
                        // CreateTime set after Create as for the timed records.
                        staffCommissionLogs1.ForEach(p =>
                        {
                            p.Create(_WorkContext.User);
                            p.CreateTime = model.CreateTime;
                        });
                    }
                #endregion
            }
        }
    }
}
