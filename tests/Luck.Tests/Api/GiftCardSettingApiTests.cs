/*
 * Checks the round trip of a company's gift-card settings through GeneralInterfaceController. The
 * first GetGiftSetting returns settings with OnlineSaleModel 0, and the test changes two fields in
 * that same JSON and posts it whole to UpdateGiftSetting. A second read must return the same Id
 * with the changes, and the table must still hold one row for the company. Rows and the service's
 * cached list are cleared before and after, so neither an earlier run's row nor a cached copy can
 * answer the reads.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Gift cards: the company's gift-card settings are made on the first GetGiftSetting,
    /// changed by UpdateGiftSetting (the page sends back the settings it read, changed) and read back
    /// changed, still one row; a section asked for without a card gets 990024.
    /// </summary>
    public class GiftCardSettingApiTests
    {
        private const int CompId = 982512;

        public GiftCardSettingApiTests()
        {
            ConfigureManager.Init();
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_marketing_giftcard_setting WHERE CompID = @CompId", new { CompId });
        }

        [Fact]
        public void The_settings_are_made_changed_and_read_back()
        {
            var context = ApiCall.Company(CompId, "api-shop-12");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            // The cache is cleared after the rows, so the first read cannot come from a list
            // cached before the delete.
            new MarketingGiftcardSettingService(context).RemoveCacheList();
            try
            {
                var made = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetGiftSetting(null).data);
                Assert.Equal(0, (int)made["OnlineSaleModel"]);
                made["OnlineSaleModel"] = 1;
                made["Remark"] = "节日礼品卡";
                // The body is the full settings object as read, including its Id, turned back into
                // a JSON string.
                var changed = ApiCall.With(new GeneralInterfaceController(), made.ToString(), context).UpdateGiftSetting(null);
                Assert.True(changed.status == 1, changed.code + " " + changed.msg);

                var read = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetGiftSetting(null).data);
                Assert.Equal((string)made["Id"], (string)read["Id"]);
                Assert.Equal(1, (int)read["OnlineSaleModel"]);
                Assert.Equal("节日礼品卡", (string)read["Remark"]);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1L, conn.ExecuteScalar<long>("SELECT COUNT(*) FROM tbl_marketing_giftcard_setting WHERE CompID = @CompId", new { CompId }));

                // An empty body names no card, so asking for a section gets 990024.
                Assert.Equal("990024", ApiCall.With(new GeneralInterfaceController(), new { }, context).GetGiftCardSection(null).code);
            }
            finally
            {
                Clean();
                new MarketingGiftcardSettingService(context).RemoveCacheList();
            }
        }
    }
}
