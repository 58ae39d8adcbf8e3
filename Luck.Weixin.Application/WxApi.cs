using System.IO;
using System.Net;
using System.Text;
using Luck.Server.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// Calls to api.weixin.qq.com with a company's authorizer access token, the token taken from
    /// the company (by ID) or from its official account (by original ID).
    /// </summary>
    internal static class WxApi
    {
        public const string Host = "https://api.weixin.qq.com/";

        public static string TokenOf(int compId, string hostPort = "")
        {
            return WxCommService.GetAuthorizerAccessToken(new CompService().GetCompInfoByID(compId), hostPort);
        }

        public static string TokenOf(string originalAppID)
        {
            return WxCommService.GetAuthorizerAccessToken(WxCommService.GetCompInfo(originalAppID));
        }

        /// <summary>
        /// POSTs the JSON body (a string is sent as it is) to path?access_token=token and returns
        /// the answer text.
        /// </summary>
        public static string Post(string path, string token, object body)
        {
            string json = body as string ?? JsonConvert.SerializeObject(body);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Host + path + (path.Contains("?") ? "&" : "?") + "access_token=" + token);
            request.Method = "POST";
            request.ContentType = "application/json;charset=UTF-8";
            byte[] data = Encoding.UTF8.GetBytes(json);
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            return Read(request);
        }

        public static string Get(string path, string token)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Host + path + (path.Contains("?") ? "&" : "?") + "access_token=" + token);
            request.Method = "GET";
            return Read(request);
        }

        /// <summary>
        /// The errcode and errmsg of an answer; an answer without errcode counts as success.
        /// </summary>
        public static ErrorMessage Error(string answer)
        {
            return JsonConvert.DeserializeObject<ErrorMessage>(answer) ?? new ErrorMessage(-1, answer);
        }

        /// <summary>
        /// Uploads a file as the multipart field "media".
        /// </summary>
        public static string Upload(string path, string token, string fileName, byte[] file)
        {
            string boundary = "----" + System.DateTime.Now.Ticks.ToString("x");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Host + path + (path.Contains("?") ? "&" : "?") + "access_token=" + token);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] head = Encoding.UTF8.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"media\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n", boundary, fileName));
            byte[] tail = Encoding.UTF8.GetBytes(string.Format("\r\n--{0}--\r\n", boundary));
            request.ContentLength = head.Length + file.Length + tail.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(head, 0, head.Length);
                stream.Write(file, 0, file.Length);
                stream.Write(tail, 0, tail.Length);
            }
            return Read(request);
        }

        private static string Read(HttpWebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
