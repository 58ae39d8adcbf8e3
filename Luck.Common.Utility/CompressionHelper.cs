/*
 * Compresses byte arrays in memory with the framework's DeflateStream (raw deflate) or GZipStream
 * (the same data wrapped in a gzip header and CRC trailer). Both methods follow one path: empty
 * input goes straight back, otherwise the data is written through a compressor into a MemoryStream
 * whose bytes are returned. Any exception during compression is swallowed and the original bytes
 * are returned instead.
 */
using System;
using System.IO.Compression;
using System.IO;
using System.Linq;

namespace Luck.Common.Utility
{
    /// <summary>
    /// 压缩帮助类
    /// </summary>
    public class CompressionHelper
    {     

        /// <summary>
        /// Deflate压缩
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] DeflateCompress(byte[] data)
        {
            // Null or zero-length input comes back unchanged, so null in gives null out.
            if (data == null || data.Length < 1)
            {
                return data;
            }

            try
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (DeflateStream compressStream = new DeflateStream(outputStream, CompressionMode.Compress))
                    {
                        compressStream.Write(data, 0, data.Length);
                        // Closing the compressor flushes its last block into outputStream; calling
                        // ToArray before this would miss the tail of the compressed data.
                        compressStream.Close();
                    }
                    return outputStream.ToArray();
                }
            }
            catch (Exception) { }

            // Reached only after an exception, so the caller gets its own input back and cannot
            // tell from the return value alone that it is uncompressed.
            return data;
        }

        /// <summary>
        /// gzip压缩
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] GzipCompress(byte[] data)
        {
            if (data == null || data.Length < 1)
            {
                return data;
            }

            try
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (GZipStream compressStream = new GZipStream(outputStream, CompressionMode.Compress))
                    {
                        compressStream.Write(data, 0, data.Length);
                        compressStream.Close();
                    }
                    return outputStream.ToArray();
                }
            }
            catch (Exception) { }

            return data;
        }
    }
}
