using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Luck.Common.Utility
{
    /// <summary>
    /// Hashes, the reversible DES encryption of stored secrets and request bodies, and the
    /// connection-string decryption.
    /// </summary>
    public static class SecureHelper
    {
        /// <summary>Key used when a caller gives none (stored revoke passwords, connection strings).</summary>
        private const string DefaultKey = "Luck.Garvetra";

        /// <summary>32 lowercase hex characters of the MD5 of the UTF-8 bytes (stored passwords).</summary>
        public static string MD5(this string text)
        {
            return Hex(System.Security.Cryptography.MD5.Create(), text, false);
        }

        /// <summary>32 uppercase hex characters of the MD5 of the UTF-8 bytes (signatures, request keys).</summary>
        public static string MD532(string text)
        {
            return Hex(System.Security.Cryptography.MD5.Create(), text, true);
        }

        /// <summary>40 uppercase hex characters of the SHA-1 of the UTF-8 bytes.</summary>
        public static string Sha1(string text)
        {
            return Hex(SHA1.Create(), text, true);
        }

        /// <summary>64 uppercase hex characters of the SHA-256 of the UTF-8 bytes.</summary>
        public static string Sha2(string text)
        {
            return Hex(SHA256.Create(), text, true);
        }

        /// <summary>
        /// The password form of the old JJK system: the middle 16 characters (8 to 23) of the
        /// lowercase 32-character MD5.
        /// </summary>
        public static string JJKMD5(string text)
        {
            return MD5(text).Substring(8, 16);
        }

        /// <summary>DES (CBC) of the UTF-8 text, as Base64. The same text and key always give the same result.</summary>
        public static string Encrypt(string text, string key = DefaultKey)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            using (DES des = CreateDes(key))
            using (ICryptoTransform encryptor = des.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>Reverses Encrypt with the same key.</summary>
        public static string Decrypt(string text, string key = DefaultKey)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            using (DES des = CreateDes(key))
            using (ICryptoTransform decryptor = des.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// Decrypts a connection string kept encrypted (Base64 of Encrypt). A plain one (with '=',
        /// ';', '※', spaces or dots, never Base64 of a whole DES block) comes back unchanged.
        /// </summary>
        public static string DecryptConnectionString(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString) || connectionString.Length % 4 != 0
                || !Regex.IsMatch(connectionString, @"^[A-Za-z0-9+/]+={0,2}$"))
            {
                return connectionString;
            }
            try
            {
                return Decrypt(connectionString);
            }
            catch (CryptographicException)
            {
                return connectionString;
            }
        }

        /// <summary>False when the text holds a character that could end a literal or start SQL syntax.</summary>
        public static bool IsSafeSqlString(string text)
        {
            return !Regex.IsMatch(text, @"[-|;|,|\/|\(|\)|\[|\]|\}|\{|%|@|\*|!|\']");
        }

        private static DES CreateDes(string key)
        {
            byte[] hash;
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(key ?? DefaultKey));
            }
            DES des = DES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            des.Key = Part(hash, 0);
            des.IV = Part(hash, 8);
            return des;
        }

        private static byte[] Part(byte[] source, int offset)
        {
            byte[] part = new byte[8];
            Array.Copy(source, offset, part, 0, 8);
            return part;
        }

        private static string Hex(HashAlgorithm algorithm, string text, bool upper)
        {
            using (algorithm)
            {
                byte[] hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString(upper ? "X2" : "x2"));
                }
                return sb.ToString();
            }
        }
    }
}
