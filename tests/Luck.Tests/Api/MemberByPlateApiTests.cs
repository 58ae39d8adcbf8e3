/*
 * Tests the member lookups of GeneralInterfaceController: the search by car plate and the read by
 * id. The company context, the cleanup and the seeded member all come from
 * CountCardDeductApiTests' helpers. The test adjusts the seeded rows so that two cards share one
 * plate and the member's account holds 88. It then checks that the search returns only the member,
 * with level and balance, and returns an empty list for an unknown plate. Both actions are also
 * called without their key field to check their error codes.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Members (GeneralInterfaceController): GetMemByPlateNumber finds the member whose car plate is given,
    /// with level and balance (the walk-in card never), and GetMemModelAllById reads a member by id;
    /// a plate search without a plate gets 990038, a read without an id 990003.
    /// </summary>
    public class MemberByPlateApiTests
    {
        /// <summary>
        /// Company id used only by this test class, so its cleanup does not collide with other
        /// classes.
        /// </summary>
        private const int CompId = 981305;

        [Fact]
        public void A_member_is_found_by_car_plate_with_level_and_balance()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-5");
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Seeds the member api5-mem with card number 55001 through the shared helper.
                    CountCardDeductApiTests.Member(conn, CompId, "api5-mem", "55001");
                    // Two cards get the same plate, so the search must tell them apart and return
                    // only the member's card; the account update gives that member a balance of
                    // 88.
                    conn.Execute(@"UPDATE tbl_member_card SET PlateNumber='浙A5001', CardName='车主' WHERE Id='api5-mem';
                        UPDATE tbl_member_card SET PlateNumber='浙A5001' WHERE Id='api5-mem-guest';
                        UPDATE tbl_member_account SET Money=88 WHERE MemID='api5-mem'");
                }
                var found = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { PlateNumber = "浙A5001", IsSearchDaughterCard = "0" }, context).GetMemByPlateNumber(null).data);
                // Assert.Single fails if the second card with the same plate is also returned.
                var member = Assert.Single(found);
                Assert.Equal("55001", (string)member["CardID"]);
                // LevelName L is the level that the shared Member helper seeds.
                Assert.Equal("L", (string)member["LevelName"]);
                Assert.Equal(88m, (decimal)member["Money"]);
                // A plate no card carries yields an empty list, not an error.
                Assert.Empty(JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), new { PlateNumber = "浙A9999", IsSearchDaughterCard = "0" }, context).GetMemByPlateNumber(null).data));
                // A search without PlateNumber is refused with 990038.
                Assert.Equal("990038", ApiCall.With(new GeneralInterfaceController(), new { IsSearchDaughterCard = "0" }, context).GetMemByPlateNumber(null).code);

                // The read by id returns the card's own fields, including the CardName set above.
                var card = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = "api5-mem" }, context).GetMemModelAllById(null).data);
                Assert.Equal("车主", (string)card["CardName"]);
                // A read without Id gets 990003.
                Assert.Equal("990003", ApiCall.With(new GeneralInterfaceController(), new { }, context).GetMemModelAllById(null).code);
            }
            finally
            {
                CountCardDeductApiTests.Clean(CompId);
            }
        }
    }
}
