using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信用户粉丝
    /// </summary>
    public class WxUserFans : EntityBase<string>
    {
        /// <summary>
        /// 公众号APPID
        /// </summary>
        public string OriginalAppID { get; set; }
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 城市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// CreateTime is a long timestamp.
        /// </summary>
        public long  CreateTime { get; set; }
        /// <summary>
        /// 用户的唯一识别
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 微信头像
        /// </summary>
        public string PhotoUri { get; set; }
        /// <summary>
        /// 是否关注 1是 0取消
        /// </summary>
        public int isAttention { get; set; }
        /// <summary>
        /// CompID scopes the follower to one account, so the same OpenID should be looked up
        /// together with CompID.
        /// </summary>
        public int CompID { get; set; }
    }
}
