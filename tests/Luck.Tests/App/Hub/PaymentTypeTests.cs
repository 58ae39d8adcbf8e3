/*
 * Tests a shop's custom payment types and the reset of its payment configuration against the test
 * database. Each test first seeds a company's consume, member and payment configuration rows, then
 * calls the application service. It checks the service's return codes and the stored rows. Clean
 * empties the four tables for the company and drops two cache entries, both before and after each
 * test, so that every run starts from the rows seeded here.
 */
using System.Configuration;
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Hub
{
    /// <summary>
    /// A shop's own payment types (CustomPaymentTypeService on luck_test, the list the checkout
    /// and the settings page show after the built-in ones): a new type's code is the pinyin initials
    /// of its name and the next sort number, deleted types counted; a name already used, by a
    /// built-in type or a deleted one, is refused.
    /// </summary>
    public class PaymentTypeTests
    {
        private const int CompId = 980413;

        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        /// <summary>
        /// Write, read and log connections all point at the same database. This lets the service
        /// see the rows the test has just inserted over its own connection.
        /// </summary>
        private static ChainWorkContext Context()
        {
            return new ChainWorkContext
            {
                CompID = CompId, CompCode = "HUBPAY", ShopID = "hub-shop", UID = "hub-master", User = new OnlineUser { UID = "hub-master", CompID = CompId },
                ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business()
            };
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                // The table name is concatenated into the SQL, but it always comes from this fixed
                // array. Only the company id is passed as a parameter.
                foreach (var table in new[] { "tbl_custom_payment_type", "sys_payment_config", "sys_member_config", "sys_consume_config" })
                {
                    conn.Execute("DELETE FROM " + table + " WHERE CompID=@CompId", new { CompId });
                }
            }
            // Both keys begin with the context's CompCode in lower case. Removing them together
            // with the rows means cached lists and settings do not outlive the deleted data.
            LuckCache.CacheInstance.Remove("hubpay:CustomPaymentType:All");
            LuckCache.CacheInstance.Remove("hubpay:SysArguments");
        }

        [Fact]
        public void A_new_payment_type_is_coded_from_its_name_and_a_used_name_is_refused()
        {
            // Both set-up calls run before Clean and before any service is built.
            ConfigureManager.Init();
            Luck.Tests.Stubs.WeixinTests.ProjectTexts();
            Clean();
            try
            {
                using (var conn = new MySqlConnection(Business()))
                {
                    // the company's settings as its initialisation leaves them: cash enabled at the checkout
                    conn.Execute("INSERT INTO sys_consume_config (Id, CompID, MoneyPrecision) VALUES ('hub-pay-c', @CompId, 2)", new { CompId });
                    conn.Execute("INSERT INTO sys_member_config (Id, CompID) VALUES ('hub-pay-m', @CompId)", new { CompId });
                    // The payment configuration holds only the built-in cash entry, code 001. Its
                    // name is the one refused at the end of this test.
                    conn.Execute("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('hub-pay-p', @CompId, @Config)", new { CompId, Config = "[{\"code\":\"001\",\"name\":\"现金\"}]" });
                    // A deleted type (IsDelete 1) with Sort 1. It still counts toward the next
                    // sort number, and its name still blocks a new type.
                    conn.Execute("INSERT INTO tbl_custom_payment_type (Id, PaymentCode, PaymentName, Sort, IsDelete, CompID, CreateTime) VALUES ('hub-pay-old', 'JK1', '旧卡', 1, 1, @CompId, 20240101000000)", new { CompId });
                }
                var service = new CustomPaymentTypeService(Context());

                Assert.Equal(1, service.Create(new CustomPaymentTypeInputDto { PaymentName = "储值卡", Icon = "card.png" }).status);
                // Single throws unless exactly one listed type has this name, so a duplicate
                // created here would fail the test.
                var created = service.AllPaymentList().Single(p => p.PaymentName == "储值卡");
                // The trailing 2 is one past the deleted type's Sort of 1, which shows that
                // deleted rows are counted. The letters come from the name.
                Assert.Equal("CZK2", created.PaymentCode);
                Assert.Equal(0, created.IsSys);

                // Three refusals share one code: a name just created, the deleted type's name, and
                // the built-in name from sys_payment_config.
                Assert.Equal("110210", service.Create(new CustomPaymentTypeInputDto { PaymentName = "储值卡" }).code);
                Assert.Equal("110210", service.Create(new CustomPaymentTypeInputDto { PaymentName = "旧卡" }).code);
                Assert.Equal("110210", service.Create(new CustomPaymentTypeInputDto { PaymentName = "现金" }).code);
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void A_full_reset_keeps_a_stored_code_gone_from_the_list_and_saves_the_others()
        {
            ConfigureManager.Init();
            Clean();
            try
            {
                using (var conn = new MySqlConnection(Business()))
                {
                    conn.Execute("INSERT INTO sys_consume_config (Id, CompID, MoneyPrecision) VALUES ('hub-pay-c', @CompId, 2)", new { CompId });
                    conn.Execute("INSERT INTO sys_member_config (Id, CompID) VALUES ('hub-pay-m', @CompId)", new { CompId });
                    // The stored list holds 001 under a different name, plus JK1. JK1 is not a
                    // built-in code and has no custom type row in this test.
                    conn.Execute("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('hub-pay-p', @CompId, @Config)", new { CompId, Config = "[{\"code\":\"001\",\"name\":\"钱\"},{\"code\":\"JK1\",\"name\":\"旧卡\"}]" });
                }

                Assert.True(new SysArgumentService(Context()).ResetPaymentConfig());
                using (var conn = new MySqlConnection(Business()))
                {
                    // The exact JSON is compared, so key order, icons and nulls must all match.
                    // Entry 001 comes back with the built-in name and icon instead of the stored
                    // name, and JK1 stays with its stored name and a null icon.
                    Assert.Equal("[{\"code\":\"001\",\"name\":\"现金\",\"icon\":\"xianjin.png\"},{\"code\":\"JK1\",\"name\":\"旧卡\",\"icon\":null}]",
                        conn.ExecuteScalar<string>("SELECT PaymentConfig FROM sys_payment_config WHERE CompID=@CompId", new { CompId }));
                }
            }
            finally
            {
                Clean();
            }
        }
    }
}
