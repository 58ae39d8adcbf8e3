/*
 * Sends one paid order to Alipay's IoT receipt API. Shop, signing and merchant settings come from
 * app configuration and are shared by every call. OrderUploadToAlipay turns the amounts into whole
 * cents, derives the trade source and pay channel from the payment type code, builds the JSON
 * request body by hand, sends it through the Alipay SDK client, and logs each step. The SDK
 * response is returned unchanged for the caller to inspect.
 */
using System;
using Aop.Api.Request;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Aop.Api;

namespace Luck.Garvetra.Application
{
    public static class AlipayOrderUpload
    {
        /// <summary>
        /// These values are read once, when the class is first used, so later changes to the
        /// settings are not picked up in the running process.
        /// </summary>
        private static readonly string serverUrl = ConfigHelper.AppSettingsValue("AliPayAppletServerUrl");
        private static readonly string app_id = ConfigHelper.AppSettingsValue("AliPayAppletAppid");
        private static readonly string merchant_private_key = ConfigHelper.AppSettingsValue("AliPayAppletMerchantPrivateKey");
        private static readonly string alipay_public_key = ConfigHelper.AppSettingsValue("AliPayAppletAlipayPublicKey");
        private static readonly string source = ConfigHelper.AppSettingsValue("AliPayAppletSource");
        private static readonly string pid = ConfigHelper.AppSettingsValue("AliPayAppletPid");
        private static readonly string biz_app_id = ConfigHelper.AppSettingsValue("AliPayAppletBizAppid");
        private static readonly string merchant_name = ConfigHelper.AppSettingsValue("AliPayAppletMerchantName");


        public static Aop.Api.Response.AlipayCommerceIotReceiptSendResponse OrderUploadToAlipay(
            string orderid,
            string shopname,
            decimal totalamount,
            decimal actualpayamount,
            decimal discount,
            long paytime,
            string paytype,
            string alipayuid,
            string IotDeviceID, 
            string IotFtoken)
        {
            LoggerHelper.Info("订单上报接口OrderUploadToAlipay：开始。");
            // Amounts are sent as integer cents, e.g. 12.34 becomes 1234. Convert.ToInt32 rounds a
            // half-cent to the even value, so 12.345 becomes 1234.
            int discoun = Convert.ToInt32(discount * 100);
            int origin_amount = Convert.ToInt32(totalamount * 100);
            string actual_pay_time = paytime.ToDateTimeByLong().ToString("yyyy-MM-dd HH:mm:ss");
            int actual_pay_amount = Convert.ToInt32(actualpayamount* 100);
            // These starting values never reach the request, because every branch below assigns
            // both fields again.
            string trade_source = "barcode";
            string pay_channel = "others";
            string str_alipay_uid = string.Empty;
            if (paytype != null)
            {
                // Codes "020" and "021" go out on the alipay channel. An Iot face token that is
                // present and non-empty marks the trade as face, otherwise barcode.
                if (paytype.Equals("020") || paytype.Equals("021"))
                {
                    if (IotFtoken != null && IotFtoken.Length > 0)
                    {
                        trade_source = "face";
                    }
                    else
                    {
                        trade_source = "barcode";
                    }
                    pay_channel = "alipay";
                    if (alipayuid != null)
                    {
                        // Starts with a comma because it is added after pay_channel, just before
                        // the closing brace. It is sent only for these codes and only when a uid
                        // is given.
                        str_alipay_uid = ",\"alipay_uid\":\"" + alipayuid + "\"";
                    }
                }
                else
                {
                    // For every other code the source is "other", and only "010" maps to the
                    // wechat channel.
                    trade_source = "other";
                    if (paytype != null && paytype.Equals("010"))
                    {
                        pay_channel = "wechat";
                    }
                    else
                    {
                        pay_channel = "others";
                    }
                }
            }
            else
            {
                trade_source = "other";
                pay_channel = "others";
            }
            LoggerHelper.Info("订单上报接口OrderUploadToAlipay参数：订单id-" + orderid + ",门店-" + shopname + ",折扣金额-" + discount.ToString() + ",订单总金额-" + totalamount.ToString() + ",实际支付-" + actualpayamount.ToString() + ",支付时间-" + paytime.ToString() + ",支付方式-" + paytype + ",IotFtoken-" + IotFtoken + ",设备id-" + IotDeviceID + ",交易来源-" + trade_source + ",支付渠道-" + pay_channel + "。");
            // A new client is made on each call. It signs with RSA2 using the merchant private key
            // and checks replies with the Alipay public key.
            IAopClient client = new DefaultAopClient(serverUrl, app_id, merchant_private_key, "json", "1.0", "RSA2", alipay_public_key, "UTF-8", false);
            AlipayCommerceIotReceiptSendRequest request = new AlipayCommerceIotReceiptSendRequest();
            // Amounts are written as bare JSON numbers and text fields in quotes. The order id
            // goes into out_biz_id and the device id into biztid.
            request.BizContent = "{" +
            "\"source\":\"" + source + "\"," +
            "\"pid\":\"" + pid + "\"," +
            "\"biz_data\":{" +
            "\"shop_name\":\"" + shopname + "\"," +
            "\"merchant_discount_amount\":" + discoun + "," +
            "\"out_biz_id\":\"" + orderid + "\"," +
            "\"origin_amount\":" + origin_amount + "," +
            "\"merchant_name\":\"" + merchant_name + "\"," +
            "\"actual_pay_time\":\"" + actual_pay_time + "\"," +
            "\"trade_source\":\"" + trade_source + "\"," +
            "\"actual_pay_amount\":" + actual_pay_amount +
            "}," +
            "\"biz_app_id\":\"" + biz_app_id + "\"," +
            "\"biztid\":\"" + IotDeviceID + "\"," +
            "\"pay_channel\":\"" + pay_channel + "\"" +
            str_alipay_uid +
            "}";
            LoggerHelper.Info("订单上报接口OrderUploadToAlipay参数：上报参数-" + request.BizContent + "。");
            // No exception handling happens here, so any error thrown by Execute reaches the
            // caller.
            Aop.Api.Response.AlipayCommerceIotReceiptSendResponse response = client.Execute<Aop.Api.Response.AlipayCommerceIotReceiptSendResponse>(request);//通过alipay-sdk-csharp的接口获取返回字符串
            LoggerHelper.Info("订单上报接口OrderUploadToAlipay结束。");
            return response;
        }
    }
    
}
