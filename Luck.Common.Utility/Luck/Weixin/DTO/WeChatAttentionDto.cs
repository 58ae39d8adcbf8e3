namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 关注用户的基本信息（cgi-bin/user/info）
    /// </summary>
    public class WeChatAttentionDto
    {
        public string openid { get; set; }
        public string nickname { get; set; }
        /// <summary>
        /// sex is an int here, while WxCardUserInfoDto keeps sex as a string.
        /// </summary>
        public int sex { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string headimgurl { get; set; }
    }
}
