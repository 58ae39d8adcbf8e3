// Stand-in for the enterprise WeChat callback crypto library (not served): checks and opens the
// messages of the callback protocol. The signature is the SHA-1 (lowercase hex) of token,
// timestamp, nonce and the encrypted text, sorted as strings and joined. The encrypted text is
// Base64 of AES-256-CBC (key: Base64 of EncodingAESKey + "=", IV: the key's first 16 bytes,
// PKCS#7 padding to 32 bytes) over 16 random bytes, a 4-byte big-endian length, the message and
// the receiver id. Results: 0 done, -40001 bad signature, -40002 unreadable XML, -40004 bad key,
// -40005 receiver id differs, -40007 cannot decrypt.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Tencent
{
    public class WXBizMsgCrypt
    {
        private readonly string _token;
        private readonly string _encodingAESKey;
        private readonly string _receiveId;

        public WXBizMsgCrypt(string sToken, string sEncodingAESKey, string sReceiveId)
        {
            _token = sToken;
            _encodingAESKey = sEncodingAESKey;
            _receiveId = sReceiveId;
        }

        /// <summary>Checks the URL verification request and gives the decrypted echo string.</summary>
        public int VerifyURL(string sMsgSignature, string sTimeStamp, string sNonce, string sEchoStr, ref string sReplyEchoStr)
        {
            if (Signature(sTimeStamp, sNonce, sEchoStr) != sMsgSignature)
            {
                return -40001;
            }
            return Decrypt(sEchoStr, ref sReplyEchoStr);
        }

        /// <summary>Checks a pushed message (XML with an Encrypt element) and gives its plain XML.</summary>
        public int DecryptMsg(string sMsgSignature, string sTimeStamp, string sNonce, string sPostData, ref string sMsg)
        {
            string encrypt;
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(sPostData);
                encrypt = doc.DocumentElement["Encrypt"].InnerText;
            }
            catch (Exception)
            {
                return -40002;
            }
            if (Signature(sTimeStamp, sNonce, encrypt) != sMsgSignature)
            {
                return -40001;
            }
            return Decrypt(encrypt, ref sMsg);
        }

        private string Signature(string timeStamp, string nonce, string encrypt)
        {
            var parts = new[] { _token ?? "", timeStamp ?? "", nonce ?? "", encrypt ?? "" };
            Array.Sort(parts, StringComparer.Ordinal);
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(parts)));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        private int Decrypt(string encrypted, ref string message)
        {
            byte[] key;
            try
            {
                key = Convert.FromBase64String(_encodingAESKey + "=");
            }
            catch (FormatException)
            {
                return -40004;
            }
            if (key.Length != 32)
            {
                return -40004;
            }
            byte[] plain;
            try
            {
                using (var aes = Aes.Create())
                {
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.None;
                    aes.Key = key;
                    aes.IV = key.Take(16).ToArray();
                    var data = Convert.FromBase64String(encrypted);
                    plain = aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
                }
                int pad = plain[plain.Length - 1];
                if (pad < 1 || pad > 32)
                {
                    pad = 0;
                }
                int length = (plain[16] << 24) | (plain[17] << 16) | (plain[18] << 8) | plain[19];
                string msg = Encoding.UTF8.GetString(plain, 20, length);
                string receiveId = Encoding.UTF8.GetString(plain, 20 + length, plain.Length - pad - 20 - length);
                if (receiveId != _receiveId)
                {
                    return -40005;
                }
                message = msg;
                return 0;
            }
            catch (Exception)
            {
                return -40007;
            }
        }
    }
}
