namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 接收的菜单点击事件（属性按同名 XML 节点赋值）
    /// </summary>
    public class Receive_Event_Click
    {
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        public string MsgType { get; set; }
        /// <summary>
        /// EventKey holds the key value of the menu button.
        /// </summary>
        public string EventKey { get; set; }
    }
}
