/*
 * Pushes one ticket through PrintTicket.Push to each printer type and recomputes the signature
 * from the form fields that were kept. This checks that the sign matches the values actually sent,
 * including the generated time.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Luck.Utils.Printer;
using Xunit;

namespace Luck.Tests.Print
{
    /// <summary>The signature each cloud-printer request carries, checked against what was sent.</summary>
    public class CloudPrinterSignatureTests
    {
        /// <summary>
        /// The format string chooses the case: "x2" gives lowercase hex and "X2" gives uppercase.
        /// </summary>
        static string Hex(byte[] hash, string format) => string.Concat(hash.Select(b => b.ToString(format)));

        [Fact]
        public void Feie_signs_user_key_and_the_sent_time_with_lowercase_sha1()
        {
            // A fresh serial number per run keeps the kept form lookup unique.
            var sn = "FE" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var form = PrintTicket.Push(eCloudPrinter.Feie, "feie", sn, eTicketPageWidth.P58MM, PrintTicket.Json("Luck Tea", "Green tea"), "fe-user", "fe-ukey");

            Assert.Equal("fe-user", form["user"]);
            Assert.Equal("Open_printMsg", form["apiname"]);
            // Built from the user, then the key, then the stime that was sent, hashed with SHA1
            // into lowercase hex.
            var expected = Hex(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("fe-user" + "fe-ukey" + form["stime"])), "x2");
            Assert.Equal(expected, form["sig"]);
        }

        [Fact]
        public void Sunmi_signs_the_sorted_non_empty_parameters_and_the_key_with_uppercase_md5()
        {
            var sn = "SM" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var form = PrintTicket.Push(eCloudPrinter.Sunmi, "sunmi", sn, eTicketPageWidth.P58MM, PrintTicket.Json("Luck Tea", "Green tea"), "sm-app", "sm-key");

            // Every field except sign itself and empty values, sorted ordinally by name and joined
            // as name=value with "&"; the key is then appended with no separator before the MD5.
            var signed = string.Join("&", form.AllKeys.Where(k => k != "sign" && !string.IsNullOrEmpty(form[k]))
                .OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + form[k]));
            var expected = Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(signed + "sm-key")), "X2");
            Assert.Equal(expected, form["sign"]);
            Assert.Equal("sm-app", form["app_id"]);
        }
    }
}
