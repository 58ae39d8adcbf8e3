/*
 * Rebuilds the expected merchant-coupon sign by hand and compares it with
 * WxMchApiHelper.FindHmacSignTempStr for one DTO and its V2 key.
 */
using System.Security.Cryptography;
using System.Text;
using Luck.Weixin.DTO;
using Luck.WeixinPay.Application;
using Xunit;

namespace Luck.Tests.Libs
{
    /// <summary>The sign of the merchant-coupon plug-in (Luck.WeixinPay.Application): HMAC-SHA256 of the sorted filled fields and the V2 key.</summary>
    public class WeixinPaySignTests
    {
        [Fact]
        public void Sign_covers_the_filled_fields_in_name_order_then_the_key()
        {
            // send_coupon_merchant is empty, so it is left out of the signed string.
            var model = new ReceiveBusifavorCouponStockIDDto { stock_id = "1234", out_request_no = "req-1", send_coupon_merchant = "" };
            var setting = new WXMerchantSettingDto { MerchantV2Secret = "v2key" };

            string expected;
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes("v2key")))
            {
                var sb = new StringBuilder();
                // The filled fields sorted by name put out_request_no before stock_id, joined with
                // "&", then "&key=" and the V2 key, which is also the HMAC key.
                foreach (var b in h.ComputeHash(Encoding.UTF8.GetBytes("out_request_no=req-1&stock_id=1234&key=v2key")))
                {
                    sb.Append(b.ToString("X2"));
                }
                expected = sb.ToString();
            }
            Assert.Equal(expected, WxMchApiHelper.FindHmacSignTempStr(model, setting));
        }
    }
}
