using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 设置小程序用户隐私保护指引的请求体
    /// </summary>
    public class SetPrivacySettingDto
    {
        /// <summary>
        /// privacy_ver is 0 when it is not set, and setting_list stays null.
        /// </summary>
        public int privacy_ver { get; set; }
        public OwnerSettingDto owner_setting { get; set; }
        public List<PivacySetting> setting_list { get; set; }
    }
}
