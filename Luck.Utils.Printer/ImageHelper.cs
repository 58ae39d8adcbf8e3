/*
 * Converts images to and from base64 text. BitmapToBase64 encodes a Bitmap as JPEG bytes and then
 * base64, and Base64StringToImage reverses this. Neither method throws: failures give an empty
 * string or null.
 */
using System;
using System.Drawing;
using System.IO;

namespace Luck.Utils.Printer
{
    public class ImageHelper
    {
        /// <summary>
        /// Bitmap图片转换base64
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static string BitmapToBase64(Bitmap bmp)
        {
           
            try
            {
                MemoryStream amstream = new MemoryStream();
                Bitmap _bmp = bmp;
                // The image is always re-encoded as JPEG, which is lossy and does not keep
                // transparency.
                _bmp.Save(amstream, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] arr = new byte[amstream.Length];
                // Save leaves the stream positioned at its end, so it is rewound before reading;
                // without this the array would stay all zeros.
                amstream.Position = 0;
                amstream.Read(arr, 0, (int)amstream.Length);
                amstream.Close();
                return Convert.ToBase64String(arr);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// base64转换Image.Image
        /// </summary>
        /// <param name="inputStr"></param>
        /// <returns></returns>
        public static Bitmap Base64StringToImage(string inputStr)
        {
            try
            {
                byte[] arr = Convert.FromBase64String(inputStr);
                MemoryStream ms = new MemoryStream(arr);
                Bitmap _Imaga;
                using (Bitmap _src = new Bitmap(ms))
                {
                    // The image is copied so the returned bitmap does not depend on the memory
                    // stream, which is closed below.
                    _Imaga = new Bitmap(_src);
                }
                ms.Close();
                return _Imaga;
            }
            catch
            {
                // Invalid base64 or image data lands here, so callers must check for null.
                return null;
            }
        }
    }
}
