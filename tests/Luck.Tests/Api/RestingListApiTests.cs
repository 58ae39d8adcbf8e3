/*
 * Seeds two held orders opened by the same staff member, plus one commission line that ties only
 * the first order to a second staff member. It then asks the controller for the held orders of
 * that second member. Getting back only the first order shows that the list follows the commission
 * lines: the second order shares the opener but has no commission line, and it stays out.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Rooms and tables: the list of held orders (GetAllResting) asked for one staff member
    /// holds the orders that staff member serves (the order's commission lines), not only those
    /// the staff member opened.
    /// </summary>
    public class RestingListApiTests
    {
        private const int CompId = 987314;
        private const string ShopId = "api-shop-987314";

        [Fact]
        public void Held_orders_are_found_by_the_staff_serving_them()
        {
            var context = GiftRedeemApiTests.Company(CompId, ShopId);
            GiftRedeemApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    conn.Execute(@"INSERT INTO tbl_order_log (Id, BillCode, OrderType, IsResting, OpenType, OpenStaffID, HandCode, TotalMoney, ShopID, CompID, CreateTime)
                        VALUES ('987314001', 'XFrsl1', 2, 0, 0, 'rsl-opener', 'H1', 10, @ShopId, @CompId, 20261214040000),
                               ('987314002', 'XFrsl2', 2, 0, 0, 'rsl-opener', 'H2', 10, @ShopId, @CompId, 20261214040100)", new { ShopId, CompId });
                    conn.Execute(@"INSERT INTO tbl_order_commission_log (Id, AssignType, OrderID, ShopID, StaffID, StaffName, CompID)
                        VALUES ('rsl-c1', 1, '987314001', @ShopId, 'rsl-waiter', '小李', @CompId)", new { ShopId, CompId });
                }
                // rest and openType are sent as 0, the IsResting and OpenType values that both
                // orders were written with, so the two orders differ only in their commission
                // line.
                var held = ApiCall.With(new GeneralInterfaceController(), new { rest = 0, openType = 0, staffID = "rsl-waiter" }, context).GetAllResting(null);
                var orders = JArray.FromObject(held.data);
                Assert.Single(orders);
                Assert.Equal("987314001", (string)orders[0]["Id"]);
                // Each returned order carries its commission lines in comList, here the one line
                // seeded for the staff member asked about.
                Assert.Contains(orders[0]["comList"], p => (string)p["StaffName"] == "小李");
            }
            finally
            {
                GiftRedeemApiTests.Clean(CompId);
            }
        }
    }
}
