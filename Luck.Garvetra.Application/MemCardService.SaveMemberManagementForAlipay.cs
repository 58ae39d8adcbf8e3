/*
 * Creates a member card from a save request, or passes the request to UpdateMemberInfo when it
 * carries an Id. The create path checks identity fields, shop, staff and level, then builds the
 * card in memory. It queues related records in the same pass: referrer reward logs, staff
 * commission, opening balance, points, counted-service cards, registration gifts, WeChat and
 * Alipay bindings, custom fields, and the card-sale order with its payment. All of these come
 * before one `_UnitOfWork.Commit` call. A true commit triggers SMS, coupon messages and a voice
 * announcement, while a failed commit returns reserved coupon quantities to their cache lists.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.CacheStrategy;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Linq.Expressions;

using Dapper;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Luck.Garvetra.NPOI;
using System.IO;
using NPOI.HSSF.UserModel;
using System.Data.OleDb;
using NPOI.SS.UserModel;
using Luck.Common.Log4Net;
using System.Drawing.Imaging;
using System.Dynamic;
using System.Threading;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService
    {
        public ToResultJson SaveMemberManagementForAlipay(MemCardInputDto inputDto)
        {
            // Starts as success so that later steps only overwrite it on failure; the uniqueness
            // check replaces it right away, and its status decides whether the method goes on.
            ToResultJson toResultJson = new ToResultJson(1, "000000");
            // A null request is rejected before any service is built, with the same code that is
            // used elsewhere for a failed add.
            if (inputDto == null)
            {
                return new ToResultJson(0, "009901");
            }

            #region 查询系统配置参数

            // Company-level settings read here drive three later decisions: whether staff is
            // mandatory when selling a card, the default member password, and whether system SMS
            // is sent after a successful commit.
            SysArgumentsDto sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID();

            #endregion 查询系统配置参数

            #region 检测基本信息是否已经存在

            if (string.IsNullOrEmpty(inputDto.Id))
            {
                // With no Id the request is a new member, so the identifying fields (card number,
                // mobile, plate number, identity code, outer card ID) are checked without an Id.
                // The overload below also passes the Id, for edits.
                toResultJson = MemberBaseIsExist(inputDto.CardID, inputDto.Mobile, inputDto.PlateNumber, inputDto.IdentityCode, inputDto.OutCardID, true);
            }
            else
            {
                toResultJson = MemberBaseIsExist(inputDto.CardID, inputDto.Mobile, inputDto.PlateNumber, inputDto.IdentityCode, inputDto.OutCardID, inputDto.Id, true);
            }
            // Any non-success result from the uniqueness check is returned unchanged, so the
            // caller sees that check's own code and message.
            if (toResultJson.status != 1)
            {
                return toResultJson;
            }

            #endregion 检测基本信息是否已经存在



            #region 发卡归属店铺

            // A blank ShopID is filled with the current shop only for new members; an edit with a
            // blank ShopID keeps it blank and leaves the shop to UpdateMemberInfo.
            if (string.IsNullOrEmpty(inputDto.ShopID))
            {
                if (string.IsNullOrEmpty(inputDto.Id))
                {
                    inputDto.ShopID = _WorkContext.ShopID;
                }
            }
            else
            {
                // A supplied ShopID is only checked for existence when the caller works in the
                // shop whose ID equals MShopID; from any other shop the value is accepted as
                // given.
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    var shopInfo = new ShopInfoService(_WorkContext).GetByID(inputDto.ShopID);
                    if (shopInfo == null || string.IsNullOrEmpty(shopInfo.Id))
                    {
                        return new ToResultJson(0, "009901", "店铺信息不存在");
                    }
                }
            }
            #endregion 发卡归属店铺

            if (string.IsNullOrEmpty(inputDto.Id))
            {

                #region 检测开卡出单收款是否必须要有员工

                // Staff is required only when all four hold: the card has a price, there is no
                // external trade number, the company setting is 1, and no staff was sent. For
                // example, CardMoney 100 with no OutTradeNo and no Staff is rejected with 990130
                // when the setting is on.
                if (inputDto.CardMoney > 0 && string.IsNullOrWhiteSpace(inputDto.OutTradeNo) && sysArgumentsDto.IsSellingCardMandatoryStaff == 1 && string.IsNullOrEmpty(inputDto.Staff))
                {
                    return new ToResultJson(0, "990130");
                }


                #endregion 检测开卡出单收款是否必须要有员工

                #region  初始化会员等级

                // When no level is chosen, the registration default level is used, and its sale
                // price and starting balance fill CardMoney and Money only where the request left
                // them at 0. For example, a request with Money 50 keeps 50, while Money 0 takes
                // the level's StartValue.
                if (string.IsNullOrEmpty(inputDto.LevelID))
                {
                    MemRegDefaultLevelDto memRegDefaultLevelDto = new MemberLevelService(_WorkContext).GetMemRegDefaultLevel("");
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
                //检查等级是否存在
                MemberLevelDto memberLevelInfo = new MemberLevelService(_WorkContext).GetByID(inputDto.LevelID);
                // The level must exist whether it came from the request or from the default. Its
                // TimeCardQty and StartCount are read below for the expiry date and the initial
                // counted services.
                if (memberLevelInfo == null || string.IsNullOrEmpty(memberLevelInfo.Id))
                {
                    return new ToResultJson(0, "210101");
                }
                #endregion

                MemCard memCard = new MemCard();
                // InjectFrom copies matching properties from the request, including Referer,
                // RegSource, ShopID and CardMoney, which later steps read from memCard. The Id is
                // then replaced with a fresh generated ID, because every child record below points
                // at memCard.Id.
                memCard.InjectFrom(inputDto);
                memCard.IsDelete = 0;
                memCard.Create(_WorkContext.User);
                memCard.Id = IdWorker.Current.nextId();

                #region 初始化会员密码

                // The request's own PassWord field is overwritten with the MD5 hash, so anything
                // that reads inputDto.PassWord afterwards sees the hash. A blank password falls
                // back to the hash of the company default password.
                if (string.IsNullOrEmpty(inputDto.PassWord))
                {
                    inputDto.PassWord = SecureHelper.MD5(sysArgumentsDto.MemberDefaultPwd);
                }
                else
                {
                    inputDto.PassWord = SecureHelper.MD5(inputDto.PassWord);
                }
                memCard.PassWord = inputDto.PassWord;

                #endregion 初始化会员密码

                // These three collections are passed by ref to UseActivity during registration
                // gifts. successfulUserList later feeds the coupon messages sent after a good
                // commit; failUserList feeds the coupon quantity return after a failed commit.
                Dictionary<string, string> argsPairs = new Dictionary<string, string>();//线程池发送优惠券传参变量
                List<Object> successfulUserList = new List<object>();//发优惠券成功的用户
                List<Object> failUserList = new List<object>();//发优惠券失败的用户



                #region 验证介绍人是否存在

                // The referrer is handled only when the request names one and the copied value is
                // not the literal "0".
                if (memCard.Referer != "0" && !string.IsNullOrEmpty(inputDto.Referer))
                {
                    MemCard sellingCardInfo = GetByID(inputDto.Referer);

                    if (sellingCardInfo != null)
                    {
                        string extTree = string.Empty;
                        if (!string.IsNullOrEmpty(sellingCardInfo.ExtTree))
                        {
                            // ExtTree is the referrer chain with the direct referrer first. For
                            // example, referrer A whose own ExtTree is "B|C" gives the new member
                            // "A|B|C"; a referrer with no chain gives just "A".
                            extTree = sellingCardInfo.Id.ToString() + "|" + sellingCardInfo.ExtTree;
                        }
                        else
                        {
                            extTree = sellingCardInfo.Id.ToString();
                        }
                        memCard.ExtTree = extTree;
                        memCard.Referer = sellingCardInfo.Id;
                        memCard.RefererCardID = sellingCardInfo.CardID;
                        memCard.RefererName = sellingCardInfo.CardName;
                        //推荐人为员工，推荐人会员的归属店铺，等于“会员新增保存的归属店铺”
                        if (memCard.RegSource == 2 || memCard.RegSource == 4)
                        {
                            memCard.ShopID = sellingCardInfo.ShopID;
                        }

                        #region 推荐人新会员推人奖

                        DateTime nowTime = DateTime.Now;
                        bool isHaveNewGift = false;
                        // Asks which new-member activities reward the referrer for this
                        // registration. Each returned activity is only logged here as a Ready
                        // reward with zero money, points and coupons, and SendTime 0, with the
                        // activity serialized into ActivityRule. Nothing is paid out in this
                        // method.
                        var newGiftActivity = IsNewGift(sellingCardInfo, memCard, nowTime, ActivityDataSourceType.AddMemCard, out isHaveNewGift);
                        if (isHaveNewGift && newGiftActivity != null && newGiftActivity.Any())
                        {
                            foreach (var item in newGiftActivity)
                            {
                                ActivityRewardLog activityRewardLog = new ActivityRewardLog();
                                activityRewardLog.Id = IdWorker.Current.nextId();
                                // RegMemID uses memCard.Id, which is why the new ID had to be
                                // assigned before this point.
                                activityRewardLog.RegMemID = memCard.Id;
                                activityRewardLog.RefMemID = sellingCardInfo.Id;
                                activityRewardLog.ActID = item.Id;
                                activityRewardLog.ActType = item.ActType;
                                activityRewardLog.RewardState = (byte)RewardStateType.Ready;
                                activityRewardLog.SendTime = 0;
                                activityRewardLog.GiveMoney = 0;
                                activityRewardLog.GivePoint = 0;
                                activityRewardLog.GiveConpon = "";
                                activityRewardLog.GiveConponFail = "";
                                activityRewardLog.ActivityRule = JsonConvert.SerializeObject(item);
                                activityRewardLog.ShopID = _WorkContext.ShopID;
                                activityRewardLog.CompID = _WorkContext.CompID;
                                activityRewardLog.CreateUid = _WorkContext.UID;
                                activityRewardLog.CreateTime = DateTimeExtension.ToLongValue(nowTime);
                                _ActivityRewardLogRepository.Create(activityRewardLog);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        //推广的会员，不是员工微商城创建的话，只能报错
                        if (inputDto.RegSource != 2)
                        {
                            return new ToResultJson(0, "210014");
                        }
                    }
                }

                #endregion 验证介绍人是否存在


                //获得员工ID
                if (!string.IsNullOrWhiteSpace(inputDto.CreateUid))
                {
                    // A creator is accepted only if it exists within the current company. When
                    // found, it replaces both the creator and the card's shop, and this takes
                    // precedence over a shop taken from the referrer above.
                    Master creator = _MasterRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.CreateUid);
                    if (creator != null && !string.IsNullOrWhiteSpace(creator.Id))
                    {
                        memCard.CreateUid = creator.Id;
                        memCard.ShopID = creator.ShopID;
                    }
                }

                // The sale order's ID and bill code are generated before the order exists so that
                // the commission log can carry the same bill code. The SellingCardOrder created
                // later reuses both values.
                string orderid = IdWorker.Current.nextId();
                string billcode = SingleNumGenerator.AutoGenerateBillCode(orderid, BillTypeEnum.SellingCardOrder);

                #region 初始化员工 添加员工提成记录

                if (!string.IsNullOrEmpty(inputDto.Staff))
                {
                    StaffInfoOutputDto staff = new StaffInfoService(_WorkContext).GetByID(inputDto.Staff);
                    memCard.Staff = staff.Id;
                    memCard.StaffName = staff.StaffName;

                    //获得全部提成计划

                    List<StaffCommissionPlan> commissionlist = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID(1);
                    var commis = new StaffCommissionPlanService(_WorkContext).GetPlanByCondition(commissionlist, ComissionModel.NewCardCommission, inputDto.ShopID, inputDto.LevelID, staff.ClassId);
                    var commissionlog = new StaffCommissionLog();
                    commissionlog.Id = IdWorker.Current.nextId();
                    commissionlog.GoodsID = "";
                    commissionlog.Money = 0;
                    commissionlog.Point = 0;
                    commissionlog.Other = 0;
                    commissionlog.Project = 0;
                    commissionlog.OrderCode = billcode;
                    commissionlog.ClassID = staff.ClassId;

                    // Without a matching plan the log is still written with Other 0, and its
                    // remark gains a "no matching template" suffix, so every sale with staff
                    // leaves a commission row.
                    if (commis != null)
                    {
                        var CommissionValue = new StaffCommissionPlanService(_WorkContext).CaculateCommission(inputDto.CardMoney, 1, commis.Other, commis.OtherUnit);//计算提成金额

                        commissionlog.Other = CommissionValue;
                    }
                    commissionlog.LevelID = inputDto.LevelID;
                    commissionlog.StaffID = inputDto.Staff;
                    commissionlog.StaffType = 1;
                    // The commission row takes the operator's shop from the work context, not the
                    // card's shop, which may differ after the referrer or creator overrides.
                    commissionlog.ShopID = _WorkContext.ShopID;
                    commissionlog.Create(_WorkContext.User);
                    commissionlog.Remark = string.Format("{0}{1}", I18n.T("售卡提成"), commis != null ? "" : "：" + I18n.T("未找到匹配模版"));
                    _StaffCommissionLogRepository.Create(commissionlog);
                }

                #endregion 初始化员工 添加员工提成记录

                #region 设置会员到期时间


                memCard.PassDate = 0;
                // Expiry counts the registration day as day one. For example, TimeCardQty 30 on
                // the 1st gives the 30th as PassDate. A value of 0 means no expiry, and a negative
                // value also leaves PassDate at 0.
                if (memberLevelInfo.TimeCardQty > 0)
                {
                    memCard.PassDate =DateTimeExtension.ToShortValue(DateTime.Now.AddDays(memberLevelInfo.TimeCardQty - 1));
                }
                else if (memberLevelInfo.TimeCardQty == 0)//0为永久有效期
                {
                    memCard.PassDate = 0;
                }
                #endregion 设置会员到期时间

                #region 初始化会员主信息
                // The account is filled in step by step (balance, points, counts, gifts, upgrade)
                // and is only queued for creation after MemberUpgrade, so every earlier step must
                // write into this one instance.
                MemberAccount memberAccount = new MemberAccount();
                memberAccount.Id = IdWorker.Current.nextId();
                memberAccount.MemID = memCard.Id;
                memberAccount.CompID = _WorkContext.CompID;
                #endregion 初始化会员主信息

                #region 初始化储值信息

                // An opening balance becomes a non-revocable top-up order whose RealMoney and
                // GiveMoney both equal the amount, with TotalMoney 0. A matching money log runs
                // from 0 to the amount. For example, Money 200 gives StartMoney 0, ChangeMoney 200
                // and EndMoney 200, and the account's Money and TotalGiveMoney become 200.
                if (inputDto.Money > 0)
                {
                    //创建会员初始储值订单
                    TopUpOrder topOrder = new TopUpOrder();
                    topOrder.Id = IdWorker.Current.nextId();
                    topOrder.CompID = memCard.CompID;
                    topOrder.ShopID = memCard.ShopID;
                    topOrder.CreateTime = memCard.CreateTime;
                    topOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(topOrder.Id, BillTypeEnum.TopUpOrder);
                    topOrder.MemID = memCard.Id;
                    topOrder.RevokeState = (byte)RevokeStateType.NotRevocable;
                    topOrder.Remark = I18n.T("会员注册初始余额");
                    topOrder.RealMoney = inputDto.Money;
                    topOrder.GiveMoney = inputDto.Money;
                    // Maps the registration source to a client source: 1 and 3 become office, 2
                    // and 4 staff, 5 super admin, 6 mini program, 7 Alipay's new mini program. 0
                    // is stored as 0, and any other value leaves Source unset.
                    switch (inputDto.RegSource)
                    {
                        case 0:
                            topOrder.Source = 0;
                            break;
                        case 1:
                        case 3:
                            topOrder.Source = (byte)ClientSourceType.Office;
                            break;
                        case 2:
                        case 4:
                            topOrder.Source = (byte)ClientSourceType.Staff;
                            break;
                        case 5:
                            topOrder.Source = (byte)ClientSourceType.SuperAdmin;
                            break;
                        case 6:
                            topOrder.Source = (byte)ClientSourceType.MiniProgram;
                            break;
                        case 7:
                            topOrder.Source = (byte)ClientSourceType.AliNewMiniProgram;
                            break;
                        default:
                            break;
                    }
                    topOrder.ShopID = memCard.ShopID;
                    topOrder.TotalMoney = 0; //充赠消费
                    topOrder.Create(_WorkContext.User);
                    _TopUpOrderRepository.Create(topOrder);

                    MoneyLog moneyLog = new MoneyLog();
                    moneyLog.Id = IdWorker.Current.nextId();
                    moneyLog.BillCode = topOrder.BillCode;
                    moneyLog.MemID = topOrder.MemID;
                    moneyLog.ShopID = topOrder.ShopID;
                    moneyLog.CompID = topOrder.CompID;
                    moneyLog.CreateTime = topOrder.CreateTime;

                    //变动类型
                    moneyLog.ChangeType = (int)MoneyChangeType.InitialDeposit;
                    //变动原因备注
                    moneyLog.ChangeInfo = I18n.T("会员注册初始余额");

                    moneyLog.ChangeMoney = inputDto.Money;
                    moneyLog.StartMoney = 0;
                    moneyLog.EndMoney = inputDto.Money;
                    moneyLog.Create(_WorkContext.User);
                    _MoneyLogRepository.Create(moneyLog);

                    memberAccount.Money = inputDto.Money;
                    memberAccount.TotalGiveMoney = inputDto.Money;
                }
                #endregion 初始化储值信息

                #region 初始化积分信息

                // Opening points are logged as a change from 0 to the requested amount, and the
                // account's Point and TotalPoint both start at that amount. The log uses the
                // operator's shop and the current time rather than the card's.
                if (inputDto.Point > 0)
                {

                    PointLog pointLog = new PointLog();
                    DateTime nowTime = DateTime.Now;
                    pointLog.Id = IdWorker.Current.nextId();
                    pointLog.BillCode = SingleNumGenerator.AutoGenerateBillCode(pointLog.Id, BillTypeEnum.PointLog);
                    pointLog.MemID = memCard.Id;
                    pointLog.StartPoint = 0;
                    pointLog.ChangePoint = inputDto.Point;
                    pointLog.EndPoint = inputDto.Point;
                    pointLog.PointType = 0;
                    pointLog.ChangeInfo = string.Format(I18n.T("注册变动会员积分") + "，" + I18n.T("会员卡号") + "：{0}，" + I18n.T("姓名：") + "{1}，" + I18n.T("变动前积分：") + "{2}，" + I18n.T("变动积分：") + "{3}，" + I18n.T("变动后积分：") + "{4}", memCard.CardID, memCard.CardName, 0, inputDto.Point, inputDto.Point);
                    pointLog.CreateTime = DateTimeExtension.ToLongValue(nowTime);
                    pointLog.CompID = _WorkContext.CompID;
                    pointLog.ShopID = _WorkContext.ShopID;
                    pointLog.CreateUid = _WorkContext.User.UID;
                    _PointLogRepository.Create(pointLog);
                    memberAccount.Point = inputDto.Point;
                    memberAccount.TotalPoint = inputDto.Point;
                }


                #endregion 初始化积分信息

                #region 初始化计次信息

                // StartCount holds the level's bundled services as JSON. Blank text, the literal
                // "null" and an empty array "[]" all mean no counted services, so no recharge
                // order is created.
                if (!string.IsNullOrWhiteSpace(memberLevelInfo.StartCount) && memberLevelInfo.StartCount != "null" && memberLevelInfo.StartCount != "[]")
                {
                    RechargeCountOrder rechargeCountOrder = new RechargeCountOrder();
                    rechargeCountOrder.Id = IdWorker.Current.nextId();
                    rechargeCountOrder.MemID = memCard.Id;
                    rechargeCountOrder.ShopID = memCard.ShopID;
                    rechargeCountOrder.Remark = I18n.T("会员等级附带充次商品");
                    rechargeCountOrder.RevokeState = (byte)RevokeStateType.Normal;
                    rechargeCountOrder.Create(_WorkContext.User);
                    rechargeCountOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(rechargeCountOrder.Id, BillTypeEnum.RechargeCountOrder); ;
                    List<StartCountDto> resultprice = JsonConvert.DeserializeObject<List<StartCountDto>>(memberLevelInfo.StartCount);
                    // TotalNum is the number of service entries, while TotalCount, built in the
                    // loop, is the sum of their quantities. For example, entries with Qty 5 and
                    // Qty 3 give TotalNum 2 and TotalCount 8.
                    rechargeCountOrder.TotalNum = resultprice.Count();
                    foreach (var item in resultprice)
                    {
                        // Each entry must match an existing goods record. For each one the method
                        // adds a recharge detail priced at the goods purchase price with zero
                        // charge, a limited counted-service card holding the full quantity, and a
                        // change log from 0 to that quantity.
                        GoodsInfo goods = new GoodsInfoService(_WorkContext).GetByID(item.Id);
                        if (goods != null)
                        {
                            RechargeCountDetail detail = new RechargeCountDetail();
                            detail.Id = IdWorker.Current.nextId();
                            detail.OrderID = rechargeCountOrder.Id;
                            detail.CompID = rechargeCountOrder.CompID;
                            detail.BillCode = rechargeCountOrder.BillCode;
                            detail.GoodsID = goods.Id;
                            detail.GoodsCode = goods.GoodsCode;
                            detail.GoodsName = goods.GoodsName;
                            detail.TotalMoney = 0;
                            detail.Staff = "";
                            detail.PassDate = 0;
                            detail.IsPoint = 0;
                            detail.PointPercent = 0;
                            detail.Point = 0;
                            detail.CompID = memCard.CompID;
                            detail.PurchasePrice = goods.XPrice;
                            detail.Number = item.Qty;
                            detail.DiscountPrice = 0;
                            detail.DiscountAmount = 0;
                            detail.CouponAmount = 0;
                            detail.IsLimit = (byte)EnumYesNoType.Yes;

                            #region 创建充次会员卡
                            rechargeCountOrder.TotalCount = rechargeCountOrder.TotalCount + item.Qty;
                            MemberCountCard mcc = new MemberCountCard();
                            mcc.Id = IdWorker.Current.nextId();
                            mcc.BillCode = rechargeCountOrder.BillCode;
                            mcc.CompID = rechargeCountOrder.CompID;
                            mcc.ShopID = rechargeCountOrder.ShopID;
                            mcc.MemID = rechargeCountOrder.MemID;
                            mcc.GoodsID = goods.Id;
                            mcc.GoodsCode = goods.GoodsCode;
                            mcc.GoodsName = goods.GoodsName;
                            mcc.Number = item.Qty;
                            mcc.TotalNum = item.Qty;
                            mcc.PassDate = 0; ;
                            mcc.TotalMoney = 0;
                            mcc.ItemPrice = 0; ;
                            mcc.IsLimit = (byte)EnumYesNoType.Yes;
                            _MemberCountCardRepository.Create(mcc);

                            #endregion 创建充次会员卡


                            #region 创建计次变动记录
                            MemberCountChangeLog chargelog = new MemberCountChangeLog();
                            chargelog.Id = IdWorker.Current.nextId();
                            chargelog.BillCode = rechargeCountOrder.BillCode;
                            chargelog.CountID = mcc.Id;
                            chargelog.GoodsID = goods.Id;
                            chargelog.StartCount = 0;
                            chargelog.ChangeCount = item.Qty;
                            chargelog.EndCount = item.Qty;
                            chargelog.ChangeType = (byte)CountChangeType.InitializeConsumption;
                            chargelog.ChangeInfo = I18n.T("会员注册初始计次");
                            chargelog.CreateUid = _WorkContext.User.UID;
                            chargelog.CreateTime = DateTimeExtension.ToLongValue(DateTime.Now);
                            chargelog.ShopID = _WorkContext.ShopID;
                            chargelog.CompID = _WorkContext.CompID;
                            chargelog.MemID = rechargeCountOrder.MemID;
                            _MemberCountChangeLogRepository.Create(chargelog);
                            #endregion 创建计次变动记录


                            // Each service's quantity is also added to the account's total count,
                            // so after the loop TotalCount on the account matches the order's
                            // TotalCount.
                            memberAccount.TotalCount = memberAccount.TotalCount + item.Qty;
                            _RechargeCountDetailRepository.Create(detail);
                        }
                        else
                        {
                            // A missing goods record stops the method here, before the commit at
                            // the end, and names the goods ID and code from the level's JSON in
                            // the message.
                            return new ToResultJson(0, "210007", string.Format(I18n.T("初始化计次商品失败，商品[{0}-{1}]不存在"),item.Id, item.GoodsCode));
                        }

                    }
                    _RechargeCountOrderRepository.Create(rechargeCountOrder);
                    // The order is queued after its details, and the remaining count starts equal
                    // to everything granted. With the 5 + 3 example it starts at 8.
                    memberAccount.RemainingCount = rechargeCountOrder.TotalCount;
                }


                #endregion



                #region  注册会员推荐人送储值和积分

                DateTime nowtime = DateTime.Now;
                bool isHaveNewGift_new = false;
                // Registration activities are looked up for the new card itself, with no referrer.
                // UseActivity applies each one to the in-memory card and account, and reports
                // coupon outcomes through the ref collections declared earlier.
                var newGiftActivity_new = IsNewGift(memCard, null, nowtime, ActivityDataSourceType.MemCardRegsiter, out isHaveNewGift_new);
                if (isHaveNewGift_new && newGiftActivity_new != null && newGiftActivity_new.Any())
                {
                    foreach (var item in newGiftActivity_new)
                    {
                        UseActivity(item, memCard, memberAccount, nowtime, ref argsPairs, ref successfulUserList, ref failUserList);
                    }
                }
                #endregion

                #region 保存微信和支付宝的身份标识
                // A binding is stored when either an AppID or an OpenID is present. Earlier rows
                // with the same company, AppID and OpenID are removed only for app type 1, so
                // other app types simply gain a new row.
                if (!string.IsNullOrWhiteSpace(inputDto.AppID) || !string.IsNullOrWhiteSpace(inputDto.OpenID))
                {
                    //先删除此会员相关的openid身份
                    if (inputDto.AppType == 1)
                    {
                        if (_Wx_memberRepository.Contains(p => p.AppID == inputDto.AppID && p.CompID == _WorkContext.CompID && p.OpenID == inputDto.OpenID && p.AppType == 1))
                        {
                            _Wx_memberRepository.Delete(p => p.AppID == inputDto.AppID && p.CompID == _WorkContext.CompID && p.OpenID == inputDto.OpenID && p.AppType == 1);
                        }
                    }

                    WxMember wxMember = new WxMember();
                    wxMember.Id = IdWorker.Current.nextId();
                    wxMember.AppType = (byte)inputDto.AppType;
                    wxMember.AppID = inputDto.AppID;
                    wxMember.OpenID = inputDto.OpenID;
                    wxMember.MemID = memCard.Id;
                    wxMember.CreateTime = DateTimeExtension.ToLongValue(System.DateTime.Now);
                    wxMember.CompID = _WorkContext.CompID;
                    _Wx_memberRepository.Create(wxMember);
                }

                // The Alipay user ID is stored as app type 3 in both AppID and OpenID. Any
                // existing type-3 row for that ID in the company is deleted first, so the ID ends
                // up bound only to this new member.
                if (!string.IsNullOrWhiteSpace(inputDto.AlipayUid))
                {
                    //先删除此会员相关的openid身份
                    if (_Wx_memberRepository.Contains(p => p.AppID == inputDto.AlipayUid && p.CompID == _WorkContext.CompID && p.AppType == 3))
                    {
                        _Wx_memberRepository.Delete(p => p.AppID == inputDto.AlipayUid && p.CompID == _WorkContext.CompID && p.AppType == 3);
                    }

                    WxMember wxMember = new WxMember();
                    wxMember.Id = IdWorker.Current.nextId();
                    wxMember.AppType = (byte)3;
                    wxMember.AppID = inputDto.AlipayUid;
                    wxMember.OpenID = inputDto.AlipayUid;
                    wxMember.MemID = memCard.Id;
                    wxMember.CreateTime = DateTimeExtension.ToLongValue(System.DateTime.Now);
                    wxMember.CompID = _WorkContext.CompID;
                    _Wx_memberRepository.Create(wxMember);

                }
                #endregion 保存微信和支付宝的身份标识




              

                //会员升级
                new BusinessService(_WorkContext).MemberUpgrade(memCard, memberAccount, "", "", true);
                // Account and card are queued after MemberUpgrade and the gift steps, on the same
                // objects those steps received.
                _MemberAccountRepository.Create(memberAccount);
                _MemCardRepository.Create(memCard);

                #region 新增自定义字段值

                // Each custom field value is copied from the request, given a new ID and tied to
                // the card through ModelID. A null list skips this step.
                if (inputDto.CustomFields != null)
                {
                    foreach (var customField in inputDto.CustomFields)
                    {
                        var customFieldValue = new CustomFieldValue();
                        customFieldValue.InjectFrom(customField);
                        customFieldValue.Id = IdWorker.Current.nextId();
                        customFieldValue.ModelID = memCard.Id;
                        customFieldValue.CompID = _WorkContext.CompID;

                        _CustomFieldValueRepository.Create(customFieldValue);
                    }
                }

                #endregion 新增自定义字段值

                #region 开卡出单记录

                SellingCardOrder sellingCardOrder = new SellingCardOrder();
                sellingCardOrder.Id = orderid;
                sellingCardOrder.BillCode = billcode;
                sellingCardOrder.MemID = memCard.Id;
                sellingCardOrder.CardMoney = memCard.CardMoney;
                sellingCardOrder.Source = memCard.RegSource;
                // The sale order records the operator's shop from the work context, while the
                // payment row below uses the card's shop.
                sellingCardOrder.ShopID = _WorkContext.ShopID;
                sellingCardOrder.CompID = _WorkContext.CompID;
                sellingCardOrder.CreateUid = memCard.CreateUid;
                sellingCardOrder.CreateTime = memCard.CreateTime;
                sellingCardOrder.OrderType = (byte)OrderType.SellingCardOrder;
         
                // Balance and points are taken from the account after the opening amounts, gifts
                // and upgrade, so the order shows the values the member starts with.
                sellingCardOrder.CurrentMoney = memberAccount.Money;
                sellingCardOrder.CurrentPoint = memberAccount.Point;
                _SellingCardOrderRepository.Create(sellingCardOrder);

                #endregion 开卡出单记录

                #region 创建会员开卡出单等级的第三方付款记录

                // A payment row exists only for a priced card. The external trade number is stored
                // as PayContent, and the row links to the sale order through the pre-generated
                // orderid.
                if (memCard.CardMoney > 0)
                {
                    OrderPayment orderPayment = new OrderPayment();
                    orderPayment.Id = IdWorker.Current.nextId();
                    orderPayment.OrderType = (int)OrderType.SellingCardOrder;
                    orderPayment.OrderStatus=(byte)0;
                    orderPayment.OrderID = sellingCardOrder.Id;
                    orderPayment.ShopID = memCard.ShopID;
                    orderPayment.PaymentCode = inputDto.PaymentCode;
                    orderPayment.PayAmount = inputDto.CardMoney;
                    orderPayment.PayContent = inputDto.OutTradeNo;
                    orderPayment.MemID = memCard.Id;
                    orderPayment.Create(_WorkContext.User);
                    orderPayment.CreateTime = sellingCardOrder.CreateTime;
                    _OrderPaymentRepository.Create(orderPayment);
                }

                #endregion 创建会员开卡出单等级的第三方付款记录





                #region 新增会员-推送智能规则提醒
                // A failure while recording rule reminders is logged and does not stop the save or
                // change the result.
                try
                {
                    MarketingRemindService marketingRemindService = new MarketingRemindService(_WorkContext);
                    marketingRemindService.HandleRuleRemindRewardLog(memCard, new RuleRemindThresholdDto()
                    {
                        Point = memberAccount.Point,
                        TotalPoint = memberAccount.TotalPoint,
                        Money = memberAccount.Money
                    });
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"新增注册会员智能规则提醒记录添加失败：{ex.Message}", ex);
                }
                #endregion


                // The result status now follows the commit alone. Everything below the success
                // branch (payment relation, messages, returned data, announcement) runs only when
                // Commit returns true.
                toResultJson.status = _UnitOfWork.Commit() == true ? 1 : 0;
                if (toResultJson.status == 1)
                {
                    toResultJson.code = "000000";
                    toResultJson.msg = I18n.T("添加成功");
                    toResultJson.extend = memCard.CardID;


                    #region 保存会员开卡出单等级的第三方付款关系
                    // The payment relation is saved only after the order has been committed, using
                    // the order's ID, bill code, type and source.
                    new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(sellingCardOrder.Id, sellingCardOrder.BillCode, sellingCardOrder.OrderType, sellingCardOrder.Source);
                    #endregion 保存会员开卡出单等级的第三方付款关系
                    #region 平台发送短信
                    // SMS errors are caught and ignored, so an SMS problem never turns a committed
                    // registration into a failure.
                    try
                    {
                        if (string.IsNullOrEmpty(inputDto.Id) && sysArgumentsDto.IsSystemSMS ==(byte) EnumYesNoType.Yes)
                        {
                            var smsTemplateDto = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYKKTZ");

                            #region 开卡-短信通知
                            // The card-opening SMS needs a valid mobile number and an enabled
                            // template. The card tail is the last three characters, for example
                            // "10086521" gives "521", and a card ID of three characters or fewer
                            // is used whole.
                            if (StringExtension.IsMobile(memCard.Mobile) && smsTemplateDto.IsAble==(byte) EnumYesNoType.Yes)
                            {
                                ShopInfo memShopInfo = new ShopInfoService(_WorkContext).GetByID(memCard.ShopID);
                                IDictionary<string, string> tempParams = new Dictionary<string, string>
                                {
                                    {I18n.T("姓名"),memCard.CardName},
                                    {I18n.T("性别"),memCard.Sex==(byte)EnumSexType.Women?"女士":"先生"},
                                    {I18n.T("卡号"),memCard.CardID },
                                    {I18n.T("卡片尾号"), memCard.CardID.Length>3? memCard.CardID.Substring(memCard.CardID.Length- 3):memCard.CardID},
                                    {I18n.T("级别"), new MemberLevelService(_WorkContext).GetByID(memCard.LevelID).LevelName },

                                    {I18n.T("店面"), memShopInfo.ShopName },
                                    {I18n.T("店面地址"), memShopInfo.Address },
                                    {I18n.T("店面电话"), memShopInfo.LinkMobile },
                                };
                                // PassDate 0 is the permanent-validity value set earlier, so it is
                                // shown as never expiring instead of being formatted as a date.
                                if (memCard.PassDate==0)
                                {
                                    tempParams.Add(I18n.T("到期时间"), "永不过期");
                                }
                                else
                                {
                                    tempParams.Add(I18n.T("到期时间"), StringExtension.NumberToShortDate(memCard.PassDate.ToString()));
                                }
                                // The balance is formatted with at most two decimals, for example
                                // 200 shows as "200" and 12.5 as "12.5".
                                tempParams.Add(I18n.T("初始余额"), memberAccount.Money.ToString("0.##"));
                                tempParams.Add(I18n.T("当前时间"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                new SmsSendHelper(_WorkContext).SendSysSMS("HYKKTZ", tempParams, memCard.Mobile);
                            }
                            #endregion
                            #region 开卡-短信通知推荐人

                            // The referrer SMS needs its own enabled template and a stored
                            // referrer. It is sent to the referrer's mobile and includes both the
                            // referrer's and the new member's details.
                            smsTemplateDto = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYKKTJRTZ");
                            if (!string.IsNullOrEmpty(memCard.Referer) && smsTemplateDto.IsAble==(byte)EnumYesNoType.Yes)
                            {
                                //查询推荐人信息
                                var memsellingCardInfo = GetByID(memCard.Referer);

                                if (StringExtension.IsMobile(memsellingCardInfo.Mobile))
                                {
                                    //查询这个注册的店铺信息
                                    ShopInfo registeredShopInfo = new ShopInfoService(_WorkContext).GetByID(memCard.ShopID);
                                    IDictionary<string, string> tempParams = new Dictionary<string, string>
                                    {
                                        {I18n.T("推荐人姓名"),memsellingCardInfo.CardName},
                                        {I18n.T("推荐人性别"),memsellingCardInfo.Sex==(byte)EnumSexType.Women?"女士":"先生"},
                                        {I18n.T("推荐人卡号"),memsellingCardInfo.CardID },
                                        {I18n.T("推荐人卡片尾号"), memsellingCardInfo.CardID.Length>3? memsellingCardInfo.CardID.Substring(memsellingCardInfo.CardID.Length- 3):memsellingCardInfo.CardID},

                                        {I18n.T("姓名"),memCard.CardName},
                                        {I18n.T("性别"),memCard.Sex==(byte)EnumSexType.Women?"女士":"先生"},
                                        {I18n.T("卡号"),memCard.CardID },
                                        {I18n.T("卡片尾号"), memCard.CardID.Length>3? memCard.CardID.Substring(memCard.CardID.Length- 3):memCard.CardID},
                                        {I18n.T("当前时间"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")},
                                        {I18n.T("店面"),registeredShopInfo.ShopName }
                                    };
                                    new SmsSendHelper(_WorkContext).SendSysSMS("HYKKTJRTZ", tempParams, memsellingCardInfo.Mobile);
                                } 
                            }
                            #endregion
                        }
                    }
                    catch (Exception)
                    {

                    }
                    #endregion

                    #region 会员开卡赠送优惠券-模版消息推送
                    try
                    {
                        // Coupon messages are considered only when the request carried an OpenID,
                        // the context has both app IDs, and at least one coupon went out
                        // successfully during registration gifts.
                        if (!string.IsNullOrWhiteSpace(inputDto.OpenID) && !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID) && successfulUserList != null && successfulUserList.Count > 0)
                        {
                            WxPushMsgTemplateService wxPushMsgTemplateService = new WxPushMsgTemplateService(_WorkContext);
                            WxPushMsgTemplateOutputDto wxPushMsgTemplateOutputDto = wxPushMsgTemplateService.GetTemplateMsg(_WorkContext.CompID, "HYYHQZS");
                            bool isgivemessage = false;
                            if (!string.IsNullOrWhiteSpace(wxPushMsgTemplateOutputDto.Id) && wxPushMsgTemplateOutputDto.State == 1)
                            {
                                isgivemessage = true;
                                // Under cross-type authorization, the enabled template found first
                                // is replaced by the company-specific one. That one must also
                                // exist and be enabled, otherwise template messages are turned
                                // off.
                                if (_WorkContext.AuthType == (byte)AuthType.CrossType)
                                {
                                    //寄存子商ID的优惠券消息模板ID
                                    wxPushMsgTemplateOutputDto = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYYHQZS", _WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(wxPushMsgTemplateOutputDto.Id) && wxPushMsgTemplateOutputDto.State == 1)
                                    {
                                        isgivemessage = true;
                                    }
                                    else
                                    {
                                        isgivemessage = false;
                                    }
                                }

                            }
                            bool isCategoryMessage = false;//类目消息模版是否开启
                            string categoryMessageTempCode = string.Empty;
                            try
                            {
                                WxPushMsgCategoryTemplate wxPushMsgCategoryTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("HYYHQDZTZ");
                                // Category messages use key HYYHQDZTZ. A found, enabled base
                                // template supplies the code; under cross-type it also needs an
                                // enabled company-specific template, whose code is not used. With
                                // no base template, cross-type falls back to the company-specific
                                // template and takes its code.
                                if (wxPushMsgCategoryTemplate != null)
                                {
                                    if (!string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplate.id) && wxPushMsgCategoryTemplate.state == 1)
                                    {
                                        isCategoryMessage = true;
                                        categoryMessageTempCode = wxPushMsgCategoryTemplate.temp_code;
                                        if (_WorkContext.AuthType == (byte)AuthType.CrossType)
                                        {
                                            //寄存子商ID的优惠券消息模板ID
                                            var categoryMessage = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                            if (categoryMessage != null)
                                            {
                                                if (!string.IsNullOrWhiteSpace(categoryMessage.id) && categoryMessage.state == 1)
                                                {
                                                    isCategoryMessage = true;
                                                }
                                                else
                                                {
                                                    isCategoryMessage = false;
                                                }
                                            }
                                            else
                                            {
                                                isCategoryMessage = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        isCategoryMessage = false;
                                    }
                                }
                                else
                                {
                                    if (_WorkContext.AuthType == (byte)AuthType.CrossType)
                                    {
                                        //寄存子商ID的优惠券消息模板ID
                                        var categoryMessage = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                        if (categoryMessage != null)
                                        {
                                            if (!string.IsNullOrWhiteSpace(categoryMessage.id) && categoryMessage.state == 1)
                                            {
                                                isCategoryMessage = true;
                                                categoryMessageTempCode = categoryMessage.temp_code;
                                            }
                                            else
                                            {
                                                isCategoryMessage = false;
                                            }
                                        }
                                        else
                                        {
                                            isCategoryMessage = false;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure here only logs and leaves category messages off;
                                // template messages can still go out.
                                LoggerHelper.Error("查询类目消息模板失败:" + ex.Message, ex);
                            }
                            if (isgivemessage || isCategoryMessage)
                            {
                                // Each successful item is dynamic and is read for Title, Code,
                                // CardId, OpenId, Content and BecomeDueTime. Template and category
                                // messages are sent independently per coupon.
                                foreach (dynamic item in successfulUserList)
                                {
                                    #region 模板消息通知
                                    if (isgivemessage)
                                    {
                                        #region 优惠券模板消息参数

                                        dynamic data = new ExpandoObject();
                                        data.title = item.Title;
                                        data.code = item.Code;
                                        data.card_id = item.CardId;

                                        ErrorMessage apiResult = wxPushMsgTemplateService.GetWaChartNew(data, "HYYHQZS", memCard, item.OpenId, wxPushMsgTemplateOutputDto.Token, wxPushMsgTemplateOutputDto.TempCode, null);
                                        LoggerHelper.Info("会员注册，发送优惠券结果：\n" + Newtonsoft.Json.JsonConvert.SerializeObject(apiResult));
                                        #endregion 优惠券模板消息参数

                                    }
                                    #endregion

                                    #region 优惠券 类目消息推送
                                    try
                                    {
                                        // Category messages also need the coupon's own OpenId. The
                                        // level name is read straight from the level table and
                                        // falls back to an empty string when no row is found.
                                        if (isCategoryMessage && !string.IsNullOrWhiteSpace(item.OpenId))
                                        {
                                            //会员等级
                                            var memberLevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("SELECT * FROM tbl_member_level where Id = @Id", new { Id = memCard.LevelID });
                                            SendCategoryTemplateDto scTemplateDto = new SendCategoryTemplateDto
                                            {
                                                CardName = memCard.CardName,
                                                Sex = memCard.Sex == 0 ? "女" : memCard.Sex == 1 ? "男" : "保密",
                                                CardID = memCard.CardID,
                                                EndCardID = memCard.CardID.Length > 3 ? memCard.CardID.Substring(memCard.CardID.Length - 3) : memCard.CardID,
                                                PlateNumber = memCard.PlateNumber,
                                                LevelName = memberLevel == null ? "" : memberLevel.LevelName,
                                                ConponName = item.Title,
                                                ConponCode = item.Code,
                                                ConponContent = item.Content,
                                                BecomeDueTime = item.BecomeDueTime,
                                                CreateTime = DateTimeExtension.ToLongValue(DateTime.Now),
                                                ShopName = _WorkContext.ShopName
                                            };
                                            WxPushMsgCategoryTemplateService tempService = new WxPushMsgCategoryTemplateService(_WorkContext);
                                            ErrorMessage apiResult = tempService.SendCategoryTemplate(scTemplateDto, item.OpenId, _WorkContext.OriginalAppID, "HYYHQDZTZ", categoryMessageTempCode);
                                            // A failed send is not thrown; it is logged with the
                                            // error code, message, coupon code and company ID.
                                            if (!apiResult.IsSuccess)
                                            {
                                                LoggerHelper.Redis("模板消息HYYHQDZTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + apiResult.errcode + ",msg:" + apiResult.ChineseMessage + ",优惠券券号：" + scTemplateDto.ConponCode + "企业ID：" + _WorkContext.CompID);
                                            }
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerHelper.Error("模板消息HYYHQDZTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + ex.Message, ex);
                                    }

                                    #endregion 优惠券 类目消息推送

                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    #endregion 会员开卡赠送优惠券-模版消息推送
                    // Callers that send a positive API version get the order ID, order type and
                    // member ID. Other callers get the card-sale ticket message built from the
                    // card and the order.
                    if (inputDto.APIVersionNumber > 0)
                    {
                        toResultJson.data = new { orderid = sellingCardOrder != null && !string.IsNullOrWhiteSpace(sellingCardOrder.Id) ? sellingCardOrder.Id : "", ordertype = (int)OrderType.SellingCardOrder, memid = memCard.Id };

                    }
                    else
                    {
                        toResultJson.data = CreateSellingCardTicketMsg(memCard, sellingCardOrder);
                    }

                    #region 会员开卡播报

                    // The announcement needs the committed order's ID. Its failure is logged with
                    // that ID and does not change the result.
                    if (sellingCardOrder != null && !string.IsNullOrWhiteSpace(sellingCardOrder.Id))
                    {

                        try
                        {
                            new BusinessService(_WorkContext).ConsumeVoiceAnnouncements(sellingCardOrder.Id, sellingCardOrder.ShopID, "", "");
                        }
                        catch (Exception ex)
                        {
                            //记录日志
                            LoggerHelper.Error(string.Format("会员开卡播报异常：OrderID-{0}", sellingCardOrder.Id), ex);
                        }

                    }


                    #endregion

                }
                else
                {
                    // On a failed commit the result keeps status 0 and gets the failed-add code.
                    // Coupon quantities reserved during registration gifts are then handed back to
                    // their cache lists.
                    toResultJson.code = "009902";
                    toResultJson.msg = I18n.T("添加失败");

                    #region 异常处理-优惠券归还优惠券组（内存）
                    try
                    {
                        if (failUserList != null && failUserList.Any())
                        {
                            foreach (dynamic tag in failUserList)
                            {
                                // Each coupon's quantity lives in a cache list keyed by company
                                // code and coupon ID. The value is popped, polled again every
                                // second until one arrives, then pushed back increased by the
                                // failed quantity. For example, a popped "40" with Qty 2 is pushed
                                // back as 42.
                                var objResult = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, tag.ConponID));
                                while (string.IsNullOrWhiteSpace(objResult))
                                {
                                    Thread.Sleep(1000);
                                    objResult = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, tag.ConponID));
                                }

                                int beforedata = 0;
                                int.TryParse(objResult, out beforedata);

                                int askednum = 0;
                                int.TryParse(tag.Qty.ToString(), out askednum);
                                int cachenum = beforedata + askednum;
                                LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, tag.ConponID), cachenum);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("会员注册--提交失败 加回优惠券组:" + ex.Message, ex);
                    }
                    #endregion

                }

                #region 日志

                // The operation log is written whether or not the commit succeeded, holding the
                // card and its custom fields, and the result status is recorded with it.
                CreateLog(null, new
                {
                    memCard,
                    CustomFields = inputDto.CustomFields,
                }, ActionsType.Add, I18n.T("会员管理"), string.Format("新增会员【{0}】信息", memCard.CardID), (byte)toResultJson.status);

                #endregion 日志
            }
            else
            {
                // A request with an Id is an edit, and its whole result comes from
                // UpdateMemberInfo.
                toResultJson = UpdateMemberInfo(inputDto);
            }

            return toResultJson;
        }

    }
}
