using System.Configuration;
using System.Text.RegularExpressions;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.Data.Enums;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Hub
{
    /// <summary>
    /// Order numbers from SingleNumGenerator on luck_test: a company's rule row of sys_bill_rule
    /// gives its prefix, the database's date and a six-digit counter that restarts each day; without
    /// a rule the number is a prefix and the time; an id-based number takes the bill type's prefix.
    /// </summary>
    public class BillCodeTests
    {
        private const int CompId = 980412;

        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        [Fact]
        public void The_rule_counter_restarts_on_a_new_day_and_counts_up_within_the_day()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                conn.Execute("DELETE FROM sys_bill_rule WHERE CompID=@CompId", new { CompId });
                conn.Execute("INSERT INTO sys_bill_rule (Id, CompID, BillKey, BillStart, BillMax, BillDate) VALUES ('hub-rule-1', @CompId, @Key, 'JH', 41, 20000101)", new { CompId, Key = (int)BillTypeEnum.StockIn });
            }
            try
            {
                string today;
                using (var conn = new MySqlConnection(Business()))
                {
                    today = conn.ExecuteScalar<string>("SELECT DATE_FORMAT(NOW(), '%Y%m%d')");
                }
                Assert.Equal("JH" + today + "000001", SingleNumGenerator.AutoGenerateBillCode(Business(), CompId, BillTypeEnum.StockIn));
                Assert.Equal("JH" + today + "000002", SingleNumGenerator.AutoGenerateBillCode(Business(), CompId, BillTypeEnum.StockIn));
                using (var conn = new MySqlConnection(Business()))
                {
                    Assert.Equal(2L, conn.ExecuteScalar<long>("SELECT BillMax FROM sys_bill_rule WHERE Id='hub-rule-1'"));
                    conn.Execute("UPDATE sys_bill_rule SET BillMax=41 WHERE Id='hub-rule-1'");
                }
                Assert.Equal("JH" + today + "000042", SingleNumGenerator.AutoGenerateBillCode(Business(), CompId, BillTypeEnum.StockIn));

                // no rule row for this bill type: the prefix, the time and four random digits
                Assert.Matches(new Regex("^CZ[0-9]{18}$"), SingleNumGenerator.AutoGenerateBillCode(Business(), CompId, BillTypeEnum.Recharge));
            }
            finally
            {
                using (var conn = new MySqlConnection(Business()))
                {
                    conn.Execute("DELETE FROM sys_bill_rule WHERE CompID=@CompId", new { CompId });
                }
            }
        }

        [Fact]
        public void An_id_based_number_takes_the_prefix_of_its_bill_type()
        {
            Assert.Equal("TH1001", SingleNumGenerator.AutoGenerateBillCode("1001", BillTypeEnum.ReturnGoods));
            Assert.Equal("KSMD1001", SingleNumGenerator.AutoGenerateBillCode("1001", BillTypeEnum.CheckGoods));
            Assert.Equal("XF1001", SingleNumGenerator.AutoGenerateBillCode("1001", BillTypeEnum.WantCargo));
        }
    }
}
