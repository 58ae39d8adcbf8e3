/*
 * Integration tests that put module rows into the server database and a role row into the business
 * database, then call MasterRoleService.GetRolePermissionsByClient with several role ids and
 * client types. Clean runs before each test and again in its finally block. It deletes the rows
 * this class writes, keyed by the fixed system type, version and company. It also flushes the
 * module cache for that system type and version, so the service reads the rows as they now stand.
 * Context builds the work context the service reads; only the role id and client type change
 * between calls.
 */
using System.Configuration;
using Dapper;
using Luck.Garvetra.Application;
using Luck.Garvetra.Data.Enums;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.App.Hub
{
    /// <summary>
    /// The permission codes the token filter puts in the work context on every request
    /// (MasterRoleService.GetRolePermissionsByClient): the modules of the company's system type and
    /// version for the caller's client type, cut down to the codes stored on the role for that
    /// client (PC, H5 or app), all of them for the admin role, none for a role the company lacks. Modules in luck_server, the role in
    /// luck_test.
    /// </summary>
    public class RolePermissionTests
    {
        /// <summary>
        /// Clean deletes every row carrying these values, so any other data that used this company,
        /// system type or version would be wiped as well.
        /// </summary>
        private const int CompId = 980411;
        private const int SystemType = 97;
        private const int Version = 9701;
        private const string RoleId = "hub-role-1";

        private static string Business()
        {
            // The business connection string comes from the app config under GarvetraDbContext. It
            // is used for the role table and for all three connect strings of the context.
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        private static MySqlConnection Server()
        {
            // Returns a new, unopened connection; Dapper opens a closed connection for each call
            // it makes.
            return new MySqlConnection(ConfigurationManager.ConnectionStrings["ServerDbContext"].ConnectionString);
        }

        private static ChainWorkContext Context(string roleId, ClientTypeEnum client)
        {
            // All three connect strings point at the business database, and AgentTag is empty.
            return new ChainWorkContext
            {
                CompID = CompId, CompCode = "HUBROLE", ShopID = "hub-shop", RoleID = roleId, ClientType = client,
                SystemType = SystemType, VersionType = Version, AgentTag = "",
                ConnectString = Business(), ReadConnectString = Business(), LogConnectString = Business()
            };
        }

        private static void Clean()
        {
            using (var conn = Server())
            {
                // Version links and modules are cleared by this class's version and system type,
                // so each test starts with no modules at all.
                conn.Execute("DELETE FROM tbl_v8_version_module WHERE VersionId=@Version", new { Version });
                conn.Execute("DELETE FROM tbl_v8_module WHERE SystemType=@SystemType", new { SystemType });
            }
            using (var conn = new MySqlConnection(Business()))
            {
                // Removes every role of the test company, so a role left by an earlier failed run
                // cannot answer a lookup.
                conn.Execute("DELETE FROM tbl_user_role WHERE CompID=@CompId", new { CompId });
            }
            // Drops the cached module list for this system type and version, so the next lookup
            // reads the table rather than modules from before the inserts or deletes.
            new SoftModuleService().FlushCache(SystemType.ToString(), Version.ToString());
        }

        [Fact]
        public void A_role_gets_the_modules_of_its_client_that_are_stored_on_it_and_admin_gets_them_all()
        {
            // Cleaning first as well as in finally means rows left by an aborted run cannot change
            // the counts.
            Clean();
            try
            {
                using (var conn = Server())
                {
                    // LAST_INSERT_ID returns the new module's id, which ExecuteScalar reads so the
                    // module can be linked to the version.
                    const string module = "INSERT INTO tbl_v8_module (ModuleType, SystemType, State, ParentId, Permissions, ClientType) VALUES (0, @SystemType, @State, 0, @Permissions, @Client); SELECT LAST_INSERT_ID();";
                    // There are two live PC modules, one PC module with State 0, one H5 module and
                    // one app module, with Client values 0, 1 and 2.
                    foreach (var m in new[]
                    {
                        new { Permissions = "goods.manager", Client = 0, State = 1 },
                        new { Permissions = "member.manager", Client = 0, State = 1 },
                        new { Permissions = "report.center", Client = 0, State = 0 },
                        new { Permissions = "h5.cashier", Client = 1, State = 1 },
                        new { Permissions = "app.cashier", Client = 2, State = 1 }
                    })
                    {
                        var id = conn.ExecuteScalar<int>(module, new { SystemType, m.State, m.Permissions, m.Client });
                        conn.Execute("INSERT INTO tbl_v8_version_module (VersionId, ModuleId) VALUES (@Version, @id)", new { Version, id });
                    }
                }
                using (var conn = new MySqlConnection(Business()))
                {
                    // The role stores the PC codes member.manager and report.center, no H5 code,
                    // and the app code app.cashier.
                    conn.Execute("INSERT INTO tbl_user_role (Id, RoleName, PCPermissions, ClientPermissions, AppPermissions, ShopID, CompID, CreateTime) VALUES (@RoleId, '收银员', 'member.manager,report.center', '', 'app.cashier', 'hub-shop', @CompId, 20240101000000)", new { RoleId, CompId });
                }

                // The live PC modules are goods.manager and member.manager, and the role's PC list
                // keeps only member.manager. report.center is stored on the role, but its module
                // has State 0, so it is dropped.
                Assert.Equal(new[] { "member.manager" }, new MasterRoleService(Context(RoleId, ClientTypeEnum.ShopDesk)).GetRolePermissionsByClient());
                // The only app module is app.cashier, and the role stores it.
                Assert.Equal(new[] { "app.cashier" }, new MasterRoleService(Context(RoleId, ClientTypeEnum.MobieApp)).GetRolePermissionsByClient());
                // An H5 module exists, but ClientPermissions is empty, so the role gets nothing on
                // that client.
                Assert.Empty(new MasterRoleService(Context(RoleId, ClientTypeEnum.MobieWeiXin)).GetRolePermissionsByClient());
                // The admin role gets every live PC module without any stored codes, still leaving
                // out the State 0 module, in the order shown.
                Assert.Equal(new[] { "goods.manager", "member.manager" }, new MasterRoleService(Context("admin", ClientTypeEnum.ShopDesk)).GetRolePermissionsByClient());
                // A null role id yields an empty list rather than all modules.
                Assert.Empty(new MasterRoleService(Context(null, ClientTypeEnum.ShopDesk)).GetRolePermissionsByClient());
            }
            finally
            {
                Clean();
            }
        }

        [Fact]
        public void A_role_that_the_company_does_not_have_gets_no_module()
        {
            Clean();
            try
            {
                using (var conn = Server())
                {
                    // This test has one live PC module and no role rows, because Clean removed all
                    // of the company's roles.
                    var id = conn.ExecuteScalar<int>("INSERT INTO tbl_v8_module (ModuleType, SystemType, State, ParentId, Permissions, ClientType) VALUES (0, @SystemType, 1, 0, 'goods.manager', 0); SELECT LAST_INSERT_ID();", new { SystemType });
                    conn.Execute("INSERT INTO tbl_v8_version_module (VersionId, ModuleId) VALUES (@Version, @id)", new { Version, id });
                }
                // The module exists, but the role id is not in the table, so the list is empty.
                Assert.Empty(new MasterRoleService(Context("hub-role-gone", ClientTypeEnum.ShopDesk)).GetRolePermissionsByClient());
            }
            finally
            {
                Clean();
            }
        }
    }
}
