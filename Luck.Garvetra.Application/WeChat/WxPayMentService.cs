/*
 * Turns a completed online payment notice into the business record it paid for, using the pending
 * payment log (PrePaymentLog) stored before payment. SetPayResult branches on payLog.BillType.
 * Most branches first look for an order payment in the current company whose PayContent equals the
 * log's OutTradeNo, and skip all work when one exists, so a repeated notice creates nothing new.
 * Otherwise the branch deserializes payLog.Detail into that branch's DTO, stamps the out-trade
 * number and callback time onto its payment lines, and hands it to another service to save.
 * Several branches first rewrite the shared _WorkContext (shop, operator, online user) so that the
 * service saves as that shop's operator. SetPayResultSelf handles SMS top-up (type 905) and then
 * notifies an external SMS system over HTTP.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.TuyaIoT;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Luck.Garvetra.Application.WeChat
{
    /// <summary>
    /// 微信在线支付回调业务服务
    /// </summary>
    public class WxPayMentService : ServiceBase
    {
        #region 构造函数
        /// <summary>
        /// Repositories used for duplicate checks (order payments, member cards, gift card freight
        /// logs), for reservation order lookup and for the staff list in the fuel-order commission
        /// step.
        /// </summary>
        readonly IMemCardRepository _MemCardRepository;
        readonly IOrderLogRepository _OrderLogRepository;
        readonly IOrderPaymentRepository _OrderPaymentRepository;
        readonly IReservationOrderRepository _ReservationOrderRepository;
        readonly IMarketingGiftCardWriteOffFreightLogRepository _MarketingGiftCardWriteOffFreightLogRepository;
        readonly IStaffInfoRepository _StaffInfoRepository;
        /// <summary>
        /// Every repository is built on the same _UnitOfWork.Context and ReadContext from the base
        /// service, so all of them work through this service's unit of work.
        /// </summary>
        public WxPayMentService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderPaymentRepository = new OrderPaymentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ReservationOrderRepository = new ReservationOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftCardWriteOffFreightLogRepository = new MarketingGiftCardWriteOffFreightLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffInfoRepository = new StaffInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #endregion

        #region 获取在线支付回调结果处理业务
        /// <summary>
        /// 获取在线支付回调结果处理业务
        /// </summary>
        /// <param name="payLog"></param>
        /// <returns></returns>
        public ToResultJson SetPayResult(PrePaymentLog payLog, ReceiveMsgDto info)
        {
            // Default result with status 0 and an empty code. It is returned unchanged when a
            // branch finds an existing record or when no branch matches the bill type. For
            // example, BillType 2 and BillType 11 both return it.
            ToResultJson resultObj = new ToResultJson(0, "");

            // Callback time as a long value. It stays 0 when info is null. When terminal_time does
            // not parse as a long (for example "abc"), the current time is used instead. This
            // value is then written into the CreateTime fields of most branches.
            long time = 0;
            if (info != null)
            {
                if (!long.TryParse(info.terminal_time, out time))
                {
                    time = DateTime.Now.ToLongValue();
                }
            }
            // Bill types 1 and 5 share the member top-up path. The bill type is copied onto the
            // order so that TopUp receives which of the two it is.
            if ((payLog.BillType == 1) || (payLog.BillType == 5))
            {
                // Duplicate-notice check: a payment row in this company whose PayContent equals
                // OutTradeNo means this payment has already been recorded.
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                if (OrderPaymentDto == null)
                {
                    // Detail holds a SweepPayMessageDto as JSON. InjectFrom copies its properties
                    // onto the top-up order by matching name, and the bill type and callback time
                    // then overwrite their fields.
                    SweepPayMessageDto msgDto = JsonConvert.DeserializeObject<SweepPayMessageDto>(payLog.Detail);
                    TopUpOrderDto topUpOrderInputDto = new TopUpOrderDto();
                    topUpOrderInputDto.InjectFrom(msgDto);
                    topUpOrderInputDto.BillType = payLog.BillType;
                    topUpOrderInputDto.CreateTime = time;
                    List<OrderPaymentDto> payments = new List<OrderPaymentDto>();
                    // The only payment line carries OutTradeNo as PayContent, which is the same
                    // value the duplicate lookup above matches on.
                    OrderPaymentDto payInputDto = new OrderPaymentDto()
                    {
                        PaymentCode = msgDto.PaymentCode,
                        PayAmount = msgDto.PayAmount,
                        PayContent = payLog.OutTradeNo
                    };
                    // The staff commission list passed to TopUp is always empty on this path.
                    payments.Add(payInputDto);
                    //员工提成
                    List<OrderStaffCommissionDto> staffCommissionInputList = new List<OrderStaffCommissionDto>();
                    //活动记录
                    List<OrderActivityLogDto> activityLogs = new List<OrderActivityLogDto>();
                    // ActivityId is a comma-separated list, and each piece becomes one activity
                    // log. For example, "a,b" gives two entries. An empty or null ActivityId sets
                    // Activitys to null rather than to an empty list.
                    if (!string.IsNullOrEmpty(msgDto.ActivityId))
                    {
                        string[] activityIds = msgDto.ActivityId.Split(',');
                        if (activityIds != null)
                        {
                            foreach (string activityId in activityIds)
                            {
                                activityLogs.Add(new OrderActivityLogDto { ActivityId = activityId });
                            }
                        }
                    }
                    else
                    {
                        activityLogs = null;
                    }
                    // This bundle is read again below: Order.MemID picks the card when the
                    // shared-member setting is on.
                    TopupBillDto TopupInputDto = new TopupBillDto()
                    {
                        Order = topUpOrderInputDto,
                        Payments = payments,
                        Staffs = staffCommissionInputList,
                        Activitys = activityLogs
                    };
                    //储值会员是组织共享时 默认会员卡开卡门店的操作员
                    if (new WxRechargeSettingService(_WorkContext).GetModel().IsMemShop == 1)
                    {
                        // 当卡信息上的门店ID与操作员身份的门店ID不一致时,取卡信息上的门店ID作为操作员门店
                        MemCard memCard = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == TopupInputDto.Order.MemID);
                        // A missing or deleted card aborts the top-up with code 300001. At this
                        // point nothing has been saved and the work context has not yet been
                        // changed.
                        if (memCard == null)
                            return new ToResultJson(0, "300001");
                        // When the card's shop exists, the context moves to it as both MShopID and
                        // ShopID. When the shop is not found, the top-up runs under the caller's
                        // original shop and operator.
                        ShopInfo shopInfoDto = new ShopInfoService(_WorkContext).GetByID(memCard.ShopID);
                        if (shopInfoDto != null)
                        {
                            _WorkContext.MShopID = shopInfoDto.Id;
                            _WorkContext.ShopID = shopInfoDto.Id;
                            _WorkContext.ShopName = shopInfoDto.ShopName;
                            // The card's creator (CreateUid) becomes the operator. If that master
                            // is not found, the shop has already switched but the operator stays
                            // unchanged.
                            Master DefaultMasterInfo = new MasterService(_WorkContext).GetByID(memCard.CreateUid);
                            if (DefaultMasterInfo != null)
                            {
                                _WorkContext.RoleID = DefaultMasterInfo.RoleId;
                                _WorkContext.UID = DefaultMasterInfo.Id;
                                _WorkContext.UserCode = DefaultMasterInfo.UserAccount;
                                _WorkContext.UserName = DefaultMasterInfo.UserName;
                                // The existing User object has its UID changed in place. Branches
                                // 9, 10, 21 and 22 instead replace User with a new OnlineUser.
                                _WorkContext.User.UID = DefaultMasterInfo.Id;
                            }
                        }
                    }
                    // TopUp's result replaces the default, so the caller gets the top-up outcome
                    // directly.
                    TopUpOrderService s = new TopUpOrderService(_WorkContext);
                    resultObj = s.TopUp(TopupInputDto, 0);

                }

            }
            else if (payLog.BillType == 2)
            {
                //微信不分账支付
            }
            else if (payLog.BillType == 3)
            {
                // For type 3, Detail is already an OrderPayment in JSON form. Its CreateTime is
                // overwritten with the callback time before the reservation payment is finished.
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                if (OrderPaymentDto == null)
                {
                    ReservationOrderService serviceOrderService = new ReservationOrderService(_WorkContext);
                    OrderPayment OrderPaymentInputDto = JsonConvert.DeserializeObject<OrderPayment>(payLog.Detail);
                    OrderPaymentInputDto.CreateTime = time;
                    resultObj = serviceOrderService.PayEnd(OrderPaymentInputDto);
                }
            }
            else if (payLog.BillType == 4)
            {
                //商城会员购物
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                // Same duplicate check on OutTradeNo as the top-up path.
                if (OrderPaymentDto == null)
                {
                    // MallPayMessageDto carries the order fields directly. Details, Payments and
                    // Conpons, however, are JSON strings nested inside Detail and are each
                    // deserialized a second time below.
                    MallPayMessageDto msgDto = JsonConvert.DeserializeObject<MallPayMessageDto>(payLog.Detail);
                    WxGoodsConsumeOrderInputDto orderInputDto = new WxGoodsConsumeOrderInputDto();
                    orderInputDto.Status = msgDto.Status;
                    orderInputDto.LogisticsWay = msgDto.LogisticsWay;
                    orderInputDto.ConsigneeID = msgDto.ConsigneeID;
                    orderInputDto.Postage = msgDto.Postage;
                    orderInputDto.MemID = msgDto.MemID;
                    orderInputDto.BillCode = msgDto.BillCode;
                    orderInputDto.TotalMoney = msgDto.TotalMoney;
                    orderInputDto.DiscountMoney = msgDto.DiscountMoney;
                    orderInputDto.CouponAmount = msgDto.CouponAmount;
                    orderInputDto.ActivityAmount = msgDto.ActivityAmount;
                    orderInputDto.ZeroAmount = msgDto.ZeroAmount;
                    orderInputDto.SingleAmount = msgDto.SingleAmount;
                    orderInputDto.Source = msgDto.Source;
                    orderInputDto.OrderType = msgDto.OrderType;
                    orderInputDto.Remark = msgDto.Remark;

                    WxGoodsConsumeBillDto input = new WxGoodsConsumeBillDto();
                    input.Order = orderInputDto;
                    input.Details = JsonConvert.DeserializeObject<List<ConsumeOrderDetailInputDto>>(msgDto.Details);
                    List<OrderPaymentDto> payments = JsonConvert.DeserializeObject<List<OrderPaymentDto>>(msgDto.Payments);
                    // Only payment lines with code "010" get OutTradeNo and the callback time.
                    // Lines with any other code keep whatever the message sent.
                    foreach (OrderPaymentDto Dto in payments)
                    {
                        if (Dto.PaymentCode == "010")
                        {
                            Dto.PayContent = payLog.OutTradeNo;
                            Dto.CreateTime = time;
                        }
                    };
                    // Staff and activity lists are reset to empty and are not taken from the
                    // message. Coupons and the member password come from the message.
                    input.Payments = payments;
                    //员工提成
                    input.Staffs = new List<OrderStaffCommissionDto>();
                    //活动记录
                    input.Activities = new List<OrderUseActivityDto>();
                    //优惠券
                    input.Conpons = JsonConvert.DeserializeObject<List<OrderUseConponDto>>(msgDto.Conpons);
                    input.MemberPwd = msgDto.MemberPwd;

                    // The assembled bill is saved through OrderLogService, and its result becomes
                    // the callback result.
                    OrderLogService logService = new OrderLogService(_WorkContext);
                    resultObj = logService.SaveWxMallConsumeOrder(input);
                }
            }
            else if (payLog.BillType == 6)
            {
                // Sign-up fees are deduplicated by mobile number, not by OutTradeNo: an existing
                // undeleted card with this mobile stops a second registration. This lookup is
                // limited to the current company.
                MemCard mem = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Mobile == payLog.MemID && p.IsDelete == 0);
                if (mem == null)
                {
                    //注册收费保存
                    MemCardInputDto cardInputDto = JsonConvert.DeserializeObject<MemCardInputDto>(payLog.Detail);
                    // The registration record is stamped with the callback time, not with the time
                    // the card was requested.
                    cardInputDto.CreateTime = time;
                    resultObj = new MemCardService(_WorkContext).SaveMemCardInfo(cardInputDto);
                }
            }
            else if (payLog.BillType == 7)
            {
                // Type 7 deserializes the whole bill from Detail and only adjusts status, time and
                // payment lines.
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                if (OrderPaymentDto == null)
                {
                    // Status depends on LogisticsWay. A value of 1 gives WriteOff, and any other
                    // value, for example 2, gives Distributing.
                    MpGroupConsumeBillDto input = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(payLog.Detail);
                    input.Order.Status = input.Order.LogisticsWay != 1 ? (int)(OrderStatusEnum.Distributing) : (int)(OrderStatusEnum.WriteOff);//发货
                    input.Order.CreateTime = time;
                    // This is the list held by input, so the "010" lines are tagged in place
                    // before the bill is saved.
                    List<OrderPaymentDto> payments = input.Payments;
                    foreach (OrderPaymentDto Dto in payments)
                    {
                        if (Dto.PaymentCode == "010")
                        {
                            Dto.PayContent = payLog.OutTradeNo;
                            Dto.CreateTime = time;
                        }
                    };
                    input.Payments = payments;
                    OrderLogService logService = new OrderLogService(_WorkContext);
                    resultObj = logService.SaveMpConsumeOrder(input);

                }
            }
            else if (payLog.BillType == 8)
            {
                //公众号商城会员消费支付
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                // Duplicate check on OutTradeNo before the consume order is built.
                if (OrderPaymentDto == null)
                {
                    // Reads the same bill DTO as type 7 but copies it into an
                    // MPGoodsConsumeOrderInputDto. Here LogisticsWay 1 maps to Completed instead
                    // of WriteOff.
                    MpGroupConsumeBillDto mpGroupConsumeBillDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(payLog.Detail);
                    MPGoodsConsumeOrderInputDto orderInputDto = new MPGoodsConsumeOrderInputDto();
                    orderInputDto.Status = mpGroupConsumeBillDto.Order.LogisticsWay != 1 ? (int)(OrderStatusEnum.Distributing) : (int)(OrderStatusEnum.Completed);//发货
                    orderInputDto.LogisticsWay = mpGroupConsumeBillDto.Order.LogisticsWay;
                    orderInputDto.ConsigneeID = mpGroupConsumeBillDto.Order.ConsigneeID;
                    orderInputDto.Postage = mpGroupConsumeBillDto.Order.Postage;
                    orderInputDto.BillCode = mpGroupConsumeBillDto.Order.BillCode;
                    orderInputDto.TotalMoney = mpGroupConsumeBillDto.Order.TotalMoney;
                    orderInputDto.DiscountMoney = mpGroupConsumeBillDto.Order.DiscountMoney;
                    orderInputDto.CouponAmount = mpGroupConsumeBillDto.Order.CouponAmount;
                    orderInputDto.ActivityAmount = mpGroupConsumeBillDto.Order.ActivityAmount;
                    orderInputDto.ZeroAmount = mpGroupConsumeBillDto.Order.ZeroAmount;
                    orderInputDto.SingleAmount = mpGroupConsumeBillDto.Order.SingleAmount;
                    orderInputDto.DeliveryAddress = mpGroupConsumeBillDto.Order.DeliveryAddress;
                    orderInputDto.WriteOffStartTime = mpGroupConsumeBillDto.Order.WriteOffStartTime;
                    orderInputDto.WriteOffEndTime = mpGroupConsumeBillDto.Order.WriteOffEndTime;
                    orderInputDto.DeliveryStartTime = mpGroupConsumeBillDto.Order.DeliveryStartTime;
                    orderInputDto.DeliveryEndTime = mpGroupConsumeBillDto.Order.DeliveryEndTime;
                    orderInputDto.MemID = mpGroupConsumeBillDto.Order.MemID;
                    // Source is always set to the mini program value, whatever Detail holds.
                    // OpenID is taken from the payment log.
                    orderInputDto.Source = (int)(OrderSourceEnum.WeChatMiniProgram);
                    orderInputDto.OrderType = mpGroupConsumeBillDto.Order.OrderType;
                    orderInputDto.OpenID = payLog.OpenID;
                    orderInputDto.Remark = mpGroupConsumeBillDto.Order.Remark;

                    MPGoodsConsumeBillDto input = new MPGoodsConsumeBillDto();
                    input.Order = orderInputDto;
                    input.MemberPwd = mpGroupConsumeBillDto.MemberPwd;
                    // Details and coupons pass straight through from the bill. Staff and
                    // activities are replaced with empty lists below.
                    input.Details = mpGroupConsumeBillDto.Details;
                    //支付编号
                    List<OrderPaymentDto> payments = mpGroupConsumeBillDto.Payments;
                    // As in the other mall branches, only "010" lines are tagged with OutTradeNo
                    // and the callback time.
                    foreach (OrderPaymentDto Dto in payments)
                    {
                        if (Dto.PaymentCode == "010")
                        {
                            Dto.PayContent = payLog.OutTradeNo;
                            Dto.CreateTime = time;
                        }
                    };
                    input.Payments = payments;
                    //员工提成
                    input.Staffs = new List<OrderStaffCommissionDto>();
                    //活动记录
                    input.Activities = new List<OrderUseActivityDto>();
                    //优惠券
                    input.Conpons = mpGroupConsumeBillDto.Conpons;
                    //微商城的购物不需要库存校验
                    OrderLogService logService = new OrderLogService(_WorkContext);
                    resultObj = logService.SaveMPMallConsumeOrder(input, null);
                }

            }
            else if (payLog.BillType == 9)
            {
                // Type 9 is quick pay. It is deduplicated on OutTradeNo like the others.
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                if (OrderPaymentDto == null)
                {
                    // When Detail names a shop other than the context's shop, the context is
                    // switched to that shop and its shop super master. A new OnlineUser with a
                    // fresh session GUID then replaces User.
                    var quickPayInputDto = JsonConvert.DeserializeObject<MpQuickPayInputDto>(payLog.Detail);
                    if (!string.IsNullOrWhiteSpace(quickPayInputDto.ShopID) && quickPayInputDto.ShopID != _WorkContext.ShopID)
                    {
                        ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
                        ShopInfoBaseDto shopInfo = shopInfoService.GetShopBaseInfo(quickPayInputDto.ShopID);
                        // When the named shop is not found, processing continues under the
                        // context's current shop and operator.
                        if (shopInfo != null)
                        {
                            _WorkContext.ShopID = shopInfo.Id;
                            _WorkContext.ShopName = shopInfo.ShopName;
                            MasterService masterService = new MasterService(_WorkContext);
                            var supperInfo = masterService.GetShopSupperMaster(shopInfo.Id);

                            // The return with 009902 happens after ShopID and ShopName have
                            // already been switched, so the context keeps the new shop but the old
                            // operator.
                            if (supperInfo == null || string.IsNullOrWhiteSpace(supperInfo.Id))
                            {
                                return new ToResultJson(0, "009902", "当前门店暂无操作员,不可操作");
                            }
                            _WorkContext.RoleID = supperInfo.RoleId;
                            _WorkContext.UserName = supperInfo.UserName;
                            _WorkContext.UID = supperInfo.Id;
                            _WorkContext.UserCode = supperInfo.UserAccount;
                            var userN = new OnlineUser()
                            {
                                UID = supperInfo.Id,
                                CompID = _WorkContext.CompID,
                                GuidSession = Guid.NewGuid().ToString("N"),
                                CreateTime = DateTime.Now
                            };
                            _WorkContext.User = userN;
                        }
                    }
                    MpQuickPayService quickPayService = new MpQuickPayService(_WorkContext);
                    // A non-empty ActivityId sends the whole DTO, with OutTradeNo set, to the
                    // marketing path. Otherwise a plain quick-consume bill is built from the DTO's
                    // order totals.
                    if (!string.IsNullOrEmpty(quickPayInputDto.ActivityId))
                    {
                        quickPayInputDto.OutTradeNo = payLog.OutTradeNo;
                        resultObj = quickPayService.MpQuickPayByMarketing(quickPayInputDto);
                    }
                    else
                    {
                        QuickConsumeBillDto QuickPayInput = new QuickConsumeBillDto();
                        QuickPayInput.Order = new ConsumeOrderInputDto();
                        QuickPayInput.MemberPwd = quickPayInputDto.MemberPwd;
                        QuickPayInput.Order.ActivityAmount = 0; //活动折扣:可能由于根据会员来计算得到的活动优惠，并保存到订单记录上，现公/小程序端又不能输入会员密码，需要强制将活动，优惠券，零兑换，一兑换字段都设置为0,改造为支持会员等级优惠、等级折扣金额
                        QuickPayInput.Order.CouponAmount = 0; //优惠券折扣
                        QuickPayInput.Order.ZeroAmount = 0; //0元兑换折扣
                        QuickPayInput.Order.SingleAmount = 0; //1元兑换折扣
                        QuickPayInput.Order.MemID = quickPayInputDto.MemID;
                        // Totals come from the Order* fields. TotalPoint is fixed at 0, like the
                        // discount fields above.
                        QuickPayInput.Order.TotalMoney = quickPayInputDto.OrderTotalMoney;
                        QuickPayInput.Order.DiscountMoney = quickPayInputDto.OrderDiscountMoney;
                        QuickPayInput.Order.TotalPoint = 0;
                        QuickPayInput.OpenID = quickPayInputDto.OpenID;
                        QuickPayInput.Order.CreateTime = time;
                        List<OrderPaymentDto> orderpayments = new List<OrderPaymentDto>();
                        // At most two payment lines are built. Only the "010" line carries
                        // OutTradeNo and the time. For example, PayWeChat 30 and PayMoney 20 give
                        // two lines totalling 50. When both are 0, the list is empty.
                        if (quickPayInputDto.PayWeChat > 0)
                        {
                            orderpayments.Add(new OrderPaymentDto()
                            {
                                PaymentCode = "010", //微信
                                PayAmount = quickPayInputDto.PayWeChat,
                                PayContent = payLog.OutTradeNo,
                                CreateTime = time
                            });
                        }
                        // The "002" line has no PayContent or CreateTime set here.
                        if (quickPayInputDto.PayMoney > 0)
                        {
                            orderpayments.Add(new OrderPaymentDto()
                            {
                                PaymentCode = "002",
                                PayAmount = quickPayInputDto.PayMoney
                            });
                        }
                        QuickPayInput.Payments = orderpayments;
                        // Staff, activities and coupons are always empty for the plain quick-pay
                        // path.
                        QuickPayInput.Staffs = new List<OrderStaffCommissionDto>();
                        QuickPayInput.Activities = new List<OrderUseActivityDto>();
                        QuickPayInput.Conpons = new List<OrderUseConponDto>();
                        resultObj = quickPayService.SaveMpQuickPay(QuickPayInput);
                    }
                }
            }
            else if (payLog.BillType == 10)
            {
                //自助油站会员消费支付
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                // Type 10 is a self-service fuel order. It is deduplicated on OutTradeNo.
                if (OrderPaymentDto == null)
                {
                    // The callback time is written to both the outer model and its
                    // PayDetail.Order. PayDetail must be present in Detail's JSON.
                    SelfOilsOrderDto createModel = JsonConvert.DeserializeObject<SelfOilsOrderDto>(payLog.Detail);
                    createModel.CreateTime = time;
                    createModel.PayDetail.Order.CreateTime = time;
                    // When a master id is given and found, the operator becomes that master and
                    // the shop becomes the master's own shop. MShopID comes from the company's
                    // cached main shop.
                    if (!string.IsNullOrWhiteSpace(createModel.PayDetail.Masterid))
                    {
                        var masterInfo = new MasterService(_WorkContext).GetByID(createModel.PayDetail.Masterid);
                        if (masterInfo != null)
                        {
                            ShopInfo shopInfo = new ShopInfoService(_WorkContext).GetByID(masterInfo.ShopID);
                            // When the master's shop is not found, the context is not changed, but
                            // the commission step below still runs.
                            if (shopInfo != null)
                            {
                                _WorkContext.MShopID = new ShopInfoService(_WorkContext).GetCacheMShopByCompID().Id;
                                _WorkContext.ShopID = shopInfo.Id;
                                _WorkContext.ShopName = shopInfo.ShopName;
                                _WorkContext.RoleID = masterInfo.RoleId;
                                _WorkContext.UserName = masterInfo.UserName;
                                _WorkContext.UID = masterInfo.Id;
                                _WorkContext.UserCode = masterInfo.UserAccount;
                                var userN = new OnlineUser()
                                {
                                    UID = masterInfo.Id,
                                    CompID = _WorkContext.CompID,
                                    GuidSession = Guid.NewGuid().ToString("N"),
                                    CreateTime = DateTime.Now
                                };
                                _WorkContext.User = userN;
                            }
                            // Automatic commission applies only with a TopupId and when
                            // SoftModuleJson contains the module key. It picks staff with IsPay 1
                            // who belong to this master and whose AutomaticCommissionType list
                            // contains "1". For example, "2,1" matches but "12" does not.
                            if (!string.IsNullOrEmpty(createModel.TopupId) && _WorkContext.SoftModuleJson.Contains("staff.automaticcommission"))
                            {
                                List<StaffInfo> list = null;
                                list = _StaffInfoRepository.GetAll().Where(p => p.IsPay == 1 && p.AscriptionUserID == masterInfo.Id).ToList();
                                if (list != null)
                                {
                                    foreach (var staff in list)
                                    {
                                        if (!string.IsNullOrWhiteSpace(staff.AutomaticCommissionType) && staff.AutomaticCommissionType.Split(',').Contains("1"))
                                        {
                                            // Staffs is created only when missing, so entries from
                                            // earlier loop passes remain.
                                            if (createModel.PayDetail.Staffs == null)
                                                createModel.PayDetail.Staffs = new List<OrderStaffCommissionDto>();
                                            // Each matching staff member is added with
                                            // CommissionMoney 0 and a fixed remark.
                                            createModel.PayDetail.Staffs.Add(new OrderStaffCommissionDto
                                            {
                                                StaffId = staff.Id,
                                                CommissionMoney = 0,
                                                Remark = "自动提成",
                                                StaffName = staff.StaffName
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A positive PayMoney adds a line with the model's PayType code, OutTradeNo
                    // and the time. Add is called on PayDetail.Payments directly, so that list
                    // must come from Detail.
                    if (createModel.PayMoney > 0)
                    {
                        createModel.PayDetail.Payments.Add(new OrderPaymentDto()
                        {
                            PaymentCode = createModel.PayType,
                            PayAmount = createModel.PayMoney,
                            PayContent = payLog.OutTradeNo,
                            CreateTime = time
                        });
                    }


                    // A TopupId routes the whole model to the marketing payment. Otherwise only
                    // PayDetail is saved, with a second argument of 0.
                    if (!string.IsNullOrEmpty(createModel.TopupId))
                    {
                        resultObj = new OilsOrderService(_WorkContext).OilsConsumePayByMarketing(createModel);
                    }
                    else
                    {
                        resultObj = new OilsOrderService(_WorkContext).SaveOilsConsumeOrder(createModel.PayDetail, 0);
                    }
                }
                else
                {
                    // Only this branch reports success (1, "000000") when the payment already
                    // exists. The other branches return the default (0, "").
                    resultObj.status = 1;
                    resultObj.code = "000000";
                }
            }
            else if (payLog.BillType == 21)
            {
                //小程序无人值守加油站消费支付
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                // Type 21 follows the same steps as type 10 with these differences: the shop comes
                // from PayDetail.ShopId rather than from the master's shop, and the outer model
                // gets no CreateTime.
                if (OrderPaymentDto == null)
                {
                    MPIndependentPayPublicOrderDto createModel = JsonConvert.DeserializeObject<MPIndependentPayPublicOrderDto>(payLog.Detail);
                    createModel.PayDetail.Order.CreateTime = time;
                    if (!string.IsNullOrWhiteSpace(createModel.PayDetail.Masterid))
                    {
                        var masterInfo = new MasterService(_WorkContext).GetByID(createModel.PayDetail.Masterid);
                        if (masterInfo != null)
                        {
                            // Shop lookup uses PayDetail.ShopId. A shop that is not found leaves
                            // the context unchanged, as in type 10.
                            ShopInfo shopInfo = new ShopInfoService(_WorkContext).GetByID(createModel.PayDetail.ShopId);
                            if (shopInfo != null)
                            {
                                _WorkContext.MShopID = new ShopInfoService(_WorkContext).GetCacheMShopByCompID().Id;
                                _WorkContext.ShopID = shopInfo.Id;
                                _WorkContext.ShopName = shopInfo.ShopName;
                                _WorkContext.RoleID = masterInfo.RoleId;
                                _WorkContext.UserName = masterInfo.UserName;
                                _WorkContext.UID = masterInfo.Id;
                                _WorkContext.UserCode = masterInfo.UserAccount;
                                var userN = new OnlineUser()
                                {
                                    UID = masterInfo.Id,
                                    CompID = _WorkContext.CompID,
                                    GuidSession = Guid.NewGuid().ToString("N"),
                                    CreateTime = DateTime.Now
                                };
                                _WorkContext.User = userN;
                            }

                            // Same automatic-commission rule as type 10: a TopupId, the module
                            // key, and staff whose type list contains "1".
                            if (!string.IsNullOrEmpty(createModel.TopupId) && _WorkContext.SoftModuleJson.Contains("staff.automaticcommission"))
                            {
                                List<StaffInfo> list = null;
                                list = _StaffInfoRepository.GetAll().Where(p => p.IsPay == 1 && p.AscriptionUserID == masterInfo.Id).ToList();
                                if (list != null)
                                {
                                    foreach (var staff in list)
                                    {
                                        if (!string.IsNullOrWhiteSpace(staff.AutomaticCommissionType) && staff.AutomaticCommissionType.Split(',').Contains("1"))
                                        {
                                            if (createModel.PayDetail.Staffs == null)
                                                createModel.PayDetail.Staffs = new List<OrderStaffCommissionDto>();
                                            createModel.PayDetail.Staffs.Add(new OrderStaffCommissionDto
                                            {
                                                StaffId = staff.Id,
                                                CommissionMoney = 0,
                                                Remark = "自动提成",
                                                StaffName = staff.StaffName
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A positive PayMoney adds one payment line with PayType, OutTradeNo and the
                    // callback time.
                    if (createModel.PayMoney > 0)
                    {
                        createModel.PayDetail.Payments.Add(new OrderPaymentDto()
                        {
                            PaymentCode = createModel.PayType,
                            PayAmount = createModel.PayMoney,
                            PayContent = payLog.OutTradeNo,
                            CreateTime = time
                        });
                    }
                    // A TopupId sends the whole model to the marketing payment. Otherwise
                    // PayDetail is saved with a second argument of 0.
                    if (!string.IsNullOrEmpty(createModel.TopupId))
                    {
                        resultObj = new OrderLogService(_WorkContext).MPIndependentPayByMarketing(createModel);
                    }
                    else
                    {
                        resultObj = new OrderLogService(_WorkContext).MPIndependentPayOrder(createModel.PayDetail, 0);
                    }
                }
            }
            else if (payLog.BillType == 22)
            {
                //小程序扫码点餐
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                // Type 22 is restaurant ordering, deduplicated on OutTradeNo.
                if (OrderPaymentDto == null)
                {
                    MPRestaurantConsumeBillDto createModel = JsonConvert.DeserializeObject<MPRestaurantConsumeBillDto>(payLog.Detail);

                    // Status is forced to Requested whatever Detail holds, and "010" lines are
                    // tagged with OutTradeNo and the time.
                    createModel.Order.Status = (int)OrderStatusEnum.Requested; //已下单
                    foreach (OrderPaymentDto Dto in createModel.Payments)
                    {
                        if (Dto.PaymentCode == "010")
                        {
                            Dto.PayContent = payLog.OutTradeNo;
                            Dto.CreateTime = time;
                        }
                    };
                    // When the bill's shop differs from the context's shop and exists, the context
                    // switches to it. The operator becomes the master returned by GetSupperMaster,
                    // and a new OnlineUser replaces User.
                    if (createModel.ShopID != _WorkContext.ShopID)
                    {
                        ShopInfo shopInfo = new ShopInfoService(_WorkContext).GetByID(createModel.ShopID);
                        if (shopInfo != null)
                        {
                            _WorkContext.ShopID = shopInfo.Id;
                            _WorkContext.ShopName = shopInfo.ShopName;
                            MasterService masterService = new MasterService(_WorkContext);
                            var masterInfo = masterService.GetSupperMaster();
                            _WorkContext.RoleID = masterInfo.RoleId;
                            _WorkContext.UserName = masterInfo.UserName;
                            _WorkContext.UID = masterInfo.Id;
                            _WorkContext.UserCode = masterInfo.UserAccount;
                            var userN = new OnlineUser()
                            {
                                UID = masterInfo.Id,
                                CompID = _WorkContext.CompID,
                                GuidSession = Guid.NewGuid().ToString("N"),
                                CreateTime = DateTime.Now
                            };
                            _WorkContext.User = userN;
                        }
                    }
                    // The desk's cache key "RestaurantRoomID:{CompCode}:{DeskNo}" is deleted both
                    // on success and on failure. On failure the exception is rethrown after the
                    // deletion, so the caller still sees it.
                    try
                    {
                        resultObj = new MPRestaurantService(_WorkContext).SaveRestaurantAccountOrderLog(createModel);
                        if (!string.IsNullOrWhiteSpace(createModel.Order.DeskNo))
                        {
                            LuckCache.CacheInstance.StringDelete(string.Format("RestaurantRoomID:{0}:{1}", _WorkContext.CompCode, createModel.Order.DeskNo));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (!string.IsNullOrWhiteSpace(createModel.Order.DeskNo))
                        {
                            LuckCache.CacheInstance.StringDelete(string.Format("RestaurantRoomID:{0}:{1}", _WorkContext.CompCode, createModel.Order.DeskNo));
                        }
                        throw ex;
                    }
                }
            }
            else if (payLog.BillType == 23 || payLog.BillType == 19)
            {
                //公众号会员升级支付
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                // Types 23 and 19 share the member level-up path. PaymentCode is forced to "010"
                // and OutTradeNo comes from the log. The callback time is not used here.
                if (OrderPaymentDto == null)
                {
                    WxMemLevelUpPayDto createModel = JsonConvert.DeserializeObject<WxMemLevelUpPayDto>(payLog.Detail);
                    createModel.PaymentCode = "010"; //微信支付
                    createModel.OutTradeNo = payLog.OutTradeNo;
                    resultObj = new MemberLevelService(_WorkContext).SaveWxMemLevelUp(createModel);
                }
            }
            else if (payLog.BillType == 24)
            {
                //商城兑换运费
                MarketingGiftCardWriteOffFreightLog marketingGiftCardWriteOffFreightLog = _MarketingGiftCardWriteOffFreightLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.OutTradeNo == payLog.OutTradeNo);
                // Type 24 checks for duplicates on the freight log's OutTradeNo, not on an order
                // payment.
                if (marketingGiftCardWriteOffFreightLog == null)
                {
                    ExchangeGiftCardWriteOffInputDto createModel = JsonConvert.DeserializeObject<ExchangeGiftCardWriteOffInputDto>(payLog.Detail);
                    createModel.PaymentCode = "010"; //微信支付
                    createModel.OutTradeNo = payLog.OutTradeNo;
                    // The gift card cache key is removed on both outcomes. Unlike type 22, a
                    // failure is caught here: it is logged and returned as 009902 with the
                    // exception message.
                    try
                    {
                        resultObj = new MarketingGiftcardService(_WorkContext).ExchangeGiftCardWriteOff(createModel);

                        LuckCache.CacheInstance.StringDelete(string.Format("global:{0}:giftcard_{1}", _WorkContext.CompCode, createModel.GiftCardLogID));
                    }
                    catch (Exception ex)
                    {
                        //如果兑换包运费在线支付报错,需手动删除礼品卡抵用使用状态,保证用户可以重新兑换礼品抵用
                        LuckCache.CacheInstance.StringDelete(string.Format("global:{0}:giftcard_{1}", _WorkContext.CompCode, createModel.GiftCardLogID));

                        resultObj = new ToResultJson(0, "009902", ex.Message);
                        LoggerHelper.Error("礼品卡兑换支付运费在线支付回调异常：" + ex.Message, ex);
                    }
                }
            }
            else if (payLog.BillType == 25)
            {
                //优惠券领取(微信v3)
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                // Type 25 deduplicates on OutTradeNo and passes the coupon message, with
                // OutTradeNo set, to ConponService.
                if (OrderPaymentDto == null)
                {
                    var msg = JsonConvert.DeserializeObject<CouponWechatDto>(payLog.Detail);
                    msg.OutTradeNo = payLog.OutTradeNo;
                    resultObj = new ConponService(_WorkContext).WxReceiveCompVolumePay(msg);
                }
            }
            else if (payLog.BillType == 27)
            {
                //小程序独立收银全场点单支持预收定金
                OrderPayment OrderPaymentDto = _OrderPaymentRepository.Single(p => p.CompID == _WorkContext.CompID && p.PayContent == payLog.OutTradeNo);
                // Type 27 deduplicates on OutTradeNo. If Detail deserializes to null or has no
                // Data, nothing happens and the default result is returned.
                if (OrderPaymentDto == null)
                {
                    AdvanceChargeService orderService = new AdvanceChargeService(_WorkContext);
                    var result = JsonConvert.DeserializeObject<DepositMPIndependentPayPublicOrderDto>(payLog.Detail);
                    if (result != null && result.Data != null)
                    {
                        var orderinfo = result.Data;
                        // PaymentCreateTime is set to the current time, not to the callback time
                        // used by the other branches.
                        orderinfo.Order.PaymentCreateTime = DateTime.Now.ToLongValue();
                        // The reservation order must exist in this company. Otherwise the branch
                        // returns 360015 without saving anything.
                        var billBase = _ReservationOrderRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.Id == orderinfo.Order.Id).FirstOrDefault();
                        if (billBase == null)
                        {
                            return new ToResultJson(0, "360015");
                        }
                        // The deposit bill takes BillCode, MemID, ShopID and CustomerNum from the
                        // stored reservation. Payments, password and Id come from the callback
                        // data.
                        ReservationOrderDepositDto billBaseDto = new ReservationOrderDepositDto
                        {
                            BillCode = billBase.BillCode,
                            MemID = billBase.MemID,
                            ShopID = billBase.ShopID,
                            CustomerNum = billBase.CustomerNum,
                            IsToShop = false, //非前台支付
                            Payments = orderinfo.Payments,
                            MemberPwd = orderinfo.Order.MemberPwd,
                            Id = orderinfo.Order.Id
                        };
                        // Every payment line gets OutTradeNo, whatever its code, unlike the
                        // branches that tag only "010" lines. CreateTime is not set here.
                        foreach (var item in billBaseDto.Payments)
                        {
                            item.PayContent = payLog.OutTradeNo;
                        }
                        //订单支付
                        resultObj = orderService.HandleReservationOrderDeposit(billBaseDto);
                    }
                }
            }
            // The result is whatever the chosen branch set, or the default (0, "").
            return resultObj;
        }
        #endregion

        #region 自定义线上(支付API接口)回调处理业务 

        /// <summary>
        /// 自定义线上(支付API接口)回调处理业务
        /// </summary>
        /// <param name="payLog"></param>
        /// <returns></returns>
        public ToResultJson SetPayResultSelf(PrePaymentLog payLog)
        {
            // Default (0, "") result, returned for any bill type other than 905.
            ToResultJson resultObj = new ToResultJson(0, "");

            //自定义的充值通道的短信充值
            if (payLog.BillType == 905)
            {
                // Detail holds the SMS recharge info. The SMS service records the online payment
                // against BillCode and OutTradeNo.
                SelfRechargePayInfo info = JsonConvert.DeserializeObject<SelfRechargePayInfo>(payLog.Detail);
                resultObj = new Luck.Server.Application.SmsService().OptionSmsOnlinePayLog(info, payLog.BillCode, payLog.OutTradeNo);
                int smsNumber = 0;
                // The purchased SMS count is parsed from info.Product.Quanity only when recording
                // succeeded. int.Parse throws if that text is not a number.
                if (resultObj.status == 1)
                {
                    smsNumber = int.Parse(info.Product.Quanity);
                }
                // Code 990127 is turned into a success result. smsNumber stays 0 in that case
                // unless status was already 1, so no notification is sent for it.
                if (resultObj.code == "990127")
                {
                    resultObj = new ToResultJson(1, "000000", "操作成功");
                }
                #region 同步通知短信系统

                // The external system is notified only for a successful result with a positive
                // count. For example, status 1 with Quanity "500" sends 500.
                if (resultObj.status == 1 && smsNumber > 0)
                {
                    //通知短信系统
                    string requestAddProdBody = new { TenantCode = _WorkContext.CompCode, SmsNum = smsNumber }.ToJson();
                    //短信系统网址
                    string requestSmsOrderPayUrl = "";
                    // System type 3 reports to the oil or the V8 endpoint, depending on whether
                    // the company's database server is flagged IsWelrelixOil. Each endpoint is used
                    // only when its own switch setting is "1".
                    if (_WorkContext.SystemType == 3)
                    {
                        // System type 3 looks up the company's DB server in the cached V8 list by
                        // DBServerID. It counts as an oil server only when IsWelrelixOil is 1.
                        int isOilDbServer = 0;
                        var serverList = new Luck.Server.Application.CompService().GetCacheV8DataBaseList();
                        if (serverList != null && serverList.Any())
                        {
                            var server = serverList.FirstOrDefault(it => it.Id == _WorkContext.DBServerID);
                            if (server != null && server.IsWelrelixOil == 1)
                            {
                                isOilDbServer = 1;
                            }
                        }
                        if (isOilDbServer == 1)
                        {
                            // Each switch setting must be exactly "1". Otherwise the URL stays
                            // empty and no request is made.
                            if (Configs.AppSettingsValue("IsOilSystemForSms", "") == "1")
                            {
                                requestSmsOrderPayUrl = Configs.AppSettingsValue("OilSystemForSmsUrl", "");
                            }
                        }
                        else
                        {
                            if (Configs.AppSettingsValue("IsV8SystemForSms", "") == "1")
                            {
                                requestSmsOrderPayUrl = Configs.AppSettingsValue("V8SystemForSmsUrl", "");
                            }
                        }
                    }
                    else if (_WorkContext.SystemType == 4)
                    {
                        // System type 4 clears the JSON body, so a GET is sent. Its query string
                        // carries CompID, the count and a number taken from SmsEvent.
                        if (Configs.AppSettingsValue("IsEduSystemForSms", "") == "1")
                        {
                            string mobile = "";
                            if (!string.IsNullOrWhiteSpace(_WorkContext.SmsEvent))
                            {
                                // Only the first '|'-separated part of SmsEvent is used. For
                                // example, "x|y" gives "x". An empty SmsEvent leaves the parameter
                                // empty.
                                mobile = _WorkContext.SmsEvent.Split('|').FirstOrDefault();//签名一致的情况下多个号码赋值 |
                            }
                            //教育系统条数
                            requestAddProdBody = "";

                            requestSmsOrderPayUrl = Configs.AppSettingsValue("EduSystemForSmsUrl", "");
                            requestSmsOrderPayUrl += string.Format("?tenantId={0}&smsNum={1}&smsNumber={2}", _WorkContext.CompID, smsNumber, mobile);
                        }
                    }
                    // Any other system type, or a switched-off setting, leaves the URL empty and
                    // skips the request.
                    if (!string.IsNullOrWhiteSpace(requestSmsOrderPayUrl))
                    {
                        LoggerHelper.Info("短信同步系统请求开始:" + requestSmsOrderPayUrl);
                        LoggerHelper.Info("短信同步系统请求参数:" + requestAddProdBody);

                        HttpWebResponse httpResp = null;
                        // An empty body means a GET and a JSON body means a POST. Both use a 60000
                        // ms timeout.
                        if (string.IsNullOrWhiteSpace(requestAddProdBody))
                        {
                            httpResp = HttpWebResponseUtility.CreateGetHttpResponse(requestSmsOrderPayUrl, 60000, "", null);
                        }
                        else
                        {
                            httpResp = HttpWebResponseUtility.CreatePostHttpResponseByJson(requestSmsOrderPayUrl, requestAddProdBody, 60000, "", Encoding.UTF8, null);
                        }

                        // The response body is only logged. A status other than OK skips the
                        // logging and leaves the result unchanged.
                        if (httpResp.StatusCode == HttpStatusCode.OK)
                        {
                            StreamReader sr = new StreamReader(httpResp.GetResponseStream(), Encoding.UTF8);
                            string returnXml = sr.ReadToEnd();
                            LoggerHelper.Info("短信同步系统结果:" + returnXml);
                        }
                    }
                }
                #endregion
            }


            // The result reflects the SMS payment record, not the outcome of the HTTP
            // notification.
            return resultObj;
        }
        #endregion
    }
}
