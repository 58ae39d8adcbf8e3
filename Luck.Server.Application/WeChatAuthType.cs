namespace Luck.Server.Application
{
    /// <summary>
    /// 公众号授权类型（tbl_v8_comp_wx_info.AuthType：0 独立授权，1 委托第三方平台授权）
    /// </summary>
    public enum WeChatAuthType
    {
        OpenPlatform = 1
    }
}
