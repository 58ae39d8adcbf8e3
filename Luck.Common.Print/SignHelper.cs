/*
 * Signs and checks request parameters. The string to hash is the sorted, non-empty key=value pairs
 * joined with &, with the key appended, and the signature is its uppercase MD5. Sign builds that
 * string through GetSignString. Verify recomputes the signature and compares it with the sign
 * value carried in the parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Luck.Common.Print
{
    public class SignHelper
    {
        #region  签名
        /// <summary>
        /// 获取签名串，不带secret
        /// </summary>
        /// <param name="parameters">参数</param>
        /// <returns></returns>
        private static string GetSignString(IDictionary<string, string> parameters)
        {

            // Keys are sorted with the default string comparer. Any key equal to sign, ignoring
            // case, and any null or empty value are left out. For example, {b:2, a:1, c:'',
            // sign:x} gives a=1&b=2.
            var dictionary = parameters.OrderBy(o => o.Key).ToDictionary(
                    p => p.Key, p => p.Value);
            var signValue = new List<string>();
            foreach (var key in dictionary.Keys)
            {
                if (key.ToLower() != "sign" && !string.IsNullOrEmpty(dictionary[key]))
                {
                    signValue.Add(string.Format("{0}={1}", key, dictionary[key]));
                }
            }
            return string.Join("&", signValue.ToArray());
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="appKey"></param>
        /// <returns></returns>
        public static string Sign(IDictionary<string, string> parameters, string appKey)
        {
            // The key is appended with no separator, so for the example the hashed text is a=1&b=2
            // followed directly by appKey.
            string signValue = GetSignString(parameters) + appKey;
            return MD5ToUpper(signValue);
        }

        /// <summary>
        /// 校验签名串是否被篡改
        /// </summary>
        /// <param name="parameters">参数</param>
        /// <param name="appKey">签名的密钥</param>
        /// <returns>返回false不需要通过</returns>
        public static bool Verify(IDictionary<string, string> parameters, string appKey)
        {
            var signValue = "";
            // The sign value is looked up with the dictionary's own key comparer, and a missing
            // sign fails at once. The final comparison is exact and case-sensitive, so a lowercase
            // hex signature never matches.
            if (!parameters.TryGetValue("sign", out signValue))
                return false;
            var sign = Sign(parameters, appKey);
            return signValue == sign;
        }
        private static string md5(string encryptStr)
        {

            return MD532ToLower(encryptStr);

        }
        #endregion

        /// <summary>
        /// 微软自带没有Md5 32位大写小写的方法   自己写一个  
        /// 用来生成签名
        /// </summary>
        /// <param name="ConvertString"></param>
        /// <returns>返回32位大写</returns>
        public static string MD5ToUpper(string ConvertString)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            string t2 = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(ConvertString)));
            t2 = t2.Replace("-", "");
            return t2;

        }


        /// <summary>
        /// MD5 32位小写
        /// </summary>
        /// <param name="ConvertString"></param>
        /// <returns></returns>
        public static string MD532ToLower(string ConvertString)
        {
            // This is the lowercase counterpart of MD5ToUpper, hashing the same UTF-8 bytes.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] data = Encoding.UTF8.GetBytes(ConvertString);

            byte[] result = md5.ComputeHash(data);
            StringBuilder strB = new StringBuilder();
            foreach (byte itm in result)
                strB.Append(itm.ToString("x2"));
            return strB.ToString();
        }
    }
}
