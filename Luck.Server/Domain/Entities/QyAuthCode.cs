namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using Luck.Garvetra.Core;

    /// <summary>
    /// 企业微信后台管理员绑定授权码表
    /// </summary>
    public class QyAuthCode  
    {
        /// <summary>
        /// 企业Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 企业的CorpID，与企业Id相同
        /// </summary>
        public string Corpid { get; set; }

        /// <summary>
        /// 授权码，2000字节
        /// </summary>
        public string AuthCode { get; set; }
    }
}
