/*
 * Applies one marketing activity to a member card. It first records an activity log, then,
 * depending on the activity's flags, credits gift balance and points, sends coupons and grants
 * count-based service items. Each grant writes its own change log before it adjusts the in-memory
 * memAccount totals; this method makes no repository call that saves memAccount itself. The
 * activity log is created first because the money and point logs reuse its BillCode and
 * CreateTime, and its Id is passed to the coupon sender. Only the count-item section catches
 * exceptions.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Web;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {

        /// <summary>
        /// newdate stamps the activity, money and point logs and is the cut-off date for coupon
        /// validity. The three ref collections belong to the caller and are only appended to or
        /// passed on here, never reset.
        /// </summary>
        public void UseActivity(Activity Activity, MemCard memCard, MemberAccount memAccount, DateTime newdate, ref Dictionary<string, string> mc, ref List<object> wx, ref List<object> dicConpon)
        {
            ActivityLog memActivityLog = new ActivityLog();//业务单据数据实体
            memActivityLog.Id = IdWorker.Current.nextId();
            memActivityLog.OrderType = 0;
            memActivityLog.BillCode = "";
            memActivityLog.MemID = memCard.Id;
            memActivityLog.ActId = Activity.Id;
            memActivityLog.ActType = Activity.ActType;
            memActivityLog.GiveMoney = Activity.GiveMoney;
            memActivityLog.GivePoint = Activity.GivePoint;
            memActivityLog.CreateUid = _WorkContext.User.UID;
            memActivityLog.CreateTime = newdate.ToLongValue();
            memActivityLog.ShopID = memCard.ShopID;
            memActivityLog.CompID = memCard.CompID;
            memActivityLog.OrderID = "";
            memActivityLog.ReduceAmount = Activity.ReduceAmount;

            // Saved before any grant so every later row can refer to it; the empty BillCode set
            // above is copied into the money and point logs.
            _ActivityLogRepository.Create(memActivityLog);


            // Both the flag and a positive amount are required, so a flag of 1 with GiveMoney 0
            // writes nothing.
            if (Activity.IsGiveMoney == 1 && Activity.GiveMoney > 0)
            {
                //1、写入会员余额变更记录
                MoneyLog moneylog = new MoneyLog();
                moneylog.Id = IdWorker.Current.nextId();
                moneylog.BillCode = memActivityLog.BillCode;
                moneylog.MemID = memCard.Id;
                moneylog.ShopID = memCard.ShopID;
                moneylog.CompID = memCard.CompID;
                moneylog.CreateTime = memActivityLog.CreateTime;
                // Type 3 selects the new-user change type and text; every other activity type is
                // logged with the recommendation type.
                if (Activity.ActType == 3)
                {
                    moneylog.ChangeType = (int)MemberBalanceChangeType.NewUserGiveActMoney;
                    moneylog.ChangeInfo = I18n.T("会员注册新人有礼余额变动");
                }
                else
                {
                    moneylog.ChangeType = (int)MemberBalanceChangeType.RecommendGiveActMoney;
                    moneylog.ChangeInfo = I18n.T("会员注册推荐有礼余额变动");
                }
                moneylog.ChangeMoney = Activity.GiveMoney;
                // The snapshot is taken before memAccount is changed further down: with Money 100
                // and GiveMoney 20 the log reads Start 100 and End 120, and Money becomes 120 only
                // after the log is saved.
                moneylog.StartMoney = memAccount.Money;
                moneylog.EndMoney = memAccount.Money + Activity.GiveMoney;
                moneylog.Create(_WorkContext.User);

                // The company's value-added service entries decide whether an extra balance-change
                // record goes through BusinessService; a null list skips that step, but the money
                // log is still saved.
                List<WelrelixValueServiceLog> nvslist = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);

                if (nvslist != null)
                {
                    if (nvslist.Any(p => p.ServiceName == "商家结算"))
                    {
                        // Matches an entry with that service name that either belongs to the
                        // current shop with IsPermanent 2 or 3, or has IsPermanent 0 or 1
                        // regardless of shop; the first match is used.
                        WelrelixValueServiceLog nakeval = nvslist.FirstOrDefault(p => p.ServiceName == "商家结算" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                        if (nakeval != null)//有权限
                        {
                            // The record is sent when IsPermanent is 1 or 2, or when PassDate is
                            // set and its date is not before today. IsPermanent 3 with yesterday's
                            // PassDate, or IsPermanent 0 with PassDate 0, sends nothing. "Today"
                            // is the system clock here, not newdate.
                            if (nakeval.IsPermanent == 1 || nakeval.IsPermanent == 2 || ((nakeval.PassDate > 0) ? (nakeval.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()) : false))
                            {
                                new BusinessService(_WorkContext).AddMemberBalanceChangesrecord(moneylog.ChangeMoney, moneylog.MemID, moneylog.ShopID, moneylog.ChangeType,
                            moneylog.AccountType, moneylog.BillCode, moneylog.CreateTime, false);
                            }
                        }
                    }


                }


                // Saved whether or not the extra record was sent.
                _MoneyLogRepository.Create(moneylog);
                //2、写入会员卡余额
                memAccount.Money = memAccount.Money + Activity.GiveMoney;
                // TotalGiveMoney accumulates all gifts, so it grows by the same amount as Money.
                memAccount.TotalGiveMoney = memAccount.TotalGiveMoney + Activity.GiveMoney;

            }

            // Same shape as the balance gift: with Point 50 and GivePoint 10 the log reads 50 to
            // 60, and both Point and TotalPoint rise by 10.
            if (Activity.IsGivePoint == 1 && Activity.GivePoint > 0)
            {
                //1、写入会员积分变更记录
                PointLog pointlog = new PointLog();
                pointlog.Id = IdWorker.Current.nextId();
                pointlog.BillCode = memActivityLog.BillCode;
                pointlog.MemID = memCard.Id;
                pointlog.StartPoint = memAccount.Point;
                pointlog.ChangePoint = Activity.GivePoint;
                pointlog.EndPoint = memAccount.Point + Activity.GivePoint;
                if (Activity.ActType == 3)
                {
                    pointlog.PointType = (int)MemberPointChangeType.NewUserGiveActPoint;
                    pointlog.ChangeInfo = I18n.T("会员注册新人有礼积分变动");
                }
                else
                {
                    pointlog.PointType = (int)MemberPointChangeType.RecommendGiveActPoint;
                    pointlog.ChangeInfo = I18n.T("会员注册推荐有礼积分变动");
                }
                pointlog.CreateTime = memActivityLog.CreateTime;
                // Shop and company come from the work context here, whereas the money log takes
                // them from memCard.
                pointlog.CompID = _WorkContext.CompID;
                pointlog.ShopID = _WorkContext.ShopID;
                pointlog.CreateUid = _WorkContext.User.UID;
                _PointLogRepository.Create(pointlog);
                //2、写入会员积分
                memAccount.Point = memAccount.Point + Activity.GivePoint;
                memAccount.TotalPoint = memAccount.TotalPoint + Activity.GivePoint;
            }

            // GiveConpon holds a JSON array of coupon ids with quantities.
            if (Activity.IsGiveConpon == 1 && !string.IsNullOrWhiteSpace(Activity.GiveConpon))
            {
                //1、写入会员卡券信息
                List<ActivityGiveConponDto> conpons = JsonConvert.DeserializeObject<List<ActivityGiveConponDto>>(Activity.GiveConpon);//要赠送的卡券
                foreach (var item in conpons)//循环送卡券
                {
                    var conpon = new ConponService(_WorkContext).GetByID(item.Id);
                    // Coupons that are not found or are flagged deleted are skipped without any
                    // message.
                    if (conpon != null && conpon.IsDelete == 0)
                    {
                        // Coupons with ValidType 2 are sent only while their ValidEndTime is on or
                        // after newdate's date; every other ValidType passes this check.
                        if (conpon.ValidType != 2 || conpon.ValidEndTime >= newdate.ToShortValue())//有效期方式是领取后几天有效时允许派发卡券
                        {
                            //不写异常 前端提示有异常接口正常返回况
                            List<MemCard> memlist = new List<MemCard>();
                            memlist.Add(memCard);
                            string error = "";
                            string couponsendcode = "";
                            // The sender reports failure through error instead of throwing. mc and
                            // wx are handed on by reference, the activity log Id is given as the
                            // source, and couponsendcode is not used afterwards.
                            new ConponSendLogService(_WorkContext).CommonSendConpon(conpon, item.Qty, memlist, memActivityLog.Id, newdate, 2, ref couponsendcode, ref mc, ref wx, ref error);
                            // Only coupons sent without error are reported to the caller, each as
                            // an object with ConponID and Qty as a string.
                            if (string.IsNullOrWhiteSpace(error))
                            {
                                dynamic dcp = new ExpandoObject();
                                dcp.ConponID = conpon.Id;
                                dcp.Qty = item.Qty.ToString();
                                dicConpon.Add(dcp);
                            }

                        }
                    }
                }
            }

            if (Activity.IsGiveCountCombo == 1 && !string.IsNullOrWhiteSpace(Activity.GiveCountCombo))
            {

                // Any exception in this section is logged and swallowed. Rows already created
                // before the failure stay in place, and the method returns normally.
                try
                {
                    //1、写入计次单
                    RechargeCountOrder countOrder = new RechargeCountOrder()//充次单
                    {
                        Id = IdWorker.Current.nextId(),
                        MemID = memCard.Id,
                        ShopID = memCard.ShopID,
                        Remark = I18n.T("新人有礼赠送计次项目"),
                        RevokeState = (int)RevokeStateEnum.None,
                    };
                    countOrder.Create(_WorkContext.User);
                    // The bill code is derived from the order Id, so the Id must be assigned
                    // first; every detail, count card and change log below copies this code.
                    countOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(countOrder.Id, BillTypeEnum.ProjectCountRecharge);
                    List<StartCountDto> giveList = JsonConvert.DeserializeObject<List<StartCountDto>>(Activity.GiveCountCombo);
                    foreach (var item in giveList)
                    {
                        var goodsinfo = new GoodsInfoService(_WorkContext).GetByID(item.Id, false);
                        // Unknown goods ids are skipped and add nothing to any total.
                        if (goodsinfo == null)
                            continue;

                        RechargeCountDetail countDetail = new RechargeCountDetail()//充次单明细
                        {
                            Id = IdWorker.Current.nextId(),
                            OrderID = countOrder.Id,
                            BillCode = countOrder.BillCode,
                            GoodsID = goodsinfo.Id,
                            GoodsCode = goodsinfo.GoodsCode,
                            GoodsName = goodsinfo.GoodsName,
                            TotalMoney = 0,
                            Staff = "",
                            PassDate = 0,
                            IsPoint = 0,
                            PointPercent = 0,
                            Point = 0,
                            CompID = memCard.CompID,
                            PurchasePrice = goodsinfo.XPrice,
                            Number = item.Qty,
                            DiscountPrice = 0,
                            DiscountAmount = 0,
                            CouponAmount = 0,
                            IsLimit = (int)GeneralBool.True,
                        };
                        // Totals build up item by item: quantities 3 and 2 give TotalCount 5 and
                        // memAccount.TotalCount +5, and after the loop RemainingCount +5.
                        countOrder.TotalCount += item.Qty;
                        // A positive special price wins over the list price; for example, Specials
                        // 0 and Price 30 gives 30.
                        decimal price = goodsinfo.Specials > 0 ? goodsinfo.Specials : goodsinfo.Price;
                        MemberCountCard memCount = new MemberCountCard()//会员卡次
                        {
                            Id = IdWorker.Current.nextId(),
                            BillCode = countOrder.BillCode,
                            CompID = countOrder.CompID,
                            ShopID = countOrder.ShopID,
                            MemID = countOrder.MemID,
                            GoodsID = goodsinfo.Id,
                            GoodsCode = goodsinfo.GoodsCode,
                            GoodsName = goodsinfo.GoodsName,
                            Number = item.Qty,
                            TotalNum = item.Qty,
                            PassDate = 0,
                            TotalMoney = 0,
                            ItemPrice = 0,
                            IsLimit = (int)GeneralBool.True,
                            DiscountAmount = 0,
                            Price = price,
                        };
                        _MemberCountCardRepository.Create(memCount);
                        // StartCount is 0 because each gift creates a new count card rather than
                        // topping up an existing one.
                        MemberCountChangeLog countChange = new MemberCountChangeLog()//次卡变更记录
                        {
                            Id = IdWorker.Current.nextId(),
                            BillCode = countOrder.BillCode,
                            CountID = memCount.Id,
                            GoodsID = goodsinfo.Id,
                            StartCount = 0,
                            ChangeCount = item.Qty,
                            EndCount = item.Qty,
                            ChangeType = (int)MemberCountChangeType.OnlinGiveActCount,
                            ChangeInfo = I18n.T("新人有礼赠送计次项目"),
                            CreateUid = _WorkContext.User.UID,
                            CreateTime = DateTime.Now.ToLongValue(),
                            ShopID = _WorkContext.ShopID,
                            CompID = _WorkContext.CompID,
                            MemID = countOrder.MemID,
                        };
                        // The change log is stamped with the current clock, unlike the balance and
                        // point logs, which use newdate.
                        _MemberCountChangeLogRepository.Create(countChange);
                        memAccount.TotalCount += item.Qty;
                        _RechargeCountDetailRepository.Create(countDetail);
                    }

                    // Saved after the loop so that TotalCount covers every item that was granted.
                    _RechargeCountOrderRepository.Create(countOrder);
                    countOrder.TotalNum = countOrder.TotalCount;
                    memAccount.RemainingCount += countOrder.TotalCount;
                }
                catch (Exception ex)
                {

                    // Only this count-item section has such a handler; failures in the earlier
                    // balance, point and coupon steps reach the caller.
                    LoggerHelper.Error("新人有礼赠送计次项目异常", ex);
                }

            }
        }
    }
}
