/*
 * Writes per-staff commission records for two kinds of bills, an oil consumption order and a
 * member top-up, into the staff commission log. Each method first deletes the log rows already
 * stored under the bill code, so running it again for the same bill replaces the records rather
 * than adding to them. It then builds one record per staff entry, using a positive manually
 * entered amount or else an amount computed from the commission plan matched on shop, member
 * level, staff class and, for oil, goods. When SysArguments.ManyStaffCommissionWay is 1, the
 * amounts are shared out equally, and all changes end in one unit-of-work commit.
 */
using Dapper;
using Luck.Common.Extensions;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Garvetra.Application
{
    public partial class OrderTaskQueueService : BusinessService
    {
        /// <summary>
        /// Returns the result of _UnitOfWork.Commit() after all deletes and inserts. Commission is
        /// computed per detail line and per staff entry, so a bill with 2 lines and 3 staff yields
        /// up to 6 log rows; member is read for every row, so it must be set whenever both lists
        /// are non-empty.
        /// </summary>
        public bool SetOilConsumeCalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<OilsOrderDetailInputDto> inputDetails, List<OrderPaymentDto> payments, MemCard member)
        {
            //计算每个项目收款占比，然后按项目数量平分项目占比，然后计算提成

            #region 先删除之前已经生成的提成报表此单据的提成记录
            List<StaffCommissionLog> oldLogList = new StaffCommissionLogService(this._WorkContext).GetCommissionReportList(model.BillCode);
            // Removing earlier rows keyed by the bill code makes a recalculation replace old
            // figures instead of doubling them.
            if (oldLogList.Count > 0)
            {
                foreach (var promonth in oldLogList)
                {
                    this._StaffCommissionLogRepository.Delete(promonth);
                }
            }
            #endregion

            #region 获取本地缓存的提成规则
            // The same value 8 is assigned to StaffType below and cast to ComissionModel for
            // matching, so these must stay aligned; the list is fetched once and reused for every
            // line and staff.
            List<StaffCommissionPlan> planList = new StaffCommissionPlanService(this._WorkContext).GetPlanListByCompID(8); //StaffCommissionLogTypeEnum.油品消费
            #endregion

            StaffInfoService _StaffInfoService = new StaffInfoService(_WorkContext);
            StaffCommissionPlanService _CommissionPlanService = new StaffCommissionPlanService(_WorkContext);

            // Payments whose code is in this list make up the money share, code 003 makes up the
            // point share, and any other code counts toward the other share.
            string[] PaymentCodeArr = "002,006,007,008,011".Split(',').ToArray();//计算心意收款比例
            #region 计算会员心意收款占比
            decimal moneyPrencent = 0M;
            decimal pointPrencent = 0M;
            decimal otherPrencent = 0M;
            // The divisor is DiscountMoney less activity, zero, single and coupon amounts; when it
            // is zero or negative all three shares stay 0, which avoids dividing by zero. Example:
            // payable 100, listed codes paying 60 and 003 paying 30 give shares 0.6 and 0.3.
            if ((model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount) > 0)
            {
                if (payments.Any(p => PaymentCodeArr.Contains(p.PaymentCode)))
                {
                    moneyPrencent = CommonUtil.Precision(payments.Where(p => PaymentCodeArr.Contains(p.PaymentCode)).Sum(p => p.PayAmount) / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 5);
                }
                if (payments.Any(p => p.PaymentCode == "003"))
                {
                    // Only the first 003 payment is taken for the point share.
                    pointPrencent = CommonUtil.Precision(payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 5);
                }
                if (payments.Any(p => ((!PaymentCodeArr.Contains(p.PaymentCode)) && p.PaymentCode != "003")))
                {
                    // The other share is the remainder of 1, not a sum of the remaining payments,
                    // so shares 0.6 and 0.3 leave 0.1 whatever those payments total.
                    otherPrencent = 1M - moneyPrencent - pointPrencent;
                }
            }
            #endregion

            // Each detail line collects its own rows in logList and writes them before the next
            // line starts, so averaging never mixes rows of different goods.
            inputDetails.ForEach(o =>
            {
                List<StaffCommissionLog> logList = new List<StaffCommissionLog>();
                #region 计算
                // With no staff list the line produces no rows.
                if (inputStaffs != null)
                {
                    foreach (OrderStaffCommissionDto item in inputStaffs)
                    {

                        StaffInfoOutputDto staffInfo = _StaffInfoService.GetByID(item.StaffId);
                        // An unknown staff ID is skipped and is not counted in the later averaging
                        // divisor.
                        if (staffInfo == null)
                        {
                            continue;
                        }
                        StaffCommissionLog orderLog = new StaffCommissionLog
                        {
                            Id = IdWorker.Current.nextId(false, 0),
                            GoodsID = o.GoodsID,
                            ClassID = staffInfo.ClassId,
                            LevelID = member.LevelID,
                            OrderCode = model.BillCode,
                            StaffID = staffInfo.Id,
                            ShopID = model.ShopID,
                            SpecsId = o.SpecsId
                        };

                        string remark = string.Empty;
                        orderLog.StaffType = 8;//StaffCommissionLogTypeEnum.油品消费;
                        remark = I18n.T("油品消费");

                        // Looks up the active oil goods of the current company to get its class,
                        // which is used in plan matching. With no matching row the class is
                        // empty.
                        string GoodClassID = this._OilsGoodsRepository.Single(p => p.OilGoodID == o.GoodsID && p.CompID == this._WorkContext.CompID && p.State == 1, true)?.ClassID ?? string.Empty;

                        // A null plan leaves every amount at 0 unless a manual amount was entered.
                        StaffCommissionPlan plan = _CommissionPlanService.GetPlanByCondition(planList, (ComissionModel)orderLog.StaffType, model.ShopID, member.LevelID, staffInfo.ClassId, o.GoodsID, GoodClassID);


                        // Commission base of the line, e.g. TotalMoney 200, DiscountAmount 20 and
                        // CouponAmount 10 give 170.
                        var GoodCommission = o.TotalMoney - o.DiscountAmount - o.CouponAmount;

                        decimal commisionMoney = 0M;
                        decimal commisionPoint = 0M;
                        decimal commisionOther = 0M;
                        decimal commisionProject = 0M;

                        // A positive manual amount goes to Project and the plan is then not
                        // consulted.
                        if (item.CommissionMoney > 0)
                        {
                            commisionProject = item.CommissionMoney;
                        }
                        else if (plan != null)
                        {
                            // Type 0 splits the base by payment shares, type 1 applies the project
                            // rate to the whole base, and any other type leaves all parts at 0.
                            switch (plan.ComissionType)
                            {
                                case 0://按每人设置
                                    if (payments.Any(p => PaymentCodeArr.Contains(p.PaymentCode)))
                                    {
                                        // With base 170 and a money share of 0.6, this part is
                                        // computed on 102 for o.Number units with the plan's money
                                        // rate and unit.
                                        commisionMoney = _CommissionPlanService.CaculateCommission(GoodCommission * moneyPrencent, o.Number, plan.Money, plan.MoneyUnit);
                                    }
                                    if (payments.Any(p => p.PaymentCode == "003"))
                                    {
                                        commisionPoint = _CommissionPlanService.CaculateCommission(GoodCommission * pointPrencent, o.Number, plan.Point, plan.PointUnit);
                                    }
                                    // The other part is also computed when the line carries a
                                    // coupon amount, even without a payment outside the listed
                                    // codes and 003.
                                    if ((payments.Any(p => ((!PaymentCodeArr.Contains(p.PaymentCode)) && p.PaymentCode != "003")) || o.CouponAmount > 0))
                                    {
                                        commisionOther = _CommissionPlanService.CaculateCommission(GoodCommission * otherPrencent, o.Number, plan.Other, plan.OtherUnit);
                                    }
                                    break;
                                case 1://按整单设置
                                    commisionProject = _CommissionPlanService.CaculateProjectCommission(GoodCommission, o.Number, plan.Project, plan.ProjectUnit, null);
                                    break;
                            }
                        }

                        orderLog.Money = commisionMoney;
                        orderLog.Point = commisionPoint;
                        orderLog.Other = commisionOther;
                        orderLog.Project = commisionProject;

                        orderLog.Create(_WorkContext.User);
                        // Set after Create, so the row carries the bill's creation time.
                        orderLog.CreateTime = model.CreateTime;
                        // The averaging remark depends on the size of inputStaffs, including
                        // entries whose staff was not found.
                        if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs != null && inputStaffs.Count > 1)
                        {
                            orderLog.Remark = string.Format("{0}{1}，备注：{2}", remark, "平均计算", item.Remark);
                        }
                        else
                        {
                            if (item.CommissionMoney > 0)
                            {
                                orderLog.Remark = string.Format("{0}{1}，备注：{2}", remark, string.Empty, item.Remark);
                            }
                            else
                            {
                                // The no-plan note is added only when no manual amount was given.
                                orderLog.Remark = string.Format("{0}{1}，备注：{2}", remark, (plan == null ? "：未找到匹配模版" : ""), item.Remark);
                            }
                        }
                        logList.Add(orderLog);
                    }
                }
                #endregion

                // Averaging takes the row with the largest total and divides each of its four
                // parts by the row count, then gives every row those same values. Example: two
                // rows with Project 30 and 10 both end with 15.
                if (SysArguments.ManyStaffCommissionWay == 1 && logList.Count > 0)
                {
                    StaffCommissionLog log = logList.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                    decimal money = 0m;
                    decimal point = 0m;
                    decimal other = 0m;
                    decimal project = 0m;
                    // Only positive parts are divided; a zero or negative part becomes 0 for all
                    // rows.
                    money = log.Money > 0 ? CommonUtil.Precision(log.Money / logList.Count, 6) : 0m;
                    point = log.Point > 0 ? CommonUtil.Precision(log.Point / logList.Count, 6) : 0m;
                    other = log.Other > 0 ? CommonUtil.Precision(log.Other / logList.Count, 6) : 0m;
                    project = log.Project > 0 ? CommonUtil.Precision(log.Project / logList.Count, 6) : 0m;
                    logList.ForEach(p =>
                    {
                        p.Money = money;
                        p.Point = point;
                        p.Other = other;
                        p.Project = project;
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
                else if (logList.Count > 0)
                {
                    // Without averaging each row keeps its own computed amounts.
                    logList.ForEach(p =>
                    {
                        _StaffCommissionLogRepository.Create(p);
                    });
                }

            });

            // One commit covers the deletes and inserts of every detail line.
            return _UnitOfWork.Commit();
        }

        /// <summary>
        /// 充值提成
        /// </summary>
        /// <param name="model"></param>
        /// <param name="inputStaffs"></param>
        /// <returns></returns>
        public bool SetTopupCalculateStaffCommission(TopUpOrder model, List<OrderStaffCommissionDto> inputStaffs, MemCard member)
        {

            #region 先删除之前已经生成的提成报表此单据的提成记录
            // Same clearing as for oil orders, so a recalculated top-up replaces its earlier rows.
            List<StaffCommissionLog> logList = new StaffCommissionLogService(this._WorkContext).GetCommissionReportList(model.BillCode);
            if (logList.Count > 0)
            {
                foreach (var promonth in logList)
                {
                    this._StaffCommissionLogRepository.Delete(promonth);
                }
            }
            #endregion

            List<StaffCommissionLog> logSetList = new List<StaffCommissionLog>();
            // inputStaffs is iterated directly here, so it must not be null.
            foreach (OrderStaffCommissionDto item in inputStaffs)
            {
                StaffInfoOutputDto staffInfo = new StaffInfoService(this._WorkContext).GetByID(item.StaffId);
                if (staffInfo == null)
                {
                    continue;
                }
                // Value 2 selects the plan list and is also the ComissionModel and StaffType;
                // goods and goods class are passed empty, so matching rests on shop, member level
                // and staff class.
                List<StaffCommissionPlan> planList = new StaffCommissionPlanService(this._WorkContext).GetPlanListByCompID(2);
                StaffCommissionPlan plan = new StaffCommissionPlanService(this._WorkContext).GetPlanByCondition(planList, (ComissionModel)2, model.ShopID, member.LevelID, staffInfo.ClassId, "", "");
                // 会员充值提成
                decimal commisionProject = 0M;

                if (item.CommissionMoney > 0)
                {
                    commisionProject = item.CommissionMoney;
                }
                else if (plan != null)
                {
                    // The whole TotalMoney is treated as one unit with the plan's other rate;
                    // despite the variable name, the result is stored in Other.
                    commisionProject = new StaffCommissionPlanService(this._WorkContext).CaculateCommission(model.TotalMoney, 1, plan.Other, plan.OtherUnit);
                }

                StaffCommissionLog orderLog = new StaffCommissionLog();
                orderLog.Create(_WorkContext.User);
                orderLog.Id = IdWorker.Current.nextId(false, 0);
                orderLog.GoodsID = "";
                orderLog.Money = 0;
                orderLog.Point = 0;
                orderLog.Other = 0;
                orderLog.Project = 0;
                orderLog.OrderCode = model.BillCode;
                orderLog.ClassID = staffInfo.ClassId;//员工分类
                orderLog.StaffType = 2;//会员充值提成
                if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs != null && inputStaffs.Count > 1)
                {
                    orderLog.Remark = string.Format("{0}{1}，备注：{2}", "会员充值", "平均计算", item.Remark);
                }
                else
                {
                    if (item.CommissionMoney > 0)
                    {
                        orderLog.Remark = string.Format("{0}{1}，备注：{2}", "会员充值", string.Empty, item.Remark);
                    }
                    else
                    {
                        orderLog.Remark = string.Format("{0}{1}，备注：{2}", "会员充值", (plan == null ? "：未找到匹配模版" : ""), item.Remark);
                    }
                }
                // Only Other carries the top-up amount; Money, Point and Project end at 0.
                orderLog.Money = 0;
                orderLog.Point = 0;
                orderLog.Other = commisionProject;
                orderLog.Project = 0;
                orderLog.CompID = model.CompID;
                // Creator and time come from the top-up order; CompID ends as the work context's
                // company because that assignment runs last.
                orderLog.CreateUid = model.CreateUid;
                orderLog.CreateTime = model.CreateTime;
                orderLog.CompID = this._WorkContext.CompID;
                orderLog.GoodsID = string.Empty;
                orderLog.StaffID = staffInfo.Id;
                orderLog.LevelID = member.LevelID;
                orderLog.ShopID = model.ShopID;
                logSetList.Add(orderLog);
            }
            // Averaging works as for oil but across all staff of the bill and with precision 5,
            // e.g. Other 50 over 2 staff gives 25 each.
            if (SysArguments.ManyStaffCommissionWay == 1 && logSetList.Count > 0)
            {
                StaffCommissionLog log = logSetList.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                decimal money = 0m;
                decimal point = 0m;
                decimal other = 0m;
                decimal project = 0m;
                money = log.Money > 0 ? CommonUtil.Precision(log.Money / logSetList.Count, 5) : 0m;
                point = log.Point > 0 ? CommonUtil.Precision(log.Point / logSetList.Count, 5) : 0m;
                other = log.Other > 0 ? CommonUtil.Precision(log.Other / logSetList.Count, 5) : 0m;
                project = log.Project > 0 ? CommonUtil.Precision(log.Project / logSetList.Count, 5) : 0m;
                logSetList.ForEach(p =>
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
                logSetList.ForEach(p =>
                {
                    _StaffCommissionLogRepository.Create(p);
                });
            }

            // One commit covers the deletes and all new rows of the top-up.
            return _UnitOfWork.Commit();
        }
    }
}
