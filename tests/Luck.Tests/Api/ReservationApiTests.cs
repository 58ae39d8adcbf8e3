/*
 * Drives GeneralInterfaceController's reservation actions, and ReservationOrderService directly,
 * against MySQL for one company. The first test seeds a shop, goods, a walk-in card and config
 * rows. It then goes from item to booking rules to booking to cancel, reusing the ids each step
 * returns. The second test seeds a member with balance 100 and two bookings already paid and in
 * status 4. It then checks the balance after repeated cancels and a plain status change. Clean
 * wipes every table in Tables for the company before and after each test.
 */
using System;
using System.Linq;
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
    /// Reservations (GeneralInterfaceController): a service item saved by ReservationItemSave is paged with its
    /// goods' price, the shop's booking rules saved by SaveReservationItemSetting (more than 365
    /// days ahead gets 250301) take tomorrow's bookings: a guest's booking by SaveReservationOrderInfo
    /// is paged and found, and CancelReservationOrder cancels it; a cancel without an id gets
    /// 009904. A booking prepaid from the balance is paid back once when CancelOrder cancels it,
    /// and not at all when its status changes otherwise.
    /// </summary>
    public class ReservationApiTests
    {
        private const int CompId = 981316;
        /// <summary>
        /// Clean splits this list on commas and deletes each table by CompID. A table seeded here
        /// but missing from the list keeps its rows.
        /// </summary>
        private const string Tables = "tbl_member_account,tbl_member_money_log,tbl_shop,tbl_goods,tbl_member_card,tbl_reservation_item,tbl_reservation_settings,tbl_reservation_order,tbl_order_payment,sys_payment_config,sys_consume_config,sys_member_config";

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                foreach (var table in Tables.Split(','))
                    conn.Execute($"DELETE FROM {table} WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void A_guest_books_a_service_item_for_tomorrow_and_cancels_it()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-16");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            // The goods price of 98 is what the item page reports. The payment config holds one
            // payment entry as JSON.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_shop (Id, ShopName, LinkMobile, CompID) VALUES ('api-shop-16', '总店', '0571-16', @CompId);
                    INSERT INTO tbl_goods (Id, GoodsName, GoodsCode, GoodsType, Price, CompID) VALUES ('api16-goods', '足疗', 'G16', 2, 98, @CompId);
                    INSERT INTO tbl_member_card (Id, CardID, CardName, ShopID, CompID) VALUES ('api16-guest', '0000', '散客', 'api-shop-16', @CompId);
                    INSERT INTO sys_payment_config (Id, CompID, PaymentConfig) VALUES ('api16-pay', @CompId, '[{""code"":""001"",""name"":""现金""}]');
                    INSERT INTO sys_consume_config (Id, CompID) VALUES ('api16-consume', @CompId);
                    INSERT INTO sys_member_config (Id, CompID) VALUES ('api16-member', @CompId);", new { CompId });
            // The argument cache is dropped after the config rows are inserted, so the actions
            // read them.
            new SysArgumentService(context).RemoveCacheList();
            // Taken from DateTime.Today, so ResDate below is tomorrow as an eight-digit yyyyMMdd
            // number.
            var tomorrow = DateTime.Today.AddDays(1);
            try
            {
                // No price is sent; the page reads it from the goods row the item points to.
                var saved = ApiCall.With(new GeneralInterfaceController(), new { GoodsID = "api16-goods", GoodsName = "足疗", BillMode = 0, ServiceTimes = 60, AvailableTimes = 1 }, context).ReservationItemSave(null);
                Assert.True(saved.status == 1, saved.code + " " + saved.msg);
                var items = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetReservationItemPage(null).data);
                var item = Assert.Single(items["list"]);
                Assert.Equal(98m, (decimal)item["Price"]);
                string itemId = (string)item["Id"];

                // The settings Id comes from GetItemSettingModel, even though none was seeded.
                // Both saves below use that Id.
                string settingsId = (string)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { }, context).GetItemSettingModel().data)["Id"];
                // 400 days ahead is past the 365-day limit.
                Assert.Equal("250301", ApiCall.With(new GeneralInterfaceController(), new { Id = settingsId, WithMostAdvanceDays = 400 }, context).SaveReservationItemSetting(null).code);
                // Seven entries, one per weekday name, each open 09:00–21:00 with IsEnable 0.
                var days = new[] { "周一", "周二", "周三", "周四", "周五", "周六", "周日" }.Select(d => new { IsEnable = 0, Cycle = d, StartTime = "09:00", EndTime = "21:00" });
                // WithMostAdvanceDays 7 keeps tomorrow within the booking window.
                var rules = ApiCall.With(new GeneralInterfaceController(), new { Id = settingsId, WithMostAdvanceDays = 7, IsAllowCancelAfterPay = 1, TimeInterval = 30, ReservationTimeList = days }, context).SaveReservationItemSetting(null);
                Assert.True(rules.status == 1, rules.code + " " + rules.msg);

                // The 10:00-11:00 slot falls inside the 09:00–21:00 hours saved above.
                var booking = new { ProjectID = itemId, GoodsName = "足疗", Mobile = "13900000016", CustomerName = "王五", TimeSlot = "10:00-11:00", ResDate = long.Parse(tomorrow.ToString("yyyyMMdd")), CustomerNum = 1, Source = 1 };
                var booked = ApiCall.With(new GeneralInterfaceController(), booking, context).SaveReservationOrderInfo(null);
                Assert.True(booked.status == 1, booked.code + " " + booked.msg);
                // The save returns the id under ID, while the page rows use Id.
                string orderId = (string)JObject.FromObject(booked.data)["ID"];

                var orders = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = "1", Rows = "10" }, context).GetReservationOrderPage(null).data);
                var order = Assert.Single(orders["list"]);
                Assert.Equal(orderId, (string)order["Id"]);
                Assert.Equal("王五", (string)order["CustomerName"]);
                // A fresh booking has status 0.
                Assert.Equal(0, (int)order["Status"]);
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { Id = orderId }, context).FindReservationOrderInfo(null).status);

                // The call without an id comes before the real cancel, so the booking is still
                // there to cancel.
                Assert.Equal("009904", ApiCall.With(new GeneralInterfaceController(), new { }, context).CancelReservationOrder(null).code);
                var cancelled = ApiCall.With(new GeneralInterfaceController(), new { Id = orderId }, context).CancelReservationOrder(null);
                Assert.True(cancelled.status == 1, cancelled.code + " " + cancelled.msg);
                // The check is only that the stored status has moved off 0, not that it has a
                // particular value.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.NotEqual(0, conn.ExecuteScalar<int>("SELECT Status FROM tbl_reservation_order WHERE Id=@orderId", new { orderId }));
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void A_prepaid_booking_is_paid_back_once_on_its_cancel_only()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-16");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            // The account starts at 100. Both bookings cost 30, share payment type 2 and status 4,
            // and the shop's settings allow a cancel after payment.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_member_card (Id, CardID, CardName, ShopID, CompID) VALUES ('api16-mem', 'M16', '会员', 'api-shop-16', @CompId);
                    INSERT INTO tbl_member_account (Id, MemID, Money, CompID) VALUES ('api16-acc', 'api16-mem', 100, @CompId);
                    INSERT INTO tbl_reservation_settings (Id, ShopID, IsAllowCancelAfterPay, CompID) VALUES ('api16-rs', 'api-shop-16', 1, @CompId);
                    INSERT INTO tbl_reservation_order (Id, BillCode, MemID, TotalMoney, PaymentType, Status, ShopID, TimeSlot, ResDate, CompID) VALUES
                        ('api16-paid', 'YY16-1', 'api16-mem', 30, 2, 4, 'api-shop-16', '10:00-11:00', 20991231, @CompId),
                        ('api16-kept', 'YY16-2', 'api16-mem', 30, 2, 4, 'api-shop-16', '10:00-11:00', 20991231, @CompId);", new { CompId });
            // The cache is dropped after the orders are inserted so the service reads them.
            new ReservationOrderService(context).RemoveCacheList();
            try
            {
                // The same booking is cancelled twice, and both calls must succeed.
                for (int i = 0; i < 2; i++)
                {
                    var cancelled = ApiCall.With(new GeneralInterfaceController(), new { id = "api16-paid" }, context).CancelOrder(null);
                    Assert.True(cancelled.status == 1, cancelled.code + " " + cancelled.msg);
                }
                // The other booking's status is changed directly, not cancelled.
                Assert.Equal(1, new ReservationOrderService(context).UpdateStatus(new Luck.Garvetra.DTO.ReservationOrderStatus { Id = "api16-kept", Status = 1 }).status);
                // 100 plus one refund of 30 gives 130. A second refund would give 160, and a
                // refund on the kept booking would add 30 more.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    Assert.Equal(130m, conn.ExecuteScalar<decimal>("SELECT Money FROM tbl_member_account WHERE Id='api16-acc'"));
            }
            finally
            {
                Clean();
                // The cache is dropped after the rows are deleted, so no cached orders outlive
                // them.
                new ReservationOrderService(context).RemoveCacheList();
            }
        }
    }
}
