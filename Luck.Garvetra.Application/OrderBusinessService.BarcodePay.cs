/*
 * Handles merchant-scanned barcode payments. It classifies the customer's payment code, rejects a
 * repeat of the same request within 30 seconds using a cache key, and checks the installment
 * options. It then resolves the shop's merchant account, saves a pending temp order and calls
 * LuckPayUtility.ComboBarcodePay. Depending on the gateway's answer, it marks that order paid,
 * stores its trade number or revokes it. It also builds receipt data for each order type and reads
 * temp orders from the table named by an app setting, escaping the trade number it puts into the
 * SQL text.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class OrderBusinessService : BusinessService
    {
        /// <summary>
        /// Static initializer, so the setting is read once when the class is first used; the value
        /// is placed as a table name into the SQL text of both temp-order queries.
        /// </summary>
        private static String OnlinePayTodoOrder = Configs.AppSettingsValue("OnlinePayTodoOrder", "OnlinePayTodoOrder");//线上支付门店临时订单标识配置

        /// <summary>
        /// Returns status 1 with the gateway trade number in data when the payment succeeded or its
        /// result is unclear. Every response that reaches the temp-order step carries the order's
        /// BuyerID in extend, which the caller can use to query the payment later.
        /// </summary>
        public ToResultJson OnlinePrePayByBarcodePay(OnlinePayTempOrderDto inputDto)
        {
            // The 901 to 910 change happens before anything else reads OrderType, so the temp
            // order, the merchant lookup and the receipt switch (case 910) all see 910.
            if (inputDto.OrderType == 901)
            {
                inputDto.OrderType = 910;
            }
            String memCardCode = string.Empty;//会员卡
            // The member must belong to the current company and not be deleted. Only when the card
            // ID differs from "0000" does the member's mobile go into order_body; otherwise the
            // body ends after the colon.
            var mm = _MemCardRepository.Single(p => p.Id == inputDto.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
            if (mm != null && mm.CardID != "0000")
            {
                memCardCode = mm.Mobile;
            }
            //根据授权码判断支付方式
            String payType = this.GetPayTypeByPayCode(inputDto.AuthNo);
            // "-1" means GetPayTypeByPayCode did not recognise the prefix and length combination.
            if (payType == "-1")
            {
                return new ToResultJson(0, "990119", "付款码无效");
            }

            CompPaymentDto compPayInfo = new Luck.Server.Application.CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            ToResultJson rt = new ToResultJson(1, "000000", "成功");
            ToResultJson resultJson = new ToResultJson();
            //防止连点发起扫码收银
            String redisKey = SecureHelper.MD532(JsonConvert.SerializeObject(inputDto));
            if (!LuckCache.CacheInstance.StringExist(redisKey))
            {
                LuckCache.CacheInstance.StringSet(redisKey, "1", DateTime.Now.AddSeconds(30)); //设置30秒过期
            }
            else
            {
                resultJson.status = 0;
                resultJson.code = "990114";
                resultJson.msg = "频繁操作，请稍后重试";
                return resultJson;
            }
            bool isFenQiPay = false;
            if (!String.IsNullOrWhiteSpace(inputDto.FenQiNum))
            {
                isFenQiPay = true;
            }
            // Installments pass only when the company channel is "01", IsEnablePayFenQi is 1 and
            // the code is Alipay ("020"). For example, a WeChat code with FenQiNum "3" on channel
            // "01" is rejected as an invalid code.
            if (isFenQiPay)
            {
                if (compPayInfo.PayChannelType == "01")
                {
                    if (compPayInfo.IsEnablePayFenQi != 1)
                    {
                        return new ToResultJson(0, "990119");
                    }
                    if (payType != "020")
                    {
                        return new ToResultJson(0, "990119", "付款码无效");
                    }
                }
                else
                {
                    return new ToResultJson(0, "990119", "当前支付渠道不支持花呗分期");
                }
            }
            // BuyerID is a fresh hyphen-free GUID that is also sent as terminal_trace. State 0
            // marks the order as pending, which is the state GetTodoOrder filters on.
            var order = new TodoOrder
            {
                Id = IdWorker.Current.nextId(false),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = _WorkContext.ShopID,
                OrderType = inputDto.OrderType,
                BuyerID = Guid.NewGuid().ToString("N"),
                State = 0,
                ErrorMsg = "",
                OrderInfoJson = JsonConvert.SerializeObject(inputDto.Data),
                Amount = inputDto.PayMoney,
                Source = 1, //扫码
                MemID = inputDto.MemID,
                CreateTime = DateTime.Now.ToLongValue()
            };
            // For order type 27 the whole input is stored instead of only its Data part.
            if (order.OrderType == 27)
            {
                order.OrderInfoJson = JsonConvert.SerializeObject(inputDto);
            }
            //根据支付方式，查询商户号,因为要兼容欢乐扫支付，花呗支付，条码支付使用花呗商户号，暂时如此处理
            ShopMerchantCodeService shopMerchantCodeService = new ShopMerchantCodeService(_WorkContext);
            // The merchant account depends on the order type and the installment flag. The signing
            // key, terminal, merchant number and channel all come from this result and not from
            // compPayInfo.
            var merchantCodeDto = shopMerchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, order.OrderType, isFenQiPay);
            if (merchantCodeDto.status != 1)
            {
                return new ToResultJson(0, "009901", merchantCodeDto.msg);
            }
            order.SignKey = merchantCodeDto.PaySignKey;
            order.TerminalId = merchantCodeDto.PayTerminalID;
            order.MerchantNo = merchantCodeDto.PayMerchantCode;
            order.ChannelType = merchantCodeDto.PayChannelType;
            order.ShopMerchantCodeID = merchantCodeDto.ShopMerchantCodeID;
            order.PayType = payType;

            //京东返回需要使用
            JDPayExtraInfo jdExtraInfo = new JDPayExtraInfo();
            // JD extra info is filled only for channel "18", with the version falling back to
            // "NK_v8" when the company's version record has no identification. For other channels
            // the empty object is still serialized into extraInfo.
            if (merchantCodeDto.PayChannelType == "18")
            {
                jdExtraInfo.sn = inputDto.deviceInfo;//终端硬件号
                var versionType = new Luck.Server.Application.CompService().GetCompInfoByID(_WorkContext.CompID).VersionType;
                var versionInfo = new Luck.Server.Application.CompService().FindVersionInfoByID(versionType);
                if (versionInfo != null && !string.IsNullOrEmpty(versionInfo.VersionIdentification))
                {
                    jdExtraInfo.version = versionInfo.VersionIdentification;
                }
                else
                {
                    jdExtraInfo.version = "NK_v8";
                }
            }

            // total_fee is the amount in fen as a whole-number string: a PayMoney of 12.5 becomes
            // 1250 and then "1250".
            var parameter = new LuckBarcodePay()
            {
                attach = String.Empty,//不需要返回任何业务数据
                auth_no = inputDto.AuthNo,
                channel_type = order.ChannelType,
                key = order.SignKey,
                merchant_no = order.MerchantNo,
                order_body = "商家主扫:" + memCardCode,
                terminal_id = order.TerminalId,
                terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                terminal_trace = order.BuyerID,
                total_fee = (inputDto.PayMoney * 100).ToString("f0"), //单位分
                fenqi_num = inputDto.FenQiNum,
                ShopID = _WorkContext.ShopID,
                ShopName = _WorkContext.ShopName,
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                app_id = _WorkContext.AuthorizerAppID,
                extraInfo = JsonConvert.SerializeObject(jdExtraInfo)
            };
            // orgNo stays empty unless the context has an agent account and the lookup for that
            // account and this channel returns a non-blank OrgNo. The final value is copied onto
            // the order.
            parameter.orgNo = String.Empty;
            if (!String.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var agentOrgNoInfo = new Luck.Server.Application.CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, parameter.channel_type);
                if (agentOrgNoInfo != null && !String.IsNullOrWhiteSpace(agentOrgNoInfo.OrgNo))
                {
                    parameter.orgNo = agentOrgNoInfo.OrgNo;
                }
            }
            order.OrgNo = parameter.orgNo;

            // The temp order is saved before the gateway call, so a record exists even if the call
            // times out. resultJson defaults to failure "009902" and keeps that code in every
            // failure branch below.
            var crtOrderResult = this.CreateTodoOrder(order, true);
            resultJson = new ToResultJson(0, "009902");
            resultJson.extend = order.BuyerID;
            if (crtOrderResult.status == 1)
            {
                var isTradeSuccess = true;
                var result = LuckPayUtility.ComboBarcodePay(parameter);
                // return_code "01" only says the request was handled. result_code then decides the
                // outcome: "02" failed, "01" paid, and anything else unclear.
                if (result.return_code == "01") //交易成功,这之中result_code不一样，可能需要客户查询
                {
                    if (result.result_code == "02")//支付失败
                    {
                        isTradeSuccess = false;
                        resultJson.msg = result.return_msg;
                        //删除临时订单
                        var revokResult = this.RevokeTodoOrder(order, String.Format("支付失败:{0}", result.return_msg), 1);
                        if (revokResult.status != 1)
                        {
                            LoggerHelper.Redis("OrderBusinessService->OnlinePrePayByBarcodePay->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokResult.msg);
                        }
                    }
                    else if (result.result_code == "01")//支付成功
                    {
                        resultJson.status = 1;
                        resultJson.code = "000000";
                        resultJson.data = result.out_trade_no;
                        order.OutTradeNo = result.out_trade_no;
                        order.State = 1;
                        // long.Parse throws on an empty or non-numeric terminal_time, which
                        // happens after resultJson is set to success but before
                        // UpdateOrderPayResult runs.
                        order.PayTime = long.Parse(result.terminal_time);

                        //支付成功修改
                        this.UpdateOrderPayResult(order);
                    }
                    else//支付结果不明确
                    {
                        // An unclear result is reported to the caller as success. Only the trade
                        // number is saved and State stays 0, so GetTodoOrder can still find the
                        // order by that number.
                        resultJson.status = 1;
                        resultJson.code = "000000";
                        resultJson.data = result.out_trade_no;
                        resultJson.msg = "操作成功！";
                        order.OutTradeNo = result.out_trade_no;
                        this.UpdateOrderOutTradeNo(order);
                    }
                }
                else//交易失败
                {
                    // Only this branch catches exceptions from RevokeTodoOrder; the exception
                    // message replaces the gateway message in the response.
                    try
                    {
                        isTradeSuccess = false;
                        resultJson.msg = result.return_msg;

                        //发起支付失败，删除临时订单
                        var revokResult = this.RevokeTodoOrder(order, String.Format("支付失败:{0}", result.return_msg),
                            1);
                        if (revokResult.status != 1)
                        {
                            LoggerHelper.Redis("OrderBusinessService->OnlinePrePayByBarcodePay->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokResult.msg);
                        }
                    }
                    catch (Exception ex)
                    {
                        resultJson.msg = ex.Message;
                        LoggerHelper.Error("OrderBusinessService->OnlinePrePayByBarcodePay->RevokeTodoOrder-发起支付失败，删除临时订单异常:" + ex.Message, ex);
                    }
                }
                //记录分流个数
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(merchantCodeDto, order.OrderType, isTradeSuccess);
            }
            else
            {
                // When the temp order cannot be created, the gateway is never called and the
                // create message is returned with code "009902".
                resultJson.status = 0;
                resultJson.msg = crtOrderResult.msg;
            }
            return resultJson;
        }

        /// <summary>
        /// 根据订单类型获取要打印的小票内容
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public object GetTicketMsg(TodoOrder order)
        {
            // Order types with no case, and type 27 with no matching reservation, return this
            // empty ExpandoObject.
            dynamic ticketMsg = new System.Dynamic.ExpandoObject();
            switch (order.OrderType)
            {
                case 1:
                case 2:
                case 9:
                case 10:
                case 22:
                case 26:
                    // These types share one receipt path: the order log is looked up by company
                    // and BillCode, and then passed to CreateTicketMsg with false.
                    var orderLog = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == order.BillCode, false);
                    ticketMsg = CreateTicketMsg(orderLog, false);
                    break;
                case 11:
                    ticketMsg = new TopUpOrderService(_WorkContext).GetTicketMsgByBillCode(order.BillCode);
                    break;
                case 12:
                    ticketMsg = new RechargeCountOrderService(_WorkContext).GetTicketMsgByBillCode(order.BillCode);
                    break;
                case 20:
                    ticketMsg = new MemCardService(_WorkContext).GetTicketMsgByBillCode(order.BillCode);
                    break;
                case 910:
                    ticketMsg = new OrderLogService(_WorkContext).GetTicketMsgByBillCode(order.BillCode);
                    break;
                case 27://预约订单
                    // For reservations only the reservation ID and the order type are put on the
                    // receipt object.
                    var reservationOrder = _ReservationOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == order.BillCode, true);
                    if (reservationOrder != null)
                    {
                        ticketMsg.OrderID = reservationOrder.Id;
                        ticketMsg.OrderType = order.OrderType;
                    }
                    break;
            }
            return ticketMsg;
        }


        public TodoOrder GetTodoOrderByOutTradeNo(String out_trade_no)
        {
            // The table name comes from the OnlinePayTodoOrder app setting, which defaults to "OnlinePayTodoOrder".
            // The code is inserted as a quoted literal after escaping, and no State filter is
            // applied.
            string sql = String.Format("select * from {1} where OutTradeNo='{0}'", EscapeSqlValue(out_trade_no), OnlinePayTodoOrder);
            return _TodoOrderDapperWriteHelper.Instance.Single<TodoOrder>(sql);
        }

        private TodoOrder GetTodoOrder(String out_trade_no)
        {
            // Differs from GetTodoOrderByOutTradeNo only by the State=0 filter, so it finds
            // pending orders only.
            string sql = String.Format("select * from {1} where OutTradeNo='{0}'and State=0", EscapeSqlValue(out_trade_no), OnlinePayTodoOrder);
            return _TodoOrderDapperWriteHelper.Instance.Single<TodoOrder>(sql);
        }

        /// <summary>
        /// Doubles each backslash and each single quote, so a'b\c becomes a''b\\c; null is returned
        /// unchanged.
        /// </summary>
        private static string EscapeSqlValue(String value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Classifies by the first two characters plus the total length. For example, the
        /// 18-character 134567890123456789 has prefix 13 and gives WeChat "010". Alipay prefixes 25
        /// to 30 need 16 to 24 characters and give "020".
        /// </summary>
        private string GetPayTypeByPayCode(String auth_no)
        {
            String[] wx = "10|11|12|13|14|15".Split('|');
            String[] ali = "25|26|27|28|29|30".Split('|');
            String payType = "-1";
            String jdPaytype = "77";
            if (String.IsNullOrEmpty(auth_no) || auth_no.Length < 2)
            {
                return payType;
            }
            var payPrefix = auth_no.Substring(0, 2);
            if (wx.Contains(payPrefix) && auth_no.Length == 18) //微信
            {
                return "010";
            }
            if (ali.Contains(payPrefix) && (auth_no.Length >= 16 && auth_no.Length <= 24)) //支付宝
            {
                return "020";
            }
            // Contains here is a substring test on the string "77", and since the prefix is always
            // two characters only "77" matches; the code must then have 8 to 12 characters to give
            // "300".
            if (jdPaytype.Contains(payPrefix) && (auth_no.Length >= 8 && auth_no.Length <= 12)) //京东
            {
                return "300";
            }
            return payType;
        }

        /// <summary>
        /// Checks run in order and return at the first failure: quick payment enabled, merchant
        /// code set, sign key set, then payType present in the enabled payment list. Any payType
        /// other than "010", including "300", is named Alipay in the message.
        /// </summary>
        private ToResultJson CheckCompPaySetting(CompPaymentDto payInfo, string payType)
        {
            if (payInfo.IsEnableQuickPayment == 0)
            {
                return new ToResultJson(0, "300011", "企业未启用支付宝微信支付功能");
            }
            if (String.IsNullOrEmpty(payInfo.MerchantCode))
            {
                return new ToResultJson(0, "300012", "企业未配置支付商户号");
            }
            if (String.IsNullOrEmpty(payInfo.SignKey))
            {
                return new ToResultJson(0, "300013", "企业未配置支付密钥");
            }
            var payCfgList = new SysArgumentService(_WorkContext).PayOnList();
            if (!payCfgList.Any(p =>
                    p.code == payType))
            {
                return new ToResultJson(0, "300011", String.Format("企业未启用{0}支付功能", payType == "010" ? "微信" : "支付宝"));
            }
            return new ToResultJson(1, "000000", "成功");
        }
    }
}
