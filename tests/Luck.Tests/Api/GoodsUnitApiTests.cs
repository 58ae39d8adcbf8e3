/*
 * Runs the unit calls of GeneralInterfaceController for one company and checks the results through
 * VIPGoodsUnitService and the tbl_goods_unit_log row. The first AddUnit leaves the company with
 * the shared units plus its own, and a repeated name is refused by message. EditUnit and
 * EditUnitList then change the row. Two DeleteUnit calls show the second one refused and the unit
 * gone from the list. Rows are deleted before and after the test; the service's cached list is
 * cleared only before it.
 */
using System.Linq;
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// The goods catalogue's units (GeneralInterfaceController): the company's first AddUnit copies the shared
    /// units before adding its own, a second unit of the same name is refused, EditUnit renames
    /// it, EditUnitList switches it off and DeleteUnit removes it once (the second delete is
    /// refused).
    /// </summary>
    public class GoodsUnitApiTests
    {
        private const int CompId = 981308;

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("DELETE FROM tbl_goods_unit_log WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void A_custom_unit_is_added_once_renamed_switched_off_and_deleted()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-8");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            // The cached list is cleared after the rows, so GetListAll cannot return a list cached
            // from an earlier run.
            new VIPGoodsUnitService(context).RemoveCacheList();
            try
            {
                var added = ApiCall.With(new GeneralInterfaceController(), new { UnitName = "盒装", Sort = 1 }, context).AddUnit(null);
                Assert.True(added.status == 1, added.msg);
                // The expected count is the shared units plus the one added: with, say, 10 shared
                // units the company lists 11.
                var shared = new Luck.Server.Application.GoodsUnitService().GetAll(false).Count;
                var units = new VIPGoodsUnitService(context).GetListAll();
                Assert.Equal(shared + 1, units.Count);
                var unit = units.Single(p => p.UnitName == "盒装");
                Assert.Equal(8888, unit.UnitID);
                Assert.Equal("该单位已存在", ApiCall.With(new GeneralInterfaceController(), new { UnitName = "盒装", Sort = 2 }, context).AddUnit(null).msg);

                // The listed unit object, renamed, is sent whole as EditUnit's body, so its Id
                // selects the row to change.
                unit.UnitName = "箱装";
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), unit, context).EditUnit(null).status);
                // EditUnitList takes the ids as strings in UnitList; the row read below checks
                // that the new name and IsEnable 1 are stored.
                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { UnitList = new[] { unit.Id.ToString() }, IsEnable = 1 }, context).EditUnitList(null).status);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    var row = conn.QuerySingle("SELECT UnitName, IsEnable FROM tbl_goods_unit_log WHERE Id=@Id", new { unit.Id });
                    Assert.Equal("箱装", (string)row.UnitName);
                    Assert.Equal(1, (int)row.IsEnable);
                }

                Assert.Equal(1, ApiCall.With(new GeneralInterfaceController(), new { unit.Id }, context).DeleteUnit(null).status);
                var again = ApiCall.With(new GeneralInterfaceController(), new { unit.Id }, context).DeleteUnit(null);
                Assert.Equal(0, again.status);
                Assert.Equal("该单位已删除", again.msg);
                Assert.DoesNotContain(new VIPGoodsUnitService(context).GetListAll(), p => p.Id == unit.Id);
            }
            finally
            {
                Clean();
            }
        }
    }
}
