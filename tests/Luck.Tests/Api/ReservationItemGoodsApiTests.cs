/*
 * Seeds six goods rows and checks which of them GetReservationItemGoodsPage offers for GoodsType
 * 2. Only 16a and 16b are live, non-gift type 2 goods of the company. The others are type 1,
 * deleted, a gift, or under CompId + 1, so the total must be 2, with 16b first. A second call with
 * Key 足 narrows the result to one name. The finally block deletes both company ids, because one
 * row is written under CompId + 1, which Clean does not cover.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Reservations: the goods a reservation item is picked from (GetReservationItemGoodsPage)
    /// are the company's live, non-gift goods of the asked type, found by name or code, newest id
    /// first, each with its type's name.
    /// </summary>
    public class ReservationItemGoodsApiTests
    {
        private const int CompId = 982516;
        private const string ShopId = "api-shop-16";

        public ReservationItemGoodsApiTests()
        {
            ConfigureManager.Init();
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_goods WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void Only_live_service_goods_of_the_company_are_offered()
        {
            var context = ApiCall.Company(CompId, ShopId);
            // CompCode is made distinct for each run by appending DateTime.Now.Ticks.
            context.CompCode = "apib16" + System.DateTime.Now.Ticks;
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Every row has Price 50 and IsShelf 1. Only the type, the gift flag, the
                    // delete flag and the company tell the rows apart.
                    const string insert = "INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, IsShelf, IsGift, IsDelete, CompID, ShopID) VALUES (@Id, @Code, @Name, @Type, 50, 1, @Gift, @Deleted, @Comp, @ShopId)";
                    conn.Execute(insert, new[]
                    {
                        new { Id = "16a", Code = "R01", Name = "足疗", Type = 2, Gift = 0, Deleted = 0, Comp = CompId, ShopId },
                        new { Id = "16b", Code = "R02", Name = "推拿", Type = 2, Gift = 0, Deleted = 0, Comp = CompId, ShopId },
                        new { Id = "16c", Code = "R03", Name = "足浴盐", Type = 1, Gift = 0, Deleted = 0, Comp = CompId, ShopId },
                        new { Id = "16d", Code = "R04", Name = "旧足疗", Type = 2, Gift = 0, Deleted = 1, Comp = CompId, ShopId },
                        new { Id = "16e", Code = "R05", Name = "赠送足疗", Type = 2, Gift = 1, Deleted = 0, Comp = CompId, ShopId },
                        new { Id = "16f", Code = "R06", Name = "别家足疗", Type = 2, Gift = 0, Deleted = 0, Comp = CompId + 1, ShopId }
                    });
                }
                // Of the six rows, 16c is type 1, 16d is deleted, 16e is a gift and 16f belongs to
                // CompId + 1. This leaves a total of 2.
                var all = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { GoodsType = 2, Page = 1, Rows = 10 }, context).GetReservationItemGoodsPage(null).data);
                Assert.Equal(2, (int)all["total"]);
                // Newest id first puts 16b ahead of 16a.
                Assert.Equal("16b", (string)all["data"][0]["GoodId"]);
                // Each row carries its type's name, which is expected to be 服务 for type 2.
                Assert.Equal("服务", (string)all["data"][0]["GoodsTypeName"]);

                // 足 is found in 足疗's name but not in 推拿 or in any code. The other names that hold
                // 足 were already excluded, so one row remains.
                var found = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { GoodsType = 2, Key = "足", Page = 1, Rows = 10 }, context).GetReservationItemGoodsPage(null).data);
                Assert.Equal("足疗", (string)Assert.Single((JArray)found["data"])["GoodsName"]);
            }
            finally
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("DELETE FROM tbl_goods WHERE CompID IN (@CompId, @Other)", new { CompId, Other = CompId + 1 });
            }
        }
    }
}
