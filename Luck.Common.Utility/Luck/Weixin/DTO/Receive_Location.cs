namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 接收的地理位置消息（属性按同名 XML 节点赋值）
    /// </summary>
    public class Receive_Location
    {
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        public string MsgType { get; set; }
        /// <summary>
        /// Coordinates are kept as the raw XML text, not as numbers.
        /// </summary>
        public string Location_X { get; set; }
        public string Location_Y { get; set; }
    }
}
