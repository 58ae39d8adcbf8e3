using System;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using Luck.Garvetra.Domain;
using Luck.Common.Redis;
using Luck.Utils.Printer;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 订单的业务服务类(List<T>、ResultJson、ResultPageJson、ResultPageSource、ResultJson)
    /// </summary>
    public partial class OrderBusinessService : BusinessService
    {
        /// <summary>
        ///  小程序-发起自主下单的支付（公众号）
        /// </summary>
        public ToResultJson MpPayByPublic(string money, string openId, string appid, string payDetail)
        {
            // This placeholder (status 0) is only returned by the early exits below; it is
            // replaced at the payment stage.
            var resultPay = new ToResultJson(0, "");

            //获取随机数
            var buyerId = System.Guid.NewGuid().ToString("N");
            //检查会员卡信息 根据openId读取会员id
            WxMemberService wxMemberService1 = new WxMemberService(_WorkContext);
            // The member is found from openId and appid, and a missing member stops the flow
            // before anything is stored.
            WeChatMemCardDto mem = wxMemberService1.GetPersonalInfo(openId, appid);//根据openId读取会员信息
            if (mem == null)
            {
                resultPay.code = "300001";
                resultPay.msg = "会员信息不存在";
                return resultPay;
            }
            // A PassDate of 0 skips the check, so such a card never counts as expired here; any
            // other value is compared with today's ToShortValue.
            if (mem.PassDate != 0 && mem.PassDate < DateTime.Now.ToShortValue())
            {
                resultPay.code = "300137";
                resultPay.msg = "会员已过期";
                return resultPay;
            }

            //生成临时订单
            var item = new TodoOrder()
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = _WorkContext.ShopID,
                OrderType = 11,
                BuyerID = buyerId,
                State = 0,
                ErrorMsg = "",
                Amount = decimal.Parse(money),
                Source = 2,
                MemID = mem.Id,
                CreateTime = DateTime.Now.ToLongValue(),
                OrderInfoJson = payDetail
            };
            // Credentials are looked up for the context shop and order type 11; the same
            // payMerchantCodeInfo object is handed to RecordMerchantCodeShuntNumNew at the end.
            var currentIDAndKeyService = new ShopMerchantCodeService(_WorkContext);
            ShopMerchantCodePayOutDto payMerchantCodeInfo = currentIDAndKeyService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, 11, false);
            // A lookup status other than 1 returns code 009901 with the lookup message; no pending
            // order exists yet, so nothing needs revoking.
            if (payMerchantCodeInfo.status != 1)
            {
                return new ToResultJson(0, "009901", payMerchantCodeInfo.msg);
            }
            else
            {
                // The credentials are copied onto the pending order as well as into the request,
                // so the stored order records which merchant, terminal and key were used.
                item.SignKey = payMerchantCodeInfo.PaySignKey;
                item.TerminalId = payMerchantCodeInfo.PayTerminalID;
                item.MerchantNo = payMerchantCodeInfo.PayMerchantCode;
                item.ChannelType = payMerchantCodeInfo.PayChannelType;
                item.ShopMerchantCodeID = payMerchantCodeInfo.ShopMerchantCodeID;
                // This method sets PayType here; the other two set it in the order initializer.
                item.PayType = "010";
            }
            // 发起支付
            var pay = new LuckJsPay();
            pay.app_id = appid;
            pay.open_id = openId;
            // The amount is converted to an integer count of hundredths, e.g. "12.34" → 1234.00 →
            // "1234".
            pay.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString();//总金额
            pay.order_body = "会员在线充值，会员卡号：" + mem.CardID;
            // buyerId is sent as attach and terminal_trace and as BillCode in the notify URL, and
            // is stored as BuyerID, which links the gateway request to the pending order.
            pay.attach = buyerId;
            pay.pay_type = "010";
            pay.channel_type = item.ChannelType;
            pay.merchant_no = item.MerchantNo;
            pay.terminal_id = item.TerminalId;
            pay.terminal_trace = buyerId;
            // Local server time as a fourteen-digit yyyyMMddHHmmss string.
            pay.terminal_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            pay.key = item.SignKey;
            // The gateway's notify target, built from the context WeChat domain, the company code
            // and this buyerId.
            pay.notify_url = $"{this._WorkContext.WeChatDomain}/SweepPayReturn/PayReturn?CompCode={this._WorkContext.CompCode}&BillCode={buyerId}";
            // orgNo stays empty unless the agent lookup below returns a non-blank OrgNo.
            pay.orgNo = string.Empty;
            pay.ShopID = this._WorkContext.ShopID;
            pay.ShopName = this._WorkContext.ShopName;
            pay.CompID = this._WorkContext.CompID;
            pay.CompCode = this._WorkContext.CompCode;

            // The agent lookup is keyed by channel type, so it must run after pay.channel_type has
            // been set from the credentials.
            if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
            {
                AgentOrgNoInfo orgNoInfo = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, pay.channel_type);
                if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    pay.orgNo = orgNoInfo.OrgNo;
                }
            }
            // The pending order keeps the same orgNo that the request sends.
            item.OrgNo = pay.orgNo;
            // The pending order is stored before the gateway call; if storing fails, MiniPay is
            // never called and no shunt count is recorded.
            ToResultJson resultTemporary = CreateTodoOrder(item, true);
            // From here on, the code stays 999999 unless the create-failure branch copies one of
            // the three listed codes; the other paths change only status, msg and data.
            resultPay = new ToResultJson(0, "999999");
            // flag records whether the payment attempt counted as a success for the merchant-code
            // record written after the try.
            var flag = true;
            if (resultTemporary.status == 1)//订单生成成功
            {
                flag = true;
                try
                {
                    // Any exception from the gateway call or from the handling below falls through
                    // to the outer catch.
                    var returnInfo = LuckPayUtility.MiniPay(pay);//发起支付
                    LoggerHelper.Redis("MpPayByPublic--returnInfo:" + Newtonsoft.Json.JsonConvert.SerializeObject(returnInfo));
                    // Only a return_code of "01" enters this branch; inside it, a result_code of
                    // "02" is handled as a failure and any other result_code as a success.
                    if (returnInfo.return_code == "01")//发起支付成功
                    {
                        if (returnInfo.result_code == "02")
                        {
                            flag = false;
                            //发起支付首次就失败
                            resultPay.status = 0;
                            resultPay.msg = returnInfo.return_msg;
                            // The pending order is revoked with a reason that includes the gateway
                            // message. If the revoke fails, that is only logged, and the caller
                            // still gets the gateway message.
                            ToResultJson otherReturn = RevokeTodoOrder(item, $"支付失败:{returnInfo.return_msg}", 1);
                            if (otherReturn.status != 1)
                            {
                                LoggerHelper.Redis("OrderBusinessService->MpPayByPublic->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + otherReturn.msg);
                            }
                        }
                        else
                        {
                            // On success the whole gateway response goes back to the caller as
                            // data.
                            resultPay.status = 1;
                            resultPay.data = returnInfo;
                            flag = true;
                            //修改orderLog订单的OutTrade
                            if (resultPay.status == 1)
                            {
                                // out_trade_no is set on the in-memory order and then saved
                                // through UpdateOrderOutTradeNo.
                                item.OutTradeNo = returnInfo.out_trade_no;
                                //临时订单修改OutTrade
                                UpdateOrderOutTradeNo(item);
                            }
                        }
                    }
                    else
                    {
                        //删除临时订单表内容
                        flag = false;
                        // This inner try keeps a revoke exception from reaching the outer catch;
                        // the exception message becomes the result message instead.
                        try
                        {
                            resultPay.status = 0;
                            resultPay.msg = returnInfo.return_msg;
                            ToResultJson otherReturn = RevokeTodoOrder(item, $"支付失败:{returnInfo.return_msg}", 1);
                            if (otherReturn.status != 1)
                            {
                                LoggerHelper.Redis("OrderBusinessService->MpPayByPublic->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + otherReturn.msg);
                            }
                        }
                        catch (Exception exc)
                        {
                            resultPay.status = 0;
                            resultPay.msg = exc.Message;
                            LoggerHelper.Error("OrderBusinessService->MpPayByPublic->RevokeTodoOrder-发起支付失败，删除临时订单异常:" + exc.Message, exc);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // On any exception the attempt counts as failed, and the exception message is
                    // returned.
                    flag = false;
                    LoggerHelper.Error("OrderBusinessService->MpPayByPublic:" + exc.Message, exc);
                    resultPay.status = 0;
                    resultPay.msg = exc.Message;
                }
                // Runs once per attempted payment, whatever the outcome, with order type 11 and
                // the final flag.
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(payMerchantCodeInfo, 11, flag);
            }
            else
            {
                // Only these three create-failure codes are passed on; any other failure keeps
                // code 999999 with the create message.
                if (resultTemporary.code == "300067"
                    || resultTemporary.code == "300070"
                    || resultTemporary.code == "300145")
                {
                    resultPay.code = resultTemporary.code;
                }
                resultPay.status = 0;
                resultPay.msg = resultTemporary.msg;
            }
            return resultPay;
        }

        /// <summary>
        /// 小程序-快速买单的支付（公众号）
        /// </summary>
        public ToResultJson MpQuickPayByPublic(string money, string openId, string appid, string memId, string shopId, string payDetail)
        {
            // Unlike MpPayByPublic, this method does no member lookup: the caller's memId goes
            // straight onto the pending order.
            var resultPay = new ToResultJson(0, "");

            //获取随机数
            var buyerId = System.Guid.NewGuid().ToString("N");

            // 商户信息
            CompService compService = new CompService();
            var compInfotemp = compService.GetCompPaymentInfo(_WorkContext.CompCode);
            // The payment method list enabled for the company must include code "010", the pay
            // type this method sends; otherwise 300011 is returned before any order is built.
            var payMethods = new SysArgumentService(_WorkContext).PayOnList();
            if (!payMethods.Any(p => p.code == "010"))
            {
                resultPay.code = "300011";
                resultPay.msg = "企业未启用微信支付功能";
                return resultPay;
            }
            // These locals receive the credentials from the lookup and feed both the pending order
            // and the request.
            string merchantNo = string.Empty, terminalId = string.Empty, signKey = string.Empty, channelType = string.Empty;
            //生成临时订单
            var item = new TodoOrder()
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = _WorkContext.ShopID,
                OrderType = 18,
                BuyerID = buyerId,
                State = 0,
                ErrorMsg = "",
                Amount = decimal.Parse(money),
                Source = 2,
                MemID = memId,
                CreateTime = DateTime.Now.ToLongValue(),
                PayType = "010",
                OrderInfoJson = payDetail
            };
            var currentIDAndKeyService = new ShopMerchantCodeService(_WorkContext);

            // The lookup uses the shopId parameter with order type 18, while item.ShopID and
            // pay.ShopID come from the work context.
            ShopMerchantCodePayOutDto payMerchantCodeInfo = currentIDAndKeyService.FindShopPayMerchantCodeInfo(shopId, 18, false);
            if (payMerchantCodeInfo.status != 1)
            {
                // The lookup failed, and no pending order exists yet.
                return new ToResultJson(0, "009901", payMerchantCodeInfo.msg);
            }
            else
            {
                merchantNo = payMerchantCodeInfo.PayMerchantCode;
                terminalId = payMerchantCodeInfo.PayTerminalID;
                signKey = payMerchantCodeInfo.PaySignKey;
                channelType = payMerchantCodeInfo.PayChannelType;

                item.SignKey = signKey;
                item.TerminalId = terminalId;
                item.MerchantNo = merchantNo;
                item.ChannelType = channelType;
                item.ShopMerchantCodeID = payMerchantCodeInfo.ShopMerchantCodeID;
            }
            // 发起支付
            var pay = new LuckJsPay();
            pay.app_id = appid;
            pay.open_id = openId;
            pay.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString();//总金额
            // The order body carries the payer's openId, since no card number is available here.
            pay.order_body = $"快速买单，小程序OPENID：{openId}";
            pay.attach = buyerId;
            pay.pay_type = "010";
            pay.channel_type = channelType;
            pay.merchant_no = merchantNo;
            pay.terminal_id = terminalId;
            pay.terminal_trace = buyerId;
            pay.terminal_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            pay.key = signKey;
            pay.notify_url = $"{this._WorkContext.WeChatDomain}/SweepPayReturn/PayReturn?CompCode={this._WorkContext.CompCode}&BillCode={buyerId}";
            pay.ShopID = this._WorkContext.ShopID;
            pay.ShopName = this._WorkContext.ShopName;
            pay.CompID = this._WorkContext.CompID;
            pay.CompCode = this._WorkContext.CompCode;
            // orgNo starts empty and is replaced only by a non-blank agent OrgNo.
            pay.orgNo = string.Empty;

            if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
            {
                AgentOrgNoInfo orgNoInfo = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, pay.channel_type);
                if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    pay.orgNo = orgNoInfo.OrgNo;
                }
            }

            item.OrgNo = pay.orgNo;
            // The pending order is stored first, and MiniPay runs only when this returns status 1.
            ToResultJson resultTemporary = CreateTodoOrder(item, true);
            resultPay = new ToResultJson(0, "999999");
            if (resultTemporary.status == 1)//订单生成成功
            {
                // flag feeds RecordMerchantCodeShuntNumNew after the try, for order type 18.
                var flag = true;
                try
                {
                    var returnInfo = LuckPayUtility.MiniPay(pay);//发起支付
                    LoggerHelper.Redis("MpQuickPayByPublic--returnInfo:" + Newtonsoft.Json.JsonConvert.SerializeObject(returnInfo));
                    // "01" leads to the result_code check; any other return_code goes to the
                    // revoke branch.
                    if (returnInfo.return_code == "01")//发起支付成功
                    {
                        if (returnInfo.result_code == "02")
                        {
                            flag = false;
                            //发起支付首次就失败
                            resultPay.status = 0;
                            resultPay.msg = returnInfo.return_msg;
                            // The order is revoked on a "02" result; a failed revoke is only
                            // logged.
                            ToResultJson otherReturn = RevokeTodoOrder(item, $"支付失败:{returnInfo.return_msg}", 1);
                            if (otherReturn.status != 1)
                            {
                                LoggerHelper.Redis("OrderBusinessService->MpQuickPayByPublic->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + otherReturn.msg);
                            }
                        }
                        else
                        {
                            // Any result_code other than "02" counts as success, and the response
                            // goes back as data.
                            resultPay.status = 1;
                            resultPay.data = returnInfo;
                            flag = true;
                            //修改orderLog订单的OutTrade
                            if (resultPay.status == 1)
                            {
                                // The gateway trade number is saved on the pending order.
                                item.OutTradeNo = returnInfo.out_trade_no;
                                //临时订单修改OutTrade
                                UpdateOrderOutTradeNo(item);
                            }
                        }
                    }
                    else
                    {
                        //删除临时订单表内容
                        flag = false;
                        // A revoke exception is caught here and its message replaces the gateway
                        // message.
                        try
                        {
                            resultPay.status = 0;
                            resultPay.msg = returnInfo.return_msg;
                            ToResultJson otherReturn = RevokeTodoOrder(item, $"支付失败:{returnInfo.return_msg}", 1);
                            if (otherReturn.status != 1)
                            {
                                LoggerHelper.Redis("OrderBusinessService->MpQuickPayByPublic->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + otherReturn.msg);
                            }
                        }
                        catch (Exception exc)
                        {
                            resultPay.status = 0;
                            resultPay.msg = exc.Message;
                            LoggerHelper.Error("OrderBusinessService->MpQuickPayByPublic->RevokeTodoOrder-发起支付失败，删除临时订单异常:" + exc.Message, exc);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions from MiniPay or its handling mark the attempt as failed.
                    flag = false;
                    LoggerHelper.Error("OrderBusinessService->MpQuickPayByPublic:" + exc.Message, exc);
                    resultPay.status = 0;
                    resultPay.msg = exc.Message;
                }

                // Records the attempt outcome against the shop merchant code used for the lookup.
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(payMerchantCodeInfo, 18, flag);
            }
            else
            {
                // The three create-failure codes are passed through; any other failure keeps
                // 999999.
                if (resultTemporary.code == "300067"
                    || resultTemporary.code == "300070"
                    || resultTemporary.code == "300145")
                {
                    resultPay.code = resultTemporary.code;
                }
                resultPay.status = 0;
                resultPay.msg = resultTemporary.msg;
            }
            return resultPay;
        }
        /// <summary>
        /// 小程序-保存支付日志(公众号支付)
        /// </summary>
        public ToResultJson SavePayOrderLog(string money, string openId, string appId, string payDetail)
        {
            // Returned only by the early exits before the payment stage.
            var resultPay = new ToResultJson(0, "");

            //获取随机数
            var buyerId = System.Guid.NewGuid().ToString("N");

            //商户信息
            var payMethods = new SysArgumentService(_WorkContext).PayOnList();
            // Same enabled-method check as the quick pay: without code "010", 300011 is returned.
            if (!payMethods.Any(p => p.code == "010"))
            {
                resultPay.code = "300011";
                resultPay.msg = "企业未启用微信支付功能";
                return resultPay;
            }
            // memID and cardID come either from the payer's member record or from the company's
            // fallback card.
            string memID = string.Empty, cardID = string.Empty;

            // 根据openId读取会员id
            WeChatMemCardDto personalInfo = new WxMemberService(_WorkContext).GetPersonalInfo(openId, appId);
            // With no member for this openId, the company's non-deleted card with CardID "0000" is
            // used for MemID and for the card number in the order body.
            if (personalInfo == null)
            {
                var existsMemCardEntity = this._MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
                memID = existsMemCardEntity.Id;
                cardID = existsMemCardEntity.CardID;
            }
            else
            {
                memID = personalInfo.Id;
                cardID = personalInfo.CardID;
            }

            //检查商品订单是否是自主下单的(自取)，如果为自主下单；则更新其门店ShopID
            MpGroupConsumeBillDto inputDto =Newtonsoft.Json.JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(payDetail);
            // payDetail is parsed as a group consume bill. For an order with a BillCode, Source 5
            // and LogisticsWay 1, the existing order log is moved to the shop chosen in the
            // request.
            if(!string.IsNullOrEmpty(inputDto.Order.BillCode) && inputDto.Order.Source == 5 
                && inputDto.Order.LogisticsWay == 1)
            {
                // The order log is matched by company and BillCode; if none is found, 990061 is
                // returned before any pending order is created.
                OrderLog orderLog = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == inputDto.Order.BillCode,false);
                if (orderLog == null)
                {
                    return new ToResultJson(0, "990061");//获取订单信息失败
                }
                orderLog.ShopID = inputDto.Order.ShopId;
                // This update is written before the merchant lookup and order creation, so it
                // stays in place even if those later steps fail.
                _OrderLogRepository.Update(orderLog);
            }

            //生成临时订单
            var item = new TodoOrder()
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = inputDto.Order.LogisticsWay==1?inputDto.Order.ShopId:(_WorkContext.ShopID),
                OrderType = 16,
                BuyerID = buyerId,
                State = 0,
                ErrorMsg = "",
                Amount = decimal.Parse(money),
                Source = 2,
                MemID = memID,
                CreateTime = DateTime.Now.ToLongValue(),
                PayType = "010",
                OrderInfoJson = payDetail
            };
            // 发起支付
            var currentIDAndKeyService = new ShopMerchantCodeService(_WorkContext);

            // The credential lookup always uses the context shop with order type 16, even when the
            // pending order's ShopID was taken from the request for LogisticsWay 1.
            ShopMerchantCodePayOutDto payMerchantCodeInfo = currentIDAndKeyService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, 16, false);
            if (payMerchantCodeInfo.status != 1)
            {
                return new ToResultJson(0, "009901", payMerchantCodeInfo.msg);
            }
            else
            {
                item.MerchantNo = payMerchantCodeInfo.PayMerchantCode;
                item.TerminalId = payMerchantCodeInfo.PayTerminalID;
                item.SignKey = payMerchantCodeInfo.PaySignKey;
                item.ChannelType = payMerchantCodeInfo.PayChannelType;
                item.ShopMerchantCodeID = payMerchantCodeInfo.ShopMerchantCodeID;
            }


            // Unlike the other two methods, this request sets no ShopID, ShopName, CompID or
            // CompCode.
            var pay = new LuckJsPay();
            pay.app_id = appId;
            pay.open_id = openId;
            // Hundredths again, e.g. "5.5" → 550.0 → "550".
            pay.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString();//总金额
            // The order body names the card number, which is "0000" when the fallback card was
            // used.
            pay.order_body = $"小程序商品消费支付，会员卡号：{cardID}";
            pay.attach = buyerId;
            // pay_type is read from the pending order, which the initializer set to "010".
            pay.pay_type = item.PayType;
            pay.channel_type = item.ChannelType;
            pay.merchant_no = item.MerchantNo;
            pay.terminal_id = item.TerminalId;
            pay.terminal_trace = buyerId;
            pay.terminal_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            pay.key = item.SignKey;
            pay.notify_url = $"{this._WorkContext.WeChatDomain}/SweepPayReturn/PayReturn?CompCode={this._WorkContext.CompCode}&BillCode={buyerId}";
            // orgNo is filled from the agent lookup only when that lookup returns a non-blank
            // OrgNo.
            pay.orgNo = string.Empty;

            if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
            {
                AgentOrgNoInfo orgNoInfo = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, pay.channel_type);
                if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    pay.orgNo = orgNoInfo.OrgNo;
                }
            }
            item.OrgNo = pay.orgNo;
            // The pending order, including its OrderInfoJson copy of payDetail, must be stored
            // before MiniPay is called.
            ToResultJson resultTemporary = CreateTodoOrder(item, true);
            resultPay = new ToResultJson(0, "999999");
            if (resultTemporary.status == 1)//订单生成成功
            {
                // flag is reported with order type 16 after the try.
                var flag = true;
                try
                {
                    // Any exception from MiniPay or from the handling below is caught by the outer
                    // catch.
                    var returnInfo = LuckPayUtility.MiniPay(pay);//发起支付
                    LoggerHelper.Redis("SavePayOrderLog--returnInfo:" + Newtonsoft.Json.JsonConvert.SerializeObject(returnInfo));
                    if (returnInfo.return_code == "01")//发起支付成功
                    {
                        // A "02" result inside an accepted return is treated as a failure from the
                        // first attempt.
                        if (returnInfo.result_code == "02")
                        {
                            flag = false;
                            //发起支付首次就失败
                            resultPay.status = 0;
                            resultPay.msg = returnInfo.return_msg;
                            // The revoke reason carries the gateway message; a failed revoke is
                            // only logged and does not change the result.
                            ToResultJson otherReturn = RevokeTodoOrder(item, $"支付失败:{returnInfo.return_msg}", 1);
                            
                            if (otherReturn.status != 1)
                            {
                                LoggerHelper.Redis("OrderBusinessService->SavePayOrderLog->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + otherReturn.msg);
                            }
                        }
                        else
                        {
                            // Success returns the gateway response as data, with status 1.
                            resultPay.status = 1;
                            resultPay.data = returnInfo;
                            flag = true;
                            //修改orderLog订单的OutTrade
                            if (resultPay.status == 1)
                            {
                                // out_trade_no is saved on the pending order through
                                // UpdateOrderOutTradeNo.
                                item.OutTradeNo = returnInfo.out_trade_no;
                                //临时订单修改OutTrade
                                UpdateOrderOutTradeNo(item);
                            }
                        }
                    }
                    else
                    {
                        //删除临时订单表内容
                        flag = false;
                        // The revoke is wrapped here so that its exception sets the message
                        // without reaching the outer catch.
                        try
                        {
                            resultPay.status = 0;
                            resultPay.msg = returnInfo.return_msg;
                            ToResultJson otherReturn = RevokeTodoOrder(item, $"支付失败:{returnInfo.return_msg}", 1);
                            if (otherReturn.status != 1)
                            {
                                LoggerHelper.Redis("OrderBusinessService->SavePayOrderLog->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + otherReturn.msg);
                            }
                        }
                        catch (Exception exc)
                        {
                            resultPay.status = 0;
                            resultPay.msg = exc.Message;
                            LoggerHelper.Error("OrderBusinessService->SavePayOrderLog->RevokeTodoOrder-发起支付失败，删除临时订单异常:" + exc.Message, exc);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The exception message is returned, and the attempt counts as failed.
                    flag = false;
                    LoggerHelper.Error("OrderBusinessService->SavePayOrderLog:" + exc.Message, exc);
                    resultPay.status = 0;
                    resultPay.msg = exc.Message;
                }

                // The payMerchantCodeInfo from the lookup is recorded with order type 16 and the
                // final flag.
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(payMerchantCodeInfo, 16, flag);
            }
            else
            {
                // Only 300067, 300070 or 300145 replace the 999999 code.
                if (resultTemporary.code == "300067"
                    || resultTemporary.code == "300070"
                    || resultTemporary.code == "300145")
                {
                    resultPay.code = resultTemporary.code;
                }
                resultPay.status = 0;
                resultPay.msg = resultTemporary.msg;
            }
            // The status is 1 only when MiniPay's response was taken as a success.
            return resultPay;
        }
    }
}
