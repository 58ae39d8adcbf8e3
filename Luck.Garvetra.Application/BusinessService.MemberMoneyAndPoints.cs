/*
 * Records changes to a member's stored-value balances, points and family-card quota, and spreads
 * referral points up a member's referrer chain. Each money or point method mutates the passed
 * MemberAccount in memory, then writes a MoneyLog or PointLog row holding start, change and end
 * values through the repositories. The money methods also consult the company's value-added
 * service list and, when the 商家结算 entry is active, write a balance-change or consumption-detail
 * record as well. The referral methods read percentages from RefererSetup, award points through
 * the point methods, run MemberUpgrade and then save the referrer card and account. The
 * RechargeCount variants repeat the money and point logic for RechargeCountOrder with smaller case
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Luck.Garvetra.DTO;
using System.Linq.Expressions;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Utility;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Extensions;
using Luck.Server.Application;
using System.Transactions;
using Luck.Server.DTO;
using Luck.TuyaIoT;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Common.Redis;
namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// 会员金额变动流水
        /// </summary>
        /// <param name="model"></param>
        /// <param name="memberAccount"></param>
        /// <param name="chageType"></param>
        /// <param name="changeMoney"></param>
        /// <param name="changeInfo"></param>
        protected void UpdateMemberMoney(OrderLog model, MemberAccount memberAccount, MoneyChangeTypeEnum chageType, decimal changeMoney, string changeInfo,bool isOnline = false,int accountType = 0,bool ismoney = false)
        {
            // A zero change writes nothing and leaves the account untouched, so callers need not
            // filter out zero amounts themselves.
            if (changeMoney != 0)
            {
                // Only the two deduction types flip the sign, so callers pass a positive amount
                // for them. Every other type keeps the sign it was given, e.g. 消费扣减 with 30
                // becomes -30, while 赠送扣减 with 30 stays 30.
                switch (chageType)
                {

                    case MoneyChangeTypeEnum.储值扣减:
                    case MoneyChangeTypeEnum.消费扣减:
                        changeMoney *= -1;
                        break;
                    case MoneyChangeTypeEnum.充值返现:
                        break;
                    case MoneyChangeTypeEnum.储值充值:
                        break;
                    case MoneyChangeTypeEnum.赠送充值:
                        break;
                    case MoneyChangeTypeEnum.上门充值:
                        break;
                    case MoneyChangeTypeEnum.赠送扣减:
                        break;
                    case MoneyChangeTypeEnum.余额转储值:
                        break;
                    case MoneyChangeTypeEnum.修改明细扣款:
                        break;
                    case MoneyChangeTypeEnum.修改明细充值:
                        break;
                    default:
                        break;
                }
                // The log is built after the sign flip, so ChangeMoney already holds the signed
                // value used to move the balance.
                var moneyLog = new MoneyLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = model.BillCode,
                    MemID = model.MemID,
                    ShopID = model.ShopID,
                    ChangeInfo = changeInfo,
                    ChangeType = (int)chageType,
                    ChangeMoney = changeMoney,
                    AccountType = accountType
                };

                // accountType picks the balance field: 1 PetrolMoney, 2 DieselOilMoney, 3
                // NaturalGasMoney, 4 GiveMoney, and any other value, including the default 0,
                // Money. All five branches follow the same start/change/end pattern.
                switch (accountType)
                {
                    case 1:
                        moneyLog.StartMoney = memberAccount.PetrolMoney;
                        // When isOnline is false, the balance always moves by changeMoney and
                        // EndMoney is StartMoney plus ChangeMoney. When it is true, only positive
                        // changes move the balance. A negative change leaves the balance as is and
                        // rebuilds the log from it.
                        if (isOnline == false)
                        {
                            memberAccount.PetrolMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                        }
                        else
                        if (changeMoney > 0)
                        {
                            memberAccount.PetrolMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = memberAccount.PetrolMoney; //储值余额
                        }
                        else
                        {
                            // For an online deduction the balance is read as the post-change
                            // value. With PetrolMoney 80 and changeMoney -20, StartMoney becomes
                            // 80 - (-20) = 100 and EndMoney stays 80.
                            moneyLog.StartMoney = memberAccount.PetrolMoney - changeMoney;
                            moneyLog.EndMoney = memberAccount.PetrolMoney;
                        }
                        break;
                    case 2:
                        moneyLog.StartMoney = memberAccount.DieselOilMoney;
                        if (isOnline == false)
                        {
                            memberAccount.DieselOilMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                        }
                        else
                        if (changeMoney > 0)
                        {
                            memberAccount.DieselOilMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = memberAccount.DieselOilMoney; //储值余额
                        }
                        else
                        {
                            // Same online back-computation as the other account types, applied to
                            // DieselOilMoney.
                            moneyLog.StartMoney = memberAccount.DieselOilMoney - changeMoney;
                            moneyLog.EndMoney = memberAccount.DieselOilMoney;
                        }
                        break;
                    case 3:
                        moneyLog.StartMoney = memberAccount.NaturalGasMoney;
                        if (isOnline == false)
                        {
                            memberAccount.NaturalGasMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                        }
                        else
                        if (changeMoney > 0)
                        {
                            memberAccount.NaturalGasMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = memberAccount.NaturalGasMoney; //储值余额
                        }
                        else
                        {
                            moneyLog.StartMoney = memberAccount.NaturalGasMoney - changeMoney;
                            moneyLog.EndMoney = memberAccount.NaturalGasMoney;
                        }
                        break;
                    case 4:
                        moneyLog.StartMoney = memberAccount.GiveMoney;
                        if (isOnline == false)
                        {
                            memberAccount.GiveMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                        }
                        else
                        if (changeMoney > 0)
                        {
                            memberAccount.GiveMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = memberAccount.GiveMoney; //储值余额
                        }
                        else
                        {
                            // For GiveMoney the online negative case also back-computes StartMoney
                            // and does not touch the balance.
                            moneyLog.StartMoney = memberAccount.GiveMoney - changeMoney;
                            moneyLog.EndMoney = memberAccount.GiveMoney;
                        }
                        break;
                    default:
                        moneyLog.StartMoney = memberAccount.Money;
                        if (isOnline == false)
                        {
                            memberAccount.Money += changeMoney; //储值余额
                            moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                        }
                        else
                        if (changeMoney > 0)
                        {
                            memberAccount.Money += changeMoney; //储值余额
                            moneyLog.EndMoney = memberAccount.Money; //储值余额
                        }
                        else
                        {
                            // Default-account online deduction, e.g. Money 50 and changeMoney -10
                            // logs 60 to 50 with no change to Money.
                            moneyLog.StartMoney = memberAccount.Money - changeMoney;
                            moneyLog.EndMoney = memberAccount.Money;
                        }
                        break;

                }
                //赠送扣减时累计总赠送余额，只增不减
                if (chageType == MoneyChangeTypeEnum.赠送扣减)
                {
                    // TotalGiveMoney gets the signed amount exactly as passed, because 赠送扣减 is not
                    // negated in the sign switch above.
                    memberAccount.TotalGiveMoney += changeMoney;
                }
                // Create runs before the settlement block, which reads moneyLog.CreateTime when it
                // writes its own records.
                moneyLog.Create(_WorkContext.User);
                //判断参数设置中是否启用
                var yyelist = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
                // The settlement records are written only if the company's service list is
                // non-null and contains a 商家结算 entry. Otherwise only the MoneyLog is written.
                if (yyelist != null)
                {
                    //判断是否存在此功能
                    var models = yyelist.Any(p => p.ServiceName == "商家结算");
                    // The next filter matches the 商家结算 entry when IsPermanent is 0 or 1 for any
                    // shop, or when IsPermanent is 2 or 3 and ShopID equals the current shop.
                    // FirstOrDefault keeps the first such entry in list order.
                    if (models)
                    {
                        //判断是否没启用
                        var model1 = yyelist.FirstOrDefault(p => p.ServiceName == "商家结算" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3) || p.IsPermanent == 0 || p.IsPermanent == 1));
                        if (model1 != null)
                        {
                            //判断是永久有效、临时有效且是刚启用、临时有效且未过使用期限
                            if (model1.IsPermanent == 1 || model1.IsPermanent == 2 || (model1.PassDate > 0 && model1.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                            {
                                // The entry counts as active for IsPermanent 1 or 2, or for a
                                // PassDate above 0 whose day is today or later. An IsPermanent 0
                                // entry with PassDate 0 therefore writes nothing. A positive
                                // change goes to the balance-change record with the ismoney flag,
                                // and a negative one to the consumption detail.
                                if (changeMoney > 0)
                                {
                                    //会员余额变化记录
                                    AddMemberBalanceChangesrecord(moneyLog.ChangeMoney, moneyLog.MemID, moneyLog.ShopID, moneyLog.ChangeType, moneyLog.AccountType, moneyLog.BillCode, moneyLog.CreateTime,ismoney);
                                }
                                else
                                {
                                    // Consumption details take the magnitude. A ChangeMoney of -25
                                    // is passed as 25 along with the account type.
                                    AddConsumptionDetail(Math.Abs(moneyLog.ChangeMoney), moneyLog.MemID, moneyLog.BillCode, moneyLog.CreateTime, moneyLog.AccountType);
                                }
                            }
                        }
                    }
                }
                // Only the log row is created here. The mutated memberAccount is not saved by this
                // method.
                _MoneyLogRepository.Create(moneyLog);
            }
        }
        /// <summary>
        /// 会员积分变动流水
        /// </summary>
        /// <param name="model"></param>
        /// <param name="memberAccount"></param>
        /// <param name="pointType"></param>
        /// <param name="changePoint"></param>
        /// <param name="changeInfo"></param>
        protected void UpdateMemberPoint(OrderLog model, MemberAccount memberAccount, PointChangeTypeEnum pointType, decimal changePoint, string changeInfo, bool isOnline = false, decimal returnTotalPoint = 0)
        {
            // A zero point change returns without logging or touching Point or TotalPoint.
            if (changePoint != 0)
            {
                // StartPoint is captured before any change, and MemID comes from the account
                // rather than the order.
                var pointLog = new PointLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = model.BillCode,
                    MemID = memberAccount.MemID,
                    ShopID = model.ShopID,
                    ChangeInfo = changeInfo,
                    PointType = (int)pointType,
                    StartPoint = memberAccount.Point,
                    ChangePoint = changePoint
                };

                // Earning types must be non-negative and also raise TotalPoint. Deduction types
                // must be non-positive. The 修改明细 types add returnTotalPoint to TotalPoint instead.
                // Any other type applies the change with no sign check.
                switch (pointType)
                {
                    case PointChangeTypeEnum.储值积分:
                    case PointChangeTypeEnum.赠送积分:
                    case PointChangeTypeEnum.推广会员消费赠送积分:
                    case PointChangeTypeEnum.推广会员储值赠送积分:
                    case PointChangeTypeEnum.推荐奖励积分:
                    case PointChangeTypeEnum.推荐人储值奖励积分:
                        // A negative amount for an earning type is dropped silently: no log, and
                        // no change to Point or TotalPoint.
                        if (changePoint < 0)
                        {
                            return;
                        }
                        memberAccount.TotalPoint += changePoint; //总积分只增不减
                        break;
                    case PointChangeTypeEnum.消费抵扣积分:
                    case PointChangeTypeEnum.扣减积分:
                    case PointChangeTypeEnum.取消订单返还积分:
                        // A positive amount for a deduction type is dropped the same way, so
                        // callers pass deductions as negative numbers.
                        if (changePoint > 0)
                        {
                            return;
                        }
                        break;
                    case PointChangeTypeEnum.修改明细获得积分:
                    case PointChangeTypeEnum.修改明细扣除积分:
                        // For the 修改明细 types, TotalPoint moves by returnTotalPoint, not
                        // changePoint, so the two can differ. The default 0 leaves TotalPoint
                        // unchanged.
                        memberAccount.TotalPoint += returnTotalPoint; //总积分只增不减
                        break;
                    default:
                        break;
                }

                // Same offline/online rule as money. Offline always applies the change, and online
                // applies only positive changes.
                if (isOnline == false)
                {
                    memberAccount.Point += changePoint; //积分余额
                    pointLog.EndPoint = pointLog.StartPoint + pointLog.ChangePoint;
                }
                else
                if (changePoint > 0)
                {
                    memberAccount.Point += changePoint; //积分余额
                    pointLog.EndPoint = memberAccount.Point; //积分余额
                }
                else
                {
                    // Online deduction back-computes the start. With Point 40 and changePoint -15,
                    // StartPoint is 55 and EndPoint is 40.
                    pointLog.StartPoint = memberAccount.Point - changePoint;
                    pointLog.EndPoint = memberAccount.Point;
                }
                pointLog.Create(_WorkContext.User);
                // As with money, only the log is persisted here. The caller saves memberAccount.
                _PointLogRepository.Create(pointLog);
            }
        }
        /// <summary>
        /// 多级分销设置
        /// </summary>
        /// <param name="model"></param>
        /// <param name="member"></param>
        protected void DealWithRefererSetup(OrderLog model, MemCard member, decimal payAmount, ref List<MemCard> RefererList, ref List<MemberAccount> RefererAccountList)
        {
            #region 推广积分
            // Recommendedway 0 bases referral points on the order's TotalPoint, and 1 bases them
            // on payAmount. Each needs its base above zero. Any other Recommendedway value awards
            // nothing.
            if ((RefererSetup.Recommendedway == 0 && model.TotalPoint > 0) || (RefererSetup.Recommendedway == 1 && payAmount > 0))
            {
                var _memberAccountService = new MemberAccountService(_WorkContext);
                if (!string.IsNullOrEmpty(member.ExtTree))
                {
                    // ExtTree is split on '|'. Position 1 is the level-1 referrer, position 2 the
                    // level-2 referrer, and so on.
                    string[] mids = member.ExtTree.Split('|');
                    // i runs 1..mids.Length, and only levels up to RefererSetup.CkLevel are
                    // processed. A 5-entry tree with CkLevel 3 pays the first three referrers.
                    for (int i = 1; i < (mids.Length + 1); i++)
                    {
                        if (i <= RefererSetup.CkLevel)
                        {
                            string mid = mids[i - 1];
                            decimal rate = 0;
                            // Only levels 1 to 8 have a configured rate. Deeper levels keep rate 0
                            // and are skipped even if CkLevel allows them.
                            switch (i)
                            {
                                case 1: rate = RefererSetup.Level1; break;
                                case 2: rate = RefererSetup.Level2; break;
                                case 3: rate = RefererSetup.Level3; break;
                                case 4: rate = RefererSetup.Level4; break;
                                case 5: rate = RefererSetup.Level5; break;
                                case 6: rate = RefererSetup.Level6; break;
                                case 7: rate = RefererSetup.Level7; break;
                                case 8: rate = RefererSetup.Level8; break;
                                default:
                                    break;
                            }
                            decimal changepoint = 0;
                            if (rate > 0)
                            {
                                // Rates are percentages. Level1 = 5 with payAmount 200 under
                                // Recommendedway 1 gives changepoint 200 × 0.05 = 10.
                                rate = rate / 100;
                                // The card is loaded untracked, and both it and the account must
                                // exist before anything is awarded.
                                var _referer = _MemCardRepository.Single(p => p.Id == mid && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);//不需要跟踪，确保相同的member实例数量
                                var _refereraccount = _memberAccountService.GetByMemID(mid);
                                if (_refereraccount != null && _referer != null)
                                {
                                    // The found referrer card and account are appended to the
                                    // caller's lists so the caller can work with the same
                                    // instances afterwards.
                                    RefererList.Add(_referer);
                                    RefererAccountList.Add(_refereraccount);
                                    if (RefererSetup.Recommendedway == 1)
                                    {
                                        changepoint = payAmount * rate;
                                    }
                                    else
                                    {
                                        changepoint = model.TotalPoint * rate;
                                    }

                                    // The points are logged as 推广会员消费赠送积分, an earning type,
                                    // through UpdateMemberPoint with isOnline false. Point and
                                    // TotalPoint therefore rise directly. The message shows the
                                    // value rounded by CommonUtil.Precision to 0 places.
                                    UpdateMemberPoint(model, _refereraccount, PointChangeTypeEnum.推广会员消费赠送积分, changepoint, $"推荐会员:{member.CardID}({member.CardName})消费获得推广积分{CommonUtil.Precision(changepoint, 0)}");

                                    //升级判断，如果会员没有可用储值，升级配置中的可用储值按照这里计算出来的收益的积分进行计算
                                    MemberUpgrade(_referer, _refereraccount, "", "", true);
                                    // Card and account are saved once each after the award and
                                    // upgrade, covering all changes made to them above.
                                    _MemCardRepository.Update(_referer);//积分变化和storedamountusable也许会发生变化,统一更新，不再单个更新
                                    _MemberAccountRepository.Update(_refereraccount);
                                }


                            }
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// 多级分销设置
        /// </summary>
        /// <param name="model"></param>
        /// <param name="member"></param>
        protected void DealWithRefererSetup(RechargeCountOrder model, MemCard member, decimal payAmount)
        {
            #region 推广积分
            // Same referral walk for a RechargeCountOrder. This overload does not collect
            // referrers into lists, and it awards through UpdateMemberPointByRechargeCount.
            if ((RefererSetup.Recommendedway == 0 && model.TotalPoint > 0) || (RefererSetup.Recommendedway == 1 && payAmount > 0))
            {
                var _memberAccountService = new MemberAccountService(_WorkContext);
                if (!string.IsNullOrEmpty(member.ExtTree))
                {
                    string[] mids = member.ExtTree.Split('|');
                    for (int i = 1; i < (mids.Length + 1); i++)
                    {
                        if (i <= RefererSetup.CkLevel)
                        {
                            string mid = mids[i - 1];
                            decimal rate = 0;
                            switch (i)
                            {
                                case 1: rate = RefererSetup.Level1; break;
                                case 2: rate = RefererSetup.Level2; break;
                                case 3: rate = RefererSetup.Level3; break;
                                case 4: rate = RefererSetup.Level4; break;
                                case 5: rate = RefererSetup.Level5; break;
                                case 6: rate = RefererSetup.Level6; break;
                                case 7: rate = RefererSetup.Level7; break;
                                case 8: rate = RefererSetup.Level8; break;
                                default:
                                    break;
                            }
                            decimal changepoint = 0;
                            if (rate > 0)
                            {
                                rate = rate / 100;
                                // Unlike the OrderLog overload, the referrer card is loaded with
                                // the flag set to true.
                                var _referer = _MemCardRepository.Single(p => p.Id == mid && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);
                                var _refereraccount = _memberAccountService.GetByMemID(mid);
                                if (_refereraccount != null && _referer != null)
                                {
                                    if (RefererSetup.Recommendedway == 1)
                                    {
                                        changepoint = payAmount * rate;
                                    }
                                    else
                                    {
                                        changepoint = model.TotalPoint * rate;
                                    }

                                    // The change type is the same promotion-earning type, so
                                    // positive points also raise TotalPoint.
                                    UpdateMemberPointByRechargeCount(model, _refereraccount, PointChangeTypeEnum.推广会员消费赠送积分, changepoint, $"推荐会员:{member.CardID}({member.CardName})消费获得推广积分{CommonUtil.Precision(changepoint, 0)}");

                                    //升级判断，如果会员没有可用储值，升级配置中的可用储值按照这里计算出来的收益的积分进行计算
                                    MemberUpgrade(_referer, _refereraccount, "", "", true);
                                    _MemCardRepository.Update(_referer);//积分变化和storedamountusable也许会发生变化,统一更新，不再单个更新
                                    _MemberAccountRepository.Update(_refereraccount);
                                }
                            }
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// 会员亲情卡配额流水
        /// </summary>
        /// <param name="model"></param>
        public void UpdateMemberDaughterCardQuota(OrderLog model, MemberDaughterCard memdaucard, int changetype, decimal changeQuota, string changeInfo)
        {

            // A zero quota change writes no log and leaves the family card unchanged. The
            // operator, shop, company and time come from the work context, not the order.
            if (changeQuota != 0)
            {
                var daucardlog = new OrderDaughterCardLog();
                daucardlog.Id = IdWorker.Current.nextId();
                daucardlog.DauID = memdaucard.Id;
                daucardlog.DauCardID = memdaucard.DauCardID;
                daucardlog.DauCardName = memdaucard.DauCardName;
                daucardlog.DauMobile = memdaucard.DauMobile;
                daucardlog.PlateNumber = memdaucard.PlateNumber;
                daucardlog.IsLimitQuota = memdaucard.IsLimitQuota;
                daucardlog.ChangeInfo = changeInfo;
                daucardlog.ChangeType = changetype;
                daucardlog.CreateUid = _WorkContext.User.UID;
                daucardlog.CreateTime = DateTime.Now.ToLongValue();
                daucardlog.ShopID = _WorkContext.ShopID;
                daucardlog.CompID = _WorkContext.CompID;
                // changetype 0 consumes, 1 returns on cancel, 2 and 3 log detail edits, and 4 logs
                // a normal use. model is read only by cases 0 and 1. Any other value writes a log
                // with no order or quota fields set.
                switch (changetype)
                {
                    // Example: SurplusQuota 500 and changeQuota 120 on a limited card logs 500 to
                    // 380 with change -120, sets SurplusQuota to 380 and adds 120 to UseQuota.
                    case 0://消费扣减
                        daucardlog.OrderID = model.Id;
                        daucardlog.BillCode = model.BillCode;
                        daucardlog.StartQuota = 0;
                        daucardlog.ChangeQuota = changeQuota * -1;
                        daucardlog.EndQuota = 0;
                        // Only limited cards (IsLimitQuota 1) track SurplusQuota. Unlimited cards
                        // log start and end as 0.
                        if (memdaucard.IsLimitQuota == 1)
                        {
                            daucardlog.StartQuota = memdaucard.SurplusQuota;
                            daucardlog.EndQuota = memdaucard.SurplusQuota - changeQuota;
                            memdaucard.SurplusQuota = daucardlog.EndQuota;
                        }
                        // UseQuota grows for every card, limited or not, and the card is saved
                        // within this case.
                        memdaucard.UseQuota = memdaucard.UseQuota + changeQuota;
                        _MemberDaughterCardRepository.Update(memdaucard);
                        break;
                    case 1://取消订单返还
                        daucardlog.OrderID = model.Id;
                        daucardlog.BillCode = model.BillCode;
                        daucardlog.StartQuota = 0;
                        daucardlog.ChangeQuota = changeQuota;
                        daucardlog.EndQuota = 0;
                        if (memdaucard.IsLimitQuota == 1)
                        {
                            daucardlog.StartQuota = memdaucard.SurplusQuota;
                            daucardlog.EndQuota = memdaucard.SurplusQuota + changeQuota;
                            memdaucard.SurplusQuota = daucardlog.EndQuota;
                        }
                        // Reverses case 0: SurplusQuota rises on limited cards and UseQuota drops
                        // by the same amount before the card is saved.
                        memdaucard.UseQuota = memdaucard.UseQuota - changeQuota;
                        _MemberDaughterCardRepository.Update(memdaucard);
                        break;
                    // Cases 2 and 3 only compute start and end for the log. They neither change
                    // nor save the family card, and they carry no order reference.
                    case 2://亲情卡修改明细扣款
                        daucardlog.OrderID = string.Empty;
                        daucardlog.BillCode = string.Empty;
                        daucardlog.StartQuota = memdaucard.SurplusQuota;
                        daucardlog.ChangeQuota = changeQuota * -1;
                        daucardlog.EndQuota = memdaucard.SurplusQuota - changeQuota;
                        break;
                    case 3://亲情卡修改明细增加
                        daucardlog.OrderID = string.Empty;
                        daucardlog.BillCode = string.Empty;
                        daucardlog.StartQuota = memdaucard.SurplusQuota;
                        daucardlog.ChangeQuota = changeQuota;
                        daucardlog.EndQuota = memdaucard.SurplusQuota + changeQuota;
                        break;
                    // A normal-use log always records start 0 and end equal to the change,
                    // whatever the card's quota.
                    case 4://亲情卡正常消费
                        daucardlog.OrderID = string.Empty;
                        daucardlog.BillCode = string.Empty;
                        daucardlog.StartQuota = 0;
                        daucardlog.ChangeQuota = changeQuota;
                        daucardlog.EndQuota = changeQuota;
                        break;
                    default:
                        break;
                }

                // The log is written for every non-zero change, including unknown changetype
                // values.
                _OrderDaughterCardLogRepository.Create(daucardlog);
            }
        }
        #region 单次充值
        /// <summary>
        /// 会员金额变动流水
        /// </summary>
        /// <param name="model"></param>
        /// <param name="memberAccount"></param>
        /// <param name="chageType"></param>
        /// <param name="changeMoney"></param>
        /// <param name="changeInfo"></param>
        protected void UpdateMemberMoneyByRechargeCount(RechargeCountOrder model, MemberAccount memberAccount, MoneyChangeTypeEnum chageType, decimal changeMoney, string changeInfo,bool isOnline = false, int accountType = 0,bool ims = false)
        {
            // Same money-log flow as UpdateMemberMoney but for RechargeCountOrder. Here the log is
            // built before the sign flip, and only GiveMoney and Money are moved.
            if (changeMoney != 0)
            {
                var moneyLog = new MoneyLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = model.BillCode,
                    MemID = model.MemID,
                    ShopID = model.ShopID,
                    ChangeInfo = changeInfo,
                    ChangeType = (int)chageType,
                    ChangeMoney = changeMoney,
                    AccountType = accountType
                };

                // Create runs here and again before saving.
                moneyLog.Create(_WorkContext.User);
                // For the two deduction types both the local amount and moneyLog.ChangeMoney are
                // negated, because the log was built with the raw value.
                switch (chageType)
                {

                    case MoneyChangeTypeEnum.储值扣减:
                    case MoneyChangeTypeEnum.消费扣减:
                        changeMoney *= -1;
                        moneyLog.ChangeMoney = changeMoney;
                        break;
                    case MoneyChangeTypeEnum.充值返现:
                        break;
                    case MoneyChangeTypeEnum.储值充值:
                        break;
                    case MoneyChangeTypeEnum.赠送充值:
                        break;
                    case MoneyChangeTypeEnum.上门充值:
                        break;
                    case MoneyChangeTypeEnum.赠送扣减:
                        break;
                    case MoneyChangeTypeEnum.余额转储值:
                        break;
                    case MoneyChangeTypeEnum.修改明细扣款:
                        break;
                    case MoneyChangeTypeEnum.修改明细充值:
                        break;
                    default:
                        break;
                }
                // accountType 4 moves GiveMoney, and anything outside 1 to 4 moves Money, with the
                // same offline/online rule as UpdateMemberMoney.
                switch (accountType)
                {
                    case 4:
                        moneyLog.StartMoney = memberAccount.GiveMoney;
                        if (isOnline == false)
                        {
                            memberAccount.GiveMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                        }
                        else
                        if (changeMoney > 0)
                        {
                            memberAccount.GiveMoney += changeMoney; //储值余额
                            moneyLog.EndMoney = memberAccount.GiveMoney; //储值余额
                        }
                        else
                        {
                            moneyLog.StartMoney = memberAccount.GiveMoney - changeMoney;
                            moneyLog.EndMoney = memberAccount.GiveMoney;
                        }
                        break;
                    // Types 1, 2 and 3 change no balance and leave StartMoney and EndMoney at
                    // their defaults, though the log and settlement records are still written.
                    case 1:
                    case 2:
                    case 3:
                        break;
                    default:
                        moneyLog.StartMoney = memberAccount.Money;
                        if (isOnline == false)
                        {
                            memberAccount.Money += changeMoney; //储值余额
                            moneyLog.EndMoney = moneyLog.StartMoney + moneyLog.ChangeMoney;
                        }
                        else
                        if (changeMoney > 0)
                        {
                            memberAccount.Money += changeMoney; //储值余额
                            moneyLog.EndMoney = memberAccount.Money; //储值余额
                        }
                        else
                        {
                            moneyLog.StartMoney = memberAccount.Money - changeMoney;
                            moneyLog.EndMoney = memberAccount.Money;
                        }
                        break;

                }
                //判断参数设置中是否启用
                var yyelist = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
                // Same settlement-service gate as UpdateMemberMoney: a matching 商家结算 entry that is
                // permanent or not past its PassDate.
                if (yyelist != null)
                {
                    //判断是否存在此功能
                    var models = yyelist.Any(p => p.ServiceName == "商家结算");
                    if (models)
                    {
                        //判断是否没启用
                        var model1 = yyelist.FirstOrDefault(p => p.ServiceName == "商家结算" && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3) || p.IsPermanent == 0 || p.IsPermanent == 1));
                        if (model1 != null)
                        {
                            //判断是永久有效、临时有效且是刚启用、临时有效且未过使用期限
                            if (model1.IsPermanent == 1 || model1.IsPermanent == 2 || (model1.PassDate > 0 && model1.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                            {
                                // The sign here is the post-flip value, so deductions go to the
                                // consumption detail and the ims flag goes to the balance-change
                                // record.
                                if (changeMoney > 0)
                                {
                                    //会员余额变化记录
                                    AddMemberBalanceChangesrecord(moneyLog.ChangeMoney, moneyLog.MemID, moneyLog.ShopID, moneyLog.ChangeType, moneyLog.AccountType, moneyLog.BillCode, moneyLog.CreateTime,ims);
                                }
                                else
                                {
                                    // Consumption details take the magnitude of the signed change.
                                    AddConsumptionDetail(Math.Abs(moneyLog.ChangeMoney), moneyLog.MemID, moneyLog.BillCode, moneyLog.CreateTime, moneyLog.AccountType);
                                }
                            }
                        }
                    }
                }
                moneyLog.Create(_WorkContext.User);
                // Only the log is persisted, and the caller saves memberAccount.
                _MoneyLogRepository.Create(moneyLog);
            }
        }
        /// <summary>
        /// 会员积分变动流水
        /// </summary>
        /// <param name="model"></param>
        /// <param name="memberAccount"></param>
        /// <param name="pointType"></param>
        /// <param name="changePoint"></param>
        /// <param name="changeInfo"></param>
        protected void UpdateMemberPointByRechargeCount(RechargeCountOrder model, MemberAccount memberAccount, PointChangeTypeEnum pointType, decimal changePoint, string changeInfo,bool isOnline = false)
        {
            // Point-log variant for RechargeCountOrder, with the same zero guard and StartPoint
            // snapshot as UpdateMemberPoint.
            if (changePoint != 0)
            {
                var pointLog = new PointLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = model.BillCode,
                    MemID = memberAccount.MemID,
                    ShopID = model.ShopID,
                    ChangeInfo = changeInfo,
                    PointType = (int)pointType,
                    StartPoint = memberAccount.Point,
                    ChangePoint = changePoint
                };

                pointLog.Create(_WorkContext.User);
                // Only four types raise TotalPoint here. The referral reward types and the 修改明细
                // types fall to default and change Point without any sign check.
                switch (pointType)
                {
                    case PointChangeTypeEnum.储值积分:
                    case PointChangeTypeEnum.赠送积分:
                    case PointChangeTypeEnum.推广会员消费赠送积分:
                    case PointChangeTypeEnum.推广会员储值赠送积分:
                        if (changePoint < 0)
                        {
                            return;
                        }
                        memberAccount.TotalPoint += changePoint; //总积分只增不减
                        break;
                    case PointChangeTypeEnum.消费抵扣积分:
                    case PointChangeTypeEnum.扣减积分:
                    case PointChangeTypeEnum.取消订单返还积分:
                        // A positive amount for a deduction type is dropped with no log, so
                        // deductions arrive negative.
                        if (changePoint > 0)
                        {
                            return;
                        }
                        if (pointLog.ChangePoint > 0)
                        {
                            pointLog.ChangePoint = pointLog.ChangePoint * -1;
                        }
                        break;
                    default:
                        break;
                }
                // Offline applies the change directly. Online applies only positive changes and
                // back-computes the start for negative ones, e.g. Point 30 and changePoint -5 logs
                // 35 to 30.
                if (isOnline == false)
                {
                    memberAccount.Point += changePoint; //积分余额
                    pointLog.EndPoint = pointLog.StartPoint + pointLog.ChangePoint;
                }
                else
                if (changePoint > 0)
                {
                    memberAccount.Point += changePoint; //积分余额
                    pointLog.EndPoint = memberAccount.Point; //积分余额
                }
                else
                {
                    pointLog.StartPoint = memberAccount.Point - changePoint;
                    pointLog.EndPoint = memberAccount.Point;
                }
                // Create runs a second time right before the log row is created.
                pointLog.Create(_WorkContext.User);
                _PointLogRepository.Create(pointLog);
            }
        }
        #endregion
    }
}
