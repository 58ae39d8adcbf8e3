namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 被动回复用户消息的公共字段（按属性生成回复 XML）
    /// </summary>
    public class Send_Msg
    {
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        /// <summary>
        /// CreateTime is a string, so callers format the time themselves.
        /// </summary>
        public string CreateTime { get; set; }
        public string MsgType { get; set; }
    }
}
