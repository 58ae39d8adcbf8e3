using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Garvetra.Core;
using Luck.Garvetra.WindowsService;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.ServerApp
{
    /// <summary>
    /// A newly registered company (CompStatus 0 in tbl_complist) taken up by ChainInitWorker's
    /// pass: the starting data ChainInitService writes through its own SQL into the company's
    /// business database (luck_test, through a database-server row of this test), and the state
    /// it leaves.
    /// </summary>
    public class ChainInitServiceTests
    {
        /// <summary>
        /// Fixed ids are taken out again in finally, so each run starts without them.
        /// </summary>
        private const int CompId = 980902;
        private const int DbServerId = 98;

        private static MySqlConnection Connect(string name)
        {
            return new MySqlConnection(ConfigurationManager.ConnectionStrings[name].ConnectionString);
        }

        private static void Clean()
        {
            Api.ApiCall.RemoveCompany(CompId, DbServerId);
        }

        [Fact]
        public void A_new_company_gets_its_shop_admin_walk_in_member_and_settings_once()
        {
            Api.ApiCall.AddNewCompany(CompId, DbServerId, "SAINIT01", "初始化测试店", "张三", "13800000000");
            try
            {
                ConfigureManager.Init();
                var service = new ChainInitService();
                // The company is taken while still pending so it can be passed again below. Single
                // fails if it isn't listed.
                var company = service.GetChainInitList().Single(c => c.ID == CompId);

                ChainInitWorker.RunOnce();

                using (var server = Connect("NakemanageDbContext"))
                {
                    // After one pass the company has CompStatus 1 and leaves the pending list.
                    Assert.Equal(1, server.ExecuteScalar<int>("SELECT CompStatus FROM tbl_complist WHERE Id=@CompId", new { CompId }));
                }
                Assert.DoesNotContain(service.GetChainInitList(), c => c.ID == CompId);
                using (var business = Connect("GarvetraDbContext"))
                {
                    var shop = business.QuerySingle("SELECT Id, ShopName, IsMasterShop FROM tbl_shop WHERE CompID=@CompId", new { CompId });
                    // The shop's Id is the CompID as text, and the admin user belongs to that
                    // shop.
                    Assert.Equal(CompId.ToString(), (string)shop.Id);
                    Assert.Equal("初始化测试店", (string)shop.ShopName);
                    var admin = business.QuerySingle("SELECT UserAccount, UserName, ShopID FROM tbl_user WHERE CompID=@CompId", new { CompId });
                    Assert.Equal("admin", (string)admin.UserAccount);
                    Assert.Equal("张三", (string)admin.UserName);
                    Assert.Equal(CompId.ToString(), (string)admin.ShopID);
                    // Card 0000 is the walk-in member, named 散客.
                    Assert.Equal("散客", business.ExecuteScalar<string>("SELECT CardName FROM tbl_member_card WHERE CompID=@CompId AND CardID='0000'", new { CompId }));
                    Assert.Equal(1, business.ExecuteScalar<int>("SELECT COUNT(*) FROM sys_consume_config WHERE CompID=@CompId", new { CompId }));
                    // One template flavor per JSON entry and one SMS template per configured
                    // template.
                    Assert.Equal(service.ReadGoodsFlavorJson().Count, business.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_goods_flavor WHERE CompID=@CompId AND IsTemplate=1", new { CompId }));
                    Assert.Equal(ConfigureManager.TemplateConfig.Templates.Count, business.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_sms_msg_template WHERE CompID=@CompId", new { CompId }));

                    // Run again on the same company, it finds it initialised and writes nothing more.
                    Assert.Equal(1, service.InitChainBasicData(company, ConfigureManager.TemplateConfig, ConfigureManager.WildcardConfig,
                        ConfigureManager.PaymentConfig, ConfigureManager.SystemFields, service.ReadGoodsFlavorJson()).status);
                    Assert.Equal(1, business.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_shop WHERE CompID=@CompId", new { CompId }));
                }
            }
            finally
            {
                Clean();
            }
        }
    }
}
