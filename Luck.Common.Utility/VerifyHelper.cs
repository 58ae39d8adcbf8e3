/*
 * Produces numeric verification codes and draws them into small JPEG images. CreateValidateCode
 * builds a digit string from a cryptographic random source. CreateValidateGraphic renders any
 * given string into a 70 by 30 bitmap with noise lines and returns the encoded bytes. The two
 * methods share no state.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

namespace Luck.Common.Utility
{
    /// <summary>
    /// 验证码帮助类
    /// </summary>
    public class VerifyHelper
    {
        /// <summary>
        /// 生成验证码
        /// </summary>
        /// <returns></returns>
        public static string CreateValidateCode(int length)
        {
            // A length of 0 returns an empty string; a negative length throws when the array is
            // created.
            int[] validateNums = new int[length];
            string validateNumberStr = "";
            //生成随机数字
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    // Bytes 250..255 are redrawn so the remaining 250 values split evenly over ten
                    // digits, 25 each. Without this, digits 0..5 would come up slightly more often
                    // than 6..9.
                    do
                    {
                        rng.GetBytes(buffer);
                    }
                    while (buffer[0] >= 250);
                    // Example: a byte of 137 gives the digit 7.
                    validateNums[i] = buffer[0] % 10;
                }
            }
            //生成验证码
            for (int i = 0; i < length; i++)
            {
                validateNumberStr += validateNums[i].ToString();
            }
            return validateNumberStr;
        }


        /// <summary>
        /// 创建验证码的图片
        /// </summary>
        /// <param name="validateCode"></param>
        public static byte[] CreateValidateGraphic(string validateCode)
        {
            // The size is fixed, so at 15 pixels per character roughly five characters fit before
            // drawing runs past the right edge.
            Bitmap image = new Bitmap(70, 30);
            Graphics g = Graphics.FromImage(image);
            try
            {
                //生成随机生成器
                Random random = new Random();
                //清空图片背景色
                g.Clear(Color.White);
                g.FillRectangle(new SolidBrush(Color.White), 0, 0, 70, 30);
                Font font = new Font(FontFamily.GenericSerif, 24, FontStyle.Bold, GraphicsUnit.Pixel);
                for (int i = 0; i < validateCode.Length; i++)
                {
                    // Each character starts 15 pixels right of the previous one, at a random
                    // vertical offset of 0 to 7 pixels. For example, "4821" draws at x 0, 15, 30
                    // and 45.
                    g.DrawString(validateCode[i].ToString(), font, new SolidBrush(Color.Blue), i * 15, random.Next(0,8));
                }

                //画图片的前景噪音线
                Pen pen = new Pen(new SolidBrush(Color.Blue), 2);
                for (int i = 0; i < 5; i++)
                {
                    // Endpoints can fall past the 70 by 30 bitmap, so GDI+ clips the lines at its
                    // edges.
                    g.DrawLine(pen,new Point((random.Next(0, 100)), random.Next(0, 59)),new Point(random.Next(0, 199), random.Next(0, 59)));
                }
                //画图片的边框线
                g.DrawRectangle(new Pen(Color.Silver), 0, 0, image.Width - 1, image.Height - 1);

                //保存图片数据
                MemoryStream stream = new MemoryStream();
                // The image is returned as JPEG-encoded bytes.
                image.Save(stream, ImageFormat.Jpeg);

                //输出图片流
                return stream.ToArray();
            }
            finally
            {
                // Releases the Graphics before the Bitmap it draws on, and runs even if drawing or
                // saving throws.
                g.Dispose();
                image.Dispose();
            }
        }
    }
}
