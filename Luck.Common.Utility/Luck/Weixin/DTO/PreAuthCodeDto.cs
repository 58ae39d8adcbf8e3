namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 第三方平台预授权码接口的返回
    /// </summary>
    public class PreAuthCodeDto
    {
        public string pre_auth_code { get; set; }
        /// <summary>
        /// expires_in arrives as text here, not as an int.
        /// </summary>
        public string expires_in { get; set; }
    }
}
