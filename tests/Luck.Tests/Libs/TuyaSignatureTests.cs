/*
 * Computes the expected signatures independently with HMACSHA256 and compares them with the header
 * dictionaries that TuyaIoTApiHelper builds for the token call and for business calls.
 */
using System.Security.Cryptography;
using System.Text;
using Luck.TuyaIoT;
using Xunit;

namespace Luck.Tests.Libs
{
    /// <summary>The request signature of the Tuya cloud API (Luck.TuyaIoT), which the venue devices rest on.</summary>
    public class TuyaSignatureTests
    {
        /// <summary>
        /// Gives uppercase hex through "X2", so a 32-byte SHA-256 hash becomes 64 characters, which
        /// is what the pattern at the end checks.
        /// </summary>
        private static string Hmac(string message, string secret)
        {
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                var sb = new StringBuilder();
                foreach (var b in h.ComputeHash(Encoding.UTF8.GetBytes(message)))
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }

        [Fact]
        public void Token_and_business_headers_sign_client_id_token_and_time_with_the_secret()
        {
            var api = new TuyaIoTApiHelper { AppID = "app1", AppSecret = "s3cret" };

            var token = api.BuildTokenHeader();
            Assert.Equal("app1", token["client_id"]);
            Assert.Equal("HMAC-SHA256", token["sign_method"]);
            // The timestamp is taken from the header itself, so the check does not depend on the
            // clock: the token sign covers the client id followed by t.
            Assert.Equal(Hmac("app1" + token["t"], "s3cret"), token["sign"]);
            Assert.False(token.ContainsKey("access_token"));

            var business = api.BuildAccessTokenHeader("tok9");
            Assert.Equal("tok9", business["access_token"]);
            // Business calls put the access token between the client id and t before signing.
            Assert.Equal(Hmac("app1" + "tok9" + business["t"], "s3cret"), business["sign"]);
            Assert.Matches("^[0-9A-F]{64}$", business["sign"]);
        }
    }
}
