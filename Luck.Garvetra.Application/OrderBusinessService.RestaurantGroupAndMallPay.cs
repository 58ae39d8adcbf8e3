using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Enum;
using Luck.Garvetra.Data.Enums;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class OrderBusinessService : BusinessService
    {
        /// <summary>
        /// 小程序餐饮扫码点餐，暂存点餐记录后，支付。支持多次支付
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SaveRestaurantPayOrderLogTemp(MPRestaurantMiniPayInputDto dto)
        {
            //支付结果
            var result = new ToResultJson(0, "");
            // The whole PayDetail is serialized here and stored as the pending order's
            // OrderInfoJson, so the order content travels with the payment record rather than
            // being looked up again later.
            var orderJson = JsonConvert.SerializeObject(dto.PayDetail);
            var openID = dto.OpenID;
            var appID = dto.AppID;
            var payMoney = dto.PayMoney;
            // This bill code is the key for finding the stored order log below; it must match the
            // log's BillCode within the current company and shop.
            var OrderBillCode = dto.PayDetail.Order.BillCode;
            // A new GUID in "N" format (32 hex digits, no dashes) becomes the BuyerID, the gateway
            // attach and terminal_trace values, and the BillCode parameter of the notify URL, so a
            // payment callback can be matched back to this pending order.
            var buyerID = Guid.NewGuid().ToString("N");

            //获取队列中是否存在订单记录
            var templog = _RestaurantOrderLogRepository.Find(p => p.CompID == _WorkContext.CompID
            && p.ShopID == _WorkContext.ShopID && p.BillCode == OrderBillCode);
            // Only an existing log with a non-blank Id lets payment go ahead; a missing log ends
            // the call with 009905 before any order is created.
            if (templog != null && !string.IsNullOrWhiteSpace(templog.Id))
            {
                // Which status values block payment depends on OrderFlag. For back-office and
                // scanner-gun orders, any Status above 1 is rejected. For mini-app set-meal
                // orders, Status 1 is rejected only when a different OpenID tries to pay, so the
                // same user can pay again, and Status above 1 is rejected. Any other flag passes
                // with no status check.
                if (templog.OrderFlag == OrderSourceFlag.SweepCode4InApp || templog.OrderFlag == OrderSourceFlag.SystemScanCode)
                {
                    //后台发起的订单，或者通过扫码枪扫码点餐发起的订单，只要对应的页面发起支付了，就不允许再发起支付
                    if (templog.Status > 1)
                    {
                        return new ToResultJson(0, "500016");
                    }
                }
                else if (templog.OrderFlag == OrderSourceFlag.MiniAppSetMeal)
                {
                    //来自于小程序扫码点餐的订单
                    if (templog.Status == 1 && dto.OpenID != templog.OrderOpenID)
                    {
                        //已支付的订单，不允许重复支付
                        return new ToResultJson(0, "500014");
                    }
                    else if (templog.Status > 1)
                    {
                        //已关闭的订单，不允许重复支付
                        return new ToResultJson(0, "500016");
                    }

                }



            }
            else
            {
                return new ToResultJson(0, "009905", "单据信息不存在");
            }
            var memID = string.Empty;
            var CardID = string.Empty;
            // When the OpenID/AppID pair resolves to no member, the payment is booked against the
            // company's card whose CardID is "0000", so MemID and the card number in the order
            // body are never empty.
            var memInfo = new WxMemberService(_WorkContext).GetPersonalInfo(openID, appID);
            if (memInfo == null)
            {
                // Single is expected to find exactly one available "0000" card for the company;
                // its Id and CardID stand in for the member on the pending order.
                var m = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == (int)IsDeleteEnum.avaliable && p.CompID == _WorkContext.CompID);
                memID = m.Id;
                CardID = m.CardID;
            }
            else
            {
                memID = memInfo.Id;
                CardID = memInfo.CardID;
            }
            // The pending order starts in the Free state with the amount parsed from the payMoney
            // string. The merchant fields are filled after the lookup below, and OutTradeNo is
            // filled only after the gateway answers.
            var todoOrder = new TodoOrder
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = _WorkContext.ShopID,
                OrderType = (int)TodoOrderTypeEnum.Restaurant,
                BuyerID = buyerID,
                State = (int)TodoOrderStateEnum.Free,
                ErrorMsg = "",
                Amount = decimal.Parse(payMoney),
                Source = (int)TodoOrderSourceEnum.MemCardPayingCode,
                MemID = memID,
                CreateTime = DateTime.Now.ToLongValue(),
                PayType = AppConsts.PayType_WeChat,
                OrderInfoJson = orderJson
            };
            var merchantNo = string.Empty;
            var terminalID = string.Empty;
            var signKey = string.Empty;
            var tradeType = string.Empty;
            var shopMerchantCodeID = string.Empty;
            // Picks the merchant account for this shop and the Restaurant order type. Any status
            // other than 1 stops the payment with 009901 and the service's message, before
            // anything is persisted.
            var r = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)TodoOrderTypeEnum.Restaurant, false);
            if (r.status != 1)
            {
                return new ToResultJson(0, "009901", r.msg);
            }
            merchantNo = r.PayMerchantCode;
            terminalID = r.PayTerminalID;
            signKey = r.PaySignKey;
            tradeType = r.PayChannelType;
            shopMerchantCodeID = r.ShopMerchantCodeID;
            todoOrder.SignKey = signKey;
            todoOrder.TerminalId = terminalID;
            todoOrder.MerchantNo = merchantNo;
            todoOrder.ChannelType = tradeType;
            todoOrder.ShopMerchantCodeID = shopMerchantCodeID;
            //微信支付参数赋值
            var jsPay = new LuckJsPay();
            jsPay.app_id = appID;
            jsPay.open_id = openID;
            // Converts yuan to fen: "12.5" becomes 1250, and "0.016" becomes 1.600, which F0
            // formats as "2". The long.Parse round-trip makes sure the field holds a whole integer
            // string.
            jsPay.total_fee = long.Parse((decimal.Parse(payMoney) * 100).ToString("F0")).ToString();//转换为分
            jsPay.order_body = "小程序扫码点餐消费支付，会员卡号：" + CardID;
            jsPay.attach = buyerID;//交易标识，作为关联后付费会员操作记录Id 
            jsPay.pay_type = AppConsts.PayType_WeChat;
            jsPay.channel_type = todoOrder.ChannelType;
            jsPay.merchant_no = todoOrder.MerchantNo;
            jsPay.terminal_id = todoOrder.TerminalId;
            jsPay.terminal_trace = buyerID;
            jsPay.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            jsPay.key = todoOrder.SignKey;
            // The callback goes to the company's WeChat domain and carries CompCode plus the buyer
            // ID as BillCode, which is how the return handler finds this pending order.
            jsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + buyerID;
            jsPay.ShopID = _WorkContext.ShopID;
            jsPay.ShopName = _WorkContext.ShopName;
            jsPay.CompID = _WorkContext.CompID;
            jsPay.CompCode = _WorkContext.CompCode;
            // food_order_type is set only when the channel type is "01"; for any other channel the
            // field is left at its default.
            if (jsPay.channel_type == "01")
            {
                jsPay.food_order_type = "qr_order";
            }
            jsPay.orgNo = string.Empty;
            // orgNo stays empty unless the company has an agent account and the lookup for that
            // account and channel type returns a non-blank OrgNo.
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var agentOrgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPay.channel_type);
                if (agentOrgNoInfo != null && !string.IsNullOrWhiteSpace(agentOrgNoInfo.OrgNo))
                {
                    jsPay.orgNo = agentOrgNoInfo.OrgNo;
                }

            }
            // OrgNo is copied onto the order before CreateTodoOrder so that the persisted record
            // carries the same value sent to the gateway.
            todoOrder.OrgNo = jsPay.orgNo;
            // The pending order is saved before the gateway is called, so the callback and the
            // OutTradeNo update below both have a record to work on.
            ToResultJson response = CreateTodoOrder(todoOrder); //创建临时订单
            //返回数据
            result = new ToResultJson(0, "999999");
            // The gateway is called only after the pending order was created; otherwise no gateway
            // call or merchant-usage record happens at all.
            if (response.status == 1)
            {
                // This flag tells the merchant-code service whether this merchant account handled
                // the request. It ends up false on a business failure, a gateway rejection or any
                // exception.
                var isUsedMerchantNoOK = true;
                try
                {
                    // The mini-program pay call goes to the gateway. Its full response is logged
                    // before it is inspected, so failed requests can be traced.
                    var returnInfo = LuckPayUtility.MiniPay(jsPay);
                    LoggerHelper.Redis("SaveRestaurantPayOrderLogTemp--returnInfo:" + JsonConvert.SerializeObject(returnInfo));
                    // return_code "01" is the only value treated as an accepted request. Inside
                    // it, result_code "02" is the failure branch; any other result_code counts as
                    // success.
                    if (returnInfo.return_code == "01")
                    {
                        //业务发起成功，

                        if (returnInfo.result_code == "02")
                        {
                            isUsedMerchantNoOK = false;
                            //订单支付失败，提示错误原因
                            result.status = 0;
                            result.msg = returnInfo.return_msg;
                            // The pending order is revoked with the gateway message as its reason.
                            // A revoke that reports failure is only logged, and the caller still
                            // sees the gateway message.
                            var revokeRes = RevokeTodoOrder(todoOrder, string.Format("支付失败:{0}", returnInfo.return_msg));
                            if (revokeRes.status != 1) //若删除小票失败，记录日志供核查
                            {
                                LoggerHelper.Redis("OrderBusinessService->SaveRestaurantPayOrderLogTemp->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokeRes.msg);
                            }
                        }
                        else
                        {
                            // On success the raw gateway response is handed back as data, which
                            // the caller needs to start payment on the client.
                            result.status = 1;
                            result.data = returnInfo;
                            isUsedMerchantNoOK = true;
                            if (result.status == 1)
                            {
                                // The gateway's out_trade_no is saved on the already-created
                                // order, linking it to the gateway transaction.
                                todoOrder.OutTradeNo = returnInfo.out_trade_no;
                                UpdateOrderOutTradeNo(todoOrder);
                            }
                        }

                    }
                    else
                    {
                        // A non-"01" return_code gets its own try block around the revoke, so a
                        // revoke exception becomes the result message instead of reaching the
                        // outer catch.
                        isUsedMerchantNoOK = false;
                        try
                        {
                            result.status = 0;
                            result.msg = returnInfo.return_msg;
                            var revokeRes = RevokeTodoOrder(todoOrder, string.Format("支付失败:{0}", returnInfo.return_msg));
                            if (revokeRes.status != 1) //若删除小票失败，记录日志供核查
                            {
                                LoggerHelper.Redis("OrderBusinessService->SaveRestaurantPayOrderLogTemp->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokeRes.msg);
                            }
                        }
                        catch (Exception ex2)
                        {
                            result.status = 0;
                            result.msg = ex2.Message;
                            LoggerHelper.Error("OrderBusinessService->SaveRestaurantPayOrderLogTemp->RevokeTodoOrder-发起支付失败，删除临时订单异常:" + ex2.Message, ex2);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from MiniPay, the logging, the OutTradeNo update or the first
                    // revoke lands here. The exception message replaces any message already set.
                    isUsedMerchantNoOK = false;
                    LoggerHelper.Error("OrderBusinessService->SaveRestaurantPayOrderLogTemp:" + ex.Message, ex);
                    result.status = 0;
                    result.msg = ex.Message;
                }

                // Runs after every gateway attempt, success or not, so per-merchant usage counts
                // include failures, with the outcome flag from above.
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(r, (int)TodoOrderTypeEnum.Restaurant, isUsedMerchantNoOK);
            }
            else
            {
                // Only these three creation codes are copied to the caller; any other failure
                // keeps 999999 as the code and passes on only CreateTodoOrder's message.
                if (response.code == "300067" || response.code == "300070" || response.code == "300145")
                {
                    result.code = response.code;
                }
                result.status = 0;
                result.msg = response.msg;
            }
            return result;

        }

        /// <summary>
        /// 会员中心--公众号消费支付
        /// </summary>
        /// <returns></returns>
        public ToResultJson MpGroupPayByPublic(string money, string openId, string appid, string payDetail)
        {
            //支付结果
            var result = new ToResultJson(0, "");
            // Same flow as the restaurant payment, but for a group-buying purchase. The buyer ID
            // is created first, although it is used only once the pending order is built.
            var buyerID = Guid.NewGuid().ToString("N");
            // Payment is refused with 300011 unless the company's enabled payment list contains
            // the WeChat pay type.
            var sysPaySet = new SysArgumentService(_WorkContext).PayOnList();
            if (!sysPaySet.Any(p => p.code == AppConsts.PayType_WeChat))
            {
                result.code = "300011";
                result.msg = "企业未启用微信支付功能";//error=300011企业未启用微信支付功能
                return result;
            }
            var memID = string.Empty;
            var CardID = string.Empty;
            var memInfo = new WxMemberService(_WorkContext).GetPersonalInfo(openId, appid);
            if (memInfo == null)
            {
                var m = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == (int)IsDeleteEnum.avaliable && p.CompID == _WorkContext.CompID);
                memID = m.Id;
                CardID = m.CardID;
            }
            else
            {
                //验证卡的有效性
                if (memInfo.PassDate != 0 && memInfo.PassDate < DateTime.Now.ToShortValue())
                {
                    // A PassDate of 0 means no expiry. Otherwise a PassDate earlier than today's
                    // short date value rejects the member with 300137; an unknown member skips
                    // this check and uses the "0000" card.
                    result.code = "300137";
                    result.msg = "会员已过期";//error=300137会员已过期
                    return result;
                }
                memID = memInfo.Id;
                CardID = memInfo.CardID;
            }

            //订单信息
            var groupDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(payDetail);//json字符串转为对象  
            // payDetail is parsed into the group-consume DTO, and its GroupSettingID must match an
            // available group-buying setting of this company; a null result returns 990055.
            var group = _MpGroupBuyingSettingRepository.Single(p => p.Id == groupDto.GroupBuyingLog.GroupSettingID && p.CompID == _WorkContext.CompID && p.IsDelete == (int)IsDeleteEnum.avaliable);
            if (group == null)
            {
                return new ToResultJson(0, "990055");//拼团不存在
            }
            if (group.State == (int)MpGroupBuyingSettingEnum.failure)
            {
                return new ToResultJson(0, "990056");//拼团活动已失效
            }
            if (group.State == (int)MpGroupBuyingSettingEnum.end)
            {
                return new ToResultJson(0, "990057");//拼团已结束
            }
            // The current long-format timestamp must fall within GroupStartTime and GroupEndTime
            // inclusive; either bound being crossed returns 990058.
            if (group.GroupStartTime > DateTime.Now.ToLongValue() || group.GroupEndTime < DateTime.Now.ToLongValue())
            {
                return new ToResultJson(0, "990058");//该活动不在活动时间内
            }

            //开团/参与
            if (!string.IsNullOrEmpty(groupDto.GroupBuyingLog.GroupID))
            {
                //参与
                var groupLog = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == groupDto.GroupBuyingLog.GroupID);
                // A non-empty GroupID means joining an existing group. Only a found log in the
                // success or fail state blocks payment; a missing log or any other state lets
                // payment go ahead. An empty GroupID skips this check entirely.
                if (groupLog != null && !string.IsNullOrWhiteSpace(groupLog.Id))
                {
                    if (groupLog.GroupState == ((int)MpGroupBuyingGroupLogEnum.success))
                    {
                        return new ToResultJson(0, "990064");//团已成功
                    }
                    else if (groupLog.GroupState == ((int)MpGroupBuyingGroupLogEnum.fail))
                    {
                        return new ToResultJson(0, "990065");//团已失败
                    }
                }
            }

            // The raw payDetail string, not a re-serialized object, is stored as OrderInfoJson
            // under the BusinessMpGroup order type.
            var todoOrder = new TodoOrder
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode,
                MasterID = _WorkContext.UID,
                ShopID = _WorkContext.ShopID,
                OrderType = (int)TodoOrderTypeEnum.BusinessMpGroup,
                BuyerID = buyerID,
                State = (int)TodoOrderStateEnum.Free,
                ErrorMsg = "",
                Amount = decimal.Parse(money),
                Source = (int)TodoOrderSourceEnum.MemCardPayingCode,
                MemID = memID,
                CreateTime = DateTime.Now.ToLongValue(),
                PayType = AppConsts.PayType_WeChat,
                OrderInfoJson = payDetail
            };
            var merchantNo = string.Empty;
            var terminalID = string.Empty;
            var signKey = string.Empty;
            var tradeType = string.Empty;
            var shopMerchantCodeID = string.Empty;
            // The merchant lookup uses the BusinessMpGroup order type, the same value used later
            // when recording merchant usage.
            var r = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)TodoOrderTypeEnum.BusinessMpGroup, false);
            if (r.status != 1)
            {
                return new ToResultJson(0, "009901", r.msg);
            }
            merchantNo = r.PayMerchantCode;
            terminalID = r.PayTerminalID;
            signKey = r.PaySignKey;
            tradeType = r.PayChannelType;
            shopMerchantCodeID = r.ShopMerchantCodeID;
            todoOrder.TerminalId = terminalID;
            todoOrder.MerchantNo = merchantNo;
            todoOrder.SignKey = signKey;
            todoOrder.ChannelType = tradeType;
            todoOrder.ShopMerchantCodeID = shopMerchantCodeID;
            //微信支付参数赋值
            var jsPay = new LuckJsPay();
            jsPay.app_id = appid;
            jsPay.open_id = openId;
            // Uses the same yuan-to-fen conversion as the restaurant payment, for example "99.9"
            // gives "9990".
            jsPay.total_fee = long.Parse((decimal.Parse(money) * 100).ToString("F0")).ToString();//转换为分
            jsPay.order_body = "会员拼团消费支付，会员卡号：" + CardID;
            jsPay.attach = buyerID;//交易标识，作为关联后付费会员操作记录Id 
            jsPay.pay_type = AppConsts.PayType_WeChat;
            jsPay.channel_type = todoOrder.ChannelType;
            jsPay.merchant_no = todoOrder.MerchantNo;
            jsPay.terminal_id = todoOrder.TerminalId;
            jsPay.terminal_trace = buyerID;
            jsPay.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            jsPay.key = todoOrder.SignKey;
            jsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + buyerID;
            jsPay.ShopID = _WorkContext.ShopID;
            jsPay.ShopName = _WorkContext.ShopName;
            jsPay.CompID = _WorkContext.CompID;
            jsPay.CompCode = _WorkContext.CompCode;
            jsPay.orgNo = string.Empty;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var agentOrgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPay.channel_type);
                if (agentOrgNoInfo != null && !string.IsNullOrWhiteSpace(agentOrgNoInfo.OrgNo))
                {
                    jsPay.orgNo = agentOrgNoInfo.OrgNo;
                }

            }
            todoOrder.OrgNo = jsPay.orgNo;
            // From here on the result handling matches the restaurant method step for step:
            // create, call MiniPay, then store OutTradeNo or revoke, then record merchant usage.
            ToResultJson response = CreateTodoOrder(todoOrder); //创建临时订单
            //返回数据
            result = new ToResultJson(0, "999999");
            if (response.status == 1)
            {
                var isUsedMerchantNoOK = true;
                try
                {
                    // An exception here or in the handling below is caught by the outer catch and
                    // marks the merchant code as failed.
                    var returnInfo = LuckPayUtility.MiniPay(jsPay);
                    LoggerHelper.Redis("MpGroupPayByPublic--returnInfo:" + JsonConvert.SerializeObject(returnInfo));
                    if (returnInfo.return_code == "01")
                    {
                        //业务发起成功，

                        if (returnInfo.result_code == "02")
                        {
                            isUsedMerchantNoOK = false;
                            //订单支付失败，提示错误原因
                            result.status = 0;
                            result.msg = returnInfo.return_msg;
                            var revokeRes = RevokeTodoOrder(todoOrder, string.Format("支付失败:{0}", returnInfo.return_msg));
                            if (revokeRes.status != 1) //若删除小票失败，记录日志供核查
                            {
                                LoggerHelper.Redis("OrderBusinessService->MpGroupPayByPublic->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokeRes.msg);
                            }
                        }
                        else
                        {
                            result.status = 1;
                            result.data = returnInfo;
                            isUsedMerchantNoOK = true;
                            if (result.status == 1)
                            {
                                todoOrder.OutTradeNo = returnInfo.out_trade_no;
                                UpdateOrderOutTradeNo(todoOrder);
                            }
                        }
                    }
                    else
                    {
                        // Rejected gateway requests revoke the pending order inside their own try,
                        // so a revoke exception only changes the message.
                        isUsedMerchantNoOK = false;
                        try
                        {
                            result.status = 0;
                            result.msg = returnInfo.return_msg;
                            var revokeRes = RevokeTodoOrder(todoOrder, string.Format("支付失败:{0}", returnInfo.return_msg));
                            if (revokeRes.status != 1) //若删除小票失败，记录日志供核查
                            {
                                LoggerHelper.Redis("OrderBusinessService->MpGroupPayByPublic->RevokeTodoOrder-发起支付失败，删除临时订单失败:" + revokeRes.msg);
                            }
                        }
                        catch (Exception ex2)
                        {
                            result.status = 0;
                            result.msg = ex2.Message;
                            LoggerHelper.Error("OrderBusinessService->MpGroupPayByPublic->RevokeTodoOrder-发起支付失败，删除临时订单异常:" + ex2.Message, ex2);
                        }
                    }
                }
                catch (Exception ex)
                {
                    isUsedMerchantNoOK = false;
                    LoggerHelper.Error("OrderBusinessService->MpGroupPayByPublic:" + ex.Message, ex);
                    result.status = 0;
                    result.msg = ex.Message;
                }

                // Recorded whether or not the gateway accepted the request, using the
                // BusinessMpGroup order type.
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(r, (int)TodoOrderTypeEnum.BusinessMpGroup, isUsedMerchantNoOK);
            }
            else
            {
                if (response.code == "300067" || response.code == "300070" || response.code == "300145")
                {
                    result.code = response.code;
                }
                result.status = 0;
                result.msg = response.msg;
            }
            return result;

        }

        /// <summary>
        /// 微商城订单付费--微信公众号支付
        /// </summary>
        /// <returns></returns>
        public ToResultJson WxMallByJsPay(string memId, string billCode, string payMoney, string code, string payDetail)
        {
            // The result starts with status 0, so early returns that only set msg still report
            // failure.
            var result = new ToResultJson(0, "");
            //是有有绑定会员
            var cardService = new MemCardService(_WorkContext);
            // The member is looked up by ID rather than by OpenID, and a missing card stops the
            // payment before any settings are checked.
            var memCard = cardService.GetByID(memId);

            if (memCard == null)
            {
                result.msg = "会员信息不存在";
                return result;
            }

            var compService = new CompService();
            var compSettingDto = compService.GetCompPaymentInfo(_WorkContext.CompCode);//企业设置的支付配置信息
            var payType = AppConsts.PayType_WeChat;
            // The company payment configuration is checked first, and the result object is
            // replaced by the check's result. A status of 0 is returned as-is, carrying the
            // check's own code and message.
            result = CheckCompPaySetting(compSettingDto, payType); //校验企业是否配置了支付
            if (result.status == 0)
            {
                return result;
            }
            var sysPaySetList = new SysArgumentService(_WorkContext).PayOnList();
            // Even with the company configured, the enabled payment list must also contain the
            // WeChat pay type.
            if (!sysPaySetList.Select(p => p.code).ToList().Contains(AppConsts.PayType_WeChat))
            {
                result.msg = "支付设置未开启微信支付";
                return result;
            }
            #region 准备支付参数
            // Unlike the other two methods, this pending order also stores the caller's billCode,
            // while the buyer ID still drives attach, terminal_trace and the callback.
            var buyerID = Guid.NewGuid().ToString("N");
            var todoOrder =
                new TodoOrder
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = _WorkContext.CompID,
                    CompCode = _WorkContext.CompCode,
                    MasterID = _WorkContext.UID,
                    ShopID = _WorkContext.ShopID,
                    OrderType = 7,
                    BuyerID = buyerID,
                    State = (int)TodoOrderStateEnum.Free,
                    ErrorMsg = "",
                    Amount = decimal.Parse(payMoney),
                    Source = (int)TodoOrderSourceEnum.MemCardPayingCode,
                    MemID = memCard.Id,
                    CreateTime = DateTime.Now.ToLongValue(),
                    PayType = AppConsts.PayType_WeChat,
                    OrderInfoJson = payDetail,//订单信息json信息
                    BillCode = billCode
                };
            var merchantNo = string.Empty;
            var terminalID = string.Empty;
            var signKey = string.Empty;
            var tradeType = string.Empty;
            var shopMerchantCodeID = string.Empty;
            // The literal 7 is used both as the pending order's OrderType and for the merchant
            // lookup, so the two values must stay equal.
            var r = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, 7, false);
            if (r.status != 1)
            {
                return new ToResultJson(0, "009901", r.msg);
            }
            merchantNo = r.PayMerchantCode;
            terminalID = r.PayTerminalID;
            signKey = r.PaySignKey;
            tradeType = r.PayChannelType;
            shopMerchantCodeID = r.ShopMerchantCodeID;
            todoOrder.MerchantNo = merchantNo;
            todoOrder.TerminalId = terminalID;
            todoOrder.SignKey = signKey;
            todoOrder.ChannelType = tradeType;
            todoOrder.ShopMerchantCodeID = shopMerchantCodeID;
            // The OpenID is resolved from the member ID and the authorizer AppID, and that same
            // AppID is the one sent as app_id.
            var openId = new WxMemberService(_WorkContext).GetOpenID(memId, _WorkContext.AuthorizerAppID);
            //微信支付参数赋值
            var jsPay = new LuckJsPay();
            jsPay.app_id = _WorkContext.AuthorizerAppID;
            jsPay.open_id = openId;
            // The amount is converted to fen in the same way as above, for example "0.01" gives
            // "1".
            jsPay.total_fee = long.Parse((decimal.Parse(payMoney) * 100).ToString("F0")).ToString();//转换为分
            jsPay.order_body = "微商城订单支付，会员卡号：" + memCard.CardID;
            jsPay.attach = todoOrder.BuyerID;//交易标识，作为关联后付费会员操作记录Id 
            jsPay.pay_type = AppConsts.PayType_WeChat;
            jsPay.channel_type = todoOrder.ChannelType;
            jsPay.merchant_no = todoOrder.MerchantNo;
            jsPay.terminal_id = todoOrder.TerminalId;
            jsPay.terminal_trace = todoOrder.BuyerID;
            jsPay.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            jsPay.key = todoOrder.SignKey;
            jsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + todoOrder.BuyerID;
            jsPay.ShopID = _WorkContext.ShopID;
            jsPay.ShopName = _WorkContext.ShopName;
            jsPay.CompID = _WorkContext.CompID;
            jsPay.CompCode = _WorkContext.CompCode;
            jsPay.orgNo = string.Empty;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var agentOrgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPay.channel_type);
                if (agentOrgNoInfo != null && !string.IsNullOrWhiteSpace(agentOrgNoInfo.OrgNo))
                {
                    jsPay.orgNo = agentOrgNoInfo.OrgNo;
                }

            }
            todoOrder.OrgNo = jsPay.orgNo;
            // The create result becomes the method result, so a creation failure is returned
            // unchanged with its own status, code and message.
            result = CreateTodoOrder(todoOrder); //创建临时订单
            #endregion
            #region 向收银宝服务端发起下单，获取支付交易二维码、以及订单号
            if (result.status != 1)
            {
                return result;
            }
            // This uses the JsPay gateway call rather than MiniPay. An exception from it is not
            // caught here and reaches the caller with the pending order still in place, and no
            // merchant usage is recorded in this method.
            var returnInfo = LuckPayUtility.JsPay(jsPay);
            // A "01" return_code is treated as success without a result_code check; the response
            // becomes the data and its out_trade_no is saved on the order.
            if (returnInfo.return_code == "01")
            {
                //业务发起成功，
                result.status = 1;
                result.data = returnInfo;
                todoOrder.OutTradeNo = returnInfo.out_trade_no;
                UpdateOrderOutTradeNo(todoOrder);
            }
            else
            {
                // The gateway message is set before the revoke. A revoke failure or exception is
                // only logged, so the caller always sees the gateway's reason.
                result.status = 0;
                result.msg = returnInfo.return_msg;
                try
                {
                    var revokeRes = RevokeTodoOrder(todoOrder, string.Format("支付失败:{0}", returnInfo.return_msg));
                    if (revokeRes.status != 1) //若删除小票失败，记录日志供核查
                    {
                        LoggerHelper.Redis("MallPayByPublic--发起支付失败，删除临时订单失败:" + revokeRes.msg);
                    }
                }
                catch (Exception ex2)
                {
                    LoggerHelper.Error("MallPayByPublic--发起支付失败，删除临时订单异常:" + ex2.Message, ex2);
                }
            }
            #endregion
            // When the gateway accepts the request, the result is CreateTodoOrder's result with
            // status 1 and the gateway response as data.
            return result;
        }
    }
}
