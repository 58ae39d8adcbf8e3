/*
 * Tests the deposit endpoints of GeneralInterfaceController against the business database for one
 * test company. Setup clears every table in Tables for that company, then writes a member, a bill
 * and the payment and member settings the calls read, and returns the company context each call
 * uses. Each test takes a deposit of 10 on the same bill through the Deposit body and reads the
 * bill's listed deposits through Listed between steps. It then gives the deposit back, revokes
 * one, or settles the bill, and checks the deposit rows and the bill's payment rows directly by
 * SQL. Clean runs again in finally, so rows from a failed run never reach the next test.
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
    /// Stored value: a deposit taken on a resting bill (GeneralInterfaceController.AddAdvanceChargeLog) is
    /// listed as the bill's settlement deposit until RegressionDeposit gives it back (refunded);
    /// a second one revoked by RevokeAdvanceCharge cannot be revoked again (360006). Settling the
    /// bill by GoodsConsume with a refund of a deposit already partly given back settles what is
    /// left after both refunds.
    /// </summary>
    public class DepositApiTests
    {
        /// <summary>
        /// Company id used only by these tests, so the deletes in Clean touch no other test's rows.
        /// </summary>
        private const int CompId = 981106;
        /// <summary>
        /// Every table either test writes, including tbl_goods from the second test; Clean splits
        /// this list on commas and deletes by CompID from each table.
        /// </summary>
        private const string Tables = "tbl_member_level,tbl_member_card,tbl_member_account,tbl_order_log,tbl_advancechargelog,tbl_order_payment,tbl_order_detail,tbl_goods,sys_payment_config,sys_consume_config,sys_member_config";

        /// <summary>
        /// Deletes this company's rows from each table in Tables, one statement each; the table
        /// name goes into the SQL text because it cannot be a parameter, while CompId is bound by
        /// Dapper.
        /// </summary>
        private static void Clean()
        {
            // Runs before Setup's inserts, so fixed Ids such as 'api6-rest' do not collide with
            // rows left by an earlier run that stopped midway.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                foreach (var table in Tables.Split(','))
                    conn.Execute($"DELETE FROM {table} WHERE CompID=@CompId", new { CompId });
        }

        /// <summary>
        /// Body for AddAdvanceChargeLog with one deposit: HangingOrderID is the Id of the bill row
        /// Setup inserts, the member is the one with an account row, and payment code 001 is the
        /// one code in the payment config Setup writes.
        /// </summary>
        private static object Deposit(decimal amount) => new { AddAdvanceChargeList = new[] { new { HangingOrderID = "api6-rest", PaymentAmount = amount, PaymentCode = "001", MemberID = "api6d-mem" } } };

        /// <summary>
        /// Calls GetSettlementDepositLogList for bill XFAPI6REST and casts the "List" member of its
        /// data to a JArray, so the tests can count and read the listed deposits.
        /// </summary>
        private static JArray Listed(Luck.Server.Application.ChainWorkContext context) =>
            (JArray)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { BillCode = "XFAPI6REST" }, context).GetSettlementDepositLogList(null).data)["List"];

        private static Luck.Server.Application.ChainWorkContext Setup()
        {
            // Loads the configuration before the context is built and before any controller call.
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-6d");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            // Clears before inserting, so a run that stopped before its finally does not leave
            // duplicate keys.
            Clean();
            // One batch of inserts: a member level, a second card alongside the member's card, the
            // member's account, bill 'api6-rest' with total 18, and the payment, consume and
            // member settings rows.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_member_level (Id, LevelName, DiscountPercent, PointPercent, CompID, StartCount, Remark, TopUpRules, PointInfo, ClassDiscountRules) VALUES ('api6d-level', '银卡', 1, 1, @CompId, '', '', '', '1|1', '');
                    INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, LevelID, ShopID, CompID) VALUES ('api6d-walkin', '0000', '散客', '', 'api6d-level', 'api-shop-6d', @CompId);
                    INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, LevelID, ShopID, CompID) VALUES ('api6d-mem', 'A6006', '赵六', '13900000066', 'api6d-level', 'api-shop-6d', @CompId);
                    INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('api6d-mem', 'api6d-mem', @CompId);
                    INSERT INTO tbl_order_log (Id, BillCode, CompID, ShopID, MemID, OrderType, TotalMoney, DiscountMoney, IsResting) VALUES ('api6-rest', 'XFAPI6REST', @CompId, 'api-shop-6d', 'api6d-mem', 2, 18, 18, 0);
                    INSERT INTO sys_payment_config (Id, CompID, MemberDefaultPayment, SankeDefaultPayment, PaymentConfig) VALUES ('api6d-pay', @CompId, '002', '001', '[{""code"":""001"",""name"":""现金""}]');
                    INSERT INTO sys_consume_config (Id, CompID) VALUES ('api6d-consume', @CompId);
                    INSERT INTO sys_member_config (Id, CompID, MemberDefaultPwd) VALUES ('api6d-member', @CompId, '123456');", new { CompId });
            // Dropped after the settings rows are written, so the service's cached list is rebuilt
            // rather than carried over from an earlier run.
            new SysArgumentService(context).RemoveCacheList();
            return context;
        }

        [Fact]
        public void A_deposit_on_a_resting_bill_is_listed_until_given_back_and_a_revoked_one_stays_revoked()
        {
            var context = Setup();
            try
            {
                // A deposit of 10 on the bill; the message goes with the assert so a failure shows
                // the endpoint's code and text.
                var taken = ApiCall.With(new GeneralInterfaceController(), Deposit(10), context).AddAdvanceChargeLog(null);
                Assert.True(taken.status == 1, taken.code + " " + taken.msg);
                // Exactly one listed deposit is expected, with the full 10 as its amount.
                var deposit = (JObject)Assert.Single(Listed(context));
                Assert.Equal(10m, (decimal)deposit["PaymentAmount"]);

                // Gives back the whole 10 by the listed deposit's Id, with the same bill code,
                // member and payment code used to take it.
                var back = new { SourceType = 0, Data = new[] { new { Id = (string)deposit["Id"], BillCode = "XFAPI6REST", MemID = "api6d-mem", RefundAmount = 10, RefundCode = "001", ChangeType = 0 } } };
                var given = ApiCall.With(new GeneralInterfaceController(), back, context).RegressionDeposit(null);
                Assert.True(given.status == 1, given.code + " " + given.msg);
                // With all 10 given back, the deposit is no longer listed for the bill.
                Assert.Empty(Listed(context));
                // The row stays in tbl_advancechargelog; it must have Status 1 and RefundAmount
                // 10.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT Status FROM tbl_advancechargelog WHERE Id=@Id AND RefundAmount=10", new { Id = (string)deposit["Id"] }));

                // A second deposit of 5 on the same bill, which is then the only one listed.
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), Deposit(5), context).AddAdvanceChargeLog(null).status);
                var second = (string)Assert.Single(Listed(context))["Id"];
                // The first revoke succeeds; revoking the same Id again must fail with 360006, and
                // the revoked deposit is not listed either.
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { Id = second }, context).RevokeAdvanceCharge(null).status);
                Assert.Equal("360006", ApiCall.With(new GeneralInterfaceController(), new { Id = second }, context).RevokeAdvanceCharge(null).code);
                Assert.Empty(Listed(context));
            }
            finally
            {
                // Runs whether the asserts pass or not, so the next test starts from empty tables.
                Clean();
            }
        }

        [Fact]
        public void Settling_the_bill_with_a_refund_of_a_partly_given_back_deposit_settles_what_is_left()
        {
            var context = Setup();
            // The goods the settled bill's detail line refers to, priced at 18 like the bill;
            // Tables also lists tbl_goods, so Clean removes it.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, CompID) VALUES ('api6d-goods', 'G6', '洗车', 0, 18, @CompId)", new { CompId });
            try
            {
                // Same deposit of 10 as in the first test; its Id is read back from the list.
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), Deposit(10), context).AddAdvanceChargeLog(null).status);
                var id = (string)Assert.Single(Listed(context))["Id"];
                // Gives back 3 of the 10 before the bill is settled, leaving 7 on the deposit.
                var part = new { SourceType = 0, Data = new[] { new { Id = id, BillCode = "XFAPI6REST", MemID = "api6d-mem", RefundAmount = 3, RefundCode = "001", ChangeType = 0 } } };
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), part, context).RegressionDeposit(null).status);

                // Settles the bill at 18 paid in code 001, and in the same request gives back 2
                // more of the deposit.
                var bill = new
                {
                    Order = new { OrderID = "api6-rest", MemID = "api6d-mem", TotalMoney = 18m, DiscountMoney = 18m },
                    Details = new[] { new { GoodsID = "api6d-goods", GoodsType = 0, Number = 1m, DiscountPrice = 18m, TotalMoney = 18m } },
                    Payments = new[] { new { PaymentCode = "001", PayAmount = 18m } },
                    RegressionDepositList = new[] { new { Id = id, BillCode = "XFAPI6REST", MemID = "api6d-mem", RefundAmount = 2, RefundCode = "001", ChangeType = 0 } }
                };
                // Traced: 10 taken, 3 given back, 2 more given back in GoodsConsume, so 10 - 3 - 2
                // = 5 is left to settle.
                var paid = ApiCall.With(new GeneralInterfaceController(), bill, context).GoodsConsume(null);
                Assert.True(paid.status == 1, paid.code + " " + paid.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The deposit row must have Status 3, RefundAmount 5 (3 + 2) and
                    // SettlementAmount 5; any other mix returns no row and the scalar read fails
                    // the assert.
                    Assert.Equal(5m, conn.ExecuteScalar<decimal>("SELECT SettlementAmount FROM tbl_advancechargelog WHERE Id=@id AND Status=3 AND RefundAmount=5", new { id }));
                    // The bill gets a payment row of OrderType 26 carrying the same 5.
                    Assert.Equal(5m, conn.ExecuteScalar<decimal>("SELECT PayAmount FROM tbl_order_payment WHERE CompID=@CompId AND OrderID='api6-rest' AND OrderType=26", new { CompId }));
                }
            }
            finally
            {
                // Removes the goods and every other row the test wrote.
                Clean();
            }
        }
    }
}
