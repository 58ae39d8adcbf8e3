/*
 * Tests GeneralInterfaceController.CheckMemberPwd against the company's security-password setting.
 * The test seeds a level, a member with an MD5-hashed password of 888888, its account and the
 * three system config rows, with the security password off. It checks that any password passes
 * while the setting is off. It then switches the setting on in the table and clears the settings
 * cache so the controller sees the change. After that, a wrong password, the right password, an
 * unknown member and a card locked through MemLockSet each give their own code. Clean empties the
 * listed tables for the company before and after.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Members: GeneralInterfaceController.CheckMemberPwd lets any password through while the company's
    /// security password is off, and once it is on refuses a wrong one (300045) and passes the
    /// member's own; an unknown member gets 300001 and a card locked by MemLockSet (State 1,
    /// reported lost) 300031.
    /// </summary>
    public class MemberPasswordApiTests
    {
        /// <summary>
        /// Company id that the seeded rows and the cleanup share.
        /// </summary>
        private const int CompId = 980505;
        /// <summary>
        /// Every table the test seeds; Clean splits this list and deletes the company's rows from
        /// each table.
        /// </summary>
        private const string Tables = "tbl_member_level,tbl_member_card,tbl_member_account,sys_payment_config,sys_consume_config,sys_member_config";

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                foreach (var table in Tables.Split(','))
                    conn.Execute($"DELETE FROM {table} WHERE CompID=@CompId", new { CompId });
        }

        /// <summary>
        /// Returns only the reply code, which is all the assertions compare.
        /// </summary>
        private static string Check(Luck.Server.Application.ChainWorkContext context, string memId, string password) =>
            ApiCall.With(new GeneralInterfaceController(), new { MemId = memId, MemberPwd = password }, context).CheckMemberPwd(null).code;

        [Fact]
        public void The_members_password_is_checked_only_while_the_security_password_is_on()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-5p");
            Clean();
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO tbl_member_level (Id, LevelName, DiscountPercent, PointPercent, CompID, StartCount, Remark, TopUpRules, PointInfo, ClassDiscountRules) VALUES ('api5p-level', '金卡', 1, 1, @CompId, '', '', '', '1|1', '');
                    INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, LevelID, ShopID, CompID, PassWord) VALUES ('api5p-mem', 'A5005', '孙七', '13900000055', 'api5p-level', 'api-shop-5p', @CompId, @Pwd);
                    INSERT INTO tbl_member_account (Id, MemID, CompID) VALUES ('api5p-mem', 'api5p-mem', @CompId);
                    INSERT INTO sys_payment_config (Id, CompID, MemberDefaultPayment, SankeDefaultPayment, PaymentConfig) VALUES ('api5p-pay', @CompId, '002', '001', '[{""code"":""001"",""name"":""现金""}]');
                    INSERT INTO sys_consume_config (Id, CompID) VALUES ('api5p-consume', @CompId);
                    INSERT INTO sys_member_config (Id, CompID, MemberDefaultPwd, IsEnableSecurityPwd) VALUES ('api5p-member', @CompId, '123456', 0);", new { CompId, Pwd = SecureHelper.MD5("888888") });
            // Drops the cached system settings, so the check reads the config rows just inserted.
            new SysArgumentService(context).RemoveCacheList();
            try
            {
                // With the security password off, even the wrong password 111111 passes with
                // 000000.
                Assert.Equal("000000", Check(context, "api5p-mem", "111111"));

                using (var conn = new MySqlConnection(ApiCall.Business()))
                    conn.Execute("UPDATE sys_member_config SET IsEnableSecurityPwd=1 WHERE CompID=@CompId", new { CompId });
                // Without clearing the cache again, the check could still see the setting as off
                // and pass the wrong password.
                new SysArgumentService(context).RemoveCacheList();
                // With the setting on, the wrong password gets 300045 and the stored one passes.
                Assert.Equal("300045", Check(context, "api5p-mem", "111111"));
                Assert.Equal("000000", Check(context, "api5p-mem", "888888"));
                // A member id with no card gets 300001.
                Assert.Equal("300001", Check(context, "api5p-nobody", "888888"));
                Assert.Equal("000000", ApiCall.With(new GeneralInterfaceController(), new { Id = "api5p-mem", State = "1" }, context).MemLockSet(null).code);
                // After MemLockSet sets State 1 on the card, even the correct password gets
                // 300031.
                Assert.Equal("300031", Check(context, "api5p-mem", "888888"));
            }
            finally
            {
                Clean();
            }
        }
    }
}
