namespace Luck.Server.Application
{
    /// <summary>
    /// 公众号授权方式（tbl_v8_comp_wx_info.AuthPlat：1 为会员久久授权）
    /// </summary>
    public enum AuthenticationPlatform
    {
        Memjiujiu = 1
    }
}
