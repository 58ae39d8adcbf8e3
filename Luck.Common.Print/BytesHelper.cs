/*
 * Converts a bitmap into ESC/POS bit-image bands, each an ESC * m nL nH header followed by column
 * data, which the printer helpers send as raw bytes. RGB2Gray reduces each pixel to one bit, where
 * 1 means a printed dot. Eight vertically stacked pixels are packed into one byte, with the top
 * pixel in the most significant bit. GetBytesFromBitMap fills a presized array and drops any rows
 * past the last full band. GetBytesByBitMap grows a list and pads the last 24-dot band with blank
 * dots. The two merge helpers join two arrays.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Luck.Common.Print
{
    /// <summary>
    /// 字节
    /// </summary>
    public class BytesHelper
    {

        public static byte[] GetBytesFromBitMap(Bitmap bitmap, int mode)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            int[] pixels = new int[width * height];
            // Every band starts with this header: ESC * mode, then the width as a low and a high
            // byte, so a 384-pixel width gives 128 and 1.
            byte[] tscCmd = new byte[] { 0x1b, 0x2a, (byte)mode, (byte)(width % 256), (byte)(width / 256) };

            if (mode == 0 || mode == 1) //点阵
            {
                // In 8-dot modes a band is the 5 header bytes plus one byte per column, with no
                // line feed between bands. With height 20 only two bands (rows 0 to 15) are
                // written, and the last 4 rows are skipped.
                int RL = 5;
                byte[] bits1 = new byte[(width * height / 8) + RL * height / 8];
                for (int j = 0; j < height / 8; j++)
                {
                    bits1[j * (width + RL)] = tscCmd[0];
                    bits1[1 + j * (width + RL)] = tscCmd[1];
                    bits1[2 + j * (width + RL)] = tscCmd[2];
                    bits1[3 + j * (width + RL)] = tscCmd[3];
                    bits1[4 + j * (width + RL)] = tscCmd[4];
                    for (int i = 0; i < width; i++)
                    {
                        byte data = 0;
                        for (int k = 0; k < 8; k++)
                        {
                            Color c = bitmap.GetPixel(i, j * 8 + k);
                            // Pixel k of the band lands in bit 7-k, so row j*8 becomes the most
                            // significant bit of the column byte.
                            data = (byte)((RGB2Gray(c.R, c.G, c.B) << (7 - k)) | data);
                        }
                        bits1[5 + i + j * (width + RL)] = data;
                    }
                }

                return bits1;
            }

            // In 24-dot modes each column takes 3 bytes, so a band is width * 3 + 5 bytes and a
            // line feed. Rows past the last full multiple of 24 are not printed.
            if (mode == 32 || mode == 33) //24点双密度
            {
                int RL = 6;
                byte[] bits1 = new byte[(width * height / 8) + RL * height / 24];
                for (int j = 0; j < height / 24; j++)
                {
                    bits1[j * (width * 3 + RL)] = tscCmd[0];
                    bits1[1 + j * (width * 3 + RL)] = tscCmd[1];
                    bits1[2 + j * (width * 3 + RL)] = tscCmd[2];
                    bits1[3 + j * (width * 3 + RL)] = tscCmd[3];
                    bits1[4 + j * (width * 3 + RL)] = tscCmd[4];
                    for (int i = 0; i < width; i++)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            byte data = 0;
                            for (int l = 0; l < 8; l++)
                            {
                                Color c = bitmap.GetPixel(i, j * 24 + l + k * 8); //一个字节一个字节读取颜色
                                data = (byte)((RGB2Gray(c.R, c.G, c.B) << (7 - l)) | data);
                            }
                            // A column's three bytes cover the band's rows 0 to 7, 8 to 15 and 16
                            // to 23, in that order.
                            bits1[5 + i * 3 + j * (width * 3 + RL) + k] = data;
                        }
                    }
                    // The trailing line feed prints the band and moves down. With the zero line
                    // spacing that ESCPOSCmd.SetBitmap sets, the bands sit flush.
                    bits1[5 + width * 3 + j * (width * 3 + RL)] = 0x0A;
                }

                return bits1;
            }

            // Any other mode yields a single line feed, so no part of the image is printed.
            return new byte[] { 0x0A };
        }

        /// <summary>
        /// Same band layout as GetBytesFromBitMap, but the last 24-dot band is padded.
        /// </summary>
        public static byte[] GetBytesByBitMap(Bitmap bitmap, int mode)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            List<byte> bytePixList = new List<byte>();
            byte[] tscCmd = new byte[] {(byte) 0x1b, (byte) 0x2a, (byte) mode,(byte)( width % 256), (byte)(width / 256)};

            if(mode==0||mode==1) //点阵
            {
                for (int j = 0; j < height/8; j++)
                {
                    // Nothing is presized here. Each band appends the 5 header bytes and then one
                    // byte per column.
                    bytePixList.AddRange(tscCmd);
                   
                    for (int i = 0; i < width; i++)
                    {
                        byte data = 0;
                        for (int k = 0; k < 8; k++)
                        {
                            Color c = bitmap.GetPixel(i, j * 8 + k);
                            data= (byte)((RGB2Gray(c.R, c.G, c.B) << (7 - k)) | data);
                        }
                        bytePixList.Add(data);
                    }
                }

                return bytePixList.ToArray();
            }

            if(mode==32||mode==33) //24点双密度
            {
                // This emits one band more than the number of full bands. Height 50 gives 3 bands,
                // and the third reads only rows 48 and 49, leaving its other bits as zero (no
                // dots). A height of exactly 48 also gets a third, fully blank band.
                for (int j = 0; j < ((height / 24)+1); j++)
                {
                    bytePixList.AddRange(tscCmd);
                    for (int i = 0; i < width; i++) {
                        for (int k = 0; k < 3; k++)
                        {
                            byte data = 0;
                            for (int l = 0; l < 8; l++)
                            {
                              
                                // Rows beyond the image are skipped, so GetPixel is only ever
                                // given a y inside the bitmap.
                                if ((j * 24 + l + k * 8)<height)
                                {
                                    Color c = bitmap.GetPixel(i, j * 24 + l + k * 8); //一个字节一个字节读取颜色
                                    data = (byte)((RGB2Gray(c.R, c.G, c.B) << (7- l)) | data);
                                }
                                
                            }
                            bytePixList.Add(data);
                        }
                    }
                    bytePixList.Add((byte)0x0a);
                }

                return bytePixList.ToArray() ;
            }

            return new byte[] { 0x0A };
        }

        /// <summary>  
        /// RGB颜色转换为灰度值  
        /// </summary>  
        /// <param name="r">红</param>  
        /// <param name="g">绿</param>  
        /// <param name="b">蓝</param>  
        /// <returns>返回灰度值（0-1）</returns>  
        private static byte RGB2Gray(int r, int g, int b)
        {
            // Weighted luminance where anything below 200 counts as dark. Pure red (255,0,0) gives
            // 76 and prints a dot, while white gives 255 and stays blank.
            int Gray = (int)(0.299 * r + 0.587 * g + 0.114 * b);
            if (Gray >= 200)
            {
                return 0x00;
            }
            else
            {
                return 0x01;
            }
        }

        /// <summary>
        /// 合并字节
        /// </summary>
        /// <param name="oneBytes"></param>
        /// <param name="twoBytes"></param>
        /// <returns></returns>
        public static byte[] ByteMerger(byte[] oneBytes, byte[] twoBytes)
        {
            // Both merge methods return a new array with oneBytes first. Passing null for either
            // argument throws ArgumentNullException.
            List<byte> lstBytes = new List<byte>();
            lstBytes.AddRange(oneBytes);
            lstBytes.AddRange(twoBytes);
            return lstBytes.ToArray();
        }

        /// <summary>
        /// 合并字节
        /// </summary>
        /// <param name="oneBytes"></param>
        /// <param name="twoBytes"></param>
        /// <returns></returns>
        public static byte[] ConcatBytes(byte[] oneBytes, byte[] twoBytes)
        {
            return oneBytes.Concat(twoBytes).ToArray();
        }
    }
}
