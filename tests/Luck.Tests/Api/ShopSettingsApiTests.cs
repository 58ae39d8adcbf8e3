/*
 * Tests GeneralInterfaceController's operator, gift-account, cashier-menu and marketing-SMS
 * actions. It uses the company id and code of CompanyToolsApiTests. The class shares the RST702
 * xUnit collection, so it does not run in parallel with the other classes in that collection. The
 * operator and SMS tests reset the company through CompanyToolsApiTests.Clean and Company. The
 * gift-account and menu tests clear only their own tables.
 */
using System.Linq;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The shop settings of GeneralInterfaceController. Operators: MasterManagement adds an operator up to the
    /// number the company may have (120107 past it), the same account twice gets 120108 and one
    /// without an account 120103. Settings: a shop's gift-account rule is saved, listed and
    /// deleted (a rule without its shop gets 009904), and the cashier menu is the trial version's
    /// until the company saves its own, which is read back (and kept when a later list cannot be
    /// stored). SMS: the operator's
    /// marketing-SMS prompt record is made on its first read and marks its click.
    /// </summary>
    [Collection("RST702")]
    public class ShopSettingsApiTests
    {
        private const string ShopId = "api-shop-39";

        /// <summary>
        /// The context is built through GiftRedeemApiTests.Company and then given the shared
        /// company's code.
        /// </summary>
        private static Luck.Server.Application.ChainWorkContext Context()
        {
            var context = GiftRedeemApiTests.Company(CompanyToolsApiTests.CompId, ShopId);
            context.CompCode = CompanyToolsApiTests.CompCode;
            return context;
        }

        [Fact]
        public void Operators_are_added_up_to_the_companys_number()
        {
            CompanyToolsApiTests.Clean();
            try
            {
                // The company is created with 2. From then on, two operators are accepted and the
                // third is refused.
                CompanyToolsApiTests.Company(2);
                var context = Context();
                // The operator cache is dropped so the counts start from the fresh company.
                new MasterService(context).RemoveCacheList();
                var first = ApiCall.With(new GeneralInterfaceController(), new { UserAccount = "rt3a", UserName = "收银甲", Password = "a123456", ShopID = ShopId }, context).MasterManagement(null);
                Assert.True(first.status == 1, first.code + " " + first.msg);
                // A repeated account is refused without using up one of the two places, so rt3b
                // still fits.
                Assert.Equal("120108", ApiCall.With(new GeneralInterfaceController(), new { UserAccount = "rt3a", Password = "a123456", ShopID = ShopId }, context).MasterManagement(null).code);
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { UserAccount = "rt3b", Password = "a123456", ShopID = ShopId }, context).MasterManagement(null).status);
                // rt3c would be the third operator.
                Assert.Equal("120107", ApiCall.With(new GeneralInterfaceController(), new { UserAccount = "rt3c", Password = "a123456", ShopID = ShopId }, context).MasterManagement(null).code);
                // The call has neither an account nor a ShopID.
                Assert.Equal("120103", ApiCall.With(new GeneralInterfaceController(), new { Password = "a123456" }, context).MasterManagement(null).code);
            }
            finally
            {
                CompanyToolsApiTests.Clean();
            }
        }

        [Fact]
        public void A_shops_gift_account_rule_is_saved_listed_and_deleted()
        {
            var context = Context();
            // Only this table is cleared, so the list below holds just the rule saved next.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM sys_giveaccount_config WHERE CompID = @CompId", new { CompId = CompanyToolsApiTests.CompId });
            // Ratio 0.5 and money 100; the ratio is read back as 0.5m.
            var saved = ApiCall.With(new GeneralInterfaceController(), new { ShopID = ShopId, FirstUseAccount = 1, GiveAccountUseRatio = 0.5m, GiveAccountUseMoney = 100m }, context).SaveGiveAccountShopSetting(null);
            Assert.True(saved.status == 1, saved.code + " " + saved.msg);
            var rule = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), "{}", context).GetGiveAccountShopSetting(null).data).Single();
            Assert.Equal(0.5m, (decimal)rule["GiveAccountUseRatio"]);
            Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { Id = (string)rule["Id"] }, context).DeleteGiveAccountShopSetting(null).status);
            Assert.Empty(JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), "{}", context).GetGiveAccountShopSetting(null).data));
            // A save without ShopID.
            Assert.Equal("009904", ApiCall.With(new GeneralInterfaceController(), new { FirstUseAccount = 1 }, context).SaveGiveAccountShopSetting(null).code);
        }

        [Fact]
        public void The_cashier_menu_saved_is_read_back()
        {
            var context = Context();
            // The version type 1 matches the key "1" whose menu cache is dropped below.
            context.VersionType = 1;
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_cashier_menu WHERE CompID = @CompId", new { CompId = CompanyToolsApiTests.CompId });
            new Luck.Server.Application.SoftVersionService().RemoveCacheLeftMenuList("1");
            // With no own rows, the list is the version's six menus.
            var version = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), "{}", context).GetCashierMenuSetting(null).data);
            Assert.Equal(new[] { "开卡", "充值", "刷卡积分", "订单", "交班", "设置" }, version.Select(m => (string)m["MenuName"]));
            // The body is a raw JSON array, not an anonymous object.
            var saved = ApiCall.With(new GeneralInterfaceController(), "[{\"MenuName\":\"开卡\",\"MenuSort\":2},{\"MenuName\":\"刷卡积分\",\"MenuSort\":1}]", context).SaveCashierMenu(null);
            Assert.True(saved.status == 1, saved.code + " " + saved.msg);
            var menu = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), "{}", context).GetCashierMenuSetting(null).data);
            // Only the two saved menus come back, each with its page URL.
            Assert.Equal(new[] { "/app/other/opencard.html", "/app/other/swipecard.html" }, menu.Select(m => (string)m["ActionUrl"]));
            // A list that cannot be stored (two own menus with one Id) is refused and the saved menu stays.
            Assert.Equal("009902", ApiCall.With(new GeneralInterfaceController(), "[{\"MenuName\":\"充值\",\"MenuSort\":3},{\"Id\":7301,\"MenuName\":\"自定义甲\"},{\"Id\":7301,\"MenuName\":\"自定义乙\"}]", context).SaveCashierMenu(null).code);
            menu = JArray.FromObject(ApiCall.With(new GeneralInterfaceController(), "{}", context).GetCashierMenuSetting(null).data);
            Assert.Equal(new[] { "开卡", "刷卡积分" }, menu.Select(m => (string)m["MenuName"]));
            // The company's own menu rows are removed so later runs start from the version's menu.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_cashier_menu WHERE CompID = @CompId", new { CompId = CompanyToolsApiTests.CompId });
        }

        [Fact]
        public void The_marketing_sms_prompt_is_made_on_its_first_read_and_marks_its_click()
        {
            // Clean clears the company, so no prompt record exists before the first read.
            CompanyToolsApiTests.Clean();
            try
            {
                var context = Context();
                // The first read returns null data but creates the record that the second read
                // returns.
                Assert.Null(ApiCall.With(new GeneralInterfaceController(), "{}", context).GetSmsGroupSendingLog(null).data);
                var made = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), "{}", context).GetSmsGroupSendingLog(null).data);
                Assert.Equal(0, (int)made["IsClick"]);
                // IsAlert "2" is what sets IsClick to 1.
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { IsAlert = "2" }, context).UpdateSmsGroupSendingLog(null).status);
                var clicked = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), "{}", context).GetSmsGroupSendingLog(null).data);
                Assert.Equal(1, (int)clicked["IsClick"]);
            }
            finally
            {
                CompanyToolsApiTests.Clean();
            }
        }
    }
}
