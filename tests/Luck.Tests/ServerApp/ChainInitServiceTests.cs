/*
 * Checks the starting data laid down for a newly registered company. The first test registers the
 * company, lets ChainInitWorker make one pass, and reads the server database for its status and
 * the business database for its shop, admin user, walk-in card, consume settings and flavour and
 * SMS templates. It then calls InitChainBasicData again to show that nothing is doubled. The
 * second test seeds a technician in the template company's database and checks that
 * InitChainBasicDataForTrial rewrites that technician's project ids. Both tests use one fixed
 * company id and remove it in finally.
 */
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.WindowsService;
using Luck.Server.Application;
using Luck.Server.DTO;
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
        /// Both tests register the company under this pair of ids and hand the same pair to
        /// RemoveCompany in Clean.
        /// </summary>
        private const int CompId = 980902;
        private const int DbServerId = 98;

        /// <summary>
        /// The name is a connectionStrings entry: NakemanageDbContext holds tbl_complist, and
        /// GarvetraDbContext holds the company's business tables.
        /// </summary>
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
                // Loads the template, wildcard, payment and system-field settings that are passed
                // to the service below, so it must run first.
                ConfigureManager.Init();
                var service = new ChainInitService();
                // The company is taken from the waiting list before the pass because it is gone
                // from that list afterwards, and the repeat call needs it.
                var company = service.GetChainInitList().Single(c => c.ID == CompId);

                ChainInitWorker.RunOnce();

                using (var server = Connect("NakemanageDbContext"))
                {
                    // After the pass the status is 1, and, as the next line checks, the company
                    // has left the waiting list.
                    Assert.Equal(1, server.ExecuteScalar<int>("SELECT CompStatus FROM tbl_complist WHERE Id=@CompId", new { CompId }));
                }
                Assert.DoesNotContain(service.GetChainInitList(), c => c.ID == CompId);
                using (var business = Connect("GarvetraDbContext"))
                {
                    var shop = business.QuerySingle("SELECT Id, ShopName, IsMasterShop FROM tbl_shop WHERE CompID=@CompId", new { CompId });
                    // The master shop takes the company id, as text, as its own id, and the admin
                    // user is placed in that shop.
                    Assert.Equal(CompId.ToString(), (string)shop.Id);
                    Assert.Equal("初始化测试店", (string)shop.ShopName);
                    var admin = business.QuerySingle("SELECT UserAccount, UserName, ShopID FROM tbl_user WHERE CompID=@CompId", new { CompId });
                    Assert.Equal("admin", (string)admin.UserAccount);
                    Assert.Equal("张三", (string)admin.UserName);
                    Assert.Equal(CompId.ToString(), (string)admin.ShopID);
                    Assert.Equal("散客", business.ExecuteScalar<string>("SELECT CardName FROM tbl_member_card WHERE CompID=@CompId AND CardID='0000'", new { CompId }));
                    Assert.Equal(1, business.ExecuteScalar<int>("SELECT COUNT(*) FROM sys_consume_config WHERE CompID=@CompId", new { CompId }));
                    // There is one template flavour row for each entry the service reads from its
                    // flavour JSON, and one SMS template for each configured template.
                    Assert.Equal(service.ReadGoodsFlavorJson().Count, business.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_goods_flavor WHERE CompID=@CompId AND IsTemplate=1", new { CompId }));
                    Assert.Equal(ConfigureManager.TemplateConfig.Templates.Count, business.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_sms_msg_template WHERE CompID=@CompId", new { CompId }));

                    // Run again on the same company, it finds it initialised and writes nothing more.
                    Assert.Equal(1, service.InitChainBasicData(company, ConfigureManager.TemplateConfig, ConfigureManager.WildcardConfig,
                        ConfigureManager.PaymentConfig, ConfigureManager.SystemFields, service.ReadGoodsFlavorJson()).status);
                    // There is still one shop after the second call, although that call also
                    // reports status 1.
                    Assert.Equal(1, business.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_shop WHERE CompID=@CompId", new { CompId }));
                }
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void A_trial_company_gets_each_project_of_a_template_technician_under_its_own_id()
        {
            // The company is moved out of the waiting list right away so that no running worker
            // initialises it alongside the direct call.
            Api.ApiCall.AddNewCompany(CompId, DbServerId, "SAINIT01", "试用初始化店", "张三", "13900980902");
            // out of the waiting list at once, so that no running API's worker takes it up as well
            using (var server = Connect("NakemanageDbContext"))
                server.Execute("UPDATE tbl_complist SET CompStatus=99, State=2 WHERE Id=@CompId", new { CompId });
            var template = new CompService().GetCompInfoByCode("mrsjty");
            var templateDb = DBConnectionStrings.GetConnectionStringByMySQL(template.DBServerID, SecureHelper.DecryptConnectionString(template.DbInfo));
            using (var conn = new MySqlConnection(templateDb))
                conn.Execute("INSERT INTO tbl_reservation_technician (Id, StaffID, Projects, ShopID, CompID) VALUES ('at-ci-tech', 'at-ci-staff', 'at-ci-p1,at-ci-p2', '1', @ID)", new { template.ID });
            try
            {
                ConfigureManager.Init();
                var company = new CompInfo { ID = CompId, CompCode = "SAINIT01", CompName = "试用初始化店", LinkName = "张三", LinkMobile = "13900980902", DBServerID = DbServerId, DbInfo = "127.0.0.1※3306※root※※luck_test", State = 2 };
                var service = new ChainInitService();
                Assert.Equal(1, service.InitChainBasicDataForTrial(company, ConfigureManager.TemplateConfig, ConfigureManager.WildcardConfig,
                    ConfigureManager.PaymentConfig, ConfigureManager.SystemFields, service.ReadGoodsFlavorJson()).status);
                using (var business = Connect("GarvetraDbContext"))
                {
                    // Each listed project id gets the new company id appended, so at-ci-p1 becomes
                    // at-ci-p1980902.
                    Assert.Equal("at-ci-p1980902,at-ci-p2980902", business.ExecuteScalar<string>("SELECT Projects FROM tbl_reservation_technician WHERE CompID=@CompId", new { CompId }));
                }
            }
            finally
            {
                // The seeded row is in the template company's database, so it is deleted here by
                // its id in addition to running Clean.
                using (var conn = new MySqlConnection(templateDb))
                    conn.Execute("DELETE FROM tbl_reservation_technician WHERE Id='at-ci-tech'");
                Clean();
            }
        }
    }
}
