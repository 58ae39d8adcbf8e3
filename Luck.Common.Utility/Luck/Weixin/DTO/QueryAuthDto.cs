namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 使用授权码换取的授权信息
    /// </summary>
    public class QueryAuthDto
    {
        /// <summary>
        /// The tokens and the appid sit one level down, under authorization_info.
        /// </summary>
        public AuthorizationInfo authorization_info { get; set; }
    }
}
