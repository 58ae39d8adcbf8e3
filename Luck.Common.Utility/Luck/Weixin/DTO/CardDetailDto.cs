namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 卡券扩展字段 cardExt 的内容
    /// </summary>
    public class CardDetailDto
    {
        public string code { get; set; }
        public string openid { get; set; }
        /// <summary>
        /// timestamp is text, not a number, like the other fields.
        /// </summary>
        public string timestamp { get; set; }
        public string nonce_str { get; set; }
        public string signature { get; set; }
    }
}
