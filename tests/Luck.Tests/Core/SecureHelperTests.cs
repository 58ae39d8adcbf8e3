/*
 * Pins down SecureHelper: keyed DES round trips and a wrong key failing, and the keyless Encrypt
 * giving the same text each time. It also covers connection strings passed through or decrypted,
 * fixed hash forms and the SQL-text check.
 */
using System.Security.Cryptography;
using Luck.Common.Utility;
using Xunit;

namespace Luck.Tests.Core
{
    public class SecureHelperTests
    {
        [Fact]
        public void EncryptedTextComesBackOnlyWithItsKey()
        {
            // the API's DES request bodies: the company's interface key both ways
            string body = "{\"CompCode\":\"10086\",\"Name\":\"会员\"}";
            string sent = SecureHelper.Encrypt(body, "key-of-10086");

            Assert.NotEqual(body, sent);
            Assert.Equal(body, SecureHelper.Decrypt(sent, "key-of-10086"));
            // A wrong key is expected to throw a CryptographicException rather than return garbled
            // text.
            Assert.ThrowsAny<CryptographicException>(() => SecureHelper.Decrypt(sent, "another-key"));
        }

        [Fact]
        public void StoredRevokePasswordIsComparedInItsEncryptedForm()
        {
            // SysArgumentService.SetRevokePwd compares Encrypt(old) with the stored text
            Assert.Equal(SecureHelper.Encrypt("888888"), SecureHelper.Encrypt("888888"));
            // The keyless overloads round-trip, and equal inputs encrypt equally, which lets a
            // stored password be compared in encrypted form.
            Assert.Equal("888888", SecureHelper.Decrypt(SecureHelper.Encrypt("888888")));
        }

        [Fact]
        public void PlainConnectionStringsPassThroughAndEncryptedOnesAreOpened()
        {
            string web = "Data Source=127.0.0.1;Port=3306;Initial Catalog=luck_server;User Id=root;Password=;";
            // Company-row form with fields separated by ※; returned unchanged when plain and
            // recovered when encrypted.
            string compRow = "127.0.0.1※3306※root※※luck_10086";

            Assert.Equal(web, SecureHelper.DecryptConnectionString(web));
            Assert.Equal(compRow, SecureHelper.DecryptConnectionString(compRow));
            Assert.Equal(compRow, SecureHelper.DecryptConnectionString(SecureHelper.Encrypt(compRow)));
        }

        [Fact]
        public void PasswordHashesHaveTheirFixedForms()
        {
            Assert.Equal("e10adc3949ba59abbe56e057f20f883e", SecureHelper.MD5("123456"));
            Assert.Equal("E10ADC3949BA59ABBE56E057F20F883E", SecureHelper.MD532("123456"));
            // JJKMD5 is the middle 16 hex characters of the lowercase MD5: characters 9 to 24 of
            // e10adc3949ba59abbe56e057f20f883e.
            Assert.Equal("49ba59abbe56e057", SecureHelper.JJKMD5("123456"));
        }

        [Fact]
        public void SqlCharactersMakeATextUnsafe()
        {
            Assert.True(SecureHelper.IsSafeSqlString("GoodsName"));
            Assert.False(SecureHelper.IsSafeSqlString("x' or '1'='1"));
            Assert.False(SecureHelper.IsSafeSqlString("a;drop table t"));
        }
    }
}
