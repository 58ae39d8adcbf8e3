namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 接收的图片消息（属性按同名 XML 节点赋值）
    /// </summary>
    public class Receive_Image
    {
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        public string MsgType { get; set; }
        /// <summary>
        /// Only the picture URL is kept; no media id is captured.
        /// </summary>
        public string PicUrl { get; set; }
    }
}
