/*
 * Creates reservation orders for a shop's service items, either from a customer through the
 * member-facing flow or from a cashier. The customer path checks the item, the requested time
 * slot, the technician, the member's balance, the price and the daily limits, then saves the order
 * and commits. After that it rechecks slot capacity against the other saved orders and cancels its
 * own order if the slot is full. Depending on PaymentType, it then starts an online payment backed
 * by a temporary order and a prepayment log, deducts the member's stored balance in one commit, or
 * finishes without payment. The cashier path saves a confirmed cash order at the item's price
 * without those checks, and EscapeSqlValue prepares values placed into the hand-built SQL strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Redis;
using Omu.ValueInjecter;
using StackExchange.Redis;
using Luck.Common.Utility;
using Luck.Weixin.DTO;
using Luck.Common.Pay;
using Luck.Garvetra.Application;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;

namespace Luck.Garvetra.Application
{
    public partial class ReservationOrderService : BusinessService
    {
        /// <summary>
        /// 创建预约订单
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(ReservationOrderDto inputDto)
        {
            // Create runs its checks in a fixed order and returns at the first failure with a
            // status-0 result and an error code. No repository Create or Commit in this method
            // runs before the order insert further down.
            ToResultJson result = new ToResultJson();

            CompService _CompService = new CompService();
            // comPayment starts from the company's payment settings. Its merchant code, terminal,
            // sign key, channel and merchant-manage id are then replaced by the shop's
            // merchant-code lookup, so the online payment below uses those values.
            CompPaymentDto comPayment = _CompService.GetCompPaymentInfo(_WorkContext.CompCode);

            //查询商户号、终端号、产品线等信息
            ShopMerchantCodePayOutDto usableMerchantCodeDto = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(
                _WorkContext.ShopID, 14, false);
            // A lookup whose status is not 1 aborts with 009901 and passes through the message
            // from the merchant-code service.
            if (usableMerchantCodeDto.status != 1)
            {
                return new ToResultJson(0, "009901", usableMerchantCodeDto.msg);
            }
            comPayment.MerchantCode = usableMerchantCodeDto.PayMerchantCode;
            comPayment.TerminalID = usableMerchantCodeDto.PayTerminalID;
            comPayment.SignKey = usableMerchantCodeDto.PaySignKey;
            comPayment.PayChannelType = usableMerchantCodeDto.PayChannelType;
            comPayment.MerchantManageID = usableMerchantCodeDto.ShopMerchantCodeID;

            ReservationItemService itemService = new ReservationItemService(_WorkContext);
            // orderService is a second instance of this service; it is only used for the per-day
            // count query below.
            ReservationOrderService orderService = new ReservationOrderService(_WorkContext);
            ReservationSettingsService resSettingService = new ReservationSettingsService(_WorkContext);
            ReservationTechnicianService tecService = new ReservationTechnicianService(_WorkContext);
            WxMemberService _WxMemberService = new WxMemberService(_WorkContext);
            GoodsInfoService _GoodsInfoService = new GoodsInfoService(_WorkContext);
            BusinessService _BusinessService = new BusinessService(_WorkContext);
            SysArgumentService _SysArgService = new SysArgumentService(_WorkContext);
            // A deleted item fails with 250204, a disabled one (State 1) with 250206, and
            // AvailableTimes 0 with 250010. A positive AvailableTimes becomes the per-slot
            // capacity enforced after saving. Any other value, such as a negative one, passes here
            // and also skips that later check.
            ReservationItem reservationItemModel = itemService.GetByID(inputDto.ProjectID);
            if (reservationItemModel.IsDelete == 1)
            {
                return new ToResultJson(0, "250204", I18n.T("服务项目已删除"));
            }
            else if (reservationItemModel.State == 1)
            {
                return new ToResultJson(0, "250206", I18n.T("服务项目已停用"));
            }
            else if (reservationItemModel.AvailableTimes == 0)
            {
                return new ToResultJson(0, "250010", I18n.T("当前时段没有可预约次数"));
            }

            // Only same-day bookings are time-checked. For a TimeSlot of "14:30-15:00" at 15:05,
            // hour 15 > 14 rejects with 250013. At 14:40 the hours match and minute 40 > 30
            // rejects. At 14:30 the booking is still allowed.
            if (inputDto.ResDate == DateTime.Now.ToShortValue())
            {
                string[] TimeSlotArr = inputDto.TimeSlot.Split(':');
                if (DateTime.Now.Hour > Convert.ToInt32(TimeSlotArr[0]))
                {
                    return new ToResultJson(0, "250013", I18n.T("当前时段不可预约"));
                }

                if (DateTime.Now.Hour == Convert.ToInt32(TimeSlotArr[0]))
                {
                    string[] TimeSlPartArr = inputDto.TimeSlot.Split('-')[0].Split(':');
                    if (DateTime.Now.Minute > Convert.ToInt32(TimeSlPartArr[1]))
                    {
                        return new ToResultJson(0, "250013", I18n.T("当前时段不可预约"));
                    }
                }
            }

            //取得技师
            ReservationTechnician tecModel = tecService.GetByID(inputDto.TecID);
            // A missing technician is reported as the slot being full (250014), and any
            // TechnicianState other than 1 as the technician resting (250015).
            if (tecModel == null)
            {
                return new ToResultJson(0, "250014", I18n.T("当前时段已约满"));
            }
            else if (tecModel.TechnicianState != 1)
            {
                return new ToResultJson(0, "250015", I18n.T("技师已休息"));
            }

            // memModel is looked up by OpenID, and the code treats it as a member only when it is
            // not null and has a non-blank Id.
            WxMemCardDto memModel = _WxMemberService.GetWxRecMember(inputDto.OpenID);
            // _MemCard is the company's undeleted card with CardID "0000"; its Id becomes the
            // order's MemID when the OpenID has no member record.
            MemCard _MemCard = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            // PaymentType 2 pays from stored balance. It requires a member (else 250008) and a
            // balance of at least TotalMoney (else 250006). When the company's DailyMoneyUseLimit
            // is positive, today's balance spending plus this order must also stay within that
            // limit.
            if (inputDto.PaymentType == 2)
            {
                if (memModel != null && !string.IsNullOrWhiteSpace(memModel.Id))
                {
                    if (inputDto.TotalMoney > memModel.Money)
                    {
                        return new ToResultJson(0, "250006", I18n.T("账户余额不足"));
                    }

                    //单日余额支付金额限制
                    SysArgumentsDto s = _SysArgService.GetCacheByCompID(false);
                    if (s.DailyMoneyUseLimit > 0)
                    {
                        // The day window is from today 00:00 up to but not including tomorrow
                        // 00:00, as long values compared with OrderPayment.CreateTime.
                        long startTime = Convert.ToInt64(DateTime.Now.Date.ToLongValue());
                        long endTime = Convert.ToInt64(DateTime.Now.AddDays(1).Date.ToLongValue());
                        decimal dayAmount = 0;
                        // This sums the member's payments today with PaymentCode "002" and
                        // OrderStatus 0. Example: limit 200 with 150 already paid: an order of 60
                        // gives 210 > 200 and fails with 250007, while an order of 50 reaches
                        // exactly 200 and passes.
                        List<OrderPayment> orderPaymentList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderStatus == 0
                                        && p.PaymentCode == "002" && p.MemID == memModel.Id && p.CreateTime >= startTime && p.CreateTime < endTime);
                        if (orderPaymentList.Any())
                        {
                            dayAmount = orderPaymentList.Sum(p => p.PayAmount);
                        }

                        if (dayAmount + inputDto.TotalMoney > s.DailyMoneyUseLimit)
                        {
                            return new ToResultJson(0, "250007", I18n.T("超出单人单日余额支付上限"));
                        }
                    }
                }
                else
                {
                    return new ToResultJson(0, "250008", I18n.T("未查到会员信息"));
                }
            }

            // The client's TotalMoney must equal the server's price exactly, otherwise 250009 asks
            // the user to reorder. Members get GetMemDiscountPrice with the level's
            // ClassDiscountRules; the list is empty when the rules are blank or the text "null".
            // That price is rounded to 2 decimals away from zero, then to the mall's
            // MoneyPrecision. OldMoney keeps the undiscounted goods price.
            if (memModel != null && !string.IsNullOrEmpty(memModel.Id))
            {
                inputDto.MemID = memModel.Id;
                List<ClassDiscountRulesModel> classDiscountRulesList = new List<ClassDiscountRulesModel>();
                WeChatMemCardLevelDto memlevelModel = _WxMemberService.GetWxMemberLevel(inputDto.OpenID);
                if (memlevelModel != null && !string.IsNullOrWhiteSpace(memlevelModel.ClassDiscountRules) && memlevelModel.ClassDiscountRules != "null")
                {
                    classDiscountRulesList = memlevelModel.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
                }

                GoodsInfo _GoodsInfo = _GoodsInfoService.GetByID(reservationItemModel.GoodsID, false);
                inputDto.OldMoney = _GoodsInfo.Price;
                decimal checkTotalMoney = decimal.Round(_WxMemberService.GetMemDiscountPrice(classDiscountRulesList, memlevelModel, _GoodsInfo.GoodsClass,
                    _GoodsInfo.Price, _GoodsInfo.IsDiscount, _GoodsInfo.Specials, _GoodsInfo.MinDiscount), 2, MidpointRounding.AwayFromZero);
                MallArgsDto mallArg = _SysArgService.GetMallArgs();
                checkTotalMoney = CommonUtil.Precision(checkTotalMoney, mallArg.MoneyPrecision);
                if (inputDto.TotalMoney != checkTotalMoney)
                {
                    return new ToResultJson(0, "250009", I18n.T("价格有变动，请重新下单"));
                }
            }
            else
            {
                // Without a member record the order is booked on the "0000" card. The expected
                // total is the plain goods price, rounded the same two ways.
                inputDto.MemID = _MemCard.Id;
                GoodsInfo _GoodsInfo = _GoodsInfoService.GetByID(reservationItemModel.GoodsID, false);
                inputDto.OldMoney = _GoodsInfo.Price;
                decimal checkTotalMoney = CommonUtil.Precision(decimal.Round(_GoodsInfo.Price, 2, MidpointRounding.AwayFromZero), _SysArgService.GetMallArgs().MoneyPrecision);
                if (inputDto.TotalMoney != checkTotalMoney)
                {
                    return new ToResultJson(0, "250009", I18n.T("价格有变动，请重新下单"));
                }
            }

            //判断最大单次预约数
            ReservationSettings resSettingModel = resSettingService.Get();
            // This is the per-day cap: it counts this OpenID's orders on the same ResDate that are
            // not Status 6, plus the new one. With WithMostTimes 2 and two existing orders, 3 > 2
            // rejects with 250011. The check is skipped when the setting is missing or not
            // positive, or the OpenID is blank.
            if (resSettingModel != null && resSettingModel.WithMostTimes > 0 && !string.IsNullOrWhiteSpace(inputDto.OpenID))
            {
                IQueryable<ReservationOrder> orderList = orderService.GetAll().Where(m => m.ResDate == inputDto.ResDate && m.OpenID == inputDto.OpenID && m.Status != 6);
                if (orderList != null && orderList.Count() + 1 > resSettingModel.WithMostTimes)
                {
                    return new ToResultJson(0, "250011", I18n.T("您当天的预约次数已达到最大值"));
                }
            }

            // InjectFrom copies same-named properties from the DTO, so values such as Status,
            // PaymentType and the amounts come from it where names match. The lines after it set
            // the generated Id, the item's goods name and a bill code derived from the Id.
            ReservationOrder model = new ReservationOrder();
            model.InjectFrom(inputDto);
            model.Id = IdWorker.Current.nextId();
            model.OpenID = inputDto.OpenID;
            model.GoodsName = reservationItemModel.GoodsName;
            model.BillCode = SingleNumGenerator.AutoGenerateBillCode(model.Id, BillTypeEnum.F_YYZXDZD);
            // A ResCode from GetVolumeCode is issued only when the incoming Status is 4 or 1.
            if (model.Status == 4 || model.Status == 1)
            {
                model.ResCode = _BusinessService.GetVolumeCode();
            }

            model.PushDate = 0;
            model.Create(_WorkContext.User);
            model.SetTenantId(_WorkContext.User);
            // The order is committed before the capacity check, which makes it visible to the
            // capacity query of any later booking of the same slot. RemoveCacheList and CreateLog
            // run whether or not the commit succeeded, and the log records the commit status.
            this._ReservationOrderRepository.Create(model);
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            RemoveCacheList();
            CreateLog(null, model, ActionsType.Add, I18n.T("预约订单"), "", (byte)result.status);
            if (result.status == 1)
            {
                //如果预约量大于0, 则判断当前时段的预约单量, 如已经已经大于或等于 预约量则当前预约取消
                if (reservationItemModel.AvailableTimes > 0)
                {
                    //查询服务项目+日期+时段+技师的其他预约记录，然后逐条往下判断预约量
                    string selectSql = string.Format("BEGIN;SELECT * FROM tbl_reservation_order WHERE ProjectID='{0}' AND ResDate={1} AND TimeSlot='{2}' AND `Status` IN(0,1,4) AND ID<>'{3}' AND TecID='{4}' FOR UPDATE;COMMIT;",
                        EscapeSqlValue(inputDto.ProjectID), inputDto.ResDate, EscapeSqlValue(inputDto.TimeSlot), EscapeSqlValue(model.Id), EscapeSqlValue(model.TecID));
                    // The query selects the other orders in status 0, 1 or 4 with the same item,
                    // date, time slot and technician, excluding this order. It uses FOR UPDATE
                    // inside its own BEGIN/COMMIT, and string values pass through EscapeSqlValue
                    // before being formatted in.
                    List<ReservationOrder> reservationOrders = _GarvetraWirteDapperHelper.Instance.Get<ReservationOrder>(selectSql);
                    if (reservationOrders != null && reservationOrders.Count > 0)
                    {
                        // The loop counts rows only until they reach AvailableTimes, so the slot
                        // is full once the other orders alone reach capacity. With AvailableTimes
                        // 3, two other orders leave room and this one becomes the third. Three
                        // others set nuffData and this order is cancelled.
                        int i = 0;
                        bool nuffData = false;
                        foreach (var orderModel in reservationOrders)
                        {
                            i++;
                            if (i >= reservationItemModel.AvailableTimes)
                            {
                                //已经超出预约量, 继续往下比较无意义
                                nuffData = true;
                                break;
                            }
                        }

                        if (nuffData)
                        {
                            //将当前记录改为取消预约订单，这样不会影响已经预约成功的订单。
                            model.Status = 6;
                            // Status 6 cancels only this order, leaving earlier bookings intact.
                            // Because 6 is outside 0/1/4 and excluded by the daily cap, the order
                            // no longer counts toward either limit. The extra commit persists the
                            // change before 250010 is returned.
                            this._ReservationOrderRepository.Update(model);
                            this._UnitOfWork.Commit();
                            return new ToResultJson(0, "250010", I18n.T("当前时段没有可预约次数"));
                        }
                    }
                }

                // PaymentType 1 starts an online payment. A new GUID in "N" format links the
                // request's attach and terminal_trace, the BillCode in the notify URL, and the
                // prepayment log's BillCode.
                if (model.PaymentType == 1)
                {
                    #region 微信支付

                    string cacheKey = Guid.NewGuid().ToString("N");
                    LuckJsPay jsPay = new LuckJsPay();
                    jsPay.app_id = _WorkContext.AuthorizerAppID;
                    jsPay.open_id = inputDto.OpenID;
                    // total_fee is in cents: a TotalMoney of 12.35 becomes 1235 through F0
                    // formatting of TotalMoney*100.
                    jsPay.total_fee = Convert.ToInt64((model.TotalMoney * 100).ToString("F0")).ToString();
                    jsPay.order_body = "微预约订单号：" + model.BillCode;
                    jsPay.attach = cacheKey;
                    jsPay.pay_type = "010";
                    jsPay.channel_type = comPayment.PayChannelType;
                    jsPay.merchant_no = comPayment.MerchantCode;
                    jsPay.terminal_id = comPayment.TerminalID;
                    jsPay.terminal_trace = cacheKey;
                    jsPay.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
                    jsPay.key = comPayment.SignKey;
                    jsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + cacheKey;
                    jsPay.ShopID = _WorkContext.ShopID;
                    jsPay.ShopName = _WorkContext.ShopName;
                    jsPay.CompID = _WorkContext.CompID;
                    jsPay.CompCode = _WorkContext.CompCode;

                    // orderPaymentModel is not saved through a repository here. It is serialized
                    // into the temporary order and, after a successful request, into the
                    // prepayment log.
                    OrderPayment orderPaymentModel = new OrderPayment();
                    orderPaymentModel.OrderID = model.Id;
                    orderPaymentModel.PaymentCode = jsPay.pay_type;
                    orderPaymentModel.PayAmount = model.TotalMoney;
                    orderPaymentModel.ShopID = _WorkContext.ShopID;

                    OrderTemp orderTempModel = new OrderTemp
                    {
                        CompCode = _WorkContext.CompCode,
                        CompID = _WorkContext.CompID.ToString(),
                        OrderInfoJson = orderPaymentModel.ToJson(),
                        OrderType = Convert.ToInt32(OrderType.ReservationOrder),
                        Source = Convert.ToInt32(OrderSource.MPro),//微预约
                        Key = jsPay.key,
                        Terminalid = jsPay.terminal_id,
                        MerchantNo = jsPay.merchant_no,
                        ChannelType = jsPay.channel_type,
                        TerminalTrace = jsPay.terminal_trace,
                        ShopID = _WorkContext.MShopID,
                        MasterID = _WorkContext.UID,
                        ShopMerchantCodeID = comPayment.MerchantManageID
                    };
                    // The temporary order is stored before the pay service is called, and a failed
                    // save returns its result as is.
                    ToResultJson sotRetValue = SaveOrderTemp(orderTempModel, (int)OrderType.ReservationOrder, orderTempModel.OrderInfoJson, 2);
                    if (sotRetValue.status != 1)
                    {
                        return sotRetValue;
                    }

                    // orgNo defaults to empty. It is replaced by the agent's OrgNo for this
                    // channel only when the context has an agent account and a non-blank OrgNo is
                    // found.
                    jsPay.orgNo = string.Empty;
                    //如果是代理商, 则取响应参数
                    if (!String.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
                    {
                        AgentOrgNoInfo model2 = _CompService.FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPay.channel_type);
                        if (model2 != null && !String.IsNullOrWhiteSpace(model2.OrgNo))
                        {
                            jsPay.orgNo = model2.OrgNo;
                        }
                    }

                    bool payStatus = true;
                    // A return_code of "01" is treated as success. Any other code returns status 0
                    // with 009902 and the pay service's message.
                    LuckJsPayResult jsPayResult = LuckPayUtility.JsPay(jsPay);
                    if (jsPayResult.return_code == "01")
                    {
                        //获取实际支付金额
                        MySqlDapperRepository fendelixPaymentDbHelper = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr);
                        // The payment database's quick-pay log for out_trade_no holds Ammount in
                        // cents. When a record exists and Ammount/100 differs from the temporary
                        // order's Money, the case is logged and 300916 is returned, which also
                        // skips the merchant-code count below.
                        QuickPayLog payLog = fendelixPaymentDbHelper.Single<QuickPayLog>(
                            string.Format("select * from tbl_quickpaylog where FlowNo='{0}'", EscapeSqlValue(jsPayResult.out_trade_no)));
                        if (payLog != null && decimal.Parse(payLog.Ammount) / 100 != orderTempModel.Money)
                        {
                            //实际支付金额，与在线支付金额不一致。
                            LoggerHelper.Redis(string.Format("实际支付金额与在线支付金额不一致:out_trade_no-{0};", jsPayResult.out_trade_no));
                            return new ToResultJson(0, "300916");
                        }

                        payStatus = true;
                        result.status = 1;
                        result.code = "000000";
                        // On success, data carries the pay result and the order Id back to the
                        // client.
                        result.data = new { result = jsPayResult, id = model.Id };

                        // The prepayment log and the updated temporary order both record
                        // out_trade_no. PayContent is set to it before the payment is serialized
                        // again.
                        PrePaymentLog preLogModel = new PrePaymentLog();
                        preLogModel.CompID = _WorkContext.CompID;
                        preLogModel.OutTradeNo = jsPayResult.out_trade_no;
                        preLogModel.BillCode = cacheKey;
                        if (memModel != null && !string.IsNullOrWhiteSpace(memModel.Id))
                        {
                            preLogModel.MemID = memModel.Id;
                        }

                        preLogModel.BillType = (byte)PrePaymentLogDataType.Reservation;
                        preLogModel.OpenID = inputDto.OpenID;
                        preLogModel.PayMoney = inputDto.TotalMoney.ToString();
                        orderPaymentModel.PayContent = jsPayResult.out_trade_no;
                        preLogModel.Detail = orderPaymentModel.ToJson();
                        _CompService.SetPrePaymentLog(preLogModel);

                        //将订单暂存表加上预支付订单
                        orderTempModel.OutTradeNo = preLogModel.OutTradeNo;
                        orderTempModel.PayType = jsPayResult.pay_type;
                        orderTempModel.OrderInfoJson = orderPaymentModel.ToJson();
                        OrderTempService ots = new OrderTempService(_WorkContext);
                        ots.UpdateOrderTemp(orderTempModel);

                    }
                    else
                    {
                        payStatus = false;
                        result.status = 0;
                        result.code = "009902";
                        result.msg = jsPayResult.return_msg;
                        try
                        {
                            // After a failed request the temporary order is deleted. A failed
                            // delete or an exception is only logged, so the 009902 result is still
                            // returned.
                            ToResultJson deltResult = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTempModel.Id, 0);
                            if (deltResult.status != 1)
                            {
                                LoggerHelper.Redis("微预约微信支付--发起支付失败，删除临时订单失败:" + deltResult.msg);
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Error("微预约微信支付--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                        }
                    }

                    //记录商户号分流次数
                    new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(usableMerchantCodeDto, (int)OrderType.ReservationOrder, payStatus);
                    #endregion

                    // The merchant-code usage count above is recorded with payStatus on both
                    // success and failure before the payment result is returned.
                    return result;
                }
                else if (model.PaymentType == 2)
                {
                    #region 余额支付
                    // Balance payment puts three writes into one commit: a MoneyLog, the reduced
                    // account, and an OrderPayment with code "002", the code the daily limit sums.
                    // Example: a balance of 100 and a total of 30 give StartMoney 100, ChangeMoney
                    // -30 and EndMoney 70.
                    MemberAccountService _MemberAccountService = new MemberAccountService(_WorkContext);
                    MemberAccount _MemberAccountModel = _MemberAccountService.GetByMemID(memModel.Id);
                    MoneyLog _MoneyLogModel = new MoneyLog
                    {
                        Id = IdWorker.Current.nextId(),
                        BillCode = model.BillCode,
                        MemID = memModel.Id,
                        StartMoney = _MemberAccountModel.Money,
                        ChangeMoney = model.TotalMoney * -1m,
                        EndMoney = _MemberAccountModel.Money - model.TotalMoney,
                        ChangeType = (int)BillTypeEnum.F_YYZXDZD,
                        ChangeInfo = "预约" + model.ResDate.ToString() + " " + model.TimeSlot + "，" + reservationItemModel.GoodsName,
                        ShopID = _WorkContext.ShopID
                    };
                    _MoneyLogModel.Create(_WorkContext.User);
                    _MoneyLogModel.SetTenantId(_WorkContext.User);
                    _MoneyLogRepository.Create(_MoneyLogModel);

                    //减消费者账户余额
                    _MemberAccountModel.Money = _MemberAccountModel.Money - model.TotalMoney;
                    this._MemberAccountRepository.Update(_MemberAccountModel);

                    //插入支付方式表
                    OrderPayment paymentModel = new OrderPayment();
                    paymentModel.Id = IdWorker.Current.nextId();
                    paymentModel.OrderID = model.Id;
                    paymentModel.PaymentCode = "002";
                    paymentModel.PayAmount = model.TotalMoney;
                    paymentModel.PayContent = "";
                    paymentModel.OrderType = (int)OrderType.ReservationOrder;
                    paymentModel.OrderStatus = (int)OrderStatus.Succ;
                    paymentModel.ShopID = _WorkContext.ShopID;
                    paymentModel.MemID = memModel.Id;
                    paymentModel.Create(_WorkContext.User);
                    paymentModel.SetTenantId(_WorkContext.User);
                    _OrderPaymentRepository.Create(paymentModel);
                    // The quick-pay record is updated and the message sent only when this commit
                    // succeeds; otherwise 009902 is returned.
                    result.status = this._UnitOfWork.Commit() ? 1 : 0;

                    if (result.status == 1)
                    {
                        new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(model.Id, model.BillCode, (int)OrderType.ReservationOrder, model.Source);
                        this.SendMsg(model, tecModel.NickName, memModel);
                        return new ToResultJson(1, "000000", I18n.T("预约成功"), model.Id);
                    }
                    else
                    {
                        return new ToResultJson(0, "009902", I18n.T("预约失败"));
                    }
                    #endregion
                }
                else
                {
                    // Any other PaymentType has no payment step here, so the message is sent and
                    // the booking is reported as successful.
                    this.SendMsg(model, tecModel.NickName, memModel);
                    return new ToResultJson(1, "000000", I18n.T("预约成功"), model.Id);
                }
            }
            else
            {
                // This branch is reached when the first commit of the order fails.
                return new ToResultJson(0, "009902", I18n.T("预约失败"));
            }
        }

        /// <summary>
        /// 【店员】创建预约订单
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson CashierCreate(ReservationOrderDto inputDto)
        {
            // CashierCreate runs none of Create's checks on item state, time, technician, price,
            // capacity or daily limits. It books on the "0000" card at the item's Price, with cash
            // payment, cashier source and Status 1, and it always issues a ResCode.
            ToResultJson result = new ToResultJson();
            ReservationItemService itemService = new ReservationItemService(_WorkContext);
            BusinessService _BusinessService = new BusinessService(_WorkContext);
            ReservationTechnicianService tecService = new ReservationTechnicianService(_WorkContext);
            ReservationSettingsService resSettingService = new ReservationSettingsService(_WorkContext);

            ReservationItem reservationItemModel = itemService.GetByID(inputDto.ProjectID);
            MemCard _MemCard = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            //提交预约订单
            ReservationOrder model = new ReservationOrder();
            model.InjectFrom(inputDto);
            model.Id = IdWorker.Current.nextId();
            model.GoodsName = reservationItemModel.GoodsName;
            model.OldMoney = reservationItemModel.Price;
            model.TotalMoney = reservationItemModel.Price;
            model.MemID = _MemCard.Id;
            model.OpenID = "";
            model.Source = (int)OrderSource.ST;//来源于收银台
            model.PaymentType = (int)PaymentTypeEnum.XJZF;//现金支付
            model.BillCode = SingleNumGenerator.AutoGenerateBillCode(model.Id, BillTypeEnum.F_YYZXDZD);
            model.Status = 1;//预约成功
            model.ResCode = _BusinessService.GetVolumeCode();

            model.PushDate = 0;
            model.Create(_WorkContext.User);
            model.SetTenantId(_WorkContext.User);
            _ReservationOrderRepository.Create(model);
            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Add, I18n.T("预约订单"), "", (byte)result.status);
            if (result.status == 1)
            {
                // Unlike Create, the cache is cleared only after a successful commit, and SendMsg
                // receives no member.
                RemoveCacheList();
                ReservationTechnician tecModel = tecService.GetByID(model.TecID);
                this.SendMsg(model, tecModel.NickName, null);
                return new ToResultJson(1, "000000", I18n.T("预约成功"), model.Id);
            }
            else
            {
                return new ToResultJson(0, "009902", I18n.T("预约失败"));
            }
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            // Null becomes an empty string. Otherwise backslashes and single quotes are each
            // doubled, so it's becomes it''s, keeping the value inside a quoted SQL literal.
            if (value == null)
            {
                return string.Empty;
            }
            return value.ToString().Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
