using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Luck.Common.Extensions
{
    public static class GZipExtension
    {
        /// <summary>
        /// Base64 编码的 GZip 数据解压为 UTF-8 字符串
        /// </summary>
        public static string GetGZipUnString(this string base64)
        {
            // The input must be Base64 of a complete GZip stream, and the decompressed bytes are
            // read as UTF-8.
            using (var input = new MemoryStream(Convert.FromBase64String(base64)))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
