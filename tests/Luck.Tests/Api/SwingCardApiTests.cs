using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The swing-card points rule: a rule for every level kept for ever
    /// (SaveSwingCardSetting, ValidType 1, LimitLevelWay 1) gives a member its points on the first
    /// swipe of the day (MemberSwingCard, logged for GetSwingCardLogPage) and refuses a second swipe
    /// when the rule allows one a day; an unknown card is no member; a swipe of a member whose other
    /// swipe is still running is refused and leaves that swipe's lock in place. The first swipe
    /// also adds the points to the member's total; a card with its own swipe points and no rule
    /// earns them.
    /// </summary>
    public class SwingCardApiTests
    {
        private const int CompId = 982505 + 100;
        private const string ShopId = "api-shop-5s";
        private const string Tables = "tbl_member_level,tbl_member_card,tbl_member_account,tbl_member_swingcard_setting,tbl_member_swingcard_log,tbl_user,sys_consume_config,sys_member_config,sys_payment_config";

        public SwingCardApiTests()
        {
            ConfigureManager.Init();
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                foreach (var table in Tables.Split(','))
                    conn.Execute($"DELETE FROM {table} WHERE CompID=@CompId", new { CompId });
        }

        /// <summary>A member of level 金卡 (card S5001) with the card's own swipe points, and the company's settings.</summary>
        private static ChainWorkContext Open(int swingCardPoint)
        {
            var context = ApiCall.Company(CompId, ShopId);
            context.CompCode = "apib5s" + System.DateTime.Now.Ticks;
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_member_level (Id, LevelName, DiscountPercent, PointPercent, CompID, StartCount, Remark, TopUpRules, PointInfo, ClassDiscountRules) VALUES ('apib5s-level', '金卡', 1, 1, @CompId, '', '', '', '1|1', '');
                    INSERT INTO tbl_member_card (Id, CardID, CardName, LevelID, ShopID, CompID, IsDelete, State, PassDate, SwingCardPoint) VALUES ('apib5s-mem', 'S5001', '刷卡会员', 'apib5s-level', @ShopId, @CompId, 0, 0, 0, @swingCardPoint);
                    INSERT INTO tbl_member_account (Id, MemID, Point, CompID) VALUES ('apib5s-mem', 'apib5s-mem', 0, @CompId);
                    INSERT INTO tbl_user (Id, UserName, CompID) VALUES ('api-master', '收银员', @CompId);
                    INSERT INTO sys_consume_config (Id, CompID) VALUES ('apib5s-consume', @CompId);
                    INSERT INTO sys_member_config (Id, CompID, MemberDefaultPwd) VALUES ('apib5s-member', @CompId, '123456');", new { CompId, ShopId, swingCardPoint });
            new SysArgumentService(context).RemoveCacheList();
            return context;
        }

        [Fact]
        public void A_member_earns_the_rules_points_once_a_day()
        {
            var context = Open(0);
            try
            {
                var rule = ApiCall.With(new GeneralInterfaceController(), new { Title = "每日签到", ValidType = 1, LimitLevelWay = 1, SwingCardPoint = 5, SwingTimes = 1, IntervalTime = 0 }, context).SaveSwingCardSetting(null);
                Assert.True(rule.status == 1, rule.code + " " + rule.msg);

                // Another swipe of the same member holds the lock: this one is refused and leaves that lock alone.
                var swiping = $"MemberSwingCard:{context.CompCode}:apib5s-mem";
                LuckCache.CacheInstance.StringSetNE(swiping, "apib5s-mem");
                Assert.Equal("300215", ApiCall.With(new GeneralInterfaceController(), new { CardID = "S5001", SwingCardTimes = "2" }, context).MemberSwingCard(null).code);
                Assert.Equal("apib5s-mem", LuckCache.CacheInstance.StringGetNE(swiping));
                LuckCache.CacheInstance.StringDeleteNE(swiping);

                var first = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { CardID = "S5001", SwingCardTimes = "2" }, context).MemberSwingCard(null).data);
                Assert.Equal(1, (int)first["status"]);
                Assert.Equal(5, (int)first["addintegral"]);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal("5.00 5.00", conn.ExecuteScalar<string>("SELECT CONCAT(Point, ' ', TotalPoint) FROM tbl_member_account WHERE Id = 'apib5s-mem'"));
                var log = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetSwingCardLogPage(null).data);
                Assert.Equal("S5001", (string)log["content"][0]["CardID"]);

                var second = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { CardID = "S5001", SwingCardTimes = "2" }, context).MemberSwingCard(null).data);
                Assert.Equal(2, (int)second["status"]);
                Assert.Equal("无效会员", (string)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { CardID = "S5999" }, context).MemberSwingCard(null).data)["msg"]);
            }
            finally
            {
                Clean();
                new SysArgumentService(context).RemoveCacheList();
            }
        }

        [Fact]
        public void A_card_with_its_own_swipe_points_and_no_rule_earns_them()
        {
            var context = Open(4);
            try
            {
                var swipe = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { CardID = "S5001", SwingCardTimes = "2" }, context).MemberSwingCard(null).data);
                Assert.Equal(1, (int)swipe["status"]);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(4m, conn.ExecuteScalar<decimal>("SELECT Point FROM tbl_member_account WHERE Id = 'apib5s-mem'"));
            }
            finally
            {
                Clean();
                new SysArgumentService(context).RemoveCacheList();
            }
        }
    }
}
