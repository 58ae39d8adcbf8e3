/*
 * Drives a member top-up and its revoke through GeneralInterfaceController against MySQL, and
 * reads the member's stored Money directly after each step. Clean empties nine company-scoped
 * tables, one DELETE each, by splitting the Tables list; it runs before seeding and in finally.
 * The seed holds one member with a level and an account row, payment codes 001 and 002, a consume
 * config and a member config. The settings cache is reset after seeding. The order id read from
 * the first paged list ties the detail, revoke and revoked-list calls together.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Stored value: a member's top-up by GeneralInterfaceController.TopUp credits the balance, is listed by
    /// GetTopUpOrderByPaged and GetTopUpOrderList, read by GetTopUpOrderByDetail and
    /// revoked by RevokeTopUpOrder, which takes the money back and moves the order to the revoked
    /// list; a revoke without an order id gets 990101.
    /// </summary>
    public class StoredValueApiTests
    {
        private const int CompId = 981306;
        /// <summary>
        /// Every table named here needs a CompID column, because Clean filters each one by it.
        /// </summary>
        private const string Tables = "tbl_member_level,tbl_member_card,tbl_member_account,tbl_topup_log,tbl_order_payment,tbl_member_money_log,sys_payment_config,sys_consume_config,sys_member_config";

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                foreach (var table in Tables.Split(','))
                    conn.Execute($"DELETE FROM {table} WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void A_top_up_credits_the_member_is_listed_and_its_revoke_takes_the_money_back()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-6");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // The account's Id and MemID both equal the card's Id, and that is the key the
                // balance queries below use. PaymentConfig lists codes 001 and 002; the top-up
                // pays with 001.
                conn.Execute(@"INSERT INTO tbl_member_level (Id, LevelName, DiscountPercent, PointPercent, CompID, StartCount, Remark, TopUpRules, PointInfo, ClassDiscountRules) VALUES ('api6-level', '金卡', 1, 1, @CompId, '', '', '', '1|1', '');
                    INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, LevelID, ShopID, CompID) VALUES ('api6-mem', 'A6001', '张三', '13900000006', 'api6-level', 'api-shop-6', @CompId);
                    INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('api6-mem', 'api6-mem', @CompId);
                    INSERT INTO sys_payment_config (Id, CompID, MemberDefaultPayment, SankeDefaultPayment, PaymentConfig) VALUES ('api6-pay', @CompId, '002', '001', '[{""code"":""001"",""name"":""现金""},{""code"":""002"",""name"":""余额""}]');
                    INSERT INTO sys_consume_config (Id, CompID, IsAllowGiveWayMoney) VALUES ('api6-consume', @CompId, 1);
                    INSERT INTO sys_member_config (Id, CompID, MemberDefaultPwd) VALUES ('api6-member', @CompId, '123456');", new { CompId });
            }
            // The settings were inserted with SQL, so RemoveCacheList runs after the inserts and
            // before the first action.
            new SysArgumentService(context).RemoveCacheList();
            try
            {
                // A single cash payment of 100 covers RealMoney 100 with no gift money, so the
                // balance should rise by exactly 100.
                var bill = new { Order = new { MemID = "api6-mem", TotalMoney = 100, RealMoney = 100, GiveMoney = 0, Remark = "api6" }, Payments = new[] { new { PaymentCode = "001", PaymentName = "现金", PayAmount = 100 } } };
                var topUp = ApiCall.With(new GeneralInterfaceController(), bill, context).TopUp(null);
                Assert.True(topUp.status == 1, topUp.code + " " + topUp.msg);
                // Money is read straight from tbl_member_account rather than through the API, so
                // the credit is checked where it is stored.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(100m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id='api6-mem'"));

                // The top-up list pages with capitalised Page and Rows. total is 1 because Clean
                // removed any earlier orders.
                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetTopUpOrderByPaged(null).data);
                Assert.Equal(1, (int)page["total"]);
                string orderId = (string)page["list"][0]["Id"];
                Assert.Equal("A6001", (string)page["list"][0]["CardID"]);
                // GetTopUpOrderList filtered by CardID returns the same single order.
                var listed = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10", CardID = "A6001" }, context).GetTopUpOrderList(null).data);
                Assert.Equal(orderId, (string)Assert.Single(listed)["Id"]);

                // The detail carries the member's level name and lists the payments with their
                // amounts.
                var detail = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { OrderID = orderId }, context).GetTopUpOrderByDetail(null).data);
                Assert.Equal("金卡", (string)detail["LevelName"]);
                Assert.Equal(100m, (decimal)detail["Payments"][0]["PayAmount"]);

                // The revoke names the order and PaymentCode 001, the code the top-up was paid
                // with.
                var revoked = ApiCall.With(new GeneralInterfaceController(), new { OrderID = orderId, PaymentCode = "001" }, context).RevokeTopUpOrder(null);
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                // After the revoke Money is back to 0, so the whole 100 was taken back.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(0m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id='api6-mem'"));
                // The revoked order leaves the default list (total 0) and appears only when
                // RevokeState 1 is asked for (total 1).
                Assert.Equal(0, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetTopUpOrderByPaged(null).data)["total"]);
                Assert.Equal(1, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10", RevokeState = "1" }, context).GetTopUpOrderByPaged(null).data)["total"]);

                // Without an OrderID the revoke gets 990101.
                Assert.Equal("990101", ApiCall.With(new GeneralInterfaceController(), new { PaymentCode = "001" }, context).RevokeTopUpOrder(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}
