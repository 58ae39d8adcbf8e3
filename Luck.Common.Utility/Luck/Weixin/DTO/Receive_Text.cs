namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 接收的文本消息（属性按同名 XML 节点赋值）
    /// </summary>
    public class Receive_Text
    {
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        public string MsgType { get; set; }
        /// <summary>
        /// Content is the user's text exactly as received.
        /// </summary>
        public string Content { get; set; }
    }
}
