namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 公众号关注
    /// </summary>
    public class WxUserFansSubscribeDto
    {
        /// <summary>
        /// 公众号原始ID
        /// </summary>
        public string OriginalAppID { get; set; }

        public string NickName { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string OpenID { get; set; }

        /// <summary>
        /// 头像链接
        /// </summary>
        public string PhotoUri { get; set; }

        /// <summary>
        /// 是否关注 1 关注 0 取消
        /// </summary>
        public int isAttention { get; set; }

        public int Sex { get; set; }
    }
}
