namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 小程序用户隐私保护指引的一项设置
    /// </summary>
    public class PivacySetting
    {
        /// <summary>
        /// This is one key/text pair; SetPrivacySettingDto sends a list of these.
        /// </summary>
        public string privacy_key { get; set; }
        public string privacy_text { get; set; }
    }
}
