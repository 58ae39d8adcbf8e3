// Stand-in for YKPrintService.Service.PrintService of the Xprinter cloud (XPYun) .NET SDK: posts
// the request as JSON to the open API (https://open.xpyun.net/api/openapi/xprinter/...) and reads
// the JSON answer. The host is reached through the program's HTTP settings (a local stand-in here).
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using YKPrintService.VO;

namespace YKPrintService.Service
{
    public class PrintService
    {
        public const string BaseUrl = "https://open.xpyun.net/api/openapi";

        /// <summary>Sends a ticket; data is the order id the service gives it.</summary>
        public ObjectRestResponse<string> print(PrintRequest request)
        {
            return Post<string>(BaseUrl + "/xprinter/print", request);
        }

        /// <summary>Registers printers; data lists the accepted and refused serial numbers.</summary>
        public ObjectRestResponse<PrinterResult> addPrinters(AddPrinterRequest request)
        {
            return Post<PrinterResult>(BaseUrl + "/xprinter/addPrinters", request);
        }

        private static ObjectRestResponse<T> Post<T>(string url, object request)
        {
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            HttpWebRequest http = (HttpWebRequest)WebRequest.Create(url);
            http.Method = "POST";
            http.ContentType = "application/json;charset=UTF-8";
            http.ContentLength = body.Length;
            using (Stream stream = http.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)http.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                string text = reader.ReadToEnd();
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new ObjectRestResponse<T> { Code = (int)response.StatusCode, Msg = text };
                }
                return JsonConvert.DeserializeObject<ObjectRestResponse<T>>(text);
            }
        }
    }
}
