/*
 * Sends broadcasts through HK504CloudSpeaker.Broadcast to a unique device serial and reads back
 * what StandIns kept for that serial under "hk504". It checks the voice text both for plain text
 * (type 1) and for a JSON list of payments (type 2).
 */
using System;
using Luck.Common.Print;
using BroadcastDto = Luck.Utils.Printer.BroadcastDto;
using Xunit;

namespace Luck.Tests.Stubs
{
    /// <summary>The cloud speaker of the printing part (Luck.Common.Print), against the HK504 stand-in.</summary>
    public class CloudSpeakerTests
    {
        public CloudSpeakerTests() => StandIns.Use();

        [Fact]
        public void Broadcast_text_reaches_the_speaker()
        {
            // A fresh serial per test means Find matches only this test's item, even though
            // earlier runs have left files in the same folder.
            var sn = "HK" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var reply = HK504CloudSpeaker.Broadcast(new BroadcastDto { BroadcastType = 1, CallContent = "会员消费100元" }, sn);

            Assert.Contains("\"errcode\":0", reply);
            var kept = StandIns.Find("hk504", sn);
            Assert.NotNull(kept);
            Assert.Equal("会员消费100元", (string)kept["fields"]["voice"]);
        }

        [Fact]
        public void Broadcast_payments_are_spoken_with_the_gun_and_points_as_deduction()
        {
            var sn = "HK" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var other = "HK" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var payments = "[{\"PaymentName\":\"现金\",\"PayAmount\":20},{\"PaymentName\":\"积分\",\"PayAmount\":5}]";
            HK504CloudSpeaker.Broadcast(new BroadcastDto { BroadcastType = 2, CallContent = payments, OilGunNum = "3" }, sn);
            HK504CloudSpeaker.Broadcast(new BroadcastDto { BroadcastType = 2, CallContent = "[]" }, other);

            // The gun number comes first, then each payment in list order with its amount. Every
            // part ends with a comma, and the points payment is worded differently from cash.
            Assert.Equal("3号枪,现金收款20元,积分抵扣5元,", (string)StandIns.Find("hk504", sn)["fields"]["voice"]);
            // An empty payment list produces a fixed notice rather than an empty voice text.
            Assert.Equal("您有一笔新的订单请注意查收", (string)StandIns.Find("hk504", other)["fields"]["voice"]);
        }
    }
}
