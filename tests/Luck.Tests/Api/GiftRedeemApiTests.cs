/*
 * Tests point redemption through GeneralInterfaceController against rows the helpers insert
 * directly. Member sets up the company's configs, a level, member card 66001 with an account
 * holding the given points, and a guest card. Goods adds a gift with its price, exchange points
 * and shop stock. Each test cleans the company before and after, calls RedeemGift, then reads
 * points from tbl_member_account and StockNum from tbl_goods_stock through Scalar. Refused calls
 * are checked to leave points and orders untouched, and RevokeRedeemOrder is checked to restore
 * both points and stock.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Gifts and points: a member redeems gifts for points (RedeemGift): the points are taken
    /// at the gifts' exchange points and the physical gift leaves the stock; the redeem order is
    /// listed and read; revoking it (RevokeRedeemOrder) gives the points and the stock back, and a
    /// second revoke is refused. Points short of a redemption are refused (300034) and nothing is
    /// taken.
    /// </summary>
    public class GiftRedeemApiTests
    {
        private const int CompId = 981712;
        private const string ShopId = "api-shop-12";

        /// <summary>
        /// Builds a company context with an online user of the same company; ConfigureManager.Init
        /// runs here because this class has no constructor doing it.
        /// </summary>
        internal static ChainWorkContext Company(int compId, string shopId)
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(compId, shopId);
            context.User = new OnlineUser { UID = context.UID, CompID = compId };
            return context;
        }

        /// <summary>
        /// Deletes the company's rows from each listed table, so leftovers from a failed run cannot
        /// change point or stock figures, and removes the company's cached SysArguments entry along
        /// with its config rows.
        /// </summary>
        internal static void Clean(int compId)
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                foreach (var table in new[] { "tbl_member_card", "tbl_member_account", "tbl_member_level", "tbl_order_log", "tbl_order_detail", "tbl_member_point_log",
                    "tbl_goods", "tbl_goods_stock", "tbl_goods_stock_change_log", "tbl_room", "tbl_order_goodstime_detail", "tbl_order_commission_log",
                    "tbl_restaurant_order_log", "tbl_restaurant_order_detail", "tbl_staff", "sys_consume_config", "sys_member_config", "sys_payment_config" })
                {
                    // The table name is concatenated from the fixed list above; only the company
                    // id is bound as a parameter.
                    conn.Execute("DELETE FROM " + table + " WHERE CompID = @compId", new { compId });
                }
            }
            LuckCache.CacheInstance.Remove("api" + compId + ":SysArguments");
        }

        /// <summary>A member (card 66001, no password asked) with the points given, and the guest card.</summary>
        internal static void Member(MySqlConnection conn, int compId, string memId, decimal points)
        {
            // Ids are built from memId with fixed suffixes, and the guest card's id is memId +
            // "-guest", which the guest test sends as MemID.
            conn.Execute("INSERT INTO sys_consume_config (Id, CompID, MoneyPrecision) VALUES (@id, @compId, 2)", new { id = memId + "-cc", compId });
            conn.Execute("INSERT INTO sys_member_config (Id, CompID) VALUES (@id, @compId)", new { id = memId + "-mc", compId });
            conn.Execute("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES (@id, @compId, @config)", new { id = memId + "-pc", compId, config = "[{\"code\":\"001\",\"name\":\"现金\"}]" });
            conn.Execute("INSERT INTO tbl_member_level (Id, LevelName, CompID, IsDelete, PointPercent, DiscountPercent) VALUES (@lv, 'L', @compId, 0, 0, 1)", new { lv = memId + "-lv", compId });
            conn.Execute(@"INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, CompID, IsDelete, State, PassDate) VALUES (@memId, '66001', 'M', @lv, @compId, 0, 0, 0),
                (@guest, '0000', '散客', '', @compId, 0, 0, 0)", new { memId, lv = memId + "-lv", guest = memId + "-guest", compId });
            // The member's Point and TotalPoint both start at the points given; the guest account
            // starts at 0.
            conn.Execute("INSERT INTO tbl_member_account (Id, MemID, CompID, Point, TotalPoint) VALUES (@a, @memId, @compId, @points, @points), (@g, @guest, @compId, 0, 0)",
                new { a = memId + "-acc", memId, g = memId + "-gacc", guest = memId + "-guest", compId, points });
        }

        /// <summary>A goods of the shop (type 1 physical, 2 service, 3 timed) with its price, exchange points and stock.</summary>
        internal static void Goods(MySqlConnection conn, int compId, string shopId, string id, int type, decimal price, decimal exchangePoint, decimal stock)
        {
            // IsGift is 1 and IsDelete 0, and the goods id doubles as its code and name; its stock
            // row's id is id + "-st".
            conn.Execute(@"INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, GoodsType, Price, ExchangePoint, IsGift, ShopID, CompID, IsDelete) VALUES (@id, @id, @id, @type, @price, @exchangePoint, 1, @shopId, @compId, 0)",
                new { id, type, price, exchangePoint, shopId, compId });
            conn.Execute("INSERT INTO tbl_goods_stock (Id, GoodsID, GoodsCode, GoodsName, ShopID, StockNum, CompID) VALUES (@sid, @id, @id, @id, @shopId, @stock, @compId)",
                new { sid = id + "-st", id, shopId, stock, compId });
        }

        private static decimal Scalar(string sql)
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                return conn.ExecuteScalar<decimal>(sql, new { CompId });
        }

        [Fact]
        public void A_gift_redeemed_takes_points_and_stock_and_its_revoke_gives_them_back()
        {
            var context = Company(CompId, ShopId);
            Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Member(conn, CompId, "rsg-mem", 100m);
                    Goods(conn, CompId, ShopId, "rsg-cup", 1, 20m, 30m, 5m);
                }
                // Redeeming 2 cups at 30 exchange points costs 60 of the member's 100 points,
                // leaving 40, and takes stock from 5 to 3; the same payload is sent again below.
                var redeem = new { Order = new { MemID = "rsg-mem", Remark = "杯子" }, Details = new[] { new { GoodsID = "rsg-cup", GoodsType = 1, Number = 2 } }, APIVersionNumber = 1 };
                var saved = ApiCall.With(new GeneralInterfaceController(), redeem, context).RedeemGift(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                Assert.Equal(40m, Scalar("SELECT Point FROM tbl_member_account WHERE MemID = 'rsg-mem' AND CompID = @CompId"));
                Assert.Equal(3m, Scalar("SELECT StockNum FROM tbl_goods_stock WHERE GoodsID = 'rsg-cup' AND CompID = @CompId"));

                // Lists the member's orders by card number; the single order's TotalMoney is the
                // 60 points taken, and its detail line carries the 30 exchange points as
                // DiscountPrice.
                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { CardID = "66001", RevokeState = "1" }, context).GetRedeemOrderByPaged(null).data);
                Assert.Equal(1, (int)page["totalRecord"]);
                var orderId = (string)page["list"][0]["Id"];
                Assert.Equal(60m, (decimal)page["list"][0]["TotalMoney"]);
                var detail = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { OrderID = orderId }, context).GetRedeemOrderByDetail(null).data);
                Assert.Equal(30m, (decimal)detail["Details"][0]["DiscountPrice"]);

                // Repeating the redemption needs 60 points but only 40 are left, so it is refused
                // with 300034 and the balance stays 40.
                var short_ = ApiCall.With(new GeneralInterfaceController(), redeem, context).RedeemGift(null);
                Assert.Equal("300034", short_.code);
                Assert.Equal(40m, Scalar("SELECT Point FROM tbl_member_account WHERE MemID = 'rsg-mem' AND CompID = @CompId"));

                // Revoking gives back the 60 points (40 to 100), returns the 2 cups (stock 3 to 5)
                // and writes a point log of type 10 for 60.
                var revoked = ApiCall.With(new GeneralInterfaceController(), new { OrderID = orderId, Remark = "退回" }, context).RevokeRedeemOrder(null);
                Assert.True(revoked.status == 1, revoked.code + " " + revoked.msg);
                Assert.Equal(100m, Scalar("SELECT Point FROM tbl_member_account WHERE MemID = 'rsg-mem' AND CompID = @CompId"));
                Assert.Equal(5m, Scalar("SELECT StockNum FROM tbl_goods_stock WHERE GoodsID = 'rsg-cup' AND CompID = @CompId"));
                Assert.Equal(60m, Scalar("SELECT ChangePoint FROM tbl_member_point_log WHERE PointType = 10 AND CompID = @CompId"));
                // The order is already revoked, so a second revoke gets 300903.
                Assert.Equal("300903", ApiCall.With(new GeneralInterfaceController(), new { OrderID = orderId }, context).RevokeRedeemOrder(null).code);
            }
            finally
            {
                Clean(CompId);
            }
        }
        [Fact]
        public void The_guest_short_stock_and_a_wrong_revoke_password_are_refused_and_take_nothing()
        {
            var context = Company(CompId, ShopId);
            Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    Member(conn, CompId, "rsg-mem", 100m);
                    // Stock is only 1 here, and the revoke password is switched on with the
                    // encrypted form of 1234 stored in the consume config.
                    Goods(conn, CompId, ShopId, "rsg-cup", 1, 20m, 30m, 1m);
                    conn.Execute("UPDATE sys_consume_config SET IsEnableRevokePwd = 1, RevokePwd = @pwd WHERE CompID = @CompId", new { pwd = Luck.Common.Utility.SecureHelper.Encrypt("1234"), CompId });
                }
                var guest = new { Order = new { MemID = "rsg-mem-guest" }, Details = new[] { new { GoodsID = "rsg-cup", Number = 1 } } };
                // Sending the guest card's MemID is refused with 300039.
                Assert.Equal("300039", ApiCall.With(new GeneralInterfaceController(), guest, context).RedeemGift(null).code);
                var two = new { Order = new { MemID = "rsg-mem" }, Details = new[] { new { GoodsID = "rsg-cup", Number = 2 } }, APIVersionNumber = 1 };
                // Two cups against a stock of 1 are refused with 330007; the next asserts check
                // that neither this nor the guest call took points or wrote an order row.
                Assert.Equal("330007", ApiCall.With(new GeneralInterfaceController(), two, context).RedeemGift(null).code);
                Assert.Equal(100m, Scalar("SELECT Point FROM tbl_member_account WHERE MemID = 'rsg-mem' AND CompID = @CompId"));
                Assert.Equal(0m, Scalar("SELECT COUNT(1) FROM tbl_order_log WHERE CompID = @CompId"));

                var one = new { Order = new { MemID = "rsg-mem" }, Details = new[] { new { GoodsID = "rsg-cup", Number = 1 } }, APIVersionNumber = 1 };
                // One cup does go through, costing 30 points and leaving 70; its OrderID is read
                // from the reply's data.
                var orderId = (string)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), one, context).RedeemGift(null).data)["OrderID"];
                // A wrong revoke password gets 300018 and, as the next line checks, gives no
                // points back.
                Assert.Equal("300018", ApiCall.With(new GeneralInterfaceController(), new { OrderID = orderId, RevokePwd = "0000" }, context).RevokeRedeemOrder(null).code);
                Assert.Equal(70m, Scalar("SELECT Point FROM tbl_member_account WHERE MemID = 'rsg-mem' AND CompID = @CompId"));
                // With the right password the revoke succeeds and the 30 points return, bringing
                // the balance back to 100.
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { OrderID = orderId, RevokePwd = "1234" }, context).RevokeRedeemOrder(null).status);
                Assert.Equal(100m, Scalar("SELECT Point FROM tbl_member_account WHERE MemID = 'rsg-mem' AND CompID = @CompId"));
            }
            finally
            {
                Clean(CompId);
            }
        }
    }
}
