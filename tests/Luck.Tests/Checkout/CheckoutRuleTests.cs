/*
 * Drives OrderLogService directly against the test database for one company, reusing the seeding
 * and cleanup helpers of CountCardDeductApiTests and ApiCall. Each test builds a context for shop
 * ck-shop and clears the company's rows. It then seeds a member and one goods line and saves
 * through fresh OrderLogService instances. Finally it reads the tables back with Dapper to check
 * what was written. The finally blocks clear again, so a failed assertion leaves no rows for the
 * next run. Line and Seed keep the goods id, type and price the same in the bill details and in
 * tbl_goods.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Checkout
{
    /// <summary>
    /// The rules under the checkout's saves (OrderLogService on luck_test): a resting order settled
    /// later, the Android cashier's supplement of a bill paid online, the quick count deduction's
    /// member and password checks, and the coupons an activity gives a member at checkout.
    /// </summary>
    public class CheckoutRuleTests
    {
        /// <summary>
        /// Company id shared by all four tests; each one wipes it before and after, which works
        /// only because the assembly disables parallel test runs.
        /// </summary>
        private const int CompId = 986210;

        /// <summary>
        /// One goods line: goods ck-g, type 2, quantity 1, total 50, matching the price Seed writes
        /// and the 50 totals every bill here carries.
        /// </summary>
        private static List<ConsumeOrderDetailInputDto> Line()
        {
            return new List<ConsumeOrderDetailInputDto> { new ConsumeOrderDetailInputDto { GoodsID = "ck-g", GoodsType = 2, Number = 1, TotalMoney = 50 } };
        }

        /// <summary>
        /// Seeds member ck-mem with card number 41001 and a goods row whose id, price, shop and
        /// type match Line; it is called after Clean, so the plain INSERT meets no leftover row.
        /// </summary>
        private static void Seed(MySqlConnection conn)
        {
            CountCardDeductApiTests.Member(conn, CompId, "ck-mem", "41001");
            conn.Execute("INSERT INTO tbl_goods (Id, GoodsName, GoodsCode, Price, ShopID, IsDelete, GoodsType, CompID) VALUES ('ck-g', '护理', 'CK1', 50, 'ck-shop', 0, 2, @CompId)", new { CompId });
        }

        /// <summary>
        /// Saves a resting order, then settles it by passing its OrderID to SaveGoodsConsumeOrder;
        /// the checks expect the same tbl_order_log row to be completed rather than a second order
        /// added.
        /// </summary>
        [Fact]
        public void A_resting_order_settled_later_keeps_its_id_bill_code_room_and_hand_code_and_stands_once()
        {
            var context = CountCardDeductApiTests.Company(CompId, "ck-shop");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                // Seeding uses its own connection, disposed before the service does any work.
                using (var conn = new MySqlConnection(ApiCall.Business())) Seed(conn);
                var rest = new OrderLogService(context).SaveRestingConsumeOrder(new RestingConsumeBillDto
                {
                    Order = new RestingOrderInputDto { MemID = "ck-mem", TotalMoney = 50, DiscountMoney = 50, HandCode = "H7", RoomID = "ck-room", CreateTime = 20260101100000 },
                    Details = Line(),
                    APIVersionNumber = 1
                });
                // The code and msg in the assertion message show why a save was refused.
                Assert.True(rest.status == 1, rest.code + " " + rest.msg);
                // data carries the OrderID and BillCode that the settling save must keep.
                var resting = (ConsumeResultDto)rest.data;

                var holds = new List<string>();
                // The settling save sends no HandCode or RoomID and a later CreateTime, so the row
                // checks below show which fields survive from the resting save and which are
                // replaced.
                var paid = new OrderLogService(context).SaveGoodsConsumeOrder(new GoodsConsumeBillDto
                {
                    Order = new ConsumeOrderInputDto { OrderID = resting.OrderID, MemID = "ck-mem", TotalMoney = 50, DiscountMoney = 50, CreateTime = 20260101120000 },
                    Details = Line(),
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = 50 } },
                    APIVersionNumber = 1
                }, ref holds);
                Assert.True(paid.status == 1, paid.code + " " + paid.msg);
                Assert.Equal(resting.OrderID, ((ConsumeResultDto)paid.data).OrderID);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Selecting by Id and asserting a single row shows the settle updated the
                    // resting row instead of inserting another.
                    var rows = conn.Query("SELECT BillCode, IsResting, HandCode, RoomID, CreateTime FROM tbl_order_log WHERE CompID = @CompId AND Id = @Id", new { CompId, Id = resting.OrderID }).AsList();
                    Assert.Single(rows);
                    Assert.Equal(resting.BillCode, (string)rows[0].BillCode);
                    // The row still reads IsResting 1 after settling.
                    Assert.Equal(1, (int)rows[0].IsResting);
                    Assert.Equal("H7", (string)rows[0].HandCode);
                    Assert.Equal("ck-room", (string)rows[0].RoomID);
                    // CreateTime is the settling save's, not the resting save's.
                    Assert.Equal(20260101120000L, (long)rows[0].CreateTime);
                    // Exactly one detail row for the order, so the resting line is not kept beside
                    // the settled one.
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(1) FROM tbl_order_detail WHERE CompID = @CompId AND OrderID = @Id", new { CompId, Id = resting.OrderID }));
                }
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }

        /// <summary>
        /// OrderSupplement takes the bill as JSON inside a ViceOrderTempDto with an order type and
        /// the online trade number, writes it, and hands the new order id back through the ref
        /// string.
        /// </summary>
        [Fact]
        public void An_android_bill_paid_online_is_written_with_its_trade_number_and_an_unknown_kind_is_refused()
        {
            var context = CountCardDeductApiTests.Company(CompId, "ck-shop");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business())) Seed(conn);
                // Bill paid in full (50) under payment code 010, serialized below into
                // OrderInfoJson.
                var bill = new GoodsConsumeBillDto
                {
                    Order = new ConsumeOrderInputDto { MemID = "ck-mem", TotalMoney = 50, DiscountMoney = 50 },
                    Details = Line(),
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "010", PayAmount = 50 } },
                    APIVersionNumber = 1
                };
                // Starts empty; after a successful supplement it must equal the OrderID in the
                // result.
                string orderGuid = "";
                var written = new OrderLogService(context).OrderSupplement(new ViceOrderTempDto { OrderType = 1, OutTradeNo = "CK-T1", OrderInfoJson = Newtonsoft.Json.JsonConvert.SerializeObject(bill) }, context, ref orderGuid);
                Assert.True(written.status == 1, written.code + " " + written.msg);
                Assert.Equal(((ConsumeResultDto)written.data).OrderID, orderGuid);
                // The trade number is expected in PayContent of the written order's payment row,
                // next to the bill's payment code.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal("010", conn.ExecuteScalar<string>("SELECT PaymentCode FROM tbl_order_payment WHERE CompID = @CompId AND PayContent = 'CK-T1' AND OrderID = @orderGuid", new { CompId, orderGuid }));

                string none = "";
                // OrderType 3 is refused with code 009901 before any id is produced, so the ref
                // string stays empty.
                Assert.Equal("009901", new OrderLogService(context).OrderSupplement(new ViceOrderTempDto { OrderType = 3, OutTradeNo = "CK-T2", OrderInfoJson = "{}" }, context, ref none).code);
                Assert.Equal("", none);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }

        /// <summary>
        /// Creates a coupon through the API controller and an activity that gives two of it on a 50
        /// spend, then checks that a paid bill naming the activity hands the member both coupons.
        /// </summary>
        [Fact]
        public void The_coupons_an_activity_gives_at_checkout_are_saved_for_the_member()
        {
            var context = CountCardDeductApiTests.Company(CompId, "ck-shop");
            CountCardDeductApiTests.Clean(CompId);
            // Clean does not cover the coupon and activity tables, so they are cleared here and
            // again in finally.
            Luck.Tests.App.AppCompany.Clear(CompId, "tbl_conpon", "tbl_conpon_send_log", "tbl_activity", "tbl_activity_log");
            try
            {
                // Form body for SaveConponData: a threshold of 50 with discount value 10; the
                // send-log rows below are expected to carry that 10 in their Quota column.
                var coupon = new { Title = "满50减10", Category = 1, Quota = 100, UseType = 1, WithUseAmount = 50m, DiscountWay = 1, DiscountValue = 10m, ValidType = 1, ReceiveMode = 1, LimitGoodsWay = 1 };
                // The coupon must be saved first so its generated Id can be read back below.
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), coupon, context).SaveConponData(null).status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Seed(conn);
                    // GiveConpon is a JSON list of coupon id and quantity; the only coupon row of
                    // the company supplies the id, with Qty 2.
                    var give = "[{\"Id\":\"" + conn.ExecuteScalar<string>("SELECT Id FROM tbl_conpon WHERE CompID = @CompId", new { CompId }) + "\",\"Qty\":2}]";
                    // LimitUsedAmount 50 equals the bill total, and the activity is enabled, not
                    // deleted and set to give coupons.
                    conn.Execute("INSERT INTO tbl_activity (Id, ActName, ActType, LimitUsedAmount, IsGiveConpon, GiveConpon, ValidType, LimitShopWay, LimitLevelWay, IsEnable, IsDelete, CompID) VALUES ('ck-act', '满50送券', 1, 50, 1, @give, 1, 1, 1, 1, 0, @CompId)", new { give, CompId });
                }
                var holds = new List<string>();
                // The bill names ck-act in Activities so the save applies it.
                var paid = new OrderLogService(context).SaveGoodsConsumeOrder(new GoodsConsumeBillDto
                {
                    Order = new ConsumeOrderInputDto { MemID = "ck-mem", TotalMoney = 50, DiscountMoney = 50 },
                    Details = Line(),
                    Activities = new List<OrderUseActivityDto> { new OrderUseActivityDto { ActId = "ck-act" } },
                    Payments = new List<OrderPaymentDto> { new OrderPaymentDto { PaymentCode = "001", PayAmount = 50 } },
                    APIVersionNumber = 1
                }, ref holds);
                Assert.True(paid.status == 1, paid.code + " " + paid.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Two unused (State 0) send-log rows for the member, one per copy given, each
                    // with 10.
                    Assert.Equal(new[] { 10m, 10m }, conn.Query<decimal>("SELECT Quota FROM tbl_conpon_send_log WHERE CompID = @CompId AND MemID = 'ck-mem' AND State = 0", new { CompId }));
                    // The coupon's SendCount rises by the 2 copies given.
                    Assert.Equal(2, conn.ExecuteScalar<int>("SELECT SendCount FROM tbl_conpon WHERE CompID = @CompId", new { CompId }));
                }
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
                Luck.Tests.App.AppCompany.Clear(CompId, "tbl_conpon", "tbl_conpon_send_log", "tbl_activity", "tbl_activity_log");
            }
        }

        /// <summary>
        /// Turns on the company's security password and stores the member's password as the MD5 of
        /// 8888. It then gives the member a count card with two uses of ck-g and tries four quick
        /// deductions.
        /// </summary>
        [Fact]
        public void A_quick_count_deduction_needs_a_member_card_and_its_password_when_the_company_asks_for_one()
        {
            var context = CountCardDeductApiTests.Company(CompId, "ck-shop");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Seed(conn);
                    // With IsEnableSecurityPwd set, the deduction must check MemberPwd.
                    conn.Execute("UPDATE sys_member_config SET IsEnableSecurityPwd = 1 WHERE CompID = @CompId", new { CompId });
                    // The password is stored as SecureHelper.MD5 of the plain text, the form
                    // SecureHelperTests pins down.
                    conn.Execute("UPDATE tbl_member_card SET PassWord = @pwd WHERE Id = 'ck-mem'", new { pwd = Luck.Common.Utility.SecureHelper.MD5("8888") });
                    // Count card ck-cc starts at Number 2 of TotalNum 2, limited and not deleted.
                    conn.Execute("INSERT INTO tbl_member_count_card (Id, MemID, GoodsID, GoodsName, Number, TotalNum, PassDate, IsLimit, IsDelete, CompID) VALUES ('ck-cc', 'ck-mem', 'ck-g', '护理', 2, 2, 0, 1, 0, @CompId)", new { CompId });
                }
                // Card numbers 0000 and 41999 match no seeded card (the member holds 41001); both
                // are refused with 300001 even with the right password.
                Assert.Equal("300001", new OrderLogService(context).SaveSpeedCountOrder(new SpeedCountDto { CardID = "0000", GoodsID = "ck-g", MemberPwd = "8888" }).code);
                Assert.Equal("300001", new OrderLogService(context).SaveSpeedCountOrder(new SpeedCountDto { CardID = "41999", GoodsID = "ck-g", MemberPwd = "8888" }).code);
                // The right card with a wrong password is refused with 300045.
                Assert.Equal("300045", new OrderLogService(context).SaveSpeedCountOrder(new SpeedCountDto { CardID = "41001", GoodsID = "ck-g", MemberPwd = "1234" }).code);
                // Only the right card and password together succeed.
                var ok = new OrderLogService(context).SaveSpeedCountOrder(new SpeedCountDto { CardID = "41001", GoodsID = "ck-g", MemberPwd = "8888", APIVersionNumber = 1 });
                Assert.True(ok.status == 1, ok.code + " " + ok.msg);
                // One deduction leaves Number at 1 of 2, so the three refused attempts took
                // nothing from the card.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1m, conn.ExecuteScalar<decimal>("SELECT Number FROM tbl_member_count_card WHERE Id = 'ck-cc'"));
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }
    }
}
