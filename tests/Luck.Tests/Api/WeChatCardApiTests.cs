/*
 * Tests two WeChat endpoints of GeneralInterfaceController through ApiCall.With, which hands the
 * controller a request body and a company context. The card test seeds a company, its official
 * account and an access token in luck_server. It then calls WeChatCardCreate and reads the card id
 * back from wx_card_package in the business database. Clean deletes the same rows before the test
 * and in its finally block. The QR code test seeds nothing: it calls GetShowQrCode once with a
 * WeChat address and once with another host.
 */
using System;
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Tests.Stubs;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// WeChat cards (GeneralInterfaceController.WeChatCardCreate): a company with an authorised official account
    /// creates its member card at WeChat and keeps it under the card id WeChat gave; GetShowQrCode keeps a card
    /// QR code fetched from WeChat and fetches from no other address.
    /// </summary>
    public class WeChatCardApiTests
    {
        private const int CompId = 987403;

        /// <summary>
        /// Returns an unopened connection to the server that ApiCall.Business() names, with the
        /// database switched to luck_server, which holds the company list and WeChat authorisation
        /// tables. Dapper opens and closes it around each Execute.
        /// </summary>
        private static MySqlConnection Server()
        {
            return new MySqlConnection(new MySqlConnectionStringBuilder(ApiCall.Business()) { Database = "luck_server" }.ConnectionString);
        }

        /// <summary>
        /// Removes every row keyed by CompId in both databases: the company, its account mapping
        /// and its token in luck_server, and the cards in the business database.
        /// </summary>
        private static void Clean()
        {
            using (var conn = Server())
                conn.Execute("DELETE FROM tbl_complist WHERE Id=@CompId; DELETE FROM tbl_v8_comp_wx_info WHERE CompID=@CompId; DELETE FROM tbl_v8_wx_authorizer WHERE CompID=@CompId", new { CompId });
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM wx_card_package WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void An_authorised_company_creates_its_member_card_at_WeChat()
        {
            ConfigureManager.Init();
            StandIns.Use();
            // Clean also runs before seeding, so rows left by a run that stopped before its
            // finally block don't collide with the inserts below.
            Clean();
            try
            {
                using (var conn = Server())
                {
                    conn.Execute("INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, VersionType, DBServerID, CompStatus, State, CreateTime, EndTime) VALUES (@CompId, 'SWD03', '卡券测试店', 3, 1, 1, 1, 1, 20260101000000, 20991231000000)", new { CompId });
                    // The official account's original id gh_swd03 is the same value set on
                    // context.OriginalAppID below, so the create call can tie the request to this
                    // account.
                    conn.Execute("INSERT INTO tbl_v8_comp_wx_info (AuthorizerAppID, OriginalAppID, NickName, CompID, IsDelete, AuthType) VALUES ('wx-swd03', 'gh_swd03', '卡券公众号', @CompId, 0, 0)", new { CompId });
                    conn.Execute("INSERT INTO tbl_v8_wx_authorizer (InfoType, CompID, AuthorizeInfo, ExpirexIn, AddTime) VALUES ('authorizer_access_token', @CompId, 'ACCESS-SWD03', '7200', @expires)", new { CompId, expires = DateTime.Now.AddHours(2).ToLongValue() });
                }
                var context = ApiCall.Company(CompId, "swd-shop-03");
                context.OriginalAppID = "gh_swd03";
                // The context gets a logged-in user for the same UID and company.
                context.User = new OnlineUser { UID = context.UID, CompID = CompId };
                var card = new { title = "会员卡", brand_name = "卡券测试店", logo_url = "http://127.0.0.1/logo.png", prerogative = "九折", description = "说明", color = "Color010", center_title = "快速买单" };

                var created = ApiCall.With(new GeneralInterfaceController(), card, context).WeChatCardCreate();
                Assert.True(created.status == 1, created.status + " " + created.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var cardId = conn.ExecuteScalar<string>("SELECT card_id FROM wx_card_package WHERE CompID=@CompId", new { CompId });
                    // The stored card id must begin with "p", and StandIns must be able to find it
                    // under "weixin". So the saved id is the one the WeChat side issued, not one
                    // made up locally.
                    Assert.StartsWith("p", cardId);
                    Assert.NotNull(StandIns.Find("weixin", cardId));
                }
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void The_card_QR_code_is_fetched_from_WeChat_and_from_no_other_address()
        {
            ConfigureManager.Init();
            StandIns.Use();
            var context = ApiCall.Company(CompId, "swd-shop-03");
            // This test needs no seeded rows, so it has no Clean and no try/finally. A showqrcode
            // address on mp.weixin.qq.com must succeed.
            var fetched = ApiCall.With(new GeneralInterfaceController(), new { url = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=swd03" }, context).GetShowQrCode();
            Assert.True(fetched.status == 1, fetched.code + " " + fetched.msg);
            // The same call with a host outside WeChat must be refused with code 990001.
            var refused = ApiCall.With(new GeneralInterfaceController(), new { url = "https://example.com/qrcode.jpg" }, context).GetShowQrCode();
            Assert.Equal("990001", refused.code);
        }
    }
}
