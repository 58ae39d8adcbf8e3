/*
 * Shared helpers for the App tests. Context builds a company context with a user and empty role
 * permissions. Clear deletes a company's rows from the given tables and the setting tables, then
 * drops the cached system arguments. Settings inserts one row each of consume, member and payment
 * configuration. Settings gives every row an Id made from compId, so rows left from an earlier run
 * must be removed by Clear first.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Server.Application;
using Luck.Tests.Api;
using MySql.Data.MySqlClient;

namespace Luck.Tests.App
{
    /// <summary>
    /// A company of the App tests on luck_test as the token filter hands it to a service (its
    /// signed-in master included), with the consume, member and payment settings a new company
    /// gets (db/business_seed.sql's template values), its rows cleared before and after a test.
    /// </summary>
    internal static class AppCompany
    {
        /// <summary>
        /// Besides the tables a test passes in, Clear always empties these for the company, so
        /// setting, user-log and print-template rows go together with the test's own rows.
        /// </summary>
        private static readonly string[] SettingTables = { "sys_consume_config", "sys_member_config", "sys_payment_config", "tbl_user_log", "tbl_shop_print_template" };

        public static ChainWorkContext Context(int compId, string shopId)
        {
            ConfigureManager.Init();
            Stubs.WeixinTests.ProjectTexts();
            var context = ApiCall.Company(compId, shopId);
            // The User copies UID from the context and takes the same compId, so the user and the
            // company context carry matching ids.
            context.RolePermissions = "";
            context.User = new OnlineUser { UID = context.UID, CompID = compId };
            return context;
        }

        public static void Clear(int compId, params string[] tables)
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                foreach (var table in tables)
                    conn.Execute("DELETE FROM " + table + " WHERE CompID = @compId", new { compId });
                foreach (var table in SettingTables)
                    conn.Execute("DELETE FROM " + table + " WHERE CompID = @compId", new { compId });
            }
            // The cached system arguments are dropped after the rows are deleted, so the next
            // settings read loads from the database and not from the removed rows.
            new SysArgumentService(ApiCall.Company(compId, "")).RemoveCacheList();
        }

        public static void Settings(int compId)
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
            {
                // All three inserts share one Id, "app" plus compId; for example, 981319 gives
                // each table a row with Id app981319. The PaymentConfig JSON lists four payment
                // codes, with 002 as the member default and 001 as the default for walk-in guests.
                conn.Execute(@"INSERT INTO sys_consume_config (Id, CompID, MoneyPrecision, PointPrecision, IsAllowModifyGoodsPrice, IsAllowModifyOrderTotal,
  PointOffsetCashPrecent, GoodsIsSharedBetweenShop, IsEnableECRules, EWSCodeType, EWSCodeFormat, IsAllowModifyCommission,
  IsForbidInputCardID, ManyStaffCommissionWay, IsSystemSMS, IsSMSMemCountMerge, IsEnableOrderArchive, OrderArchiveDays,
  ZeroErasingUnit, BirthdayActivityRule, IsAllowUseManyConpon, IsEnableRevokePwd, IsAllowGiveWayMoney)
VALUES (@Id, @compId, 2, 0, 1, 1, 1, 1, 0, 0, 0, 1, 0, 2, 0, 0, 1, 90, 2, 1, 0, 0, 1);
INSERT INTO sys_member_config (Id, CompID, MemberDefaultPwd, IsVerifyMobileForRegister, MemberIsSharedBetweenShop,
  DailyMoneyUseLimit, IsEnableMoneyWithdrawCash, IsEnableSecurityPwd, MoneyWithdrawCashPrecent, RegisterIsAllowModifyAccount,
  IsReservedMember, IsAllowOnlineMemberShip, IsAllowPhoneRepeat, IsHideTotalPoint, IsHideTotalBuy)
VALUES (@Id, @compId, '123456', 1, 1, 0, 1, 0, 1, 1, 1, 1, 0, 0, 0);
INSERT INTO sys_payment_config (Id, CompID, MemberDefaultPayment, SankeDefaultPayment, PaymentConfig)
VALUES (@Id, @compId, '002', '001', '[{""code"":""001"",""name"":""现金"",""sort"":1},{""code"":""002"",""name"":""余额"",""sort"":2},{""code"":""003"",""name"":""积分"",""sort"":3},{""code"":""004"",""name"":""银行卡"",""sort"":4}]');",
                    new { Id = "app" + compId, compId });
            }
        }
    }
}
