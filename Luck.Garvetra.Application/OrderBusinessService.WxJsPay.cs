using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Log4Net;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Luck.Server.DTO;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Common.Redis;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///     订单支付业务处理服务
    /// </summary>
    public partial class OrderBusinessService : BusinessService
    {
        #region 油品消费订单支付、微信充值支付、自助买单支付、会员等级升级支付

        /// <summary>
        ///     油品消费订单-微信JSPAY支付
        /// </summary>
        /// <param name="memId">会员选择的会员卡ID</param>
        /// <param name="inputDto">交易的详情</param>
        /// <param name="dataStr">前端传入的交易详情原始数据</param>
        /// <returns></returns>
        public ToResultJson OilsConsumeByJsPay(string memId, SelfOilsOrderDto inputDto, string dataStr)
        {
            var memService = new MemCardService(_WorkContext);
            // Starts as a success result, but it is only returned on the 300011 path; once the
            // pending order is saved it is replaced by a Fail/999999 result.
            var resultData = new ToResultJson(StatusEnum.Success, "000000", "成功");
            //保存支付日志
            CreateLog(dataStr, inputDto, ActionsType.PayStart, I18n.T("油品消费"),
                OrderTypeEnum.OrderOilCost.ConvertToDesc(), 1);
            // An empty or whitespace PayType is treated as WeChat ("010"), so the enablement check
            // and the gateway request both carry a code.
            if (String.IsNullOrWhiteSpace(inputDto.PayType))
            {
                inputDto.PayType = "010";
            }

            // Only pay types whose code appears in the enabled list may proceed; apart from the
            // start log, nothing has been written when this check refuses.
            var payConfigList = new SysArgumentService(_WorkContext).PayOnList();

            if (!payConfigList.Any(p => p.code == inputDto.PayType))
            {
                resultData.status = 0;
                resultData.code = "300011";
                string payName = "";
                // Maps the code to a display name for the message; a code other than 010, 020 or
                // 200 leaves the name empty, so the message names no method.
                switch (inputDto.PayType)
                {
                    case "010":
                        payName = "微信";
                        break;
                    case "020":
                        payName = "支付宝";
                        break;
                    case "200":
                        payName = "数字人民币";
                        break;
                }
                resultData.msg = $"企业未启用{payName}支付功能";
                return resultData;
            }

            #region 生成待处理订单及金额比较


            string mobile = string.Empty;
            // Looks up the chosen card within the current company, ignoring deleted ones; a
            // missing card or the card ID "0000" skips the mobile and password steps, and the
            // order still goes ahead with memId as given.
            var memCard = _MemCardRepository.Single(
               p =>
                   p.Id == memId && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
            if (memCard != null && memCard.CardID != "0000")
            {
                mobile = memCard.Mobile;
                // The password is checked only when the company enables it and the client sends
                // one; an empty password is not checked, and a mismatch between its MD5 hash and
                // the stored PassWord stops with 300045 before any order exists.
                if (SysArguments.IsEnableSecurityPwd == (int)YesNoEnum.Yes //开启安全密码
                    && !string.IsNullOrEmpty(inputDto.PayDetail.MemberPwd)) //传入安全密码
                {
                    //密码验证
                    if (SecureHelper.MD5(inputDto.PayDetail.MemberPwd) != memCard.PassWord)
                    {
                        return new ToResultJson(
                            StatusEnum.Fail, "300045");
                    }
                }
            }

            // The pending order gets a fresh IdWorker id and a separate 32-character GUID as
            // BuyerID; BuyerID later becomes terminal_trace and the BillCode in the notify URL,
            // while Id goes into attach.
            var order = new TodoOrder()
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = _WorkContext.ShopID,
                OrderType = inputDto.PayDetail.Order.OrderType,
                BuyerID = Guid.NewGuid().ToString("N"),
                State = (int)TodoOrderStateEnum.TodoOrder,
                ErrorMsg = "", //刚生成订单时默认如果错误信息为空，可以认为是待支付
                Amount = inputDto.PayMoney,
                Source = (int)TodoOrderSourceEnum.WeChat,
                MemID = memId,
                CreateTime = DateTime.Now.ToLongValue(),
                OrderInfoJson = dataStr
            };


            // A TopupId switches the merchant lookup to OnlineRecharge, but order.OrderType itself
            // is not changed, so the saved order and the shunt statistics keep the client's order
            // type.
            int orderType = order.OrderType;
            if (!String.IsNullOrWhiteSpace(inputDto.TopupId))
            {
                orderType = (int)OrderTypeEnum.OnlineRecharge;
            }

            //检查商户是否存在
            ShopMerchantCodeService merchantCodeService = new ShopMerchantCodeService(_WorkContext);
            var merchantCodeInfo = merchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, orderType, false);
            // Any status other than 1 from the merchant lookup returns 009901 with its message;
            // nothing has been saved yet, so there is nothing to revoke.
            if (merchantCodeInfo.status != 1)
            {
                return new ToResultJson(StatusEnum.Fail, "009901", merchantCodeInfo.msg);
            }
            //订单填充商户信息
            order.SignKey = merchantCodeInfo.PaySignKey;
            // The merchant data is kept on the order as well as in the request, tying the saved
            // order to the merchant code it was sent through.
            order.TerminalId = merchantCodeInfo.PayTerminalID;
            order.MerchantNo = merchantCodeInfo.PayMerchantCode;
            order.ChannelType = merchantCodeInfo.PayChannelType;
            order.ShopMerchantCodeID = merchantCodeInfo.ShopMerchantCodeID;


            order.PayType = inputDto.PayType; //支付类型： 020：支付宝、010：微信支付
            order.Amount = inputDto.PayMoney;
           
            //生成JsPay支付对象
            LuckJsPay payInfo = new LuckJsPay();
            payInfo.app_id = _WorkContext.AuthorizerAppID; //appID
            payInfo.open_id = inputDto.OpenID; //微信选填
            // Converts yuan to fen: 12.34 × 100 = 1234.00, formatted with no decimals as "1234"
            // and passed through long.Parse so the string holds a whole number only.
            payInfo.total_fee = long.Parse((inputDto.PayMoney * 100).ToString("F0")).ToString(); //支付金额，单位分
            // When no card was found, mobile is empty and the body ends with a bare dash.
            payInfo.order_body =
                $"自助加油订单支付-{mobile}";
            payInfo.attach = order.Id; //附加数据，填写本单据ID
            payInfo.pay_type = inputDto.PayType;

            payInfo.channel_type = order.ChannelType; //微信：020
            payInfo.merchant_no = order.MerchantNo; //商户号，
            payInfo.terminal_id = order.TerminalId; //[必需]终端号，
            payInfo.terminal_trace = order.BuyerID; //[必需]终端流水号,多门店check创建了一个guid，否则用java过来的
            payInfo.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"); //终端交易时间 格式 yyyyMMddHHmmss
            payInfo.key = order.SignKey; //签名

            // The notify URL carries the company code and BuyerID as BillCode, the same value sent
            // as terminal_trace, so the asynchronous result can be matched to this order.
            payInfo.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn" + "?CompCode=" +
                                 _WorkContext.CompCode + "&BillCode=" + order.BuyerID; //支付完成异步通知url
            //新增支付商户信息
            payInfo.ShopID = _WorkContext.ShopID;
            payInfo.ShopName = _WorkContext.ShopName;
            payInfo.CompID = _WorkContext.CompID;
            payInfo.CompCode = _WorkContext.CompCode;

            // orgNo stays empty unless the context has an agent account and the lookup for that
            // account and channel returns a non-blank OrgNo; the result is saved on the order too.
            payInfo.orgNo = string.Empty;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var paymentInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount,
                    payInfo.channel_type);
                if (paymentInfo != null && !string.IsNullOrWhiteSpace(paymentInfo.OrgNo))
                {
                    payInfo.orgNo = paymentInfo.OrgNo;
                }

            }
            //保存机构号
            order.OrgNo = payInfo.orgNo;
            // The order is saved before the gateway call; if saving fails, no payment request is
            // sent.
            var orderResult = CreateTodoOrder(order, true);
            // From here the default reply is Fail with 999999; only the paths below that set
            // Success change the status.
            resultData = new ToResultJson(StatusEnum.Fail, "999999");

            #endregion

            #region 订单状态判断

            // Only a saved order leads to a gateway call, and whatever its outcome, the merchant
            // code's shunt count is recorded afterwards.
            if (orderResult.status == 1)
            {
                bool shuntSuccess = true;
                try
                {
                    // An exception from this call or from the handling below lands in the outer
                    // catch, which returns its message and records the shunt as failed.
                    LuckJsPayResult returnInfo = LuckPayUtility.JsPay(payInfo);

                    LoggerHelper.Redis("OilsPayByPublic--returnInfo:" + JsonConvert.SerializeObject(returnInfo));

                    // return_code "01" means the gateway answered the request; result_code then
                    // decides: 02 revokes the order, 01 or 03 succeed, and any other value keeps
                    // the Fail result.
                    if (returnInfo.return_code == "01")
                    {
                        // result_code "02" revokes the pending order with the gateway message; a
                        // failed revoke is only logged and does not change the reply.
                        if (returnInfo.result_code == "02")
                        {
                            shuntSuccess = false;

                            resultData.status = StatusEnum.Fail;

                            resultData.msg = returnInfo.return_msg;

                            var result = RevokeTodoOrder(order,
                                string.Format("支付失败:{0}", returnInfo.return_msg), 1);
                            if (result.status != 1)
                            {
                                LoggerHelper.Redis("OrderBusinessService->OilsConsumeByJsPay->RevokeTodoOrder-发起支付失败，删除临时订单失败:" +
                                                   result.msg);
                            }
                        }
                        else
                        {
                            // Both 01 and 03 set Success and return the gateway result as data for
                            // the front end.
                            if (returnInfo.result_code == "01" || returnInfo.result_code == "03")
                            {
                                resultData.status = StatusEnum.Success;
                                resultData.data = returnInfo;
                                shuntSuccess = true;
                            }
                            else
                            {
                                // Any other result_code keeps status Fail and code 999999 with the
                                // gateway message; the order is not revoked and shuntSuccess keeps
                                // its initial true.
                                resultData.msg = returnInfo.return_msg;
                            }


                            //只要每三方参考号存在（只有再02是补偿时是不存在的）
                            if (resultData.status == StatusEnum.Success)
                            {
                                //更新本地com_todoorder
                                order.OutTradeNo = returnInfo.out_trade_no;
                                //异步更新外部订单
                                UpdateOrderOutTradeNo(order);
                            }
                        }
                    }
                    else //返回报文状态错误
                    {
                        // A return_code other than 01 revokes the pending order; the inner try
                        // keeps a revoke exception out of the outer catch, and the reply then
                        // carries that exception's message.
                        shuntSuccess = false;
                        try
                        {
                            resultData.status = StatusEnum.Fail;
                            resultData.msg = returnInfo.return_msg;

                            var result = RevokeTodoOrder(order,
                                 string.Format("支付失败:{0}", returnInfo.return_msg), 1);
                            if (result.status != 1)
                            {
                                LoggerHelper.Redis("OrderBusinessService->OilsConsumeByJsPay->RevokeTodoOrder-发起支付失败，删除临时订单失败:" +
                                                   result.msg);
                            }
                        }
                        catch (Exception ex)
                        {
                            resultData.status = StatusEnum.Fail;
                            resultData.msg = ex.Message;
                            LoggerHelper.Error("OrderBusinessService->OilsConsumeByJsPay->RevokeTodoOrder-发起支付失败，删除临时订单异常:" +
                                               ex.Message, ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when JsPay or the success handling throws; the pending order is left
                    // as saved.
                    shuntSuccess = false;
                    LoggerHelper.Error("OrderBusinessService->OilsConsumeByJsPay:" + ex.Message, ex);
                    resultData.status = StatusEnum.Fail;
                    resultData.msg = ex.Message;
                }

                //商户统计
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(merchantCodeInfo, order.OrderType,
                    shuntSuccess);
            }
            else
            {
                // These three creation codes are passed through to the reply; every other creation
                // failure keeps 999999 with the creation message.
                if (orderResult.code == "300067" || orderResult.code == "300070" || orderResult.code == "300145") //余额不足，提示充值。
                {
                    resultData.code = orderResult.code;
                }

                resultData.status = StatusEnum.Fail;
                resultData.msg = orderResult.msg;
            }

            #endregion

            return resultData;
        }

        #endregion

        #region 微信充值订单支付

        /// <summary>
        ///     微信充值订单-微信JSPAY支付
        /// </summary>
        /// <param name="money"></param>
        /// <param name="openId"></param>
        /// <param name="payDetail">Json字符串--存储操作的订单详情</param>
        /// <returns></returns>
        public ToResultJson WxTopUpByJsPay(string money, string openId, string payDetail)
        {
            // Starts as Fail so the missing-member return needs only a message.
            var resultData = new ToResultJson(StatusEnum.Fail);
            // One GUID serves as BuyerID, terminal_trace and the notify BillCode, so all three
            // match.
            var billCode = Guid.NewGuid().ToString("N"); //交易订单号

            //获取门店会员信息
            var memberService = new WxMemberService(_WorkContext);
            // The member is found by the WeChat openId, not by a passed card id; null stops before
            // anything is saved.
            WeChatMemCardDto memCardInfo = memberService.GetWxMember(openId);
            if (memCardInfo == null)
            {
                resultData.msg = "会员信息不存在";
                return resultData;
            }


            // Replaced with a success result once the member exists; the later returns keep it,
            // set Fail on it, or return the creation result instead.
            resultData = new ToResultJson(StatusEnum.Success, "000000", "成功");

            //第一步：生成临时订单
            var order = new TodoOrder
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = _WorkContext.ShopID,
                OrderType = (int)OrderTypeEnum.OnlineRecharge,
                BuyerID = billCode,
                State = (int)TodoOrderStateEnum.TodoOrder,
                ErrorMsg = "", //刚生成订单时默认如果错误信息为空，可以认为是待支付
                Amount = decimal.Parse(money),
                Source = (int)TodoOrderSourceEnum.WeChat,
                MemID = memCardInfo.Id, //操作的会员卡ID
                CreateTime = DateTime.Now.ToLongValue(),
                OrderInfoJson = payDetail
            };
            //检查商户是否存在
            ShopMerchantCodeService merchantCodeService = new ShopMerchantCodeService(_WorkContext);
            // The recharge always uses the OnlineRecharge merchant, and no enabled-pay-type check
            // comes before it.
            var merchantCodeInfo = merchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, order.OrderType, false);
            if (merchantCodeInfo.status != 1)
            {
                return new ToResultJson(StatusEnum.Fail, "009901", merchantCodeInfo.msg);
            }
            //订单填充商户信息
            order.SignKey = merchantCodeInfo.PaySignKey;
            order.TerminalId = merchantCodeInfo.PayTerminalID;
            order.MerchantNo = merchantCodeInfo.PayMerchantCode;
            order.ChannelType = merchantCodeInfo.PayChannelType;
            order.ShopMerchantCodeID = merchantCodeInfo.ShopMerchantCodeID;

            // Pay type is fixed to WeChat here and again in the request.
            order.PayType = "010"; //微信支付

            //生成JsPay支付对象
            LuckJsPay payInfo = new LuckJsPay();
            payInfo.app_id = _WorkContext.AuthorizerAppID; //appID
            payInfo.open_id = openId; //微信选填
            // money is parsed the same way as for Amount, so "50" gives 5000 fen; a non-numeric
            // string already throws a FormatException when the order is built, before anything is
            // saved.
            payInfo.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString(); //支付金额，单位分
            payInfo.order_body = $"会员在线充值，会员卡号：{memCardInfo.CardID}";
            payInfo.attach = order.Id; //附加数据，填写本单据ID

            payInfo.pay_type = "010";
            payInfo.channel_type = order.ChannelType; //微信：020
            payInfo.merchant_no = order.MerchantNo; //商户号，
            payInfo.terminal_id = order.TerminalId; //[必需]终端号，
            payInfo.terminal_trace = billCode; //[必需]终端流水号,多门店check创建了一个guid，否则用java过来的
            payInfo.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"); //终端交易时间 格式 yyyyMMddHHmmss
            payInfo.key = order.SignKey; //签名

            payInfo.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn" + "?CompCode=" +
                                 _WorkContext.CompCode + "&BillCode=" + billCode; //支付完成异步通知url
            //新增支付商户信息
            payInfo.ShopID = _WorkContext.ShopID;
            payInfo.ShopName = _WorkContext.ShopName;
            payInfo.CompID = _WorkContext.CompID;
            payInfo.CompCode = _WorkContext.CompCode;

            payInfo.orgNo = string.Empty;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var paymentInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount,
                    payInfo.channel_type);
                if (paymentInfo != null && !string.IsNullOrWhiteSpace(paymentInfo.OrgNo))
                {
                    payInfo.orgNo = paymentInfo.OrgNo;
                }

            }
            //保存机构号
            order.OrgNo = payInfo.orgNo;
            var orderResult = CreateTodoOrder(order, true);
            // A failed save returns the creation result as it is, with its own status, code and
            // message, and no gateway call follows.
            if (orderResult.status != 1)
            {
                return orderResult;
            }

            bool shuntSuccess = true;
            // There is no try/catch around this call: an exception goes to the caller after the
            // order is saved, and no shunt is recorded.
            LuckJsPayResult returnInfo = LuckPayUtility.JsPay(payInfo);
            LoggerHelper.Redis("WxPayByPublic--returnInfo:" + JsonConvert.SerializeObject(returnInfo));

            //只要返回报文状态为01就认为支付请求发起成功
            if (returnInfo.return_code == "01")
            {
                // Only return_code is checked here; result_code is not read, so any answered
                // request sets Success.
                resultData.status = StatusEnum.Success;
                resultData.data = returnInfo;
                shuntSuccess = true;

                //更新本地com_todoorder
                order.OutTradeNo = returnInfo.out_trade_no;
                //异步更新外部订单
                UpdateOrderOutTradeNo(order);
            }
            else
            {
                // A refused request revokes the pending order; revoke failures and exceptions are
                // only logged, and the Fail reply with the gateway message is still returned.
                resultData.status = StatusEnum.Fail;
                resultData.msg = returnInfo.return_msg;
                shuntSuccess = false;

                try
                {
                    //删除刚生成的临时订单
                    var removeOrderResult =
                        RevokeTodoOrder(order, string.Format("支付失败:{0}", returnInfo.return_msg), 1);
                    if (removeOrderResult.status != 1) //删除失败
                    {
                        LoggerHelper.Redis("WxPayByPublic--发起支付失败，删除临时订单失败:" + removeOrderResult.msg);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("WxPayByPublic--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                }
            }

            // Recorded with the OnlineRecharge type for every gateway call that returned.
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(merchantCodeInfo, order.OrderType,
                shuntSuccess);
            return resultData;
        }

        #endregion

        #region 自助买单订单支付
        /// <summary>
        /// 自助买单
        /// </summary>
        /// <param name="memId"></param>
        /// <param name="inputDto"></param>
        /// <param name="dataStr"></param>
        /// <returns></returns>
        public ToResultJson SelfPayByJsPay(string memId, MPIndependentPayPublicOrderDto inputDto, string dataStr)
        {
            var memService = new MemCardService(_WorkContext);
            var compService = new CompService();
            //保存支付日志
            CreateLog(dataStr, inputDto, ActionsType.PayStart, I18n.T("自助买单"),
                OrderTypeEnum.OrderSelfPay.ConvertToDesc(), 1);

            if (String.IsNullOrWhiteSpace(inputDto.PayType))
            {
                inputDto.PayType = "010";
            }

            CompPaymentDto paymentInfo = compService.GetCompPaymentInfo(_WorkContext.CompCode);

            var resultData = new ToResultJson(StatusEnum.Success, "000000", "成功");

            // A memId equal to the company id means paying without a member card; otherwise, and
            // only when the security password is enabled, the card is loaded and a supplied
            // password is compared by MD5 hash.
            if (memId != _WorkContext.CompID.ToString())
            {
                var memcard = new MemCard();
                if (SysArguments.IsEnableSecurityPwd == 1)
                {
                    memcard = _MemCardRepository.Single(p => p.Id == memId && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
                    if (SysArguments.IsEnableSecurityPwd == (int)YesNoEnum.Yes //开启安全密码
                          && !string.IsNullOrEmpty(inputDto.PayDetail.MemberPwd)) //传入安全密码
                    {
                        //密码验证
                        if (SecureHelper.MD5(inputDto.PayDetail.MemberPwd) != memcard.PassWord)
                        {
                            return new ToResultJson(
                                StatusEnum.Fail, "300045");
                        }
                    }
                }
            }


            #region 生成待处理订单及金额比较

            // Built like the fuel order: a new IdWorker id, a GUID BuyerID, the client's order
            // type and PayMoney, and the raw request text as OrderInfoJson.
            var order = new TodoOrder()
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = _WorkContext.ShopID,
                OrderType = inputDto.PayDetail.Order.OrderType,
                BuyerID = Guid.NewGuid().ToString("N"),
                State = (int)TodoOrderStateEnum.TodoOrder,
                ErrorMsg = "", //刚生成订单时默认如果错误信息为空，可以认为是待支付
                Amount = inputDto.PayMoney,
                Source = (int)TodoOrderSourceEnum.WeChat,
                MemID = memId,
                CreateTime = DateTime.Now.ToLongValue(),
                OrderInfoJson = dataStr
            };
            int  orderType = order.OrderType;
            // A TopupId switches only the merchant lookup to OnlineRecharge; the order type and
            // the shunt statistics keep the client's type.
            if (!String.IsNullOrWhiteSpace(inputDto.TopupId))
            {
                orderType = (int)OrderTypeEnum.OnlineRecharge;
            }
            //检查商户是否存在
            ShopMerchantCodeService merchantCodeService = new ShopMerchantCodeService(_WorkContext);
            var merchantCodeInfo = merchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, orderType, false);
            // No enabled-pay-type check comes before this; a missing merchant returns 009901
            // before anything is saved.
            if (merchantCodeInfo.status != 1)
            {
                return new ToResultJson(StatusEnum.Fail, "009901", merchantCodeInfo.msg);
            }
            //订单填充商户信息
            order.SignKey = merchantCodeInfo.PaySignKey;
            order.TerminalId = merchantCodeInfo.PayTerminalID;
            order.MerchantNo = merchantCodeInfo.PayMerchantCode;
            order.ChannelType = merchantCodeInfo.PayChannelType;
            order.ShopMerchantCodeID = merchantCodeInfo.ShopMerchantCodeID;


            order.PayType = inputDto.PayType; //支付类型： 020：支付宝、010：微信支付
            order.Amount = inputDto.PayMoney;

            //生成JsPay支付对象
            LuckJsPay payInfo = new LuckJsPay();
            payInfo.app_id = _WorkContext.AuthorizerAppID; //appID
            payInfo.open_id = inputDto.OpenID; //微信选填
            // Same yuan-to-fen conversion: 8.5 × 100 = 850.0, formatted as "850".
            payInfo.total_fee = long.Parse((inputDto.PayMoney * 100).ToString("F0")).ToString(); //支付金额，单位分
            payInfo.order_body = "自助买单订单支付";
            payInfo.attach = order.Id; //附加数据，填写本单据ID
            payInfo.pay_type = inputDto.PayType;

            payInfo.channel_type = order.ChannelType; //微信：020
            payInfo.merchant_no = order.MerchantNo; //商户号，
            payInfo.terminal_id = order.TerminalId; //[必需]终端号，
            payInfo.terminal_trace = order.BuyerID; //[必需]终端流水号,多门店check创建了一个guid，否则用java过来的
            payInfo.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"); //终端交易时间 格式 yyyyMMddHHmmss
            payInfo.key = order.SignKey; //签名

            payInfo.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn" + "?CompCode=" +
                                 _WorkContext.CompCode + "&BillCode=" + order.BuyerID; //支付完成异步通知url
            //新增支付商户信息
            payInfo.ShopID = _WorkContext.ShopID;
            payInfo.ShopName = _WorkContext.ShopName;
            payInfo.CompID = _WorkContext.CompID;
            payInfo.CompCode = _WorkContext.CompCode;

            // Org number lookup as in the fuel payment; it stays empty when there is no agent
            // account or no OrgNo.
            payInfo.orgNo = string.Empty;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var agentPaymentInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount,
                    payInfo.channel_type);
                if (agentPaymentInfo != null && !string.IsNullOrWhiteSpace(agentPaymentInfo.OrgNo))
                {
                    payInfo.orgNo = agentPaymentInfo.OrgNo;
                }

            }
            //保存机构号
            order.OrgNo = payInfo.orgNo;
            var orderResult = CreateTodoOrder(order, true);
            // The default becomes Fail/999999 after saving and changes only on the 01/03 path.
            resultData = new ToResultJson(StatusEnum.Fail, "999999");
            #endregion

            #region 订单状态判断

            if (orderResult.status == 1)
            {
                bool shuntSuccess = true;
                // There is no try/catch around this call or its handling; an exception leaves the
                // saved order and skips the shunt record.
                LuckJsPayResult returnInfo = LuckPayUtility.JsPay(payInfo);

                LoggerHelper.Redis("MpSelfPayByPublic--returnInfo:" + JsonConvert.SerializeObject(returnInfo));
                // With return_code 01, a result_code of 01 or 03 succeeds; any other value, 02
                // included, keeps Fail and 999999 with the gateway message, leaves the order in
                // place and records the shunt as successful.
                if (returnInfo.return_code == "01")
                {
                    //分流商户支付结果回写
                    if (returnInfo.result_code == "01" || returnInfo.result_code == "03")
                    {
                        resultData.status = StatusEnum.Success;
                        resultData.data = returnInfo;
                        shuntSuccess = true;
                    }
                    else
                    {
                        resultData.msg = returnInfo.return_msg;
                    }

                    //只要每三方参考号存在（只有再02是补偿时是不存在的）
                    if (resultData.status == StatusEnum.Success)
                    {
                        //更新com_todoorder
                        order.OutTradeNo = returnInfo.out_trade_no;
                        //异步更新外部订单
                        UpdateOrderOutTradeNo(order);
                    }
                }
                else //返回报文状态错误
                {
                    // Any other return_code revokes the order; a revoke exception is only logged,
                    // so the reply keeps the gateway message.
                    shuntSuccess = false;
                    try
                    {
                        resultData.status = StatusEnum.Fail;
                        resultData.msg = returnInfo.return_msg;

                        var result = RevokeTodoOrder(order,
                            string.Format("支付失败:{0}", returnInfo.return_msg), 1);
                        if (result.status != 1)
                        {
                            LoggerHelper.Redis("MpSelfPayByPublic--发起支付失败，删除临时订单失败:" + result.msg);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("MpSelfPayByPublic--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                    }
                }

                //商户统计
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(merchantCodeInfo, order.OrderType,
                    shuntSuccess);
            }
            else
            {
                // The same three creation codes are passed through as in the fuel payment; other
                // failures keep 999999.
                if (orderResult.code == "300067" || orderResult.code == "300070" || orderResult.code == "300145") //余额不足，提示充值。
                {
                    resultData.code = orderResult.code;
                }

                resultData.status = StatusEnum.Fail;
                resultData.msg = orderResult.msg;
            }

            #endregion

            return resultData;
        }

        #endregion

        #region 会员等级升级支付

        /// <summary>
        ///     会员等级升级，微信JSPAY支付
        /// </summary>
        /// <returns></returns>
        public ToResultJson WxMemLevelUpByJsPay(WxMemLevelUpPayDto dto)
        {
            // Fail by default; the member is looked up by the DTO's openId and a null result stops
            // before any check of payment settings.
            var resultData = new ToResultJson(StatusEnum.Fail);

            //获取门店会员信息
            var memberService = new WxMemberService(_WorkContext);
            WeChatMemCardDto memCardInfo = memberService.GetWxMember(dto.OpenID);
            if (memCardInfo == null)
            {
                resultData.msg = "会员信息不存在";
                return resultData;
            }
            // 检查企业是否有设置支付
            var compService = new CompService();
            CompPaymentDto paymentInfo = compService.GetCompPaymentInfo(_WorkContext.CompCode);
            // CheckCompPaySetting judges the company's payment settings for WeChat; status 0
            // returns its result as it is, and otherwise its result object is carried on and later
            // updated.
            resultData = CheckCompPaySetting(paymentInfo, "010");
            if (resultData.status == 0)
            {
                return resultData;
            }

            // 读取支付配置
            List<string> payConfigList = new SysArgumentService(_WorkContext).PayOnList().Select(p => p.code).ToList();

            // WeChat must also be in the enabled pay list; this refusal changes only msg on the
            // object from CheckCompPaySetting, so its status and code stay as that check set them.
            if (!payConfigList.Contains("010"))
            {
                resultData.msg = "支付设置未开启微信支付";
                return resultData;
            }




            //第一步：生成临时订单
            var order = new TodoOrder
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = _WorkContext.ShopID,
                OrderType = dto.OrderType,
                BuyerID = Guid.NewGuid().ToString("N"),
                State = (int)TodoOrderStateEnum.TodoOrder,
                ErrorMsg = "", //刚生成订单时默认如果错误信息为空，可以认为是待支付
                Amount = dto.PayMoney,
                Source = (int)TodoOrderSourceEnum.WeChat,
                MemID = memCardInfo.Id, //操作的会员卡ID
                CreateTime = DateTime.Now.ToLongValue(),
                PayType = "010",
                OrderInfoJson = JsonConvert.SerializeObject(dto)
            };

            //检查商户是否存在
            ShopMerchantCodeService merchantCodeService = new ShopMerchantCodeService(_WorkContext);
            // The merchant lookup uses the DTO's order type directly, with no TopupId switch.
            var merchantCodeInfo = merchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, dto.OrderType, false);
            if (merchantCodeInfo.status != 1)
            {
                return new ToResultJson(StatusEnum.Fail, "009901", merchantCodeInfo.msg);
            }
            //订单填充商户信息
            order.SignKey = merchantCodeInfo.PaySignKey;
            order.TerminalId = merchantCodeInfo.PayTerminalID;
            order.MerchantNo = merchantCodeInfo.PayMerchantCode;
            order.ChannelType = merchantCodeInfo.PayChannelType;
            order.ShopMerchantCodeID = merchantCodeInfo.ShopMerchantCodeID;

            //生成JsPay支付对象
            LuckJsPay payInfo = new LuckJsPay();
            payInfo.app_id = _WorkContext.AuthorizerAppID; //appID
            payInfo.open_id = dto.OpenID; //微信选填
            payInfo.total_fee = long.Parse((dto.PayMoney * 100).ToString("F0")).ToString(); //支付金额，单位分
            payInfo.order_body = $"会员自助升级等级，会员卡号：{memCardInfo.CardID}";
            // attach carries BuyerID here, whereas the other three methods send the order Id.
            payInfo.attach = order.BuyerID; //附加数据，填写本单据ID
            payInfo.pay_type = "010";

            payInfo.channel_type = order.ChannelType; //微信：020
            payInfo.merchant_no = order.MerchantNo; //商户号，
            payInfo.terminal_id = order.TerminalId; //[必需]终端号，
            payInfo.terminal_trace = order.BuyerID; //[必需]终端流水号,多门店check创建了一个guid，否则用java过来的
            payInfo.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"); //终端交易时间 格式 yyyyMMddHHmmss
            payInfo.key = order.SignKey; //签名

            payInfo.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn" + "?CompCode=" +
                                 _WorkContext.CompCode + "&BillCode=" + order.BuyerID; //支付完成异步通知url
            //新增支付商户信息
            payInfo.ShopID = _WorkContext.ShopID;
            payInfo.ShopName = _WorkContext.ShopName;
            payInfo.CompID = _WorkContext.CompID;
            payInfo.CompCode = _WorkContext.CompCode;
            payInfo.orgNo = string.Empty;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var agentPaymentInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount,
                    payInfo.channel_type);
                if (agentPaymentInfo != null && !string.IsNullOrWhiteSpace(agentPaymentInfo.OrgNo))
                {
                    payInfo.orgNo = agentPaymentInfo.OrgNo;
                }

            }
            //保存机构号
            order.OrgNo = payInfo.orgNo;
            // A failed save returns the creation result directly, before any gateway call.
            var orderResult = CreateTodoOrder(order, true);
            if (orderResult.status != 1)
            {
                return orderResult;
            }

            // There is no try/catch around the call, and only return_code is checked, as in the
            // recharge payment.
            LuckJsPayResult returnInfo = LuckPayUtility.JsPay(payInfo);
            //只要返回报文状态为01，就认为支付请求发起成功
            if (returnInfo.return_code == "01")
            {
                resultData.status = StatusEnum.Success;
                resultData.data = returnInfo;

                //更新外部交易订单号
                order.OutTradeNo = returnInfo.out_trade_no;
                //异步更新外部订单
                UpdateOrderOutTradeNo(order);
            }
            else
            {
                // A refused request revokes the pending order; revoke failures and exceptions are
                // only logged.
                resultData.status = StatusEnum.Fail;
                resultData.msg = returnInfo.return_msg;

                try
                {
                    //删除刚生成的临时订单
                    var removeOrderResult =
                        RevokeTodoOrder(order, string.Format("支付失败:{0}", returnInfo.return_msg), 1);
                    if (removeOrderResult.status != 1) //删除失败
                    {
                        LoggerHelper.Redis("WxMemLevelUpPayByPublic--发起支付失败，删除临时订单失败:" + removeOrderResult.msg);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("WxMemLevelUpPayByPublic--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                }
            }

            // No merchant shunt statistics are recorded in this method.
            return resultData;
        }

        #endregion
    }
}
