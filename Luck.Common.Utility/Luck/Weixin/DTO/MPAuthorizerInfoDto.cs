namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 授权方帐号基本信息
    /// </summary>
    public class MPAuthorizerInfoDto
    {
        public string nick_name { get; set; }
        public string head_img { get; set; }
        public string user_name { get; set; }
        public string qrcode_url { get; set; }
        public string signature { get; set; }
        /// <summary>
        /// verify_type_info is nested and stays null when the reply lacks it.
        /// </summary>
        public VerifyTypeInfoDto verify_type_info { get; set; }
    }
}
