/*
 * Runs three coupon services on the business database for one company and shop.
 * OrderLogService.CalculateConponAmountV2 gives the amounts a bill takes off,
 * ConponService.MyAllowConpon the coupons a member may pick, and
 * WxConponService.GetConponLogByMemId the member's unused and expired lists. Each test seeds
 * coupons in tbl_conpon and the member's copies in tbl_conpon_send_log. A copy points at its
 * coupon by ConponID and carries its own state, end date and quota. In finally, each test clears
 * every listed table of the company. Bill always builds the same bill of 150 over two lines, so
 * every asserted amount can be traced by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Coupons
{
    /// <summary>
    /// The coupon amounts the checkout asks the server for (OrderLogService.CalculateConponAmountV2,
    /// as CalculateConponAmount calls it, on luck_test): a discount coupon limited to some goods
    /// takes off what its rate leaves of those lines only; a voucher takes its quota line by line,
    /// at most what each line owes; a coupon whose threshold the bill does not reach or whose date has
    /// passed is refused. The coupons a member may choose from (MyAllowConpon) leave out the used,
    /// the expired and those blocked today, and those limited to goods for a bill without lines;
    /// one limited to other shops is listed as not allowed here.
    /// </summary>
    public class CouponAmountTests
    {
        private const int CompId = 982101;
        private const string ShopId = "at-cp-shop";

        public CouponAmountTests()
        {
            ConfigureManager.Init();
            Stubs.WeixinTests.ProjectTexts();
        }

        /// <summary>
        /// Deletes by CompID alone, so every row of this company in these tables goes, whichever
        /// test seeded it.
        /// </summary>
        private static void Clear(MySqlConnection conn)
        {
            foreach (var table in new[] { "tbl_member_card", "tbl_conpon", "tbl_conpon_send_log", "tbl_conpon_use_log", "tbl_user_log", "tbl_shop_print_template" })
                conn.Execute("DELETE FROM " + table + " WHERE CompID = @CompId", new { CompId });
        }

        /// <summary>
        /// A bill of 150 made of goods g1 at 100 and g2 at 50, carrying the one coupon passed in;
        /// ConponSendId and ConponCode both take the send-log Id, which the seeds also use as
        /// ConponCode.
        /// </summary>
        private static CalculateConsumeBillDto Bill(string sendId)
        {
            return new CalculateConsumeBillDto
            {
                Order = new ConsumeOrderInputDto { MemID = "at-cp-mem", DiscountMoney = 150m, TotalMoney = 150m },
                Details = new List<ConsumeOrderDetailInputDto>
                {
                    new ConsumeOrderDetailInputDto { GoodsID = "at-cp-g1", TotalMoney = 100m },
                    new ConsumeOrderDetailInputDto { GoodsID = "at-cp-g2", TotalMoney = 50m }
                },
                Conpons = new List<OrderUseConponDto> { new OrderUseConponDto { ConponSendId = sendId, ConponCode = sendId } }
            };
        }

        [Fact]
        public void A_discount_coupon_takes_its_rate_off_its_goods_and_a_voucher_its_quota_line_by_line()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                // The card Id at-cp-mem is the MemID that the send-log rows and the bill use.
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, State, IsDelete, CompID) VALUES ('at-cp-mem', 'AT001', '券', 0, 0, @CompId)", new { CompId });
                // Dapper runs the insert once per element of the array. The discount coupon,
                // category 2, has goods way 2 with g1 alone. The voucher and the over-200 coupon
                // have no goods limit, and only the over-200 coupon has a threshold, 200, which is
                // above the bill's 150.
                conn.Execute("INSERT INTO tbl_conpon (Id, Title, Category, LimitGoodsWay, LimitGoods, WithUseAmount, IsDelete, CompID) VALUES (@Id, @Id, @Category, @Way, @Goods, @Threshold, 0, @CompId)", new[]
                {
                    new { Id = "at-cp-discount", Category = 2, Way = 2, Goods = "at-cp-g1", Threshold = 0m, CompId },
                    new { Id = "at-cp-voucher", Category = 1, Way = 1, Goods = "", Threshold = 0m, CompId },
                    new { Id = "at-cp-over200", Category = 1, Way = 1, Goods = "", Threshold = 200m, CompId }
                });
                // s1 gives the discount a quota of 0.8, s2 gives the voucher 120, s3 gives the
                // over-200 coupon 10, and s4 is another voucher copy whose EndTime and OutDate
                // have already passed.
                conn.Execute("INSERT INTO tbl_conpon_send_log (Id, ConponCode, ConponID, Category, MemID, State, EndTime, OutDate, Quota, CompID) VALUES (@Id, @Id, @Conpon, @Category, 'at-cp-mem', 0, @Out, @Out, @Quota, @CompId)", new[]
                {
                    new { Id = "at-cp-s1", Conpon = "at-cp-discount", Category = 2, Out = 99991231L, Quota = 0.8m, CompId },
                    new { Id = "at-cp-s2", Conpon = "at-cp-voucher", Category = 1, Out = 99991231L, Quota = 120m, CompId },
                    new { Id = "at-cp-s3", Conpon = "at-cp-over200", Category = 1, Out = 99991231L, Quota = 10m, CompId },
                    new { Id = "at-cp-s4", Conpon = "at-cp-voucher", Category = 1, Out = 20200101L, Quota = 10m, CompId }
                });
            }
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                var discount = new OrderLogService(context).CalculateConponAmountV2(Bill("at-cp-s1"));
                Assert.Equal(1, discount.status);
                var bill = (CalculateConsumeBillDto)discount.data;
                // Worked: the discount reaches g1 alone, and 100 times 0.8 leaves 80, so 20 comes
                // off line one and nothing off g2; the order's coupon amount is 20.
                Assert.Equal(20m, bill.Order.CouponAmount);
                Assert.Equal(20m, bill.Details[0].CouponAmount);
                Assert.Equal(0m, bill.Details[1].CouponAmount);

                bill = (CalculateConsumeBillDto)new OrderLogService(context).CalculateConponAmountV2(Bill("at-cp-s2")).data;
                // Worked: the quota of 120 is taken line by line. Line one owes 100 and takes all
                // of it, leaving 20 for line two, which owes 50. The lines get 100 and 20, and the
                // order 120.
                Assert.Equal(120m, bill.Order.CouponAmount);
                Assert.Equal(100m, bill.Details[0].CouponAmount);
                Assert.Equal(20m, bill.Details[1].CouponAmount);

                // s3 is refused with 300143 because 150 does not reach the threshold of 200; s4 is
                // refused with 300141 because its end date has passed.
                Assert.Equal("300143", new OrderLogService(context).CalculateConponAmountV2(Bill("at-cp-s3")).code);
                Assert.Equal("300141", new OrderLogService(context).CalculateConponAmountV2(Bill("at-cp-s4")).code);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Clear(conn);
                }
            }
        }

        [Fact]
        public void A_member_chooses_from_unused_current_coupons_usable_for_the_bill_and_the_shop()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                // LimitTime holds today's DayOfWeek as a number, with Sunday as 0 in .NET, so the
                // rule matches whatever day the test runs and s6 is left out.
                var today = "[{\"LimitType\":2,\"LimitTime\":\"" + (int)DateTime.Now.DayOfWeek + "\"}]";
                // at-cp-all has no limits; at-cp-other has shop way 2 with a shop other than the
                // test's; at-cp-goods has goods way 2; at-cp-today carries the weekday rule above.
                conn.Execute("INSERT INTO tbl_conpon (Id, Title, Category, LimitGoodsWay, LimitShopWay, LimitShop, LimitDateTimeWay, LimitDateTime, IsDelete, CompID) VALUES (@Id, @Id, 1, @Goods, @ShopWay, @Shops, @DateWay, @Dates, 0, @CompId)", new[]
                {
                    new { Id = "at-cp-all", Goods = 1, ShopWay = 1, Shops = "", DateWay = 0, Dates = "", CompId },
                    new { Id = "at-cp-other", Goods = 1, ShopWay = 2, Shops = "at-cp-elsewhere", DateWay = 0, Dates = "", CompId },
                    new { Id = "at-cp-goods", Goods = 2, ShopWay = 1, Shops = "", DateWay = 0, Dates = "", CompId },
                    new { Id = "at-cp-today", Goods = 1, ShopWay = 1, Shops = "", DateWay = 1, Dates = today, CompId }
                });
                // s1 to s3 are current unused copies of three coupons, s4 has ended, s5 has State
                // 1, and s6 is a copy of the weekday coupon; all share one past StartTime and a
                // quota of 10.
                conn.Execute("INSERT INTO tbl_conpon_send_log (Id, ConponCode, ConponID, Category, MemID, State, StartTime, EndTime, Quota, CompID) VALUES (@Id, @Id, @Conpon, 1, 'at-cp-mem', @State, 20200101, @End, 10, @CompId)", new[]
                {
                    new { Id = "at-cp-s1", Conpon = "at-cp-all", State = 0, End = 99991231L, CompId },
                    new { Id = "at-cp-s2", Conpon = "at-cp-other", State = 0, End = 99991231L, CompId },
                    new { Id = "at-cp-s3", Conpon = "at-cp-goods", State = 0, End = 99991231L, CompId },
                    new { Id = "at-cp-s4", Conpon = "at-cp-all", State = 0, End = 20200102L, CompId },
                    new { Id = "at-cp-s5", Conpon = "at-cp-all", State = 1, End = 99991231L, CompId },
                    new { Id = "at-cp-s6", Conpon = "at-cp-today", State = 0, End = 99991231L, CompId }
                });
            }
            try
            {
                var context = ApiCall.Company(CompId, ShopId);
                // With the last argument 1, s3, the goods-limited copy, is left out, and s4, s5
                // and s6 are left out for end date, state and today's rule. s2 is listed with
                // AllowShop 0 because its shop is elsewhere, while s1 has 1.
                var quick = new ConponService(context).MyAllowConpon("at-cp-mem", ShopId, 1);
                Assert.Equal(new[] { "at-cp-s1:1", "at-cp-s2:0" }, quick.OrderBy(p => p.Id).Select(p => p.Id + ":" + p.AllowShop).ToArray());
                // With the last argument 2, s3 joins s1 and s2; the three excluded copies stay
                // out.
                var goods = new ConponService(context).MyAllowConpon("at-cp-mem", ShopId, 2);
                Assert.Equal(new[] { "at-cp-s1", "at-cp-s2", "at-cp-s3" }, goods.Select(p => p.Id).OrderBy(p => p).ToArray());
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Clear(conn);
                }
            }
        }

        [Fact]
        public void A_members_coupon_list_holds_the_current_unused_ones_and_the_expired_list_the_others()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                Clear(conn);
                conn.Execute("INSERT INTO tbl_conpon (Id, Title, Category, ShopID, IsDelete, CompID) VALUES ('at-cp-all', 'at-cp-all', 1, @ShopId, 0, @CompId)", new { ShopId, CompId });
                // s2 ends on today's date, built from DateTime.Now as yyyyMMdd, and still counts
                // as unused; s3 has ended and appears only in the expired list.
                conn.Execute("INSERT INTO tbl_conpon_send_log (Id, ConponCode, ConponID, Category, MemID, State, StartTime, EndTime, Quota, CompID) VALUES (@Id, @Id, 'at-cp-all', 1, 'at-cp-mem', 0, 20200101, @End, 10, @CompId)", new[]
                {
                    new { Id = "at-cp-s1", End = 99991231L, CompId },
                    new { Id = "at-cp-s2", End = long.Parse(DateTime.Now.ToString("yyyyMMdd")), CompId },
                    new { Id = "at-cp-s3", End = 20200102L, CompId }
                });
            }
            try
            {
                var service = new Luck.Garvetra.Application.WeChat.WxConponService(ApiCall.Company(CompId, ShopId));
                // The ids are sorted before comparing because the service's order is not part of
                // the assertion.
                Assert.Equal(new[] { "at-cp-s1", "at-cp-s2" }, service.GetConponLogByMemId("at-cp-mem", (byte)MemberConponEnum.NOT_USED).Select(p => p.ConponSendId).OrderBy(p => p).ToArray());
                Assert.Equal(new[] { "at-cp-s3" }, service.GetConponLogByMemId("at-cp-mem", (byte)MemberConponEnum.EXPIRE).Select(p => p.ConponSendId).ToArray());
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Clear(conn);
                }
            }
        }
    }
}
