/*
 * Builds controllers as the token attribute would hand them a request, with every connection
 * string of a test company pointing at the GarvetraDbContext database. It also creates and removes
 * company rows in both the server database (NakemanageDbContext) and that business database. The
 * static constructor runs once, before any member is first used, to load the reply texts. Tests
 * call Company to get a context, then With to attach a body and that context, then invoke the
 * action on the returned controller.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Web.Http;
using Dapper;
using MySql.Data.MySqlClient;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using Newtonsoft.Json;

namespace Luck.Tests.Api
{
    /// <summary>
    /// A controller as WebApiTokenAttribute hands it a request: the body text under
    /// "ApiActionParameters" and the caller's company (luck_test) under "ApiWorkContext".
    /// </summary>
    internal static class ApiCall
    {
        /// <summary>The reply texts, loaded as the API's start loads them (Lan\ under the application path).</summary>
        static ApiCall()
        {
            ConfigurationManager.AppSettings.Get("TokenSecret");
            // Under the test runner there is no hosted application path, so ".appPath" is pointed
            // at the test output directory with a trailing "/" just for the duration of I18n.Init.
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            try
            {
                I18n.Init();
            }
            finally
            {
                // The path is reset in finally, so it is cleared even when Init throws.
                AppDomain.CurrentDomain.SetData(".appPath", null);
            }
        }

        public static string Business()
        {
            return ConfigurationManager.ConnectionStrings["GarvetraDbContext"].ConnectionString;
        }

        /// <summary>Deletes the company's rows of the tables named.</summary>
        public static void DeleteRows(int compId, string[] tables)
        {
            // All deletes share one connection. A listed table that has no CompID column makes
            // Execute throw, and the remaining tables are then left untouched.
            using (var conn = new MySqlConnection(Business()))
                foreach (var table in tables)
                    conn.Execute("DELETE FROM " + table + " WHERE CompID = @compId", new { compId });
        }

        /// <summary>
        /// A company waiting for its initialisation (CompStatus 0) in the server database, on a
        /// database-server row of its own that points at luck_test.
        /// </summary>
        public static void AddNewCompany(int compId, int dbServerId, string code, string name, string linkName, string linkMobile)
        {
            // Removing the company first lets a rerun insert the same Ids without hitting
            // duplicate keys.
            RemoveCompany(compId, dbServerId);
            using (var server = new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
            {
                // All four connection fields of this database-server row point at the same local
                // luck_test database.
                server.Execute(@"INSERT INTO tbl_v8_database (Id, ServerName, IsDelete, IsCustomized, DbInfo, ReadDbInfo, LogDbInfo, ReadLogDbInfo)
                    VALUES (@dbServerId, 'test', 0, 1, '127.0.0.1※3306※root※※luck_test', '127.0.0.1※3306※root※※luck_test', '127.0.0.1※3306※root※※luck_test', '127.0.0.1※3306※root※※luck_test')", new { dbServerId });
                // EndTime uses the yyyyMMddHHmmss number form and lies at the very end of 2099.
                server.Execute(@"INSERT INTO tbl_complist (Id, CompCode, CompName, SystemType, DBServerID, CompStatus, State, VersionType, LinkName, LinkMobile, EndTime)
                    VALUES (@compId, @code, @name, 3, @dbServerId, 0, 1, 0, @linkName, @linkMobile, 20991231235959)", new { compId, dbServerId, code, name, linkName, linkMobile });
            }
        }

        /// <summary>The company's server rows and every row of it in luck_test.</summary>
        public static void RemoveCompany(int compId, int dbServerId)
        {
            using (var server = new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
                server.Execute("DELETE FROM tbl_complist WHERE Id=@compId; DELETE FROM tbl_v8_database WHERE Id=@dbServerId", new { compId, dbServerId });
            // Queries every base table of the current database that has a CompID column (views are
            // excluded), then deletes this company's rows from each. Each name is wrapped in
            // backticks.
            using (var business = new MySqlConnection(Business()))
                foreach (var table in business.Query<string>("SELECT c.TABLE_NAME FROM information_schema.COLUMNS c JOIN information_schema.TABLES t ON t.TABLE_SCHEMA=c.TABLE_SCHEMA AND t.TABLE_NAME=c.TABLE_NAME WHERE c.TABLE_SCHEMA=DATABASE() AND c.COLUMN_NAME='CompID' AND t.TABLE_TYPE='BASE TABLE'"))
                    business.Execute($"DELETE FROM `{table}` WHERE CompID=@compId", new { compId });
        }

        public static ChainWorkContext Company(int compId, string shopId)
        {
            var db = Business();
            // The same business connection string is used for all four connections, and the shop
            // id serves as both ShopID and MShopID.
            return new ChainWorkContext { CompID = compId, CompCode = "api" + compId, ShopID = shopId, MShopID = shopId, UID = "api-master", UserName = "api", ConnectString = db, ReadConnectString = db, LogConnectString = db, ReadLogConnectString = db };
        }

        public static T With<T>(T controller, object body, ChainWorkContext context) where T : ApiController
        {
            // The URL is fixed; actions read their input from the request properties set below,
            // not from the URL.
            controller.Request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/GeneralInterface/x");
            // A string body is passed unchanged, which lets tests send raw JSON with numbers. Any
            // other object is serialised by Json.NET, for example new { Page = "1" } becomes
            // {"Page":"1"}.
            controller.Request.Properties["ApiActionParameters"] = body as string ?? JsonConvert.SerializeObject(body);
            controller.Request.Properties["ApiWorkContext"] = context;
            // The same controller is returned so the action can be called directly on the result.
            return controller;
        }
    }
}
