/*
 * Starts a JS payment for a self-service fuel order and prepares the records the payment callback
 * depends on. It checks that the requested pay type is enabled for the company and may verify the
 * member's payment password. It then builds a LuckJsPay request whose merchant settings come from
 * the shop merchant configuration, and saves a temporary order before calling the gateway. On
 * gateway success it cross-checks any matching quick-pay log amount, records a pre-payment log and
 * writes the gateway trade number back to the temporary order. On failure it deletes the temporary
 * order, and in both branches the outcome is reported to the shop merchant service.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Luck.Garvetra.Application
{  
    /// <summary>
    /// 油品服务
    /// </summary>
    public partial class OilsOrderService : BusinessService
    {
        #region 自助加油下单公众号支付

        /// <summary>
        /// 自助加油下单公众号支付
        /// </summary>
        /// <param name="memId"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson OilsPayByPublic(string memId, SelfOilsOrderDto inputDto,string dataStr)
        {
            // Status starts at 0; only the gateway success branch sets it to 1.
            ToResultJson result = new ToResultJson(0, "");

            MemCardService memCardService = new MemCardService(base._WorkContext);

            // The "N" format gives 32 hex digits with no hyphens. This one value is used as
            // attach, terminal trace, notify URL BillCode and pre-payment BillCode, tying the
            // gateway order back to this request.
            string strBillCode = Guid.NewGuid().ToString("N");

            var payObject = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);

            // A blank or whitespace pay type falls back to "010", which the switch below labels as
            // WeChat.
            if (string.IsNullOrWhiteSpace(inputDto.PayType))
            {
                inputDto.PayType = "010";
            }
            var acceptPayType = new SysArgumentService(_WorkContext).PayOnList();

            // Rejects pay types missing from the enabled list with code 300011. A code not handled
            // by the switch leaves the type name empty in the message.
            if (!acceptPayType.Any(p => p.code == inputDto.PayType))
            {
                result.code = "300011";
                string strType = "";
                switch (inputDto.PayType)
                {
                    case "010":
                        strType = "微信";
                        break;
                    case "020":
                        strType = "支付宝";
                        break;
                    case "200":
                        strType = "数字人民币";
                        break;
                    case "300":
                        strType = "一卡通";
                        break;
                }
                result.msg = $"企业未启用{strType}支付功能";
                return result;
            }

            // The password check is skipped when memId equals the company ID. For other callers it
            // runs only when the security password feature is on and a password was supplied,
            // comparing its MD5 with the stored value, so an empty password passes.
            if (memId != _WorkContext.CompID.ToString())
            {
                if (SysArguments.IsEnableSecurityPwd == 1)
                {
                    var memCardInfo = _MemCardRepository.Single(p => p.Id == memId && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
                    if (!string.IsNullOrEmpty(inputDto.PayDetail.MemberPwd))
                    {
                        if (SecureHelper.MD5(inputDto.PayDetail.MemberPwd) != memCardInfo.PassWord)
                            return new ToResultJson(0, "300045");
                    }
                }
            }

            LuckJsPay luckjsPayInput = new LuckJsPay();
            luckjsPayInput.app_id = _WorkContext.AuthorizerAppID;
            luckjsPayInput.open_id = inputDto.OpenID;
            // The amount is sent in the smallest currency unit. For example, 12.34 * 100 =
            // 1234.00, which F0 formats as "1234" before the Int64 round trip.
            luckjsPayInput.total_fee = Int64.Parse((inputDto.PayMoney * 100).ToString("F0")).ToString();
            luckjsPayInput.order_body = "自助加油订单支付";
            luckjsPayInput.attach = strBillCode;
            luckjsPayInput.pay_type = inputDto.PayType;

            luckjsPayInput.channel_type = payObject.PayChannelType;
            luckjsPayInput.merchant_no = payObject.MerchantCode;
            luckjsPayInput.terminal_id = payObject.TerminalID;
            luckjsPayInput.terminal_trace = strBillCode;
            // Local server time as 14 digits: year, month, day, hour, minute and second with no
            // separators.
            luckjsPayInput.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            luckjsPayInput.key = payObject.SignKey;
            // The callback URL carries CompCode and BillCode as query parameters.
            luckjsPayInput.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + strBillCode;
            luckjsPayInput.ShopID = _WorkContext.ShopID;
            luckjsPayInput.ShopName = _WorkContext.ShopName;
            luckjsPayInput.CompID = _WorkContext.CompID;
            luckjsPayInput.CompCode = _WorkContext.CompCode;

            string shopMerchantCodeID = string.Empty;
            #region 门店商户号支付配置，开启后覆盖企业支付通道配置

            // Any status other than 1 aborts with code 009901 and the service's message, before a
            // temporary order exists.
            var shopMerchantResult = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, inputDto.PayDetail.Order.OrderType, false);
            if (shopMerchantResult.status != 1)
            {
                return new ToResultJson(0, "009901", shopMerchantResult.msg);
            }
            // Channel, merchant number, terminal and sign key are replaced with the shop's values,
            // and the shop merchant record ID is kept for the temporary order.
            luckjsPayInput.merchant_no = shopMerchantResult.PayMerchantCode;
            luckjsPayInput.terminal_id = shopMerchantResult.PayTerminalID;
            luckjsPayInput.key = shopMerchantResult.PaySignKey;
            luckjsPayInput.channel_type = shopMerchantResult.PayChannelType;
            shopMerchantCodeID = shopMerchantResult.ShopMerchantCodeID;
            #endregion

            // The temporary order snapshots the credentials actually used. It is saved before the
            // gateway call so that a failure can delete it by Id and a success can update it with
            // the trade number.
            var orderTempInfo = new OrderTemp();
            orderTempInfo.Key = luckjsPayInput.key;
            orderTempInfo.Terminalid = luckjsPayInput.terminal_id;
            orderTempInfo.MerchantNo = luckjsPayInput.merchant_no;
            orderTempInfo.ChannelType = luckjsPayInput.channel_type;
            orderTempInfo.TerminalTrace = luckjsPayInput.terminal_trace;
            orderTempInfo.ShopID = _WorkContext.MShopID;
            orderTempInfo.MasterID = _WorkContext.UID;
            orderTempInfo.ShopMerchantCodeID = shopMerchantCodeID;

            // Continues only on status 1; otherwise the save message is returned with status 0.
            var res = SaveOrderTemp(orderTempInfo, inputDto.PayDetail.Order.OrderType,dataStr,inputDto.PayDetail.Order.Source,true, decimal.Zero);

            if (res.status == 1)
            {
                // orgNo stays empty unless an agent account exists and the lookup for this channel
                // returns a non-blank OrgNo.
                luckjsPayInput.orgNo = string.Empty;
                if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
                {
                    //存在代理商编号，查询机构号
                    var agentInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, luckjsPayInput.channel_type);
                    if (agentInfo!=null&&!string.IsNullOrWhiteSpace(agentInfo.OrgNo))
                    {
                        luckjsPayInput.orgNo = agentInfo.OrgNo;
                    }
                }
                bool IsSuccess = true;

                var res1 = LuckPayUtility.JsPay(luckjsPayInput);
                // Only "01" counts as success; every other return code takes the failure branch.
                if (res1.return_code == "01")
                {
                    #region 司加油订单
                    // A null out_trade_no becomes empty, and the value is escaped before being
                    // interpolated into the tbl_quickpaylog query.
                    var flowNo = global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(res1.out_trade_no ?? string.Empty);
                    var quickPayLog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<Luck.Server.Domain.Entities.QuickPayLog>($"select * from tbl_quickpaylog where FlowNo='{flowNo}'");
                    if(quickPayLog != null)
                    {
                        // Ammount is stored in the smallest unit, so "1234" / 100 = 12.34 is
                        // compared with the temporary order's Money. A mismatch logs and returns
                        // 300916, skipping the pre-payment log and the shunt record. When no log
                        // row exists, no check is made.
                        if(decimal.Parse(quickPayLog.Ammount) / 100 != orderTempInfo.Money)
                        {                           
                            LoggerHelper.Redis($"实际支付金额与在线支付金额不一致:out_trade_no-{ res1.out_trade_no };");
                             return new ToResultJson(0, "300916");
                        }
                    }
                    

                    IsSuccess = true;
                    result.status = 1;
                    result.data = res1;

                    #region 记录预支付订单情况
                    // The pre-payment log uses BillType 10 and stores the whole input DTO as JSON.
                    // Its save result is not checked.
                    var prePaymentInfo = new Server.Domain.Entities.PrePaymentLog();
                    prePaymentInfo.CompID = _WorkContext.CompID;
                    prePaymentInfo.OutTradeNo = res1.out_trade_no;
                    prePaymentInfo.BillCode = strBillCode;
                    prePaymentInfo.MemID = memId;
                    prePaymentInfo.OpenID = inputDto.OpenID;
                    prePaymentInfo.PayMoney = inputDto.PayMoney.ToString();
                    prePaymentInfo.Detail = JsonConvert.SerializeObject(inputDto);
                    prePaymentInfo.BillType = 10;

                    var outresult = new CompService().SetPrePaymentLog(prePaymentInfo);

                    // The temporary order gets the gateway trade number and the pay type the
                    // gateway reported.
                    orderTempInfo.OutTradeNo = prePaymentInfo.OutTradeNo;
                    orderTempInfo.PayType = res1.pay_type;
                    new OrderTempService(_WorkContext).UpdateOrderTemp(orderTempInfo);
                    #endregion

                    #endregion
                }
                else
                {
                    IsSuccess = false;
                    result.status = 0;
                    result.msg = res1.return_msg;
                    // Deletion failures and exceptions are only logged, so the caller still
                    // receives the gateway's return_msg.
                    try
                    {

                        var delRes = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTempInfo.Id, 0);
                        if (delRes.status != 1)
                        {
                            LoggerHelper.Redis("OilsPayByPublic--发起支付失败，删除临时订单失败:" + delRes.msg);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error("OilsPayByPublic--发起支付失败，删除临时订单异常:" + ex.Message, ex);
                    }
                }

                // Records usage of the shop merchant configuration with the success flag, on both
                // gateway branches.
                new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopMerchantResult, inputDto.PayDetail.Order.OrderType, IsSuccess);

            }
            else
            {
                result.status = 0;
                result.msg = res.msg;
            }

            return result;
        }

        #endregion

    }
}
