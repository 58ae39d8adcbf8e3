namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 回复文本消息
    /// </summary>
    public class Send_Text : Send_Msg
    {
        /// <summary>
        /// MsgType comes from Send_Msg and this class does not set it.
        /// </summary>
        public string Content { get; set; }
    }
}
