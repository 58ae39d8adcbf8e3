using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 微信消息加解密（AES-256-CBC，EncodingAESKey 为 43 位 Base64，IV 取密钥前 16 字节）。
    /// 明文为 16 字节随机串 + 4 字节网络字节序的消息长度 + 消息 + AppID，按 32 字节块做 PKCS#7 补位。
    /// </summary>
    public class CryptographyDto
    {
        /// <summary>
        /// 解密推送的 Encrypt 内容，返回消息原文，并由 appid 带回消息所属的 AppID
        /// </summary>
        public static string AES_decrypt(string Input, string EncodingAESKey, ref string appid)
        {
            // EncodingAESKey is 43 characters; the added "=" makes valid Base64 that decodes to
            // the 32-byte AES-256 key.
            byte[] key = Convert.FromBase64String(EncodingAESKey + "=");
            byte[] iv = new byte[16];
            Array.Copy(key, iv, 16);
            byte[] plain;
            // Padding is None because the 32-byte-block padding is removed by hand below; PKCS7
            // mode would check 16-byte blocks.
            using (var aes = new RijndaelManaged { KeySize = 256, BlockSize = 128, Mode = CipherMode.CBC, Padding = PaddingMode.None, Key = key, IV = iv })
            using (var decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(Input);
                plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
            }
            int pad = plain[plain.Length - 1];
            // A last byte outside 1 to 32 is taken as no padding.
            if (pad < 1 || pad > 32)
            {
                pad = 0;
            }
            // Bytes 16 to 19 hold the message length, big-endian.
            int length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(plain, 16));
            // The AppID lies between the message and the padding: 64 bytes, length 10 and pad 4
            // give 30 AppID bytes from offset 30.
            appid = Encoding.UTF8.GetString(plain, 20 + length, plain.Length - pad - 20 - length);
            return Encoding.UTF8.GetString(plain, 20, length);
        }
    }
}
