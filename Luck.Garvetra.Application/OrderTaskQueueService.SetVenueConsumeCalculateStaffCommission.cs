/*
 * Rebuilds the staff commission records for one venue order in a single unit of work and returns
 * whether the final commit succeeded. Existing logs for the bill code are deleted first. Lines
 * with GoodsType 3 then give one log per input staff, priced from a matched plan or a manual
 * amount and optionally averaged. Every other line gives one log per line. Those goods logs are
 * reshaped by any manual amounts before they are written. The venue step passes its refund sum to
 * the goods step through a shared local, and a missing venue returns false before the commit is
 * reached.
 */
using Dapper;
using Luck.Common.Utility;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Garvetra.SMS;
using Luck.Weixin.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class OrderTaskQueueService : BusinessService
    {

        /// <summary>
        /// 计算场地消费获得返佣
        /// </summary>
        /// <param name="model">订单数据对象</param>
        /// <param name="inputStaffs">返佣员工</param>
        /// <param name="inputDetails">订单明细</param>
        /// <param name="payments">支付方式</param>
        /// <param name="member">会员数据</param>
        /// <returns></returns>
        public bool SetVenueConsumeCalculateStaffCommission(
            OrderLog model,
            List<OrderStaffCommissionDto> inputStaffs,
            List<VenueOrderDetailInputDto> inputDetails,
            List<OrderPaymentDto> payments,
            MemCard member)
        {
            #region 生成员工绩效

            // 清理历史数据
            List<StaffCommissionLog> reports = new StaffCommissionLogService(_WorkContext).GetCommissionReportList(model.BillCode);
            // Old logs for this bill code are removed first, so running the method again for the
            // same order replaces the records instead of adding to them.
            if (reports != null && reports.Any())
            {
                foreach (var item in reports)
                {
                    _StaffCommissionLogRepository.Delete(item);
                }
            }

            // 订单明细营销
            List<StaffCommissionLog> staffCommissionLogs = new List<StaffCommissionLog>();

            // 查询方案
            StaffCommissionPlanService _CommissionPlanService = new StaffCommissionPlanService(_WorkContext);

            // Holds the refund sum from the venue step so the goods step can take it out of its
            // denominator. It stays 0 when there are no GoodsType 3 lines.
            var dicountedAmount = 0m;

            if (inputDetails != null)
            {
                // Only lines with GoodsType 3 enter this block. Every other line is handled in the
                // goods section further down.
                List<VenueOrderDetailInputDto> span = inputDetails.Where(p => p.GoodsType == 3).ToList();
                if (span.Count > 0)
                {
                    // The first matching line supplies the IndustryObjectID used for both the
                    // payment query and the venue lookup. The ids on the other lines are not read.
                    VenueOrderDetailInputDto btime = span[0];
                    decimal _itemMoney = span.Sum(p => p.TotalMoney);
                    decimal _itemDiscount = span.Sum(p => p.DiscountAmount);
                    decimal _itemCoupon = span.Sum(p => p.CouponAmount);
                    // These are totals over all GoodsType 3 lines. For example, money 100,
                    // discount 10 and coupon 5 give a real amount of 85, which is the base for the
                    // Scale plan below.
                    decimal _itemRealMoney = _itemMoney - _itemDiscount - _itemCoupon;
                    // The company id and the escaped object id are placed straight into the SQL
                    // text. The rows with OrderStatus 0 are summed and used below as the refunded
                    // amount.
                    var refuned = _GarvetraDapperHelper.Instance.Get<OrderPayment>($"SELECT * FROM `tbl_order_payment` WHERE `CompID` = {_WorkContext.CompID} AND `IndustryObjectID` = '{MySqlHelper.EscapeString(btime.IndustryObjectID ?? "")}' AND `OrderStatus` = 0");
                    var orderPaymentRefund = refuned.Sum(p => p.PayAmount);
                    dicountedAmount = orderPaymentRefund;
                    var dicountedItemPayments = new List<OrderPaymentDto>();
                    // Payments are only scaled when the refund is smaller than the item money.
                    // Otherwise the list holds only the refund rows added next.
                    var currentAmount = _itemMoney - orderPaymentRefund;
                    if (currentAmount > 0)
                    {
                        //需求：存在退款时，需要扣除部分佣金。计算广东有效支付方式占比，然后乘以当前存在优惠价格的支付方式；实付金额 =该笔商品费用 / 订单总额（优惠价格） * 实付价格
                        foreach (var item in payments)
                        {
                            // The scaled amount is written to a copy, so the caller's payment
                            // objects keep their original values. Example: item
                            // money 100, refund 20, DiscountMoney 200 and a payment of 150 gives
                            // (100 - 20) / 200 * 150 = 60. When DiscountMoney is 0 the share is 0,
                            // which avoids a division by zero.
                            dicountedItemPayments.Add(new OrderPaymentDto()
                            {
                                PaymentCode = item.PaymentCode,
                                PayAmount = model.DiscountMoney == 0m ? 0m : ((_itemMoney - orderPaymentRefund) / model.DiscountMoney * item.PayAmount),
                                PayContent = item.PayContent,
                                CreateTime = item.CreateTime
                            });
                        }
                    }

                    // The queried rows are appended at their full amounts, with no scaling. This
                    // happens even when no scaled payments were added, so their amounts count
                    // toward the bases of the matching payment codes.
                    foreach (var item in refuned)
                    {
                        var paymentItem = new OrderPaymentDto()
                        {
                            PaymentCode = item.PaymentCode,
                            PayAmount = item.PayAmount,
                            PayContent = item.PayContent,
                            CreateTime = item.CreateTime
                        };

                        dicountedItemPayments.Add(paymentItem);
                    }

                    // The plan list is fetched once and passed to GetPlanByCondition for each
                    // staff member, so it is not reloaded inside the loop.
                    var staffPlans = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID((int)ComissionModel.Venue);

                    // The venue is found by id in the cached venue list. Its Id and RegionID then
                    // feed the plan match.
                    var region = new VenueInfoService(_WorkContext).GetCacheList().Find(p => p.Id == btime.IndustryObjectID);
                    if (region == null)
                    {
                        // This returns before the Commit call at the end, so nothing this method
                        // did is committed by it.
                        return false;
                    }

                    if (inputStaffs != null)
                    {
                        // Input staff ids with no matching record are skipped, so they produce no
                        // log and do not count toward the averaging divisor.
                        foreach (var dto in inputStaffs)
                        {
                            var _staff = new StaffInfoService(_WorkContext).GetByID(dto.StaffId);
                            if (_staff != null)
                            {
                                // The plan is matched on shop, member level, staff class, venue
                                // and region. When nothing matches, plan is null, the amounts stay
                                // 0 and the remark notes that no template was found.
                                var plan = new StaffCommissionPlanService(_WorkContext).GetPlanByCondition(staffPlans, ComissionModel.Venue, model.ShopID, member.LevelID, _staff.ClassId, region.Id, region.RegionID);
                                var staffCommissionLogItem = new StaffCommissionLog
                                {
                                    Id = IdWorker.Current.nextId(),
                                    GoodsID = "",
                                    ClassID = _staff.ClassId,
                                    LevelID = member.LevelID,
                                    OrderCode = model.BillCode,
                                    StaffID = _staff.Id,
                                    ShopID = model.ShopID,
                                    StaffType = (int)ComissionModel.Venue,
                                };
                                decimal commissionMoneyItem = 0; //默认佣金为0
                                decimal commissionPointItem = 0; //默认积分为0
                                decimal commissionOtherItem = 0, amoutCommissionItem;
                                amoutCommissionItem = 0;

                                // A positive manual amount overrides the plan completely. The
                                // whole amount goes into Project, and Money, Point and Other stay
                                // 0.
                                if (dto.CommissionMoney > decimal.Zero)
                                {
                                    amoutCommissionItem = dto.CommissionMoney;
                                }
                                else
                                {
                                    if (plan != null)
                                    {
                                        switch (plan.ComissionType)
                                        {
                                            case (int)ComissionType.Fixed: //固定金额
                                                                           //金额部分计算
                                                if (dicountedItemPayments.Any(p => p.PaymentCode == "002" || p.PaymentCode == "011"))
                                                {
                                                    // The Money base is the sum of the adjusted payments
                                                    // with codes 002 or 011. This includes any refund
                                                    // rows that carry those codes.
                                                    commissionMoneyItem = _CommissionPlanService.CaculateCommission(dicountedItemPayments.Where(p => p.PaymentCode == "002" || p.PaymentCode == "011").Sum(p => p.PayAmount), 1, plan.Money, plan.MoneyUnit);
                                                }
                                                //积分部分计算
                                                if (dicountedItemPayments.Any(p => p.PaymentCode == "003"))
                                                {
                                                    commissionPointItem = _CommissionPlanService.CaculateCommission(dicountedItemPayments.Where(p => p.PaymentCode == "003").Sum(p => p.PayAmount), 1, plan.Point, plan.PointUnit);
                                                }
                                                //其他支付方式，优惠卷
                                                if (dicountedItemPayments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003")
                                                    || _itemCoupon > 0)
                                                {
                                                    // The base for Other is the sum of every remaining
                                                    // payment code plus the total coupon amount. For
                                                    // example, 30 in other payments and a coupon of 10
                                                    // give 40, and a coupon alone still produces a base.
                                                    var otherAmount = dicountedItemPayments.Where(p => p.PaymentCode != "002" && p.PaymentCode != "011" && p.PaymentCode != "003").Sum(p => p.PayAmount);

                                                    commissionOtherItem = _CommissionPlanService.CaculateCommission(otherAmount + _itemCoupon, 1, plan.Other, plan.OtherUnit);
                                                }
                                                break;
                                            case (int)ComissionType.Scale: //比例
                                                // The Scale type takes the plan rate against the
                                                // real amount after discount and coupon. It does not
                                                // use the payment split, so refunds do not reduce
                                                // it.
                                                amoutCommissionItem = _CommissionPlanService.CaculateProjectCommission(_itemRealMoney, 1, plan.Project, plan.ProjectUnit, null);
                                                break;
                                            default: //据实填写
                                                break;
                                        }
                                    }
                                }

                                staffCommissionLogItem.Money = commissionMoneyItem;
                                staffCommissionLogItem.Point = commissionPointItem;
                                staffCommissionLogItem.Other = commissionOtherItem;
                                staffCommissionLogItem.Project = amoutCommissionItem;
                                staffCommissionLogItem.Create(_WorkContext.User);

                                staffCommissionLogItem.CreateTime = model.CreateTime;

                                // This branch counts the input staff, not the logs that were
                                // built. Skipped staff can therefore still trigger the averaging
                                // remark.
                                if (SysArguments.ManyStaffCommissionWay == (int)ManyStaffCommissionWay.Average && inputStaffs.Count > 1)
                                {
                                    staffCommissionLogItem.Remark = string.Format("{0}{1}，备注：{2}", "场地消费", "平均计算", dto.Remark);
                                }
                                else if (dto.CommissionMoney > decimal.Zero)
                                {
                                    staffCommissionLogItem.Remark = string.Format("{0}{1}，备注：{2}", "场地消费", "", dto.Remark);
                                }
                                else
                                {
                                    staffCommissionLogItem.Remark = string.Format("{0}{1}，备注：{2}", "场地消费", plan != null ? "" : "：未找到匹配模版", dto.Remark);
                                }
                                staffCommissionLogs.Add(staffCommissionLogItem);

                            }
                        }
                    }

                    // In average mode, the log with the largest combined total is the only source.
                    // Each of its four parts is divided by the number of logs, and every log is
                    // overwritten with the same values. For example, a top log with Money 90 and 3
                    // logs gives each log Money 30. Parts that are 0 or less become 0.
                    if (SysArguments.ManyStaffCommissionWay == (int)ManyStaffCommissionWay.Average)
                    {
                        if (staffCommissionLogs.Count > 0)
                        {
                            var _totalRecord = staffCommissionLogs.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();

                            decimal money = 0, point = 0, other = 0, project = 0;

                            money = _totalRecord.Money > 0 ? (_totalRecord.Money / staffCommissionLogs.Count).Precision(5) : 0;
                            point = _totalRecord.Point > 0 ? (_totalRecord.Point / staffCommissionLogs.Count).Precision(5) : 0;
                            other = _totalRecord.Other > 0 ? (_totalRecord.Other / staffCommissionLogs.Count).Precision(5) : 0;
                            project = _totalRecord.Project > 0 ? (_totalRecord.Project / staffCommissionLogs.Count).Precision(5) : 0;

                            staffCommissionLogs.ForEach(p =>
                            {
                                p.Money = money;
                                p.Point = point;
                                p.Other = other;
                                p.Project = project;
                                _StaffCommissionLogRepository.Create(p);
                            });
                        }
                    }
                    else
                    {
                        // Outside average mode, each staff member keeps their own computed
                        // amounts.
                        staffCommissionLogs.ForEach((dtoItem) =>
                        {
                            _StaffCommissionLogRepository.Create(dtoItem);
                        });
                    }
                }

                #region 商品和次卡卷，记录人员完成次数

                // The goods section runs whenever inputDetails is not null, even when no GoodsType
                // 3 lines exist.
                List<StaffCommissionLog> goodCommissionLogs = new List<StaffCommissionLog>();

                List<VenueOrderDetailInputDto> goodDetails = inputDetails.Where(p => p.GoodsType != 3).ToList();

                var goodDicountedItemPayments = new List<OrderPaymentDto>();
                // The adjusted payment list is built once for all goods lines. The Fixed case
                // below therefore uses the same shared bases for every line.
                if (goodDetails.Count > 0)
                {
                    foreach (var item in payments)
                    {
                        // The denominator leaves out the refunded amount found for the venue
                        // lines, and each copy is scaled from the original payment amount.
                        // Example: goods total 50, DiscountMoney 200, refunds 20 and an item at 60
                        // gives 50 / 180 * 60 ≈ 16.67. If the denominator comes to 0, every
                        // payment becomes 0.
                        goodDicountedItemPayments.Add(new OrderPaymentDto()
                        {
                            PaymentCode = item.PaymentCode,
                            PayAmount = model.DiscountMoney - dicountedAmount == 0m ? 0m : (goodDetails.Sum(p => p.TotalMoney) / (model.DiscountMoney - dicountedAmount) * item.PayAmount),
                            PayContent = item.PayContent,
                            CreateTime = item.CreateTime
                        });
                    }
                }

                // Each goods line gets its own log. The plan is matched on the line's
                // IndustryObjectID, the shop and the member level, without staff class or region.
                goodDetails.ForEach(goodDetailItem =>
                {
                    // The log built here records the goods id and goods class. The member level
                    // comes from the member card.
                    var plan = _CommissionPlanService.GetPlanByCondition(goodDetailItem.IndustryObjectID, ComissionModel.Venue, model.ShopID, member.LevelID);
                    var staffCommissionLogItem = new StaffCommissionLog
                    {
                        Id = IdWorker.Current.nextId(),
                        GoodsID = goodDetailItem.GoodsID,
                        ClassID = goodDetailItem.GoodsClassID,
                        LevelID = member.LevelID,
                        OrderCode = model.BillCode,
                        ShopID = model.ShopID,
                        StaffType = (int)ComissionModel.Venue,
                    };
                    decimal commissionMoneyItem = 0; //默认佣金为0
                    decimal commissionPointItem = 0; //默认积分为0
                    decimal commissionOtherItem = 0, amoutCommissionItem;
                    amoutCommissionItem = 0;

                    if (plan != null)
                    {
                        switch (plan.ComissionType)
                        {
                            case (int)ComissionType.Fixed: //固定金额
                                                           //金额部分计算
                                if (goodDicountedItemPayments.Any(p => p.PaymentCode == PaymetCodeDefine.AliPay || p.PaymentCode == PaymetCodeDefine.WxPay))
                                {
                                    // The Money part is computed from the shared goods payment
                                    // share of the AliPay and WxPay codes, not from this line's
                                    // own amount.
                                    commissionMoneyItem = _CommissionPlanService.CaculateCommission(goodDicountedItemPayments.Where(p => p.PaymentCode == PaymetCodeDefine.AliPay || p.PaymentCode == PaymetCodeDefine.WxPay).Sum(p => p.PayAmount), 1, plan.Money, plan.MoneyUnit);
                                }
                                //积分部分计算
                                if (goodDicountedItemPayments.Any(p => p.PaymentCode == PaymetCodeDefine.Point))
                                {
                                    commissionPointItem = _CommissionPlanService.CaculateCommission(goodDicountedItemPayments.Where(p => p.PaymentCode == PaymetCodeDefine.Point).Sum(p => p.PayAmount), 1, plan.Point, plan.PointUnit);
                                }
                                //其他支付方式，优惠卷，优惠金额
                                if (goodDicountedItemPayments.Any(p => p.PaymentCode != PaymetCodeDefine.AliPay && p.PaymentCode != PaymetCodeDefine.WxPay && p.PaymentCode != PaymetCodeDefine.Point)
                                    || goodDetailItem.CouponAmount > 0 || goodDetailItem.DiscountAmount > 0
                                    )
                                {
                                    var otherAmount = goodDicountedItemPayments.Where(p => p.PaymentCode != PaymetCodeDefine.AliPay && p.PaymentCode != PaymetCodeDefine.WxPay && p.PaymentCode != PaymetCodeDefine.Point).Sum(p => p.PayAmount);

                                    // Unlike the venue step, the Other base also adds this line's
                                    // discount, together with its coupon.
                                    commissionOtherItem = _CommissionPlanService.CaculateCommission(otherAmount + goodDetailItem.CouponAmount + goodDetailItem.DiscountAmount, 1, plan.Other, plan.OtherUnit);
                                }
                                break;
                            case (int)ComissionType.Scale: //比例
                                // The Scale base is the line total minus its discount. The coupon
                                // is not subtracted here, unlike in the venue calculation.
                                amoutCommissionItem = _CommissionPlanService.CaculateProjectCommission(goodDetailItem.TotalMoney - goodDetailItem.DiscountAmount, 1, plan.Project, plan.ProjectUnit);
                                break;
                            default: //据实填写
                                break;
                        }
                    }

                    staffCommissionLogItem.Money = commissionMoneyItem;
                    staffCommissionLogItem.Point = commissionPointItem;
                    staffCommissionLogItem.Other = commissionOtherItem;
                    staffCommissionLogItem.Project = amoutCommissionItem;
                    staffCommissionLogItem.Create(_WorkContext.User);

                    staffCommissionLogItem.CreateTime = model.CreateTime;

                    // The remark carries no staff note, because these logs are created per goods
                    // line rather than per input staff.
                    staffCommissionLogItem.Remark = string.Format("{0}{1}", "场地消费", plan != null ? "" : "：未找到匹配模版");
                    goodCommissionLogs.Add(staffCommissionLogItem);

                });

                //员工手动添加提成
                if (inputStaffs != null)
                {
                    // The goods logs are written only inside this branch. When no input staff has
                    // a positive manual amount, they are built but not stored.
                    if (inputStaffs.Any(p => p.CommissionMoney > 0))
                    {
                        //计算总金额、次数
                        foreach (var inputStaff in from p in inputStaffs
                                                   where p.CommissionMoney > decimal.Zero
                                                   select p)
                        {
                            // The counter is reset for each staff member, so the last-record check
                            // at each level refers to that staff member's own records.
                            var index = 0;
                            if (inputStaff.CommissionMoney > 0 && goodCommissionLogs.Any(p => p.StaffID == inputStaff.StaffId))
                            {
                                var totalMoney = goodCommissionLogs.Where(p => p.StaffID == inputStaff.StaffId).Sum(p => p.Money + p.Point + p.Other + p.Project);
                                var number = goodCommissionLogs.Where(p => p.StaffID == inputStaff.StaffId).Count();
                                // When the matched records total zero, the manual amount is split
                                // evenly and the last record takes the rest, so the parts add up
                                // exactly. For example, 100 over 3 records gives 33.33333,
                                // 33.33333 and 33.33334.
                                if (totalMoney == 0)
                                {
                                    var pjz = (inputStaff.CommissionMoney / number).Precision(5);
                                    goodCommissionLogs.ForEach(p =>
                                    {
                                        if (p.StaffID == inputStaff.StaffId)
                                        {
                                            index++;
                                            p.Money = 0;
                                            p.Project = 0;
                                            p.Other = 0;
                                            if (index == number)
                                            {
                                                p.Project = inputStaff.CommissionMoney - pjz * (number - 1);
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
                                    // When the matched records have a total, the amount is split
                                    // in proportion to each record's combined value, and the last
                                    // record takes whatever is left. For example, totals of 30 and
                                    // 70 with a manual amount of 50 give 15 and 35.
                                    decimal totalCommission = 0;
                                    goodCommissionLogs.ForEach(p =>
                                    {
                                        if (p.StaffID == inputStaff.StaffId)
                                        {
                                            index++;
                                            if (index == number)
                                            {
                                                p.Project = inputStaff.CommissionMoney - totalCommission;
                                            }
                                            else
                                            {
                                                p.Project = totalMoney == 0 ? 0 : (inputStaff.CommissionMoney * (p.Money + p.Point + p.Other + p.Project) / totalMoney).Precision(5);
                                                totalCommission += p.Project;
                                            }
                                            // After redistribution, the whole share sits in
                                            // Project, and Money, Point and Other are cleared.
                                            p.Money = 0;
                                            p.Point = 0;
                                            p.Other = 0;
                                        }
                                    });
                                }
                            }
                        }
                        //写入提成
                        goodCommissionLogs.ForEach(p =>
                        {
                            // Each goods log is written with a trade count of 1, whether or not
                            // redistribution changed it.
                            p.TradeCount = 1;
                            _StaffCommissionLogRepository.Create(p);
                        });
                    }
                }
                #endregion
            }


            #endregion

            // The deletes and creates made through the repository are committed here, and the
            // method returns the commit result.
            return _UnitOfWork.Commit();
        }
    }
}
