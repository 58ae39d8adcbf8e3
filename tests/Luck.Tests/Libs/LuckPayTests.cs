/*
 * Drives LuckPayUtility.BarcodePay and HttpWebResponseUtility's JSON post against local HTTP
 * endpoints. The constructor calls StandIns.Use before each test. The barcode test then reads
 * back, through StandIns.Find, the request body recorded under its terminal trace. The charset
 * test runs its own HttpListener on a free loopback port and checks that the posted body decodes
 * unchanged.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Luck.Common.Pay;
using Luck.Tests.Stubs;
using Xunit;

namespace Luck.Tests.Libs
{
    /// <summary>The pay gateway calls of Luck.Common (LuckPayUtility), against the local payment stand-in, where nobody pays.</summary>
    public class LuckPayTests
    {
        public LuckPayTests() => StandIns.Use();

        /// <summary>
        /// Gives uppercase hex with the dashes removed, so the expected signature is lowercased
        /// before it is compared.
        /// </summary>
        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }

        [Fact]
        public void Barcode_pay_is_signed_with_a_token_of_the_merchant_key_and_an_unpaid_order_waits()
        {
            // A fresh trace per run lets StandIns.Find pick out this request's record.
            var trace = "T" + Guid.NewGuid().ToString("N").Substring(0, 16);
            var model = new LuckBarcodePay { pay_type = "010", channel_type = "1", merchant_no = "m1", terminal_id = "t1", terminal_trace = trace, terminal_time = "20240506070809", key = "k1", auth_no = "134567890123456789", total_fee = "100" };

            var result = LuckPayUtility.BarcodePay(model);

            // The access token is MD5 of (MD5 of the key followed by terminal_time). The signature
            // is MD5 of the fields in a fixed order joined by & with the token last, lowercased.
            // The key itself never appears in the signed text.
            var token = Md5(Md5("k1") + "20240506070809");
            var expected = Md5("pay_type=010&channel_type=1&merchant_no=m1&terminal_id=t1&terminal_trace=" + trace + "&terminal_time=20240506070809&auth_no=134567890123456789&total_fee=100&access_token=" + token).ToLower();
            Assert.Equal(expected, model.key_sign);
            // The unpaid order's waiting outcome is expected as result_code "03", with the trace
            // echoed back.
            Assert.Equal("03", result.result_code);
            Assert.Equal(trace, result.terminal_trace);
            Assert.Contains(expected, (string)StandIns.Find("luckpay", trace)["body"]);
        }

        [Fact]
        public void A_json_body_with_chinese_text_reads_back_in_the_charset_it_is_labelled_with()
        {
            // Binding port 0 lets the system choose a free port, which is read and then released
            // for the HttpListener to take.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var gateway = new HttpListener();
            gateway.Prefixes.Add("http://127.0.0.1:" + port + "/");
            gateway.Start();
            var json = "{\"order_body\":\"在线支付\",\"ShopName\":\"支付门店\"}";
            try
            {
                // the gateway reads the body in the charset of its Content-Type
                var received = Task.Run(() =>
                {
                    var c = gateway.GetContext();
                    // The body is decoded with the charset named in the request's Content-Type, so
                    // a label that does not match the bytes would garble the Chinese text.
                    using (var reader = new StreamReader(c.Request.InputStream, Encoding.GetEncoding(new ContentType(c.Request.ContentType).CharSet)))
                    {
                        var text = reader.ReadToEnd();
                        // Closing the response ends the request, so the post below can return.
                        c.Response.Close();
                        return text;
                    }
                });
                HttpWebResponseUtility.CreatePostHttpResponseByJson("http://127.0.0.1:" + port + "/api/Pay/BarcodePay", json, null, null, Encoding.UTF8, null).Close();
                // Result blocks until the listener has read the body, then compares it with the
                // posted JSON character for character.
                Assert.Equal(json, received.Result);
            }
            finally
            {
                gateway.Close();
            }
        }
    }
}
