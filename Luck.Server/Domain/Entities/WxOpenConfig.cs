using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 第三放平台
    /// </summary>
    public class WxOpenConfig : EntityBase
    {
        /// <summary>
        /// 微信公众平台AppID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 微信公众平台AppSecret
        /// </summary>
        public string AppSecret { get; set; }

        /// <summary>
        /// 微信公众平台Token(用于认证开发者URL)
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 微信公众平台EncodingAESKey(用于消息体的加密，是AES密钥的Base64编码)
        /// </summary>
        public string EncodingAESKey { get; set; }

        /// <summary>
        /// Tag matching this platform setup to an agent, also used on SoftVersion.
        /// </summary>
        public string AgentTag { get; set; }

        /// <summary>
        /// 产品管理平台
        /// </summary>
        public string PCUrl { get; set; }

        /// <summary>
        /// 在线支付上的路径
        /// </summary>
        public string MPUrl { get; set; }

        /// <summary>
        /// api地址
        /// </summary>
        public string APIUrl { get; set; }

        /// <summary>
        /// Integer setting for store management, with no range fixed here.
        /// </summary>
        public int StoreManagement { get; set; }

        /// <summary>
        /// POS总部平台地址
        /// </summary>
        public string POSUrl { get; set; }

        /// <summary>
        /// 报表地址
        /// </summary>
        public string ReportUrl { get; set; }
    }
}
