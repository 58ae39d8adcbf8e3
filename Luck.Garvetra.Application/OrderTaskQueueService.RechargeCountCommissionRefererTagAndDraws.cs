/*
 * Handles the follow-up work after an order is settled: staff commission logs for recharge-count
 * orders, referral point rewards up a member's referrer chain, automatic member tags, and activity
 * or lucky-draw eligibility. Each public method stages its own repository changes and then commits
 * the shared _UnitOfWork itself, so the four methods do not depend on one another's call order.
 * The commission method always commits, while the other three commit only when their ref list is
 * non-empty or a draw flag was set. They delegate rule matching and side effects to service
 * helpers such as GetPlanByCondition, UpdateMemberPoint, MemberUpgrade, AutoSetMemberTag and
 * IsSetActivitysLuckDraws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data.Enums;
using Luck.Weixin.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OrderTaskQueueService : BusinessService
    {
        //消费产生提成
        public bool SetRechargeCountCalculateStaffCommission(RechargeCountOrder model, List<OrderStaffCommissionDto> inputStaffs, List<MemRechargeCountDetailDto> inputDetails,
            List<OrderPaymentDto> payments, MemCard member)
        {
            // Existing commission log rows for this bill code are deleted before new ones are
            // built. A rerun for the same bill therefore replaces its entries instead of adding
            // duplicates. The deletes and the later creates are all persisted by the single commit
            // at the end.
            var adjustData = new StaffCommissionLogService(_WorkContext).GetCommissionReportList(model.BillCode);
            if (adjustData.Count > 0)
            {
                foreach (var item in adjustData)
                {
                    _StaffCommissionLogRepository.Delete(item);
                }
            }

            // The plan list is loaded once here and passed into GetPlanByCondition for every staff
            // and detail pair, so plan matching inside the loops works on this in-memory list.
            var planList = new StaffCommissionPlanService(_WorkContext).GetRechargeCountPlanByCompID();
            var _StaffInfoService = new StaffInfoService(_WorkContext);
            var _CommissionPlanService = new StaffCommissionPlanService(_WorkContext);
            // The shares split the payable base (DiscountMoney minus activity, zero, single and
            // coupon amounts) by payment code. Example: base 200, codes 002/011 paying 100, code
            // 003 paying 40 and another code paying 60 give moneyPrencent 0.5, pointPrencent 0.2
            // and otherPrencent 0.3. When the base is zero or negative, all three stay 0 and no
            // division happens.
            decimal moneyPrencent = 0M, pointPrencent = 0M, otherPrencent = 0M;
            if (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount > 0)
            {
                if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                {
                    moneyPrencent = (payments.Where(p => p.PaymentCode == "002" || p.PaymentCode == "011").Sum(p => p.PayAmount)
                        / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount)).Precision();
                }
                if (payments.Any(p => p.PaymentCode == "003"))
                {
                    // Only the first payment with code 003 is read here, while payments with codes
                    // 002 and 011 are summed.
                    pointPrencent = (payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount
                         / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount)).Precision();
                }
                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003"))
                {
                    // otherPrencent is whatever remains after the two computed shares, so it is
                    // set only when a payment with some other code exists.
                    otherPrencent = 1 - moneyPrencent - pointPrencent;
                }
            }

            var staffCommissionLogs = new List<StaffCommissionLog>();
            // Each detail line builds its staff list and produces one log per usable staff member.
            // Each log is either created at once or kept in staffCommissionLogs for the manual
            // redistribution after this loop.
            inputDetails.ForEach(o =>
            {
                var model1 = new List<StaffCommissionLog>();
                // Order-level staff are merged into each detail's Staffs unless that StaffId is
                // already present. Only StaffId, Remark and the detail ID are set on merged
                // entries, so their CommissionMoney is not taken from the input. This mutates the
                // caller's detail DTOs.
                if (inputStaffs != null && inputStaffs.Any())
                {
                    if (o.Staffs == null)
                    {
                        o.Staffs = new List<OrderStaffCommissionDto>();
                    }
                    foreach (var item in inputStaffs)
                    {
                        if (!(o.Staffs.Any(p => p.StaffId == item.StaffId)))
                        {
                            o.Staffs.Add(new OrderStaffCommissionDto()
                            {
                                StaffId = item.StaffId,
                                Remark = item.Remark,
                                OrderDetailID = o.OrderDetailID
                            });
                        }
                    }
                }
                if (o.Staffs != null && o.Staffs.Any())
                {
                    foreach (var item in o.Staffs)
                    {
                        // A staff ID that resolves to no staff record produces no log for this
                        // detail.
                        var staffInfo = _StaffInfoService.GetByID(item.StaffId);
                        if (staffInfo == null)
                        {
                            continue;
                        }
                        // The log takes its class from the staff record and its level from the
                        // member, so member must not be null whenever any detail has staff.
                        StaffCommissionLog staffCommission = new StaffCommissionLog()
                        {
                            Id = IdWorker.Current.nextId(),
                            GoodsID = o.GoodsID,
                            ClassID = staffInfo.ClassId,
                            LevelID = member.LevelID,
                            OrderCode = model.BillCode,
                            StaffID = staffInfo.Id,
                            ShopID = model.ShopID,
                            OrderDetailID = item.OrderDetailID
                        };
                        string goodsClass = "";
                        var rechargeCountInfo = I18n.T("会员充次");
                        // Combo lines use the CPHZ commission type and skip the goods lookup,
                        // leaving goodsClass empty. Other lines use HYCC and need a non-deleted,
                        // non-gift goods row in this company; otherwise this staff member gets no
                        // log for the line.
                        if (o.IsCombo == 1)
                        {
                            staffCommission.StaffType = (int)ComissionModel.CPHZ;
                        }
                        else
                        {
                            staffCommission.StaffType = (int)ComissionModel.HYCC;
                            var goodsInfo = _GoodsInfoRepository.Single(p => p.Id == o.GoodsID && p.CompID == _WorkContext.CompID
                                && p.IsDelete == (int)Status.NotDelete && p.IsGift == 0);
                            if (goodsInfo == null)
                            {
                                continue;
                            }
                            goodsClass = goodsInfo.GoodsClass;
                        }
                        // A null result means no plan matched. The amounts then stay 0 unless a
                        // manual CommissionMoney is present, and the remark records the missing
                        // template.
                        var commissionPlanInfo = _CommissionPlanService.GetPlanByCondition(planList,
                            (ComissionModel)staffCommission.StaffType, model.ShopID, member.LevelID, staffInfo.ClassId, o.GoodsID, goodsClass);
                        // The line's net amount (TotalMoney minus DiscountAmount) is the base that
                        // both plan types scale.
                        var discountMoney = o.TotalMoney - o.DiscountAmount;
                        var money = 0M;
                        var point = 0M;
                        var other = 0M;
                        var project = 0M;
                        // A positive CommissionMoney on the detail-level staff entry overrides any
                        // plan and is stored entirely as Project.
                        if (item.CommissionMoney > 0)
                        {
                            project = item.CommissionMoney;
                        }
                        else
                        {
                            if (commissionPlanInfo != null)
                            {
                                switch (commissionPlanInfo.ComissionType)
                                {
                                    //提成计算：老项目：通过每种付款方式的付款金额*（提成参数/项目金额）
                                    case (int)ComissionConstraint.Individual:
                                        // For Individual plans, each part scales the net line
                                        // amount by its payment share before applying the plan
                                        // rate. Example: net 100 with moneyPrencent 0.75 passes
                                        // 75, the quantity, Money and MoneyUnit to
                                        // CaculateCommission.
                                        if (payments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                        {
                                            money = _CommissionPlanService.CaculateCommission(discountMoney * moneyPrencent, o.Number, commissionPlanInfo.Money, commissionPlanInfo.MoneyUnit);
                                        }
                                        if (payments.Any(p => p.PaymentCode == "003"))
                                        {
                                            point = _CommissionPlanService.CaculateCommission(discountMoney * pointPrencent, o.Number, commissionPlanInfo.Point, commissionPlanInfo.PointUnit);
                                        }
                                        // The Other part is also computed when the line carries a
                                        // coupon amount, even if no other payment code exists; in
                                        // that case otherPrencent may still be 0.
                                        if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003") || o.CouponAmount > 0)
                                        {
                                            other = _CommissionPlanService.CaculateCommission(discountMoney * otherPrencent, o.Number, commissionPlanInfo.Other, commissionPlanInfo.OtherUnit);
                                        }
                                        break;
                                    //提成计算：新项目：直接取提成参数
                                    case (int)ComissionConstraint.Project:
                                        // Project plans apply the Project rate to the whole net
                                        // line amount, regardless of how the order was paid.
                                        project = _CommissionPlanService.CaculateProjectCommission(discountMoney, o.Number, commissionPlanInfo.Project, commissionPlanInfo.ProjectUnit);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }


                        staffCommission.Money = money;
                        staffCommission.Point = point;
                        staffCommission.Other = other;
                        staffCommission.Project = project;
                        // CreateTime is assigned after Create, so the log keeps the order's
                        // creation time even if Create sets its own.
                        staffCommission.Create(_WorkContext.User);
                        staffCommission.CreateTime = model.CreateTime;
                        // The averaging label depends on the order-level staff count, not on how
                        // many staff this detail has. The remaining branches mark manual entries
                        // and the cases where no template matched.
                        if (SysArguments.ManyStaffCommissionWay == 1 && inputStaffs != null && inputStaffs.Count > 1)
                        {
                            staffCommission.Remark = $"{rechargeCountInfo}{"平均计算"}，备注：{item.Remark}";
                        }
                        else
                        {
                            if (item.CommissionMoney > 0)
                            {
                                staffCommission.Remark = $"{rechargeCountInfo}{String.Empty}，备注：{item.Remark}";
                            }
                            else
                            {
                                if (inputStaffs != null)
                                {
                                    if (inputStaffs.Any(p => p.CommissionMoney > 0))
                                    {
                                        staffCommission.Remark = $"{rechargeCountInfo}{(commissionPlanInfo != null ? "" : "：手动提成")}，备注：{item.Remark}";
                                    }
                                    else
                                    {
                                        staffCommission.Remark = $"{rechargeCountInfo}{(commissionPlanInfo != null ? "" : "：未找到匹配模版")}，备注：{item.Remark}";
                                    }
                                }
                                else
                                {
                                    staffCommission.Remark = $"{rechargeCountInfo}{(commissionPlanInfo != null ? "" : "：未找到匹配模版")}，备注：{item.Remark}";
                                }
                            }
                        }
                        // Logs are gathered per detail in model1 so that averaging below only
                        // mixes staff from the same line.
                        model1.Add(staffCommission);
                    }

                    //平均计算提成 平均多人提成
                    if (SysArguments.ManyStaffCommissionWay == 1 && model1.Count > 0)
                    {
                        // In averaging mode, the log with the largest total sets every staff
                        // member's amounts. Each positive part is divided by the log count and
                        // rounded with Precision(5), and non-positive parts become 0. Example:
                        // three logs whose largest has Money 30 and Project 0 give each log Money
                        // 10 and Project 0.
                        var staffCommission = model1.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                        var newMoney = 0M;
                        var newPoint = 0M;
                        var newOther = 0M;
                        var newProject = 0M;
                        newMoney = staffCommission.Money > 0 ? (staffCommission.Money / model1.Count).Precision(5) : 0M;
                        newPoint = staffCommission.Point > 0 ? (staffCommission.Point / model1.Count).Precision(5) : 0M;
                        newOther = staffCommission.Other > 0 ? (staffCommission.Other / model1.Count).Precision(5) : 0M;
                        newProject = staffCommission.Project > 0 ? (staffCommission.Project / model1.Count).Precision(5) : 0M;

                        model1.ForEach(p =>
                        {
                            p.Money = newMoney;
                            p.Point = newPoint;
                            p.Other = newOther;
                            p.Project = newProject;
                            // Logs for staff who entered a positive manual amount at order level
                            // are held back for redistribution. All other logs are created
                            // immediately.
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
                    else
                    {
                        model1.ForEach(p =>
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

            //手动提成金额进行分配
            if (inputStaffs != null)
            {
                // Each manual amount is spread across that staff member's held-back logs from all
                // details, so their Project values sum to the entered amount.
                if (inputStaffs.Any(p => p.CommissionMoney > 0))
                {
                    foreach (var item in inputStaffs.Where(p => p.CommissionMoney > 0))
                    {
                        if (item.CommissionMoney > 0)
                        {
                            var totalMoney = staffCommissionLogs.Where(p => p.StaffID == item.StaffId).Sum(p => p.Money + p.Point + p.Other + p.Project);
                            var number = staffCommissionLogs.Where(p => p.StaffID == item.StaffId).Count();
                            // With no held-back logs, for example because the staff or goods
                            // lookups skipped every line, that staff member's manual amount is not
                            // recorded.
                            if (number == 0)
                            {
                                continue;
                            }
                            int index = 0;
                            //计算金额为空
                            if (totalMoney == 0)
                            {
                                var pjz = (item.CommissionMoney / number).Precision(5);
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
                                            p.Project = item.CommissionMoney - (pjz * (number - 1));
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
                                // Otherwise each log gets a share proportional to its computed
                                // total, and the last log takes the remainder so the sum is exact.
                                // Example: manual 90 over logs totalling 20 and 40 gives 30 then
                                // 90 − 30 = 60. Project is computed before Money, Point and Other
                                // are zeroed because the formula reads them.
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

                    // Held-back logs are created only inside this branch, which requires at least
                    // one order-level staff entry with a positive manual amount.
                    staffCommissionLogs.ForEach(p =>
                    {
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
            }

            // One commit persists the earlier deletes, the immediate creates and the redistributed
            // logs, and its result is returned.
            return _UnitOfWork.Commit();
        }


        /// <summary>
        /// 设置推荐人
        /// </summary>
        /// <param name="model"></param>
        /// <param name="member"></param>
        /// <param name="payAmount">价格(首次消费预存需要另外算上支付金额)</param>
        /// <param name="RefererList"></param>
        /// <param name="RefererAccountList"></param>
        /// <returns></returns>
        public bool SetRefererSetup(OrderLog model, MemCard member, decimal payAmount,
            ref List<MemCard> RefererList, ref List<MemberAccount> RefererAccountList)
        {
            // rBool stays true when nothing is committed.
            bool rBool = true;
            //推荐有奖
            if (RefererSetup != null && RefererSetup.CkLevel != 0)
            {
                // A CkLevel of 0 disables referral rewards. Recommendedway 0 needs the order to
                // carry points, and 1 needs a positive payAmount.
                if ((RefererSetup.Recommendedway == 0 && model.TotalPoint > 0) || (RefererSetup.Recommendedway == 1 && payAmount > 0))
                {
                    var accountService = new MemberAccountService(_WorkContext);
                    //eg:001005|001|001001|     只取到此级前的数据。
                    if (!String.IsNullOrEmpty(member.ExtTree))
                    {
                        // Entries run from the nearest referrer outward, so index i − 1 is level
                        // i. A trailing '|' yields a final empty entry, which is still looked up.
                        var extIds = member.ExtTree.Split('|');

                        for (int i = 1; i < extIds.Length + 1; i++)
                        {
                            //从上级开始算
                            #region
                            if (i <= RefererSetup.CkLevel)
                            {
                                var id = extIds[i - 1];
                                decimal orderBenefit = 0;
                                switch (i)
                                {
                                    case 1: orderBenefit = RefererSetup.Level1; break;
                                    case 2: orderBenefit = RefererSetup.Level2; break;
                                    case 3: orderBenefit = RefererSetup.Level3; break;
                                    case 4: orderBenefit = RefererSetup.Level4; break;
                                    case 5: orderBenefit = RefererSetup.Level5; break;
                                    case 6: orderBenefit = RefererSetup.Level6; break;
                                    case 7: orderBenefit = RefererSetup.Level7; break;
                                    case 8: orderBenefit = RefererSetup.Level8; break;
                                }
                                decimal refererAmount = 0;
                                if (orderBenefit > 0)
                                {
                                    // Level rates are percentages. Example: Level1 = 10 becomes
                                    // 0.1, and with Recommendedway 1 and payAmount 500 the direct
                                    // referrer gets 50 points.
                                    orderBenefit = orderBenefit / 100;
                                    // A referrer is rewarded only when both the card (non-deleted,
                                    // same company) and its account are found.
                                    var refererMember = _MemCardRepository.Single(p => p.Id == id &&
                                        p.IsDelete == (int)Status.NotDelete && p.CompID == _WorkContext.CompID);
                                    var refererAccount = accountService.GetByMemID(id);
                                    if ((refererMember != null) && (refererAccount != null))
                                    {
                                        // Rewarded referrers and accounts are appended to the
                                        // caller's ref lists, which also decide whether a commit
                                        // happens below.
                                        RefererList.Add(refererMember);
                                        RefererAccountList.Add(refererAccount);

                                        if (RefererSetup.Recommendedway == 1)//1 按消费金额推荐
                                        {
                                            refererAmount = payAmount * orderBenefit;
                                        }
                                        else
                                        {
                                            refererAmount = model.TotalPoint * orderBenefit;
                                        }
                                        //处理会员账户，增加积分。生成积分变化记录等
                                        UpdateMemberPoint(model, refererAccount, PointChangeTypeEnum.OtherPoint, refererAmount,
                                             $"推荐会员:{member.CardID}({member.CardName})消费获得推广积分{refererAmount}");
                                        //②设置会员升级
                                        MemberUpgrade(refererMember, refererAccount, "", "", true);
                                        // Both entities are marked for update after
                                        // UpdateMemberPoint and MemberUpgrade have changed them,
                                        // so all of the changes are saved by the one commit.
                                        _MemCardRepository.Update(refererMember);
                                        _MemberAccountRepository.Update(refererAccount);
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            // The check counts every entry in RefererList, including any the caller passed in, not
            // only those added here.
            if (RefererList.Count > 0)
            {
                rBool = _UnitOfWork.Commit();
            }
            return rBool;
        }
        /// <summary>
        /// 根据订单类型，设置会员标签
        /// </summary>
        /// <param name="orderType"></param>
        /// <param name="orderInfo"></param>
        /// <param name="member"></param>
        /// <param name="memberAccount"></param>
        /// <param name="memTagList"></param>
        /// <returns></returns>
        public bool SetMemberTag(int orderType, OrderLog orderInfo, MemCard member, MemberAccount memberAccount,
            ref List<MemberTag> memTagList)
        {
            bool rBool = true;
            // Members whose CardID is "0000" get no tags, though the commit check below still
            // looks at whatever memTagList already holds.
            if (member.CardID != "0000")
            {
                switch (orderType)
                {
                    //普通商品
                    case (int)OrderTypeEnum.GeneralOrder:
                    //开卡
                    case (int)OrderTypeEnum.Member:
                    //账户充次
                    case (int)OrderTypeEnum.MemRechargeCount:
                    //储值
                    case (int)OrderTypeEnum.TopUpDeduction:
                    //项目卡购买
                    case (int)OrderTypeEnum.ProjectCusts:
                    //定次卡购买
                    case (int)OrderTypeEnum.ProjectRecharge:
                    //转账订单
                    case (int)OrderTypeEnum.GeneralOrderTransfer:
                    //积分转储值
                    case (int)OrderTypeEnum.PointForTopUp:
                    //CRM转账订单
                    case (int)OrderTypeEnum.ProjectOrderTransfer:
                    //会员门店转移
                    case (int)OrderTypeEnum.CustomerOrderTransfer:
                    //礼品订单
                    case (int)OrderTypeEnum.GiftOrder:
                        // Tags are added on these order types only when IsResting equals
                        // Status.CommissionYes, and the order's DiscountMoney is passed to the tag
                        // rules.
                        if (orderInfo.IsResting == (int)Status.CommissionYes)
                        {
                            //检索标签新
                            AutoSetMemberTag(member, memberAccount, true, orderInfo.DiscountMoney, ref memTagList);
                        }
                        break;
                    //退款订单
                    case (int)OrderTypeEnum.BackBill:
                        // Refunds always re-run tag matching, passing false and an amount of 0.
                        AutoSetMemberTag(member, memberAccount, false, 0, ref memTagList);
                        break;

                    //默认不处理
                    default:
                        break;
                }
                // Every tag in the list is created, including any the caller supplied before this
                // call.
                foreach (var item in memTagList)
                {
                    _MemberTagRepository.Create(item);
                }
            }

            if (memTagList.Count > 0)
            {
                // Nothing is committed when the list is empty, and true is returned.
                rBool = _UnitOfWork.Commit();
            }
            return rBool;
        }

        /// <summary>
        /// 设置促销活动、幸运大转盘信息
        /// </summary>
        /// <param name="orderType"></param>
        /// <param name="orderInfo"></param>
        /// <param name="topUpOrder"></param>
        /// <param name="member"></param>
        /// <param name="payments"></param>
        /// <returns></returns>
        public bool SetActivitysLuckDraws(int orderType, OrderLog orderInfo, TopUpOrder topUpOrder, MemCard member, List<OrderPaymentDto> payments)
        {
            bool rBool = true;
            bool isSetLuckDraw = false;
            // Members whose CardID is "0000" are not checked for activities or draws.
            if (member.CardID != "0000")
            {
                switch (orderType)
                {
                    //普通商品
                    case (int)OrderTypeEnum.GeneralOrder:
                    //项目卡购买
                    case (int)OrderTypeEnum.ProjectCusts:
                    //定次卡购买
                    case (int)OrderTypeEnum.ProjectRecharge:
                    //开卡
                    case (int)OrderTypeEnum.Member:
                    //转账订单
                    case (int)OrderTypeEnum.GeneralOrderTransfer:
                    //CRM转账订单
                    case (int)OrderTypeEnum.ProjectOrderTransfer:
                    //会员门店转移
                    case (int)OrderTypeEnum.CustomerOrderTransfer:
                    //礼品订单
                    case (int)OrderTypeEnum.GiftOrder:
                        // Consumption-type orders are checked against consume activities using the
                        // order's DiscountMoney.
                        IsSetActivitysLuckDraws(member, (int)ActivityProjectCats.Consume, orderInfo.DiscountMoney, ref isSetLuckDraw);
                        break;
                    //账户充次
                    case (int)OrderTypeEnum.MemRechargeCount:
                    //储值
                    case (int)OrderTypeEnum.TopUpDeduction:
                    //积分转储值
                    case (int)OrderTypeEnum.PointForTopUp:
                        // For these top-up types, topUpOrder must not be null. The top-up check
                        // runs only for a positive TotalMoney, and the consume check always
                        // follows.
                        if (topUpOrder.TotalMoney > 0)
                        {
                            IsSetActivitysLuckDraws(member, (int)ActivityProjectCats.TopUp, topUpOrder.TotalMoney, ref isSetLuckDraw);
                        }
                        IsSetActivitysLuckDraws(member, (int)ActivityProjectCats.Consume, orderInfo.DiscountMoney, ref isSetLuckDraw);
                        break;
                    //退款订单
                    case (int)OrderTypeEnum.BackBill:
                        // Refunds check top-up activities with topUpOrder.TotalMoney without a
                        // positive-amount test, so topUpOrder must not be null here either.
                        IsSetActivitysLuckDraws(member, (int)ActivityProjectCats.TopUp, topUpOrder.TotalMoney, ref isSetLuckDraw);
                        break;
                    //以下都是返券，返折扣。没有优惠类活动
                    //客户转移
                    case (int)OrderTypeEnum.CustomerTransfer:
                        break;

                    //默认不处理
                    default:
                        break;
                }
            }
            // isSetLuckDraw is set through ref by IsSetActivitysLuckDraws, and a commit happens
            // only when one of the calls set it.
            if (isSetLuckDraw)
            {
                rBool = _UnitOfWork.Commit();
            }
            return rBool;
        }
    }
}
