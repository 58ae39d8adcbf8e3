/*
 * Converts a Bitmap into printer bit-image bytes. Each band of pixel rows becomes an ESC * header
 * (0x1B 0x2A, the mode, then the width as low and high byte), followed by dot bytes for every
 * pixel column. GetBytesFromBitMap writes into a pre-sized array and GetBytesByBitMap appends to a
 * list. Both turn each pixel into one bit through RGB2Gray, and two helpers join byte arrays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Luck.Utils.Printer
{
    public class ByteHelper
    {
        public static byte[] GetBytesFromBitMap(Bitmap bitmap, int mode)
        {
            Int32 width = bitmap.Width;
            Int32 height = bitmap.Height;
            // Width goes out low byte first: a 300-pixel-wide image gives 300 % 256 = 44, then 300
            // / 256 = 1.
            Byte[] hc = { 0x1B, 0x2A, (Byte)mode, (Byte)(width % 256), (Byte)(width / 256) };

            if (mode == 0x00 || mode == 0x01)
            {
                // In 8-dot modes each band covers 8 rows and takes 5 header bytes plus one byte
                // per column, so width 100 and height 16 give two 105-byte bands, 210 bytes in
                // all. Rows after the last full band of 8 are not read.
                Int32 n = 5;
                Byte[] buffer = new Byte[(width * height / 8) + (n * height / 8)];

                for (int i = 0; i < (height / 8); i++)
                {
                    buffer[i * (width + n) + 0] = hc[0];
                    buffer[1 + i * (width + n)] = hc[1];
                    buffer[2 + i * (width + n)] = hc[2];
                    buffer[3 + i * (width + n)] = hc[3];
                    buffer[4 + i * (width + n)] = hc[4];

                    for (int j = 0; j < width; j++)
                    {
                        Byte temp = 0;

                        //每个指令包含1个象素列的数据，每列8个象素，每个象素用1位表示  0x80的二进制为10000000,每次移动一位,一位一位的把数据填充进temp
                        for (int k = 0; k < 8; k++)
                        {
                            Color color = bitmap.GetPixel(j, i * 8 + k);
                            // A dark pixel sets its bit; the band's top row lands in bit 7 (0x80)
                            // and its eighth row in bit 0.
                            temp = (Byte)(((RGB2Gray(color.R, color.G, color.B)) << (7 - k)) | temp);
                        }

                        buffer[5 + j + i * (width + n)] = temp;
                    }
                }

                return buffer;
            }
            else if (mode == 0x20 || mode == 0x21)
            {
                // In 24-dot modes each column takes 3 bytes (band rows 0-7, 8-15, 16-23) and each
                // band ends with a 0x0A line feed, so n counts the 5 header bytes plus that feed.
                // Width 10 and height 48 give two 36-byte bands, 72 bytes.
                Int32 n = 6;
                Byte[] buffer = new Byte[(width * height / 8) + (n * height / 24)];
                for (int i = 0; i < (height / 24); i++)
                {
                    buffer[i * ((width * 3) + n) + 0] = hc[0];
                    buffer[1 + i * ((width * 3) + n)] = hc[1];
                    buffer[2 + i * ((width * 3) + n)] = hc[2];
                    buffer[3 + i * ((width * 3) + n)] = hc[3];
                    buffer[4 + i * ((width * 3) + n)] = hc[4];
                    for (int j = 0; j < width; j++)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            Byte temp = 0;
                            // 记录该图形的二进制值
                            for (int z = 0; z < 8; z++)
                            {
                                Color color = bitmap.GetPixel(j, i * 24 + z + k * 8);
                                temp = (Byte)(((RGB2Gray(color.R, color.G, color.B)) << (7 - z)) | temp);
                            }
                            buffer[5 + j * 3 + i * (width * 3 + n) + k] = temp;
                        }
                    }
                    // The line feed sits right after the band's last column byte, at offset 5 +
                    // width*3 within the band.
                    buffer[5 + width * 3 + i * (width * 3 + n)] = 0x0A;
                }
                return buffer;
            }
            // Any other mode yields a lone line feed and no image data.
            return new Byte[] { 0x0A };
        }

        /// <summary>
        /// Produces the same band layout as GetBytesFromBitMap but appends to a list, so no offsets
        /// are computed.
        /// </summary>
        public static byte[] GetBytesByBitMap(Bitmap bitmap, int mode)
        {
            Int32 width = bitmap.Width;
            Int32 height = bitmap.Height;
            List<Byte> buffer = new List<Byte>();
            Byte[] hc = { 0x1B, 0x2A, (Byte)mode, (Byte)(width % 256), (Byte)(width / 256) };

            if (mode == 0x00 || mode == 0x01)
            {
                for (int ii = 0; ii < (height / 8); ii++)
                {
                    buffer.AddRange(hc);
                    for (int jj = 0; jj < width; jj++)
                    {
                        Byte temp = 0;
                        //每个指令包含1个象素列的数据，每列8个象素，每个象素用1位表示  0x80的二进制为10000000,每次移动一位,一位一位的把数据填充进temp
                        for (int kk = 0; kk < 8; kk++)
                        {
                            Color color = bitmap.GetPixel(jj, ii * 8 + kk);
                            temp = (Byte)(((RGB2Gray(color.R, color.G, color.B)) << (7 - kk)) | temp);
                        }
                        buffer.Add(temp);
                    }
                }
                return buffer.ToArray();
            }
            else if (mode == 0x20 || mode == 0x21)
            {
                // One band more than height / 24 is emitted so trailing rows still print. Height
                // 30 gives two bands, and the second reads rows 24-29 and leaves the bits for rows
                // 30-47 at zero. At height 48 the third band is all zeros.
                for (int ii = 0; ii < (height / 24) + 1; ii++)
                {
                    buffer.AddRange(hc);
                    for (int jj = 0; jj < width; jj++)
                    {
                        for (int kk = 0; kk < 3; kk++)
                        {
                            Byte temp = 0;
                            for (int mi = 0; mi < 8; mi++)
                            {
                                // Rows past the bottom of the image would make GetPixel throw, so
                                // they are skipped and their bits stay 0 (no dot).
                                if (ii * 24 + mi + kk * 8 < height)
                                {
                                    Color color = bitmap.GetPixel(jj, ii * 24 + mi + kk * 8);
                                    temp = (Byte)(((RGB2Gray(color.R, color.G, color.B)) << (7 - mi)) | temp);
                                }
                            }
                            buffer.Add(temp);
                        }
                    }
                    buffer.Add(0x0A);
                }
                return buffer.ToArray();
            }
            return new Byte[] { 0x0A };
        }

        private static byte RGB2Gray(int r, int g, int b)
        {
            // Returns 1 (print a dot) when the weighted luminance is under 200. Black (0,0,0)
            // gives 0 and so 1, grey (150,150,150) gives 150 and so 1, and white (255,255,255)
            // gives 255 and so 0.
            return (Byte)(0.299 * r + 0.587 * g + 0.114 * b < 200 ? 1 : 0);
        }
        /// <summary>
        /// 合并两个byte[]数组
        /// </summary>
        /// <param name="oneBytes"></param>
        /// <param name="twoBytes"></param>
        /// <returns></returns>
        public static byte[] ByteMerger(byte[] oneBytes, byte[] twoBytes)
        {
            // A null argument makes AddRange throw ArgumentNullException.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(oneBytes);
            bytes.AddRange(twoBytes);
            return bytes.ToArray();
        }

        /// <summary>
        /// byte[]数组拼接
        /// </summary>
        /// <param name="oneBytes"></param>
        /// <param name="twoBytes"></param>
        /// <returns></returns>
        public static byte[] ConcatBytes(byte[] oneBytes, byte[] twoBytes)
        {
            // Gives the same bytes as ByteMerger, joined through LINQ instead of a list.
            return oneBytes.Concat(twoBytes).ToArray();
        }
    }
}
