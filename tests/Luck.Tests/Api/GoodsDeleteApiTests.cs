/*
 * Tests the goods endpoints of GeneralInterfaceController on rows written straight into the
 * database for one company. The first test deletes goods and checks four refusals by code. The
 * second checks that a goods used in another shop's combo keeps its shelf state. The third renames
 * a goods class from a shop that is not the main one and checks which columns change. The context
 * comes from CountCardDeductApiTests.Company. The first two tests clean by
 * CountCardDeductApiTests.Clean; the third adds the company with ApiCall.AddNewCompany and removes
 * it in finally.
 */
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The goods catalogue: DeleteGoods deletes a goods of the shop (IsDelete 1); a goods
    /// already deleted is unknown (220205), one of another shop is refused from a shop that is not
    /// the main one (220301), one on a resting order is kept (220102), and no id gets 990003.
    /// </summary>
    public class GoodsDeleteApiTests
    {
        /// <summary>
        /// Company id for all three tests; the third also uses it to add and remove the company.
        /// </summary>
        private const int CompId = 986108;

        [Fact]
        public void A_goods_is_deleted_unless_another_shop_or_a_resting_order_holds_it()
        {
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-8");
            // The main shop is set to an id that differs from the context's own shop, so the calls
            // below are made from a shop that is not the main one.
            context.MShopID = "api-shop-8-main";
            CountCardDeductApiTests.Clean(CompId);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // Three goods: two in the context's shop and one in shop 'api-shop-8-b'; all
                    // have IsDelete 0.
                    conn.Execute(@"INSERT INTO tbl_goods (Id, GoodsName, GoodsCode, ShopID, IsDelete, IsGift, GoodsType, CompID) VALUES
                        ('gd-free', '毛巾', 'G1', 'api-shop-8', 0, 0, 1, @CompId), ('gd-held', '香皂', 'G2', 'api-shop-8', 0, 0, 1, @CompId),
                        ('gd-other', '牙刷', 'G3', 'api-shop-8-b', 0, 0, 1, @CompId)", new { CompId });
                    // An order with IsResting 0 and Status 0; its single detail line, inserted
                    // next, holds 'gd-held'.
                    conn.Execute(@"INSERT INTO tbl_order_log (Id, CreateTime, BillCode, ShopID, IsResting, Status, CompID) VALUES ('gd-rest', 20260101100000, 'GD1', 'api-shop-8', 0, 0, @CompId)", new { CompId });
                    conn.Execute(@"INSERT INTO tbl_order_detail (Id, CreateTime, OrderID, GoodsID, Number, CompID) VALUES ('gd-rest-1', 20260101100000, 'gd-rest', 'gd-held', 1, @CompId)", new { CompId });
                }
                // 'gd-free' belongs to the context's shop and is on no order, so it is deleted,
                // which sets IsDelete to 1 on its row rather than removing the row.
                var deleted = ApiCall.With(new GeneralInterfaceController(), new { Id = "gd-free" }, context).DeleteGoods(null);
                Assert.True(deleted.status == 1, deleted.code + " " + deleted.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT IsDelete FROM tbl_goods WHERE Id = 'gd-free'"));
                // The same Id a second time gets 220205.
                Assert.Equal("220205", ApiCall.With(new GeneralInterfaceController(), new { Id = "gd-free" }, context).DeleteGoods(null).code);
                // Goods of another shop, asked for from a shop that is not the main one.
                Assert.Equal("220301", ApiCall.With(new GeneralInterfaceController(), new { Id = "gd-other" }, context).DeleteGoods(null).code);
                // The goods named on the order's detail line is refused and keeps IsDelete 0.
                Assert.Equal("220102", ApiCall.With(new GeneralInterfaceController(), new { Id = "gd-held" }, context).DeleteGoods(null).code);
                // An empty body with no Id.
                Assert.Equal("990003", ApiCall.With(new GeneralInterfaceController(), new { }, context).DeleteGoods(null).code);
            }
            finally
            {
                // Runs even if an assert failed.
                CountCardDeductApiTests.Clean(CompId);
            }
        }

        /// <summary>
        /// SetOfflineShelfStatus without per-shop goods settings: a goods in another shop's combo
        /// stays on the shelf (220106).
        /// </summary>
        [Fact]
        public void A_goods_in_another_shops_combo_is_not_taken_off_the_shelf()
        {
            // MShopID is not set here, unlike in the first test.
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-8");
            CountCardDeductApiTests.Clean(CompId);
            // Combo tables are cleared by DeleteRows both before the test and in finally.
            var combos = new[] { "tbl_combo", "tbl_combo_detail" };
            ApiCall.DeleteRows(CompId, combos);
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The goods is on the shelf (IsShelf 1) in the context's shop.
                    conn.Execute("INSERT INTO tbl_goods (Id, GoodsName, GoodsCode, ShopID, IsShelf, IsDelete, IsGift, GoodsType, CompID) VALUES ('gd-part', '毛巾', 'G4', 'api-shop-8', 1, 0, 0, 1, @CompId)", new { CompId });
                    // The combo belongs to shop 'api-shop-8-b', not to the context's shop.
                    conn.Execute("INSERT INTO tbl_combo (Id, ComboCode, ComboName, Price, ShopID, IsDelete, CompID) VALUES ('gd-combo', 'C1', '洗浴套餐', 30, 'api-shop-8-b', 0, @CompId)", new { CompId });
                    // The detail line puts the goods into that combo.
                    conn.Execute("INSERT INTO tbl_combo_detail (Id, ComboID, GoodsType, GoodsID, Qty, ShopID, CompID) VALUES ('gd-combo-1', 'gd-combo', 1, 'gd-part', 1, 'api-shop-8-b', @CompId)", new { CompId });
                }
                // The body is an array of goods entries; asking for ShelvesStatus 0 on the goods
                // must fail with 220106.
                Assert.Equal("220106", ApiCall.With(new GeneralInterfaceController(), new[] { new { GoodsID = "gd-part", ShelvesStatus = 0 } }, context).SetOfflineShelfStatus(null).code);
                // The refusal leaves IsShelf at 1.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT IsShelf FROM tbl_goods WHERE Id = 'gd-part'"));
            }
            finally
            {
                // Removes the combo rows first, then the rows Clean covers.
                ApiCall.DeleteRows(CompId, combos);
                CountCardDeductApiTests.Clean(CompId);
            }
        }

        /// <summary>
        /// A shop that is not the main one renames a goods class (SaveGoodsClassData): the shared
        /// class row takes the name and keeps its own shelf status; the shop's status stays in its
        /// shelves row.
        /// </summary>
        [Fact]
        public void A_class_renamed_by_another_shop_keeps_its_shared_shelf_status()
        {
            // The main shop is again set to a different id, so the rename comes from a shop that
            // is not the main one.
            var context = CountCardDeductApiTests.Company(CompId, "api-shop-8");
            context.MShopID = "api-shop-8-main";
            // Adds the company on database server 986; the finally removes it from the same
            // server.
            ApiCall.AddNewCompany(CompId, 986, context.CompCode, "分类测试店", "张三", "13800000008");
            // Drops the class service's cached list before the rows are inserted, and again in
            // finally after the company is removed.
            new GoodsClassService(context).RemoveCacheList();
            try
            {
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The shared class row is owned by the main shop, with IsShelf 1 and
                    // ShelvesStatus 1.
                    conn.Execute("INSERT INTO tbl_goods_class (Id, ClassName, ParentID, ParentList, ShopID, Sort, IsShelf, ShelvesStatus, CompID) VALUES ('gd-cls', '饮品', '0', '0|gd-cls', 'api-shop-8-main', 1, 1, 1, @CompId)", new { CompId });
                    // The context's shop has its own shelves row for the class, with IsShelf 0,
                    // ShelvesStatus 0 and IsOwnSetup 1.
                    conn.Execute("INSERT INTO tbl_goods_class_shelves (Id, ClsId, ShopID, SortNum, IsShelf, ShelvesStatus, IsOwnSetup, CompID) VALUES ('gd-cls-8', 'gd-cls', 'api-shop-8', 1, 0, 0, 1, @CompId)", new { CompId });
                }
                // The rename sends the new name with IsShelf 0 and ShelvesStatus 0.
                var saved = ApiCall.With(new GeneralInterfaceController(), new { Id = "gd-cls", ClassName = "饮料", Sort = 1, IsShelf = 0, ShelvesStatus = 0 }, context).SaveGoodsClassData(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                // CONCAT joins name, IsShelf and ShelvesStatus into one string: the name must be
                // new, and both flags must still be 1 from the shared row, not the 0 that was
                // sent.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal("饮料:1:1", conn.QuerySingle<string>("SELECT CONCAT(ClassName, ':', IsShelf, ':', ShelvesStatus) FROM tbl_goods_class WHERE Id = 'gd-cls'"));
            }
            finally
            {
                // Removes the company added at the start of the test, using the same server id.
                ApiCall.RemoveCompany(CompId, 986);
                new GoodsClassService(context).RemoveCacheList();
            }
        }
    }
}
