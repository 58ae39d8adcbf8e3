/*
 * Stores an access token and a jsapi ticket for a company, with an expiry two hours ahead, and
 * asks WxCommService.GetShareModel for a page's share model. It then recomputes the SHA-1
 * signature from the stored ticket and the returned nonce and timestamp, and compares the two.
 * Clean runs before seeding and again in finally, so rows left by a failed run cannot change which
 * ticket is read.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using Dapper;
using Luck.Common.Extensions;
using Luck.Weixin.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.ServerApp
{
    /// <summary>
    /// The JS-SDK share configuration WxCommService signs for a company's official account:
    /// SHA-1 over jsapi_ticket, noncestr, timestamp and url in that order, with the company's
    /// stored ticket while it has more than ten minutes left.
    /// </summary>
    public class WeChatSignatureTests
    {
        private const int CompId = 980903;

        private static MySqlConnection Server()
        {
            return new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString);
        }

        private static void Clean()
        {
            using (var conn = Server())
            {
                conn.Execute("DELETE FROM tbl_complist WHERE Id=@CompId; DELETE FROM tbl_v8_wx_authorizer WHERE CompID=@CompId", new { CompId });
            }
        }

        [Fact]
        public void The_share_signature_covers_the_stored_ticket_nonce_timestamp_and_page()
        {
            Clean();
            // The expiry is written in the ToLongValue form used for the AddTime column, two hours
            // out, so the stored ticket is still well within its lifetime when the service reads
            // it.
            long expires = DateTime.Now.AddHours(2).ToLongValue();
            using (var conn = Server())
            {
                conn.Execute("INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, DBServerID, CompStatus) VALUES (@CompId, 'SASIGN01', '签名测试店', 3, 1, 1)", new { CompId });
                conn.Execute("INSERT INTO tbl_v8_wx_authorizer (InfoType, CompID, AuthorizeInfo, ExpirexIn, AddTime) VALUES ('authorizer_access_token', @CompId, 'ACCESS-TOKEN', '7200', @expires), ('jsapiticket', @CompId, 'TICKET-980903', '7200', @expires)", new { CompId, expires });
            }
            try
            {
                const string page = "https://v8mp.example/Mall/Index?CompID=980903";
                var model = WxCommService.GetShareModel("platform-appid", "platform-secret", CompId, "wx-company-appid", page);

                Assert.Equal("wx-company-appid", model.appid);
                Assert.Equal(16, model.nonceStr.Length);
                // The timestamp is in Unix seconds. A minute of slack either way covers the time
                // the call takes.
                Assert.InRange(long.Parse(model.timestamp), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);
                // Names and order must match exactly (jsapi_ticket, noncestr, timestamp, url),
                // joined with & and with the url unencoded. Any other order or encoding gives a
                // different hash.
                string signed = "jsapi_ticket=TICKET-980903&noncestr=" + model.nonceStr + "&timestamp=" + model.timestamp + "&url=" + page;
                using (var sha1 = SHA1.Create())
                {
                    // The expected value is lowercase hex with the dashes removed, which is 40
                    // characters for SHA-1's 20 bytes.
                    Assert.Equal(BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(signed))).Replace("-", "").ToLower(), model.signature);
                }
            }
            finally
            {
                Clean();
            }
        }
    }
}
