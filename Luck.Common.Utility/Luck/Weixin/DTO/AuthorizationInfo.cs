namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 授权方的授权信息（令牌与权限集）
    /// </summary>
    public class AuthorizationInfo
    {
        public string authorizer_appid { get; set; }
        public string authorizer_access_token { get; set; }
        public string authorizer_refresh_token { get; set; }
        /// <summary>
        /// expires_in is held as a string, not a number, so callers must parse it.
        /// </summary>
        public string expires_in { get; set; }
        /// <summary>
        /// 权限集列表，原样保存并在刷新令牌时带回
        /// </summary>
        public object func_info { get; set; }
    }
}
