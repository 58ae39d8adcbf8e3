/*
 * Turns a recharge-count order into member count cards and change logs, and computes the staff
 * commission logs for that order. CreateMemberCount handles one order detail: a plain detail
 * becomes one card, and a combo detail becomes one card per combo row. Every card, and every log
 * it gets, is saved through the repositories and also appended to lists the caller passes in.
 * CalculateStaffCommission first splits the order's net amount into shares by payment code. It
 * then merges the order-level staffs into each detail, matches a commission plan for each staff,
 * and fills Money, Point, Other and Project. Logs can be averaged across staffs, and logs of
 * staffs who were given a fixed CommissionMoney are held back until that amount has been spread
 * over them.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.LogStrategy;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Garvetra.SMS;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Garvetra.Application
{
    public partial class RechargeCountOrderService : BusinessService
    {
        /// <summary>
        /// Creates the count cards for one detail of orderInfo and returns ToResultJson(1,
        /// "000000") on success. It returns code 0 with an error code when a combo row or its goods
        /// record is missing. comboInfo is read only in the combo branch. Each new card and log is
        /// both saved and appended to the two lists.
        /// </summary>
        private ToResultJson CreateMemberCount(RechargeCountOrder orderInfo, RechargeCountDetail detail, CountComboInfo comboInfo, ref List<MemberCountCard> memberCountCardList, ref List<MemberCountChangeLog> memberCountChangeLogList)
        {
            // A plain (non-combo) detail copies its goods, price, count, expiry and limit flag
            // straight from the detail into one card.
            if (detail.IsCombo == 0)
            {
                var count = new MemberCountCard
                {
                    BillCode = orderInfo.BillCode,
                    CompID = orderInfo.CompID,
                    GoodsCode = detail.GoodsCode,
                    GoodsID = detail.GoodsID,
                    GoodsName = detail.GoodsName,
                    Id = IdWorker.Current.nextId(),
                    ItemPrice = detail.DiscountPrice,
                    MemID = orderInfo.MemID,
                    Number = detail.Number,
                    PassDate = detail.PassDate,
                    ShopID = orderInfo.ShopID,
                    TotalMoney = detail.TotalMoney,
                    TotalNum = detail.Number,
                    IsLimit = detail.IsLimit
                };
                count.Create(_WorkContext.User);
                _MemberCountCardRepository.Create(count);
                memberCountCardList.Add(count);
                // In this branch a change log is written only for limited cards. Combo cards below
                // always get one.
                if (count.IsLimit == 1)
                {
                    var countLog = new MemberCountChangeLog
                    {
                        Id = IdWorker.Current.nextId(),
                        BillCode = orderInfo.BillCode,
                        ChangeCount = count.Number,
                        ChangeInfo = I18n.T("会员充次入库"),
                        ChangeType = 1,
                        CompID = count.CompID,
                        CountID = count.Id,
                        StartCount = 0,
                        EndCount = count.Number,
                        GoodsID = count.GoodsID,
                        MemID = count.MemID,
                        ShopID = count.ShopID
                    };
                    countLog.Create(_WorkContext.User);
                    // Assigned after Create, so the log carries the order's creation time rather
                    // than any time Create may set.
                    countLog.CreateTime = orderInfo.CreateTime;
                    memberCountChangeLogList.Add(countLog);
                    _MemberCountChangeLogRepository.Create(countLog);
                }
            }
            else
            {
                // Loads the combo rows for comboInfo, limited to the current company. The goods
                // for all rows are then fetched in one query and matched in memory with Find.
                var comboDetails = _CountComboDetailRepository.Get(x => x.ComboID == comboInfo.Id && x.CompID == _WorkContext.CompID);
                var ids_NormalGoods = comboDetails.Select(p => p.GoodsID);
                var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && ids_NormalGoods.Contains(p.Id));
                foreach (var item in comboDetails)
                {
                    if (item == null)
                    {
                        // Returning here keeps the records already created for earlier rows, both
                        // in the lists and through the repositories.
                        return new ToResultJson(0, "300062");
                    }
                    var good = goods.Find(p => p.Id == item.GoodsID);
                    if (good == null)
                    {
                        return new ToResultJson(0, "300061");
                    }
                    var now = DateTime.Now;
                    long shotTime = 0;
                    // Works out the card's PassDate from the combo row. Types 1–3 add
                    // EffectiveValue years, months or days to the current time and convert the
                    // result with ToShortValue. Type 5 uses EffectiveValue as the stored value
                    // itself. Type 4 and any other type give 0.
                    switch (item.EffectiveType)
                    {
                        case 1:
                            shotTime = now.AddYears((int)item.EffectiveValue).ToShortValue();
                            break;
                        case 2:
                            shotTime = now.AddMonths((int)item.EffectiveValue).ToShortValue();
                            break;
                        case 3:
                            shotTime = now.AddDays(item.EffectiveValue).ToShortValue();
                            break;
                        case 4:
                            shotTime = 0;
                            break;
                        case 5:
                            shotTime = item.EffectiveValue;
                            break;
                        default:
                            shotTime = 0;
                            break;
                    }
                    // The combo card takes its name, code and price from the goods record, not
                    // from the detail. Number is the row's Qty times the number of combos bought,
                    // for example Qty 3 × detail.Number 2 = 6. A Qty of 0 or less gives 0.
                    var count = new MemberCountCard
                    {
                        BillCode = orderInfo.BillCode,
                        CompID = orderInfo.CompID,
                        GoodsCode = good.GoodsCode,
                        GoodsID = good.Id,
                        GoodsName = good.GoodsName,
                        Id = IdWorker.Current.nextId(),
                        ItemPrice = good.Price,
                        MemID = orderInfo.MemID,
                        Number = item.Qty > 0 ? item.Qty * detail.Number : 0,
                        PassDate = shotTime,
                        ShopID = orderInfo.ShopID,
                        TotalMoney = good.Price,
                        TotalNum = item.Qty > 0 ? item.Qty * detail.Number : 0,
                        IsLimit = item.Qty == -99 ? (byte)0 : detail.IsLimit,
                        IsCombo = 1
                    };
                    count.Create(_WorkContext.User);
                    _MemberCountCardRepository.Create(count);
                    memberCountCardList.Add(count);

                    var countLog = new MemberCountChangeLog
                    {
                        Id = IdWorker.Current.nextId(),
                        BillCode = orderInfo.BillCode,
                        ChangeCount = count.Number,
                        ChangeInfo = I18n.T("会员充次入库"),
                        ChangeType = 1,
                        CompID = count.CompID,
                        CountID = count.Id,
                        StartCount = 0,
                        EndCount = count.Number,
                        GoodsID = count.GoodsID,
                        MemID = count.MemID,
                        ShopID = count.ShopID
                    };
                    countLog.Create(_WorkContext.User);
                    countLog.CreateTime = orderInfo.CreateTime;
                    memberCountChangeLogList.Add(countLog);
                    _MemberCountChangeLogRepository.Create(countLog);
                }
            }
            return new ToResultJson(1, "000000");
        }
        /// <summary>
        /// 计算充次订单员工提成
        /// </summary> 
        private void CalculateStaffCommission(RechargeCountOrder model, List<OrderStaffCommissionDto> inputStaffs, List<MemRechargeCountDetailDto> inputDetails, List<OrderPaymentDto> payments, MemCard member)
        {
            // Loads the company's recharge-count plans once. Every staff/detail pair is later
            // matched against this list by GetPlanByCondition.
            var planList = new StaffCommissionPlanService(_WorkContext).GetRechargeCountPlanByCompID();
            var _StaffInfoService = new StaffInfoService(_WorkContext);
            var _CommissionPlanService = new StaffCommissionPlanService(_WorkContext);

            decimal moneyPrencent = 0;
            decimal pointPrencent = 0;
            decimal otherPrencent = 0;//卡券或其它支付方式占比

            // The net amount is DiscountMoney minus the activity, zero, single and coupon amounts.
            // The shares are only computed when it is positive, which also avoids dividing by
            // zero. Otherwise all three shares stay 0.
            if (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount > 0)
            {
                if (payments.Any(p => p.PaymentCode == "002"))
                {
                    // Worked example: net 200 with a "002" payment of 150 gives a share of 0.75
                    // (rounded to 4 places). A "003" payment of 50 would give 0.25.
                    moneyPrencent = CommonUtil.Precision(payments.FirstOrDefault(p => p.PaymentCode == "002").PayAmount / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 4);
                }
                if (payments.Any(p => p.PaymentCode == "003"))
                {
                    pointPrencent = CommonUtil.Precision(payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 4);
                }
                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "003"))
                {
                    // The share for every other payment code is whatever remains. In the example
                    // above it would be 1 − 0.75 − 0.25 = 0.
                    otherPrencent = 1 - moneyPrencent - pointPrencent;
                }
            }
            List<StaffCommissionLog> staffCommissionLogs = new List<StaffCommissionLog>();

            // Handles each detail on its own. Logs from staffs with a fixed CommissionMoney are
            // collected into staffCommissionLogs and saved only after every detail is done.
            inputDetails.ForEach(o =>
            {
                List<StaffCommissionLog> staffCommissionLogList = new List<StaffCommissionLog>();
                // Adds each order-level staff to this detail's Staffs unless a staff with the same
                // StaffId is already there. This changes the caller's detail objects.
                if (inputStaffs != null && inputStaffs.Any())
                {
                    if (o.Staffs == null)
                    {
                        o.Staffs = new List<OrderStaffCommissionDto>();
                    }
                    foreach (var item in inputStaffs)
                    {
                        if (!o.Staffs.Any(p => p.StaffId == item.StaffId))
                        {
                            o.Staffs.Add(new OrderStaffCommissionDto
                            {
                                StaffId = item.StaffId,
                                Remark = item.Remark,
                            });
                        }
                    }
                }
                if (o.Staffs != null && o.Staffs.Any())
                {
                    foreach (var staff in o.Staffs)
                    {
                        var staffInfo = _StaffInfoService.GetByID(staff.StaffId);

                        var staffCommissionLog = new StaffCommissionLog();
                        staffCommissionLog.Id = IdWorker.Current.nextId();
                        staffCommissionLog.GoodsID = o.GoodsID;
                        staffCommissionLog.ClassID = staffInfo.ClassId;
                        staffCommissionLog.LevelID = member.LevelID;
                        staffCommissionLog.OrderCode = model.BillCode;
                        staffCommissionLog.StaffID = staffInfo.Id;
                        // Combo details use the Combo commission model and other details use
                        // CountService. This choice also decides which plans GetPlanByCondition
                        // can match.
                        staffCommissionLog.StaffType = (int)(o.IsCombo == 1 ? ComissionModel.Combo : ComissionModel.CountService);
                        staffCommissionLog.ShopID = model.ShopID;
                        var goodsClass = "";
                        string typeName = I18n.T("会员充次");
                        if (o.IsCombo != 1)
                        {
                            // Goods class is looked up only for non-combo details. The goods must
                            // exist, belong to the company, and be neither deleted nor a gift. For
                            // combos goodsClass stays empty.
                            goodsClass = _GoodsInfoRepository.Single(p => p.Id == o.GoodsID && p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsGift == 0).GoodsClass;
                        }
                        var commissionPlan = _CommissionPlanService.GetPlanByCondition(planList,
                             (ComissionModel)staffCommissionLog.StaffType,
                             model.ShopID, member.LevelID,
                              staffInfo.ClassId, o.GoodsID, goodsClass);

                        decimal money = 0;
                        decimal point = 0;
                        decimal other = 0;
                        decimal project = 0;

                        // Commission is based on the detail's total minus its discount amount,
                        // together with the detail's Number.
                        var BuyPrice = o.TotalMoney - o.DiscountAmount;
                        // A positive CommissionMoney entered for the staff goes straight into
                        // Project, and the plan is not consulted. Without a matching plan, all
                        // four amounts stay 0.
                        if (staff.CommissionMoney > 0)
                        {
                            project = staff.CommissionMoney;
                        }
                        else if (commissionPlan != null)
                        {
                            switch ((ComissionType)commissionPlan.ComissionType)
                            {
                                // MultiMethod works out a separate commission for each payment
                                // share present, applying BuyPrice × share to the plan's rate and
                                // unit. The Other part is also computed when the detail has a
                                // coupon amount.
                                case ComissionType.MultiMethod:
                                    if (payments.Any(p => p.PaymentCode == "002"))
                                    {
                                        money = _CommissionPlanService.CaculateCommission(BuyPrice * moneyPrencent, o.Number, commissionPlan.Money, commissionPlan.MoneyUnit);
                                    }
                                    if (payments.Any(p => p.PaymentCode == "003"))
                                    {
                                        point = _CommissionPlanService.CaculateCommission(BuyPrice * pointPrencent, o.Number, commissionPlan.Point, commissionPlan.PointUnit);
                                    }
                                    if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "003") || o.CouponAmount > 0)
                                    {
                                        other = _CommissionPlanService.CaculateCommission(BuyPrice * otherPrencent, o.Number, commissionPlan.Other, commissionPlan.OtherUnit);
                                    }
                                    break;
                                case ComissionType.GroupMethod:
                                    // GroupMethod produces a single Project commission from the
                                    // full BuyPrice.
                                    project = _CommissionPlanService.CaculateProjectCommission(BuyPrice, o.Number, commissionPlan.Project, commissionPlan.ProjectUnit);
                                    break;
                                default:
                                    break;
                            }
                        }
                        staffCommissionLog.Money = money;
                        staffCommissionLog.Point = point;
                        staffCommissionLog.Other = other;
                        staffCommissionLog.Project = project;
                        staffCommissionLog.Create(_WorkContext.User);
                        // With ManyStaffCommissionWay 1 and more than one order-level staff, the
                        // remark marks the entry as averaged. Otherwise the remark notes when no
                        // plan matched, unless a fixed amount was given.
                        if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs != null && inputStaffs.Count > 1)
                            staffCommissionLog.Remark = $"{typeName}平均计算，备注：{staff.Remark}";
                        else
                        {
                            if (staff.CommissionMoney > 0)
                                staffCommissionLog.Remark = $"{typeName}，备注：{staff.Remark}";
                            else
                                staffCommissionLog.Remark = $"{typeName}{(commissionPlan != null ? "" : "：未找到匹配模版")}，备注：{staff.Remark}";
                        }


                        staffCommissionLogList.Add(staffCommissionLog);
                    }
                    // Averaging mode takes the log with the largest total and divides each of its
                    // four amounts by the number of logs, to 5 places. Every log for this detail
                    // then gets those same values. Example: three logs where the largest has Money
                    // 90 gives Money 30 on each.
                    if (SysArguments.ManyStaffCommissionWay == 1 && staffCommissionLogList.Count > 0)
                    {
                        var _staffCommissionLog = staffCommissionLogList.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                        var money = decimal.Zero;
                        var point = decimal.Zero;
                        var other = decimal.Zero;
                        var project = decimal.Zero;
                        money = _staffCommissionLog.Money > 0 ? CommonUtil.Precision(_staffCommissionLog.Money / staffCommissionLogList.Count, 5) : 0;
                        point = _staffCommissionLog.Point > 0 ? CommonUtil.Precision(_staffCommissionLog.Point / staffCommissionLogList.Count, 5) : 0;
                        other = _staffCommissionLog.Other > 0 ? CommonUtil.Precision(_staffCommissionLog.Other / staffCommissionLogList.Count, 5) : 0;
                        project = _staffCommissionLog.Project > 0 ? CommonUtil.Precision(_staffCommissionLog.Project / staffCommissionLogList.Count, 5) : 0;


                        staffCommissionLogList.ForEach(p =>
                        {
                            p.Money = money;
                            p.Point = point;
                            p.Other = other;
                            p.Project = project;
                            // A log is saved immediately only if its staff has no fixed
                            // CommissionMoney among the order-level staffs. Otherwise it is held
                            // back for the redistribution below.
                            if (inputStaffs == null || !inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                                _StaffCommissionLogRepository.Create(p);
                            else
                                staffCommissionLogs.Add(p);
                        });
                    }
                    else
                    {
                        // Without averaging, each staff keeps its own computed amounts, and the
                        // same save-or-defer rule applies.
                        staffCommissionLogList.ForEach(p =>
                        {
                            if (inputStaffs == null || !inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                                _StaffCommissionLogRepository.Create(p);
                            else
                                staffCommissionLogs.Add(p);
                        });
                    }

                }
            });
            // For each staff with a fixed CommissionMoney, the amount is spread over that staff's
            // held-back logs as Project. The last log absorbs the rounding remainder, so the parts
            // add up exactly to CommissionMoney.
            if (inputStaffs != null)
            {
                if (inputStaffs.Any(p => p.CommissionMoney > 0))
                {
                    foreach (var item in inputStaffs.Where(p => p.CommissionMoney > 0))
                    {
                        if (item.CommissionMoney > 0)
                        {
                            var totalMoney = staffCommissionLogs.Where(p => p.StaffID == item.StaffId).Sum(p => p.Money + p.Point + p.Other + p.Project);
                            var number = staffCommissionLogs.Where(p => p.StaffID == item.StaffId).Count();
                            var index = 0;
                            if (totalMoney == 0)
                            {
                                // When the held-back logs total zero, the amount is split evenly.
                                // Example: 100 over 3 logs gives 33.33333, 33.33333 and 100 −
                                // 66.66666 = 33.33334.
                                var pjz = CommonUtil.Precision(item.CommissionMoney / number, 5);
                                staffCommissionLogs.ForEach(p =>
                                {
                                    if (p.StaffID == item.StaffId)
                                    {
                                        index++;
                                        p.Money = 0; p.Project = 0; p.Other = 0;
                                        if (index == number)
                                            p.Project = item.CommissionMoney - (pjz * (number - 1));
                                        else
                                            p.Project = pjz;
                                    }
                                });
                            }
                            else
                            {
                                var totalCommission = 0.0m;
                                staffCommissionLogs.ForEach(p =>
                                {
                                    if (p.StaffID == item.StaffId)
                                    {
                                        index++;
                                        if (index == number)
                                            p.Project = item.CommissionMoney - totalCommission;
                                        else
                                        {
                                            // Otherwise each log's share is proportional to its
                                            // computed total, which is read before Project is
                                            // overwritten. Example: 100 over totals 10, 20 and 30
                                            // (sum 60) gives 16.66667, then 33.33333, and the last
                                            // gets 100 − 50 = 50.
                                            p.Project = CommonUtil.Precision(item.CommissionMoney * (p.Money + p.Point + p.Other + p.Project) / totalMoney, 5);
                                            totalCommission += p.Project;
                                        }
                                        p.Money = 0; p.Point = 0; p.Other = 0;
                                    }
                                });
                            }
                        }
                    }
                    // All held-back logs are saved only here, after redistribution. They are not
                    // saved when no order-level staff has a positive CommissionMoney.
                    staffCommissionLogs.ForEach(p =>
                    {
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
            }
        }
    }
}
