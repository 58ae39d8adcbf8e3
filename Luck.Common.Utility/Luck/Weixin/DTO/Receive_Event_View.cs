namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 接收的菜单跳转事件（属性按同名 XML 节点赋值）
    /// </summary>
    public class Receive_Event_View
    {
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        public string MsgType { get; set; }
        public string Event { get; set; }
        /// <summary>
        /// Unlike the click and scan classes, this one also captures Event.
        /// </summary>
        public string EventKey { get; set; }
    }
}
