using System;
using System.IO;
using System.Net;
using System.Text;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// 公众号素材接口。公众号由原始 ID 指定，令牌取该公众号所属企业的授权方令牌。
    /// </summary>
    public static class MultiMediaHelper
    {
        /// <summary>
        /// 上传图文消息内的图片（cgi-bin/media/uploadimg），返回微信的应答原文，成功时含 url
        /// </summary>
        public static string UpLoadImg(string originalAppID, string fileName, byte[] data)
        {
            string accessToken = WxCommService.GetAuthorizerAccessToken(WxCommService.GetCompInfo(originalAppID));
            string url = "https://api.weixin.qq.com/cgi-bin/media/uploadimg?access_token=" + accessToken;
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] head = Encoding.UTF8.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"media\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n", boundary, fileName));
            byte[] tail = Encoding.UTF8.GetBytes(string.Format("\r\n--{0}--\r\n", boundary));
            request.ContentLength = head.Length + data.Length + tail.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(head, 0, head.Length);
                stream.Write(data, 0, data.Length);
                stream.Write(tail, 0, tail.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
