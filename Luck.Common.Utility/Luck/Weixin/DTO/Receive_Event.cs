namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 接收的关注/取消关注事件（属性按同名 XML 节点赋值）
    /// </summary>
    public class Receive_Event
    {
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        /// <summary>
        /// There is no Event property; only these three nodes are captured.
        /// </summary>
        public string MsgType { get; set; }
    }
}
