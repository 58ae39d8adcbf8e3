/*
 * Seeds an SmsInfo account under a random SmsNumber and sends through AppSMSService.SendSms2016.
 * It checks either that StandIns kept each text under its mobile and the balance went down, or
 * that a locked or short account gets an error code and a message and nothing is kept. Dispose
 * deletes the account after each test.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Dapper;
using Luck.Garvetra.SMS;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Stubs
{
    /// <summary>
    /// Texts sent through Luck.Garvetra.SMS's AppSMSService, which queues them in the server database's SmsTimed,
    /// and delivered by the SMS gateway stand-in, which keeps each SMS with its number and text.
    /// </summary>
    public class SmsTests : IDisposable
    {
        /// <summary>
        /// "T" plus ten hex digits. xUnit creates a new instance for each test, so every test gets
        /// its own account.
        /// </summary>
        private readonly string _account = "T" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public SmsTests() => StandIns.Use();

        private static MySqlConnection Server() => new MySqlConnection(ConfigurationManager.ConnectionStrings["ServerDbContext"].ConnectionString);

        private void Account(int state, int balance)
        {
            using (var conn = Server())
            {
                conn.Execute("INSERT INTO SmsInfo (SmsNumber, SmsPassword, State, Balance, Gallery_Event_10086, Gallery_Event_10010, Gallery_Event_10000) VALUES (@_account, 'pw', @state, @balance, '', '', '')", new { _account, state, balance });
            }
        }

        public void Dispose()
        {
            using (var conn = Server())
            {
                conn.Execute("DELETE FROM SmsInfo WHERE SmsNumber=@_account", new { _account });
            }
        }

        [Fact]
        public void Each_number_gets_its_own_text_and_the_account_is_charged_for_them()
        {
            // State 3 with a balance of 10 lets sending go ahead. The other test shows that state
            // 0 is refused.
            Account(3, 10);
            var first = "138" + new Random().Next(10000000, 99999999);
            var second = "133" + new Random().Next(10000000, 99999999);
            var texts = new Dictionary<string, string> { [first] = "您的验证码是4321【甲店】", [second] = "您的积分已到账【甲店】" };

            Assert.Equal("1", AppSMSService.SendSms2016(SmsPropertyEnum.SmsEvent, _account, "pw", texts, 0, 980971, "5", out var error));

            Assert.Equal("您的验证码是4321【甲店】", (string)StandIns.Find("sms", first)?["fields"]?["content"]);
            Assert.Equal("您的积分已到账【甲店】", (string)StandIns.Find("sms", second)?["fields"]?["content"]);
            using (var conn = Server())
            {
                // Two numbers with one text each take the balance from 10 to 8.
                Assert.Equal(8, conn.ExecuteScalar<int>("SELECT Balance FROM SmsInfo WHERE SmsNumber=@_account", new { _account }));
            }
        }

        [Fact]
        public void A_locked_account_or_a_short_balance_sends_nothing()
        {
            Account(0, 10);
            var mobile = "139" + new Random().Next(10000000, 99999999);
            // A state-0 account returns "-3" with its message in the out parameter.
            Assert.Equal("-3", AppSMSService.SendSms2016(SmsPropertyEnum.SmsEvent, _account, "pw", new Dictionary<string, string> { [mobile] = "x" }, 0, 980971, "5", out var locked));
            Assert.Equal("暂时无法发送", locked);

            using (var conn = Server())
            {
                conn.Execute("UPDATE SmsInfo SET State=3, Balance=1 WHERE SmsNumber=@_account", new { _account });
            }
            // An 80-character text with a balance of 1 is expected to come back as "-2" with the
            // balance message.
            Assert.Equal("-2", AppSMSService.SendSms2016(SmsPropertyEnum.SmsEvent, _account, "pw", new Dictionary<string, string> { [mobile] = new string('字', 80) }, 0, 980971, "5", out var shortBalance));
            Assert.Equal("账户余额不足", shortBalance);
            // Waits only 3 seconds instead of the default 10, because nothing is expected to
            // arrive.
            Assert.Null(StandIns.Find("sms", mobile, 3));
        }
    }
}
