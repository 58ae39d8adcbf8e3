namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 第三方平台 component_access_token 接口的返回
    /// </summary>
    public class ComponentAccessTokenDto
    {
        public string component_access_token { get; set; }
        public string expires_in { get; set; }
    }
}
