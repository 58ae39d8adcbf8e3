// Stand-in for the JPush SDK (not served): JPushClient.SendPush, the call the code makes.
//   POST BASEURL (default https://api.jpush.cn/v3/push; SetBaseURL changes it)
//   Authorization: Basic base64(APPKEY:MASTERSECRET), Content-Type: application/json
//   body {"platform":["android"],"audience":{"alias":["..."]},
//         "message":{"msg_content":"...","content_type":"json","extras":{...}}}
//   answer {"sendno":"0","msg_id":"..."} or {"error":{"code":1011,"message":"..."}} (any status),
//   handed back as HttpResponse.Content.
// When the appSetting LocalStandInUrl is set (for example http://127.0.0.1:18080), scheme, host and
// port are replaced by it and the original host goes in the Host header; without it the call goes
// out through the process's default proxy (Web.config system.net/defaultProxy).
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using Jiguang.JPush.Model;
using Newtonsoft.Json;

namespace Jiguang.JPush
{
    public class JPushClient
    {
        private readonly string _authorization;
        private string _baseUrl = "https://api.jpush.cn/v3/push";

        public JPushClient(string appKey, string masterSecret)
        {
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(appKey + ":" + masterSecret));
        }

        public void SetBaseURL(string url)
        {
            _baseUrl = url;
        }

        public HttpResponse SendPush(PushPayload payload)
        {
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            var url = new Uri(_baseUrl);
            var target = url;
            var local = ConfigurationManager.AppSettings["LocalStandInUrl"];
            if (!string.IsNullOrEmpty(local))
            {
                var baseUri = new Uri(local);
                target = new UriBuilder(url) { Scheme = baseUri.Scheme, Host = baseUri.Host, Port = baseUri.Port }.Uri;
            }
            var request = (HttpWebRequest)WebRequest.Create(target);
            if (target != url)
            {
                request.Host = url.Host;
            }
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Headers["Authorization"] = _authorization;
            request.ContentLength = body.Length;
            using (var s = request.GetRequestStream())
            {
                s.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return new HttpResponse(response.StatusCode, reader.ReadToEnd());
            }
        }
    }

    public class HttpResponse
    {
        public HttpResponse(HttpStatusCode statusCode, string content)
        {
            StatusCode = statusCode;
            Content = content;
        }

        public HttpStatusCode StatusCode { get; private set; }
        public string Content { get; private set; }
    }
}
