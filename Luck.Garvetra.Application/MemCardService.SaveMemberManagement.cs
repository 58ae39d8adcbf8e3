/*
 * Creates a member card or, when the input carries an Id, hands the edit to UpdateMemberInfo. For
 * a new card it checks for duplicates, settles shop, level, password, referrer, opening user and
 * staff commission. It then queues the card, its account, opening balance, point and count
 * records, gift rewards, app binding, custom fields, a card-selling order and a payment row, and
 * saves them all with one _UnitOfWork.Commit. The in-memory MemberAccount is changed by gift
 * activities and by the level upgrade before it is queued, so the order of these steps matters.
 * After a successful commit it sends SMS and template messages, updates the payment record and
 * runs a voice announcement; a failure at any of these steps does not change the result. After a
 * failed commit, coupon quantities gathered by gift activities are added back to per-coupon cache
 * lists.
 */
using EmitMapper;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.TuyaIoT;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Transactions;
using Luck.Common.Extensions;
using System.Drawing;
using System.IO;
using Luck.Common.Log4Net;
using System.Net;
using Luck.Weixin.DTO;
using Luck.Garvetra.CacheStrategy.Redis;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        /// <summary>The work context under the name this piece reads it by.</summary>
        private Luck.Server.Application.ChainWorkContext WorkContext => _WorkContext;
        #region 会员管理
        /// <summary>
        /// 新增会员管理
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveMemberManagement(MemCardInputDto inputDto)
        {
            // This starting value is always replaced by the duplicate check below before it is
            // returned or read.
            ToResultJson result = new ToResultJson(1, "000000");
            //会员信息为空
            if (inputDto == null)
            {
                // A null input is rejected before any settings or repository lookup.
                return new ToResultJson(0, "009901");
            }
            // Cached company settings, read three times: whether selling staff is mandatory, the
            // default member password, and whether system SMS is on.
            var SysArgumentsDto = new SysArgumentService(WorkContext).GetCacheByCompID();
            // Both branches run the same duplicate check on card number, mobile, plate number,
            // identity code and outer card number; only an edit also passes its own Id as the
            // sixth argument.
            if (string.IsNullOrEmpty(inputDto.Id))
            {
                result = MemberBaseIsExist(inputDto.CardID, inputDto.Mobile, inputDto.PlateNumber, inputDto.IdentityCode, inputDto.OutCardID);
            }
            else
            {
                result = MemberBaseIsExist(inputDto.CardID, inputDto.Mobile, inputDto.PlateNumber, inputDto.IdentityCode, inputDto.OutCardID, inputDto.Id);
            }
            // Any status other than 1 is returned as the check produced it, so the caller gets the
            // check's own code and message.
            if (result.status != 1)
            {
                //存在
                return result;
            }
            //不存在
            #region 判断店铺是否存在于集团公司
            if (string.IsNullOrEmpty(inputDto.ShopID))
            {
                // Only a new card gets the current shop when none is given; an edit keeps the
                // empty ShopID and passes it on to UpdateMemberInfo.
                if (string.IsNullOrEmpty(inputDto.Id))
                {
                    inputDto.ShopID = WorkContext.ShopID;
                }
            }
            else if (WorkContext.ShopID == WorkContext.MShopID)
            {
                // The given shop is looked up only when the current shop equals MShopID; in every
                // other case a supplied ShopID is accepted without a lookup.
                ShopInfo shopInfo = new ShopInfoService(WorkContext).GetByID(inputDto.ShopID);
                if (shopInfo == null || string.IsNullOrEmpty(shopInfo.Id))
                {
                    return new ToResultJson(0, "009901", "店铺信息不存在");
                }
            }
            #endregion
            // An empty Id means a new card; every step up to the log call near the end applies
            // only to creation.
            if (string.IsNullOrEmpty(inputDto.Id))
            {
                //开卡时支付金额，验证是否必填员工
                if (inputDto.CardMoney > 0 && string.IsNullOrWhiteSpace(inputDto.OutTradeNo) && SysArgumentsDto.IsSellingCardMandatoryStaff == 1 && string.IsNullOrEmpty(inputDto.Staff))
                {
                    // Reached only when card money is positive, no external trade number is given,
                    // the setting equals 1 and Staff is empty. Example: CardMoney 50, OutTradeNo
                    // blank, setting 1, Staff blank gives this error. The check runs before a
                    // default level can fill CardMoney, so a card money taken from the default
                    // level never makes Staff mandatory.
                    return new ToResultJson(0, "990130");
                }
                //新增
                //会员等级
                if (string.IsNullOrEmpty(inputDto.LevelID))
                {
                    // With no level given, the default registration level is used. Its SaleMoney
                    // and StartValue fill CardMoney and Money only where those are zero, so
                    // explicit amounts win. Example: CardMoney 0 and SaleMoney 100 gives CardMoney
                    // 100, while CardMoney 80 stays 80.
                    MemRegDefaultLevelDto memRegDefaultLevelDto = new MemberLevelService(WorkContext).GetMemRegDefaultLevel("");
                    inputDto.LevelID = memRegDefaultLevelDto.Id;
                    if (inputDto.CardMoney == 0)
                    {
                        inputDto.CardMoney = memRegDefaultLevelDto.SaleMoney;
                    }
                    if (inputDto.Money == 0)
                    {
                        inputDto.Money = memRegDefaultLevelDto.StartValue;
                    }
                }
                // The level must resolve to a record with an Id. Its TimeCardQty sets the expiry
                // and its StartCount sets the opening count goods later on.
                MemberLevelDto memberLevelinfo = new MemberLevelService(WorkContext).GetByID(inputDto.LevelID);
                if (memberLevelinfo == null || string.IsNullOrEmpty(memberLevelinfo.Id))
                {
                    return new ToResultJson(0, "210101");
                }
                MemCard MemCardModel = new MemCard();
                // ValueInjecter copies the DTO's matching properties onto the entity, so fields
                // such as Referer, RegSource, CardMoney and ShopID start from the input. The lines
                // after this override some of them.
                MemCardModel.InjectFrom(inputDto);
                MemCardModel.IsDelete = (byte)YesOrNo.No;
                MemCardModel.Create(WorkContext.User);
                if (!string.IsNullOrEmpty(inputDto.SwingCardPoint))
                {
                    // SwingCardPoint arrives as text; Convert.ToInt32 throws on non-numeric text,
                    // and that exception leaves the method before anything is committed.
                    MemCardModel.SwingCardPoint = Convert.ToInt32(inputDto.SwingCardPoint);
                }
                // A fresh Id is set after the copy. It is the key that the account, orders, logs,
                // app binding and custom field rows below all point to.
                MemCardModel.Id = IdWorker.Current.nextId();
                if (string.IsNullOrEmpty(inputDto.PassWord))
                {
                    // The MD5 hash, of either the company default password or the supplied one, is
                    // written back onto the DTO and then onto the card, so only the hash is
                    // stored.
                    inputDto.PassWord = SecureHelper.MD5(SysArgumentsDto.MemberDefaultPwd);
                }
                else
                {
                    inputDto.PassWord = SecureHelper.MD5(inputDto.PassWord);
                }
                MemCardModel.PassWord = inputDto.PassWord;
                // These three collections are filled through ref by UseActivity during the
                // registration gift step. couponList drives the coupon pushes after a successful
                // commit, and actRuleList drives the quantity restore after a failed one.
                Dictionary<string, string> dirMemCardInfo = new Dictionary<string, string>();
                //会员券
                var couponList = new List<object>();
                //会员活动规则
                var actRuleList = new List<object> { };

                #region 会员推荐人
                // A Referer of "0" on the copied card, or an empty input Referer, skips the
                // referrer step completely.
                if (MemCardModel.Referer != "0" && !string.IsNullOrEmpty(inputDto.Referer))
                {
                    //查询推荐人信息
                    MemCard memreferer = GetByID(inputDto.Referer);
                    // If the referrer is not found, registration stops with an error, except for
                    // RegSource WeixinScanRecommendReg. That source goes on without referrer data,
                    // and the card keeps the Referer value copied from the input.
                    if (memreferer != null)
                    {
                        //推荐人电子卡内码
                        string extTree = string.Empty;
                        if (!string.IsNullOrEmpty(memreferer.ExtTree))
                        {
                            // ExtTree is the referrer chain, nearest first. Example: referrer "A"
                            // with ExtTree "B|C" gives the new member "A|B|C"; a referrer with no
                            // ExtTree gives just "A".
                            extTree = memreferer.Id.ToString() + "|" + memreferer.ExtTree;
                        }
                        else
                        {
                            extTree = memreferer.Id.ToString();
                        }
                        MemCardModel.ExtTree = extTree;
                        MemCardModel.Referer = memreferer.Id;
                        MemCardModel.RefererCardID = memreferer.CardID;
                        MemCardModel.RefererName = memreferer.CardName;
                        //扫码推荐注册归属推荐人店铺
                        if (MemCardModel.RegSource == (byte)MemRegSource.WeixinScanRecommendReg || MemCardModel.RegSource == (byte)MemRegSource.AppScanRecommendReg)
                        {
                            // Scan-recommend registrations take the referrer's shop. An opening
                            // user found further down can still replace this ShopID.
                            MemCardModel.ShopID = memreferer.ShopID;
                        }
                        //推荐注册有礼
                        DateTime now = DateTime.Now;
                        bool flag = false;

                        // The referral gift scene is checked with the referrer as the first
                        // argument and the new card as the second. Only a true flag together with
                        // a non-empty list records rewards.
                        var Actlist = IsNewGift(memreferer, MemCardModel, now, (int)Luck.Garvetra.Data.Enums.Scene.RefRegGift, out flag);
                        if (flag && Actlist != null && Actlist.Any())
                        {
                            foreach (var item in Actlist)
                            {
                                // One log row is queued for each matching activity. It has zero
                                // money, zero points, no coupons and SendTime 0, and it keeps the
                                // whole activity rule as JSON, so the referral reward itself is
                                // not applied in this method.
                                ActivityRewardLog actlog = new ActivityRewardLog();
                                actlog.Id = IdWorker.Current.nextId();
                                actlog.RegMemID = MemCardModel.Id;
                                actlog.RefMemID = memreferer.Id;
                                actlog.ActID = item.Id;
                                actlog.ActType = item.ActType;
                                actlog.RewardState = ((byte)RewardState.IsSend);
                                actlog.SendTime = 0;
                                actlog.GiveMoney = 0;
                                actlog.GivePoint = 0;
                                actlog.GiveConpon = "";
                                actlog.GiveConponFail = "";
                                actlog.ActivityRule = JsonConvert.SerializeObject(item);
                                actlog.ShopID = WorkContext.ShopID;
                                actlog.CompID = WorkContext.CompID;
                                actlog.CreateUid = WorkContext.UID;
                                // The reward log uses its own timestamp and the current shop, not
                                // the card's shop, which may have been moved to the referrer's
                                // shop.
                                actlog.CreateTime = now.ToLongValue();

                                _ActivityRewardLogRepository.Create(actlog);
                            }
                        }
                    }
                    else if (inputDto.RegSource != (byte)MemRegSource.WeixinScanRecommendReg)
                    {
                        //会员的推荐人不存在
                        return new ToResultJson(0, "210014");
                    }
                }
                #endregion

                #region 开卡人
                // A supplied opening user counts only if a master with that Id exists in the
                // current company. In that case the card takes that user's Id and shop; otherwise
                // the input is silently ignored.
                if (!string.IsNullOrWhiteSpace(inputDto.CreateUid))
                {
                    // 是否存在用户
                    Master master = _MasterRepository.Find(p => p.CompID == WorkContext.CompID && p.Id == inputDto.CreateUid);
                    if (master != null && !string.IsNullOrWhiteSpace(master.Id))
                    {
                        MemCardModel.CreateUid = master.Id;
                        MemCardModel.ShopID = master.ShopID;
                    }
                }
                #endregion
                //基础数据
                string tradeId = IdWorker.Current.nextId();
                // tradeId is used again as the selling order's Id, so the commission log and the
                // selling order share orderCode as their bill code.
                string orderCode = SingleNumGenerator.AutoGenerateBillCode(tradeId, BillTypeEnum.Card);
                #region 消费与会员挂钩或指定会员
                if (!string.IsNullOrEmpty(inputDto.Staff))
                {
                    // The staff record's Id and name are stamped on the card. Its class, together
                    // with the card's shop and level, picks a card-type plan from the company's
                    // commission plan list.
                    var staffInfo = new StaffInfoService(WorkContext).GetByID(inputDto.Staff);
                    MemCardModel.Staff = staffInfo.Id;
                    MemCardModel.StaffName = staffInfo.StaffName;
                    // The plan list is limited to type CommissionPlan; the two empty strings are
                    // passed as the last two conditions of the plan match.
                    var commissionPlanList = new StaffCommissionPlanService(WorkContext).GetPlanListByCompID((byte)StaffCommissionPlanType.CommissionPlan);
                    var tempModel = new StaffCommissionPlanService(WorkContext).GetPlanByCondition(commissionPlanList, ComissionModel.Card, inputDto.ShopID, inputDto.LevelID, staffInfo.ClassId, "", "");

                    StaffCommissionLog commissionLogModel = new StaffCommissionLog();
                    commissionLogModel.Id = IdWorker.Current.nextId();
                    commissionLogModel.GoodsID = "";
                    commissionLogModel.Money = 0;
                    commissionLogModel.Point = 0;
                    commissionLogModel.Other = 0;
                    commissionLogModel.Project = 0;
                    commissionLogModel.OrderCode = orderCode;
                    commissionLogModel.ClassID = staffInfo.ClassId;
                    // Only the Other field carries a value, worked out from CardMoney with
                    // quantity 1 and the plan's Other and OtherUnit. The money, point and project
                    // commissions stay zero.
                    if (tempModel != null)
                    {
                        #region 售卡提成
                        decimal other = new StaffCommissionPlanService(WorkContext).CaculateCommission(inputDto.CardMoney, 1, tempModel.Other, tempModel.OtherUnit);
                        commissionLogModel.Other = other;
                        #endregion
                    }
                    commissionLogModel.LevelID = inputDto.LevelID;
                    commissionLogModel.StaffID = inputDto.Staff;
                    commissionLogModel.StaffType = (byte)StaffType.FirstStaff;
                    commissionLogModel.ShopID = WorkContext.ShopID;
                    commissionLogModel.Create(WorkContext.User);
                    // The remark adds the "no matching template" note only when no plan was found,
                    // but the commission log row is queued in both cases.
                    commissionLogModel.Remark = string.Format("{0}{1}", I18n.T("售卡提成", "zh_CN"), tempModel != null ? "" : "：" + I18n.T("未找到匹配模版", "zh_CN"));
                    _StaffCommissionLogRepository.Create(commissionLogModel);
                }
                #endregion


                #region 基础
                // The expiry counts today as day one. For example, TimeCardQty 30 on the first of
                // a month gives the 30th. A zero or negative TimeCardQty leaves 0, which the SMS
                // below shows as never expiring.
                MemCardModel.PassDate = 0;
                if (memberLevelinfo.TimeCardQty > 0)
                {
                    MemCardModel.PassDate = DateTime.Now.AddDays(memberLevelinfo.TimeCardQty - 1).ToShortValue();
                }
                else if (memberLevelinfo.TimeCardQty == 0)
                {
                    MemCardModel.PassDate = 0;
                }
                //卡账户信息
                MemberAccount memAccount = new MemberAccount();
                // The account shares the card's Id as MemID; balances start at their defaults and
                // are filled in by the steps that follow.
                memAccount.Id = IdWorker.Current.nextId();
                memAccount.MemID = MemCardModel.Id;
                memAccount.CompID = WorkContext.CompID;
                #endregion

                #region 初始化充值、计次、积分
                // An opening balance is recorded as a top-up with RealMoney and GiveMoney both
                // equal to the amount and TotalMoney 0, so on the account it counts as given
                // money.
                if (inputDto.Money > 0)
                {
                    //余额充值
                    TopUpOrder topUpOrder = new TopUpOrder();
                    topUpOrder.Id = IdWorker.Current.nextId();
                    topUpOrder.CompID = MemCardModel.CompID;
                    topUpOrder.ShopID = MemCardModel.ShopID;
                    topUpOrder.CreateTime = MemCardModel.CreateTime;
                    topUpOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(topUpOrder.Id, BillTypeEnum.TopUp);
                    topUpOrder.MemID = MemCardModel.Id;
                    topUpOrder.RevokeState = (byte)RevokeState.OperationalUse;
                    topUpOrder.Remark = I18n.T("会员注册初始余额", "zh_CN");
                    topUpOrder.RealMoney = inputDto.Money;
                    topUpOrder.GiveMoney = inputDto.Money;
                    // The top-up source follows the registration source; a RegSource not listed
                    // here leaves Source at its default value.
                    switch (inputDto.RegSource)
                    {
                        case (byte)MemRegSource.PosReg:
                            topUpOrder.Source = (byte)TopUpSource.Pos;
                            break;
                        case (byte)MemRegSource.WeixinShopReg:
                        case (byte)MemRegSource.AppShopReg:
                            topUpOrder.Source = (byte)TopUpSource.WechatBackstage;
                            break;
                        case (byte)MemRegSource.WeixinScanRecommendReg:
                        case (byte)MemRegSource.AppScanRecommendReg:
                            topUpOrder.Source = (byte)TopUpSource.AppBackstage;
                            break;
                        case (byte)MemRegSource.EmployeeRecommendReg:
                            topUpOrder.Source = (byte)TopUpSource.EmployeeRecommendReg;
                            break;
                        case (byte)MemRegSource.Subtenancy:
                            topUpOrder.Source = (byte)TopUpSource.Subtenancy;
                            break;
                        case (byte)MemRegSource.new_pos:
                            topUpOrder.Source = (byte)TopUpSource.NewPos;
                            break;
                    }
                    topUpOrder.ShopID = MemCardModel.ShopID;
                    topUpOrder.TotalMoney = 0;
                    topUpOrder.Create(WorkContext.User);
                    // The top-up and its money log share one bill code and one creation time, and
                    // the log runs from 0 to the opening amount.
                    _TopUpOrderRepository.Create(topUpOrder);
                    //添加余额变化日志
                    MoneyLog moneyChangeLog = new MoneyLog();
                    moneyChangeLog.Id = IdWorker.Current.nextId();
                    moneyChangeLog.BillCode = topUpOrder.BillCode;
                    moneyChangeLog.MemID = topUpOrder.MemID;
                    moneyChangeLog.ShopID = topUpOrder.ShopID;
                    moneyChangeLog.CompID = topUpOrder.CompID;
                    moneyChangeLog.CreateTime = topUpOrder.CreateTime;
                    moneyChangeLog.ChangeType = (byte)MoneyChangeTypeEnum.RegisterInitial;
                    moneyChangeLog.ChangeInfo = I18n.T("会员注册初始余额", "zh_CN");
                    moneyChangeLog.ChangeMoney = inputDto.Money;
                    moneyChangeLog.StartMoney = 0;
                    moneyChangeLog.EndMoney = inputDto.Money;
                    moneyChangeLog.Create(WorkContext.User);
                    _MoneyLogRepository.Create(moneyChangeLog);

                    // Money and TotalGiveMoney both start at the opening amount; later gift
                    // activities and the level upgrade see these values.
                    memAccount.Money = inputDto.Money;
                    memAccount.TotalGiveMoney = inputDto.Money;
                }

                // Opening points get a point log from 0 to the given amount. Its description is
                // built from translated labels with the card number, name and the three point
                // values filled in.
                if (inputDto.Point > 0)
                {
                    //积分充值
                    PointLog pointLog = new PointLog();
                    var now = DateTime.Now;
                    pointLog.Id = IdWorker.Current.nextId();
                    pointLog.BillCode = SingleNumGenerator.AutoGenerateBillCode(pointLog.Id, BillTypeEnum.Point);
                    pointLog.MemID = MemCardModel.Id;
                    pointLog.StartPoint = 0;
                    pointLog.ChangePoint = inputDto.Point;
                    pointLog.EndPoint = inputDto.Point;
                    pointLog.PointType = 0;
                    pointLog.ChangeInfo = string.Format(I18n.T("注册变动会员积分", "zh_CN") + "，" + I18n.T("会员卡号", "zh_CN") + "：{0}，" + I18n.T("姓名：", "zh_CN") + "{1}，" + I18n.T("变动前积分：", "zh_CN") + "{2}，" + I18n.T("变动积分：", "zh_CN") + "{3}，" + I18n.T("变动后积分：", "zh_CN") + "{4}", MemCardModel.CardID, MemCardModel.CardName, 0, inputDto.Point, inputDto.Point);
                    pointLog.CreateTime = now.ToLongValue();
                    pointLog.CompID = WorkContext.CompID;
                    pointLog.ShopID = WorkContext.ShopID;
                    pointLog.CreateUid = WorkContext.User.UID;
                    _PointLogRepository.Create(pointLog);

                    // Point and TotalPoint both start at the opening points.
                    memAccount.Point = inputDto.Point;
                    memAccount.TotalPoint = inputDto.Point;
                }
                // StartCount holds a JSON list of goods and quantities. A blank value, the literal
                // "null" or an empty array adds no count goods.
                if (!string.IsNullOrWhiteSpace(memberLevelinfo.StartCount) && memberLevelinfo.StartCount != "null" && memberLevelinfo.StartCount != "[]")
                {
                    RechargeCountOrder countOrder = new RechargeCountOrder();
                    countOrder.Id = IdWorker.Current.nextId();
                    countOrder.MemID = MemCardModel.Id;
                    countOrder.ShopID = MemCardModel.ShopID;
                    countOrder.Remark = I18n.T("会员等级附带充次商品", "zh_CN");
                    countOrder.RevokeState = (byte)RevokeState.Normal;
                    countOrder.Create(WorkContext.User);
                    countOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(countOrder.Id, BillTypeEnum.CountCard);
                    // TotalNum counts the entries, while TotalCount adds up their quantities.
                    // Example: goods g1 with Qty 5 and g2 with Qty 3 give TotalNum 2, TotalCount
                    // 8, RemainingCount 8 and account TotalCount 8.
                    var startCountDtos = JsonConvert.DeserializeObject<List<StartCountDto>>(memberLevelinfo.StartCount);
                    countOrder.TotalNum = startCountDtos.Count();
                    foreach (var item in startCountDtos)
                    {
                        //商品初始计次
                        var goodsModel = new GoodsInfoService(WorkContext).GetByID(item.Id, false);
                        if (goodsModel != null)
                        {
                            RechargeCountDetail detail = new RechargeCountDetail();
                            detail.Id = IdWorker.Current.nextId();
                            detail.OrderID = countOrder.Id;
                            detail.CompID = countOrder.CompID;
                            detail.BillCode = countOrder.BillCode;
                            detail.GoodsID = goodsModel.Id;
                            detail.GoodsCode = goodsModel.GoodsCode;
                            detail.GoodsName = goodsModel.GoodsName;
                            detail.TotalMoney = 0;
                            detail.Staff = "";
                            detail.PassDate = 0;
                            detail.IsPoint = 0;
                            detail.PointPercent = 0;
                            detail.Point = 0;
                            detail.CompID = MemCardModel.CompID;
                            detail.PurchasePrice = goodsModel.XPrice;
                            detail.Number = item.Qty;
                            detail.DiscountPrice = 0;
                            detail.DiscountAmount = 0;
                            detail.CouponAmount = 0;
                            detail.IsLimit = (byte)YesOrNo.Yes;

                            countOrder.TotalCount += item.Qty;


                            MemberCountCard memberCountCard = new MemberCountCard();
                            memberCountCard.Id = IdWorker.Current.nextId();
                            memberCountCard.BillCode = countOrder.BillCode;
                            memberCountCard.CompID = countOrder.CompID;
                            memberCountCard.ShopID = countOrder.ShopID;
                            memberCountCard.MemID = countOrder.MemID;
                            memberCountCard.GoodsID = goodsModel.Id;
                            memberCountCard.GoodsCode = goodsModel.GoodsCode;
                            memberCountCard.GoodsName = goodsModel.GoodsName;
                            memberCountCard.Number = item.Qty;
                            memberCountCard.TotalNum = item.Qty;
                            memberCountCard.PassDate = 0;
                            memberCountCard.TotalMoney = 0;
                            memberCountCard.ItemPrice = 0;
                            memberCountCard.IsLimit = (byte)YesOrNo.Yes;
                            _MemberCountCardRepository.Create(memberCountCard);
                            //充次异动
                            MemberCountChangeLog countTopUp = new MemberCountChangeLog();
                            countTopUp.Id = IdWorker.Current.nextId();
                            countTopUp.BillCode = countOrder.BillCode;
                            countTopUp.CountID = memberCountCard.Id;
                            countTopUp.GoodsID = goodsModel.Id;
                            countTopUp.StartCount = 0;
                            countTopUp.ChangeCount = item.Qty;
                            countTopUp.EndCount = item.Qty;
                            countTopUp.ChangeType = (byte)MemberCountChangeType.TopUpCount;
                            countTopUp.ChangeInfo = I18n.T("会员注册初始计次", "zh_CN");
                            countTopUp.CreateUid = WorkContext.User.UID;
                            countTopUp.CreateTime = DateTime.Now.ToLongValue();
                            countTopUp.ShopID = WorkContext.ShopID;
                            countTopUp.CompID = WorkContext.CompID;
                            countTopUp.MemID = countOrder.MemID;
                            _MemberCountChangeLogRepository.Create(countTopUp);
                            //累加计次
                            memAccount.TotalCount += item.Qty;
                            _RechargeCountDetailRepository.Create(detail);
                        }
                        else
                        {
                            // A missing goods item returns the error in the middle of the loop.
                            // Commit is not reached in this call, so the rows queued so far are
                            // not committed by it.
                            return new ToResultJson(0, "210007", string.Format(I18n.T("初始化计次商品失败，商品[{0}-{1}]不存在", "zh_CN"), item.Id, item.GoodsCode));
                        }
                    }
                    // The order is queued after the loop so that its TotalCount already holds the
                    // sum of all quantities.
                    _RechargeCountOrderRepository.Create(countOrder);
                    memAccount.RemainingCount = countOrder.TotalCount;
                }

                #endregion

                #region 会员注册有礼
                // The registration gift scene passes only the new card. Each matching activity is
                // applied through UseActivity, which gets the card, the account and the three
                // collections, and this happens before the level upgrade.
                DateTime now2 = DateTime.Now;
                bool flag2 = false;
                List<Activity> list = IsNewGift(MemCardModel, null, now2, (int)Luck.Garvetra.Data.Enums.Scene.MemberRegGift, out flag2);
                if (flag2 && list != null && list.Any())
                {
                    foreach (Activity item3 in list)
                    {
                        UseActivity(item3, MemCardModel, memAccount, now2, ref dirMemCardInfo, ref couponList, ref actRuleList);
                    }
                }
                #endregion
                #region 微信号
                //手机端注册
                if (!string.IsNullOrWhiteSpace(inputDto.AppID) || !string.IsNullOrWhiteSpace(inputDto.OpenID))
                {
                    // For WeChat, an existing binding with the same company, AppID and OpenID is
                    // deleted before the new one is added. Other app types always add a new
                    // binding. A binding is made when either AppID or OpenID is non-blank.
                    if (inputDto.AppType == (int)SysClientType.WeChat)
                    {
                        if (_Wx_memberRepository.Contains(p => p.AppID == inputDto.AppID && p.CompID == WorkContext.CompID && p.OpenID == inputDto.OpenID && p.AppType == (int)SysClientType.WeChat))
                        {
                            _Wx_memberRepository.Delete(p => p.AppID == inputDto.AppID && p.CompID == WorkContext.CompID && p.OpenID == inputDto.OpenID && p.AppType == (int)SysClientType.WeChat);
                        }
                    }
                    var wxMember = new WxMember();
                    wxMember.Id = IdWorker.Current.nextId();
                    wxMember.AppType = inputDto.AppType;
                    wxMember.AppID = inputDto.AppID;
                    wxMember.OpenID = inputDto.OpenID;
                    wxMember.MemID = MemCardModel.Id;
                    wxMember.CreateTime = DateTime.Now.ToLongValue();
                    wxMember.CompID = WorkContext.CompID;
                    _Wx_memberRepository.Create(wxMember);
                }
                #endregion
                #region 更新会员级别
                // The upgrade gets the card and the account after the opening balances and gifts
                // have been applied, and before either one is queued for saving.
                new BusinessService(WorkContext).MemberUpgrade(MemCardModel, memAccount);
                #endregion

                // The account and card are queued only here, after every step that changes them.
                _MemberAccountRepository.Create(memAccount);
                _MemCardRepository.Create(MemCardModel);
                #region 自定义字段
                if (inputDto.CustomFields != null)
                {
                    // Each custom field value is copied by property name, gets a new Id and is
                    // tied to the card through ModelID.
                    foreach (var item in inputDto.CustomFields)
                    {
                        CustomFieldValue model = new CustomFieldValue();
                        model.InjectFrom(item);
                        model.Id = IdWorker.Current.nextId();
                        model.ModelID = MemCardModel.Id;
                        model.CompID = WorkContext.CompID;
                        _CustomFieldValueRepository.Create(model);
                    }
                }
                #endregion

                //开卡订单
                decimal currentMon = memAccount.Money;
                // The snapshot is taken after gifts and the upgrade, so the selling order records
                // the account's balance and points as they are at commit.
                decimal currentPoint = memAccount.Point;
                // The selling order reuses tradeId and orderCode from the commission step. Its
                // shop is the current shop, while its creator and time come from the card.
                SellingCardOrder sellingCardOrder = new SellingCardOrder();
                sellingCardOrder.Id = tradeId;
                sellingCardOrder.BillCode = orderCode;
                sellingCardOrder.MemID = MemCardModel.Id;
                sellingCardOrder.CardMoney = MemCardModel.CardMoney;
                sellingCardOrder.Source = MemCardModel.RegSource;
                sellingCardOrder.ShopID = WorkContext.ShopID;
                sellingCardOrder.CompID = WorkContext.CompID;
                sellingCardOrder.CreateUid = MemCardModel.CreateUid;
                sellingCardOrder.CreateTime = MemCardModel.CreateTime;
                sellingCardOrder.OrderType = (int)Luck.Garvetra.Data.Enums.TradingType.OpenTheCard;
                sellingCardOrder.CurrentMoney = currentMon;
                sellingCardOrder.CurrentPoint = currentPoint;
                _SellingCardOrderRepository.Create(sellingCardOrder);

                //支付流水记录
                if (MemCardModel.CardMoney > 0)
                {
                    // A payment row is written only when card money is positive. It records the
                    // payment code, the card money and the external trade number, and it uses the
                    // selling order's time.
                    OrderPayment orderPayment = new OrderPayment();
                    orderPayment.Id = IdWorker.Current.nextId();
                    orderPayment.OrderType = (byte)TradingType.OpenTheCard;
                    orderPayment.OrderStatus = (byte)OrderStatus.Payment;
                    orderPayment.OrderID = sellingCardOrder.Id;
                    orderPayment.ShopID = MemCardModel.ShopID;
                    orderPayment.PaymentCode = inputDto.PaymentCode;
                    orderPayment.PayAmount = inputDto.CardMoney;
                    orderPayment.PayContent = inputDto.OutTradeNo;
                    orderPayment.MemID = MemCardModel.Id;
                    orderPayment.Create(WorkContext.User);
                    orderPayment.CreateTime = sellingCardOrder.CreateTime;
                    _OrderPaymentRepository.Create(orderPayment);
                }
                #region 智能营销提醒
                try
                {
                    // Marketing rule reminders run before the commit; any exception is logged and
                    // the registration continues.
                    new MarketingRemindService(WorkContext).HandleRuleRemindRewardLog(MemCardModel, new RuleRemindThresholdDto()
                    {
                        Point = memAccount.Point,
                        TotalPoint = memAccount.TotalPoint,
                        Money = memAccount.Money
                    });
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"新增注册会员智能规则提醒记录添加失败：{ex.Message}", ex);
                }
                #endregion
                // Every row queued above is saved here together; the commit's boolean becomes the
                // status of 1 or 0.
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    result.code = "000000";
                    result.msg = I18n.T("添加成功", "zh_CN");
                    // The caller gets the selling order's bill code in extend.
                    result.extend = sellingCardOrder.BillCode;
                    #region 更新银泊收款单信息
                    if (sellingCardOrder != null && !string.IsNullOrWhiteSpace(sellingCardOrder.Id))
                    {
                        // The payment record update runs only after a successful commit, keyed by
                        // the selling order's Id, bill code, type and source.
                        new ShopMerchantCodeService(WorkContext).LuckPayMentQuickPayEditNew(sellingCardOrder.Id, sellingCardOrder.BillCode, (int)sellingCardOrder.OrderType, (int)sellingCardOrder.Source);
                    }
                    #endregion
                    try
                    {
                        // Inside this branch Id is always empty, so only the SMS setting decides.
                        // Any exception in the two SMS sends is swallowed and does not change the
                        // result.
                        if (string.IsNullOrEmpty(inputDto.Id) && SysArgumentsDto.IsSystemSMS == 1)
                        {
                            var msg = new SMSMsgTemplateService(WorkContext).GetTemplateMsg("HYKKTZ");
                            //会员开卡通知
                            if (StringExtension.IsMobile(MemCardModel.Mobile) && msg.IsAble == 1)
                            {
                                IDictionary<string, string> dicSendValue = new Dictionary<string, string>();
                                dicSendValue.Add(I18n.T("姓名", "zh_CN") ?? "", MemCardModel.CardName);
                                // Sex 0 gives the female form of address, and any other value
                                // gives the male form.
                                dicSendValue.Add(I18n.T("性别", "zh_CN") ?? "", MemCardModel.Sex == 0 ? "女士" : "先生");
                                dicSendValue.Add(I18n.T("卡号", "zh_CN") ?? "", MemCardModel.CardID);
                                // The card tail is the last three characters, for example
                                // "12345678" gives "678"; a card number of three or fewer
                                // characters is used whole.
                                dicSendValue.Add(I18n.T("卡片尾号", "zh_CN") ?? "", MemCardModel.CardID.Length > 3 ? MemCardModel.CardID.Substring(MemCardModel.CardID.Length - 3) : MemCardModel.CardID);
                                dicSendValue.Add(I18n.T("级别", "zh_CN") ?? "", new MemberLevelService(WorkContext).GetByID(MemCardModel.LevelID).LevelName);
                                var cinema = new ShopInfoService(WorkContext).GetByID(MemCardModel.ShopID);
                                dicSendValue.Add(I18n.T("店面", "zh_CN") ?? "", cinema.ShopName);
                                dicSendValue.Add(I18n.T("店面地址", "zh_CN") ?? "", cinema.Address);
                                dicSendValue.Add(I18n.T("店面电话", "zh_CN") ?? "", cinema.LinkMobile);
                                // A PassDate of 0 is shown as never expiring; any other value is
                                // turned into a short date.
                                if (MemCardModel.PassDate == 0)
                                {
                                    dicSendValue.Add(I18n.T("到期时间", "zh_CN") ?? "", "永不过期");
                                }
                                else
                                {
                                    dicSendValue.Add(I18n.T("到期时间", "zh_CN") ?? "", MemCardModel.PassDate.ToString().NumberToShortDate());
                                }
                                dicSendValue.Add(I18n.T("初始余额", "zh_CN") ?? "", memAccount.Money.ToString("0.##"));
                                dicSendValue.Add(I18n.T("当前时间", "zh_CN") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                new SmsSendHelper(WorkContext).SendSysSMS("HYKKTZ", dicSendValue, MemCardModel.Mobile);
                            }
                            //会员开卡(推荐人)通知
                            var msg1 = new SMSMsgTemplateService(WorkContext).GetTemplateMsg("HYKKTJRTZ");
                            // The referrer notice is checked apart from the opening notice and
                            // needs a non-empty Referer, the template switched on and a valid
                            // referrer mobile.
                            if (!string.IsNullOrEmpty(MemCardModel.Referer) && msg1.IsAble == 1)
                            {
                                var memReferer = GetByID(MemCardModel.Referer);
                                if (StringExtension.IsMobile(memReferer.Mobile))
                                {
                                    IDictionary<string, string> dicSendValue = new Dictionary<string, string>();
                                    dicSendValue.Add(I18n.T("推荐人姓名", "zh_CN") ?? "", memReferer.CardName);
                                    dicSendValue.Add(I18n.T("推荐人性别", "zh_CN") ?? "", memReferer.Sex == 0 ? "女士" : "先生");
                                    dicSendValue.Add(I18n.T("推荐人卡号", "zh_CN") ?? "", memReferer.CardID);
                                    dicSendValue.Add(I18n.T("推荐人卡片尾号", "zh_CN") ?? "", memReferer.CardID.Length > 3 ? memReferer.CardID.Substring(memReferer.CardID.Length - 3) : memReferer.CardID);
                                    dicSendValue.Add(I18n.T("姓名", "zh_CN") ?? "", MemCardModel.CardName);
                                    dicSendValue.Add(I18n.T("性别", "zh_CN") ?? "", MemCardModel.Sex == 0 ? "女士" : "先生");
                                    dicSendValue.Add(I18n.T("卡号", "zh_CN") ?? "", MemCardModel.CardID);
                                    dicSendValue.Add(I18n.T("卡片尾号", "zh_CN") ?? "", MemCardModel.CardID.Length > 3 ? MemCardModel.CardID.Substring(MemCardModel.CardID.Length - 3) : MemCardModel.CardID);
                                    dicSendValue.Add(I18n.T("当前时间", "zh_CN") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                    var cinema = new ShopInfoService(WorkContext).GetByID(MemCardModel.ShopID);
                                    dicSendValue.Add(I18n.T("店面", "zh_CN") ?? "", cinema.ShopName);
                                    new SmsSendHelper(WorkContext).SendSysSMS("HYKKTJRTZ", dicSendValue, memReferer.Mobile);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    try
                    {
                        // Coupon pushes need the member's OpenID, both app ids in the work context
                        // and at least one coupon gathered by the gift activities.
                        if (!string.IsNullOrWhiteSpace(inputDto.OpenID) && !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID) && couponList != null && couponList.Count > 0)
                        {
                            WxPushMsgTemplateService msg = new WxPushMsgTemplateService(_WorkContext);
                            var msgCategoryModel = msg.GetTemplateMsg(WorkContext.CompID, "HYYHQZS");
                            bool subscribeTemplateFlag = false; 
                            // The company template for key HYYHQZS has to be enabled. For AuthType
                            // Self a second lookup replaces the model and decides the flag, and
                            // its Token and TempCode are later used for each coupon.
                            if (!string.IsNullOrWhiteSpace(msgCategoryModel.Id) && msgCategoryModel.State == (byte)YesOrNo.Yes)
                            {
                                subscribeTemplateFlag = true;
                                if (_WorkContext.AuthType == (byte)Open_Auth_Type.Self)
                                {
                                    msgCategoryModel = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYYHQZS", _WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(msgCategoryModel.Id) && msgCategoryModel.State == (byte)YesOrNo.Yes)
                                    {
                                        subscribeTemplateFlag = true;
                                    }
                                    else
                                    {
                                        subscribeTemplateFlag = false;
                                    }
                                }
                            }
                            bool couponTemplateFlag = false;
                            var num = string.Empty;
                            var categoryMsgCategoryModel = new WxPushMsgCategoryTemplate();
                            try
                            {
                                // The category template for key HYYHQDZTZ gives num from the first
                                // lookup when found. Under Self auth a second lookup then only
                                // decides the flag. When the first lookup finds nothing, a Self
                                // lookup supplies both num and the flag.
                                categoryMsgCategoryModel = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("HYYHQDZTZ");
                                if (categoryMsgCategoryModel != null)
                                {
                                    if (!string.IsNullOrWhiteSpace(categoryMsgCategoryModel.id) && categoryMsgCategoryModel.state == (byte)YesOrNo.Yes)
                                    {
                                        couponTemplateFlag = true;
                                        num = categoryMsgCategoryModel.temp_code;
                                        if (_WorkContext.AuthType == (byte)Open_Auth_Type.Self)
                                        {
                                            categoryMsgCategoryModel = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                            if (categoryMsgCategoryModel != null && !string.IsNullOrWhiteSpace(categoryMsgCategoryModel.id) && categoryMsgCategoryModel.state == (byte)YesOrNo.Yes)
                                            {
                                                couponTemplateFlag = true;
                                            }
                                            else
                                            {
                                                couponTemplateFlag = false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (_WorkContext.AuthType == (byte)Open_Auth_Type.Self)
                                    {
                                        categoryMsgCategoryModel = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                        if (categoryMsgCategoryModel != null && !string.IsNullOrWhiteSpace(categoryMsgCategoryModel.id) && categoryMsgCategoryModel.state == (byte)YesOrNo.Yes)
                                        {
                                            num = categoryMsgCategoryModel.temp_code;
                                            couponTemplateFlag = true;
                                        }
                                        else
                                        {
                                            couponTemplateFlag = false;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed lookup is logged, and the flags keep whatever values
                                // were set before the exception.
                                LoggerHelper.Error("查询类目消息模板失败:" + ex.Message, ex);
                            }
                            if (subscribeTemplateFlag || couponTemplateFlag)
                            {
                                // Each coupon is a dynamic object, so Title, Code, CardId, OpenId,
                                // Content and BecomeDueTime are resolved at run time. The
                                // subscribe push goes to the coupon's own OpenId.
                                foreach (dynamic c in couponList)
                                {
                                    if (subscribeTemplateFlag)
                                    {
                                        dynamic param = new System.Dynamic.ExpandoObject();
                                        param.title = c.Title;
                                        param.code = c.Code;
                                        param.card_id = c.CardId;

                                        ErrorMessage result2 = msg.GetWaChartNew(param, "HYYHQZS", MemCardModel, c.OpenId, msgCategoryModel.Token, msgCategoryModel.TempCode, null);

                                        LoggerHelper.Info("会员注册，发送优惠券结果：\n" + JsonConvert.SerializeObject(result2));
                                    }
                                    // The category push has its own try, so its failure for one
                                    // coupon does not stop the next coupon.
                                    try
                                    {
                                        if (couponTemplateFlag && !string.IsNullOrWhiteSpace(c.OpenId))
                                        {
                                            var vipModel = new MemberLevelService(WorkContext).GetByID(MemCardModel.LevelID);

                                            var shopInfo = new ShopInfoService(WorkContext).GetByID(MemCardModel.ShopID);

                                            // Sex 0, 1 and any other value become three different
                                            // labels here, unlike the two-way SMS mapping.
                                            var sendData = new SendCategoryTemplateDto
                                            {
                                                CardName = MemCardModel.CardName,
                                                Sex = MemCardModel.Sex == 0 ? "女" : (MemCardModel.Sex == 1 ? "男" : "保密"),
                                                CardID = MemCardModel.CardID,
                                                EndCardID = MemCardModel.CardID.Length > 3 ? MemCardModel.CardID.Substring(MemCardModel.CardID.Length - 3) : MemCardModel.CardID,
                                                PlateNumber = MemCardModel.PlateNumber,
                                                LevelName = vipModel == null ? "" : vipModel.LevelName,
                                                CreateTime = DateTime.Now.ToLongValue(),
                                                ShopName = shopInfo.ShopName,
                                                ConponName = c.Title,
                                                ConponCode = c.Code,
                                                ConponContent = c.Content,
                                                BecomeDueTime = c.BecomeDueTime
                                            };
                                            ErrorMessage sendssht = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(sendData, c.OpenId, WorkContext.OriginalAppID, "HYYHQDZTZ", num);
                                            // A failed send is logged with its error code and
                                            // message; it is not thrown.
                                            if (!sendssht.IsSuccess)
                                            {
                                                LoggerHelper.Redis($"模板消息HYYHQDZTZ发送失败token:{WorkContext.OriginalAppID},code:{sendssht.errcode},msg:{sendssht.ChineseMessage},优惠券券号：{sendData.ConponCode}企业ID：{WorkContext.CompID}");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerHelper.Error("模板消息HYYHQDZTZ发送失败token:" + WorkContext.OriginalAppID + ",原因:" + ex.Message, ex);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    // A positive API version returns the order Id, type and card Id; otherwise the
                    // caller gets the card-selling ticket message.
                    if (inputDto.APIVersionNumber > 0)
                    {
                        result.data = new
                        {
                            orderId = sellingCardOrder != null && !string.IsNullOrWhiteSpace(sellingCardOrder.Id) ? sellingCardOrder.Id : "",
                            orderType = (int)Luck.Garvetra.Data.Enums.TradingType.OpenTheCard,
                            memkey = MemCardModel.Id
                        };
                    }
                    else
                    {
                        result.data = CreateSellingCardTicketMsg(MemCardModel, sellingCardOrder);
                    }
                    #region 会员支付播报
                    if (sellingCardOrder != null && !string.IsNullOrWhiteSpace(sellingCardOrder.Id))
                    {
                        try
                        {
                            // The voice announcement runs last and only after a successful commit;
                            // its exceptions are logged with the order Id.
                            new BusinessService(WorkContext).ConsumeVoiceAnnouncements(sellingCardOrder.Id, sellingCardOrder.ShopID);
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Error($"会员开卡播报异常：OrderID-{sellingCardOrder.Id}", ex);
                        }
                    }
                    #endregion
                }
                else
                {
                    // After a failed commit, each activity rule's coupon quantity is added back to
                    // the cache list for that coupon.
                    result.code = "009902";
                    result.msg = I18n.T("添加失败", "zh_CN");
                    try
                    {
                        if (actRuleList != null && actRuleList.Any())
                        {
                            foreach (dynamic item2 in actRuleList)
                            {
                                // The key is built from the company code and the coupon Id. The
                                // head value is popped, and if it is blank the code polls again
                                // once a second until a value appears.
                                var tmpJson = Luck.Garvetra.Core.LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item2.ConponID));
                                    while (string.IsNullOrWhiteSpace(tmpJson)) { Thread.Sleep(1000); tmpJson = Luck.Garvetra.Core.LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item2.ConponID)); }
                                int tryRealese = 0; int.TryParse(tmpJson, out tryRealese);
                                int qty = 0;
                                int.TryParse(item2.Qty.ToString(), out qty);
                                // Text that is not a number counts as 0. Example: popped "10" plus
                                // Qty 2 pushes 12 onto the tail of the same list.
                                int acReleaseCount = tryRealese + qty;
                                Luck.Garvetra.Core.LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item2.ConponID), acReleaseCount);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("会员注册--提交失败 加回优惠券组:" + ex.Message, ex);
                    }
                }
                // The operation log is written for both outcomes with the final status; the custom
                // fields are logged under the name actRules.
                CreateLog(null, new { memInfo = MemCardModel, actRules = inputDto.CustomFields }, ActionsType.Insert, I18n.T("会员管理", "zh_CN"), string.Format("新增会员【{0}】信息", MemCardModel.CardID), (byte)result.status);
            }
            else
            {
                // An existing Id skips every creation step; the edit's result is returned
                // unchanged.
                result = UpdateMemberInfo(inputDto);
            }

            // The result has been set by the duplicate check, an early error, the create branch or
            // the update branch.
            return result;
        }
        #endregion
    }
}
