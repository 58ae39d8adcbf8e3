namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 小程序隐私指引的开发者信息
    /// </summary>
    public class OwnerSettingDto
    {
        /// <summary>
        /// Both fields are sent as given; neither is validated here.
        /// </summary>
        public string contact_email { get; set; }
        public string notice_method { get; set; }
    }
}
