namespace Luck.Garvetra.Application
{
    /// <summary>TempKey of a WeChat push template, by name (HYMMXGTZ: 会员密码修改通知).</summary>
    public enum WxMsgTempType
    {
        HYMMXGTZ = 1
    }
}
