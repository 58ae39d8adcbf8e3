using System.Net;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Tests.Stubs;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Job 27, payments: ComboBarcodePay sends the customer's payment code and the amount in fen
    /// to the payment gateway with the shop's merchant number, terminal and key (the gateway's
    /// stand-in, where nobody pays); QueryPay reads it unpaid until the payer (here the test's own
    /// call) pays, then paid. A shop without a terminal key is refused before any call.
    /// </summary>
    public class BarcodePayApiTests
    {
        private const int CompId = 982727;

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_shop WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void A_barcode_payment_goes_to_the_gateway_and_reads_unpaid_until_paid()
        {
            StandIns.Use();
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-27");
            Clean();
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("INSERT INTO tbl_shop (Id, ShopName, CompID, IsMasterShop, PayMerchantCode, PayTerminalID, PaySignKey) VALUES ('api-shop-27', '支付门店', @CompId, 1, 'api27-merchant', 'api27-term', 'api27-key')", new { CompId });
            try
            {
                var pay = ApiCall.With(new GeneralInterfaceController(), new { AuthNo = "134567890123452727", PayMoney = 12.5m }, context).ComboBarcodePay(null);
                Assert.True(pay.status == 1, pay.code + " " + pay.msg);
                var paid = JObject.FromObject(pay.data);
                Assert.Equal("1250", (string)paid["total_fee"]);
                Assert.Equal("api27-merchant", (string)paid["merchant_no"]);
                var outTradeNo = (string)paid["out_trade_no"];

                var query = new { OutTradeNo = outTradeNo, PayType = "010" };
                Assert.Equal("NOTPAY", (string)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), query, context).QueryPay(null).data)["trade_state"]);
                using (var client = new WebClient { Proxy = null })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadString(StandIns.Proxy + "/_stubs/pay/paid", "{\"out_trade_no\":\"" + outTradeNo + "\"}");
                }
                Assert.Equal("SUCCESS", (string)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { OutTradeNo = outTradeNo, PayType = "010", Again = "1" }, context).QueryPay(null).data)["trade_state"]);

                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("UPDATE tbl_shop SET PaySignKey='' WHERE CompID=@CompId", new { CompId });
                Assert.Equal("009901", ApiCall.With(new GeneralInterfaceController(), new { AuthNo = "134567890123452728", PayMoney = 1m }, context).ComboBarcodePay(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}
