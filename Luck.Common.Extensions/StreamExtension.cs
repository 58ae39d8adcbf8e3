/*
 * Reads a whole stream into a byte array, decodes bytes with the platform's default encoding, and
 * renders a string as black text on a white bitmap. TextToBitmap first measures the text on a
 * throwaway 1x1 bitmap, then sizes the real canvas from that measurement. The measurement and the
 * drawing use the same font and format.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;

namespace Luck.Common.Extensions
{
    public static class StreamExtension
    {
        public static byte[] ToByteArray(this Stream stream)
        {
            // The buffer is sized from Length, so the stream must be seekable and must report its
            // length.
            byte[] byteArr = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            int offset = 0, read;
            while (offset < byteArr.Length && (read = stream.Read(byteArr, offset, byteArr.Length - offset)) > 0) offset += read;
            // Reading starts at position 0 and the stream is rewound to 0 afterwards; Read is
            // repeated because a single call may return fewer bytes than requested.
            stream.Seek(0, SeekOrigin.Begin);
            return byteArr;
        }

        public static string ToStr(this byte[] arr)
        {
            return Encoding.Default.GetString(arr);
        }

        public static Bitmap TextToBitmap(this string text)
        {

            //创建文本格式对象
            StringFormat format = new StringFormat(StringFormatFlags.NoClip);
            //字体样式：楷体：12号粗体
            Font fnt = new Font("楷体_GB2312", 12, FontStyle.Bold);
            //用来计算
            Bitmap fakeImage = new Bitmap(1, 1);
            //测量文本大小
            SizeF stringSize = Graphics.FromImage(fakeImage).MeasureString(text, fnt, PointF.Empty, format);
            //设置画布大小
            int width = (int)stringSize.Width + 1;
            // Casting to int drops the fraction, so one pixel is added to make room: a measured
            // width of 57.8 gives 58.
            int height = (int)stringSize.Height + 1;
            //偏移左上角
            Rectangle rect = new Rectangle(0, 0, width, height);
            fakeImage.Dispose();
            //设置图像大小
            Bitmap bitmap = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(bitmap);
            //质量选择
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // A new bitmap starts transparent, so the background is painted white before the text
            // is drawn.
            g.FillRectangle(new SolidBrush(Color.White), rect);
            g.DrawString(text, fnt, new SolidBrush(Color.Black), rect, format);
            return bitmap;
        }
    }
}
