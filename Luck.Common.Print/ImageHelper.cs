/*
 * Converts between Bitmap objects and Base64 strings, swallowing any failure. BitmapToBase64
 * encodes as JPEG, so a round trip is lossy, and it returns an empty string on error.
 * Base64StringToImage returns null for bad input.
 */
using System;
using System.Drawing;
using System.IO;

namespace Luck.Common.Print
{
    /// <summary>
    /// 图片处理
    /// </summary>
    public class ImageHelper
    {
        /// <summary>
        /// Bitmap 转 Base64
        /// </summary>
        public static string BitmapToBase64(Bitmap bmp)
        {
            String result = "";

            try
            {
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                result = Convert.ToBase64String(arr);
            }
            catch (Exception)
            { }

            return result;
        }

        /// <summary>
        /// Base64 转 Bitmap
        /// </summary>
        public static Bitmap Base64StringToImage(string inputStr)
        {
            Bitmap bmp = null;
            try
            {
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(inputStr));
                using (Bitmap src = new Bitmap(ms))
                {
                    // Copying into a new Bitmap lets the memory stream be closed, because a Bitmap
                    // built directly on a stream needs that stream to stay open.
                    bmp = new Bitmap(src);
                }
                ms.Close();
            }
            catch (Exception)
            {
                bmp = null;
            }
            return bmp;
        }
    }
}
