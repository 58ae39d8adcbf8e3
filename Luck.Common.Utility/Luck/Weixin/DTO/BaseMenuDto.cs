using Newtonsoft.Json;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 公众号自定义菜单的一个按钮（cgi-bin/menu/create 的 button），未用到的字段不输出
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class BaseMenuDto
    {
        /// <summary>
        /// Null properties are left out of the JSON, so set only the fields this button type uses.
        /// </summary>
        public string type { get; set; }
        public string name { get; set; }
        public string key { get; set; }
        public string url { get; set; }
        public string appid { get; set; }
        public string pagepath { get; set; }
    }
}
