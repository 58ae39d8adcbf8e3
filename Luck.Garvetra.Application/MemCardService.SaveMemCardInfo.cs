/*
 * Registers a new member card, or hands an edit to UpdateMemberInfo, and returns a ToResultJson
 * whose status is 1 on success and 0 otherwise. Before branching, it checks the card, mobile,
 * plate, identity and external-card values for duplicates, settles the shop, and fills the
 * operator identity on the shared _WorkContext so that later Create(_WorkContext.User) stamps use
 * it. For a new card it builds the member and account rows plus any opening balance, points,
 * time-card goods, WeChat binding, staff commission and activity reward records, then commits
 * through _UnitOfWork. After a successful commit it applies new-member activities, commits again,
 * and sends SMS and WeChat notices whose failures are logged or swallowed. After a failed commit
 * it pushes coupon quantities back onto cache lists.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 会员基本信息服务
    /// </summary>
    public partial class MemCardService : ServiceBase
    {


        /// <summary>
        /// 保存（注册）会员信息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveMemCardInfo(MemCardInputDto inputDto)
        {
            // Starts as success so that an edit which passes validation can flow straight on;
            // every failure path below returns a fresh 0-status result instead of changing this
            // one.
            ToResultJson result = new ToResultJson(1, "000000");
            if (inputDto == null)
            {
                // A null input stops here with code 009901, before any settings or context are
                // touched.
                return new ToResultJson(0, "009901");//数据为空
            }
            // These company settings are read once and used three times below:
            // RegisterIsAllowModifyAccount chooses whether the level overrides the card price and
            // balance, MemberDefaultPwd fills an empty password, and IsSystemSMS gates the
            // opening-card SMS.
            var sysArgument = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // With no Id this is a registration, so the duplicate check runs without an exclusion;
            // an edit passes its own Id through the other overload so its own record is not
            // reported as a clash.
            if (string.IsNullOrEmpty(inputDto.Id))
            {
                result = MemberBaseIsExist(inputDto.CardID, inputDto.Mobile, inputDto.PlateNumber, inputDto.IdentityCode, inputDto.OutCardID, true);
            }
            else
            {
                result = MemberBaseIsExist(inputDto.CardID, inputDto.Mobile, inputDto.PlateNumber, inputDto.IdentityCode, inputDto.OutCardID, inputDto.Id, true);
            }
            // Any non-success from the duplicate check is returned unchanged, so the caller sees
            // that check's own code and message.
            if (result.status != 1)
            {
                return result;
            }
            // Defaults to the logged-in shop's name; it is replaced only when a head-shop operator
            // names another shop, and it is the shop name used later in the opening-card WeChat
            // messages.
            string ShopName = _WorkContext.ShopName;
            if (string.IsNullOrEmpty(inputDto.ShopID))
            {
                // A new registration with no shop falls back to the operator's shop. An edit with
                // no shop keeps ShopID empty, so the update path receives it unchanged.
                if (string.IsNullOrEmpty(inputDto.Id))//线上注册，如果门店ID未空，取后台登录的门店，修改情况会出现，后台修改未传门店ID
                {
                    inputDto.ShopID = _WorkContext.ShopID;
                }

            }
            else
            {
                // Only the head shop (ShopID equal to MShopID) may register into a shop other than
                // its own. It looks that shop up for its name and falls back to the company's main
                // shop when the id is unknown. inputDto.ShopID keeps the value that was passed in
                // even when that fallback is used.
                if (_WorkContext.ShopID == _WorkContext.MShopID)//如果总店 
                {
                    var shopService = new ShopInfoService(_WorkContext);
                    var shopInfo = shopService.GetByID(inputDto.ShopID);
                    if (shopInfo == null || string.IsNullOrEmpty(shopInfo.Id))
                        shopInfo = shopService.GetCacheMShopByCompID();
                    // Only the display name is taken from the looked-up shop; the shop id stored
                    // on the member still comes from the input.
                    ShopName = shopInfo.ShopName;
                }
                else
                {
                    // A branch operator cannot pick another shop: any ShopID sent in is replaced
                    // with the operator's own shop.
                    inputDto.ShopID = _WorkContext.ShopID;

                }
            }

            //其他操作没权限代开会员的，默认用门店的管理员为会员的创建人
            if (string.IsNullOrWhiteSpace(inputDto.CreateUid))
            {
                // With no creator given, the shop's super operator becomes the creator. A
                // head-shop registration uses the company-wide super operator, and any other shop
                // uses that shop's own super operator.
                Master master = null;
                master = _WorkContext.MShopID == inputDto.ShopID
                    ? new MasterService(_WorkContext).GetSupperMaster()
                    : new MasterService(_WorkContext).GetShopSupperMaster(inputDto.ShopID);

                if (master == null || string.IsNullOrWhiteSpace(master.Id))
                {
                    // The missing operator is logged with the company code and shop id before the
                    // company-wide fallback is tried.
                    Luck.Common.Log4Net.LoggerHelper.Error(string.Format("当前门店暂无操作员,不可操作 企业：{0} 门店:{1}", _WorkContext.CompCode, inputDto.ShopID));

                    // The fallback moves both the working context and the member onto the fallback
                    // operator's shop, so the member and every record stamped from the context
                    // land in that shop instead of the requested one.
                    master = new MasterService(_WorkContext).GetSupperMaster();
                    if (master != null && !string.IsNullOrWhiteSpace(master.Id))
                    {
                        _WorkContext.ShopID = master.ShopID;
                        inputDto.ShopID = master.ShopID;
                    }
                }

                // This is reached only when neither the shop nor the company has a super operator;
                // the registration is refused with 009902 and nothing has been written.
                if (master == null || string.IsNullOrWhiteSpace(master.Id))
                {
                    return new ToResultJson(0, "009902", "当前门店暂无操作员,不可操作");
                }
                // From here on the chosen operator is the acting user. These context fields, and
                // User.UID on the User object, feed the Create stamps and the CreateUid fields of
                // every record made below.
                _WorkContext.RoleID = master.RoleId;
                _WorkContext.UserName = master.UserName;
                _WorkContext.UID = master.Id;
                _WorkContext.UserCode = master.UserAccount;
                _WorkContext.User.UID = master.Id;
            }

            // Empty Id means a new card. An edit skips this whole block and is passed to
            // UpdateMemberInfo at the end, with the shop and operator settled above.
            if (string.IsNullOrEmpty(inputDto.Id))
            {
                #region 【新增业务逻辑】
                // With no level given, source 2 or 4 gets the WeChat default registration level
                // and every other source gets the ordinary default level.
                if (string.IsNullOrEmpty(inputDto.LevelID))
                {
                    if (inputDto.RegSource == 2 || inputDto.RegSource == 4)
                    {
                        var wxregdefault = new MemberLevelService(_WorkContext).GetWxRegDefaultLevel("");
                        inputDto.LevelID = wxregdefault.Id;
                    }
                    else
                    {
                        var regdefault = new MemberLevelService(_WorkContext).GetMemRegDefaultLevel("");
                        inputDto.LevelID = regdefault.Id;
                    }
                }

                // The level is reloaded by id whether it was defaulted or passed in; its
                // SaleMoney, StartValue, TimeCardQty, StartCount and LevelName drive the steps
                // below.
                var optionLevel = new MemberLevelService(_WorkContext).GetByID(inputDto.LevelID);
                if (optionLevel == null || string.IsNullOrEmpty(optionLevel.Id))
                {
                    // An unknown or empty level rejects the registration with 210101 before any
                    // entity is built.
                    return new ToResultJson(0, "210101");//来源未开通
                }
                if (string.IsNullOrEmpty(inputDto.Id) && sysArgument.RegisterIsAllowModifyAccount == 1)//新增时直接设置默认值或有传值取有传值，修改不生效(原因：修改时若未传值，属性会被更新为初始值，修改时如果前端页面未传值取后台默认值会默认为0)
                {
                    // When RegisterIsAllowModifyAccount is 1, the level's sale price and start
                    // value replace whatever card price and opening balance were sent. For
                    // example, a level with SaleMoney 50 and StartValue 200 makes CardMoney 50 and
                    // Money 200.
                    inputDto.CardMoney = optionLevel.SaleMoney;//卡售价
                    inputDto.Money = optionLevel.StartValue;//默认为会员等级设置的起始金额
                }
                MemCard besinessmember = new MemCard();
                // ValueInjecter copies the input's same-named properties, including Referer,
                // ShopID and the still-plain PassWord. The fields that follow then overwrite that
                // copy.
                besinessmember.InjectFrom(inputDto);
                besinessmember.IsDelete = 0;
                // Create stamps audit fields from the acting user set above; the later top-up
                // order copies CreateTime from this member.
                besinessmember.Create(_WorkContext.User);
                besinessmember.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                // State 0 is the normal state for a new card; a priced level changes it to 9 just
                // below.
                besinessmember.State = 0;
                
                // A level with a sale price gives state 9. Throughout this method state 9 skips
                // the referral reward log, the time-card expiry, the new-member activities and the
                // level upgrade, and a referrer in state 9 is refused.
                if (optionLevel.SaleMoney > 0)
                {
                    besinessmember.State = 9;
                }
                // An empty password becomes the MD5 of the company default password; otherwise the
                // given password is hashed here, on the server.
                if (string.IsNullOrEmpty(inputDto.PassWord))
                {
                    inputDto.PassWord = SecureHelper.MD5(sysArgument.MemberDefaultPwd);
                }
                else
                {
                    inputDto.PassWord = SecureHelper.MD5(inputDto.PassWord);//代客注册已经在客户端加密了 会员注册页面是未加密状态 统一在服务端加密
                }
                // This assignment is needed because InjectFrom copied the unhashed password;
                // without it the plain value would be stored.
                besinessmember.PassWord = inputDto.PassWord;
                // conponMsgList and sentConponList are passed by ref to UseActivity after the
                // first commit; conponMsgList then drives the coupon WeChat messages, and
                // sentConponList is walked when the commit fails.
                Dictionary<string, string> logidmap = new Dictionary<string, string>();
                List<object> conponMsgList = new List<object>();
                List<object> sentConponList = new List<object>();
                //非会员有推荐人 允许操作
                if (besinessmember.Referer != "0" && !string.IsNullOrEmpty(inputDto.Referer))
                {
                    //查询推荐人信息
                    MemCard reference = GetByID(inputDto.Referer);
                    // A referrer whose own card is still in state 9 cannot refer anyone, so
                    // registration stops with 009902.
                    if (reference != null && reference.State == 9)
                    {
                        return new ToResultJson(0, "009902", "推荐人会员卡未激活");
                    }
                    else if (reference != null)
                    {
                        // The new member's chain is the referrer's id put in front of the
                        // referrer's own chain with a bar. For example, referrer A with ExtTree
                        // "B|C" gives "A|B|C", and a referrer with no chain gives just "A".
                        string exttree = string.Empty;
                        if (!string.IsNullOrEmpty(reference.ExtTree))
                        {
                            exttree = reference.Id.ToString() + "|" + reference.ExtTree;
                        }
                        else
                        {
                            exttree = reference.Id.ToString();
                        }
                        besinessmember.ExtTree = exttree;
                        // The referrer's id, card number and name are copied onto the new card,
                        // which also takes the referrer's shop. A valid CreateUid further down can
                        // still move it to another shop.
                        besinessmember.Referer = reference.Id;
                        besinessmember.RefererCardID = reference.CardID;
                        besinessmember.RefererName = reference.CardName;
                        //新会员门店ID默认与推荐人所在门店一致
                        besinessmember.ShopID = reference.ShopID;

                        //对于推荐他人注册的活动要记录一笔活动奖品发送记录日志
                        if (besinessmember.State != 9)//VIP会员办理不处理
                        {
                            // One timestamp is shared by every reward log written in this loop, so
                            // all of them carry the same CreateTime.
                            DateTime createdate = DateTime.Now;
                            bool isNewGift = false;
                            // The referrer is passed first and the new member second, with the
                            // referral-feedback activity type; isNewGift reports whether any
                            // activity applies.
                            List<Domain.Entities.Activity> activitiesList =
                                    IsNewGift(reference, besinessmember, createdate, (int)MemActivityType.推广回馈, out isNewGift);
                            // A reward log is written only when isNewGift is set and at least one
                            // activity came back.
                            if (isNewGift && activitiesList != null && activitiesList.Any())
                            {
                                foreach (var activity in activitiesList)
                                {
                                    //添加活动会员奖品发放记录表
                                    var rewardLog = new ActivityRewardLog();
                                    rewardLog.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                                    rewardLog.RegMemID = besinessmember.Id;
                                    rewardLog.RefMemID = reference.Id;
                                    rewardLog.ActID = activity.Id;
                                    rewardLog.ActType = activity.ActType;
                                    // Each log is written as needing no reward, with every give
                                    // amount zero and empty coupon fields. The activity itself is
                                    // stored as JSON in ActivityRule, which keeps the rules in
                                    // force at registration time.
                                    rewardLog.RewardState = (int)SendState.无需发奖;//无需发送奖品（条件无法准备达成）； 
                                    rewardLog.SendTime = 0;
                                    rewardLog.GiveMoney = 0;
                                    rewardLog.GivePoint = 0;
                                    rewardLog.GiveConpon = "";
                                    rewardLog.GiveConponFail = "";
                                    rewardLog.ActivityRule = Newtonsoft.Json.JsonConvert.SerializeObject(activity);
                                    rewardLog.ShopID = _WorkContext.ShopID;
                                    rewardLog.CompID = _WorkContext.CompID;
                                    rewardLog.CreateUid = _WorkContext.UID;
                                    rewardLog.CreateTime = createdate.ToLongValue();
                                    // The log goes to the repository now, and the commit further
                                    // down covers it.
                                    _ActivityRewardLogRepository.Create(rewardLog);
                                }
                            }
                        }
                    }
                    else
                    {
                        // An unknown referrer stops every source except 2, which goes on as a
                        // member without a referrer and gets error 210014 otherwise.
                        if (inputDto.RegSource != 2)//微信注册业务到无推荐人为注册会员
                        {
                            return new ToResultJson(0, "210014");//推荐人会员卡信息不存在
                        }
                    }
                }

                #region 新增注册会员时支持门店，操作员自定义

                // A creator sent by the front end is looked up within the current company. When
                // found, it becomes the card's creator and moves the card to that operator's shop,
                // overriding both the input shop and the referrer's shop.
                if (!string.IsNullOrWhiteSpace(inputDto.CreateUid))//前端传会员创建人
                {
                    Master master = _MasterRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.CreateUid);
                    if (master != null && !string.IsNullOrWhiteSpace(master.Id))
                    {

                        besinessmember.CreateUid = master.Id;
                        besinessmember.ShopID = master.ShopID;
                    }

                }
                #endregion
                #region 导购员逻辑

                // A staff id adds a card-sale commission record for that staff member, copying the
                // staff id and name onto the member.
                if (!string.IsNullOrEmpty(inputDto.Staff))//需要查询 业绩提成配置
                {
                    StaffInfoOutputDto staff = new StaffInfoService(_WorkContext).GetByID(inputDto.Staff);

                    besinessmember.Staff = staff.Id;//经办人
                    besinessmember.StaffName = staff.StaffName;//经办人员名称

                    //查询计提方案
                    var planList = new StaffCommissionPlanService(_WorkContext).GetPlanListByCompID(1);

                    // The commission plan is matched by the card-sale model, the input shop, the
                    // level and the staff class; the two empty strings leave the goods criteria
                    // unset.
                    var plan = new StaffCommissionPlanService(_WorkContext).GetPlanByCondition(planList, ComissionModel.售卡提成, inputDto.ShopID, inputDto.LevelID,
                                                            staff.ClassId, string.Empty, string.Empty); //售卡暂不支持按商品
                    //插入导购员计提表 只有创建会员的 导购员 有业绩提成
                    StaffCommissionLog staffRfLog = new StaffCommissionLog();
                    staffRfLog.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                    staffRfLog.GoodsID = "";
                    // The amounts start at zero, so a staff member with no matching plan still
                    // gets a log with a zero commission.
                    staffRfLog.Money = 0;
                    staffRfLog.Point = 0;
                    staffRfLog.Other = 0;//提成金额
                    staffRfLog.Project = 0;
                    // There is no order for a registration, so the new member's id fills OrderCode
                    // and ties the commission log to this card.
                    staffRfLog.OrderCode = besinessmember.Id;//使用会员ID代替
                    staffRfLog.ClassID = staff.ClassId;
                    if (plan != null)
                    {
                        // The commission is worked out from the card price for a quantity of 1,
                        // using the plan's Other amount and unit.
                        var comm = new StaffCommissionPlanService(_WorkContext).CaculateCommission(inputDto.CardMoney, 1,
                                                                        plan.Other, plan.OtherUnit);
                        staffRfLog.Other = comm;
                    }
                    //记录创建会员时的会员等级
                    staffRfLog.LevelID = inputDto.LevelID;
                    staffRfLog.StaffID = inputDto.Staff;//导购员ID
                    staffRfLog.StaffType = 1;//新增会员的导购员
                    // The log's shop comes from the working context, while the plan above was
                    // matched using inputDto.ShopID; these two can differ.
                    staffRfLog.ShopID = _WorkContext.ShopID;
                    staffRfLog.Create(_WorkContext.User);
                    // The remark is the localized card-sale commission text, with a localized "no
                    // matching template" suffix when no plan matched.
                    staffRfLog.Remark = string.Format("{0}{1}", I18n.T("售卡提成"), plan != null ? "" : ("：" + I18n.T("未找到匹配模版")));

                    _StaffCommissionLogRepository.Create(staffRfLog);
                }
                #endregion
                // PassDate 0 means the card never expires; the SMS and WeChat notices below show
                // it as never expiring or permanently valid.
                besinessmember.PassDate = 0; //基础资料添加会员，有效期传入参数到期日期失效，均未永久有效
                #region 会员扩展信息
                //计次定额设置有效期
                if (optionLevel.TimeCardQty > 0 && besinessmember.State != 9)
                {
                    // The expiry counts the registration day as day one, so TimeCardQty days end
                    // TimeCardQty minus 1 days from today. For example, 30 gives today plus 29,
                    // and 1 gives today. Cards in state 9 keep 0.
                    besinessmember.PassDate = DateTime.Now.AddDays((optionLevel.TimeCardQty - 1 >= 0 ? optionLevel.TimeCardQty - 1 : 0)).ToShortValue();
                }

                //会员账户
                var memAmount = new MemberAccount();
                // The account row gets its own id and links to the member through MemID; it is
                // filled in below and saved only after MemberUpgrade has run.
                memAmount.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                memAmount.MemID = besinessmember.Id;
                memAmount.CompID = _WorkContext.CompID;
                // An opening balance is recorded as a top-up order plus a balance log, so the
                // money has a bill behind it. For example, Money 100 gives RealMoney 100,
                // GiveMoney 100, TotalMoney 0, and a log from 0 to 100.
                if (inputDto.Money > 0)
                {
                    TopUpOrder _TopUpOrder = new TopUpOrder();
                    _TopUpOrder.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                    _TopUpOrder.CompID = besinessmember.CompID;
                    _TopUpOrder.ShopID = besinessmember.ShopID;
                    _TopUpOrder.CreateTime = besinessmember.CreateTime;
                    // The bill code is built from the order's freshly generated id, and the
                    // balance log reuses it so the two records can be matched.
                    _TopUpOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(_TopUpOrder.Id, BillTypeEnum.TopUp);
                    _TopUpOrder.MemID = besinessmember.Id;
                    _TopUpOrder.RevokeState = (int)SwitchType.ON;
                    _TopUpOrder.Remark = I18n.T("会员注册初始余额");
                    _TopUpOrder.RealMoney = inputDto.Money;
                    _TopUpOrder.GiveMoney = inputDto.Money;
                    // Registration sources 0, 1 or 3, 2 or 4, 5, 6 and 7 map to the back-office,
                    // POS, WeChat, member-review, mobile-opening and display-card-binding sources.
                    // Any other value leaves Source unset.
                    switch (inputDto.RegSource)
                    {
                        case 0:
                            _TopUpOrder.Source = (int)RelationSource.后台注册;
                            break;
                        case 1:
                        case 3:
                            _TopUpOrder.Source = (int)RelationSource.POS注册;
                            break;
                        case 2:
                        case 4:
                            _TopUpOrder.Source = (int)RelationSource.微信注册;
                            break;
                        case 5:
                            _TopUpOrder.Source = (int)RelationSource.会员审核;
                            break;
                        case 6:
                            _TopUpOrder.Source = (int)RelationSource.移动开卡;
                            break;
                        case 7:
                            _TopUpOrder.Source = (int)RelationSource.展示卡绑定;
                            break;
                    }
                    _TopUpOrder.ShopID = besinessmember.ShopID;
                    _TopUpOrder.TotalMoney = 0;//总充值金额
                    _TopUpOrder.Create(_WorkContext.User);
                    _TopUpOrderRepository.Create(_TopUpOrder);

                    //新增余额日志表
                    var _MoneyLog = new MoneyLog();
                    _MoneyLog.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                    _MoneyLog.BillCode = _TopUpOrder.BillCode;
                    _MoneyLog.MemID = _TopUpOrder.MemID;
                    _MoneyLog.ShopID = _TopUpOrder.ShopID;
                    _MoneyLog.CompID = _TopUpOrder.CompID;
                    _MoneyLog.CreateTime = _TopUpOrder.CreateTime;
                    _MoneyLog.ChangeType = (int)MerchantRechageType.会员注册初始余额;
                    _MoneyLog.ChangeInfo = I18n.T("会员注册初始余额");
                    _MoneyLog.ChangeMoney = inputDto.Money;
                    _MoneyLog.StartMoney = 0;
                    _MoneyLog.EndMoney = inputDto.Money;
                    _MoneyLog.Create(_WorkContext.User);
                    _MoneyLogRepository.Create(_MoneyLog);
                    // The account's balance and its total given money both start at the opening
                    // amount.
                    memAmount.Money = inputDto.Money;
                    memAmount.TotalGiveMoney = inputDto.Money;

                }
                //有积分才新增积分日志
                if (inputDto.Point > 0)
                {
                    // Opening points get a point log from 0 to the given amount, and the account's
                    // Point and TotalPoint start at that amount. For example, 50 points logs 0,
                    // +50, 50.
                    PointLog pointlog = new PointLog();
                    var date = DateTime.Now;
                    pointlog.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                    // The point bill code is derived from the log's own id in the same way as the
                    // top-up bill code.
                    pointlog.BillCode = SingleNumGenerator.AutoGenerateBillCode(pointlog.Id, BillTypeEnum.Point);
                    pointlog.MemID = besinessmember.Id;
                    pointlog.StartPoint = 0;
                    pointlog.ChangePoint = inputDto.Point;
                    pointlog.EndPoint = inputDto.Point;
                    pointlog.PointType = (int)PointType.发放;
                    pointlog.ChangeInfo = string.Format(I18n.T("注册变动会员积分") + "，" +
                                                        I18n.T("会员卡号") + "：{0}，" +
                                                        I18n.T("姓名：") + "{1}，" +
                                                        I18n.T("变动前积分：") + "{2}，" +
                                                        I18n.T("变动积分：") + "{3}，" +
                                                        I18n.T("变动后积分：") + "{4}",
                                                        besinessmember.CardID,
                                                        besinessmember.CardName,
                                                        0,
                                                        inputDto.Point,
                                                        inputDto.Point);
                    pointlog.CreateTime = date.ToLongValue();
                    pointlog.CompID = _WorkContext.CompID;
                    pointlog.ShopID = _WorkContext.ShopID;
                    pointlog.CreateUid = _WorkContext.User.UID;
                    _PointLogRepository.Create(pointlog);
                    memAmount.Point = inputDto.Point;
                    memAmount.TotalPoint = inputDto.Point;

                }

                // The level's bundled time-card goods are a JSON array. Blank, the text "null" and
                // "[]" are all treated as having no goods.
                if (!string.IsNullOrWhiteSpace(optionLevel.StartCount) && optionLevel.StartCount != "null" && optionLevel.StartCount != "[]")
                {
                    //保存计次订单(添加会员及会员等级附带的计次卡)
                    var rechargeCountOrder = new RechargeCountOrder();
                    rechargeCountOrder.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                    rechargeCountOrder.MemID = besinessmember.Id;
                    rechargeCountOrder.ShopID = besinessmember.ShopID;
                    rechargeCountOrder.Remark = I18n.T("会员等级附带充次商品");
                    rechargeCountOrder.RevokeState = (int)SwitchType.OFF;
                    rechargeCountOrder.Create(_WorkContext.User);
                    rechargeCountOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(rechargeCountOrder.Id, BillTypeEnum.RechargeCount);
                    // TotalNum is the number of array entries, and TotalCount adds up their
                    // quantities. For example, [{Qty 5},{Qty 3}] gives TotalNum 2 and TotalCount
                    // 8.
                    List<StartCountDto> listStartCount = Newtonsoft.Json.JsonConvert.DeserializeObject<List<StartCountDto>>(optionLevel.StartCount);
                    rechargeCountOrder.TotalNum = listStartCount.Count();
                    foreach (var item in listStartCount)
                    {
                        // Each entry becomes a recharge detail, a member count card and a
                        // count-change log from 0 to the quantity, all sharing the order's bill
                        // code. All of them are zero-priced and never expire.
                        GoodsInfo goodsInfo = new GoodsInfoService(_WorkContext).GetByID(item.Id, false);
                        if (goodsInfo != null)
                        {
                            var rechargeCountDetail = new RechargeCountDetail();
                            rechargeCountDetail.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                            rechargeCountDetail.OrderID = rechargeCountOrder.Id;
                            rechargeCountDetail.CompID = rechargeCountOrder.CompID;
                            rechargeCountDetail.BillCode = rechargeCountOrder.BillCode;
                            rechargeCountDetail.GoodsID = goodsInfo.Id;
                            rechargeCountDetail.GoodsCode = goodsInfo.GoodsCode;
                            rechargeCountDetail.GoodsName = goodsInfo.GoodsName;
                            rechargeCountDetail.TotalMoney = 0;
                            rechargeCountDetail.Staff = "";
                            rechargeCountDetail.PassDate = 0; //永久有效
                            rechargeCountDetail.IsPoint = (int)OpenState.关闭;
                            rechargeCountDetail.PointPercent = 0;
                            rechargeCountDetail.Point = 0;
                            rechargeCountDetail.CompID = besinessmember.CompID;
                            rechargeCountDetail.PurchasePrice = goodsInfo.XPrice;
                            rechargeCountDetail.Number = item.Qty;
                            rechargeCountDetail.DiscountPrice = 0;
                            rechargeCountDetail.DiscountAmount = 0;
                            rechargeCountDetail.CouponAmount = 0;
                            rechargeCountDetail.IsLimit = (int)IsLimit.不可共享;
                            // The order's TotalCount and the account's TotalCount both grow by
                            // each entry's quantity, so the account's RemainingCount ends up equal
                            // to the summed quantities.
                            rechargeCountOrder.TotalCount += item.Qty;

                            var memCount = new MemberCountCard();
                            memCount.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                            memCount.BillCode = rechargeCountOrder.BillCode;
                            memCount.CompID = rechargeCountOrder.CompID;
                            memCount.ShopID = rechargeCountOrder.ShopID;
                            memCount.MemID = rechargeCountOrder.MemID;
                            memCount.GoodsID = goodsInfo.Id;
                            memCount.GoodsCode = goodsInfo.GoodsCode;
                            memCount.GoodsName = goodsInfo.GoodsName;
                            memCount.Number = item.Qty;
                            memCount.TotalNum = item.Qty;
                            memCount.PassDate = 0;
                            memCount.TotalMoney = 0;
                            memCount.ItemPrice = 0;
                            memCount.IsLimit = rechargeCountDetail.IsLimit;
                            _MemberCountCardRepository.Create(memCount);
                            var memCountChangeLog = new MemberCountChangeLog();
                            memCountChangeLog.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                            memCountChangeLog.BillCode = rechargeCountOrder.BillCode;
                            memCountChangeLog.CountID = memCount.Id;
                            memCountChangeLog.GoodsID = goodsInfo.Id;
                            memCountChangeLog.StartCount = 0;
                            memCountChangeLog.ChangeCount = item.Qty;
                            memCountChangeLog.EndCount = item.Qty;
                            memCountChangeLog.ChangeType = 0;
                            memCountChangeLog.ChangeInfo = I18n.T("会员注册初始计次");
                            memCountChangeLog.CreateUid = _WorkContext.User.UID;
                            memCountChangeLog.CreateTime = DateTime.Now.ToLongValue();
                            memCountChangeLog.ShopID = _WorkContext.ShopID;
                            memCountChangeLog.CompID = _WorkContext.CompID;
                            memCountChangeLog.MemID = rechargeCountOrder.MemID;
                            _MemberCountChangeLogRepository.Create(memCountChangeLog);

                            memAmount.TotalCount += item.Qty;

                            _RechargeCountDetailRepository.Create(rechargeCountDetail);
                        }
                        else
                        {
                            // A goods id that cannot be found ends the call with 210007, naming
                            // the entry's id and goods code. It returns before the commit below,
                            // so nothing from this call is committed.
                            return new ToResultJson(0, "210007", string.Format(I18n.T("初始化计次商品失败，商品[{0}-{1}]不存在"), item.Id, item.GoodsCode)); //初始化计次商品失败，商品[{0}-{1}]不存在
                        }
                    }
                    // The order itself is handed to its repository only after every entry has
                    // resolved.
                    _RechargeCountOrderRepository.Create(rechargeCountOrder);

                    memAmount.RemainingCount = rechargeCountOrder.TotalCount;
                }
                //同一个微信绑定关系保持唯一，不会出现重复公众号openid
                if (!string.IsNullOrWhiteSpace(inputDto.AppID) || !string.IsNullOrWhiteSpace(inputDto.OpenID))
                {
                    //查询是否有其他会员关联该公众号的
                    WxMember oldMember = _Wx_memberRepository.Single(p => p.AppID == inputDto.AppID && p.CompID == _WorkContext.CompID && p.OpenID == inputDto.OpenID && p.AppType == inputDto.AppType);
                    // The card that held the old binding has IsBindWeChat cleared through a direct
                    // SQL update, but only when that card is not this new member.
                    if (oldMember != null)
                    {
                        var oldCard = _MemCardRepository.Single(p => p.Id == oldMember.MemID);
                        if (oldCard != null && besinessmember.Id != oldCard.Id)
                        {
                            //更新该绑定的状态为无绑定
                            _GarvetraDapperHelperWrite.Instance.Update("update tbl_member_card set IsBindWeChat=0 where Id=@Id", new { Id = oldCard.Id });

                        }

                        // The old binding row is deleted in every case where one was found, and a
                        // new row linked to the new member is created in its place.
                        _Wx_memberRepository.Delete(oldMember);
                    }

                    WxMember entity = new WxMember();
                    entity.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                    entity.AppType = inputDto.AppType;
                    entity.AppID = inputDto.AppID;
                    entity.OpenID = inputDto.OpenID;
                    entity.UnionID = inputDto.UnionID;
                    entity.MemID = besinessmember.Id;
                    entity.CreateTime = DateTime.Now.ToLongValue();
                    entity.CompID = _WorkContext.CompID;
                    _Wx_memberRepository.Create(entity);
                    // The flag is set on the member entity before it is saved below, so the stored
                    // card already shows the binding.
                    besinessmember.IsBindWeChat = 1;
                }
                //新注册会员活动
                var createdate1 = DateTime.Now;
                bool isNew = false;
                List<Domain.Entities.Activity> activitiesLists = new List<Domain.Entities.Activity>();

                if (besinessmember.State != 9)//VIP会员办理不处理
                {
                    // New-member activities are only looked up at this point; their rewards are
                    // applied after the first commit, using isNew and activitiesLists.
                    activitiesLists = IsNewGift(besinessmember, null, createdate1, (int)MemActivityType.新注册会员活动, out isNew);

                    //按照会员等级设置的起始积分 和 起始金额记录
                    new BusinessService(_WorkContext).MemberUpgrade(besinessmember, memAmount);
                }
                // The account and the member are created only after every step that fills them,
                // including the upgrade.
                _MemberAccountRepository.Create(memAmount);
                _MemCardRepository.Create(besinessmember);
                #endregion

                #region 【新增会员信息】保存自定义栏位

                // Each custom field value is copied from its input item, given a new id, and tied
                // to the member through ModelID and the current company.
                if (inputDto.CustomFields != null)
                {
                    foreach (var item in inputDto.CustomFields)
                    {
                        CustomFieldValue customFieldValue = new CustomFieldValue();
                        customFieldValue.InjectFrom(item);

                        customFieldValue.Id = Luck.Garvetra.Core.IdWorker.Current.nextId();
                        customFieldValue.ModelID = besinessmember.Id;
                        customFieldValue.CompID = _WorkContext.CompID;
                        _CustomFieldValueRepository.Create(customFieldValue);
                    }
                }

                #endregion
				
                //注册成功后，业务逻辑判定会员是否符合智能规则提醒消息发送要求
                try
                {
                    // Rule-based reminders are checked against the starting points, total points
                    // and money. A failure here is only logged and does not block the
                    // registration.
                    new MarketingRemindService(_WorkContext).HandleRuleRemindRewardLog(besinessmember, new RuleRemindThresholdDto
                    {
                        Point = memAmount.Point,
                        TotalPoint = memAmount.TotalPoint,
                        Money = memAmount.Money
                    });
                }
                catch (Exception ex)
                {
                    Luck.Common.Log4Net.LoggerHelper.Error(string.Format("新增注册会员智能规则提醒记录添加失败：{0}", ex.Message), ex);
                }
                // The result status is whether the unit of work committed. The audit log that
                // follows records the card and its custom fields with that status, on both success
                // and failure.
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                base.CreateLog(null, new
                {
                    CardInfo = besinessmember,
                    CustomFields = inputDto.CustomFields
                }, Core.ActionsType.Create, I18n.T("会员管理"), string.Format("新增会员【{0}】信息", besinessmember.CardID), (byte)result.status);
                // The rest depends on the commit: success applies activities and sends notices,
                // failure returns coupon quantities to the cache queues.
                if (result.status == 1) //操作是否成功 
                {
                    result.code = "000000";
                    result.msg = I18n.T("添加成功");
                    // Activity rewards are applied to the committed member and account, filling
                    // logidmap, conponMsgList and sentConponList, and the account is then updated
                    // with what they added.
                    if (isNew && activitiesLists != null && activitiesLists.Any())
                    {
                        foreach (var activity in activitiesLists)
                        {
                            UseActivity(activity, besinessmember, memAmount, createdate1, ref logidmap, ref conponMsgList, ref sentConponList);
                        }
                        _MemberAccountRepository.Update(memAmount);
                    }
                    // This second commit saves the activity effects; its result is not checked, so
                    // the response stays successful either way.
                    _UnitOfWork.Commit();
                    #region 发送会员开卡通知
                    try
                    {
                        //发送短信通知
                        if (string.IsNullOrEmpty(inputDto.Id) && sysArgument.IsSystemSMS == 1)
                        {
                            //发送会员通知
                            var templateSmsMsg = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYKKTZ");
                            if (besinessmember.Mobile.IsMobile() && templateSmsMsg.IsAble == (int)SMSMsgTemplateEnum.启用)
                            {
                                //发送短信 内容开头//系统发送消息-注意短信内容不要带有关键字，否则短信发送会失败
                                IDictionary<string, string> mobileMemberDic = new Dictionary<string, string>();
                                // A null translation becomes an empty key. Dictionary.Add throws
                                // on a repeated key, and the empty catch below would swallow that,
                                // so no SMS would be sent.
                                mobileMemberDic.Add(I18n.T("姓名") ?? "", besinessmember.CardName);
                                // Sex 0 is addressed with the female honorific; any other value
                                // gets the male one.
                                mobileMemberDic.Add(I18n.T("性别") ?? "", besinessmember.Sex == 0 ? "女士" : "先生");
                                mobileMemberDic.Add(I18n.T("卡号") ?? "", besinessmember.CardID);
                                // The card tail is the last three characters when the card is
                                // longer than three. For example, "A1234567" gives "567", and "12"
                                // stays "12".
                                mobileMemberDic.Add(I18n.T("卡片尾号") ?? "", besinessmember.CardID.Length > 3 ? besinessmember.CardID.Substring(besinessmember.CardID.Length - 3) : besinessmember.CardID);
                                mobileMemberDic.Add(I18n.T("级别") ?? "", new MemberLevelService(_WorkContext).GetByID(besinessmember.LevelID).LevelName);
                                var shopInfo = new ShopInfoService(_WorkContext).GetByID(besinessmember.ShopID);
                                mobileMemberDic.Add(I18n.T("店面") ?? "", shopInfo.ShopName);
                                mobileMemberDic.Add(I18n.T("店面地址") ?? "", shopInfo.Address);
                                mobileMemberDic.Add(I18n.T("店面电话") ?? "", shopInfo.LinkMobile);
                                // Expiry 0 is shown as never expiring; any other value is turned
                                // from its number form into a short date.
                                if (besinessmember.PassDate == 0)
                                {
                                    mobileMemberDic.Add(I18n.T("到期时间") ?? "", "永不过期");
                                }
                                else
                                {
                                    mobileMemberDic.Add(I18n.T("到期时间") ?? "", besinessmember.PassDate.ToString().NumberToShortDate());
                                }
                                // The balance is shown as it stands after activities and upgrade,
                                // with at most two decimals. For example, 100.5 shows as "100.5"
                                // and 100 as "100".
                                mobileMemberDic.Add(I18n.T("初始余额") ?? "", memAmount.Money.ToString("0.##"));
                                mobileMemberDic.Add(I18n.T("当前时间") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                new SmsSendHelper(_WorkContext).SendSysSMS("HYKKTZ", mobileMemberDic, besinessmember.Mobile);//发送会员
                            }

                            //发送推荐人短信 
                            var templateSmsMsgReference = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYKKTJRTZ");
                            // The referrer notice uses the HYKKTJRTZ template. It runs when the
                            // card carries a referrer id and the template is enabled, and it goes
                            // only to a valid mobile number.
                            if (!string.IsNullOrEmpty(besinessmember.Referer) && templateSmsMsgReference.IsAble == (int)SMSMsgTemplateEnum.启用)//有推荐人 且 允许发送
                            {
                                MemCard reference = GetByID(besinessmember.Referer);
                                if (reference.Mobile.IsMobile())
                                {
                                    IDictionary<string, string> mobileReferenceDic = new Dictionary<string, string>();


                                    mobileReferenceDic.Add(I18n.T("推荐人姓名") ?? "", reference.CardName);
                                    mobileReferenceDic.Add(I18n.T("推荐人性别") ?? "", reference.Sex == 0 ? "女士" : "先生");
                                    mobileReferenceDic.Add(I18n.T("推荐人卡号") ?? "", reference.CardID);
                                    mobileReferenceDic.Add(I18n.T("推荐人卡片尾号") ?? "", reference.CardID.Length > 3 ? reference.CardID.Substring(reference.CardID.Length - 3) : reference.CardID);
                                    mobileReferenceDic.Add(I18n.T("姓名") ?? "", besinessmember.CardName);
                                    mobileReferenceDic.Add(I18n.T("性别") ?? "", besinessmember.Sex == 0 ? "女士" : "先生");
                                    mobileReferenceDic.Add(I18n.T("卡号") ?? "", besinessmember.CardID);
                                    mobileReferenceDic.Add(I18n.T("卡片尾号") ?? "", besinessmember.CardID.Length > 3 ? besinessmember.CardID.Substring(besinessmember.CardID.Length - 3) : besinessmember.CardID);
                                    mobileReferenceDic.Add(I18n.T("当前时间") ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                    var shopInfo = new ShopInfoService(_WorkContext).GetByID(besinessmember.ShopID);
                                    mobileReferenceDic.Add(I18n.T("店面") ?? "", shopInfo.ShopName);

                                    // The referrer gets both its own details and the new member's
                                    // name, sex, card number and card tail.
                                    new SmsSendHelper(_WorkContext).SendSysSMS("HYKKTJRTZ", mobileReferenceDic, reference.Mobile);//发送推荐人
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    //异常不影响开卡成功结果返回

                    //发送消息提醒：
                    //微信公众号通知
                    try
                    {
                        // WeChat notices need the member's OpenID and both the authorizer and
                        // original app ids. They are not sent when AppType is 2.
                        if (!string.IsNullOrWhiteSpace(inputDto.OpenID) &&
                            !string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) &&
                            !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID) &&
                            inputDto.AppType != 2)
                        {
                            var templ = new WxPushMsgTemplateService(_WorkContext);
                            // Coupon messages are sent only when UseActivity produced coupon
                            // entries.
                            if (conponMsgList != null && conponMsgList.Count > 0)
                            {
                                var activityTemplate = templ.GetTemplateMsg(_WorkContext.CompID, "HYYHQZS");
                                bool SubTemp = false;
                                // The public coupon template HYYHQZS must exist and be enabled.
                                // For chain authorization, the chain-level template is fetched in
                                // its place and must also be enabled.
                                if (!string.IsNullOrWhiteSpace(activityTemplate.Id) && activityTemplate.State == 1)
                                {
                                    SubTemp = true;

                                    if (_WorkContext.AuthType == AuthAppType.连锁)
                                    {
                                        activityTemplate = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("HYYHQZS", _WorkContext.CompID);
                                        if (!string.IsNullOrWhiteSpace(activityTemplate.Id) && activityTemplate.State == 1)
                                        {
                                            SubTemp = true;
                                        }
                                        else
                                        {
                                            SubTemp = false;
                                        }
                                    }
                                }
                                bool CatSubTemp = false;
                                var MarketingRemindLate = string.Empty;
                                // The HYYHQDZTZ category template is read at company level first;
                                // for chain authorization it must also be enabled at chain level,
                                // though the company template code is kept. With no company
                                // template, a chain company uses the chain template and its code.
                                // Lookup errors are logged.
                                try
                                {
                                    //发放优惠券类目消息 HYYHQDZTZ
                                    var templateCatMsg = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("HYYHQDZTZ");
                                    if (templateCatMsg != null)
                                    {
                                        if (!string.IsNullOrWhiteSpace(templateCatMsg.id) && templateCatMsg.state == 1)
                                        {
                                            CatSubTemp = true;
                                            MarketingRemindLate = templateCatMsg.temp_code;
                                            if (_WorkContext.AuthType == AuthAppType.连锁)
                                            {
                                                var cTemp = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                                if (cTemp != null && !string.IsNullOrWhiteSpace(cTemp.id) && cTemp.state == 1)
                                                {
                                                    CatSubTemp = true;
                                                }
                                                else
                                                {
                                                    CatSubTemp = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (_WorkContext.AuthType == AuthAppType.连锁)
                                        {
                                            templateCatMsg = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYYHQDZTZ", _WorkContext.CompID);
                                            if (templateCatMsg != null && !string.IsNullOrWhiteSpace(templateCatMsg.id) && templateCatMsg.state == 1)
                                            {
                                                MarketingRemindLate = templateCatMsg.temp_code;
                                                CatSubTemp = true;
                                            }
                                            else
                                            {
                                                CatSubTemp = false;
                                            }
                                        }
                                    }
                                }
                                catch (Exception exf)
                                {
                                    LoggerHelper.Error("查询类目消息模板失败:" + exf.Message, exf);
                                }
                                // Each coupon can get a public template message, a category
                                // message, or both. Failures are logged per coupon so the loop
                                // carries on.
                                if (SubTemp || CatSubTemp)
                                {
                                    //发送优惠券
                                    foreach (dynamic item in conponMsgList)
                                    {
                                        if (SubTemp)
                                        {
                                            // The public coupon message carries the coupon's
                                            // title, code and card id, and goes to the OpenID
                                            // stored on the coupon entry.
                                            dynamic conponData = new System.Dynamic.ExpandoObject();
                                            conponData.title = item.Title;
                                            conponData.code = item.Code;
                                            conponData.card_id = item.CardId;
                                            Weixin.DTO.ErrorMessage errorMessage1 = templ.GetWaChartNew(conponData, "HYYHQZS", besinessmember, item.OpenId, activityTemplate.Token, activityTemplate.TempCode, null);
                                            LoggerHelper.Info("会员注册，发送优惠券结果：\n" + Newtonsoft.Json.JsonConvert.SerializeObject(errorMessage1));
                                        }
                                        try
                                        {
                                            if (CatSubTemp && !string.IsNullOrWhiteSpace(item.OpenId))
                                            {
                                                // The member's level name is read again by SQL for
                                                // each coupon and left blank when the level is not
                                                // found.
                                                var memberLevel = _GarvetraDapperHelper.Instance.Single<MemberLevel>("SELECT * FROM tbl_member_level where Id = @Id", new { Id = besinessmember.LevelID });
                                                SendCategoryTemplateDto templateData = new SendCategoryTemplateDto()
                                                {
                                                    CardName = besinessmember.CardName,
                                                    Sex = besinessmember.Sex == 0 ? "女" : besinessmember.Sex == 1 ? "男" : "保密",
                                                    CardID = besinessmember.CardID,
                                                    EndCardID = besinessmember.CardID.Length > 3 ? besinessmember.CardID.Substring(besinessmember.CardID.Length - 3) : besinessmember.CardID,
                                                    PlateNumber = besinessmember.PlateNumber,
                                                    LevelName = memberLevel == null ? "" : memberLevel.LevelName,
                                                    CreateTime = DateTime.Now.ToLongValue(),
                                                    ShopName = _WorkContext.ShopName,
                                                    ConponName = item.Title,
                                                    ConponCode = item.Code,
                                                    ConponContent = item.Content,
                                                    BecomeDueTime = item.BecomeDueTime
                                                };
                                                Weixin.DTO.ErrorMessage tempError = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(templateData, item.OpenId, _WorkContext.OriginalAppID, "HYYHQDZTZ", MarketingRemindLate);
                                                if (!tempError.IsSuccess)
                                                {
                                                    // A failed category send is written to the Redis log
                                                    // with the error code, message, coupon code and
                                                    // company id.
                                                    LoggerHelper.Redis("模板消息HYYHQDZTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + tempError.errcode + ",msg:" + tempError.ChineseMessage + ",优惠券券号：" + templateData.ConponCode + "企业ID：" + _WorkContext.CompID.ToString());
                                                }
                                            }
                                        }
                                        catch (Exception ex4)
                                        {
                                            LoggerHelper.Error("模板消息HYYHQDZTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + ex4.Message, ex4);
                                        }
                                    }
                                }
                            }
                            //开卡成功通知
                            var kkSubMsg = templ.GetTemplateMsg(_WorkContext.CompID, "KKCGTZ");
                            bool kkSubTemp = false;
                            if (!string.IsNullOrWhiteSpace(kkSubMsg.Id) && kkSubMsg.State == 1)
                            {
                                kkSubTemp = true;
                                if (_WorkContext.AuthType == AuthAppType.连锁)
                                {
                                    kkSubMsg = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID).FindWxPushMsgTemplateInfo("KKCGTZ", _WorkContext.CompID);
                                    if (!string.IsNullOrWhiteSpace(kkSubMsg.Id) && kkSubMsg.State == 1)
                                    {
                                        kkSubTemp = true;
                                    }
                                    else
                                    {
                                        kkSubTemp = false;
                                    }
                                }
                            }

                            bool kkCatSubTemp = false;
                            var kkMarketingRemindLate = string.Empty;
                            // The HYKKTZ category template uses the same company-then-chain
                            // resolution as the coupon category template above.
                            try
                            {
                                //开卡类目消息 HYKKTZ
                                var templateCatMsg = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("HYKKTZ");
                                if (templateCatMsg != null)
                                {
                                    if (!string.IsNullOrWhiteSpace(templateCatMsg.id) && templateCatMsg.state == 1)
                                    {
                                        kkCatSubTemp = true;
                                        kkMarketingRemindLate = templateCatMsg.temp_code;
                                        if (_WorkContext.AuthType == AuthAppType.连锁)
                                        {
                                            var cTemp = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYKKTZ", _WorkContext.CompID);
                                            if (cTemp != null && !string.IsNullOrWhiteSpace(cTemp.id) && cTemp.state == 1)
                                            {
                                                kkCatSubTemp = true;
                                            }
                                            else
                                            {
                                                kkCatSubTemp = false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (_WorkContext.AuthType == AuthAppType.连锁)
                                    {
                                        templateCatMsg = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYKKTZ", _WorkContext.CompID);

                                        if (templateCatMsg != null && !string.IsNullOrWhiteSpace(templateCatMsg.id) && templateCatMsg.state == 1)
                                        {
                                            kkMarketingRemindLate = templateCatMsg.temp_code;
                                            kkCatSubTemp = true;
                                        }
                                        else
                                        {
                                            kkCatSubTemp = false;
                                        }
                                    }
                                }
                            }
                            catch (Exception exf)
                            {
                                LoggerHelper.Error("查询类目消息模板失败:" + exf.Message, exf);
                            }
                            if (kkSubTemp || kkCatSubTemp)
                            {
                                if (kkSubTemp)
                                {
                                    dynamic data = new System.Dynamic.ExpandoObject();
                                    data.ShopName = ShopName;
                                    data.CardID = besinessmember.CardID;
                                    data.LevelName = optionLevel.LevelName;
                                    // A non-zero expiry has six zeros appended before conversion
                                    // to a short date; 0 is shown as permanently valid.
                                    data.PassDate = besinessmember.PassDate > 0 ? (besinessmember.PassDate + "000000").ToShortDate() : "永久有效";

                                    Weixin.DTO.ErrorMessage error = templ.GetWaChartNew(data, "KKCGTZ", besinessmember, inputDto.OpenID, kkSubMsg.Token, kkSubMsg.TempCode, null);

                                    LoggerHelper.Info("会员注册，开卡成功通知结果：\n" + Newtonsoft.Json.JsonConvert.SerializeObject(error));
                                }

                                try
                                {
                                    // The category opening message goes to the OpenID from the
                                    // input, with the card's creation time and the shop name
                                    // worked out at the start of the call.
                                    if (kkCatSubTemp && !string.IsNullOrWhiteSpace(inputDto.OpenID))
                                    {
                                        SendCategoryTemplateDto templateData = new SendCategoryTemplateDto()
                                        {
                                            CardName = besinessmember.CardName,
                                            Sex = besinessmember.Sex == 0 ? "女" : besinessmember.Sex == 1 ? "男" : "保密",
                                            CardID = besinessmember.CardID,
                                            EndCardID = besinessmember.CardID.Length > 3 ? besinessmember.CardID.Substring(besinessmember.CardID.Length - 3) : besinessmember.CardID,
                                            PlateNumber = besinessmember.PlateNumber,
                                            LevelName = optionLevel.LevelName,
                                            CreateTime = besinessmember.CreateTime,//开卡时间
                                            ShopName = ShopName,
                                            Money = memAmount.Money,
                                            Point = memAmount.Point,
                                        };
                                        // It carries the final balance and points after
                                        // activities, and a failed send goes to the Redis log.
                                        var tempError = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(templateData, inputDto.OpenID, _WorkContext.OriginalAppID, "HYKKTZ", kkMarketingRemindLate);
                                        if (!tempError.IsSuccess)
                                        {
                                            LoggerHelper.Redis("模板消息HYKKTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + tempError.errcode + ",msg:" + tempError.ChineseMessage + ",会员卡号：" + besinessmember.CardID + "企业ID：" + _WorkContext.CompID.ToString());
                                        }

                                    }
                                }
                                catch (Exception ex6)
                                {
                                    LoggerHelper.Error("模板消息HYKKTZ发送失败token:" + _WorkContext.OriginalAppID + ",原因:" + ex6.Message, ex6);
                                }
                            }
                        }
                    }
                    catch (Exception exw)
                    {
                        // Any failure in the WeChat block is logged, and the result stays
                        // successful.
                        LoggerHelper.Error("会员注册，微信通知异常：\n" + exw.Message, exw);
                    }

                    #endregion

                }
                else
                {
                    // A failed first commit reports 009902 with the localized add-failed message.
                    result.code = "009902";
                    result.msg = I18n.T("添加失败");
                    try //提交失败 优惠券数量加回队列
                    {
                        // Each sent coupon's quantity is added back onto its cache list, keyed by
                        // company code and coupon id.
                        if (sentConponList != null && sentConponList.Any())
                        {
                            foreach (dynamic item in sentConponList)
                            {
                                // The pop is retried every second for as long as the list returns
                                // nothing, so this waits until a value appears.
                                var mqliststr = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                                while (string.IsNullOrWhiteSpace(mqliststr))
                                {
                                    Thread.Sleep(1000);
                                    mqliststr = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                                }
                                int rqty = 0;
                                // A value that cannot be parsed counts as 0. For example, a popped
                                // "10" and a sent Qty of 2 push back 12.
                                int.TryParse(mqliststr, out rqty);
                                int sentQty = 0;
                                int.TryParse(item.Qty.ToString(), out sentQty);
                                int mqty = rqty + sentQty;

                                LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID), mqty);
                            }
                        }
                    }
                    catch (Exception exx)
                    {
                        // A failure while returning coupons is logged, and the failed result is
                        // still returned.
                        LoggerHelper.Error("会员注册--提交失败 加回优惠券组:" + exx.Message, exx);
                    }

                }
                #endregion

            }
            else
            {
                // An edit replaces the prepared result with UpdateMemberInfo's result, after shop
                // and operator resolution have already changed the input and the context.
                result = UpdateMemberInfo(inputDto);
            }
            // Every path that does not return early ends here, with the commit result for a new
            // card or the update's result for an edit.
            return result;
        }

    }
}
