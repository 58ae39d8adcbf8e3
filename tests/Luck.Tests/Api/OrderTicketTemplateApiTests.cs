/*
 * Seeds the configuration rows, a member, a goods item and one goods order with a single line,
 * then asks GeneralInterfaceController for the order's triplicate print form twice and for its
 * cloud ticket once. Clear deletes the company's rows from every table in Tables and drops the
 * cached system arguments, both before and after the test. Each controller is built by Api, which
 * gives the company context a logged-in user.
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
    /// Printing (GeneralInterfaceController.GetTriplicateDto and OrderTickeyTempalte on luck_test): a goods
    /// order's triplicate form is built again and again from the shop's saved template (each read
    /// of the template must not add a field), and its cloud ticket fills the consignee line of the
    /// default template's bottom.
    /// </summary>
    public class OrderTicketTemplateApiTests
    {
        private const int CompId = 987201;
        /// <summary>
        /// Clear deletes from each of these tables for CompId, so any table a test seeds must be
        /// listed here or its rows will survive into the next run.
        /// </summary>
        private static readonly string[] Tables = { "sys_consume_config", "sys_member_config", "sys_payment_config", "tbl_member_card", "tbl_goods", "tbl_order_log", "tbl_order_detail", "tbl_order_payment", "tbl_shop_print_template" };

        private static void Clear()
        {
            ApiCall.DeleteRows(CompId, Tables);
            // Drops the company's cached system arguments so a later read does not return settings
            // cached from rows that have just been deleted.
            new SysArgumentService(ApiCall.Company(CompId, "api-shop-72")).RemoveCacheList();
        }

        private static GeneralInterfaceController Api(object body)
        {
            var context = ApiCall.Company(CompId, "api-shop-72");
            // The user carries the context's own UID and the test's CompId, so the context and the
            // user agree on the company.
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            return ApiCall.With(new GeneralInterfaceController(), body, context);
        }

        [Fact]
        public void A_goods_order_prints_its_triplicate_form_and_cloud_ticket()
        {
            // Loads the print templates and settings before the first print call; this class calls
            // it inside the test, not in a constructor.
            ConfigureManager.Init();
            Clear();
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                conn.Execute("INSERT INTO sys_consume_config (Id, CompID) VALUES ('t72-c', @CompId)", new { CompId });
                conn.Execute("INSERT INTO sys_member_config (Id, CompID) VALUES ('t72-m', @CompId)", new { CompId });
                // The payment config is a JSON list of code and name pairs; no payment rows are
                // seeded for the order.
                conn.Execute("INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('t72-p', @CompId, '[{\"code\":\"001\",\"name\":\"现金\"}]')", new { CompId });
                conn.Execute("INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, CompID) VALUES ('t72-mem', 'T7201', '赵六', '13900007201', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_goods (Id, GoodsCode, GoodsName, CompID) VALUES ('t72-g', 'T72', '毛巾', @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_order_log (Id, BillCode, OrderType, MemID, TotalMoney, DiscountMoney, TotalNum, Status, IsResting, ShopID, CreateTime, CompID) VALUES ('t72-o', 'XF7201', 2, 't72-mem', 30, 30, 2, 1, 1, 'api-shop-72', 20240105100000, @CompId)", new { CompId });
                conn.Execute("INSERT INTO tbl_order_detail (Id, OrderID, OrderCode, GoodsID, GoodsType, GoodsName, Number, DiscountPrice, TotalMoney, RefundableQty, CompID) VALUES ('t72-d', 't72-o', 'XF7201', 't72-g', 0, '毛巾', 2, 15, 30, 2, @CompId)", new { CompId });
            }
            try
            {
                // Two rounds: if reading the template added a field each time, index 2 of the top
                // section would point to a different field on the second read, and the card-number
                // check would fail there.
                for (int i = 0; i < 2; i++)
                {
                    var form = Api(new { Id = "t72-o" }).GetTriplicateDto(null);
                    Assert.True(form.status == 1, form.code + " " + form.msg);
                    var data = JObject.FromObject(form.data);
                    // 30 is the line's 2 × 15, returned as the string "30".
                    Assert.Equal("30", (string)data["combined"]["SumMoney"]);
                    Assert.Equal("T7201", (string)data["template"]["top"][2]["value"]);
                }

                var ticket = JObject.FromObject(Api(new { OrderID = "t72-o" }).OrderTickeyTempalte(null).data);
                // Only the bottom section is checked, for a field whose key is Name and whose name
                // is the consignee label.
                Assert.Contains(ticket["template"]["bottom"], f => (string)f["key"] == "Name" && (string)f["name"] == "收货人");
            }
            finally
            {
                Clear();
            }
        }
    }
}
