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
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            try
            {
                I18n.Init();
            }
            finally
            {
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
            using (var conn = new MySqlConnection(Business()))
                foreach (var table in tables)
                    conn.Execute("DELETE FROM " + table + " WHERE CompID = @compId", new { compId });
        }

        public static ChainWorkContext Company(int compId, string shopId)
        {
            var db = Business();
            return new ChainWorkContext { CompID = compId, CompCode = "api" + compId, ShopID = shopId, MShopID = shopId, UID = "api-master", UserName = "api", ConnectString = db, ReadConnectString = db, LogConnectString = db, ReadLogConnectString = db };
        }

        public static T With<T>(T controller, object body, ChainWorkContext context) where T : ApiController
        {
            controller.Request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/GeneralInterface/x");
            controller.Request.Properties["ApiActionParameters"] = body as string ?? JsonConvert.SerializeObject(body);
            controller.Request.Properties["ApiWorkContext"] = context;
            return controller;
        }
    }
}
