/*
 * Three xUnit tests drive the payment actions of GeneralInterfaceController for one company. Each
 * test gets its context from Shop(), which clears the company's rows and writes one master shop
 * with a merchant number, terminal and key, and each test clears the rows again in its finally
 * block. A trade's state changes only through the controller calls and Pay(), so every QueryPay's
 * expected state follows from the calls made before it.
 */
using System.Net;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using Luck.Tests.Stubs;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Payments: ComboBarcodePay sends the customer's payment code and the amount in fen
    /// to the payment gateway with the shop's merchant number, terminal and key (the gateway's
    /// stand-in, where nobody pays); QueryPay reads it unpaid until the payer (here the test's own
    /// call) pays, then paid. A shop without a terminal key is refused before any call. A quick
    /// pay's temp order is cancelled by a query that reads it unpaid, and a temp order keeps the
    /// money its payments pay online; CancelPay and Refund go to the gateway's cancel and refund.
    /// </summary>
    public class BarcodePayApiTests
    {
        /// <summary>
        /// Every row these tests write carries this CompID, and Clean deletes by it.
        /// </summary>
        private const int CompId = 982727;

        private static void Clean()
        {
            // Runs at the start of Shop(), so rows left by an earlier failed run are gone, and
            // again in each finally block.
            ApiCall.DeleteRows(CompId, new[] { "tbl_shop", "tbl_order_temp" });
        }

        /// <summary>The company with its shop's merchant, terminal and key, the stand-ins in use.</summary>
        private static ChainWorkContext Shop()
        {
            StandIns.Use();
            ConfigureManager.Init();
            Clean();
            // The shop row carries the three values the payment calls read; the first test later
            // blanks PaySignKey to get the refusal.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("INSERT INTO tbl_shop (Id, ShopName, CompID, IsMasterShop, PayMerchantCode, PayTerminalID, PaySignKey) VALUES ('api-shop-27', '支付门店', @CompId, 1, 'api27-merchant', 'api27-term', 'api27-key')", new { CompId });
            return ApiCall.Company(CompId, "api-shop-27");
        }

        /// <summary>
        /// Plays the payer: posts the trade number to the gateway's paid endpoint, after which
        /// QueryPay reads that trade as paid. Proxy = null sends the request straight to
        /// StandIns.Proxy without any system proxy setting.
        /// </summary>
        private static void Pay(string outTradeNo)
        {
            using (var client = new WebClient { Proxy = null })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(StandIns.Proxy + "/_stubs/pay/paid", "{\"out_trade_no\":\"" + outTradeNo + "\"}");
            }
        }

        /// <summary>
        /// Runs one action, fails with the reply's code and msg when status is not 1, and returns
        /// data as a JObject.
        /// </summary>
        private static JObject Call(ChainWorkContext context, object body, System.Func<GeneralInterfaceController, ToResultJson> action)
        {
            var result = action(ApiCall.With(new GeneralInterfaceController(), body, context));
            Assert.True(result.status == 1, result.code + " " + result.msg);
            return JObject.FromObject(result.data);
        }

        [Fact]
        public void A_barcode_payment_goes_to_the_gateway_and_reads_unpaid_until_paid()
        {
            var context = Shop();
            try
            {
                // PayMoney is in yuan and the gateway gets fen: 12.5 × 100 = 1250, which total_fee
                // reads.
                var pay = ApiCall.With(new GeneralInterfaceController(), new { AuthNo = "134567890123452727", PayMoney = 12.5m }, context).ComboBarcodePay(null);
                Assert.True(pay.status == 1, pay.code + " " + pay.msg);
                var paid = JObject.FromObject(pay.data);
                Assert.Equal("1250", (string)paid["total_fee"]);
                Assert.Equal("api27-merchant", (string)paid["merchant_no"]);
                var outTradeNo = (string)paid["out_trade_no"];

                var query = new { OutTradeNo = outTradeNo, PayType = "010" };
                // Pay has not been called yet, so the query reads NOTPAY.
                Assert.Equal("NOTPAY", (string)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), query, context).QueryPay(null).data)["trade_state"]);
                Pay(outTradeNo);
                // After Pay, the same trade reads SUCCESS; this query also sends Again = "1".
                Assert.Equal("SUCCESS", (string)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { OutTradeNo = outTradeNo, PayType = "010", Again = "1" }, context).QueryPay(null).data)["trade_state"]);

                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("UPDATE tbl_shop SET PaySignKey='' WHERE CompID=@CompId", new { CompId });
                // With PaySignKey blank, a new pay answers code 009901 instead of status 1.
                Assert.Equal("009901", ApiCall.With(new GeneralInterfaceController(), new { AuthNo = "134567890123452728", PayMoney = 1m }, context).ComboBarcodePay(null).code);
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void A_quick_pay_temp_order_keeps_its_money_and_an_unpaid_query_cancels_it()
        {
            var context = Shop();
            try
            {
                // 1 a quick consume kept as its bill, 27 a 买单 kept as its whole request
                foreach (var orderType in new[] { 1, 27 })
                {
                    var data = new { Order = new { MemID = "" }, Payments = new[] { new { PaymentCode = "020", PayAmount = 8.8m } } };
                    // Adding Ticks gives a different AuthNo on each pass and on each run.
                    var authNo = "28" + System.DateTime.Now.Ticks;
                    var outTradeNo = (string)Call(context, new { PayMoney = 8.8m, AuthNo = authNo, OrderType = orderType, Data = data }, c => c.OnlinePayTempOrder(null))["out_trade_no"];
                    // No Pay call is made, so the query reads NOTPAY; this unpaid read is the step
                    // that changes the temp order.
                    Assert.Equal("NOTPAY", (string)Call(context, new { OutTradeNo = outTradeNo, PayType = "020" }, c => c.QueryPay(null))["trade_state"]);
                    // Both order types end the same way: Money 8.80 from the payment and State 3.
                    using (var conn = new MySqlConnection(ApiCall.Business()))
                        Assert.Equal((8.80m, 3), conn.QuerySingle<(decimal, int)>("SELECT Money, State FROM tbl_order_temp WHERE CompID=@CompId AND OutTradeNo=@outTradeNo", new { CompId, outTradeNo }));
                }
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void CancelPay_closes_an_unpaid_payment_and_Refund_refunds_a_paid_one_once()
        {
            var context = Shop();
            try
            {
                var unpaid = (string)Call(context, new { AuthNo = "134567890123452731", PayMoney = 5m }, c => c.ComboBarcodePay(null))["out_trade_no"];
                // The unpaid trade: CancelPay answers 01, and then the trade reads CLOSED.
                Assert.Equal("01", (string)Call(context, new { OutTradeNo = unpaid, PayType = "010" }, c => c.CancelPay(null))["result_code"]);
                Assert.Equal("CLOSED", (string)Call(context, new { OutTradeNo = unpaid, PayType = "010" }, c => c.QueryPay(null))["trade_state"]);

                var paid = (string)Call(context, new { AuthNo = "134567890123452732", PayMoney = 5m }, c => c.ComboBarcodePay(null))["out_trade_no"];
                Pay(paid);
                var refund = new { OutTradeNo = paid, PayType = "010", RefundMoney = 5m };
                var first = Call(context, refund, c => c.Refund(null));
                // A full refund of 5 yuan answers 01 with refund_fee 500 (5 × 100 fen).
                Assert.Equal(("01", "500"), ((string)first["result_code"], (string)first["refund_fee"]));
                // The identical refund sent a second time answers 02, not 01.
                Assert.Equal("02", (string)Call(context, refund, c => c.Refund(null))["result_code"]);
                Assert.Equal("REFUND", (string)Call(context, new { OutTradeNo = paid, PayType = "010" }, c => c.QueryPay(null))["trade_state"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}
