/*
 * Runs barcode payments through LuckPayUtility: charging a scanned code, querying a payment,
 * cancelling it and refunding it. Each action resolves the shop's merchant number, terminal,
 * signing key and channel from ShopMerchantCodeService. The choice depends on the OrderType of the
 * stored order temp record, with order type 1 used when no record is found. When the context has
 * an AgentAccount, the agent's OrgNo is attached. Charge and query repeat these steps inline and
 * refuse to run while DoTaskLogService reports a task; cancel and refund share them through
 * PayParameter, which fills any LuckCommonParameter and returns either an error result or null.
 * Calls that reach the gateway return status 1 with the gateway result in data, whatever that
 * result says.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Luck.Garvetra.Core;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Server.Domain.Entities;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 第三方聚合扫码支付
        /// <summary>
        /// 第三方聚合扫码支付
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ComboBarcodePay([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // While a data processing task is reported, payments are refused before any parameter
            // is read.
            if (new DoTaskLogService(_WorkContext).HasTask())
            {
                return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
            }

            #region 接收参数

            string vdata = Request.Properties["ApiActionParameters"].ToString();
            ComboBarcodePayDto model = null;
            try
            {
                model = JsonConvert.DeserializeObject<ComboBarcodePayDto>(vdata);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            if (model == null)
            {
                return new ToResultJson(0, "009901");
            }
            #endregion

            //获取公司支付信息
            Luck.Server.DTO.CompPaymentDto compPaymentInfo = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            string signKey = string.Empty;
            string terminal_id = string.Empty;
            string merchant_no = string.Empty;
            string channel_type = string.Empty;
            int orderType = 1;
            // The OrderType of the temp record named by OrderTempId decides which merchant code
            // the shop uses; without a record, order type 1 is used.
            var temp = new OrderTempService(_WorkContext).GetOrderTempById(model.OrderTempId);
            if (temp != null) orderType = temp.OrderType;
            var x = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, orderType, false);
            // A status other than 1 means no merchant code could be resolved, and its msg is
            // passed back to the caller.
            if (x.status != 1)
            {
                return new ToResultJson(0, "009901", x.msg);
            }

            merchant_no = x.PayMerchantCode;
            terminal_id = x.PayTerminalID;
            signKey = x.PaySignKey;
            channel_type = x.PayChannelType;

            // terminal_time is local time as yyyyMMddHHmmss and terminal_trace is a fresh
            // 32-character hex GUID for every call. total_fee converts yuan to fen: a PayMoney of
            // 25.5 becomes 2550 and is sent as "2550".
            LuckBarcodePay barcodePay = new LuckBarcodePay()
            {
                channel_type = channel_type,
                key = signKey,
                merchant_no = merchant_no,
                attach = string.Empty,
                order_body = "在线支付",
                terminal_id = terminal_id,
                terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                terminal_trace = Guid.NewGuid().ToString("N"),
                total_fee = (model.PayMoney * 100).ToString("f0"),
                auth_no = model.AuthNo
            };
            // orgNo defaults to empty and is replaced only when the agent has a non-blank OrgNo
            // for this channel.
            barcodePay.orgNo = string.Empty;
            LuckBarcodePayResult resultmodel;

            //代理机构信息
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                //查询当前代理机构相关支付渠道账号
                AgentOrgNoInfo orgInfoModel = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, barcodePay.channel_type);
                if (orgInfoModel != null && !string.IsNullOrWhiteSpace(orgInfoModel.OrgNo))
                {
                    barcodePay.orgNo = orgInfoModel.OrgNo;
                }
            }

            // The gateway call has no try block here, so any exception it throws leaves the action
            // before usage is recorded.
            resultmodel = LuckPayUtility.ComboBarcodePay(barcodePay);
            #region 记录笔数
            // Usage of the merchant code is recorded after the gateway has answered, whether or
            // not the payment went through.
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(x, orderType, true);
            #endregion
            // Status 1 only reports that the gateway was called; callers must read data to learn
            // whether the payment succeeded.
            return new ToResultJson(1, "000000") { msg = "调用成功", data = resultmodel };

        }
        #endregion

        #region 第三方聚合扫码支付查询

        /// <summary>
        /// 第三方聚合扫码支付查询
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [LimitCheck]
        public ToResultJson QueryPay([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            if (new DoTaskLogService(_WorkContext).HasTask())
            {
                return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
            }

            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OutTradeNo = string.Empty;
            string PayType = string.Empty;
            // A missing key returns a bare 009901, while a present but blank value returns the
            // same code with a message naming the parameter.
            if (!dic.TryGetValue("OutTradeNo", out OutTradeNo))
            {
                return new ToResultJson(0, "009901");
            }
            if (string.IsNullOrWhiteSpace(OutTradeNo))
            {
                return new ToResultJson(0, "009901") { msg = "缺少参数：系统流水号" };
            }

            if (!dic.TryGetValue("PayType", out PayType))
            {
                return new ToResultJson(0, "009901");
            }
            if (string.IsNullOrWhiteSpace(PayType))
            {
                return new ToResultJson(0, "009901") { msg = "缺少参数：支付方式(010微信，020 支付宝，200 数字人民币，300 一卡通)" };
            }

            #region 获取支付配置信息

            //获取公司支付信息
            Luck.Server.DTO.CompPaymentDto compPaymentInfo = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            string signKey = string.Empty;
            string terminal_id = string.Empty;
            string merchant_no = string.Empty;
            string channel_type = string.Empty;

            int orderType = 1;
            // Here the temp record is looked up by company ID and OutTradeNo instead of by temp
            // id; if none is found, order type 1 picks the merchant code.
            var temp = new OrderTempService(_WorkContext).GetOrderTempByNo(_WorkContext.CompID.ToString(), OutTradeNo);
            if (temp != null) orderType = temp.OrderType;
            var x = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, orderType, false);
            if (x.status != 1)
            {
                return new ToResultJson(0, "009901", x.msg);
            }

            merchant_no = x.PayMerchantCode;
            terminal_id = x.PayTerminalID;
            signKey = x.PaySignKey;
            channel_type = x.PayChannelType;
            #endregion
            LuckOrderQuery query = new LuckOrderQuery()
            {
                channel_type = channel_type,
                key = signKey,
                merchant_no = merchant_no,
                terminal_id = terminal_id,
                terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                terminal_trace = Guid.NewGuid().ToString("N"),
                out_trade_no = OutTradeNo,
                pay_type = PayType
            };

            query.orgNo = string.Empty;
            //代理机构信息
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                //查询当前代理机构相关支付渠道账号
                AgentOrgNoInfo orgModel = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, query.channel_type);
                if (orgModel != null && !string.IsNullOrWhiteSpace(orgModel.OrgNo))
                {
                    query.orgNo = orgModel.OrgNo;
                }
            }

            LuckOrderQueryResult resultmodel = LuckPayUtility.Query(query);

            #region 支付成功
            // The temp record is removed only when return_code is "01" and result_code is "02";
            // any other reply leaves it untouched here, so the payment can be queried again.
            if (resultmodel.return_code == "01" && resultmodel.result_code == "02")
            {
                //支付成功
                new OrderTempService(_WorkContext).DeleteOrderTemp(OutTradeNo, 1);
            }
            #endregion

            return new ToResultJson(1, "000000") { msg = "调用成功", data = resultmodel };
        }
        #endregion

        #region 第三方聚合扫码支付撤销
        /// <summary>
        /// 第三方聚合扫码支付撤销
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CancelPay([FromBody]string param_style)
        {
            LuckOrderCancel cancel = new LuckOrderCancel();
            Dictionary<string, string> dic;
            // PayParameter fills the shared fields of cancel and outputs the parameter dictionary;
            // dic may be used only when error is null.
            ToResultJson error = PayParameter(cancel, out dic);
            if (error != null)
            {
                return error;
            }
            // The indexer cannot miss here, because PayParameter has already required a non-blank
            // OutTradeNo.
            cancel.out_trade_no = dic["OutTradeNo"];
            LuckOrderCancelResult resultmodel = LuckPayUtility.Cancel(cancel);
            return new ToResultJson(1, "000000") { msg = "调用成功", data = resultmodel };
        }
        #endregion

        #region 第三方聚合扫码退款

        /// <summary>
        /// 第三方聚合扫码退款
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson Refund([FromBody]string param_style)
        {
            string vdata = Request.Properties["ApiActionParameters"].ToString();
            // The raw parameters are logged before any check, so even rejected refund requests
            // leave a log entry.
            LoggerHelper.Info("支付退款:" + vdata);

            #region 验证参数
            LuckRefund refund = new LuckRefund();
            Dictionary<string, string> dic;
            ToResultJson error = PayParameter(refund, out dic);
            if (error != null)
            {
                return error;
            }
            string RefundMoney = string.Empty;
            decimal refundMoney;
            // RefundMoney must be present and parse as a decimal; for example, "12.34" becomes a
            // refund_fee of "1234" fen.
            if (!dic.TryGetValue("RefundMoney", out RefundMoney) || !decimal.TryParse(RefundMoney, out refundMoney))
            {
                return new ToResultJson(0, "009901") { msg = "缺少参数：退款金额" };
            }
            #endregion

            refund.out_trade_no = dic["OutTradeNo"];
            refund.refund_fee = (refundMoney * 100).ToString("f0");
            LuckRefundResult resultmodel = LuckPayUtility.Refund(refund);
            return new ToResultJson(1, "000000") { msg = "调用成功", data = resultmodel };
        }
        #endregion

        /// <summary>
        /// 撤销、退款的公共参数：按支付查询的方式取调用方的系统流水号、支付方式及门店的商户号、终端、密钥
        /// </summary>
        /// <param name="model"></param>
        /// <param name="dic">调用方的参数</param>
        /// <returns>参数不全或门店无商户号时的返回，否则null</returns>
        private ToResultJson PayParameter(LuckCommonParameter model, out Dictionary<string, string> dic)
        {
            // dic is assigned first so that the out parameter is set on every return path; it
            // stays null only when the context is missing.
            dic = null;
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OutTradeNo = string.Empty;
            string PayType = string.Empty;
            // Unlike QueryPay, a missing key and a blank value produce the same message.
            if (!dic.TryGetValue("OutTradeNo", out OutTradeNo) || string.IsNullOrWhiteSpace(OutTradeNo))
            {
                return new ToResultJson(0, "009901") { msg = "缺少参数：系统流水号" };
            }
            if (!dic.TryGetValue("PayType", out PayType) || string.IsNullOrWhiteSpace(PayType))
            {
                return new ToResultJson(0, "009901") { msg = "缺少参数：支付方式(010微信，020 支付宝，200 数字人民币，300 一卡通)" };
            }

            // The merchant code is chosen exactly as in QueryPay, so cancel and refund use the
            // same merchant as a query for the same OutTradeNo.
            int orderType = 1;
            var temp = new OrderTempService(_WorkContext).GetOrderTempByNo(_WorkContext.CompID.ToString(), OutTradeNo);
            if (temp != null) orderType = temp.OrderType;
            var x = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, orderType, false);
            if (x.status != 1)
            {
                return new ToResultJson(0, "009901", x.msg);
            }

            model.channel_type = x.PayChannelType;
            model.key = x.PaySignKey;
            model.merchant_no = x.PayMerchantCode;
            model.terminal_id = x.PayTerminalID;
            // Time and trace follow the same conventions as the charge and query requests: local
            // yyyyMMddHHmmss and a fresh 32-character GUID.
            model.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            model.terminal_trace = Guid.NewGuid().ToString("N");
            model.pay_type = PayType;
            model.orgNo = string.Empty;
            //代理机构信息
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                //查询当前代理机构相关支付渠道账号
                AgentOrgNoInfo orgModel = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, model.channel_type);
                if (orgModel != null && !string.IsNullOrWhiteSpace(orgModel.OrgNo))
                {
                    model.orgNo = orgModel.OrgNo;
                }
            }
            // A null return signals success; model then carries all the common fields, and the
            // caller sets out_trade_no and any amounts itself.
            return null;
        }
    }
}
