// Stand-in for YKPrintService.Util.HashSignUtil of the Xprinter cloud (XPYun) .NET SDK.
using System.Security.Cryptography;
using System.Text;

namespace YKPrintService.Util
{
    public class HashSignUtil
    {
        /// <summary>
        /// The open API's signature: SHA1 of the UTF-8 text (user + user key + timestamp),
        /// as 40 lowercase hex digits.
        /// </summary>
        public static string sign(string signSource)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(signSource));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
