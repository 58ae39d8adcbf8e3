/*
 * LuckCouponsync.LuckCounponSync posts one write-off notice after the constructor's StandIns.Use.
 * StandIns.Find then looks up the record kept under the coupon number, and the test checks the
 * stored fields.
 */
using System;
using Luck.Common.Couponsync;
using Luck.Tests.Stubs;
using Xunit;

namespace Luck.Tests.Libs
{
    /// <summary>The write-off notice to the coupon-sync service (Luck.Common.Couponsync), against its local stand-in, which checks the signature.</summary>
    public class CouponsyncTests
    {
        public CouponsyncTests() => StandIns.Use();

        [Fact]
        public void Write_off_notice_is_signed_so_that_the_receiver_accepts_it()
        {
            // A fresh coupon number on each run means Find returns this run's record and not one
            // left by an earlier run.
            var couponNo = "CP" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var result = LuckCouponsync.LuckCounponSync(new LuckCouponsyncResponse
            {
                compid = 7,
                couponlog_id = "log-1",
                coupon_no = couponNo,
                verify_datetime = "2024-05-06 07:08:09",
                order_no = "ORD-1",
                total_money = 1999,
                discount_money = 100,
                coupon_amount = 500
            });

            Assert.Equal(1, result.status);
            var kept = StandIns.Find("couponsync", couponNo);
            Assert.NotNull(kept);
            Assert.Equal("ORD-1", (string)kept["fields"]["order_no"]);
            // The integer amounts arrive unchanged: 1999 is sent and 1999 is kept.
            Assert.Equal(1999, (int)kept["fields"]["total_money"]);
        }
    }
}
