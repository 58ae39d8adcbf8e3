/*
 * Runs registration end to end: texts a validation code to a random mobile, checks that the text
 * StandIns kept matches the cached code, registers through the management center, then runs one
 * ChainInitWorker pass and checks the company and its business data. The finally block deletes
 * every row keyed by the company id in the business database's base tables, plus the tbl_complist
 * row and the cache entries, so a rerun starts clean.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Dapper;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.WindowsService;
using Luck.Server.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Xunit;

namespace Luck.Tests.Stubs
{
    /// <summary>
    /// Registration as the API's RegCompSendCode and RegCompInfo (GeneralInterfaceController) run it: the code texted
    /// through DbServerService (Luck.Garvetra.SMS's queue, the SMS gateway stand-in), then the management-center
    /// stand-in, which opens the company (CompService.OpenCompInfo); the API's ChainInitWorker
    /// then initialises its business data.
    /// </summary>
    public class RegistrationTests
    {
        /// <summary>RegCompInfo's call to the management center, with the parameters it sends.</summary>
        private static ToResultJson Register(string mobile)
        {
            // Only the mobile differs between calls. YZCode and AgentAccount are sent empty.
            var param = new Dictionary<string, string> { ["CompName"] = "注册测试店", ["Mobiles"] = mobile, ["YZCode"] = "", ["SystemType"] = "3", ["AgentAccount"] = "", ["RegSource"] = "5", ["AgentTag"] = "luck" };
            var url = Configs.AppSettingsValue("WelrelixManageCenterAPIUrl", "") + "/api/RegComp/RegCompInfo";
            // The timeout is 3600000 ms, an hour. The reply is read as UTF-8 and parsed into
            // ToResultJson.
            using (var reader = new StreamReader(HttpWebResponseUtility.CreatePostHttpResponseByJson(url, JsonConvert.SerializeObject(param), 3600000, null, Encoding.UTF8, null).GetResponseStream(), Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<ToResultJson>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// CreateTime and ExpiryAt are stored as yyyyMMddHHmmss numbers; for example,
        /// 20240101120000 parses to noon on 1 January 2024.
        /// </summary>
        private static DateTime Time(long value) => DateTime.ParseExact(value.ToString(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

        [Fact]
        public void A_company_registered_with_the_texted_code_gets_a_fourteen_day_trial_and_its_starting_data()
        {
            StandIns.Use();
            // "137" plus eight digits makes an 11-digit mobile. It is random so that repeated runs
            // rarely collide with a company left behind.
            var mobile = "137" + new Random().Next(10000000, 99999999);
            // Outside a web request the caller's address is empty: its five codes a day are the tests' own.
            LuckCache.CacheInstance.Remove("validationcodeip:");
            try
            {
                // The code is cached under "validationcode:" plus the mobile, which the assertion
                // two lines down reads back.
                Assert.Equal(1, new DbServerService().SendSmsValidationCode(mobile, "您账号注册验证码为：" + VerifyHelper.CreateValidateCode(4), "云帆信息").status);
                // Takes the four digits from the kept text. If nothing was kept the result is an
                // empty string, which then fails the next assertion.
                var texted = Regex.Match((string)StandIns.Find("sms", mobile)?["fields"]?["content"] ?? "", @"验证码为：(\d{4})【云帆信息】").Groups[1].Value;
                Assert.Equal(LuckCache.CacheInstance.Get<ValidationCodeModel>("validationcode:" + mobile).Code, texted);

                Assert.Equal(1, Register(mobile).status);
                // the stand-in only opens the company; ChainInitWorker's pass initialises it
                Assert.Equal(0, new CompService().RefreshCompInfoByCode(mobile).CompStatus);
                ConfigureManager.Init();
                ChainInitWorker.RunOnce();
                var comp = new CompService().RefreshCompInfoByCode(mobile);
                Assert.Equal("注册测试店", comp.CompName);
                Assert.Equal(1, comp.State);
                Assert.Equal(1, comp.CompStatus);
                // Fourteen days is 1,209,600 seconds. The one-second range allows the two stored
                // times to fall either side of a second boundary.
                Assert.InRange((Time(comp.ExpiryAt) - Time(comp.CreateTime)).TotalSeconds, 14 * 86400, 14 * 86400 + 1);
                // DbInfo is decrypted to build the connection to the company's business database
                // on its DBServerID.
                using (var business = new MySqlConnection(DBConnectionStrings.GetConnectionStringByMySQL(comp.DBServerID, SecureHelper.DecryptConnectionString(comp.DbInfo))))
                {
                    // The master shop's Id is the company id as a string.
                    Assert.Equal("注册测试店", business.ExecuteScalar<string>("SELECT ShopName FROM tbl_shop WHERE CompID=@ID AND Id=@Shop AND IsMasterShop=1", new { comp.ID, Shop = comp.ID.ToString() }));
                    Assert.Equal("admin", business.ExecuteScalar<string>("SELECT UserAccount FROM tbl_user WHERE CompID=@ID", new { comp.ID }));
                    // as the template company has them: the walk-in member (under the company's own id) and the payment settings
                    Assert.Equal(comp.ID.ToString(), business.ExecuteScalar<string>("SELECT LevelID FROM tbl_member_card WHERE CompID=@ID AND CardID='0000'", new { comp.ID }));
                    var template = new CompService().GetCompInfoByCode("mrsjty");
                    Assert.Equal(business.ExecuteScalar<string>("SELECT PaymentConfig FROM sys_payment_config WHERE CompID=@ID", new { template.ID }),
                        business.ExecuteScalar<string>("SELECT PaymentConfig FROM sys_payment_config WHERE CompID=@ID", new { comp.ID }));
                }

                // Registering the same mobile a second time is refused with code 100022.
                Assert.Equal("100022", Register(mobile).code);
            }
            finally
            {
                var comp = new CompService().RefreshCompInfoByCode(mobile);
                if (comp != null)
                {
                    using (var business = new MySqlConnection(DBConnectionStrings.GetConnectionStringByMySQL(comp.DBServerID, SecureHelper.DecryptConnectionString(comp.DbInfo))))
                    {
                        // Lists every base table in the current schema that has a CompID column,
                        // so views are skipped and every table the init pass could have filled
                        // gets cleaned.
                        foreach (var table in business.Query<string>("SELECT c.TABLE_NAME FROM information_schema.COLUMNS c JOIN information_schema.TABLES t ON t.TABLE_SCHEMA=c.TABLE_SCHEMA AND t.TABLE_NAME=c.TABLE_NAME WHERE c.TABLE_SCHEMA=DATABASE() AND c.COLUMN_NAME='CompID' AND t.TABLE_TYPE='BASE TABLE'"))
                        {
                            business.Execute($"DELETE FROM `{table}` WHERE CompID=@ID", new { comp.ID });
                        }
                    }
                    using (var server = new MySqlConnection(ConfigurationManager.ConnectionStrings["NakemanageDbContext"].ConnectionString))
                    {
                        server.Execute("DELETE FROM tbl_complist WHERE Id=@ID", new { comp.ID });
                    }
                    // The company's cached info is dropped, so the next lookup for this mobile
                    // reads the database instead of the cache.
                    LuckCache.CacheInstance.Remove(mobile + ":CompInfo");
                }
                LuckCache.CacheInstance.Remove("validationcode:" + mobile);
            }
        }
    }
}
