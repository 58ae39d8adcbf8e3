/*
 * Web API actions for barcode payment on temporary orders, for polling an order by its payment
 * serial number, and for count-card recharge orders: create, page, detail, reprint and revoke.
 * Each action reads the ChainWorkContext from Request.Properties["ApiWorkContext"] into the shared
 * _WorkContext field and reads its JSON input from Request.Properties["ApiActionParameters"]. It
 * then turns that input into a DTO or a string dictionary, checks the required keys, and calls
 * service objects built per call with the same context. Those services hold the business rules,
 * while the actions choose result codes and wrap the service output in ToResultJson.
 */
using System;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 条码支付-根据临时订单表
        /// 用于支付宝和微信两个渠道有流水号
        /// 获取条码支付结果(99999收款失败)
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ComboBarcodePayByTempOrder([FromBody]string param_style)
        {
            //业务基础参数
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            // Without a work context no service can be built, so the action stops with the generic
            // 009901 code.
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            #region  检查订单消费线程是否繁忙
            var dotaskService = new DoTaskLogService(_WorkContext);
            // While DoTaskLogService reports a running task, the action refuses to charge, so no
            // payment starts during that processing.
            if (dotaskService.HasTask())
            {
                return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
            }
            #endregion

            var argument = Request.Properties["ApiActionParameters"].ToString();
            ComboBarcodePayDto model = null;
            try
            {
                // A malformed body is logged together with the raw text and answered with 009901,
                // so the temporary order is left untouched.
                model = JsonConvert.DeserializeObject<ComboBarcodePayDto>(argument);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(@"支付新流程更新临时表 提交数据异常：" + argument, ex);
                return new ToResultJson(0, "009901");
            }

            if (model == null) return new ToResultJson(0, "009901");
            // An empty result is created up front because the success response at the end returns
            // it even when the payment block exits early through an exception.
            LuckBarcodePayResult result = new LuckBarcodePayResult();

            try
            {
                // The temporary order must still exist, since its OrderType picks the merchant
                // code and its id is updated or deleted after the charge.
                var orderTemp = new OrderTempService(_WorkContext).GetOrderTempById(model.OrderTempId);
                if (orderTemp == null) return new ToResultJson(0, "990129", "原临时订单已失效，请重新扫码支付");
                //pc线下手动选专属码的，专属码charge（扫错码的场景）
                if (!string.IsNullOrWhiteSpace(model.PayType))
                {
                    // The payment type is inferred from the scanned code itself, so a code of the
                    // wrong kind for the chosen PayType can be caught before anything is charged.
                    var authNoPayType = GetPayType(model.AuthNo);
                    // A result of "-1" means no known code type, and the temporary order is
                    // removed so that the client must start over.
                    if (authNoPayType == "-1")
                    {
                        new OrderTempService(_WorkContext).DeleteOrderTemp(model.OrderTempId);
                        return new ToResultJson(0, "990119", "付款码无效");
                    }
                    // On a mismatch the temporary order is deleted first, then each known PayType
                    // gets its own prompt code, for example 010 → 990122 and 020 → 990123.
                    if (authNoPayType != model.PayType)
                    {
                        //删除临时订单
                        new OrderTempService(_WorkContext).DeleteOrderTemp(model.OrderTempId);
                        if (model.PayType == "010")
                        {
                            return new ToResultJson(0, "990122", "请输入微信付款码");
                        }
                        if (model.PayType == "020")
                        {
                            return new ToResultJson(0, "990123", "请输入支付宝付款码");
                        }
                        if (model.PayType == "200")
                        {
                            return new ToResultJson(0, "990133", "请输入数字人民币付款码");
                        }
                        if (model.PayType == "300")
                        {
                            return new ToResultJson(0, "990135", "请输入一卡通付款码");
                        }
                        // Any other PayType value falls back to the expired-order message.
                        return new ToResultJson(0, "990129", "原临时订单已失效，请重新扫码支付");
                    }
                }

                var comp = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);

                string paysignkey = string.Empty;
                string shopPayMerchantCode = string.Empty;
                string terminalID = string.Empty;
                string shopPayChannelType = string.Empty;
                string shopMerchantCodeID = string.Empty;
                // The merchant code is chosen per shop and order type, and status 1 is the only
                // value that lets the charge continue; otherwise its msg is passed back.
                var merchantCodeInfo = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, orderTemp.OrderType, false);
                if (merchantCodeInfo.status != 1)
                {
                    return new ToResultJson(0, "009901", merchantCodeInfo.msg);
                }
                shopPayMerchantCode = merchantCodeInfo.PayMerchantCode;
                terminalID = merchantCodeInfo.PayTerminalID;
                paysignkey = merchantCodeInfo.PaySignKey;
                shopPayChannelType = merchantCodeInfo.PayChannelType;
                shopMerchantCodeID = merchantCodeInfo.ShopMerchantCodeID;

                // total_fee is in the smallest currency unit, so PayMoney 12.34 becomes 1234 and
                // is formatted with no decimals. terminal_trace is a 32-character hex GUID, which
                // is kept on the temporary order.
                LuckBarcodePay model_pay = new LuckBarcodePay()
                {
                    attach = string.Empty,
                    auth_no = model.AuthNo,
                    channel_type = shopPayChannelType,
                    key = paysignkey,
                    merchant_no = shopPayMerchantCode,
                    order_body = "在线支付",
                    terminal_id = terminalID,
                    terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                    terminal_trace = Guid.NewGuid().ToString("N").ToString(),
                    total_fee = (model.PayMoney * 100).ToString("f0")
                };
                // orgNo stays empty unless the context has an agent account with a non-blank OrgNo
                // for this channel type.
                model_pay.orgNo = string.Empty;
                if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
                {
                    var agentInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, model_pay.channel_type);
                    if (agentInfo != null && !string.IsNullOrWhiteSpace(agentInfo.OrgNo))
                    {
                        model_pay.orgNo = agentInfo.OrgNo;
                    }
                }
                bool update_ok = true;
                // A return_code of "01" is the only outcome that counts as success for the
                // merchant-code count. Any other return_code deletes the temporary order.
                result = LuckPayUtility.ComboBarcodePay(model_pay);
                if (result.return_code == "01")
                {
                    update_ok = true;
                    // Only when result_code is not "02" are the payment identifiers stored on the
                    // temporary order. With "02" the order is deleted, even though return_code was
                    // "01".
                    if (result.result_code != "02")
                    {
                        new OrderTempService(_WorkContext).UpdateOrderTemp(new OrderTempModifyDto()
                        {
                            Id = model.OrderTempId,
                            OutTradeNo = result.out_trade_no,
                            PayType = result.pay_type,
                            TerminalTrace = model_pay.terminal_trace,
                            ShopMerchantCodeID = shopMerchantCodeID
                        });
                    }
                    else//等待用户输入密码
                    {
                        //删除临时订单
                        new OrderTempService(_WorkContext).DeleteOrderTemp(model.OrderTempId);
                    }
                }
                else//失败则删除临时添加
                {
                    update_ok = false;
                    //删除临时订单
                    new OrderTempService(_WorkContext).DeleteOrderTemp(model.OrderTempId);
                }
                // The usage count for this merchant code is recorded with the success flag, and
                // this runs after the temporary order has been updated or deleted.
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(merchantCodeInfo, orderTemp.OrderType, update_ok);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here, so the caller still gets code 1 with whatever
                // result held at that point.
                LoggerHelper.Error("支付新流程更新临时表", ex);
            }
            // Business failures travel inside data (the LuckBarcodePayResult), not in the outer
            // code.
            return new ToResultJson(1, "000000")
            {
                msg = "调用成功",
                data = result
            };
        }

        /// <summary>
        /// 预支付并添加临时表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson OnlinePayTempOrder([FromBody]string param_style)
        {
            //业务基础参数
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            var argument = Request.Properties["ApiActionParameters"].ToString();
            OnlinePayTempOrderDto model = null;
            try
            {
                model = JsonConvert.DeserializeObject<OnlinePayTempOrderDto>(argument);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(@"预支付并添加临时表 提交数据异常：" + argument, ex);
                return new ToResultJson(0, "009901");
            }

            if (model == null) return new ToResultJson(0, "009901");
            // If the service throws, the default result gets code 009902 and the exception
            // message, and is then returned.
            ToResultJson result = new ToResultJson(0, "");
            try
            {
                // The raw argument string is passed along with the parsed model.
                result = new OrderTempService(_WorkContext).OnlinePayCheckOrderTemp(model, argument);
            }
            catch (Exception ex)
            {
                result.code = "009902";
                result.msg = ex.Message;
                LoggerHelper.Error("预支付并添加临时表", ex);
            }

            return result;
        }

        /// <summary>
        /// 预支付并添加临时表-根据二维码获取到授权码
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson OnlinePrePayByBarcodePay([FromBody]string param_style)
        {
            //业务基础参数
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            var argument = Request.Properties["ApiActionParameters"].ToString();
            OnlinePayTempOrderDto model = null;
            try
            {
                model = JsonConvert.DeserializeObject<OnlinePayTempOrderDto>(argument);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(@"预支付并添加临时表 提交数据异常：" + argument, ex);
                return new ToResultJson(0, "009901");
            }

            if (model == null) return new ToResultJson(0, "009901");

            #region  增加判断会员状态
            // A member that is found with any State other than 0 is rejected. An unknown MemID
            // passes through to the limit service.
            if (!string.IsNullOrWhiteSpace(model.MemID))
            {
                var memcardModel = new MemCardService(_WorkContext).GetByID(model.MemID);
                if (memcardModel != null && memcardModel.State != 0)
                {
                    return new ToResultJson(0, "009001", "会员状态异常");
                }
            }
            #endregion

            ToResultJson result = new ToResultJson(0, "009901");
            try
            {
                //现金预约次数只能处理一条的限制
                var res_Limit = new MemberConsumeLimitService(_WorkContext).MemberConsumeLimit(model.MemID, argument, "OnlinePrePayByBarcodePay");
                // MemberConsumeLimit wraps the actual response in its data field, which is cast
                // back to ToResultJson.
                result = (ToResultJson)res_Limit.data;
            }
            catch (Exception ex)
            {
                result.msg = ex.Message;
                LoggerHelper.Error("预支付并添加临时表", ex);
            }

            return result;
        }


        /// <summary>
        /// 关于下单 从付款后 到 出票的api调用
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [LimitCheck]
        public ToResultJson QueryPayByBarcodePay([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            #region  检查订单消费线程是否繁忙
            var dotaskService = new DoTaskLogService(_WorkContext);
            if (dotaskService.HasTask())
            {
                return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
            }
            #endregion

            //业务基础参数
            var argument = Request.Properties["ApiActionParameters"].ToString();
            //验证参数
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(argument);
            // A missing OutTradeNo key and a blank value give different messages under the same
            // code.
            var tryGet = param.TryGetValue("OutTradeNo", out string outTradeNo);
            if (!tryGet)
            {
                return new ToResultJson(0, "009901");
            }
            if (string.IsNullOrWhiteSpace(outTradeNo)) return new ToResultJson(0, "009901") { msg = "缺少参数：系统流水号" };

            #region 新增版本控制
            var version = string.Empty;
            var vNum = 0;
            // APIVersionNumber is optional. When it is present it must parse as an integer, and
            // any value above 0 switches the response shape below.
            param.TryGetValue("APIVersionNumber", out version);
            if (!string.IsNullOrEmpty(version))
            {
                vNum = Convert.ToInt32(version);
            }
            #endregion

            // No record for the serial number gives 009905.
            var todo = new OrderBusinessService(_WorkContext).GetTodoOrderByOutTradeNo(outTradeNo);
            if (todo == null) return new ToResultJson(0, "009905", "临时单据信息不存在");

            // State 3 returns ticket data, states 0 and 1 mean still in progress, and every other
            // state returns the stored ErrorMsg.
            if (todo.State == 3)
            {
                dynamic ticketInfo = new OrderBusinessService(_WorkContext).GetTicketMsg(todo);

                // Versioned clients get a ConsumeResultDto built from the ticket's OrderID and
                // OrderType, the record's bill code, time and amount, and the order's payment
                // list.
                if (vNum > 0)
                {
                    var data = new ToResultJson(1, "000000");
                    data.data = new ToResultJson(1, "000000")
                    {
                        data = new ConsumeResultDto { OrderID = ticketInfo.OrderID, BillCode = todo.BillCode, OrderType = ticketInfo.OrderType, CreateTime = todo.CreateTime, TotalMoney = todo.Amount, Payments = new BusinessService(_WorkContext).GetCustomOrderPaymentList(ticketInfo.OrderID), APIVersionNumber = vNum }
                    };
                    return data;
                }
                else
                {
                    // The response is nested, with an outer code 1 and an inner ToResultJson
                    // holding the payload. Clients read the inner code to tell done (1) from
                    // pending (2).
                    return new ToResultJson(1, "000000") { data = new ToResultJson(1, "000000") { data = ticketInfo } };
                }
            }
            else if (todo.State == 0 || todo.State == 1)//单据仍在处理则 返回给前台2
            {
                // The inner code 2 with no data tells the client to poll again.
                return new ToResultJson(1, "000000") { data = new ToResultJson(2, "000000") };
            }
            else
            {
                return new ToResultJson(0, "009905") { msg = todo.ErrorMsg };
            }
        }


        /// <summary>
        /// 会员次卡充次
        /// 时间： 2019年4月11日10:51:00
        /// 版本： 1.0
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [OrderCheck]
        public ToResultJson RechargeCount([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");
            try
            {
                #region  检查订单消费线程是否繁忙
                // The busy check sits inside the try, so only exceptions from later steps are
                // turned into CustomValidException.
                var dotaskService = new DoTaskLogService(_WorkContext);
                if (dotaskService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }
                #endregion

                var param_model = JsonConvert.DeserializeObject<RechargeCountBillDto>(Request.Properties["ApiActionParameters"].ToString());

                #region  增加判断会员状态
                if (!string.IsNullOrWhiteSpace(param_model.Order.MemID))
                {
                    var memcardModel = new MemCardService(_WorkContext).GetByID(param_model.Order.MemID);
                    // Only State 9 blocks a recharge here. Other non-zero states are allowed,
                    // unlike the 0-only rule in OnlinePrePayByBarcodePay.
                    if (memcardModel != null && memcardModel.State == 9)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }
                #endregion

                // RechargeCount's result is handed to RefundOrder with the request's Payments
                // before being returned, so both calls see the same outcome object.
                var result = new RechargeCountOrderService(_WorkContext).RechargeCount(param_model);
                new BusinessService(_WorkContext).RefundOrder(result, param_model.Payments);
                return result;
            }
            catch (Exception ex)
            {
                // Every exception, including failures inside the services, is reported as a
                // data-format error with code 009901, and the original is kept as the inner
                // exception.
                throw new CustomValidException(@"提交的数据格式不正确", ex, "009901");
            }
        }

        /// <summary>
        /// 获取充值订单列表
        /// 时间： 2019年4月18日18:13:33
        /// 版本： 1.0
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRechargeCountOrderByPaged([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            var argument = Request.Properties["ApiActionParameters"].ToString();
            try
            {
                var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(argument);
                // The ETime key may be absent, and then the filter gets no end time from here.
                var bRes = param.TryGetValue("ETime", out string strTime);
                if (strTime != null)
                {
                    // The literal "NaNNaNNaNNaNNaNNaN" is replaced with the current time as a long
                    // value. Any other ETime is kept as sent.
                    param["ETime"] = (param["ETime"] == "NaNNaNNaNNaNNaNNaN" ? DateTime.Now.ToLongValue().ToString() : strTime);
                }
                // The whole dictionary, including Page and Rows, is mapped onto the filter DTO.
                var param_model = param.ConvertToEntity<MemRechargeCountFilterDto>();
                if (param_model == null) return new ToResultJson(0, "009901");


                var page = string.Empty;
                var rows = string.Empty;

                int pageIndex = 0;
                int pageSize = 0;
                int totalRecords = 0;

                // Missing or empty paging values default to page 1 and 20 rows. For example
                // {"Rows":"abc"} gives page 1, then fails parsing with 990002.
                if (!param.TryGetValue("Page", out page) || string.IsNullOrEmpty(page)) page = "1";
                if (!param.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows)) rows = "20";

                if (!int.TryParse(page, out pageIndex)) return new ToResultJson(0, "990001");
                if (!int.TryParse(rows, out pageSize)) return new ToResultJson(0, "990002");
                // totalRecords is filled by the service as an out value, and it is returned next
                // to the page rows so the client can count pages.
                var models = new RechargeCountOrderService(_WorkContext).GetRechargeCountOrderByPaged(pageIndex, pageSize, out totalRecords, param_model);
                return new ToResultJson(1, "000000")
                {
                    data = new
                    {
                        records = totalRecords,
                        specificList = models
                    }
                };
            }
            catch (Exception ex)
            {
                // Here the inner exception, not the caught one, is attached to the
                // CustomValidException.
                throw new CustomValidException(@"提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        [HttpPost]
        public ToResultJson GetRechargeCountOrderByDetail([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            //业务基础参数
            var argument = Request.Properties["ApiActionParameters"].ToString();

            //验证参数
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(argument);
            // A missing or empty OrderID gives 990101 before any lookup.
            var bRes = param.TryGetValue("OrderID", out string OrderID);
            if (!bRes || string.IsNullOrEmpty(OrderID))
            {
                return new ToResultJson(0, "990101");
            }

            // The detail is returned under code 1 as the service gives it, with no null check.
            var model = new RechargeCountOrderService(_WorkContext).GetRechargeCountOrderByDetail(OrderID);

            return new ToResultJson(1, "000000", "操作成功", model);
        }


        [HttpPost]
        public ToResultJson RechargeCountOrderRePrint([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            //业务基础参数
            var argument = Request.Properties["ApiActionParameters"].ToString();
            //验证参数
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(argument);
            var bRes = param.TryGetValue("OrderID", out string OrderID);
            if (!bRes || string.IsNullOrEmpty(OrderID))
            {
                return new ToResultJson(0, "990101");
            }

            // The service's ToResultJson is returned directly, so its code and message reach the
            // client unchanged.
            return new RechargeCountOrderService(_WorkContext).RechargeCountOrderRePrint(OrderID);
        }

        /// <summary>
        /// 撤销充次订单
        /// 时间： 2019年4月17日14:04:15
        /// 版本： 1.0
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson RevokeRechargeCountOrder([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null) return new ToResultJson(0, "009901");

            var model = new MemRechargeCountRevokeDto();
            //业务基础参数
            var argument = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<Dictionary<string, string>>(argument);

            string orderID = string.Empty;
            // OrderID must be present and non-empty (990101).
            if (!param.TryGetValue("OrderID", out orderID)) return new ToResultJson(0, "990101");
            if (string.IsNullOrEmpty(orderID)) return new ToResultJson(0, "990101");
            model.OrderID = orderID;

            string paymentCode = string.Empty;
            // PaymentCode must be present as a key, but an empty value is still accepted.
            if (!param.TryGetValue("PaymentCode", out paymentCode)) return new ToResultJson(0, "009901");
            model.PaymentCode = paymentCode;

            string remark = string.Empty;
            // Remark and RevokePwd are optional and only set when non-empty, so the DTO keeps its
            // own defaults otherwise.
            param.TryGetValue("Remark", out remark);
            if (!string.IsNullOrEmpty(remark)) model.Remark = remark;

            string revokePwd = string.Empty;
            param.TryGetValue("RevokePwd", out revokePwd);
            if (!string.IsNullOrEmpty(revokePwd)) model.RevokePwd = revokePwd;

            // The service's response, including any refusal, is returned as is.
            return new RechargeCountOrderService(_WorkContext).RevokeRechargeCountOrder(model);
        }
    }
}
