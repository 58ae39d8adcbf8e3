/*
 * Produces the lowercase hex SHA-1 signature that FeiePrinter sends as its sig field, and gives
 * the shape into which that printer API's JSON reply is read.
 */
using System;
using System.Linq;

using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// 飞蛾打印签名
    /// </summary>
    public class FESign
    {
        /// <summary>
        /// 生成sign值
        /// </summary>
        /// <param name="signSource"></param>
        /// <returns></returns>
        public static string Sign(string signSource)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(signSource);
            SHA1 sha1 = SHA1.Create();
            var data = sha1.ComputeHash(buffer);
            var sBuilder = new StringBuilder();
            foreach (var t in data)
            {
                sBuilder.Append(t.ToString("X2"));
            }
            // Each byte becomes two hex digits, so the 20-byte SHA-1 digest gives 40 characters,
            // which ToLower then turns to lowercase.
            return sBuilder.ToString().ToLower();
        }

    }
    /// <summary>
    /// 飞蛾打印返回结果
    /// </summary>
    public class FeieResuleJson
    {
        public string msg { get; set; }
        /// <summary>
        /// PushContent reads ret 0 as success and copies any other value into the result code.
        /// </summary>
        public int ret { get; set; }
        public string data { get; set; }
        public string serverExecutedTime { get; set; }
    }

}
