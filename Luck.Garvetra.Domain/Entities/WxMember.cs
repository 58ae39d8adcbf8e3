using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 粉丝对应的微信实体
    /// </summary>
    public class WxMember : EntityBase<string>
    {
        /// <summary>
        /// 应用类型
        /// 注释类型  1 公众号 2小程序  3 企业微信
        /// </summary>
        public int AppType { get; set; }
        /// <summary>
        /// 公众号appid
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// openid
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// unionid
        /// </summary>
        public string UnionID { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// CreateTime is a long timestamp.
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// CompID scopes the link to one account; the same OpenID can appear under different AppID
        /// values.
        /// </summary>
        public int CompID { get; set; }
    }
}
