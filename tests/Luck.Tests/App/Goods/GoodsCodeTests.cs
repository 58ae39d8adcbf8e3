/*
 * The test seeds a live gift goods, a deleted goods, a spec, a secondary code and a combo, each
 * holding its own code. It then asks IsHaveCode about each code through a new
 * GoodsSecondaryCodeService on a hand-built context. A taken code comes back refused with a
 * message naming its holder, and a free one comes back with status 1. The context reads its
 * connection string from config and loads I18n before the first service is built. Clean runs
 * before the seeding and in finally.
 */
using System;
using System.Configuration;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Goods
{
    /// <summary>
    /// Whether a barcode is still free (GoodsSecondaryCodeService.IsHaveCode on luck_test, the
    /// goods form's check): a code held by a live goods, another goods spec, a secondary code or a
    /// combo is taken; a deleted goods' code and the spec's own number are free.
    /// </summary>
    public class GoodsCodeTests
    {
        private const int CompId = 980811;

        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static ChainWorkContext Context()
        {
            // I18n.Init runs only while the zh_CN data is missing, so later calls skip it.
            // .appPath is set just for that call and cleared in finally even if Init throws.
            if (!I18n.dataConfig.ContainsKey("zh_CN"))
            {
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
                try { I18n.Init(); }
                finally { AppDomain.CurrentDomain.SetData(".appPath", null); }
            }
            // The write, read and log connections all use the same string, so the service sees the
            // rows the test inserts.
            return new ChainWorkContext
            {
                CompID = CompId, CompCode = "AGCODE", ShopID = "ag-shop", ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business(),
                User = new OnlineUser { UID = "ag-user", CompID = CompId }
            };
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                // Deletes the company's rows from the four tables the test seeds.
                conn.Execute(@"DELETE FROM tbl_goods WHERE CompID = @CompId; DELETE FROM tbl_goods_specs WHERE CompID = @CompId;
                    DELETE FROM tbl_goods_secondarycode WHERE CompID = @CompId; DELETE FROM tbl_combo WHERE CompID = @CompId", new { CompId });
            }
        }

        [Fact]
        public void A_code_is_taken_once_by_goods_specs_secondary_codes_or_combos()
        {
            Clean();
            using (var conn = new MySqlConnection(Business()))
            {
                // Codes 6901 to 6905 go one per holder. ag-g2 is deleted (IsDelete 1), and ag-g1
                // is a gift (IsGift 1).
                conn.Execute(@"INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, IsGift, IsDelete, CompID) VALUES ('ag-g1', '6901', '绿茶', 1, 0, @CompId), ('ag-g2', '6902', '旧茶', 0, 1, @CompId);
                    INSERT INTO tbl_goods_specs (Id, GoodsId, SpecsNo, IsDelete, CompID) VALUES ('ag-sp1', 'ag-g1', '6903', 0, @CompId);
                    INSERT INTO tbl_goods_secondarycode (Id, GoodsId, SecondaryCode, CompID) VALUES ('ag-sc1', 'ag-g1', '6904', @CompId);
                    INSERT INTO tbl_combo (Id, ComboCode, ComboName, IsDelete, CompID) VALUES ('ag-cb1', '6905', '下午茶', 0, @CompId)", new { CompId });
            }
            try
            {
                var goods = new GoodsSecondaryCodeService(Context()).IsHaveCode("6901", "");
                Assert.Equal("220403", goods.code);
                // The message tags the live goods as a gift and gives its name.
                Assert.Contains("【礼品】【绿茶】", goods.msg);
                // The deleted goods' code 6902 counts as free.
                Assert.Equal(1, new GoodsSecondaryCodeService(Context()).IsHaveCode("6902", "").status);
                // The second argument is the spec being checked against. For another spec, 6903 is
                // taken; for ag-sp1, which holds it, it is free.
                Assert.Equal("220403", new GoodsSecondaryCodeService(Context()).IsHaveCode("6903", "ag-sp9").code);
                Assert.Equal(1, new GoodsSecondaryCodeService(Context()).IsHaveCode("6903", "ag-sp1").status);
                Assert.Equal("副码已存在", new GoodsSecondaryCodeService(Context()).IsHaveCode("6904", "").msg);
                Assert.Contains("【套餐】【下午茶】", new GoodsSecondaryCodeService(Context()).IsHaveCode("6905", "").msg);
                // A code that nothing holds is free.
                Assert.Equal(1, new GoodsSecondaryCodeService(Context()).IsHaveCode("6999", "").status);
            }
            finally
            {
                Clean();
            }
        }
    }
}
