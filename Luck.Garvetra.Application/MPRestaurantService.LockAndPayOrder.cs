/*
 * Handles the mini-program scan-to-order flow for restaurant orders: it locks and unlocks the
 * group of order rows that share a UnionOrderId while dishes are added, starts a mini-program
 * payment through LuckPayUtility.MiniPay, and checks a member card password. The lock methods
 * change Status and OrderOpenID on every row of the group whose Status is 0 or 1, then commit
 * through _UnitOfWork. The payment methods read that same lock (Status 1 with its OrderOpenID) to
 * refuse payment by a different openId. Both payment methods build the gateway request from the
 * shop's merchant-code configuration, use a fresh GUID as the local trade number, save a
 * PrePaymentLog on success and record the outcome against the merchant code.
 * SaveRestaurantPayOrderLogTemp also saves an OrderTemp before calling the gateway and deletes it
 * when the gateway refuses.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class MPRestaurantService : BusinessService
    {

        /// <summary>
        /// 后台或小程序：锁定 加菜单：菜品操作之前必须锁定，操作完成后解锁
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="openId"></param>
        /// <returns></returns>
        public ToResultJson LockRestaurantAddFoodOrder(string orderId, string openId,int IsxforderId=0)
        {
            // IsxforderId selects the lookup: 1 treats orderId as the OrderId of a group head row,
            // meaning one whose Id equals its UnionOrderId. Any other value treats orderId as the
            // row Id.
            RestaurantOrderLog orderInfo = null;
            if(IsxforderId == 1)
            {
                orderInfo = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderId == orderId && p.Id==p.UnionOrderId);
            } else
            {
                orderInfo = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            }
            
            // A row with a blank Id is handled like a missing row and gives 990061.
            if (orderInfo == null || string.IsNullOrWhiteSpace(orderInfo.Id))
            {
                return new ToResultJson(0, "990061");
            }

            //订单为扫码点餐状态的才锁，其他点餐方式没有加菜操作，不需要锁 

            if (orderInfo.OrderFlag != 2)
            {
                // Orders whose OrderFlag is not 2 are reported as locked successfully, with no
                // change to the database.
                return new ToResultJson(1, "000000");
            }

            //供应商确认成功，不能操作
            if (orderInfo.Status == 4)
            {
                // Status 4 is tested before the general Status > 1 test, so it yields 500015
                // instead of 500016.
                return new ToResultJson(0, "500015");
            }

            //已提交厨房，不能操作
            if (orderInfo.Status > 1)
            {
                // A Status of 2 or 3, or above 4, stops here with 500016.
                return new ToResultJson(0, "500016");
            }

            //如果是已经锁定状态，判断是不是同一个人锁定的
            if (orderInfo.Status == 1)
            {
                // A second lock by the same openId returns success and leaves the rows as they
                // are; any other openId gets 500014.
                if (openId != orderInfo.OrderOpenID)
                {
                    return new ToResultJson(0, "500014");
                }
                return new ToResultJson(1, "000000");
            }

            // Only Status 0 reaches this point. Every row sharing the UnionOrderId is locked
            // together, so locking one order also locks the rest of its group.
            var orderList = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.UnionOrderId == orderInfo.UnionOrderId);
            if (orderList != null)
            {
                foreach (var item in orderList)
                {
                    if (item.Status > 1)
                    {
                        continue;
                    }
                    // Each row at Status 0 or 1 gets Status 1 and this openId, including a group
                    // row that is already at 1; rows past Status 1 keep their values.
                    item.Status = 1;
                    item.OrderOpenID = openId;
                    _RestaurantOrderLogRepository.Update(item);
                }

            }

            // All row updates are committed in one call; if Commit does not return true, the
            // caller receives 009902.
            if (_UnitOfWork.Commit() != true)
            {
                return new ToResultJson(0, "009902");
            }

            return new ToResultJson(1, "000000");
        }


        /// <summary>
        /// 后台或小程序：解锁 加菜单：
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson UnLockRestaurantAddFoodOrder(string orderId,int IsxforderId=0)
        {
            // IsxforderId selects the lookup: 1 works as in the lock method, 2 treats orderId as a
            // RoomInfo Id, and any other value treats orderId as the row Id.
            RestaurantOrderLog orderInfo = null;
            if(IsxforderId == 1)
            {
                orderInfo = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderId == orderId && p.Id==p.UnionOrderId);
            } else if(IsxforderId == 2)
            {
                //根据房台ID获取订单信息
                RoomInfo roomInfo = _RoomInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == orderId);
                if (roomInfo == null || string.IsNullOrWhiteSpace(roomInfo.Id))
                {
                    return new ToResultJson(0, "009905", "房台信息不存在");
                }
                // For the room case, only a head row (Id equal to UnionOrderId) in the current
                // shop qualifies. It must have OrderFlag 2, Status 0 or 1, and a RestaurantStatus
                // other than 3 or 4.
                orderInfo = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.RoomID == roomInfo.Id &&
                p.OrderFlag == 2 && p.UnionOrderId== p.Id && (p.Status == 0 || p.Status == 1) && p.RestaurantStatus != 3 && p.RestaurantStatus != 4 );
            } else
            {
                orderInfo = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            }            

            // A missing row or a row with a blank Id gives 990061.
            if (orderInfo == null || string.IsNullOrWhiteSpace(orderInfo.Id))
            {
                return new ToResultJson(0, "990061");
            }

            //订单为扫码点餐状态的才最终确认，其他点餐方式直接点菜到厨房
            if (orderInfo.OrderFlag == 2)
            {
                //可以取消订单解锁操作
                var orderList = _RestaurantOrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.UnionOrderId == orderInfo.UnionOrderId);
                // No openId is compared with OrderOpenID here. Rows at Status 0 or 1 return to
                // Status 0 with an empty OrderOpenID, and rows past Status 1 are left untouched.
                if (orderList != null)
                {
                    foreach (var item in orderList)
                    {
                        if (item.Status > 1)
                        {
                            continue;
                        }
                        item.Status = 0;
                        item.OrderOpenID = "";
                        _RestaurantOrderLogRepository.Update(item);
                    }
                }

                // A failed commit returns 009902, so the group may still be recorded as locked.
                if (_UnitOfWork.Commit() != true)
                {
                    return new ToResultJson(0, "009902");
                }
            }
            // Orders with any other OrderFlag skip the update and the commit and still return
            // success.
            return new ToResultJson(1, "000000");
        }



        /// <summary>
        /// 保存支付前订单 餐厅小程序扫码点餐支付
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SaveRestaurantPayOrderLog(MPRestaurantMiniPayInputDto dto)
        {
            // Starts with status 0 and an empty code; the expired-member branch fills in code and
            // msg on this object and returns it.
            ToResultJson resuJson = new ToResultJson(0, "");


            //支付详情
            string payDetail = JsonConvert.SerializeObject(dto.PayDetail);

            //参数准备
            string openId = dto.OpenID;
            string appId = dto.AppID;
            string paymoney = dto.PayMoney;
            string billCode = dto.PayDetail.Order.BillCode;
            // A new 32-character hex GUID (format N) is the local trade number for this payment.
            // It is sent as attach, as terminal_trace and as BillCode in notify_url, and it is
            // stored as the PrePaymentLog BillCode, which ties those values together.
            string outTradeNo = Guid.NewGuid().ToString("N");
            //企业支付信息
            CompPaymentDto paymentDto = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);// 获取企业支付配置信息

            //单据信息
            RestaurantOrderLog orderLog = _RestaurantOrderLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.BillCode == billCode);
            // The order must exist for the current company, shop and BillCode. When it is a
            // scan-to-order row under lock (OrderFlag 2, Status 1), only the openId holding the
            // lock may pay; any other openId gets 500014.
            if (orderLog != null && !string.IsNullOrWhiteSpace(orderLog.Id))
            {
                if (orderLog.OrderFlag == 2 && orderLog.Status == 1)
                {
                    if (dto.OpenID != orderLog.OrderOpenID)
                    {
                        return new ToResultJson(0, "500014");
                    }
                }
            }
            else
            {
                return new ToResultJson(0, "009905", "单据信息不存在");
            }

            string signkey = "";
            string terminalid = "";
            string merchantno = "";
            string channeltype = "";

            //查找门店配置的子商户支付信息
            ShopMerchantCodeService shopBll = new ShopMerchantCodeService(_WorkContext);
            // Payment credentials come from the shop's merchant-code configuration for
            // WxMicroMall; a status other than 1 stops here with the service's message under
            // 009901.
            ShopMerchantCodePayOutDto outDto = shopBll.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)ERestaurantStorageType.WxMicroMall, false);
            if (outDto.status != 1)
            {
                return new ToResultJson(0, "009901", outDto.msg); // 尚未配置门店支付参数
            }
            signkey = outDto.PaySignKey;
            terminalid = outDto.PayTerminalID;
            merchantno = outDto.PayMerchantCode;
            channeltype = outDto.PayChannelType;
            string ShopMerchantCodeID = outDto.ShopMerchantCodeID;


            string memId = string.Empty;
            string cardNo = string.Empty;
            // When no member record exists for this openId and AppID, the company's card with
            // CardID "0000" supplies memId and cardNo.
            WeChatMemCardDto memInfo1 = new WxMemberService(_WorkContext).GetPersonalInfo(openId, appId);
            if (memInfo1 == null) //非会员消费
            {
                MemCard homeCard = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);//获取会员默认卡信息
                memId = homeCard.Id;
                cardNo = homeCard.CardID;
            }
            else
            {
                //会员已过期
                if (memInfo1.PassDate != 0 && memInfo1.PassDate < DateTime.Now.ToShortValue())
                {
                    // A PassDate of 0 is never treated as expired; any other value is compared
                    // with the current date in the form produced by ToShortValue. An expired
                    // member gets 300137 with status 0.
                    resuJson.code = "300137";
                    resuJson.msg = "会员已过期";
                    return resuJson;
                }
                memId = memInfo1.Id;
                cardNo = memInfo1.CardID;
            }


            //与QuickServices支付服务只传回outtrandno 参数区分 商户参数
            LuckJsPay jsPayParam = new LuckJsPay();
            jsPayParam.app_id = appId;
            jsPayParam.open_id = openId;
            // The amount is sent in hundredths with no decimal point. For example, PayMoney
            // "12.34" becomes 1234.00, formats as "1234", and is parsed as Int64 before going back
            // to a string. A non-numeric PayMoney makes decimal.Parse throw.
            jsPayParam.total_fee = Int64.Parse((decimal.Parse(paymoney) * 100).ToString("F0")).ToString();//这里不能有小数点
            jsPayParam.order_body = "小程序扫码点餐消费支付，会员卡号：" + cardNo;
            jsPayParam.attach = outTradeNo;//取别人的订单没啥用，放置自己的订单号
            jsPayParam.pay_type = "010";//微信小程序
            jsPayParam.channel_type = channeltype;//商户所接通的支付通道
            jsPayParam.merchant_no = merchantno;// 商户号
            jsPayParam.terminal_id = terminalid;//终端号
            jsPayParam.terminal_trace = outTradeNo;
            jsPayParam.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            jsPayParam.key = signkey;
            // The notify URL carries the company code and the local GUID, not the order's own
            // BillCode.
            jsPayParam.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + outTradeNo;//通知地址
            jsPayParam.ShopID = _WorkContext.ShopID;
            jsPayParam.ShopName = _WorkContext.ShopName;
            jsPayParam.CompID = _WorkContext.CompID;
            jsPayParam.CompCode = _WorkContext.CompCode;
            if (jsPayParam.channel_type == "01")
            {
                jsPayParam.food_order_type = "qr_order";//易生支付餐厅二维码订单标识
            }
            jsPayParam.orgNo = string.Empty;

            // When the context has an agent account, the agent's OrgNo for this channel type
            // replaces the empty orgNo; a missing or blank OrgNo leaves it empty.
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                AgentOrgNoInfo agentInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPayParam.channel_type);
                if (agentInfo != null && !string.IsNullOrWhiteSpace(agentInfo.OrgNo))
                {
                    jsPayParam.orgNo = agentInfo.OrgNo;
                }
            }


            bool curFlag = true;


            // The lines above only prepare data; this is the one request to the payment gateway,
            // and a return_code of "01" is taken as success.
            LuckJsPayResult payResult = LuckPayUtility.MiniPay(jsPayParam);

            if (payResult.return_code == "01")
            {
                //保存微信预支付订单
                curFlag = true;
                resuJson.status = 1;
                resuJson.code = "000000";
                resuJson.data = payResult;

                PrePaymentLog preLog = new PrePaymentLog();
                preLog.CompID = _WorkContext.CompID;
                // OutTradeNo stores the gateway's trade number and BillCode stores the local GUID,
                // so the log holds both identifiers.
                preLog.OutTradeNo = payResult.out_trade_no;
                preLog.BillCode = outTradeNo;
                preLog.MemID = memId;
                preLog.OpenID = openId;
                preLog.PayMoney = paymoney;
                preLog.Detail = payDetail;
                preLog.BillType = (int)ERestaurantStorageType.WxMicroMall;//餐厅小程序扫码点餐支付
                new CompService().SetPrePaymentLog(preLog);
            }
            else
            {
                //保存支付错误日志
                curFlag = false;
                // On failure the gateway's return_msg goes to the caller under code 999999, and no
                // PrePaymentLog is written.
                resuJson.status = 0;
                resuJson.code = "999999";
                resuJson.msg = payResult.return_msg;
            }
            //统计
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(outDto, (int)ERestaurantStorageType.WxMicroMall, curFlag);

            // The merchant-code statistics call above runs after both branches. The early returns
            // before MiniPay never reach it.
            return resuJson;
        }


        /// <summary>
        /// 订单临时表
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SaveRestaurantPayOrderLogTemp(MPRestaurantMiniPayInputDto dto)
        {
            ToResultJson resuJson = new ToResultJson(0, "");
            //支付详情
            string payDetail = JsonConvert.SerializeObject(dto.PayDetail);

            //参数准备
            string openId = dto.OpenID;
            string appId = dto.AppID;
            string paymoney = dto.PayMoney;
            string billCode = dto.PayDetail.Order.BillCode;
            string outTradeNo = Guid.NewGuid().ToString("N");
            //企业支付信息
            CompPaymentDto paymentDto = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);// 获取企业支付配置信息
            // The company-level payment settings are read first. A shop configuration with status
            // 1 then overwrites all of them, and any other status returns 009901, so the gateway
            // always receives the shop values.
            string signkey = paymentDto.SignKey;
            string terminalid = paymentDto.TerminalID;
            string merchantno = paymentDto.MerchantCode;
            string channeltype = "";
            //查找门店配置的子商户支付信息
            ShopMerchantCodeService shopBll = new ShopMerchantCodeService(_WorkContext);
            ShopMerchantCodePayOutDto outDto = shopBll.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)ERestaurantStorageType.WxMicroMall, false);
            if (outDto.status != 1)
            {
                return new ToResultJson(0, "009901", outDto.msg); // 尚未配置门店支付参数
            }
            signkey = outDto.PaySignKey;
            terminalid = outDto.PayTerminalID;
            merchantno = outDto.PayMerchantCode;
            channeltype = outDto.PayChannelType;
            string ShopMerchantCodeID = outDto.ShopMerchantCodeID;

            // An empty merchant number (300012) or sign key (300013) ends the call with status 0
            // before any order or member lookup.
            if (string.IsNullOrEmpty(merchantno))
            {
                resuJson.code = "300012";
                resuJson.msg = "企业未配置支付商户号";
                return resuJson;
            }
            if (string.IsNullOrEmpty(signkey))
            {
                resuJson.code = "300013";
                resuJson.msg = "企业未配置支付密钥";
                return resuJson;
            }


            //单据信息
            RestaurantOrderLog orderLog = _RestaurantOrderLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.BillCode == billCode);
            if (orderLog != null && !string.IsNullOrWhiteSpace(orderLog.Id))
            {
                // This check also refuses rows already past Status 1 with 500016. For OrderFlag 0
                // or 1 that is the only rule; for OrderFlag 2 the lock-owner rule is tested first.
                // Other OrderFlag values pass without a status check.
                if (orderLog.OrderFlag == 0 || orderLog.OrderFlag == 1)
                {
                    if (orderLog.Status > 1)
                    {
                        return new ToResultJson(0, "500016");//已提交厨房，不能操作
                    }
                }
                else if (orderLog.OrderFlag == 2)
                {
                    if (orderLog.Status == 1 && dto.OpenID != orderLog.OrderOpenID)
                    {
                        return new ToResultJson(0, "500014");//加菜单正在操作中
                    }
                    if (orderLog.Status > 1)
                    {
                        return new ToResultJson(0, "500016");//已提交厨房，不能操作
                    }
                }

            }
            else
            {
                return new ToResultJson(0, "009905", "单据信息不存在");
            }

            string memId = string.Empty;
            string cardNo = string.Empty;
            WeChatMemCardDto memInfo1 = new WxMemberService(_WorkContext).GetPersonalInfo(openId, appId);
            // No membership expiry check is made here; non-members fall back to the "0000" card,
            // as in SaveRestaurantPayOrderLog.
            if (memInfo1 == null) //非会员消费
            {
                MemCard homeCard = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);//获取会员默认卡信息
                memId = homeCard.Id;
                cardNo = homeCard.CardID;
            }
            else
            {
                memId = memInfo1.Id;
                cardNo = memInfo1.CardID;
            }


            //与QuickServices支付服务只传回outtrandno 参数区分 商户参数
            LuckJsPay jsPayParam = new LuckJsPay();
            jsPayParam.app_id = appId;
            jsPayParam.open_id = openId;
            // Uses the same hundredths conversion as SaveRestaurantPayOrderLog, so "12.34" is sent
            // as "1234".
            jsPayParam.total_fee = Int64.Parse((decimal.Parse(paymoney) * 100).ToString("F0")).ToString();//这里不能有小数点
            jsPayParam.order_body = "小程序扫码点餐消费支付，会员卡号：" + cardNo;
            jsPayParam.attach = outTradeNo;//取别人的订单没啥用，放置自己的订单号
            jsPayParam.pay_type = "010";//微信小程序
            jsPayParam.channel_type = channeltype;//商户所接通的支付通道
            jsPayParam.merchant_no = merchantno;// 商户号
            jsPayParam.terminal_id = terminalid;//终端号
            jsPayParam.terminal_trace = outTradeNo;
            jsPayParam.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            jsPayParam.key = signkey;
            jsPayParam.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + outTradeNo;//通知地址
            jsPayParam.ShopID = _WorkContext.ShopID;
            jsPayParam.ShopName = _WorkContext.ShopName;
            jsPayParam.CompID = _WorkContext.CompID;
            jsPayParam.CompCode = _WorkContext.CompCode;

            //保存临时订单

            OrderTemp orderTempModel = new OrderTemp();
            // The OrderTemp keeps the gateway credentials and the local trade number together with
            // the order's BillCode, the shop, the current UID and the merchant code Id.
            orderTempModel.Key = jsPayParam.key;
            orderTempModel.Terminalid = jsPayParam.terminal_id;
            orderTempModel.MerchantNo = jsPayParam.merchant_no;
            orderTempModel.ChannelType = jsPayParam.channel_type;
            orderTempModel.TerminalTrace = jsPayParam.terminal_trace;
            orderTempModel.BillCode = billCode;
            orderTempModel.ShopID = _WorkContext.ShopID;
            orderTempModel.MasterID = _WorkContext.UID;
            orderTempModel.ShopMerchantCodeID = ShopMerchantCodeID;


            // The temp order is saved before the gateway call. If SaveOrderTemp returns a status
            // other than 1, its result goes back to the caller unchanged and no payment is
            // started.
            ToResultJson saveTemJson = SaveOrderTemp(orderTempModel, (int)ERestaurantStorageType.WxMicroMall, payDetail, 2, true, 0);

            if (saveTemJson.status != 1)
            {
                return saveTemJson;
            }

            if (jsPayParam.channel_type == "01")
            {
                jsPayParam.food_order_type = "qr_order";//易生支付餐厅二维码订单标识
            }
            jsPayParam.orgNo = string.Empty;

            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                AgentOrgNoInfo agentInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPayParam.channel_type);
                if (agentInfo != null && !string.IsNullOrWhiteSpace(agentInfo.OrgNo))
                {
                    jsPayParam.orgNo = agentInfo.OrgNo;
                }
            }


            bool curFlag = true;

            LuckJsPayResult payResult = LuckPayUtility.MiniPay(jsPayParam); 

            if (payResult.return_code == "01")
            {
                // On success, the gateway's flow record is read from tbl_quickpaylog in the
                // payment database by out_trade_no; when no record is found, the amount check is
                // skipped.
                QuickPayLog payLogModel = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr)
                     .Single<QuickPayLog>("select * from tbl_quickpaylog where FlowNo=@FlowNo", new { FlowNo = payResult.out_trade_no });

                if (payLogModel != null)
                {
                    // Ammount is in hundredths, so "1234" becomes 12.34 before it is compared with
                    // the temp order's Money. A mismatch is logged and returns 300916 at once,
                    // which skips the pre-payment log, the temp-order update and the statistics
                    // call.
                    if ((decimal.Parse(payLogModel.Ammount) / 100) != orderTempModel.Money)
                    {
                        LoggerHelper.Redis($"实际支付金额与在线支付金额不一致:out_trade_no-{payResult.out_trade_no};");
                        return new ToResultJson(0, "300916");
                    }
                }

                //保存微信预支付订单
                curFlag = true;
                resuJson.status = 1;
                resuJson.code = "000000";
                resuJson.data = payResult;

                PrePaymentLog preLog = new PrePaymentLog();
                preLog.CompID = _WorkContext.CompID;
                preLog.OutTradeNo = payResult.out_trade_no;
                preLog.BillCode = outTradeNo;//临时订单支付id
                preLog.MemID = memId;
                preLog.OpenID = openId;
                preLog.PayMoney = paymoney;
                preLog.Detail = payDetail;
                preLog.BillType = (int)ERestaurantStorageType.WxMicroMall;//小程序扫码点餐支付
                new CompService().SetPrePaymentLog(preLog);

                //更新临时订单中支付返回值
                orderTempModel.OutTradeNo = preLog.OutTradeNo;
                orderTempModel.PayType = payResult.pay_type;
                new OrderTempService(_WorkContext).UpdateOrderTemp(orderTempModel);

            }
            else
            {
                //保存支付错误日志
                curFlag = false;
                resuJson.status = 0;
                resuJson.code = "999999";
                resuJson.msg = payResult.return_msg;

                // On gateway failure, the temp order saved above is deleted. A failed or throwing
                // delete is only logged, so the caller still receives the gateway's return_msg
                // under 999999.
                try
                {
                    #region 删除订单
                    ToResultJson deleteTemJson = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTempModel.Id, 0);
                    if (deleteTemJson.status != 1)
                    {
                        LoggerHelper.Redis("SaveRestaurantPayOrderLogTemp--发起支付失败，删除临时订单失败:" + deleteTemJson.msg);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("SaveRestaurantPayOrderLogTemp--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                }
            }
            //统计
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(outDto, (int)ERestaurantStorageType.WxMicroMall, curFlag);

            return resuJson;
        }


        /// <summary>
        /// 小程序验证会员密码
        /// </summary>
        /// <param name="memId"></param>
        /// <param name="mempwd"></param>
        /// <returns></returns>
        public ToResultJson RestaurantPayCheckMemberPwd(string memId, string mempwd)
        {
            // memId is the MemCard row Id, and the lookup is limited to the current company.
            MemCard homeCard = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == memId);//获取会员默认卡信息
            if (homeCard == null || string.IsNullOrWhiteSpace(homeCard.Id))
            {
                return new ToResultJson(0, "009905", "会员信息不存在");
            }

            // The stored PassWord is compared with the MD5 of the entered password using
            // case-sensitive string equality, so both must use the same hex letter case. A
            // mismatch returns 990010.
            if (!homeCard.PassWord.Equals(SecureHelper.MD5(mempwd)))
            {
                return new ToResultJson(0, "990010", "密码错误");
            }

            return new ToResultJson(1, "000000", "密码正确");
        }
    }
}
