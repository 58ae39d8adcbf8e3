using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace Luck.Common.Log4Net
{
    /// <summary>
    /// 接口调用的监控日志：一次请求的控制器、方法、参数、请求头和耗时
    /// </summary>
    public class WebApiMonitorLog
    {
        public DateTime ExecuteStartTime { get; set; }
        public DateTime ExecuteEndTime { get; set; }
        public Dictionary<string, object> ActionParams { get; set; }
        public string HttpRequestHeaders { get; set; }
        public string HttpMethod { get; set; }
        public string ActionName { get; set; }
        public string ControllerName { get; set; }

        public string GetLoginfo()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Controller：{ControllerName}，Action：{ActionName}，Method：{HttpMethod}");
            // The elapsed time is end minus start in seconds, for example 1.25 for a 1250 ms call.
            // Both times must be set before calling.
            sb.AppendLine($"开始时间：{ExecuteStartTime:yyyy-MM-dd HH:mm:ss.fff}，结束时间：{ExecuteEndTime:yyyy-MM-dd HH:mm:ss.fff}，耗时：{(ExecuteEndTime - ExecuteStartTime).TotalSeconds}秒");
            sb.AppendLine("请求头：" + HttpRequestHeaders);
            // ActionParams is serialized with Json.NET, and a null dictionary is written as null.
            sb.AppendLine("参数：" + JsonConvert.SerializeObject(ActionParams));
            return sb.ToString();
        }
    }
}
