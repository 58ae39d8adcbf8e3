using System;
using System.Security.Cryptography;
using System.Text;
using Luck.Common.Pay;
using Luck.Tests.Stubs;
using Xunit;

namespace Luck.Tests.Libs
{
    /// <summary>The pay gateway calls of Luck.Common (LuckPayUtility), against the local payment stand-in, where nobody pays.</summary>
    public class LuckPayTests
    {
        public LuckPayTests() => StandIns.Use();

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                // BitConverter gives uppercase pairs joined by "-"; removing the dashes leaves
                // uppercase hex.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }

        [Fact]
        public void Barcode_pay_is_signed_with_a_token_of_the_merchant_key_and_an_unpaid_order_waits()
        {
            var trace = "T" + Guid.NewGuid().ToString("N").Substring(0, 16);
            var model = new LuckBarcodePay { pay_type = "010", channel_type = "1", merchant_no = "m1", terminal_id = "t1", terminal_trace = trace, terminal_time = "20240506070809", key = "k1", auth_no = "134567890123456789", total_fee = "100" };

            var result = LuckPayUtility.BarcodePay(model);

            // token = MD5(MD5(key) + terminal_time), both in uppercase hex. The merchant key
            // itself never enters the signed string.
            var token = Md5(Md5("k1") + "20240506070809");
            // The fields follow a fixed order rather than a sorted one, access_token comes last,
            // and only the final hash is lowercased.
            var expected = Md5("pay_type=010&channel_type=1&merchant_no=m1&terminal_id=t1&terminal_trace=" + trace + "&terminal_time=20240506070809&auth_no=134567890123456789&total_fee=100&access_token=" + token).ToLower();
            Assert.Equal(expected, model.key_sign);
            // The payment is never paid here, so "03" reports an order still waiting.
            Assert.Equal("03", result.result_code);
            Assert.Equal(trace, result.terminal_trace);
            Assert.Contains(expected, (string)StandIns.Find("luckpay", trace)["body"]);
        }
    }
}
