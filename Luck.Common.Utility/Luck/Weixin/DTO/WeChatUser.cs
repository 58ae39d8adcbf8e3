namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 网页授权拉取的微信用户信息
    /// </summary>
    public class WeChatUser
    {
        public string openid { get; set; }
        public string nickname { get; set; }
        public int sex { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string headimgurl { get; set; }
        /// <summary>
        /// unionid stays null when the reply has no such key, even though openid is present.
        /// </summary>
        public string unionid { get; set; }
    }
}
