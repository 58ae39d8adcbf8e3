namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 微信授权用户信息(平台号)
    /// </summary>
    public class WxOpenAuthorize : EntityBase
    {
       /// <summary>
       /// 授权信息(JSON)
       /// </summary>
        public string AuthorizeInfo { get; set; }

        /// <summary>
        /// 授权信息类型
        /// </summary>
        public string InfoType { get; set; }

        /// <summary>
        /// ticket过期时间
        /// </summary>
        public string ExpirexIn { get; set; }

        /// <summary>
        /// 添加在服务器的时间戳
        /// </summary>
        public long AddTime { get; set; }

        /// <summary>
        /// AppID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// AppSecret
        /// </summary>
        public string AppSecret { get; set; }
    }
}
