namespace Luck.Weixin.DTO
{
    /// <summary>
    /// JS-SDK 分享配置（签名参数）
    /// </summary>
    public class ShareModelDto
    {
        /// <summary>
        /// All four values are strings, timestamp included.
        /// </summary>
        public string appid { get; set; }
        public string timestamp { get; set; }
        public string nonceStr { get; set; }
        public string signature { get; set; }
    }
}
