/*
 * Checks the buy-in path of the inventory service. The test clears this company's rows and the
 * supplier cache, applies the company settings, and seeds one supplier, two goods and a stock row
 * for the first goods only. It then calls StockIn once with an unknown supplier and once with the
 * seeded one, and reads the stock rows and the order back. Cleanup runs again in finally.
 */
using System.Collections.Generic;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.DTO;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Stock
{
    /// <summary>
    /// Goods bought in from a supplier (InventoryService.StockIn as GoodsStockIn calls it, on
    /// luck_test): each goods' stock grows by what came in at a cost averaged over the old and the
    /// new goods, a goods without stock in the shop gets it at the price paid, and the bill holds the
    /// totals; an unknown supplier is refused.
    /// </summary>
    public class StockInTests
    {
        private const int CompId = 982120;
        private const string ShopId = "at-si-shop";

        private static void Clear()
        {
            AppCompany.Clear(CompId, "tbl_supplier", "tbl_goods", "tbl_goods_stock", "tbl_goods_stock_change_log", "tbl_inventory_order", "tbl_inventory_order_detail");
            // Once the rows are gone, the supplier service's cached list for this company and shop
            // is dropped as well.
            new SupplierInfoService(ApiCall.Company(CompId, ShopId)).RemoveCacheList();
        }

        [Fact]
        public void Stock_grows_at_the_averaged_cost_and_an_unknown_supplier_is_refused()
        {
            Clear();
            AppCompany.Settings(CompId);
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO tbl_supplier (Id, Name, ShopID, IsDelete, CompID) VALUES ('at-si-sup', '批发商', @ShopId, 0, @CompId)", new { ShopId, CompId });
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, ShopID, IsDelete, CompID) VALUES ('at-si-g1', 'SI1', '可乐', @ShopId, 0, @CompId), ('at-si-g2', 'SI2', '雪碧', @ShopId, 0, @CompId)", new { ShopId, CompId });
                // The first goods starts at 10 in stock at an average cost of 2. The second goods
                // has no stock row.
                conn.Execute("INSERT INTO tbl_goods_stock (Id, GoodsID, GoodsCode, GoodsName, StockNum, AveragePrice, ShopID, CompID) VALUES ('at-si-s1', 'at-si-g1', 'SI1', '可乐', 10, 2, @ShopId, @CompId)", new { ShopId, CompId });
            }
            try
            {
                var context = AppCompany.Context(CompId, ShopId);
                var goods = new List<StockInGoodListDto>
                {
                    new StockInGoodListDto { Id = "at-si-g1", GoodsCode = "SI1", GoodsName = "可乐", Qty = 10, Price = 4, Money = 40 },
                    new StockInGoodListDto { Id = "at-si-g2", GoodsCode = "SI2", GoodsName = "雪碧", Qty = 5, Price = 6, Money = 30 }
                };
                // The unknown supplier is refused with this code before anything is written. The
                // stock below ends at 20, not 30, and QuerySingle on the order table would throw
                // on a second order.
                Assert.Equal("230101", new InventoryService(context).StockIn(new StockInDto { SupplierNo = "at-si-none", Remark = "x" }, goods).code);
                var result = new InventoryService(context).StockIn(new StockInDto { SupplierNo = "at-si-sup", Remark = System.Guid.NewGuid().ToString("N") }, goods);
                Assert.Equal(1, result.status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var old = conn.QuerySingle("SELECT StockNum, AveragePrice FROM tbl_goods_stock WHERE Id = 'at-si-s1'");
                    // The average is weighted by quantity: (10 × 2 + 10 × 4) / (10 + 10) = 60 / 20
                    // = 3.
                    Assert.Equal(new[] { 20m, 3m }, new decimal[] { old.StockNum, old.AveragePrice });
                    var added = conn.QuerySingle("SELECT StockNum, AveragePrice FROM tbl_goods_stock WHERE CompID = @CompId AND GoodsID = 'at-si-g2'", new { CompId });
                    // With no earlier stock, the new row takes the 5 bought at the price paid, 6.
                    Assert.Equal(new[] { 5m, 6m }, new decimal[] { added.StockNum, added.AveragePrice });
                    var bill = conn.QuerySingle("SELECT TotalMoney, Number, SupplierID FROM tbl_inventory_order WHERE CompID = @CompId", new { CompId });
                    // The bill totals its lines: money 40 + 30 = 70 and quantity 10 + 5 = 15.
                    Assert.Equal(new[] { 70m, 15m }, new decimal[] { bill.TotalMoney, bill.Number });
                    Assert.Equal("at-si-sup", (string)bill.SupplierID);
                }
            }
            finally
            {
                Clear();
            }
        }
    }
}
