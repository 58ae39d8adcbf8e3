using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Reservations: the booking page's data for an item (FindReservationTimeLimitInfo): the
    /// item's name and service time with the shop's booking settings (made, one slot a weekday,
    /// when the shop has none yet); an item that is not there is refused (009905).
    /// </summary>
    public class ReservationTimeLimitApiTests
    {
        private const int CompId = 981716;
        private const string ShopId = "api-shop-16";

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("DELETE FROM tbl_reservation_item WHERE CompID = @CompId", new { CompId });
                conn.Execute("DELETE FROM tbl_reservation_settings WHERE CompID = @CompId", new { CompId });
            }
        }

        [Fact]
        public void An_items_booking_data_comes_with_the_shops_settings()
        {
            var context = GiftRedeemApiTests.Company(CompId, ShopId);
            Clean();
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("INSERT INTO tbl_reservation_item (Id, GoodsName, ServiceTimes, IsDelete, ShopID, CompID) VALUES ('rv-item', '推拿', 60, 0, @ShopId, @CompId)", new { ShopId, CompId });

                var found = ApiCall.With(new GeneralInterfaceController(), new { ProjectID = "rv-item" }, context).FindReservationTimeLimitInfo(null);
                Assert.True(found.status == 1, found.code + " " + found.msg);
                var data = JObject.FromObject(found.data);
                Assert.Equal("推拿", (string)data["ProjectName"]);
                Assert.Equal(60, (int)data["ServiceTimes"]);
                Assert.Equal(7, ((JArray)data["SettingsInfo"]["ReservationTimeList"]).Count);

                Assert.Equal("009905", ApiCall.With(new GeneralInterfaceController(), new { ProjectID = "rv-none" }, context).FindReservationTimeLimitInfo(null).code);
            }
            finally
            {
                Clean();
            }
        }
    }
}
