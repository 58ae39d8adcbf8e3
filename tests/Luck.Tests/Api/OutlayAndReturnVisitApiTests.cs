/*
 * Runs GeneralInterfaceController's expense and return-visit actions against the MySQL business
 * database for one test company. Each action is called through ApiCall.With, with an anonymous
 * object as the request body and the company context. Ids the actions generate are read back
 * either from the tables or from the list pages. Each test calls Clean before seeding and again in
 * finally, so rows from a failed run do not reach the next run. After seeding, the service caches
 * are dropped so the services read the new rows.
 */
using System;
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
    /// Expenses and return visits (GeneralInterfaceController): an expense logged by AddOutLaLog is read
    /// back with its category's name by GetOutLayLog and deleted; a return visit added by
    /// AddReturnVisit is found by name in GetReturnVisitList and GetQyReturnVisitList and deleted
    /// (an unknown id gets 009903); a visit dated before today gets 990120 and a next visit not
    /// after it 990121. Each visit is listed once, at its own earliest next visit, even when
    /// another visit's earliest next visit is the time of one of its later items.
    /// </summary>
    public class OutlayAndReturnVisitApiTests
    {
        /// <summary>
        /// Every seeded row and every delete in Clean is keyed by this company id.
        /// </summary>
        private const int CompId = 981325;

        /// <summary>
        /// One batch removes the company's categories, expense logs, visits and visit items.
        /// Because the second test never inserts categories or logs, it works with the same Clean.
        /// </summary>
        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_outlay_cate WHERE CompID=@CompId; DELETE FROM tbl_outlay_log WHERE CompID=@CompId; DELETE FROM tbl_return_visit WHERE CompID=@CompId; DELETE FROM tbl_returnvisit_item WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void An_expense_and_a_return_visit_are_logged_read_and_deleted()
        {
            // Init is called before ApiCall.Company and ApiCall.Business are used.
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-25");
            // Gives the actions an operator whose UID and CompID match the context.
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("INSERT INTO tbl_outlay_cate (Id, Name, Icon, ParentId, ShopID, CompID) VALUES ('api25-rent', '房租', 'rent.png', '', 'api-shop-25', @CompId)", new { CompId });
            // The caches are dropped after the category insert so the services read the new
            // category and not a list cached earlier.
            new OutlayCateService(context).RemoveCacheList();
            new OutlayLogService(context).RemoveCacheList();
            try
            {
                // Date is sent as a yyyyMMdd number and Money as the whole number 3000, which is
                // read back as 3000m.
                var added = ApiCall.With(new GeneralInterfaceController(), new { CateId = "api25-rent", Money = 3000, Date = 20240101, Remark = "一月" }, context).AddOutLaLog(null);
                Assert.True(added.status == 1, added.code + " " + added.msg);
                string outlayId;
                // Clean left only this log for CompId, so ExecuteScalar returns the id AddOutLaLog
                // just made.
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    outlayId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_outlay_log WHERE CompID=@CompId", new { CompId });
                var outlay = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = outlayId }, context).GetOutLayLog(null).data);
                Assert.Equal("房租", (string)outlay["CateName"]);
                Assert.Equal(3000m, (decimal)outlay["Money"]);
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { Id = outlayId }, context).DeleteOutLayLog(null).status);
                // After the delete, GetOutLayLog still returns a data object, but its Id is null.
                Assert.Null((string)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Id = outlayId }, context).GetOutLayLog(null).data)["Id"]);

                // One hour ahead keeps the visit from being before today, even near midnight. The
                // next visit two days ahead lies after it.
                var time = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss");
                var next = DateTime.Now.AddDays(2).ToString("yyyy-MM-dd HH:mm:ss");
                var visit = ApiCall.With(new GeneralInterfaceController(), new { Name = "李四", Phone = "13900000025", Classify = 1, Content = "首次回访", TimeDate = time, NextTimeDate = next }, context).AddReturnVisit(null);
                Assert.True(visit.status == 1, visit.code + " " + visit.msg);
                // Key filters by name, so the count is 1 only if this single visit matches.
                var page = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = 1, Rows = 10, Key = "李四" }, context).GetReturnVisitList(null).data);
                Assert.Equal(1, (int)page["count"]);
                Assert.Equal("首次回访", (string)page["result"][0]["Content"]);
                // The id is taken from the list row and used for the delete below.
                string visitId = (string)page["result"][0]["ReturnVisitId"];
                // This list reports its size as total rather than count.
                var qy = JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = 1, Rows = 10, Key = "李四" }, context).GetQyReturnVisitList(null).data);
                Assert.Equal(1, (int)qy["total"]);

                // The date check is what this call exercises, so Phone and Content are left out.
                var past = ApiCall.With(new GeneralInterfaceController(), new { Name = "李四", Classify = 1, TimeDate = "2020-01-01 00:00:00", NextTimeDate = next }, context).AddReturnVisit(null);
                Assert.Equal("990120", past.code);
                Assert.Equal("回访时间不能早于今天", past.msg);
                // TimeDate equal to NextTimeDate means the next visit is not after the visit.
                Assert.Equal("990121", ApiCall.With(new GeneralInterfaceController(), new { Name = "李四", Classify = 1, TimeDate = next, NextTimeDate = next }, context).AddReturnVisit(null).code);

                Assert.Equal("009903", ApiCall.With(new GeneralInterfaceController(), new { Id = "no-such-visit" }, context).DeleteReturnVisit(null).code);
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { Id = visitId }, context).DeleteReturnVisit(null).status);
                // The list has no Key and a count of 0. This shows the delete worked and that the
                // two refused adds stored nothing.
                Assert.Equal(0, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = 1, Rows = 10 }, context).GetReturnVisitList(null).data)["count"]);
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void Each_visit_is_listed_once_at_its_earliest_next_visit()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-25");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            try
            {
                // second and third are fixed at 10:00 on days +2 and +3, so they differ and are
                // ordered.
                var time = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss");
                var second = DateTime.Now.AddDays(2).ToString("yyyy-MM-dd 10:00:00");
                var third = DateTime.Now.AddDays(3).ToString("yyyy-MM-dd 10:00:00");
                // Each visit's earliest next visit is different: 王五 at second, 赵六 at third.
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { Name = "王五", Classify = 1, TimeDate = time, NextTimeDate = second }, context).AddReturnVisit(null).status);
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { Name = "赵六", Classify = 1, TimeDate = time, NextTimeDate = third }, context).AddReturnVisit(null).status);
                string visitId;
                using (var conn = new MySqlConnection(ApiCall.Business()))
                    visitId = conn.ExecuteScalar<string>("SELECT Id FROM tbl_return_visit WHERE CompID=@CompId AND Name='王五'", new { CompId });
                // An item is appended to 王五's visit with its next visit at third, the same time as
                // 赵六's earliest next visit.
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { ReturnVisitId = visitId, Classify = 1, TimeDate = time, NextTimeDate = third }, context).AppendInfo(null).status);

                // A count of 2 means 王五 shows once, at second, and is not listed a second time at
                // third next to 赵六.
                Assert.Equal(2, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = 1, Rows = 10 }, context).GetReturnVisitList(null).data)["count"]);
                Assert.Equal(2, (int)JObject.FromObject(ApiCall.With(new GeneralInterfaceController(), new { Page = 1, Rows = 10 }, context).GetQyReturnVisitList(null).data)["total"]);
            }
            finally
            {
                Clean();
            }
        }
    }
}
