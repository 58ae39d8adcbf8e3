/*
 * Works out and stores per-staff commission records for one goods-consumption order. It first
 * derives what share of the order's net amount was paid through payment codes 002/011, code 003
 * and any other code. It then walks each order detail, attaches the order-level staff to it, finds
 * a matching commission plan for each staff and fills a StaffCommissionLog with money, point,
 * other and project amounts. Depending on SysArguments.ManyStaffCommissionWay, the logs of one
 * detail may be evened out across its staff. Logs of staff who were given a manual amount at order
 * level are held back in a shared list and saved only at the end, after that amount is spread over
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Core;
using Luck.Common.Utility;
using Luck.Garvetra.CacheStrategy;
using Luck.Server.DTO;
using Luck.Garvetra.Data;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class OrderTaskQueueService : BusinessService
    {
        /// <summary>
        /// 商品消费保存员工提成
        /// </summary>
        /// <param name="model"></param>
        /// <param name="inputStaffs"></param>
        /// <param name="inputDetails"></param>
        /// <param name="payments"></param>
        /// <param name="member"></param>
        public void GoodsConsumeCalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<ConsumeOrderDetailInputDto> inputDetails, List<OrderPaymentDto> payments, MemCard member)
        {
            // The plan set is loaded once per order and passed to GetPlanByCondition for every
            // detail and staff below.
            var plans = new StaffCommissionPlanService(_WorkContext).GetGoodsConsumePlanByCompID();

            #region 计算现金支付占比、储值支付占比、其他支付占比
            var StaffInfoService = new StaffInfoService(_WorkContext);
            var StaffCommissionPlanService = new StaffCommissionPlanService(_WorkContext);
            // The three shares start at zero and stay zero when the net amount below is not
            // positive, so the fee-based commissions are then computed on a zero base.
            var currencyPiane = 0M;
            var cardPiane = 0M;
            var otherPiane = 0M;

            // The net base is DiscountMoney less the activity, zero, single and coupon amounts,
            // and the same expression is repeated as the divisor. Example: 100 - 10 - 0 - 0 - 10 =
            // 80.
            if ((model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount) > 0)
            {
                if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                {
                    // All payments with code 002 or 011 are summed before dividing. Example: 40 +
                    // 20 over a base of 80 gives 0.75.
                    currencyPiane = CommonUtil.Precision(payments.Where(p => p.PaymentCode == "002" || p.PaymentCode == "011").Sum(p => p.PayAmount) / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 5);//实收按照商品比例占付款
                }
                if (payments.Any(p => p.PaymentCode == "003"))
                {
                    // Only the first payment with code 003 is taken, not a sum of all of them.
                    // Example: 20 over a base of 80 gives 0.25.
                    cardPiane = CommonUtil.Precision(payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 5);//实收按照商品比例占付款
                }
                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003"))
                {
                    // The other share is the remainder rather than its own sum, and it is set only
                    // when a payment with some other code exists. With the 0.75 and 0.25 above it
                    // becomes 0.
                    otherPiane = 1 - currencyPiane - cardPiane;
                }
            }
            #endregion

            // Holds logs that are not saved inside the detail loop because their staff has an
            // order-level manual CommissionMoney; they are adjusted and saved in the last region.
            var list = new List<StaffCommissionLog>();

            var staffGoodsMoneys = new List<StaffGoodsMoney>();

            foreach (var item in inputDetails)
            {
                // rechargeMoney is filled only for count-card details with a MemberCountCardID and
                // is the base for count-card project commission; for every other detail it stays
                // 0.
                decimal rechargeMoney = 0;
                List<StaffCommissionLog> baseLogs;

                if (item.GoodsType == (int)OrderDetailGoodsTypeEnum.CountCard && !string.IsNullOrWhiteSpace(item.MemberCountCardID))
                {
                    var memberCountCard = _MemberCountCardRepository.Single(it => it.Id == item.MemberCountCardID && it.CompID == _WorkContext.CompID, true);

                    if (memberCountCard != null)
                    {
                        // The member count card's ItemPrice is preferred; if the card is missing
                        // or its price is not positive, the goods' Price is used instead.
                        rechargeMoney = memberCountCard.ItemPrice;
                    }
                    if (rechargeMoney <= 0)
                    {
                        var goodsInfo = _GoodsInfoRepository.Single(it => it.Id == item.GoodsID && it.CompID == _WorkContext.CompID, true);

                        if (goodsInfo != null)
                        {
                            rechargeMoney = goodsInfo.Price;
                        }
                    }

                    // The unit price is scaled by quantity. Example: ItemPrice 0, goods Price 50
                    // and Number 2 give 100; if neither record is found, the value stays 0.
                    rechargeMoney = rechargeMoney * item.Number;
                }

                #region 计算员工提成

                // baseLogs is rebuilt for each detail, so the averaging step below only sees the
                // staff of this detail.
                baseLogs = new List<StaffCommissionLog>();

                //员工自动赋值为开单员工
                if (inputStaffs != null && inputStaffs.Any())
                {
                    // The detail's own Staffs list is changed in place. Each order-level staff
                    // missing from it (compared by StaffId) is appended, so a staff listed both
                    // ways appears once and keeps the detail-level entry.
                    if (item.Staffs == null)
                    {
                        item.Staffs = new List<OrderStaffCommissionDto>();
                    }
                    foreach (var staff in inputStaffs)
                    {
                        if (!item.Staffs.Any(p => p.StaffId == staff.StaffId))
                        {
                            // Appended entries copy only StaffId, Remark and the detail's id, so
                            // their CommissionMoney and AssignType keep their defaults and they go
                            // down the plan path below.
                            item.Staffs.Add(new OrderStaffCommissionDto() { StaffId = staff.StaffId, Remark = staff.Remark, OrderDetailID = item.OrderDetailID });
                        }
                    }
                }

                //计算员工提成
                if (item.Staffs != null && item.Staffs.Any())
                {
                    foreach (var staff in item.Staffs)
                    {
                        // The staff record must exist, since its ClassId and Id are read directly.
                        // member must also be non-null, because its LevelID is read for every log.
                        var staffInfo = StaffInfoService.GetByID(staff.StaffId);

                        var log = new StaffCommissionLog
                        {
                            Id = IdWorker.Current.nextId(),
                            GoodsID = item.GoodsID,
                            ClassID = staffInfo.ClassId,
                            LevelID = member.LevelID,
                            OrderCode = model.BillCode,
                            StaffID = staffInfo.Id,
                            ShopID = model.ShopID,
                            SpecsId = item.SpecsId,
                            OrderDetailID = staff.OrderDetailID
                        };

                        var remark = string.Empty;

                        // The goods type picks both the commission model used for plan matching
                        // and the label that starts the remark.
                        switch ((OrderDetailGoodsTypeEnum)item.GoodsType)
                        {
                            case OrderDetailGoodsTypeEnum.CountCard:
                                log.StaffType = (int)ComissionModel.ConsumeProject;
                                remark = I18n.T("计次消费", "zh_CN");
                                break;
                            case OrderDetailGoodsTypeEnum.Collocation:
                                log.StaffType = (int)ComissionModel.ConsumeCombo;
                                remark = I18n.T("套餐消费", "zh_CN");
                                break;
                            default:
                                log.StaffType = (int)ComissionModel.ConsumeGoods;
                                remark = I18n.T("商品消费", "zh_CN");
                                break;
                        }
                        var goodsType = string.Empty;
                        var addComissionBase = new AddInComissionBaseDto();

                        // Collocation details skip the goods lookup, so they are matched with an
                        // empty goods class and no XPrice.
                        if (item.GoodsType != (int)OrderDetailGoodsTypeEnum.Collocation)
                        {
                            // Only non-gift goods are matched here; for a gift the class stays
                            // empty and XPrice is not set.
                            var goodsInfo = _GoodsInfoRepository.Single(p => p.Id == item.GoodsID && p.CompID == _WorkContext.CompID && p.IsGift == 0, false);

                            if (goodsInfo != null)
                            {
                                goodsType = goodsInfo.GoodsClass;
                                // For goods with SpecsType 1, XPrice comes from the spec matching
                                // the detail's SpecsId; otherwise it comes from the goods record.
                                // It travels in addComissionBase, which is passed on only in the
                                // default goods path with commission type 1.
                                if (goodsInfo.SpecsType == 1)//商品规格
                                {
                                    var goodsSpecs = _GoodsSpecsRepository.Single(x => x.CompID == _WorkContext.CompID && x.GoodsId == item.GoodsID && x.Id == item.SpecsId, false);
                                    if (goodsSpecs != null)
                                    {
                                        addComissionBase.XPrice = goodsSpecs.XPrice;
                                    }
                                }
                                else
                                {
                                    addComissionBase.XPrice = goodsInfo.XPrice;
                                }
                            }
                        }

                        // StaffType was set just above, so the plan lookup uses the same
                        // commission model that the log records.
                        var plan = StaffCommissionPlanService.GetPlanByCondition(plans, (ComissionModel)log.StaffType, model.ShopID, member.LevelID, staffInfo.ClassId, item.GoodsID, goodsType);

                        //消费金额要减去优惠金额
                        var fee = item.TotalMoney - item.DiscountAmount - item.CouponAmount;

                        // These four buckets remain 0 unless a branch below fills them, for
                        // example when no plan matches or the commission type is neither 0 nor 1.
                        decimal money = 0;
                        decimal point = 0;
                        decimal other = 0;
                        decimal project = 0;

                        // A detail-level CommissionMoney above zero takes priority over any plan
                        // and is stored whole as the project commission.
                        if (staff.CommissionMoney > 0)
                        {
                            project = staff.CommissionMoney;
                        }
                        else if (plan != null)
                        {
                            switch ((OrderDetailGoodsTypeEnum)item.GoodsType)
                            {
                                // Count-card commission uses rechargeMoney, not fee, as its base.
                                // AssignType 1 selects the plan's assigned project rate and unit
                                // instead of the regular ones.
                                case OrderDetailGoodsTypeEnum.CountCard:
                                    decimal finalMoney = 0;//最终计算提成的值
                                    int finalUnit = 0;//最终计算提成值的单位
                                    if (staff.AssignType == 1)
                                    {
                                        finalMoney = plan.AssignProject;
                                        finalUnit = plan.AssignProjectUnit;
                                    }
                                    else
                                    {
                                        finalMoney = plan.Project;
                                        finalUnit = plan.ProjectUnit;
                                    }
                                    project = StaffCommissionPlanService.CaculateProjectCommission(rechargeMoney, item.Number, finalMoney, finalUnit);
                                    break;
                                case OrderDetailGoodsTypeEnum.Collocation:
                                    if (staff.AssignType == 1)
                                    {
                                        // Type 0 splits the net fee by payment shares and computes
                                        // money, point and other separately, each with its own
                                        // rate and unit. Type 1 computes one project amount on the
                                        // whole fee.
                                        switch (plan.AssignComissionType)
                                        {
                                            case 0:
                                                if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                                {
                                                    // Example: a fee of 170 and a currencyPiane of 0.75
                                                    // give a base of 127.5 for the money commission.
                                                    money = StaffCommissionPlanService.CaculateCommission(fee * currencyPiane, item.Number, plan.AssignMoney, plan.AssignMoneyUnit);
                                                }

                                                if (payments.Any(p => p.PaymentCode == "003"))
                                                {
                                                    point = StaffCommissionPlanService.CaculateCommission(fee * cardPiane, item.Number, plan.AssignPoint, plan.AssignPointUnit);
                                                }

                                                // The other bucket is also computed when the detail
                                                // has a coupon amount, even with no other payment
                                                // code. Its base still uses otherPiane, which may be
                                                // 0.
                                                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || item.CouponAmount > 0)
                                                {
                                                    other = StaffCommissionPlanService.CaculateCommission(fee * otherPiane, item.Number, plan.AssignOther, plan.AssignOtherUnit);
                                                }
                                                break;

                                            case 1:
                                                // Collocation details do not pass addComissionBase,
                                                // so the commission base and cost deduction are not
                                                // applied to them.
                                                project = StaffCommissionPlanService.CaculateProjectCommission(fee, item.Number, plan.AssignProject, plan.AssignProjectUnit);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Without an assigned type, the plan's regular rates are
                                        // used, with the same split as in the assigned branch
                                        // above.
                                        switch (plan.ComissionType)
                                        {
                                            case 0:

                                                if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                                {
                                                    money = StaffCommissionPlanService.CaculateCommission(fee * currencyPiane, item.Number, plan.Money, plan.MoneyUnit);
                                                }

                                                if (payments.Any(p => p.PaymentCode == "003"))
                                                {
                                                    point = StaffCommissionPlanService.CaculateCommission(fee * cardPiane, item.Number, plan.Point, plan.PointUnit);
                                                }

                                                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || item.CouponAmount > 0)
                                                {
                                                    other = StaffCommissionPlanService.CaculateCommission(fee * otherPiane, item.Number, plan.Other, plan.OtherUnit);
                                                }
                                                break;

                                            case 1:
                                                project = StaffCommissionPlanService.CaculateProjectCommission(fee, item.Number, plan.Project, plan.ProjectUnit);
                                                break;
                                        }
                                    }
                                    break;
                                default:
                                    if (staff.AssignType == 1)
                                    {
                                        switch (plan.AssignComissionType)
                                        {
                                            case 0:
                                                if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                                {
                                                    money = StaffCommissionPlanService.CaculateCommission(fee * currencyPiane, item.Number, plan.AssignMoney, plan.AssignMoneyUnit);
                                                }

                                                if (payments.Any(p => p.PaymentCode == "003"))
                                                {
                                                    point = StaffCommissionPlanService.CaculateCommission(fee * cardPiane, item.Number, plan.AssignPoint, plan.AssignPointUnit);
                                                }

                                                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || item.CouponAmount > 0)
                                                {
                                                    other = StaffCommissionPlanService.CaculateCommission(fee * otherPiane, item.Number, plan.AssignOther, plan.AssignOtherUnit);
                                                }
                                                break;

                                            case 1:
                                                // Only this path and its regular twin below pass
                                                // addComissionBase. They fill it with the plan's
                                                // commission base and cost deduction, mark it valid,
                                                // and send it alongside the XPrice found earlier.
                                                addComissionBase.ComissionBase = plan.AssignComissionBase;
                                                addComissionBase.DeductCosts = plan.AssignDeductCosts;
                                                addComissionBase.DeductCostsUnit = plan.AssignDeductCostsUnit;
                                                addComissionBase.IsValid = true;
                                                project = StaffCommissionPlanService.CaculateProjectCommission(fee, item.Number, plan.AssignProject, plan.AssignProjectUnit, addComissionBase);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        switch (plan.ComissionType)
                                        {
                                            case 0:
                                                if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                                {
                                                    money = StaffCommissionPlanService.CaculateCommission(fee * currencyPiane, item.Number, plan.Money, plan.MoneyUnit);
                                                }

                                                if (payments.Any(p => p.PaymentCode == "003"))
                                                {
                                                    point = StaffCommissionPlanService.CaculateCommission(fee * cardPiane, item.Number, plan.Point, plan.PointUnit);
                                                }

                                                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || item.CouponAmount > 0)
                                                {
                                                    other = StaffCommissionPlanService.CaculateCommission(fee * otherPiane, item.Number, plan.Other, plan.OtherUnit);
                                                }
                                                break;

                                            case 1:

                                                // Same as the assigned case above, but with the
                                                // plan's regular base and cost settings.
                                                addComissionBase.ComissionBase = plan.ComissionBase;
                                                addComissionBase.DeductCosts = plan.DeductCosts;
                                                addComissionBase.DeductCostsUnit = plan.DeductCostsUnit;
                                                addComissionBase.IsValid = true;
                                                project = StaffCommissionPlanService.CaculateProjectCommission(fee, item.Number, plan.Project, plan.ProjectUnit, addComissionBase);
                                                break;
                                        }
                                    }
                                    break;
                            }
                        }

                        log.Money = money;
                        log.Point = point;
                        log.Other = other;
                        log.Project = project;

                        log.Other = other;
                        log.Project = project;

                        log.AssignType = staff.AssignType;

                        // On paths other than goods project commission, the base fields copied
                        // here are those left in the freshly created AddInComissionBaseDto.
                        if (addComissionBase != null)
                        {
                            log.ComissionBase = addComissionBase.ComissionBase;
                            log.DeductCosts = addComissionBase.DeductCosts;
                            log.DeductCostsUnit = addComissionBase.DeductCostsUnit;
                        }

                        log.Create(_WorkContext.User);
                        // CreateTime is set after Create, so whatever Create assigns, the log ends
                        // up carrying the order's creation time.
                        log.CreateTime = model.CreateTime;

                        if (staff.AssignType == 1)
                        {
                            // This prefix is written back into the staff entry itself, not only
                            // into the log remark.
                            staff.Remark = "(指定提成)" + staff.Remark;
                        }

                        //如果员工提成计算方式为均分并且员工大于1人则备注平均计算
                        if (SysArguments.ManyStaffCommissionWay == 1 && item.Staffs.Count > 1)
                        {
                            // Averaging is noted only when more than one staff shares the detail;
                            // a staff's own manual amount gets no extra label.
                            log.Remark = string.Format("{0}{1}，备注：{2}", remark, "平均计算", staff.Remark);
                        }
                        else if (staff.CommissionMoney > 0)
                        {
                            log.Remark = string.Format("{0}{1}，备注：{2}", remark, string.Empty, staff.Remark);
                        }
                        else
                        {
                            // When any order-level staff has a manual amount and no plan matched,
                            // the remark marks manual commission; otherwise a missing plan is
                            // noted as no matching template.
                            if (inputStaffs != null && inputStaffs.Any(p => p.CommissionMoney > 0))
                            {
                                log.Remark = string.Format("{0}{1}，备注：{2}", remark, plan != null ? "" : "：手动提成", staff.Remark);
                            }
                            else
                            {
                                log.Remark = string.Format("{0}{1}，备注：{2}", remark, plan != null ? "" : "：未找到匹配模版", staff.Remark);
                            }
                        }

                        baseLogs.Add(log);

                        var staffGoodsMoney = new StaffGoodsMoney { GoodsID = item.GoodsID, StaffMoney = log.Money + log.Point + log.Other + log.Project };

                        staffGoodsMoneys.Add(staffGoodsMoney);
                    }

                    //如果员工提成计算方式为均分员工提成则将提成统一并保存
                    if (SysArguments.ManyStaffCommissionWay == 1 && baseLogs.Count > 0)
                    {
                        // Averaging takes the staff log with the largest total, divides each of
                        // its four parts by the number of logs, and gives every staff the same
                        // values. Example: three staff whose largest log has Money 30 and Project
                        // 0 each get Money 10 and Project 0.
                        var maxLog = baseLogs.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                        decimal money = 0;
                        decimal point = 0;
                        decimal other = 0;
                        decimal project = 0;

                        // Only positive parts are divided; a zero or negative part becomes 0.
                        money = maxLog.Money > 0 ? CommonUtil.Precision(maxLog.Money / baseLogs.Count, 5) : 0;
                        point = maxLog.Point > 0 ? CommonUtil.Precision(maxLog.Point / baseLogs.Count, 5) : 0;
                        other = maxLog.Other > 0 ? CommonUtil.Precision(maxLog.Other / baseLogs.Count, 5) : 0;
                        project = maxLog.Project > 0 ? CommonUtil.Precision(maxLog.Project / baseLogs.Count, 5) : 0;

                        baseLogs.ForEach(p =>
                        {
                            p.Money = money;
                            p.Point = point;
                            p.Other = other;
                            p.Project = project;

                            //若有手动提成，则不需保存并在后面汇总保存
                            if (inputStaffs == null || !inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                            {
                                // Logs are saved immediately unless their staff has an order-level
                                // manual amount; a detail-level CommissionMoney alone does not
                                // defer a log.
                                _StaffCommissionLogRepository.Create(p);
                            }
                            else
                            {
                                // Deferred logs keep their computed values, which serve as weights
                                // for the manual split later.
                                list.Add(p);
                            }
                        });
                    }
                    else
                    {
                        baseLogs.ForEach(p =>
                        {
                            //若有手动提成，则不需保存并在后面汇总保存
                            if (inputStaffs == null || !inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                            {
                                _StaffCommissionLogRepository.Create(p);
                            }
                            else
                            {
                                list.Add(p);
                            }
                        });
                    }
                }
                #endregion
            }

            #region 处理手动提成
            // This runs after all details, so each manual amount is spread over that staff's logs
            // across the whole order.
            if (inputStaffs != null)
            {
                if (inputStaffs.Any(p => p.CommissionMoney > 0))
                {
                    foreach (var add in inputStaffs.Where(p => p.CommissionMoney > 0))
                    {
                        #region 手动提成免除项目提成处理
                        if (add.CommissionMoney > 0)
                        {
                            var index = 0;
                            // totalMoney and num cover only this staff's deferred logs in list.
                            var totalMoney = list.Where(p => p.StaffID == add.StaffId).Sum(p => p.Money + p.Point + p.Other + p.Project);
                            var num = list.Where(p => p.StaffID == add.StaffId).Count();

                            if (totalMoney == 0)
                            {
                                // With no computed commission, the amount is split evenly into
                                // Project, and the last log takes the remainder so the parts add
                                // up to CommissionMoney. Example: 100 over 3 logs gives two logs
                                // of pjz and a last one of 100 - 2 × pjz.
                                var pjz = CommonUtil.Precision(add.CommissionMoney / num, 5);
                                //如果没有提成金额则平均分配到各个员工提成项目提成中
                                list.ForEach(p =>
                                {
                                    if (p.StaffID == add.StaffId)
                                    {
                                        // index counts only this staff's logs, so index == num
                                        // marks the staff's last log.
                                        index++;
                                        p.Money = 0;
                                        p.Project = 0;
                                        p.Other = 0;

                                        if (index == num)
                                        {
                                            p.Project = add.CommissionMoney - (pjz * (num - 1));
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
                                var totalCommission = 0M;
                                //如果有则按照比例分配
                                list.ForEach(p =>
                                {
                                    if (p.StaffID == add.StaffId)
                                    {
                                        index++;
                                        if (index == num)
                                        {
                                            // The last log absorbs whatever the earlier
                                            // proportional parts left, so the total equals the
                                            // manual amount exactly.
                                            p.Project = add.CommissionMoney - totalCommission;
                                        }
                                        else
                                        {
                                            // The share is read before Money, Point and Other are
                                            // cleared below, so its weight is the log's own
                                            // computed total. Example: a manual 80 over logs worth
                                            // 30 and 10 gives 80 × 30 / 40 = 60, and the last log
                                            // gets 80 - 60 = 20.
                                            p.Project = CommonUtil.Precision(add.CommissionMoney * (p.Money + p.Point + p.Other + p.Project) / totalMoney, 5);
                                            totalCommission += p.Project;
                                        }
                                        // After the split, the whole manual amount sits in Project
                                        // and the other buckets are zero.
                                        p.Money = 0;
                                        p.Point = 0;
                                        p.Other = 0;
                                    }
                                });
                            }
                        }
                        #endregion
                    }

                    // Every deferred log is saved here, once all manual amounts have been applied.
                    // This runs only when some order-level staff has a manual amount, which is
                    // also the only case in which logs are deferred.
                    list.ForEach(p =>
                    {
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
            }
            #endregion
        }
    }
}
