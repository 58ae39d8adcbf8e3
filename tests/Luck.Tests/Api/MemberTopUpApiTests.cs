/*
 * Seeds one member card, one shop and four top-up rows under a dedicated company id, calls the
 * member top-up page through the general interface controller, and checks which rows come back, in
 * what order, and with which joined card and shop fields. Clean runs before seeding and again in
 * finally, so rows left by an earlier failed run cannot change the counts. A second call, made
 * without a member id, checks only the returned error code.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Stored value: a member's page of top-ups (ModuleInfoForTopUpById) lists that member's
    /// unrevoked top-ups newest first, with their card and shop; a call without a member gets 990101.
    /// </summary>
    public class MemberTopUpApiTests
    {
        // the print templates and settings the services read, loaded as the API's start loads them
        public MemberTopUpApiTests()
        {
            // Runs in the constructor because xUnit builds a new instance for each fact, so every
            // test sees the loaded settings before any controller is created.
            ConfigureManager.Init();
        }

        /// <summary>
        /// Every seeded row carries this id and Clean deletes by it, so no other test class may use
        /// the same id.
        /// </summary>
        private const int CompId = 982506;

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_topup_log WHERE CompID = @CompId; DELETE FROM tbl_member_card WHERE CompID = @CompId; DELETE FROM tbl_shop WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void A_members_unrevoked_top_ups_are_listed_newest_first()
        {
            var context = ApiCall.Company(CompId, "api-shop-6");
            Clean();
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, CompID, ShopID, IsDelete) VALUES ('apib6-m', 'C6001', '储值会员', @CompId, 'api-shop-6', 0)", new { CompId });
                    conn.Execute("INSERT INTO tbl_shop (Id, ShopName, CompID) VALUES ('api-shop-6', '总店', @CompId)", new { CompId });
                    const string insert = "INSERT INTO tbl_topup_log (Id, BillCode, MemID, TotalMoney, GiveMoney, RealMoney, RevokeState, ShopID, CreateTime, CompID) VALUES (@Id, @Id, @Mem, @Money, 0, @Money, @Revoked, 'api-shop-6', @Time, @CompId)";
                    // Of the four rows, CZ3 is revoked and CZ4 belongs to another member, so only
                    // CZ1 and CZ2 qualify: totalrows must be 2, and CZ2 comes first because its
                    // CreateTime is later.
                    conn.Execute(insert, new[]
                    {
                        new { Id = "CZ1", Mem = "apib6-m", Money = 100m, Revoked = 0, Time = 20260101100000L, CompId },
                        new { Id = "CZ2", Mem = "apib6-m", Money = 50m, Revoked = 0, Time = 20260102100000L, CompId },
                        new { Id = "CZ3", Mem = "apib6-m", Money = 70m, Revoked = 1, Time = 20260103100000L, CompId },
                        new { Id = "CZ4", Mem = "apib6-x", Money = 10m, Revoked = 0, Time = 20260104100000L, CompId }
                    });
                }
                var page = ApiCall.With(new GeneralInterfaceController(), new { MemberId = "apib6-m", Page = "1", Rows = "10" }, context).ModuleInfoForTopUpById(null);
                Assert.True(page.status == 1, page.code + " " + page.msg);
                var data = JObject.FromObject(page.data);
                Assert.Equal(2, (int)data["totalrows"]);
                Assert.Equal("CZ2", (string)data["rows"][0]["BillCode"]);
                Assert.Equal("C6001", (string)data["rows"][0]["CardID"]);
                // rows[1] is the older CZ1; checking the shop name on it shows the shop join is
                // applied to every row, not only the first.
                Assert.Equal("总店", (string)data["rows"][1]["ShopName"]);

                Assert.Equal("990101", ApiCall.With(new GeneralInterfaceController(), new { Page = "1" }, context).ModuleInfoForTopUpById(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}
