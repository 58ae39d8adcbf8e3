/*
 * Manages temporary payment orders that sit between a payment request and the final bill. Temp
 * rows are stored and updated, and the payment gateway is asked through LuckPayUtility whether an
 * out-trade number was paid. A paid temp row becomes a real order when its stored OrderInfoJson is
 * replayed into the matching order service. A temp row is cancelled by marking it State=3 and
 * queuing SQL that gives back member balances and coupons. Status lookups search tbl_order_temp
 * and then the prepayment log, and GetWeChatPayResultNEW first searches a configured table. A
 * barcode payment saves the temp row first, then charges, then either stamps the gateway trade
 * number onto the row or deletes it.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Luck.Garvetra.CacheStrategy.Redis;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Every public method works within the company, shop and user held by the work context passed
    /// to the constructor. The repositories, the unit of work and the Garvetra read and write
    /// Dapper helpers used below are not declared here, so they come from BusinessService.
    /// </summary>
    public class OrderTempService : BusinessService
    {
        /// <summary>
        /// Read connection to the manage-center MySQL database, created per service instance.
        /// OrderSupplement uses it to read the prepayment log for the payer's OpenID. The payment
        /// lookups build their own helper on the same connection string instead of using this
        /// field.
        /// </summary>
        private ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, Luck.Garvetra.Core.DBConnectionStrings.WelrelixManageCenterReadConnStr);

        /// <summary>
        /// The context passed here decides which company, shop and user every query and insert
        /// below uses, and OrderSupplement may change its shop and user fields.
        /// </summary>
        public OrderTempService(ChainWorkContext _WorkContext) : base(_WorkContext) { }

        /// <summary>
        /// Copies only the four payment-binding fields from the DTO onto the entity found by Id and
        /// commits. The result is status 1 with "000000" when the commit succeeds and status 0 with
        /// "999999" when it fails. An unknown Id returns status 0 with "990037" without touching
        /// the database.
        /// </summary>
        public ToResultJson UpdateOrderTemp(OrderTempModifyDto param)
        {
            int num = 1;
            OrderTemp entity = this._OrderTempRepository.Find(it => it.Id == param.Id);

            if (entity != null)
            {
                // Only these four fields are assigned; every other column of the loaded entity
                // keeps the value it was read with.
                entity.OutTradeNo = param.OutTradeNo;
                entity.PayType = param.PayType;
                entity.TerminalTrace = param.TerminalTrace;
                entity.ShopMerchantCodeID = param.ShopMerchantCodeID;
                this._OrderTempRepository.Update(entity);
                // Commit writes the pending Update, and its boolean result becomes the status used
                // for both the number and the code below.
                num = this._UnitOfWork.Commit() ? 1 : 0;
                ToResultJson toResultJson = new ToResultJson(num, "000000");
                if (num == 0)
                {
                    toResultJson = new ToResultJson(num, "999999");
                }
                return toResultJson;
            }
            else {
                return new ToResultJson(0, "990037");
            }
        }

        /// <summary>
        /// Hands the caller's entity straight to the repository Update and commits, with no lookup
        /// or existence check, so the caller decides every value. Status and code follow the same
        /// commit mapping as the overload above.
        /// </summary>
        public ToResultJson UpdateOrderTemp(OrderTemp model)
        {
            int num = 1;
            this._OrderTempRepository.Update(model);
                 num = this._UnitOfWork.Commit() ? 1 : 0;
                ToResultJson toResultJson = new ToResultJson(num, "000000");
                if (num == 0)
                {
                    toResultJson = new ToResultJson(num, "999999");
                }
                return toResultJson;
       
        }

        /// <summary>
        /// Looks up a temp row by bill code inside the current company. CompID is stored as text,
        /// so the numeric context id is converted to a string for the comparison.
        /// </summary>
        public OrderTemp GetOrderTemp(string billCode) {
            string comid = this._WorkContext.CompID.ToString();
            return this._OrderTempRepository.Single(it => it.BillCode == billCode && it.CompID == comid, true);
        }

        /// <summary>
        /// Only rows with State 1 qualify, so a temp order already marked 3 by DeleteOrderTemp is
        /// not returned here. No company filter is applied to this lookup.
        /// </summary>
        public OrderTemp GetOrderTempById(string orderTempId)
        {
            return this._OrderTempRepository.Single(it => it.Id == orderTempId && it.State == 1, false);
        }

        /// <summary>
        /// Finds a temp row by gateway out-trade number within the given company id, which is
        /// passed as text to match the CompID column.
        /// </summary>
        public OrderTemp GetOrderTempByNo(string compId, string outTradeNo) {
            return this._OrderTempRepository.Single(it => it.CompID == compId && it.OutTradeNo==outTradeNo, true);
        }
        /// <summary>
        /// 查询微信支付结果
        /// </summary>
        /// <param name="outTradeMo"></param>
        public ToResultJson GetWeChatPayResult(string outTradeMo, string billCode)
        {
            // The result starts as status 0 with an empty code. It is returned unchanged when the
            // gateway query yields null, or when the out-trade number is in neither tbl_order_temp
            // nor the prepayment log. Callers therefore have to treat an empty code as a distinct
            // outcome.
            ToResultJson resultJson = new ToResultJson(0, "");
            //校验单据状态-如果已撤单或已取消，直接提示单据已撤单或已取消
            if (!string.IsNullOrWhiteSpace(billCode)) {
                // A RestaurantStatus of 3 or 4 returns "990117" before any gateway call, so the
                // order-log update further down cannot run for such a bill. The check only runs
                // when a bill code is given.
                int status = this._GarvetraDapperHelper.Instance.Single<int>("SELECT RestaurantStatus FROM tbl_restaurant_order_log WHERE BillCode=@BillCode and CompID=@CompID ", new { BillCode = billCode, CompID = this._WorkContext.CompID });
                if (status == 3 || status == 4) {
                    return new ToResultJson(0, "990117", "单据已撤单或已取消");
                }
            }
            //查询临时订单记录
            LuckOrderQuery order = new LuckOrderQuery();
            // The temp row is looked up by out-trade number alone, without a company filter. It
            // supplies the merchant number, terminal, key, trace and pay type of the original
            // payment, so the status query goes to the same merchant account that took the money.
            OrderTemp tempOrder = this._GarvetraDapperHelper.Instance.Single<OrderTemp>("SELECT * FROM tbl_order_temp WHERE  OutTradeNo=@OutTradeNo", new { OutTradeNo = outTradeMo });
            if (null != tempOrder)
            {
                // terminal_time is the current local time as a 14-digit yyyyMMddHHmmss string. The
                // stored TerminalTrace is resent unchanged.
                order = new LuckOrderQuery
                {
                    pay_type = tempOrder.PayType,
                    channel_type = tempOrder.ChannelType,
                    merchant_no = tempOrder.MerchantNo,
                    terminal_id = tempOrder.Terminalid,
                    terminal_trace = tempOrder.TerminalTrace,
                    terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                    key = tempOrder.Key,
                    out_trade_no=tempOrder.OutTradeNo
                };
                // orgNo defaults to empty. It is filled only when the context has an agent account
                // and CompService returns a non-blank OrgNo for that agent and channel type. The
                // same lookup comes before every gateway call in this class.
                order.orgNo = string.Empty;
                if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
                {
                    var orgNoModel = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, order.channel_type);
                    if (orgNoModel != null && !string.IsNullOrWhiteSpace(orgNoModel.OrgNo))
                    {
                        order.orgNo = orgNoModel.OrgNo;
                    }
                }
                // The gateway's result_code "01" is the only value treated as success here. Any
                // other code gives "990114" with the gateway's return_msg, and a null answer
                // leaves the initial empty result.
                LuckOrderQueryResult queryResult = LuckPayUtility.Query(order);
                if (null != queryResult)
                {
                    if (queryResult.result_code == "01")
                    {
                        //遂心付订单状态修改
                        if (!string.IsNullOrEmpty(tempOrder.BillCode))
                        {
                            // Only the two mini-program group order types update tbl_order_log
                            // here, and only when the temp row has a bill code. Other paid temp
                            // types return success with no local write.
                            if (tempOrder.OrderType == (int)OrderSource.MpGroupConsumeBill || tempOrder.OrderType == (int)OrderSource.MpGroupConsumeCacheBill)
                            {
                                var model = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(tempOrder.OrderInfoJson);
                                // LogisticsWay 1 maps to status 8 and any other value maps to 1.
                                // For example, LogisticsWay 2 writes Status=1. OrderSupplement
                                // uses the same rule for MpGroupConsumeBill.
                                int modeStatus = model.Order.LogisticsWay != 1 ? 1 : 8;
                                List<string> sql = new List<string>();
                                // The bill code is passed through EscapeSqlValue because it is
                                // spliced into a quoted literal, while CompID is inserted unquoted
                                // as a number.
                                string str = $"UPDATE tbl_order_log SET Status={modeStatus} WHERE BillCode='{EscapeSqlValue(tempOrder.BillCode)}' AND CompID={tempOrder.CompID}";
                                sql.Add(str);
                                this._GarvetraDapperWriteHelper.Instance.Execute(sql);
                            }
                        }
                        // data carries the whole gateway result, so the caller can read amounts
                        // and trade numbers from it.
                        resultJson.data = queryResult;
                        resultJson.status = 1;
                        resultJson.code = "000000";
                    }
                    else {
                        resultJson.code = "990114";
                        resultJson.msg = queryResult.return_msg;
                    } 
                }
            }
            else {
                // When tbl_order_temp has no row, the out-trade number is looked for in the
                // manage-center prepayment log. That log is read through a helper created here on
                // the read connection string.
                ServerDapperHelper serverDapper = new ServerDapperHelper(DatabaseType.MySql, Luck.Garvetra.Core.DBConnectionStrings.WelrelixManageCenterReadConnStr);
                string sql = " select * from tbl_v8_wxmall_prepayment_log where OutTradeNo=@OutTradeNo ";
                PrePaymentLog model = serverDapper.Instance.Single<PrePaymentLog>(sql, new { OutTradeNo = outTradeMo });
                if (model != null)
                {
                    // The company payment settings are loaded first. Their merchant, terminal,
                    // key, channel and manage id are then overwritten with the shop's merchant
                    // code for this bill type. A failed shop lookup ends the call with "009901"
                    // and the lookup's message.
                    CompPaymentDto payment = new CompService().GetCompPaymentInfo(this._WorkContext.CompCode);
                    var shopPayMerchantCode = new ShopMerchantCodeService(this._WorkContext).FindShopPayMerchantCodeInfo(this._WorkContext.ShopID, (int)model.BillType);
                    if (shopPayMerchantCode.status != 1) {
                        return new ToResultJson(0, "009901", shopPayMerchantCode.msg);
                    }
                    payment.MerchantCode = shopPayMerchantCode.PayMerchantCode;
                    payment.TerminalID = shopPayMerchantCode.PayTerminalID;
                    payment.SignKey = shopPayMerchantCode.PaySignKey;
                    payment.PayChannelType = shopPayMerchantCode.PayChannelType;
                    payment.MerchantManageID = shopPayMerchantCode.ShopMerchantCodeID;

                    MpGroupConsumeBillDto mpGroupConsumeBillDto = null;
                    // The pay type defaults to "010". For bill types 7 and 8 the stored detail
                    // JSON decides it, checking the codes in the fixed order 010, 020, 200, 300. A
                    // bill paid with both "020" and "300" therefore queries as "020", and a bill
                    // with none of them keeps "010".
                    string payType = "010";

                    // Only bill types 7 and 8 deserialize Detail, so mpGroupConsumeBillDto stays
                    // null for every other bill type. The later status update relies on the same
                    // bill-type test.
                    if (model.BillType == 7 || model.BillType == 8)
                    {
                        mpGroupConsumeBillDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(model.Detail);
                        //微信
                        if (mpGroupConsumeBillDto.Payments.Any(p => p.PaymentCode == "010"))
                        {
                            payType = "010";
                        }//支付宝
                        else if (mpGroupConsumeBillDto.Payments.Any(p => p.PaymentCode == "020"))
                        {
                            payType = "020";
                        }////数字人民币
                        else if (mpGroupConsumeBillDto.Payments.Any(p => p.PaymentCode == "200"))
                        {
                            payType = "200";
                        }//一卡通
                        else if (mpGroupConsumeBillDto.Payments.Any(p => p.PaymentCode == "300"))
                        {
                            payType = "300";
                        }
                    }
                    // A fresh GUID in N format (32 hex digits, no dashes) is sent as
                    // terminal_trace for each query here, unlike the temp-row path, which resends
                    // the stored trace.
                    order = new LuckOrderQuery
                    {
                        pay_type = payType,
                        channel_type = payment.PayChannelType,
                        merchant_no = payment.MerchantCode,
                        terminal_id = payment.TerminalID,
                        terminal_trace = Guid.NewGuid().ToString("N"),
                        terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                        key = payment.SignKey,
                        out_trade_no = model.OutTradeNo
                    };
                    order.orgNo = string.Empty;
                    if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
                    {
                        var orgNoModel = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, order.channel_type);
                        if (orgNoModel != null && !string.IsNullOrWhiteSpace(orgNoModel.OrgNo))
                        {
                            order.orgNo = orgNoModel.OrgNo;
                        }
                    }
                    LuckOrderQueryResult queryResult = LuckPayUtility.Query(order);
                    if (null != queryResult)
                    {
                        if (queryResult.result_code == "01")
                        {
                            // For bill types 7 and 8 the order log is updated using the bill code
                            // inside the deserialized detail, with the same LogisticsWay rule. The
                            // CompID comes from the prepayment row.
                            if (model.BillType == 7 || model.BillType == 8)
                            {
                                int modeStatus = mpGroupConsumeBillDto.Order.LogisticsWay != 1 ? 1 : 8;
                                List<string> sql1 = new List<string>();
                                string str = $"UPDATE tbl_order_log SET Status={modeStatus} WHERE BillCode='{EscapeSqlValue(mpGroupConsumeBillDto.Order.BillCode)}' AND CompID={model.CompID}";
                                sql1.Add(str);
                                this._GarvetraDapperWriteHelper.Instance.Execute(sql1);
                            }
                            else {
                                // For other bill types a "01" answer alone is not reported as
                                // success. Status 1 with the gateway result is returned only when
                                // tbl_order_payment already has a row whose PayContent equals the
                                // out-trade number and whose OrderStatus is 0. Otherwise "990114"
                                // is returned even though the gateway answered "01".
                                var payDetail = this._OrderPaymentRepository.Find(p => p.PayContent == outTradeMo && p.OrderStatus == 0);
                                if (payDetail != null && !string.IsNullOrWhiteSpace(payDetail.Id)) {
                                    return new ToResultJson(1, "000000", "操作成功", queryResult);
                                }
                                else {
                                    return new ToResultJson(0, "990114");
                                }
                            }

                            resultJson.data = queryResult;
                            resultJson.status = 1;
                            resultJson.code = "000000";
                        }
                        else {
                            // A non-"01" answer on this path sets "990114" without copying
                            // return_msg, unlike the temp-row path.
                            resultJson.code = "990114";
                        }
                    }
                }
            }
            return resultJson;
        }

        /// <summary>
        /// 查询微信支付结果
        /// </summary>
        /// <param name="outTradeMo"></param>
        /// <param name="billCode"></param>
        /// <returns></returns>
        public ToResultJson GetWeChatPayResultNEW(string outTradeMo, string billCode)
        {
            // Same contract and result codes as GetWeChatPayResult, with one extra source tried
            // first: the table named by the OnlinePayTodoOrder app setting, queried through
            // DapperHelper. tbl_order_temp and then the prepayment log are tried only when that
            // table has no row for the out-trade number.
            var mysqlTable = Luck.Garvetra.Core.Configs.AppSettingsValue("OnlinePayTodoOrder", "");
            ToResultJson resultJson = new ToResultJson(0, "");
            //校验单据状态-如果已撤单或已取消，直接提示单据已撤单或已取消
            if (!string.IsNullOrWhiteSpace(billCode))
            {
                // Same RestaurantStatus guard as the older method. Statuses 3 and 4 return
                // "990117" before any source table is read.
                int status = this._GarvetraDapperHelper.Instance.Single<int>("SELECT RestaurantStatus FROM tbl_restaurant_order_log WHERE BillCode=@BillCode and CompID=@CompID ", new { BillCode = billCode, CompID = this._WorkContext.CompID });
                if (status == 3 || status == 4)
                {
                    return new ToResultJson(0, "990117", "单据已撤单或已取消");
                }
            }
            //查询临时订单记录
            LuckOrderQuery order = new LuckOrderQuery();
            // The table name is placed into the SQL text from configuration, while the out-trade
            // number stays a bound parameter.
            TodoOrderLog tempOrder = DapperHelper.Instance.Single<TodoOrderLog>($"SELECT * FROM {mysqlTable} WHERE OutTradeNo=@OutTradeNo", new { OutTradeNo = outTradeMo });
            if (null != tempOrder)
            {
                // Columns of the configured table map differently from tbl_order_temp. TerminalId,
                // SignKey and BuyerID fill terminal_id, key and terminal_trace.
                order = new LuckOrderQuery
                {
                    pay_type = tempOrder.PayType,
                    channel_type = tempOrder.ChannelType,
                    merchant_no = tempOrder.MerchantNo,
                    terminal_id = tempOrder.TerminalId,
                    terminal_trace = tempOrder.BuyerID,
                    terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                    key = tempOrder.SignKey,
                    out_trade_no = tempOrder.OutTradeNo
                };
                // Agent orgNo lookup, the same as in GetWeChatPayResult.
                order.orgNo = string.Empty;
                if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
                {
                    var orgNoModel = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, order.channel_type);
                    if (orgNoModel != null && !string.IsNullOrWhiteSpace(orgNoModel.OrgNo))
                    {
                        order.orgNo = orgNoModel.OrgNo;
                    }
                }
                LuckOrderQueryResult queryResult = LuckPayUtility.Query(order);
                if (null != queryResult)
                {
                    // Success handling mirrors the older method. Mini-program group bills with a
                    // bill code get their order-log status set, and the result then becomes status
                    // 1 with "000000" and the gateway answer.
                    if (queryResult.result_code == "01")
                    {
                        //遂心付订单状态修改
                        if (!string.IsNullOrEmpty(tempOrder.BillCode))
                        {
                            if (tempOrder.OrderType == (int)OrderSource.MpGroupConsumeBill || tempOrder.OrderType == (int)OrderSource.MpGroupConsumeCacheBill)
                            {
                                var model = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(tempOrder.OrderInfoJson);
                                int modeStatus = model.Order.LogisticsWay != 1 ? 1 : 8;
                                List<string> sql = new List<string>();
                                string str = $"UPDATE tbl_order_log SET Status={modeStatus} WHERE BillCode='{EscapeSqlValue(tempOrder.BillCode)}' AND CompID={tempOrder.CompID}";
                                sql.Add(str);
                                this._GarvetraDapperWriteHelper.Instance.Execute(sql);
                            }
                        }
                        resultJson.data = queryResult;
                        resultJson.status = 1;
                        resultJson.code = "000000";
                    }
                    else
                    {
                        resultJson.code = "990114";
                        resultJson.msg = queryResult.return_msg;
                    }
                }
            }
            else
            {
                //正常从订单临时表查询查询
                OrderTemp orderTemp = this._GarvetraDapperHelper.Instance.Single<OrderTemp>("SELECT * FROM tbl_order_temp WHERE  OutTradeNo=@OutTradeNo", new { OutTradeNo = outTradeMo });
                // Second source: tbl_order_temp. It is handled exactly like the first branch of
                // GetWeChatPayResult, using the row's stored Terminalid, Key and TerminalTrace.
                if (null != orderTemp)
                {
                    order = new LuckOrderQuery
                    {
                        pay_type = orderTemp.PayType,
                        channel_type = orderTemp.ChannelType,
                        merchant_no = orderTemp.MerchantNo,
                        terminal_id = orderTemp.Terminalid,
                        terminal_trace = orderTemp.TerminalTrace,
                        terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                        key = orderTemp.Key,
                        out_trade_no = orderTemp.OutTradeNo
                    };
                    order.orgNo = string.Empty;
                    if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
                    {
                        var orgNoModel = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, order.channel_type);
                        if (orgNoModel != null && !string.IsNullOrWhiteSpace(orgNoModel.OrgNo))
                        {
                            order.orgNo = orgNoModel.OrgNo;
                        }
                    }
                    LuckOrderQueryResult queryResult = LuckPayUtility.Query(order);
                    if (null != queryResult)
                    {
                        // A non-"01" answer copies return_msg into the result along with "990114".
                        if (queryResult.result_code == "01")
                        {
                            //遂心付订单状态修改
                            if (!string.IsNullOrEmpty(orderTemp.BillCode))
                            {
                                if (orderTemp.OrderType == (int)OrderSource.MpGroupConsumeBill || orderTemp.OrderType == (int)OrderSource.MpGroupConsumeCacheBill)
                                {
                                    var model = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(orderTemp.OrderInfoJson);
                                    int modeStatus = model.Order.LogisticsWay != 1 ? 1 : 8;
                                    List<string> sql = new List<string>();
                                    string str = $"UPDATE tbl_order_log SET Status={modeStatus} WHERE BillCode='{EscapeSqlValue(orderTemp.BillCode)}' AND CompID={orderTemp.CompID}";
                                    sql.Add(str);
                                    this._GarvetraDapperWriteHelper.Instance.Execute(sql);
                                }
                            }
                            resultJson.data = queryResult;
                            resultJson.status = 1;
                            resultJson.code = "000000";
                        }
                        else
                        {
                            resultJson.code = "990114";
                            resultJson.msg = queryResult.return_msg;
                        }
                    }
                }
                else
                {
                    //查询主库的临时表
                    ServerDapperHelper serverDapper = new ServerDapperHelper(DatabaseType.MySql, Luck.Garvetra.Core.DBConnectionStrings.WelrelixManageCenterReadConnStr);
                    // Third source: the manage-center prepayment log. It is handled like the
                    // fallback in GetWeChatPayResult, including the shop merchant-code override,
                    // the pay-type choice for bill types 7 and 8, and the tbl_order_payment check
                    // for other bill types.
                    string sql = " select * from tbl_v8_wxmall_prepayment_log where OutTradeNo=@OutTradeNo ";
                    PrePaymentLog model = serverDapper.Instance.Single<PrePaymentLog>(sql, new { OutTradeNo = outTradeMo });
                    if (model != null)
                    {
                        CompPaymentDto payment = new CompService().GetCompPaymentInfo(this._WorkContext.CompCode);
                        var shopPayMerchantCode = new ShopMerchantCodeService(this._WorkContext).FindShopPayMerchantCodeInfo(this._WorkContext.ShopID, (int)model.BillType);
                        if (shopPayMerchantCode.status != 1)
                        {
                            return new ToResultJson(0, "009901", shopPayMerchantCode.msg);
                        }
                        payment.MerchantCode = shopPayMerchantCode.PayMerchantCode;
                        payment.TerminalID = shopPayMerchantCode.PayTerminalID;
                        payment.SignKey = shopPayMerchantCode.PaySignKey;
                        payment.PayChannelType = shopPayMerchantCode.PayChannelType;
                        payment.MerchantManageID = shopPayMerchantCode.ShopMerchantCodeID;

                        MpGroupConsumeBillDto mpGroupConsumeBillDto = null;
                        string payType = "010";

                        // The pay type is the first code present in the order 010, 020, 200, 300,
                        // defaulting to "010".
                        if (model.BillType == 7 || model.BillType == 8)
                        {
                            mpGroupConsumeBillDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(model.Detail);
                            //微信
                            if (mpGroupConsumeBillDto.Payments.Any(p => p.PaymentCode == "010"))
                            {
                                payType = "010";
                            }//支付宝
                            else if (mpGroupConsumeBillDto.Payments.Any(p => p.PaymentCode == "020"))
                            {
                                payType = "020";
                            }////数字人民币
                            else if (mpGroupConsumeBillDto.Payments.Any(p => p.PaymentCode == "200"))
                            {
                                payType = "200";
                            }//一卡通
                            else if (mpGroupConsumeBillDto.Payments.Any(p => p.PaymentCode == "300"))
                            {
                                payType = "300";
                            }
                        }
                        // A fresh 32-digit GUID trace is sent for each query, as in the older
                        // method.
                        order = new LuckOrderQuery
                        {
                            pay_type = payType,
                            channel_type = payment.PayChannelType,
                            merchant_no = payment.MerchantCode,
                            terminal_id = payment.TerminalID,
                            terminal_trace = Guid.NewGuid().ToString("N"),
                            terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                            key = payment.SignKey,
                            out_trade_no = model.OutTradeNo
                        };
                        order.orgNo = string.Empty;
                        if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
                        {
                            var orgNoModel = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, order.channel_type);
                            if (orgNoModel != null && !string.IsNullOrWhiteSpace(orgNoModel.OrgNo))
                            {
                                order.orgNo = orgNoModel.OrgNo;
                            }
                        }
                        LuckOrderQueryResult queryResult = LuckPayUtility.Query(order);
                        if (null != queryResult)
                        {
                            if (queryResult.result_code == "01")
                            {
                                if (model.BillType == 7 || model.BillType == 8)
                                {
                                    int modeStatus = mpGroupConsumeBillDto.Order.LogisticsWay != 1 ? 1 : 8;
                                    List<string> sql1 = new List<string>();
                                    string str = $"UPDATE tbl_order_log SET Status={modeStatus} WHERE BillCode='{EscapeSqlValue(mpGroupConsumeBillDto.Order.BillCode)}' AND CompID={model.CompID}";
                                    sql1.Add(str);
                                    this._GarvetraDapperWriteHelper.Instance.Execute(sql1);
                                }
                                else
                                {
                                    // Bill types other than 7 and 8 need an existing
                                    // tbl_order_payment row with OrderStatus 0 for this out-trade
                                    // number before success is reported.
                                    var payDetail = this._OrderPaymentRepository.Find(p => p.PayContent == outTradeMo && p.OrderStatus == 0);
                                    if (payDetail != null && !string.IsNullOrWhiteSpace(payDetail.Id))
                                    {
                                        return new ToResultJson(1, "000000", "操作成功", queryResult);
                                    }
                                    else
                                    {
                                        return new ToResultJson(0, "990114");
                                    }
                                }
                                resultJson.data = queryResult;
                                resultJson.status = 1;
                                resultJson.code = "000000";
                            }
                            else
                            {
                                resultJson.code = "990114";
                            }
                        }
                    }
                }
            }
            return resultJson;
        }

        /// <summary>
        /// 删除临时单
        /// </summary>
        /// <param name="orderTempId"></param>
        public ToResultJson DeleteOrderTemp(string orderTempId, int type = 0)
        {
            // The result starts at status 0 and stays that way when no active temp row (State=1)
            // is found. With type 1 the id is read as an out-trade number. If that finds nothing
            // and the value is 17 characters long, it is tried again as a temp-row Id.
            ToResultJson resultJson = new ToResultJson(0, "");
            string sql = "SELECT * FROM tbl_order_temp WHERE Id =@Id and State=1";
            if (type == 1)
            {
                sql = "SELECT * FROM tbl_order_temp WHERE OutTradeNo=@Id and State=1";
            }
            OrderTemp orderTemp = this._GarvetraDapperWriteHelper.Instance.Single<OrderTemp>(sql, new { Id = orderTempId });
            // For example, type 1 with a 17-character value and no OutTradeNo match runs a second
            // query by Id, while an 18-character value gets no second try and the method returns
            // status 0.
            if (type == 1 && orderTempId.Length == 17 && orderTemp == null)
            {
                sql = "SELECT * FROM tbl_order_temp WHERE Id =@Id and State=1";
                orderTemp = this._GarvetraDapperWriteHelper.Instance.Single<OrderTemp>(sql, new { Id = orderTempId });
            }
            if (orderTemp != null)
            {
                LuckOrderQueryResult queryResult = null;
                // The gateway is asked only when the row has an out-trade number and its Source is
                // not 4. Rows without a trade number go straight to cancellation with no gateway
                // call.
                if (!string.IsNullOrWhiteSpace(orderTemp.OutTradeNo) && orderTemp.Source != 4)
                {
                    LuckOrderQuery order = new LuckOrderQuery
                    {
                        pay_type = orderTemp.PayType,
                        channel_type = orderTemp.ChannelType,
                        merchant_no = orderTemp.MerchantNo,
                        terminal_id = orderTemp.Terminalid,
                        terminal_trace = orderTemp.TerminalTrace,
                        terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                        key = orderTemp.Key,
                        out_trade_no = orderTemp.OutTradeNo
                    };
                    order.orgNo = string.Empty;
                    if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
                    {
                        var orgNoModel = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, order.channel_type);
                        if (orgNoModel != null && !string.IsNullOrWhiteSpace(orgNoModel.OrgNo))
                        {
                            order.orgNo = orgNoModel.OrgNo;
                        }
                    }
                    queryResult = LuckPayUtility.Query(order);
                    // If the gateway answers with any result_code other than "02", the row stays
                    // active and status 1 is returned with no SQL run. Rows from the Diannao
                    // source, rows whose query returned null, and rows answered with "02" all go
                    // on to cancellation.
                    if (queryResult != null && queryResult.result_code != "02" && orderTemp.Source != (int)PosSource.Diannao)//订单不存在则直接删除订单
                    {
                        resultJson.status = 1;
                        return resultJson;
                    }
                }
                List<string> arrSql = new List<string>();
                // Cancellation first queues the State=3 update, recording the delete time and the
                // gateway result code in ErrorMsg. The code is empty when no query ran or it
                // returned null. Refund statements for the order type follow in the same list, and
                // all of them run in one Execute call at the end.
                string no = $@"UPDATE tbl_order_temp SET State=3,ErrorMsg='删除临时订单时间：{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")},支付结果：{(queryResult == null ? "" : queryResult.result_code)}' WHERE Id='{orderTemp.Id}'";
                arrSql.Add(no);
                // Each order type deserializes its own DTO from OrderInfoJson and hands its
                // payments and coupons to GetOrderSql, which only appends statements to arrSql.
                // Malformed JSON makes Json.NET throw out of this method before anything is
                // executed.
                switch (orderTemp.OrderType)
                {
                    case (int)OrderSource.QuickConsumeBill:
                        QuickConsumeBillDto quickConsumeOrderDto = JsonConvert.DeserializeObject<QuickConsumeBillDto>(orderTemp.OrderInfoJson);
                        GetOrderSql(quickConsumeOrderDto.Payments, quickConsumeOrderDto.Conpons, null, quickConsumeOrderDto.Order.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                        break;
                    case (int)OrderSource.GoodsConsumeBill:
                        GoodsConsumeBillDto goodsConsumeBillDto = JsonConvert.DeserializeObject<GoodsConsumeBillDto>(orderTemp.OrderInfoJson);
                        GetOrderSql(goodsConsumeBillDto.Payments, goodsConsumeBillDto.Conpons, goodsConsumeBillDto.Details, goodsConsumeBillDto.Order.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                        break;
                    // Mall orders keep details, payments and coupons as JSON strings inside the
                    // payload, so each of them is deserialized a second time.
                    case (int)OrderSource.WxMallConsumeBill://微信支付-订单
                        MallPayMessageDto mallPayMessageDto = JsonConvert.DeserializeObject<MallPayMessageDto>(orderTemp.OrderInfoJson);
                        List<ConsumeOrderDetailInputDto> arrDetails = JsonConvert.DeserializeObject<List<ConsumeOrderDetailInputDto>>(mallPayMessageDto.Details);
                        List<OrderPaymentDto> arrPayment = JsonConvert.DeserializeObject<List<OrderPaymentDto>>(mallPayMessageDto.Payments);
                        List<OrderUseConponDto> conpons = JsonConvert.DeserializeObject<List<OrderUseConponDto>>(mallPayMessageDto.Conpons);
                        GetOrderSql(arrPayment, conpons, arrDetails, mallPayMessageDto.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                        break;
                    // Venue payments queue no refund statements, so only the State=3 update runs
                    // for them.
                    case (int)OrderSource.VenuePayment:
                        var dto = JsonConvert.DeserializeObject<VenueUnionBillDto>(orderTemp.OrderInfoJson);
                        break;
                    // Source 1 holds an OilsOrderDto, and any other source holds a
                    // SelfOilsOrderDto. The self-service payments are refunded only when no
                    // TopupId is set, while its coupons are always restored. Both paths log the
                    // payments through LoggerHelper.Redis.
                    case (int)OrderSource.OilsConsumeBill:
                        if (orderTemp.Source == 1)
                        {
                            OilsOrderDto oilsOrderDto = JsonConvert.DeserializeObject<OilsOrderDto>(orderTemp.OrderInfoJson);
                            GetOrderSql(oilsOrderDto.Payments, oilsOrderDto.Conpons, null, oilsOrderDto.Order.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                            LoggerHelper.Redis("油品消费删除临时订单：\n" + JsonConvert.SerializeObject(oilsOrderDto.Payments));
                        }
                        else
                        {
                            SelfOilsOrderDto selfOilsOrderDto = JsonConvert.DeserializeObject<SelfOilsOrderDto>(orderTemp.OrderInfoJson);
                            if (string.IsNullOrEmpty(selfOilsOrderDto.TopupId))
                            {
                                GetOrderSql(selfOilsOrderDto.PayDetail.Payments, selfOilsOrderDto.PayDetail.Conpons, null, selfOilsOrderDto.PayDetail.Order.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                            }
                            else
                            {
                                GetOrderSql(null, selfOilsOrderDto.PayDetail.Conpons, null, selfOilsOrderDto.PayDetail.Order.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                            }
                            LoggerHelper.Redis("油品消费删除临时订单：\n" + JsonConvert.SerializeObject(selfOilsOrderDto.PayDetail.Payments));
                        }
                        break;
                    case (int)OrderSource.RechargeCountBill:
                        RechargeCountBillDto rechargeCountBillDto = JsonConvert.DeserializeObject<RechargeCountBillDto>(orderTemp.OrderInfoJson);
                        GetOrderSql(rechargeCountBillDto.Payments, rechargeCountBillDto.Conpons, null, rechargeCountBillDto.Order.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                        break;
                    case (int)OrderSource.MpGroupConsumeBill://微信小程序买单消费
                        MpGroupConsumeBillDto mpGroupConsumeBillDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(orderTemp.OrderInfoJson);
                        GetOrderSql(mpGroupConsumeBillDto.Payments, mpGroupConsumeBillDto.Conpons, mpGroupConsumeBillDto.Details, mpGroupConsumeBillDto.Order.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                        break;
                    case (int)OrderSource.MpGroupConsumeCacheBill://微信小程序消费
                        MpGroupConsumeBillDto mpGroupConsumeCacheBillDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(orderTemp.OrderInfoJson);
                        GetOrderSql(mpGroupConsumeCacheBillDto.Payments, mpGroupConsumeCacheBillDto.Conpons, mpGroupConsumeCacheBillDto.Details, mpGroupConsumeCacheBillDto.Order.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                        break;
                    // A quick pay gives back only its balance part. A "002" payment of PayMoney is
                    // built when PayMoney is above 0 and refunded only when no ActivityId is set.
                    // For example, PayMoney 20 without an activity queues Money=Money+20 for the
                    // member.
                    case (int)OrderSource.MpQuickPay:
                        MpQuickPayInputDto mpQuickPayInputDto = JsonConvert.DeserializeObject<MpQuickPayInputDto>(orderTemp.OrderInfoJson);
                        List<OrderPaymentDto> payments = new List<OrderPaymentDto>();
                        if (mpQuickPayInputDto.PayMoney > 0)
                        {
                            payments.Add(new OrderPaymentDto()
                            {
                                PaymentCode = "002",
                                PayAmount = mpQuickPayInputDto.PayMoney,
                            });
                        }
                        if (string.IsNullOrEmpty(mpQuickPayInputDto.ActivityId) && mpQuickPayInputDto.PayMoney > 0)
                        {
                            GetOrderSql(payments, null, null, mpQuickPayInputDto.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                        }
                        break;
                    // The nested PayDetail payments are refunded only when no TopupId is set and
                    // PayMoney is above 0. No coupons are passed, so none are restored.
                    case (int)OrderSource.MPIndependentPayPublic:
                        MPIndependentPayPublicOrderDto dto1 = JsonConvert.DeserializeObject<MPIndependentPayPublicOrderDto>(orderTemp.OrderInfoJson);
                        if (string.IsNullOrEmpty(dto1.TopupId) && dto1.PayMoney > 0)
                        {
                            GetOrderSql(dto1.PayDetail.Payments, null, null, dto1.MemID, Convert.ToInt32(orderTemp.CompID), this._GarvetraDapperWriteHelper, this._WorkContext, orderTemp.Id, ref arrSql);
                        }
                        break;
                    // Gift-card exchanges restore nothing in the database. Instead the cached
                    // entry keyed by company code and GiftCardLogID is removed, e.g. company code
                    // C1 and log 9 give "global:C1:giftcard_9".
                    case (int)OrderSource.ExchangeGiftCard:
                        var exchangeGiftCarddto = JsonConvert.DeserializeObject<ExchangeGiftCardWriteOffInputDto>(orderTemp.OrderInfoJson);
                        string key = string.Format("global:{0}:giftcard_{1}", this._WorkContext.CompCode, exchangeGiftCarddto.GiftCardLogID);
                        LuckCache.CacheInstance.StringDelete(key);
                        break;
                }
                // Status is 1 only when the batch Execute reports a positive count. Order types
                // not listed in the switch still run the State=3 update.
                resultJson.status = this._GarvetraDapperWriteHelper.Instance.Execute(arrSql) > 0 ? 1 : 0;
            }
            return resultJson;
        }

        /// <summary>
        /// 删除临时表-返回需要修改的SQL
        /// </summary>
        /// <param name="payments"></param>
        /// <param name="conpons"></param>
        /// <returns></returns>
        public void GetOrderSql(List<OrderPaymentDto> payments, List<OrderUseConponDto> conpons, List<ConsumeOrderDetailInputDto> orderDetail, string memId, int compId, GarvetraDapperHelper _GarvetraDapperWriteHelper, ChainWorkContext WorkContext, string orderTempId, ref List<string> arrSql)
        {
            // Only appends statements to arrSql, which the caller executes. Apart from reading
            // coupon data, nothing touches the database here. memId is escaped once at the start
            // because every statement below places it inside quoted literals.
            memId = EscapeSqlValue(memId);
            //处理会员支付
            if (null != payments)
            {
                // For each stored-value payment code (002, 003, 006, 007, 008, 011), only the
                // first payment with that code is used, and only when its PayAmount is above 0.
                // Each one yields an account UPDATE that adds the amount back and a
                // tbl_ordertemp_account_log INSERT with StartMoney and EndMoney 0 and ChangeType
                // 2. For example, a "002" payment of 35.50 yields Money=Money+35.50.
                if (payments.Where(p => p.PaymentCode == "002").Any())
                {
                    if (payments.Where(p => p.PaymentCode == "002").FirstOrDefault().PayAmount > 0)
                    {
                        decimal amount = payments.Where(p => p.PaymentCode == "002").FirstOrDefault().PayAmount;//支付金额
                        string update = $"UPDATE tbl_member_account SET Money=Money+{amount} WHERE MemID='{memId}' AND CompID={compId}";
                        arrSql.Add(update);
                        // IdWorker supplies the log row id, and CreateTime is the current time as
                        // a long from ToLongValue. UID and ShopID come from the WorkContext
                        // parameter, not from this service's own _WorkContext.
                        arrSql.Add($"INSERT INTO `tbl_ordertemp_account_log`(`Id`, `OrderTempID`, `MemID`, `StartMoney`, `ChangeMoney`, `EndMoney`, `AccountType`, `ChangeType`, `ChangeInfo`, `CreateUid`, `CreateTime`, `CompID`, `ShopID`) VALUES ('{IdWorker.Current.nextId(false)}', '{orderTempId}', '{memId}', 0, {amount}, 0, {(int)AccountTypeEnum.BalanceAccount}, 2, '', '{WorkContext.UID}', {DateTime.Now.ToLongValue()}, {compId}, '{WorkContext.ShopID}')");
                    }
                }
                if (payments.Where(p => p.PaymentCode == "003").Any())
                {
                    if (payments.Where(p => p.PaymentCode == "003").FirstOrDefault().PayAmount > 0)
                    {
                        // Points differ from the money codes: the quantity added back is parsed
                        // from PayContent with invariant culture, while PayAmount only decides
                        // whether the step runs. For example, PayAmount 5 with PayContent "500"
                        // adds Point=Point+500. A non-numeric PayContent makes decimal.Parse
                        // throw, leaving arrSql partly filled.
                        decimal point = decimal.Parse(payments.Where(p => p.PaymentCode == "003").FirstOrDefault().PayContent, NumberStyles.Number, CultureInfo.InvariantCulture);//积分
                        string update = $"UPDATE tbl_member_account SET Point=Point+{point} WHERE MemID='{memId}' AND CompID={compId}";
                        arrSql.Add(update);
                        arrSql.Add($"INSERT INTO `tbl_ordertemp_account_log`(`Id`, `OrderTempID`, `MemID`, `StartMoney`, `ChangeMoney`, `EndMoney`, `AccountType`, `ChangeType`, `ChangeInfo`, `CreateUid`, `CreateTime`, `CompID`, `ShopID`) VALUES ('{IdWorker.Current.nextId(false)}', '{orderTempId}', '{memId}', 0, {point}, 0, {(int)AccountTypeEnum.ScoreAccount}, 2, '', '{WorkContext.UID}', {DateTime.Now.ToLongValue()}, {compId}, '{WorkContext.ShopID}')");
                    }
                }
                // Codes 006, 007 and 008 restore PetrolMoney, DieselOilMoney and NaturalGasMoney
                // respectively, each logged under its own account type.
                if (payments.Where(p => p.PaymentCode == "006").Any())
                {
                    if (payments.Where(p => p.PaymentCode == "006").FirstOrDefault().PayAmount > 0)
                    {
                        decimal amount = payments.Where(p => p.PaymentCode == "006").FirstOrDefault().PayAmount;
                        string update = $"UPDATE tbl_member_account SET PetrolMoney=PetrolMoney+{amount} WHERE MemID='{memId}' AND CompID={compId}";
                        arrSql.Add(update);
                        arrSql.Add($"INSERT INTO `tbl_ordertemp_account_log`(`Id`, `OrderTempID`, `MemID`, `StartMoney`, `ChangeMoney`, `EndMoney`, `AccountType`, `ChangeType`, `ChangeInfo`, `CreateUid`, `CreateTime`, `CompID`, `ShopID`) VALUES ('{IdWorker.Current.nextId(false)}', '{orderTempId}', '{memId}', 0, {amount}, 0, {(int)AccountTypeEnum.PetrolMoneyAccount}, 2, '', '{WorkContext.UID}', {DateTime.Now.ToLongValue()}, {compId}, '{WorkContext.ShopID}')");
                    }
                }
                if (payments.Where(p => p.PaymentCode == "007").Any())
                {
                    if (payments.Where(p => p.PaymentCode == "007").FirstOrDefault().PayAmount > 0)
                    {
                        decimal amount = payments.Where(p => p.PaymentCode == "007").FirstOrDefault().PayAmount;
                        string update = $"UPDATE tbl_member_account SET DieselOilMoney=DieselOilMoney+{amount} WHERE MemID='{memId}' AND CompID={compId}";
                        arrSql.Add(update);
                        arrSql.Add($"INSERT INTO `tbl_ordertemp_account_log`(`Id`, `OrderTempID`, `MemID`, `StartMoney`, `ChangeMoney`, `EndMoney`, `AccountType`, `ChangeType`, `ChangeInfo`, `CreateUid`, `CreateTime`, `CompID`, `ShopID`) VALUES ('{IdWorker.Current.nextId(false)}', '{orderTempId}', '{memId}', 0, {amount}, 0, {(int)AccountTypeEnum.GasMoneyAccount}, 2, '', '{WorkContext.UID}', {DateTime.Now.ToLongValue()}, {compId}, '{WorkContext.ShopID}')");
                    }
                }
                if (payments.Where(p => p.PaymentCode == "008").Any())
                {
                    if (payments.Where(p => p.PaymentCode == "008").FirstOrDefault().PayAmount > 0)
                    {
                        decimal amount = payments.Where(p => p.PaymentCode == "008").FirstOrDefault().PayAmount;
                        string update = $"UPDATE tbl_member_account SET NaturalGasMoney=NaturalGasMoney+{amount} WHERE MemID='{memId}' AND CompID={compId}";
                        arrSql.Add(update);
                        arrSql.Add($"INSERT INTO `tbl_ordertemp_account_log`(`Id`, `OrderTempID`, `MemID`, `StartMoney`, `ChangeMoney`, `EndMoney`, `AccountType`, `ChangeType`, `ChangeInfo`, `CreateUid`, `CreateTime`, `CompID`, `ShopID`) VALUES ('{IdWorker.Current.nextId(false)}', '{orderTempId}', '{memId}', 0, {amount}, 0, {(int)AccountTypeEnum.NaturalGasMoneyAccount}, 2, '', '{WorkContext.UID}', {DateTime.Now.ToLongValue()}, {compId}, '{WorkContext.ShopID}')");
                    }
                }
                // Code 011 restores GiveMoney and is logged under PresentAccount.
                if (payments.Where(p => p.PaymentCode == "011").Any())
                {
                    if (payments.Where(p => p.PaymentCode == "011").FirstOrDefault().PayAmount > 0)
                    {
                        decimal amount = payments.Where(p => p.PaymentCode == "011").FirstOrDefault().PayAmount;
                        string update = $"UPDATE tbl_member_account SET GiveMoney=GiveMoney+{amount} WHERE MemID='{memId}' AND CompID={compId}";
                        arrSql.Add(update);
                        arrSql.Add($"INSERT INTO `tbl_ordertemp_account_log`(`Id`, `OrderTempID`, `MemID`, `StartMoney`, `ChangeMoney`, `EndMoney`, `AccountType`, `ChangeType`, `ChangeInfo`, `CreateUid`, `CreateTime`, `CompID`, `ShopID`) VALUES ('{IdWorker.Current.nextId(false)}', '{orderTempId}', '{memId}', 0, {amount}, 0, {(int)AccountTypeEnum.PresentAccount}, 2, '', '{WorkContext.UID}', {DateTime.Now.ToLongValue()}, {compId}, '{WorkContext.ShopID}')");
                    }
                }
            }
            // Coupons are restored only when their send log has IsTransferred = 0 for this
            // company. Ids that are not found, or whose coupon definition is not found, are passed
            // over without a statement.
            if (conpons != null && conpons.Count > 0)
            {
                // Each ConponSendId is escaped, then the list is joined with "','" and wrapped in
                // the outer quotes to form the IN list. For example, ids a and b give ('a','b').
                string conponSendIds = conpons.Select(p => EscapeSqlValue(p.ConponSendId)).ToList().Join("','");
                var conponSendLogs = _GarvetraDapperWriteHelper.Instance.Get<ConponSendLog>($"SELECT * FROM tbl_conpon_send_log WHERE  Id in ('{conponSendIds}') AND CompID={compId} and IsTransferred = 0");
                // The coupon definitions are fetched in one query through a subselect on the same
                // send-log filter, then matched in memory below by ConponID.
                var conpos = _GarvetraDapperWriteHelper.Instance.Get<ConponInfo>($"SELECT * FROM tbl_conpon WHERE Id IN(SELECT DISTINCT ConponID FROM tbl_conpon_send_log WHERE  Id in ('{conponSendIds}') AND CompID={compId} and IsTransferred = 0) AND CompID={compId}");
                foreach (var item in conpons)
                {
                    string conponSendId = EscapeSqlValue(item.ConponSendId);
                    // Matching uses the raw id against the loaded send logs, while the escaped
                    // copy is used only in the SQL text.
                    var sendLog = conponSendLogs.Find(p => p.Id == item.ConponSendId);
                    if (sendLog != null)
                    {
                        var conpoinfo = conpos.Find(p => p.Id == sendLog.ConponID);
                        if (conpoinfo != null)
                        {
                            // Vouchers go back to State 0 with UseTime 0 and no quota change.
                            if (conpoinfo.Category == (int)ConponTypeEnum.Vouchers)
                            {
                                arrSql.Add($"UPDATE tbl_conpon_send_log set State=0,UseTime=0 WHERE Id='{conponSendId}' AND CompID={compId}");
                            }
                            else if (conpoinfo.Category == (int)ConponTypeEnum.Discount || conpoinfo.Category == (int)ConponTypeEnum.CouponOfFull)
                            {
                                // Single-use discount and full-reduction coupons go back to State
                                // 0 and have CouponAmount added to Quota. Multi-use ones are set
                                // to State 2, get the quota back, and take UseTime from their most
                                // recent use log, or 0 when there is none. For example,
                                // CouponAmount 10 with a last use at time T writes
                                // State=2,UseTime=T,Quota=Quota+10.
                                if (conpoinfo.IsAllowManyTimesUse == 0)
                                {
                                    arrSql.Add($"UPDATE tbl_conpon_send_log set State=0,UseTime=0,Quota=Quota+{item.CouponAmount} WHERE Id='{conponSendId}' AND CompID={compId}");
                                }
                                else
                                {
                                    var useLog = _GarvetraDapperWriteHelper.Instance.Get<ConponUseLog>($"SELECT * FROM tbl_conpon_use_log WHERE ConponSendID='{conponSendId}' AND CompID={compId} ORDER BY CreateTime DESC").FirstOrDefault();
                                    if (useLog != null)
                                    {
                                        arrSql.Add($"UPDATE tbl_conpon_send_log set State=2,UseTime={useLog.CreateTime},Quota=Quota+{item.CouponAmount} WHERE Id='{conponSendId}' AND CompID={compId}");
                                    }
                                    else {
                                        arrSql.Add($"UPDATE tbl_conpon_send_log set State=2,UseTime=0,Quota=Quota+{item.CouponAmount} WHERE Id='{conponSendId}' AND CompID={compId}");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// null passes through unchanged. Any other text goes through MySqlHelper.EscapeString,
        /// which escapes quotes and backslashes so the result can sit inside a single-quoted
        /// literal. It adds no quotes itself, so it is only meaningful where the SQL already wraps
        /// the value in quotes.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// 订单补单
        /// </summary>
        /// <param name="orderTemp"></param>
        /// <returns></returns>
        public ToResultJson OrderSupplement(OrderTemp orderTemp)
        {
            // The result starts at status 0 with an empty code. It is returned unchanged when a
            // payment row already exists, when the company is unknown, for order types not listed,
            // or when an exception happens before a service returns.
            ToResultJson a = new ToResultJson(0, "");
            // redisOrder collects the ids that SaveGoodsConsumeOrder reports through its ref
            // parameter. It is declared outside the try block so the catch block can clear the
            // same cache entries on failure.
            var redisOrder = new List<string>();
            try
            {
                // If tbl_order_payment already holds a row for this company whose PayContent is
                // the out-trade number and whose OrderStatus is 0, the order is treated as already
                // recorded and nothing is replayed.
                var olp = this._GarvetraDapperWriteHelper.Instance.Get<OrderPayment>($"SELECT * FROM tbl_order_payment WHERE CompID={orderTemp.CompID} AND PayContent='{EscapeSqlValue(orderTemp.OutTradeNo)}' AND OrderStatus=0").FirstOrDefault();
                if (olp == null)
                {
                    //读取租户配置信息
                    var compInfo = new CompService().GetCompInfoByCode(orderTemp.CompCode);
                    // Company info serves as a gate here. For MpGroupConsumeBill its ID is also
                    // used in the prepayment-log lookup.
                    if (compInfo != null)
                    {
                        // Each case rebuilds the order DTO from OrderInfoJson and calls the
                        // service that saves that order type, returning that service's result.
                        // Several cases pass PosSource.WechatMallCashier as the source.
                        switch (orderTemp.OrderType)
                        {
                            case (int)OrderSource.QuickConsumeBill:
                                QuickConsumeBillDto quickConsumeBillDto = JsonConvert.DeserializeObject<QuickConsumeBillDto>(orderTemp.OrderInfoJson);
                                foreach (OrderPaymentDto item in quickConsumeBillDto.Payments)
                                {
                                    // Online codes 010, 020, 005, 021, 200 and 300 get the
                                    // out-trade number as PayContent, linking the saved payment to
                                    // the gateway trade. "005" is also replaced with the pay type
                                    // stored on the temp row, so a "005" payment with PayType
                                    // "020" is saved as code "020". Other payments are saved
                                    // unchanged.
                                    if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                    {
                                        item.PayContent = orderTemp.OutTradeNo;
                                        if (item.PaymentCode == "005") {
                                            item.PaymentCode = orderTemp.PayType;
                                        }
                                    }
                                }
                                a = new OrderLogService(_WorkContext).SaveQuickConsumeOrder(quickConsumeBillDto, (int)PosSource.WechatMallCashier);
                                break;
                            case (int)OrderSource.GoodsConsumeBill:
                                GoodsConsumeBillDto goodsConsumeBillDto = JsonConvert.DeserializeObject<GoodsConsumeBillDto>(orderTemp.OrderInfoJson);
                                foreach (OrderPaymentDto item in goodsConsumeBillDto.Payments)
                                {
                                    if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                    {
                                        item.PayContent = orderTemp.OutTradeNo;
                                        if (item.PaymentCode == "005") {
                                            item.PaymentCode = orderTemp.PayType;
                                        }
                                    }
                                }
                                a = new OrderLogService(_WorkContext).SaveGoodsConsumeOrder(goodsConsumeBillDto, ref redisOrder, (int)PosSource.WechatMallCashier);
                                // Member count-card cache entries for each id reported by the save
                                // are removed afterwards, e.g. company code C1 and id abc give key
                                // "MemberCountCardID:C1:abc". The catch block does the same
                                // cleanup.
                                if (redisOrder.Any())
                                {
                                    foreach (var id in redisOrder)
                                    {
                                        LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", this._WorkContext.CompCode, id));
                                    }
                                }
                                break;
                            case (int)OrderSource.WxMallConsumeBill://微商城下单
                                // Mall payloads store details, payments and coupons as JSON
                                // strings. Each is deserialized separately and assembled, with the
                                // order fields copied one by one, into a WxGoodsConsumeBillDto.
                                // Its staff and activity lists are left empty.
                                MallPayMessageDto mallPayMessageDto = JsonConvert.DeserializeObject<MallPayMessageDto>(orderTemp.OrderInfoJson);
                                var wxGoodsConsumeOrderInputDto = new WxGoodsConsumeOrderInputDto();
                                wxGoodsConsumeOrderInputDto.Status = mallPayMessageDto.Status;
                                wxGoodsConsumeOrderInputDto.LogisticsWay = mallPayMessageDto.LogisticsWay;
                                wxGoodsConsumeOrderInputDto.ConsigneeID = mallPayMessageDto.ConsigneeID;
                                wxGoodsConsumeOrderInputDto.Postage = mallPayMessageDto.Postage;
                                wxGoodsConsumeOrderInputDto.MemID = mallPayMessageDto.MemID;
                                wxGoodsConsumeOrderInputDto.BillCode = mallPayMessageDto.BillCode;
                                wxGoodsConsumeOrderInputDto.TotalMoney = mallPayMessageDto.TotalMoney;
                                wxGoodsConsumeOrderInputDto.DiscountMoney = mallPayMessageDto.DiscountMoney;
                                wxGoodsConsumeOrderInputDto.CouponAmount = mallPayMessageDto.CouponAmount;
                                wxGoodsConsumeOrderInputDto.ActivityAmount = mallPayMessageDto.ActivityAmount;
                                wxGoodsConsumeOrderInputDto.ZeroAmount = mallPayMessageDto.ZeroAmount;
                                wxGoodsConsumeOrderInputDto.SingleAmount = mallPayMessageDto.SingleAmount;
                                wxGoodsConsumeOrderInputDto.Source = mallPayMessageDto.Source;
                                wxGoodsConsumeOrderInputDto.OrderType = mallPayMessageDto.OrderType;

                                var wxGoodsConsumeBillDto = new WxGoodsConsumeBillDto();
                                wxGoodsConsumeBillDto.Order = wxGoodsConsumeOrderInputDto;
                                wxGoodsConsumeBillDto.Details = JsonConvert.DeserializeObject<List<ConsumeOrderDetailInputDto>>(mallPayMessageDto.Details);
                                List<OrderPaymentDto> payments = JsonConvert.DeserializeObject<List<OrderPaymentDto>>(mallPayMessageDto.Payments);
                                // Here only "010" payments receive the out-trade number, and no
                                // payment code is rewritten.
                                foreach (OrderPaymentDto item in payments)
                                {
                                    if (item.PaymentCode == "010")
                                    {
                                        item.PayContent = orderTemp.OutTradeNo;
                                    }
                                }
                                wxGoodsConsumeBillDto.Payments = payments;
                                wxGoodsConsumeBillDto.Staffs = new List<OrderStaffCommissionDto>();
                                wxGoodsConsumeBillDto.Activities = new List<OrderUseActivityDto>();
                                wxGoodsConsumeBillDto.Conpons = JsonConvert.DeserializeObject<List<OrderUseConponDto>>(mallPayMessageDto.Conpons);
                                var wxOrderLogService = new OrderLogService(_WorkContext);
                                a = wxOrderLogService.SaveWxMallConsumeOrder(wxGoodsConsumeBillDto);
                                break;
                            case (int)OrderSource.VenuePayment:
                                var dto = JsonConvert.DeserializeObject<VenueConsumeBillDto>(orderTemp.OrderInfoJson);
                                foreach (OrderPaymentDto item in dto.Payments)
                                {
                                    if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                    {
                                        item.PayContent = orderTemp.OutTradeNo;
                                        if (item.PaymentCode == "005")
                                        {
                                            item.PaymentCode = orderTemp.PayType;
                                        }
                                    }
                                }
                                a = new OrderLogService(_WorkContext).NewSaveVenueConsumeOrder(dto, (int)PosSource.WechatMallCashier);
                                break;
                            case (int)OrderSource.OilsConsumeBill:
                                // Source 1 replays an OilsOrderDto through SaveOilsConsumeOrder.
                                // Other sources carry a SelfOilsOrderDto wrapper whose PayDetail
                                // holds the order.
                                if (orderTemp.Source == 1)
                                {
                                    var model = JsonConvert.DeserializeObject<OilsOrderDto>(orderTemp.OrderInfoJson);
                                    foreach (OrderPaymentDto item in model.Payments)
                                    {
                                        if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                        {
                                            item.PayContent = orderTemp.OutTradeNo;
                                            if (item.PaymentCode == "005") {
                                                item.PaymentCode = orderTemp.PayType;
                                            }
                                        }
                                    }
                                    a = new OilsOrderService(_WorkContext).SaveOilsConsumeOrder(model, (int)PosSource.WechatMallCashier);
                                }
                                else
                                {
                                    var selfOilsOrderDto = JsonConvert.DeserializeObject<SelfOilsOrderDto>(orderTemp.OrderInfoJson);
                                    //遂心付上的员工信息
                                    if (!string.IsNullOrWhiteSpace(selfOilsOrderDto.PayDetail.Masterid))
                                    {
                                        // When the payload names a staff member whose record and
                                        // shop both exist, the shared _WorkContext is switched to
                                        // that staff member and shop before saving, with a fresh
                                        // OnlineUser session. The change stays on the context
                                        // after this call returns.
                                        var masterInfo = new MasterService(_WorkContext).GetByID(selfOilsOrderDto.PayDetail.Masterid);
                                        if (masterInfo != null)
                                        {
                                            var shop = new ShopInfoService(_WorkContext).GetByID(masterInfo.ShopID);
                                            if (shop != null)
                                            {
                                                // MShopID comes from the company's cached main shop,
                                                // while ShopID comes from the staff member's own
                                                // shop.
                                                this._WorkContext.MShopID = new ShopInfoService(_WorkContext).GetCacheMShopByCompID().Id;
                                                this._WorkContext.ShopID = shop.Id;
                                                this._WorkContext.ShopName = shop.ShopName;
                                                this._WorkContext.RoleID = masterInfo.RoleId;
                                                this._WorkContext.UserName = masterInfo.UserName;
                                                this._WorkContext.UID = masterInfo.Id;
                                                this._WorkContext.UserCode = masterInfo.UserAccount;
                                                OnlineUser u = new OnlineUser
                                                {
                                                    UID = masterInfo.Id,
                                                    CompID = this._WorkContext.CompID,
                                                    GuidSession = Guid.NewGuid().ToString("N"),
                                                    CreateTime = DateTime.Now
                                                };
                                                this._WorkContext.User = u;
                                            }
                                        }
                                    }
                                    // The online part of a self-service oil payment is added as a
                                    // "010" payment of PayMoney carrying the out-trade number. A
                                    // PayMoney of 0 adds nothing.
                                    if (selfOilsOrderDto.PayMoney > 0)
                                    {
                                        selfOilsOrderDto.PayDetail.Payments.Add(new OrderPaymentDto() { PaymentCode = "010", PayAmount = selfOilsOrderDto.PayMoney, PayContent = orderTemp.OutTradeNo });
                                    }
                                    // A TopupId sends the whole wrapper through
                                    // OilsConsumePayByMarketing. Without one, only PayDetail is
                                    // saved.
                                    if (!string.IsNullOrEmpty(selfOilsOrderDto.TopupId))//包含营销活动加油
                                    {
                                        a = new OilsOrderService(_WorkContext).OilsConsumePayByMarketing(selfOilsOrderDto);
                                    }
                                    else
                                    {
                                        a = new OilsOrderService(_WorkContext).SaveOilsConsumeOrder(selfOilsOrderDto.PayDetail, (int)PosSource.WechatMallCashier);
                                    }
                                }
                                break;
                            case (int)OrderSource.TopupBill:
                                //充值
                                if (orderTemp.Source == 1)
                                {
                                    // Source 1 top-ups store a full TopupBillDto, whose online
                                    // payments are stamped the same way as in the other cases.
                                    var model = JsonConvert.DeserializeObject<TopupBillDto>(orderTemp.OrderInfoJson);
                                    var ser = new TopUpOrderService(_WorkContext);
                                    foreach (OrderPaymentDto item in model.Payments)
                                    {
                                        if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                        {
                                            item.PayContent = orderTemp.OutTradeNo;
                                            if (item.PaymentCode == "005") {
                                                item.PaymentCode = orderTemp.PayType;
                                            }
                                        }
                                    }
                                 
                                    a = ser.TopUp(model, (int)PosSource.WechatMallCashier);
                                }
                                else {
                                    // Other sources store a flat SweepPayMessageDto.
                                    // ValueInjecter's InjectFrom copies its same-named properties
                                    // into a TopUpOrderDto, and BillType is set from the temp
                                    // row's order type. A single payment is built from the stored
                                    // code and amount, carrying the out-trade number.
                                    SweepPayMessageDto VmodelStr = JsonConvert.DeserializeObject<SweepPayMessageDto>(orderTemp.OrderInfoJson);
                                    TopUpOrderDto Vmodel = new TopUpOrderDto();
                                    Vmodel.InjectFrom(VmodelStr);
                                    Vmodel.BillType = orderTemp.OrderType;

                                    List<OrderPaymentDto> paymentDto = new List<OrderPaymentDto>();
                                    OrderPaymentDto PayModel = new OrderPaymentDto()
                                    {
                                        PaymentCode = VmodelStr.PaymentCode,
                                        PayAmount = VmodelStr.PayAmount,
                                        PayContent = orderTemp.OutTradeNo
                                    };
                                    paymentDto.Add(PayModel);
                                    List<OrderStaffCommissionDto> Vstaffs = new List<OrderStaffCommissionDto>();
                                    List<OrderActivityLogDto> Vactivitys = new List<OrderActivityLogDto>();
                                    // An ActivityId becomes a one-entry activity list. Without
                                    // one, Activitys is null rather than empty, while Staffs is
                                    // always an empty list.
                                    if (!string.IsNullOrEmpty(VmodelStr.ActivityId))
                                    {
                                        OrderActivityLogDto activityModel = new OrderActivityLogDto()
                                        {
                                            ActivityId = VmodelStr.ActivityId
                                        };
                                        Vactivitys.Add(activityModel);
                                    }
                                    else {
                                        Vactivitys = null;
                                    }
                                    TopupBillDto Vresult = new TopupBillDto()
                                    {
                                        Order = Vmodel,
                                        Payments = paymentDto,
                                        Staffs = Vstaffs,
                                        Activitys = Vactivitys
                                    };

                                    var ser = new TopUpOrderService(_WorkContext);
                                    a = ser.TopUp(Vresult, (int)PosSource.WechatMallCashier);
                                }
                                break;
                            case (int)OrderSource.RechargeCountBill:
                                //扫脸充次
                                RechargeCountBillDto rechargeCountBillDto = JsonConvert.DeserializeObject<RechargeCountBillDto>(orderTemp.OrderInfoJson);
                                var rser = new RechargeCountOrderService(_WorkContext);

                                foreach (OrderPaymentDto item in rechargeCountBillDto.Payments)
                                {
                                    if (item.PaymentCode == "010" || item.PaymentCode == "020" || item.PaymentCode == "005" || item.PaymentCode == "021" || item.PaymentCode == "200" || item.PaymentCode == "300")
                                    {
                                        item.PayContent = orderTemp.OutTradeNo;
                                        if (item.PaymentCode == "005") {
                                            item.PaymentCode = orderTemp.PayType;
                                        }
                                    }
                                }
                                a = rser.RechargeCount(rechargeCountBillDto, (int)PosSource.WechatMallCashier);
                                break;
                            case (int)OrderSource.ReservationOrder:
                                ReservationOrderService reservationOrderService = new ReservationOrderService(_WorkContext);
                                // A reservation payload is an OrderPayment that only needs the
                                // out-trade number before PayEnd completes it.
                                var paymentUpdateModel = JsonConvert.DeserializeObject<OrderPayment>(orderTemp.OrderInfoJson);
                                paymentUpdateModel.PayContent = orderTemp.OutTradeNo;
                                a=reservationOrderService.PayEnd(paymentUpdateModel);
                                break;
                            case (int)OrderSource.MpGroupConsumeBill://微信小程序买单消费
                                var mpGroupConsumeBillDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(orderTemp.OrderInfoJson);
                                string preOrderSql = $"SELECT * FROM tbl_v8_wxmall_prepayment_log where CompID=@CompID and OutTradeNo=@OutTradeNo";
                                // The prepayment log is read from the manage-center database to
                                // recover the payer's OpenID. When no row is found, OpenID is set
                                // to an empty string.
                                PrePaymentLog preLog = this._ServerDapperHelper.Instance.Single<PrePaymentLog>(preOrderSql, new { CompID = compInfo.ID, OutTradeNo = orderTemp.OutTradeNo });
                                var mpWxOrderInputDto = new MPGoodsConsumeOrderInputDto();
                                // Status follows the LogisticsWay rule used in the payment
                                // lookups, where 1 gives 8 and anything else gives 1. The source
                                // is set to MpGroupCashier.
                                mpWxOrderInputDto.Status = mpGroupConsumeBillDto.Order.LogisticsWay != 1 ? 1 : 8;
                                mpWxOrderInputDto.LogisticsWay = mpGroupConsumeBillDto.Order.LogisticsWay;
                                mpWxOrderInputDto.ConsigneeID = mpGroupConsumeBillDto.Order.ConsigneeID;
                                mpWxOrderInputDto.Postage = mpGroupConsumeBillDto.Order.Postage;
                                mpWxOrderInputDto.BillCode = mpGroupConsumeBillDto.Order.BillCode;
                                mpWxOrderInputDto.TotalMoney = mpGroupConsumeBillDto.Order.TotalMoney;
                                mpWxOrderInputDto.DiscountMoney = mpGroupConsumeBillDto.Order.DiscountMoney;
                                mpWxOrderInputDto.CouponAmount = mpGroupConsumeBillDto.Order.CouponAmount;
                                mpWxOrderInputDto.ActivityAmount = mpGroupConsumeBillDto.Order.ActivityAmount;
                                mpWxOrderInputDto.ZeroAmount = mpGroupConsumeBillDto.Order.ZeroAmount;
                                mpWxOrderInputDto.SingleAmount = mpGroupConsumeBillDto.Order.SingleAmount;
                                mpWxOrderInputDto.DeliveryAddress= mpGroupConsumeBillDto.Order.DeliveryAddress;
                                mpWxOrderInputDto.WriteOffStartTime= mpGroupConsumeBillDto.Order.WriteOffStartTime;
                                mpWxOrderInputDto.WriteOffEndTime= mpGroupConsumeBillDto.Order.WriteOffEndTime;
                                mpWxOrderInputDto.DeliveryStartTime= mpGroupConsumeBillDto.Order.DeliveryStartTime;
                                mpWxOrderInputDto.DeliveryEndTime= mpGroupConsumeBillDto.Order.DeliveryEndTime;
                                mpWxOrderInputDto.MemID = mpGroupConsumeBillDto.Order.MemID;
                                mpWxOrderInputDto.Source = (int)PosSource.MpGroupCashier;
                                mpWxOrderInputDto.OrderType = mpGroupConsumeBillDto.Order.OrderType;
                                mpWxOrderInputDto.OpenID = preLog != null ? preLog.OpenID : "";

                                var mpWxGoodsConsumeBillDto = new MPGoodsConsumeBillDto();
                                mpWxGoodsConsumeBillDto.Order = mpWxOrderInputDto;
                                mpWxGoodsConsumeBillDto.MemberPwd = mpGroupConsumeBillDto.MemberPwd;
                                mpWxGoodsConsumeBillDto.Details = mpGroupConsumeBillDto.Details;
                                List<OrderPaymentDto> mppayments = mpGroupConsumeBillDto.Payments;
                                // Only "010" payments get the out-trade number before the bill
                                // goes to SaveMPMallConsumeOrder, whose second argument is passed
                                // as null.
                                foreach (OrderPaymentDto item in mppayments)
                                {
                                    if (item.PaymentCode == "010")
                                    {
                                        item.PayContent = orderTemp.OutTradeNo;
                                    }
                                }
                                mpWxGoodsConsumeBillDto.Payments = mppayments;
                                mpWxGoodsConsumeBillDto.Staffs = new List<OrderStaffCommissionDto>();
                                mpWxGoodsConsumeBillDto.Activities = new List<OrderUseActivityDto>();
                                mpWxGoodsConsumeBillDto.Conpons = mpGroupConsumeBillDto.Conpons;
                                var wxOrderService = new OrderLogService(_WorkContext);
                                a = wxOrderService.SaveMPMallConsumeOrder(mpWxGoodsConsumeBillDto, null);
                                break;
                            case (int)OrderSource.MpGroupConsumeCacheBill://微信小程序消费
                                var mpGroupConsumeCacheBillDto = JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(orderTemp.OrderInfoJson);
                                // The cached mini-program bill is saved as deserialized, once its
                                // status has been set by the LogisticsWay rule and its "010"
                                // payments have received the out-trade number.
                                mpGroupConsumeCacheBillDto.Order.Status = mpGroupConsumeCacheBillDto.Order.LogisticsWay != 1 ? 1 : 8;

                                //设置订单支付信息
                                List<OrderPaymentDto> mpPayments = mpGroupConsumeCacheBillDto.Payments;
                                foreach (OrderPaymentDto item in mpPayments)
                                {
                                    if (item.PaymentCode == "010")
                                    {
                                        item.PayContent = orderTemp.OutTradeNo;
                                    }
                                }
                                mpGroupConsumeCacheBillDto.Payments = mpPayments;

                                //新增订单
                                var mpOrderService = new OrderLogService(_WorkContext);
                                a = mpOrderService.SaveMpConsumeOrder(mpGroupConsumeCacheBillDto);
                                break;
                            case (int)OrderSource.MpQuickPay:
                                MpQuickPayInputDto mpQuickPayInputDto = JsonConvert.DeserializeObject<MpQuickPayInputDto>(orderTemp.OrderInfoJson);
                                var mpQuickPayService = new MpQuickPayService(_WorkContext);

                                //如果使用了活动，则调用使用营销活动做快捷买单
                                if (!string.IsNullOrEmpty(mpQuickPayInputDto.ActivityId))
                                {
                                    //设置补单信息
                                    mpQuickPayInputDto.OutTradeNo = orderTemp.OutTradeNo;
                                    // With an activity, the input DTO itself receives the
                                    // out-trade number and is passed to MpQuickPayByMarketing.
                                    a = mpQuickPayService.MpQuickPayByMarketing(mpQuickPayInputDto);
                                }
                                else
                                {
                                    // Without an activity a plain quick-consume bill is built. Its
                                    // discount amounts and points are zero, its totals come from
                                    // the input, and its staff, activity and coupon lists are
                                    // empty.
                                    var model = new QuickConsumeBillDto();
                                    model.Order = new ConsumeOrderInputDto();
                                    model.MemberPwd = mpQuickPayInputDto.MemberPwd;
                                    model.Order.ActivityAmount = 0;
                                    model.Order.CouponAmount = 0;
                                    model.Order.ZeroAmount = 0;
                                    model.Order.SingleAmount = 0;
                                    model.Order.MemID = mpQuickPayInputDto.MemID;
                                    model.Order.TotalMoney = mpQuickPayInputDto.OrderTotalMoney;
                                    model.Order.DiscountMoney = mpQuickPayInputDto.OrderDiscountMoney;
                                    model.Order.TotalPoint = 0;
                                    model.OpenID = mpQuickPayInputDto.OpenID;
                                    //设置订单支付信息
                                    List<OrderPaymentDto> quickPayments = new List<OrderPaymentDto>();
                                    // Payments split into a "010" part carrying the out-trade
                                    // number and a "002" balance part, each added only when above
                                    // 0. For example, PayWeChat 30 and PayMoney 20 give two
                                    // payments, while PayWeChat 50 and PayMoney 0 give one.
                                    if (mpQuickPayInputDto.PayWeChat > 0)
                                    {
                                        quickPayments.Add(new OrderPaymentDto()
                                        {
                                            PaymentCode = "010",
                                            PayAmount = mpQuickPayInputDto.PayWeChat,
                                            PayContent = orderTemp.OutTradeNo
                                        });
                                    }
                                    if (mpQuickPayInputDto.PayMoney > 0)
                                    {
                                        quickPayments.Add(new OrderPaymentDto()
                                        {
                                            PaymentCode = "002",
                                            PayAmount = mpQuickPayInputDto.PayMoney,
                                        });
                                    }
                                    model.Payments = quickPayments;
                                    model.Staffs = new List<OrderStaffCommissionDto>();
                                    model.Activities = new List<OrderUseActivityDto>();
                                    model.Conpons = new List<OrderUseConponDto>();
                                    a = mpQuickPayService.SaveMpQuickPay(model);
                                }
                                break;
                            case (int)OrderSource.SelfServiceMarketingCenter://自助营销
                                SelfRechargePayInfo selfRecharge = JsonConvert.DeserializeObject<SelfRechargePayInfo>(orderTemp.OrderInfoJson);
                                // The SMS purchase is recorded with the bill code and out-trade
                                // number. On status 1 the shop's message count is synchronised
                                // using the count returned in data (0 when null) and the product
                                // quantity parsed as an integer. A non-numeric Quanity makes
                                // int.Parse throw into the catch block.
                                a = new SmsService().OptionSmsOnlinePayLog(selfRecharge, orderTemp.BillCode, orderTemp.OutTradeNo);
                                if (a.status == 1)
                                {
                                    int sendCount = a.data == null ? 0 : (int)a.data;
                                    int SendCount = int.Parse(selfRecharge.Product.Quanity);
                                    new ShopInfoService(_WorkContext).SynchroMessageNumberByShop(sendCount, SendCount);
                                }
                                break;
                            // Order type 20 is replayed as a member-card save, with the out-trade
                            // number set on the input.
                            case 20:
                                var sib = JsonConvert.DeserializeObject<MemCardInputDto>(orderTemp.OrderInfoJson);
                                sib.OutTradeNo = orderTemp.OutTradeNo;
                                a = new MemCardService(_WorkContext).SaveMemberManagement(sib);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the exception message only, and any count-card cache
                // entries collected so far are removed. The method then returns whatever result
                // was assigned before the exception, usually the initial status 0.
                LoggerHelper.Error($"补单失败:{ex.Message}", null);
                if (redisOrder.Any())
                {
                    foreach (var id in redisOrder)
                    {
                        LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", this._WorkContext.CompCode, id));
                    }
                }
            }
            return a;

        }

        /// <summary>
        /// （新）组合支付-检查单据是否存在-存在则返回订单号
        /// </summary>
        /// <param name="inputDto">输入参数</param>
        /// <param name="dataStr">原始参数</param>
        /// <returns></returns>
        public ToResultJson ComboBarcodePayCheckOrderTemp(OrderTempAddDto inputDto, string dataStr)
        {
            // The temp row is built from the current context, with MasterID taken from the
            // logged-in user and the payload serialized from inputDto.Data.
            OrderTemp orderTemp = new OrderTemp()
            {
                CompCode = this._WorkContext.CompCode,
                CompID = this._WorkContext.CompID.ToString(),
                MasterID = this._WorkContext.User.UID,
                ShopID = this._WorkContext.ShopID,
                OrderInfoJson = JsonConvert.SerializeObject(inputDto.Data),
                OrderType = inputDto.OrderType
            };
            //获取渠道参数
            var paymentDto = new CompService().GetCompPaymentInfo(this._WorkContext.CompCode);
            //获取门店母码信息
            var shopPayMerchantCode = new ShopMerchantCodeService(this._WorkContext).FindShopPayMerchantCodeInfo(this._WorkContext.ShopID, inputDto.OrderType);
            // The shop's merchant code for this order type supplies the merchant number, terminal,
            // key, channel and manage id stored on the temp row. A failed lookup returns "009901"
            // with its message before the duplicate check runs.
            if (shopPayMerchantCode.status != 1) {
                return new ToResultJson(0, "009901", shopPayMerchantCode.msg);
            }
            orderTemp.MerchantNo = shopPayMerchantCode.PayMerchantCode;
            orderTemp.Terminalid = shopPayMerchantCode.PayTerminalID;
            orderTemp.Key = shopPayMerchantCode.PaySignKey;
            orderTemp.ChannelType = shopPayMerchantCode.PayChannelType;
            orderTemp.ShopMerchantCodeID = shopPayMerchantCode.ShopMerchantCodeID;

			// The MD5 of the raw request text is kept in the cache for 30 seconds. The same
			// request repeated within that window returns "990114" with a retry message and
			// creates no second temp row.
			var dataMd5Str = SecureHelper.MD532(dataStr);
            if (!LuckCache.CacheInstance.StringExist(dataMd5Str))
            {
                LuckCache.CacheInstance.StringSet(dataMd5Str, "1", DateTime.Now.AddSeconds(30));
            }
            else
            {
                return new ToResultJson(0, "990114", "频繁操作，请稍后重试");
            }
            // SaveOrderTemp is called with amount 0, and its result is returned as is. Before
            // returning, the merchant code's shunt count is recorded with flag true.
            ToResultJson data = SaveOrderTemp(orderTemp, orderTemp.OrderType, orderTemp.OrderInfoJson, (int)PosSource.WechatMallCashier, true, 0);
            //记录流水
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopPayMerchantCode, orderTemp.OrderType, true);
            return data;
        }

        /// <summary>
        /// （新）在线支付-检查单据是否存在-存在则返回订单号
        /// </summary>
        /// <param name="inputDto">输入参数</param>
        /// <param name="dataStr">原始参数</param>
        /// <returns></returns>
        public ToResultJson OnlinePayCheckOrderTemp(OnlinePayTempOrderDto inputDto, string dataStr)
        {
            // Checks run in this order: duplicate guard, pay-code type, channel support,
            // instalment rules, then the merchant code lookup. Only then is the temp row saved and
            // the barcode charged. Because the duplicate key is set first, even a request rejected
            // by a later check blocks identical retries for 30 seconds.
            var paymentDto = new CompService().GetCompPaymentInfo(this._WorkContext.CompCode);
            var result = new ToResultJson();
            var dataMd5Str = SecureHelper.MD532(dataStr);
            if (!LuckCache.CacheInstance.StringExist(dataMd5Str))
            {
                LuckCache.CacheInstance.StringSet(dataMd5Str, "1", DateTime.Now.AddSeconds(30));
            }
            else
            {
                result.status = 0;
                result.code = "990114";
                result.msg = "频繁操作，请稍后重试";
                return result;
            }
            //获取支付类型
            string payType = GetPayTypeByPayCode(inputDto.AuthNo);
            // GetPayTypeByPayCode returns "-1" for any code it cannot classify, and that value is
            // refused here with "990119".
            if (payType == "-1")
            {
                return new ToResultJson(0, "990119", "付款码无效");
            }
            // Code type "200" is always refused here, and "300" is accepted only when the company
            // channel type is "14".
            if (payType == "200" || (payType == "300" && paymentDto.PayChannelType != "14"))
            {
                return new ToResultJson(0, "990132", payType == "200" ? "该渠道不支持数字人民币" : "该渠道不支持一卡通");
            }
            // With channel "01" and an instalment count given, the company must have
            // IsEnablePayFenQi set to 1 and the code must be "020". Other channels skip the
            // instalment checks entirely.
            if (paymentDto.PayChannelType == "01" && !string.IsNullOrWhiteSpace(inputDto.FenQiNum))//杉德支持分期付款，只有杉德并且输入了分期数量才要做如下判断
            {
                if (paymentDto.IsEnablePayFenQi != 1)
                {
                    return new ToResultJson(0, "990119");
                }
                if (payType != "020") {
                    return new ToResultJson(0, "990119", "付款码无效");
                }
            }
            OrderTemp orderTemp = new OrderTemp()
            {
                CompCode = this._WorkContext.CompCode,
                CompID = this._WorkContext.CompID.ToString(),
                MasterID = this._WorkContext.UID,
                ShopID = this._WorkContext.ShopID,
                OrderInfoJson = JsonConvert.SerializeObject(inputDto.Data),
                OrderType = inputDto.OrderType
            };
            //如果是买单，保存完整的输入参数
            if (orderTemp.OrderType == (int)OrderSource.QuickConsumeOrder)
            {
                // For QuickConsumeOrder the whole input, including AuthNo and PayMoney, replaces
                // the serialized Data as the stored payload.
                orderTemp.OrderInfoJson = JsonConvert.SerializeObject(inputDto);
            }

            bool isCombo = false;
            // A non-blank instalment count marks the lookup as combo, and that flag is passed to
            // FindShopPayMerchantCodeInfo when choosing the merchant code.
            if (!string.IsNullOrWhiteSpace(inputDto.FenQiNum)) {
                isCombo = true;
            }
            //获取门店母码信息
            var shopPayMerchantCode = new ShopMerchantCodeService(this._WorkContext).FindShopPayMerchantCodeInfo(this._WorkContext.ShopID, inputDto.OrderType, isCombo);
            if (shopPayMerchantCode.status != 1) {
                return new ToResultJson(0, "009901", shopPayMerchantCode.msg);
            }
            orderTemp.MerchantNo = shopPayMerchantCode.PayMerchantCode;
            orderTemp.Terminalid = shopPayMerchantCode.PayTerminalID;
            orderTemp.Key = shopPayMerchantCode.PaySignKey;
            orderTemp.ChannelType = shopPayMerchantCode.PayChannelType;
            orderTemp.ShopMerchantCodeID = shopPayMerchantCode.ShopMerchantCodeID;

            // The barcode charge request reuses the merchant credentials just stored on the temp
            // row. attach is empty and the order body is fixed text.
            LuckBarcodePay model = new LuckBarcodePay();
            model.attach = string.Empty;
            model.auth_no = inputDto.AuthNo;
            model.channel_type = orderTemp.ChannelType;
            model.key = orderTemp.Key;
            model.merchant_no = orderTemp.MerchantNo;
            model.order_body = "在线支付";
            model.terminal_id = orderTemp.Terminalid;
            model.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            // A fresh 32-digit GUID becomes the terminal trace. It is later written to the temp
            // row, so status queries built from that row resend the same trace.
            model.terminal_trace = Guid.NewGuid().ToString("N");
            // The amount is sent in cents as a whole-number string, so PayMoney 12.34 becomes
            // "1234".
            model.total_fee = (inputDto.PayMoney * 100).ToString("f0");
            model.fenqi_num = inputDto.FenQiNum;
            model.ShopID = this._WorkContext.ShopID;
            model.ShopName = this._WorkContext.ShopName;
            model.CompID = this._WorkContext.CompID;
            model.CompCode = this._WorkContext.CompCode;
            // The temp row is saved before charging, with PayMoney as its amount. On status 1,
            // data holds the new temp-row id used for the update or delete below.
            result = SaveOrderTemp(orderTemp, orderTemp.OrderType, orderTemp.OrderInfoJson, (int)PosSource.WechatMallCashier, true, inputDto.PayMoney);
            if (result.status == 1)
            {
                var orderTempId = Convert.ToString(result.data);
                model.orgNo = string.Empty;
                if (!string.IsNullOrWhiteSpace(this._WorkContext.AgentAccount))
                {
                    var orgNoModel = new CompService().FindAgentOrgNoInfo(this._WorkContext.AgentAccount, model.channel_type);
                    if (orgNoModel != null && !string.IsNullOrWhiteSpace(orgNoModel.OrgNo))
                    {
                        model.orgNo = orgNoModel.OrgNo;
                    }
                }
                bool flag = true;

                // return_code "01" with any result_code except "02" keeps the temp row and binds
                // it to the gateway trade. Result code "02", or any other return_code, sends the
                // row id to DeleteOrderTemp, which cancels it under its own rules, and marks the
                // shunt record as failed.
                LuckBarcodePayResult queryResult = LuckPayUtility.ComboBarcodePay(model);
                if (queryResult.return_code == "01")
                {


                    if (queryResult.result_code != "02")//返回SUCCESS或者FAIL都需要记录订单信息
                    {
                        flag = true;
                        try
                        {
                            //在线支付成功后，线上支付实际金额是否和金额一致
                            var quickPayLog = new MySqlDapperRepository(Luck.Garvetra.Core.DBConnectionStrings.LuckPaymentDbContextStr).Single<QuickPayLog>("select * from tbl_quickpaylog where FlowNo=@FlowNo", new { FlowNo = queryResult.out_trade_no });
                            // tbl_quickpaylog stores the amount in cents, so "1234" is compared as
                            // 12.34 against the temp row's Money. A mismatch is logged and returns
                            // "300916" without updating the row or recording the shunt count. Any
                            // exception in this block, including a non-numeric Ammount, is logged
                            // and does not stop the success result below.
                            if (quickPayLog != null && (decimal.Parse(quickPayLog.Ammount) / 100) != orderTemp.Money)
                            {
                                LoggerHelper.Redis($"实际支付金额与在线支付金额不一致:out_trade_no-{queryResult.out_trade_no};");
                                return new ToResultJson(0, "300916");
                            }

                            string sql = " update tbl_order_temp set OutTradeNo=@OutTradeNo,PayType=@PayType,TerminalTrace=@TerminalTrace where Id=@Id ";
                            // The update binds out_trade_no, pay_type and the trace to the temp
                            // row by Id, and zero affected rows are only logged.
                            if (_GarvetraDapperWriteHelper.Instance.Update(sql, new { OutTradeNo = queryResult.out_trade_no, PayType = queryResult.pay_type, TerminalTrace = model.terminal_trace, Id = (object)orderTempId }) == 0)
                            {
                                LoggerHelper.Redis($"更新临时订单失败:out_trade_no-{queryResult.out_trade_no};pay_type-{queryResult.pay_type};terminal_trace-{model.terminal_trace};orderTempId-{orderTempId}");
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Error($"更新临时订单异常:out_trade_no-{queryResult.out_trade_no};pay_type-{queryResult.pay_type};terminal_trace-{model.terminal_trace};orderTempId-{orderTempId}", ex);
                        }
                    }
                    else {
                        flag = false;
                        DeleteOrderTemp(orderTempId);
                    }
                }
                else
                {
                    flag = false;
                    DeleteOrderTemp(orderTempId);
                }
                //记录流水
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopPayMerchantCode, orderTemp.OrderType, flag);
                // Whenever the temp row was saved, the call returns status 1 with "000000" and the
                // gateway result, even if the charge failed. Callers must read result_code in data
                // to learn the payment outcome.
                return new ToResultJson(1, "000000") { msg = "调用成功", data = queryResult };
            }
            else
            {
                // A save that fails with "999999" is reported as "009902", and any other failed
                // save result is returned unchanged.
                if (result.code == "999999")
                {
                    return new ToResultJson(0, "009902", "创建临时订单失败");
                }
                return result;
            }
        }

        /// <summary>
        /// 获取支付方式
        /// </summary>
        /// <returns></returns>
        private string GetPayTypeByPayCode(string auth_no) {
            // Classifies a scanned pay code by its first two characters and its length; the first
            // matching rule wins and "-1" means unknown. For example, 18 characters starting "13"
            // give "010", 20 starting "28" give "020", 19 starting "01" give "200", 10 starting
            // "77" give "300", and 18 starting "28" give "-1".
            string[] v8 = "10|11|12|13|14|15".Split('|');
            string[] v9 = "25|26|27|28|29|30".Split('|');
            string v1 = "01";//数字人民币
            string v1_2 = "77";//一卡通
            string outPayType = "-1";
            // Null, empty or one-character codes return "-1" before Substring is reached, since
            // Substring would throw on them.
            if (string.IsNullOrEmpty(auth_no) || auth_no.Length < 2) {
                return outPayType;
            }
            // prefix is always exactly two characters, so the string Contains tests against v1 and
            // v1_2 match only when prefix equals them. v8 and v9 are arrays and are checked
            // element by element.
            string prefix = auth_no.Substring(0, 2);
            if (v8.Contains(prefix) && auth_no.Length == 18)
            {
                return "010";
            }
            else if (v9.Contains(prefix) && auth_no.Length >= 16 && auth_no.Length <= 24)
            {
                return "020";
            }
            else if (v1.Contains(prefix) && auth_no.Length == 19)//数字人民币
            {
                return "200";
            }
            else if (v1_2.Contains(prefix) && auth_no.Length >= 8 && auth_no.Length <= 12)//一卡通
            {
                return "300";
            }
            return outPayType;
        }


        public ToResultJson UpdateOrderRemark(string id, string remark, string type)
        {
            // Types "1" and "4" both update an order-log row, "2" a top-up order and "3" a
            // recharge-count order, each found by Id within the current company. Any other type
            // changes nothing but still commits and maps the commit result in the usual way.
            int num = 1;
            switch (type)
            {
                case "1":
                    var order = this._OrderLogRepository.Find(p => p.Id == id && p.CompID == this._WorkContext.CompID);
                    order.Remark = remark;
                    this._OrderLogRepository.Update(order);
                    break;
                case "2":
                    var topup = this._TopUpOrderRepository.Find(p => p.Id == id && p.CompID == this._WorkContext.CompID);
                    topup.Remark = remark;
                    this._TopUpOrderRepository.Update(topup);
                    break;
                case "3":
                    var recharge = this._RechargeCountOrderRepository.Find(p => p.Id == id && p.CompID == this._WorkContext.CompID);
                    recharge.Remark = remark;
                    this._RechargeCountOrderRepository.Update(recharge);
                    break;
                case "4":
                    var orderInfo = this._OrderLogRepository.Find(p => p.Id == id && p.CompID == this._WorkContext.CompID);
                    orderInfo.Remark = remark;
                    this._OrderLogRepository.Update(orderInfo);
                    break;
            }
            // One commit saves the remark change. It gives status 1 with "000000" on success and
            // status 0 with "999999" otherwise.
            num = this._UnitOfWork.Commit() ? 1 : 0;
            ToResultJson toResultJson = new ToResultJson(num, "000000", "修改成功");
            if (num == 0)
            {
                toResultJson = new ToResultJson(num, "999999", "修改失败");
            }
            return toResultJson;
        }
    }


}
