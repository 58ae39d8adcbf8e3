using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO.WeChat
{
    /// <summary>
    /// Activation input for a member card, tied to an app and a user mark.
    /// </summary>
    public class ActivateMemCardDto
    {
        /// <summary>
        /// 激活的用户信息
        /// </summary>
        public MemCard MemInfo { get; set; }

        /// <summary>
        /// 应用ID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 用户标示
        /// </summary>
        public string OpenID { get; set; }
    }
}
