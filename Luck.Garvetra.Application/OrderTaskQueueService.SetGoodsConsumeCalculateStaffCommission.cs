/*
 * Rebuilds the staff commission records for one consumption bill. The bill's existing records are
 * queued for deletion, and its payments are turned into money, point and other shares of the
 * bill's net amount. Each order line is then matched, per staff member, against the company's
 * goods-consumption commission plans, after the staff given for the whole bill are merged into
 * every line's own staff list. Records of staff without a manual amount are handed to the
 * repository at once. Records of bill-level staff given a manual CommissionMoney are held back
 * until all lines are done, then that amount is spread across them by their calculated share, and
 * the method returns the result of the final Commit.
 */
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class OrderTaskQueueService : BusinessService
    {
        /// <summary>
        /// 计算商品消费提成
        /// </summary>
        /// <param name="model">消费单</param>
        /// <param name="inputStaffs">指定提成员工</param>
        /// <param name="inputDetails">商品明细</param>
        /// <param name="payments">支付方式</param>
        /// <param name="member">会员</param>
        /// <returns>是否保存成功</returns>
        public bool SetGoodsConsumeCalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<ConsumeOrderDetailInputDto> inputDetails, List<OrderPaymentDto> payments, MemCard member)
        {
            //当前门店当前会员的所有提成记录清空
            // Old commission records for this bill are only marked for deletion here. They and the
            // new records are saved together by the single commit at the end, so recalculating a
            // bill replaces its records rather than adding to them.
            DeleteBillCommissions(model.BillCode);
            //提成计划
            var planList = new StaffCommissionPlanService(_WorkContext).GetGoodsConsumePlanByCompID();
            // Both services are built once per call from the current work context and reused for
            // every line and staff member below.
            var _StaffInfoService = new StaffInfoService(_WorkContext);
            var _CommissionPlanService = new StaffCommissionPlanService(_WorkContext);

            // Shares of the bill's net paid amount by payment group. Each stays 0 when its group
            // is absent or when the net amount is not positive, so the payment-based commissions
            // below then get a base of 0.
            decimal moneyPrencent = 0.0M, pointPrencent = 0.0M, otherPrencent = 0.0M;
            // Net amount is DiscountMoney less the activity, zero, single and coupon amounts.
            // Requiring it to be above 0 also keeps the divisions below from dividing by zero.
            if (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount > 0)
            {
                if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                {
                    // Money share is the summed PayAmount of codes "002" and "011" over the net
                    // amount, passed through CommonUtil.Precision with 5. Example: a net of 100
                    // with 60 paid under those codes gives 0.6.
                    moneyPrencent = CommonUtil.Precision(payments.Where(p => p.PaymentCode == "002" || p.PaymentCode == "011").Sum(p => p.PayAmount) / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 5);
                }

                if (payments.Any(p => p.PaymentCode == "003"))
                {
                    // Point share comes from the PayAmount of the payment with code "003", found
                    // by FirstOrDefault. Example: 20 paid with that code on a net of 100 gives
                    // 0.2.
                    pointPrencent = CommonUtil.Precision(payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 5);
                }

                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003"))
                {
                    // The other share is the remainder rather than a sum of its payments, so the
                    // three shares add to 1 whenever another code is present. Example: money 0.6
                    // and point 0.2 leave 0.4 here.
                    otherPrencent = 1 - moneyPrencent - pointPrencent;
                }
            }

            // Holds the records of staff that have a manual CommissionMoney in inputStaffs; they
            // are gathered over all lines and only created after the redistribution step at the
            // end.
            List<StaffCommissionLog> staffCommissionLogs = new List<StaffCommissionLog>();
            List<StaffGoodsMoney> StaffGoodsMoneys = new List<StaffGoodsMoney>();

            // Each order line is handled in turn. Its records are first staged in
            // addStaffCommissionLogs so the averaging rule can see every staff member on that line
            // before anything is created.
            inputDetails.ForEach(o =>
            {
                List<StaffCommissionLog> addStaffCommissionLogs = new List<StaffCommissionLog>();

                // Staff given for the whole bill are appended to every line's Staffs, skipping any
                // StaffId the line already has, so a line-level entry with its own CommissionMoney
                // and AssignType wins over the bill-level one. This writes into the caller's
                // detail DTOs.
                if (inputStaffs != null && inputStaffs.Any())
                {
                    if (o.Staffs == null)
                    {
                        o.Staffs = new List<OrderStaffCommissionDto>();
                    }

                    foreach (var item in inputStaffs)
                    {
                        if (item != null && !o.Staffs.Any(p => p.StaffId == item.StaffId))
                        {
                            // The copy carries only StaffId, Remark and the line's OrderDetailID,
                            // so its CommissionMoney and AssignType keep their default values.
                            o.Staffs.Add(new OrderStaffCommissionDto { StaffId = item.StaffId, Remark = item.Remark, OrderDetailID = o.OrderDetailID });
                        }
                    }
                }

                //计算提成
                if (o.Staffs != null && o.Staffs.Any())
                {
                    foreach (var mstaff in o.Staffs)
                    {
                        // A staff ID that finds no staff record produces no commission record and
                        // no remark.
                        var staff = _StaffInfoService.GetByID(mstaff.StaffId);
                        if (staff != null)
                        {
                            ///计算提成(指定提成默认开启，不需要再增加判断开关)
                            StaffCommissionLog commissionLogInfo = new StaffCommissionLog
                            {
                                Id = IdWorker.Current.nextId(),
                                GoodsID = o.GoodsID,
                                ClassID = staff.ClassId,
                                LevelID = member.LevelID,
                                OrderCode = model.BillCode,
                                StaffID = staff.Id,
                                ShopID = model.ShopID,
                                SpecsId = o.SpecsId,
                                OrderDetailID = mstaff.OrderDetailID,
                            };
                            string memo = "";
                            if (o.GoodsType == (short)OrderDetailGoodsTypeEnum.GoodsTimes)
                            {
                                // StaffType is chosen from the line's goods type: 6 for
                                // GoodsTimes, 7 for Package, 5 otherwise. The same value is cast
                                // to ComissionModel when the plan is matched.
                                commissionLogInfo.StaffType = 6;
                                memo = I18n.T("计次消费");
                            }
                            else if (o.GoodsType == (short)OrderDetailGoodsTypeEnum.Package)
                            {
                                commissionLogInfo.StaffType = 7;
                                memo = I18n.T("套餐消费");
                            }
                            else
                            {
                                commissionLogInfo.StaffType = 5;
                                memo = I18n.T("商品消费");
                            }

                            // Gathers the sale price and, for regular goods under project
                            // commission, the plan's base and cost-deduction settings; its base
                            // and deduction fields are later copied onto the record.
                            AddInComissionBaseDto baseDto = new AddInComissionBaseDto();
                            string goodsType = "";
                            // Package lines skip the goods lookup, so their goodsType stays empty
                            // for plan matching and no XPrice is set.
                            if (o.GoodsType != (int)OrderDetailGoodsTypeEnum.Package)
                            {
                                var goods = _GoodsInfoRepository.Single(p => p.Id == o.GoodsID && p.CompID == _WorkContext.CompID, true);
                                if (goods != null)
                                {
                                    goodsType = goods.GoodsClass;
                                    // When SpecsType is 1 the price comes from the line's
                                    // specification row instead of the goods row; if that row is
                                    // missing, XPrice is left unset.
                                    if (goods.SpecsType == 1)
                                    {
                                        var specs = _GoodsSpecsRepository.Single(x => x.CompID == _WorkContext.CompID && x.GoodsId == o.GoodsID && x.Id == o.SpecsId);
                                        if (specs != null)
                                        {
                                            baseDto.XPrice = specs.XPrice;
                                        }
                                    }
                                    else
                                    {
                                        baseDto.XPrice = goods.XPrice;
                                    }
                                }
                            }

                            //匹配提成
                            StaffCommissionPlan tag = _CommissionPlanService.GetPlanByCondition(planList, (ComissionModel)commissionLogInfo.StaffType, model.ShopID, member.LevelID, staff.ClassId, o.GoodsID, goodsType);

                            //计算费用（所有付款方式，包含积分，去除卷和优惠）
                            decimal totalMoney = o.TotalMoney - o.DiscountAmount - o.CouponAmount;
                            // Any of the four parts not set by the branch taken below stays 0. The
                            // base totalMoney above subtracts the line's discount and coupon, for
                            // example 100 − 10 − 5 = 85.
                            decimal money = 0.0m, point = 0.0m, other = 0.0m, project = 0.0M;

                            //手动修改过的提成金额
                            if (mstaff.CommissionMoney > 0)
                            {
                                // A manual CommissionMoney on the line's own staff entry becomes
                                // the project amount and the plan's rates are not used; with no
                                // manual amount and no matched plan, all four parts stay 0.
                                project = mstaff.CommissionMoney;
                            }
                            else if (tag != null)
                            {
                                if (o.GoodsType == (short)OrderDetailGoodsTypeEnum.GoodsTimes)
                                {
                                    //计次产品提成(指定提成还是系统默认提成)
                                    decimal planComission = 0.0M;
                                    // AssignType 1 selects the plan's designated Assign* figures
                                    // and any other value uses the default ones; the package and
                                    // regular branches make the same choice.
                                    if (mstaff.AssignType == 1) planComission = tag.AssignProject;
                                    else planComission = tag.Project;
                                    // Times goods always use project commission with a base of 0,
                                    // the line's Number and a unit argument of 1, whatever the
                                    // plan's commission type and the line amount.
                                    project = _CommissionPlanService.CaculateProjectCommission(0, o.Number, planComission, 1);
                                }
                                else if (o.GoodsType == (short)OrderDetailGoodsTypeEnum.Package)
                                {
                                    if (mstaff.AssignType == 1)
                                    {
                                        #region 指定提成
                                        if (tag.AssignComissionType == 0)
                                        {
                                            //支付提成
                                            if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                            {
                                                // Each payment part applies the plan's rate and unit
                                                // to the line amount scaled by that group's share.
                                                // Example: totalMoney 85 and moneyPrencent 0.6 give
                                                // a base of 51.
                                                money = _CommissionPlanService.CaculateCommission(totalMoney * moneyPrencent, o.Number, tag.AssignMoney, tag.AssignMoneyUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode == "003"))
                                            {
                                                point = _CommissionPlanService.CaculateCommission(totalMoney * pointPrencent, o.Number, tag.AssignPoint, tag.AssignPointUnit);
                                            }
                                            // This part also runs when the line has a coupon
                                            // amount; if no other-code payment exists,
                                            // otherPrencent is still 0, so the base passed is 0.
                                            if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || o.CouponAmount > 0)
                                            {
                                                other = _CommissionPlanService.CaculateCommission(totalMoney * otherPrencent, o.Number, tag.AssignOther, tag.AssignOtherUnit);
                                            }
                                        }
                                        else if (tag.AssignComissionType == 1)
                                        {
                                            //项目提成
                                            project = _CommissionPlanService.CaculateProjectCommission(totalMoney, o.Number, tag.AssignProject, tag.AssignProjectUnit);
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        #region 系统默认提成
                                        if (tag.ComissionType == 0)
                                        {
                                            //支付提成
                                            if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                            {
                                                // The default rates and units replace the Assign*
                                                // ones; the split by payment shares is otherwise the
                                                // same as in the designated branch.
                                                money = _CommissionPlanService.CaculateCommission(totalMoney * moneyPrencent, o.Number, tag.Money, tag.MoneyUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode == "003"))
                                            {
                                                point = _CommissionPlanService.CaculateCommission(totalMoney * pointPrencent, o.Number, tag.Point, tag.PointUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || o.CouponAmount > 0)
                                            {
                                                other = _CommissionPlanService.CaculateCommission(totalMoney * otherPrencent, o.Number, tag.Other, tag.OtherUnit);
                                            }
                                        }
                                        else if (tag.ComissionType == 1)
                                        {
                                            //项目提成
                                            project = _CommissionPlanService.CaculateProjectCommission(totalMoney, o.Number, tag.Project, tag.ProjectUnit);
                                        }
                                        #endregion
                                    }
                                }
                                else
                                {
                                    // Regular goods follow the same rules as packages, except that
                                    // project commission also passes baseDto, so the plan's
                                    // commission base and cost deduction, together with the XPrice
                                    // found earlier, feed the calculation.
                                    if (mstaff.AssignType == 1)
                                    {
                                        #region 指定提成
                                        if (tag.AssignComissionType == 0)
                                        {
                                            //支付提成
                                            if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                            {
                                                money = _CommissionPlanService.CaculateCommission(totalMoney * moneyPrencent, o.Number, tag.AssignMoney, tag.AssignMoneyUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode == "003"))
                                            {
                                                point = _CommissionPlanService.CaculateCommission(totalMoney * pointPrencent, o.Number, tag.AssignPoint, tag.AssignPointUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || o.CouponAmount > 0)
                                            {
                                                other = _CommissionPlanService.CaculateCommission(totalMoney * otherPrencent, o.Number, tag.AssignOther, tag.AssignOtherUnit);
                                            }
                                        }
                                        else if (tag.AssignComissionType == 1)
                                        {
                                            //项目提成
                                            baseDto.ComissionBase = tag.AssignComissionBase;
                                            baseDto.DeductCosts = tag.AssignDeductCosts;
                                            baseDto.DeductCostsUnit = tag.AssignDeductCostsUnit;
                                            // IsValid is set only on the two regular-goods project
                                            // paths, the only calls that pass baseDto to
                                            // CaculateProjectCommission.
                                            baseDto.IsValid = true;
                                            project = _CommissionPlanService.CaculateProjectCommission(totalMoney, o.Number, tag.AssignProject, tag.AssignProjectUnit, baseDto);
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        #region 系统默认提成
                                        if (tag.ComissionType == 0)
                                        {
                                            //支付提成
                                            if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                            {
                                                money = _CommissionPlanService.CaculateCommission(totalMoney * moneyPrencent, o.Number, tag.Money, tag.MoneyUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode == "003"))
                                            {
                                                point = _CommissionPlanService.CaculateCommission(totalMoney * pointPrencent, o.Number, tag.Point, tag.PointUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || o.CouponAmount > 0)
                                            {
                                                other = _CommissionPlanService.CaculateCommission(totalMoney * otherPrencent, o.Number, tag.Other, tag.OtherUnit);
                                            }
                                        }
                                        else if (tag.ComissionType == 1)
                                        {
                                            //项目提成
                                            baseDto.ComissionBase = tag.ComissionBase;
                                            baseDto.DeductCosts = tag.DeductCosts;
                                            baseDto.DeductCostsUnit = tag.DeductCostsUnit;
                                            baseDto.IsValid = true;
                                            project = _CommissionPlanService.CaculateProjectCommission(totalMoney, o.Number, tag.Project, tag.ProjectUnit, baseDto);
                                        }
                                        #endregion

                                    }
                                }
                            }

                            // baseDto is created for each staff record above, so this copy runs
                            // every time; fields no branch set carry their defaults into the
                            // record.
                            if (baseDto != null)
                            {
                                commissionLogInfo.ComissionBase = baseDto.ComissionBase;
                                commissionLogInfo.DeductCosts = baseDto.DeductCosts;
                                commissionLogInfo.DeductCostsUnit = baseDto.DeductCostsUnit;
                            }
                            commissionLogInfo.Money = money;
                            commissionLogInfo.Point = point;
                            commissionLogInfo.Other = other;
                            commissionLogInfo.Project = project;
                            commissionLogInfo.AssignType = mstaff.AssignType;
                            // Create fills the audit fields from the current user, then CreateTime
                            // is overwritten with the bill's time so the record's date follows the
                            // bill.
                            commissionLogInfo.Create(_WorkContext.User);
                            commissionLogInfo.CreateTime = model.CreateTime;

                            // The prefix is written back to the staff entry in the line's Staffs,
                            // so the remark built below includes it, as does any later read of
                            // that entry.
                            if (mstaff.AssignType == 1) mstaff.Remark = "(指定提成)" + mstaff.Remark;
                            // Remark choice, first match wins: averaging with more than one staff
                            // on the line, then a manual amount on this entry, then a manual
                            // amount on any bill-level staff (noting a missing plan as manual),
                            // otherwise noting a missing plan.
                            if (SysArguments.ManyStaffCommissionWay == 1 && o.Staffs.Count > 1)
                            {
                                commissionLogInfo.Remark = string.Format("{0}{1}，备注：{2}", memo, "平均计算", mstaff.Remark);
                            }
                            else if (mstaff.CommissionMoney > 0)
                            {
                                commissionLogInfo.Remark = string.Format("{0}{1}，备注：{2}", memo, string.Empty, mstaff.Remark);
                            }
                            else if (inputStaffs != null && inputStaffs.Any(p => p.CommissionMoney > 0))
                            {
                                commissionLogInfo.Remark = string.Format("{0}{1}，备注：{2}", memo, tag == null ? "：手动提成" : "", mstaff.Remark);
                            }
                            else
                            {
                                commissionLogInfo.Remark = string.Format("{0}{1}，备注：{2}", memo, tag == null ? "：未找到匹配模版" : "", mstaff.Remark);
                            }

                            addStaffCommissionLogs.Add(commissionLogInfo);

                            // Each record also adds a StaffGoodsMoney entry holding the goods ID
                            // and the sum of the record's four parts.
                            var tmp = new StaffGoodsMoney
                            {
                                GoodsID = o.GoodsID,
                                StaffMoney = commissionLogInfo.Money + commissionLogInfo.Point + commissionLogInfo.Other + commissionLogInfo.Project,

                            };
                            StaffGoodsMoneys.Add(tmp);
                        }
                    }

                    //保存数据
                    if (SysArguments.ManyStaffCommissionWay == 1 && addStaffCommissionLogs.Count > 0)
                    {
                        //多个员工平分提成
                        var dt = addStaffCommissionLogs.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                        // With averaging on, the record with the largest total is taken and each
                        // of its positive parts is divided by the number of records on the line;
                        // non-positive parts become 0. Example: two staff with Money 30 and 10
                        // both get Money 15.
                        decimal mon = 0, point = 0, other = 0, project = 0;
                        mon = dt.Money > 0 ? CommonUtil.Precision(dt.Money / addStaffCommissionLogs.Count, 5) : 0;
                        point = dt.Point > 0 ? CommonUtil.Precision(dt.Point / addStaffCommissionLogs.Count, 5) : 0;
                        other = dt.Other > 0 ? CommonUtil.Precision(dt.Other / addStaffCommissionLogs.Count, 5) : 0;
                        project = dt.Project > 0 ? CommonUtil.Precision(dt.Project / addStaffCommissionLogs.Count, 5) : 0;
                        addStaffCommissionLogs.ForEach(p =>
                        {
                            // Every record on the line gets the same four parts, replacing what
                            // was calculated for each staff member.
                            p.Money = mon;
                            p.Point = point;
                            p.Other = other;
                            p.Project = project;

                            //判断是否有修改过的提成相关员工
                            if (inputStaffs != null && inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                            {
                                // Records of staff with a manual amount in inputStaffs are held
                                // back for redistribution; the check reads inputStaffs, not the
                                // line's own staff entry.
                                staffCommissionLogs.Add(p);
                            }
                            else
                            {
                                // All other records are handed to the repository now and are saved
                                // by the commit at the end.
                                _StaffCommissionLogRepository.Create(p);
                            }
                        });
                    }
                    else
                    {
                        // Without averaging, each record keeps its own calculated parts and is
                        // routed by the same manual-amount check.
                        addStaffCommissionLogs.ForEach(p =>
                        {
                            if (inputStaffs != null && inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                            {
                                staffCommissionLogs.Add(p);
                            }
                            else
                            {
                                _StaffCommissionLogRepository.Create(p);
                            }
                        });
                    }
                }
            });

            //按员工金额占比重新计算提成
            if (inputStaffs != null && inputStaffs.Any(p => p.CommissionMoney > 0))
            {
                // Each bill-level staff with a manual amount has that amount spread over all of
                // its held-back records from every line, so those records sum to exactly
                // CommissionMoney.
                foreach (var item in inputStaffs.Where(p => p.CommissionMoney > 0))
                {
                    if (item.CommissionMoney <= 0) continue;

                    var totalMoney = staffCommissionLogs.Where(p => p.StaffID == item.StaffId)
                                            .Sum(p => p.Money + p.Point + p.Other + p.Project);

                    var number = staffCommissionLogs.Where(p => p.StaffID == item.StaffId)
                                            .Count();

                    // A staff member with no held-back records, for example when its ID found no
                    // staff record or there were no lines, has nothing to spread over.
                    if (number == 0) continue;

                    // index counts this staff member's records in list order so the last one can
                    // take the rounding remainder.
                    int index = 0;

                    // With no calculated commission to weight by, the amount is split evenly.
                    // Example: 100 over 3 records gives 33.33333, 33.33333 and a last share of 100
                    // − 66.66666 = 33.33334.
                    if (totalMoney == 0)
                    {
                        //按员工产品项目数量平均计算
                        decimal pjz = CommonUtil.Precision(item.CommissionMoney / number, 5);
                        staffCommissionLogs.ForEach(p =>
                        {
                            if (p.StaffID == item.StaffId)
                            {
                                index++;

                                // The even share is stored in Project; Money and Other are cleared
                                // first.
                                p.Money = 0;
                                p.Project = 0;
                                p.Other = 0;
                                if (index == number)
                                {
                                    //最后一个产品项目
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

                        // Sums the shares handed out so far so the last record receives exactly
                        // what remains.
                        decimal totalCommission = 0.0M;
                        //按员工产品项目算的提成占比
                        staffCommissionLogs.ForEach(p =>
                        {
                            if (p.StaffID == item.StaffId)
                            {
                                index++;
                                if (index == number)
                                { p.Project = item.CommissionMoney - totalCommission; ; }
                                else
                                {
                                    // Weighted share is the manual amount times this record's
                                    // calculated total over the staff member's total, read before
                                    // the parts are cleared. Example: 90 over records totalling 20
                                    // and 10 gives 60, and the last gets 90 − 60 = 30.
                                    p.Project = CommonUtil.Precision(item.CommissionMoney * (p.Money + p.Point + p.Other + p.Project) / totalMoney, 5);
                                    totalCommission += p.Project;
                                }

                                // Only Project holds the result afterwards; the other parts are
                                // cleared once the share has been computed from them.
                                p.Money = 0;
                                p.Point = 0;
                                p.Other = 0;
                            }
                        });
                    }
                }

                // Held-back records are created only here, after redistribution; without any
                // bill-level manual amount this list is empty, since records are held back only
                // under that same condition.
                staffCommissionLogs.ForEach(p => _StaffCommissionLogRepository.Create(p));
            }

            // The method's result is the value Commit returns.
            return _UnitOfWork.Commit();
        }

        /// <summary>
        /// 单据的所有提成记录清空（只标记删除，由调用方提交）
        /// </summary>
        /// <param name="billCode">单号</param>
        private void DeleteBillCommissions(string billCode)
        {
            // The bill's current records are loaded by bill code; a null or empty result leaves
            // nothing to delete.
            var currentCommissions = new StaffCommissionLogService(this._WorkContext).GetCommissionReportList(billCode);
            if (currentCommissions != null && currentCommissions.Any())
            {
                foreach (var item in currentCommissions)
                {
                    // Null items are skipped, and each other record is passed to the repository's
                    // Delete.
                    if (item == null) continue;
                    _StaffCommissionLogRepository.Delete(item);
                }
            }
        }
    }
}
