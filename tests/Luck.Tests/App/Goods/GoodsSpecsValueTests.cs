/*
 * The test creates values through a new GoodsSpecsValueService per call on a hand-built context,
 * then plants and removes a spec detail row by SQL so that delete is first refused and then
 * allowed. Clean deletes the company's values and details and calls RemoveCacheList; it runs
 * before the test and in finally. The context loads I18n once and points every connection at the
 * same configured database.
 */
using System;
using System.Configuration;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Goods
{
    /// <summary>
    /// The values of a goods spec (GoodsSpecsValueService on luck_test): a text stands once per
    /// spec, a value a goods spec detail still uses is not deleted, and a deleted value frees
    /// its text.
    /// </summary>
    public class GoodsSpecsValueTests
    {
        private const int CompId = 980411;

        private static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static ChainWorkContext Context()
        {
            if (!I18n.dataConfig.ContainsKey("zh_CN"))
            {
                // I18n reads Lan\ under the application path a web host gives
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
                // Clearing .appPath in finally keeps the setting from outliving Init, even when
                // Init throws.
                try { I18n.Init(); }
                finally { AppDomain.CurrentDomain.SetData(".appPath", null); }
            }
            return new ChainWorkContext
            {
                CompID = CompId, CompCode = "AGSPEC", ShopID = "ag-shop", ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business(),
                User = new OnlineUser { UID = "ag-user", CompID = CompId }
            };
        }

        private static void Clean()
        {
            using (var conn = new MySqlConnection(Business()))
            {
                conn.Execute("DELETE FROM tbl_goods_specs_value WHERE CompID = @CompId; DELETE FROM tbl_goods_specs_detail WHERE CompID = @CompId", new { CompId });
            }
            // Runs after the row delete on every Clean, so the service's cached list is dropped
            // together with the rows.
            new GoodsSpecsValueService(Context()).RemoveCacheList();
        }

        [Fact]
        public void A_value_stands_once_per_spec_and_is_kept_while_a_goods_spec_uses_it()
        {
            Clean();
            try
            {
                // The first 红 under color is accepted and returns the new value's id in data.
                var red = new GoodsSpecsValueService(Context()).Create(new GoodsSpecsValueInputDto { SpecsId = "color", SpecsValue = "红" });
                Assert.Equal(1, red.status);
                // The same text under the same spec is refused. The call under size that follows
                // is accepted, so a text is unique only within its SpecsId.
                var again = new GoodsSpecsValueService(Context()).Create(new GoodsSpecsValueInputDto { SpecsId = "color", SpecsValue = "红" });
                Assert.Equal("220405", again.code);
                Assert.Equal(1, new GoodsSpecsValueService(Context()).Create(new GoodsSpecsValueInputDto { SpecsId = "size", SpecsValue = "红" }).status);

                string redId = (string)red.data;
                using (var conn = new MySqlConnection(Business()))
                {
                    // A detail row whose SpecsValueID points at the value is what blocks its
                    // delete.
                    conn.Execute("INSERT INTO tbl_goods_specs_detail (Id, GoodsSpecsID, SpecsKeyID, SpecsValueID, CompID, SoftNum) VALUES ('ag-detail-1', 'ag-specs-1', 'color', @redId, @CompId, 1)", new { redId, CompId });
                }
                // Delete is refused while the detail row refers to the value.
                Assert.Equal("220402", new GoodsSpecsValueService(Context()).Delete(redId).code);

                using (var conn = new MySqlConnection(Business()))
                {
                    conn.Execute("DELETE FROM tbl_goods_specs_detail WHERE CompID = @CompId", new { CompId });
                }
                // With the detail row gone, the delete succeeds, and 红 can be created under color
                // again.
                Assert.Equal(1, new GoodsSpecsValueService(Context()).Delete(redId).status);
                Assert.Equal(1, new GoodsSpecsValueService(Context()).Create(new GoodsSpecsValueInputDto { SpecsId = "color", SpecsValue = "红" }).status);
            }
            finally
            {
                Clean();
            }
        }
    }
}
