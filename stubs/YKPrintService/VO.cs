// Stand-in for the request and response objects of the Xprinter cloud (XPYun) .NET SDK
// (YKPrintService.VO): only the members the printing code sets or reads. They are sent and read
// as the open API's JSON fields (user, timestamp, sign, debug, sn, content, copies, items...).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace YKPrintService.VO
{
    /// <summary>Fields every open-API request carries: the developer account and its signature.</summary>
    public class RestRequest
    {
        [JsonProperty("user")]
        public string User { get; set; }
        [JsonProperty("timestamp")]
        public string Timestamp { get; set; }
        [JsonProperty("sign")]
        public string Sign { get; set; }
        [JsonProperty("debug")]
        public string Debug { get; set; }
    }

    /// <summary>A ticket sent to one printer.</summary>
    public class PrintRequest : RestRequest
    {
        [JsonProperty("sn")]
        public string Sn { get; set; }
        [JsonProperty("content")]
        public string Content { get; set; }
        [JsonProperty("copies")]
        public int Copies { get; set; }
    }

    /// <summary>One printer to register: its serial number and display name.</summary>
    public class AddPrinterRequestItem
    {
        [JsonProperty("sn")]
        public string Sn { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class AddPrinterRequest : RestRequest
    {
        [JsonProperty("items")]
        public AddPrinterRequestItem[] Items { get; set; }
    }

    /// <summary>The serial numbers the service registered and the ones it refused.</summary>
    public class PrinterResult
    {
        [JsonProperty("success")]
        public List<string> Success { get; set; }
        [JsonProperty("fail")]
        public List<string> Fail { get; set; }
    }

    /// <summary>The answer of the open API: code 0 is success, data depends on the call.</summary>
    public class ObjectRestResponse<T>
    {
        [JsonProperty("code")]
        public int Code { get; set; }
        [JsonProperty("msg")]
        public string Msg { get; set; }
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
